// Stand-in for the game's server: tanks, fish, items, themes, shop, inventory, chest, breeding
// and the resources (files to download) that go with them.
using System.Text.Json.Nodes;

namespace GameServer
{
	public static partial class Commands
	{
		const int MaxFishInCage = 30;
		static readonly Random random = new Random();

		static JsonObject BirdResources(string specie) => new JsonObject {
			["url"] = Data.HostUrl, ["bird"] = new JsonObject { ["specie"] = specie, ["images"] = Data.Strs(Data.SpeciesFiles(specie)) } };

		static JsonObject ItemResources(string pack) => new JsonObject {
			["url"] = Data.HostUrl, ["item"] = new JsonObject { ["name"] = pack, ["images"] = Data.Strs(Data.PackFiles(pack)) } };

		static JsonArray SpeciesList(IEnumerable<Bird> birds) => Data.Arr(birds.Select(b => b.Specie).Distinct().OrderBy(s => s)
			.Select(s => (JsonNode)new JsonObject { ["specie"] = s, ["images"] = Data.Strs(Data.SpeciesFiles(s)) }));

		static JsonArray PackList(IEnumerable<Item> items) => Data.Arr(items.Select(i => Data.ItemById(i.ItemId).Pack).Distinct().OrderBy(p => p)
			.Select(p => (JsonNode)new JsonObject { ["name"] = p, ["images"] = Data.Strs(Data.PackFiles(p)) }));

		/// <summary>
		/// The cage named by userCageId, whoever owns it (coming home from a friend the client still
		/// names the friend as cageOwnerId); with none named, cageOwnerId's first cage.
		/// </summary>
		static (User, Cage) ShownCage(Call c)
		{
			var cage = c.S.FindCage(c["userCageId"]);
			var owner = c.S.UserById(cage?.OwnerId ?? c["cageOwnerId"]) ?? c.Me;
			return (owner, cage ?? owner.OrderedCages.First());
		}

		/// <summary>Files of the cage on screen: its species and item packs, every fish's XML, the item XML and the theme.</summary>
		public static JsonNode getResources(Call c)
		{
			var (owner, cage) = ShownCage(c);
			return new JsonObject {
				["url"] = Data.HostUrl,
				["birds"] = SpeciesList(owner.Birds.Where(b => b.CageId == cage.Id && !b.InInventory)),
				["birds_xmls"] = Data.Strs(Data.Fish.Select(f => "birds/birds_xmls/" + f.Id + ".xml")),
				["items_xmls"] = Data.ItemsXml,
				["items"] = PackList(owner.Items.Where(i => i.CageId == cage.Id && !i.InInventory)),
				["back"] = new JsonObject { ["name"] = cage.Theme, ["spine"] = 0, ["images"] = Data.Strs(Data.ThemeFiles(cage.Theme)) },
			};
		}

		public static JsonNode GetInventoryItems(Call c)
		{
			var birds = c.Me.Birds.Where(b => b.InInventory).ToList();
			var items = c.Me.Items.Where(i => i.InInventory).ToList();
			var reply = new JsonObject {
				["parrots"] = Data.Arr(birds.Select(b => (JsonNode)c.S.BirdJson(b))),
				["items"] = Data.Arr(items.Select(i => (JsonNode)c.S.ItemJson(i))),
			};
			if (birds.Count + items.Count > 0)
				reply["resources"] = new JsonObject { ["url"] = Data.HostUrl, ["birds"] = SpeciesList(birds), ["birds_xmls"] = new JsonArray(), ["items"] = PackList(items) };
			return reply;
		}

		/// <summary>The whole cage; for a friend also the list of the friend's cages, the shown one first.</summary>
		public static JsonNode getCageInfo(Call c)
		{
			var (owner, cage) = ShownCage(c);
			var reply = c.S.CageJson(owner, cage);
			if (owner != c.U)
				reply["cages"] = Data.Arr(owner.OrderedCages.OrderBy(x => x == cage ? 0 : 1).Select(x => (JsonNode)c.S.CageEntry(owner, x)));
			return reply;
		}

		public static JsonNode SetTheme(Call c)
		{
			string theme = c["themeId"];
			if (!c.Me.Themes.Contains(theme)) throw new Refusal(403, "theme not owned");
			c.MyCage().Theme = theme;
			return new JsonObject {
				["status"] = "ok",
				["background_resources"] = new JsonObject {
					["url"] = Data.HostUrl, ["back"] = new JsonObject { ["name"] = theme, ["spine"] = 0, ["images"] = Data.Strs(Data.ThemeFiles(theme)) } },
			};
		}

		/// <summary>Cleaning a dirty tank (own or a friend's) pays clean_cage_money / clean_cage_exp.</summary>
		public static JsonNode cleanCage(Call c)
		{
			var cage = c.S.FindCage(c["userCageId"]) ?? throw new Refusal(404, "no cage");
			if (c.Now - cage.CleanedAt < Data.DirtySeconds) return new JsonObject { ["status"] = "clean" };
			cage.CleanedAt = c.Now;
			c.Me.Money += Data.CleanMoney;
			c.AddExp(Data.CleanExp);
			return Ok();
		}

		public static JsonNode setItmesPosition(Call c)
		{
			foreach (var p in c.R.Json("json")?.AsArray() ?? new JsonArray())
			{
				var item = c.Me.Item(p["user_item_id"]?.ToString());
				if (item != null) item.Position = p["position"]?.ToString() ?? item.Position;
			}
			return Ok();
		}

		/// <summary>
		/// Applies what the client counted since the last sync: the money, feather and experience
		/// deltas, feeder values (a refill is paid here, at feeder_money a unit), the fish's
		/// happiness, hunger, stage and breed readiness (speed-ups were paid in the feather delta),
		/// expired gifts and claimed goals.
		/// </summary>
		public static JsonNode syncCage(Call c)
		{
			var me = c.Me;
			me.Money = Math.Max(0, me.Money + c.R.Int("sendingMoney"));
			me.Feather = Math.Max(0, me.Feather + c.R.Int("sendingFeather"));
			c.AddExp(c.R.Int("sendingExp"));
			me.SpentOnSpeedUps += c.R.Int("instantGrowFeather") + c.R.Int("breedSpeedUpFeather") + c.R.Int("eggHatchFeather");
			me.RouletteSpins += c.R.Int("rouletteSpin");
			foreach (var f in c.R.Json("feed")?.AsArray() ?? new JsonArray())
			{
				var owner = c.S.Users.Values.FirstOrDefault(u => u.Item(f["user_item_id"]?.ToString()) != null);
				var item = owner?.Item(f["user_item_id"].ToString());
				if (item == null || !float.TryParse(f["value"]?.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float v)) continue;
				var t = Data.ItemById(item.ItemId);
				if (v > item.Value && t.MaxValue > 0)
				{
					int cost = (int)Math.Ceiling((owner == me ? Data.FeederMoney : Data.FriendFeederMoney) * (v - item.Value));
					me.Money = Math.Max(0, me.Money - cost);
					c.AddExp((int)((1 - item.Value / t.MaxValue) * (owner == me ? Data.FeederExp : Data.FriendFeederExp)));
				}
				item.Value = v;
			}
			foreach (var j in c.R.Json("birds")?.AsArray() ?? new JsonArray())
			{
				var b = c.S.Users.Values.Select(u => u.Bird(j["user_parrot_id"]?.ToString())).FirstOrDefault(x => x != null);
				if (b == null) continue;
				c.S.Age(b);
				if (float.TryParse(j["happiness"]?.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float h)) b.Happiness = h;
				if (int.TryParse(j["hunger"]?.ToString(), out int hunger)) b.Hunger = hunger;
				int stage = Array.IndexOf(new[] { "", "egg", "teenage", "adult" }, j["stage"]?.ToString());
				if (stage > b.Stage)
				{
					b.Stage = stage;
					b.StageEndsAt = stage == 2 ? c.Now + Data.TeenMinutes * 60 : 0;
				}
				if (j["can_breed"]?.ToString() == "1" && b.Stage == 3) b.BreedReadyAt = Math.Min(b.BreedReadyAt, c.Now);
			}
			var removed = (c.R.Json("removedGifts")?.AsArray() ?? new JsonArray()).Select(x => x.ToString()).ToList();
			c.S.Gifts.RemoveAll(g => g.OwnerId == me.Id && removed.Contains(g.Id.ToString()));
			return new JsonObject { ["status"] = "ok", ["claimed_goals"] = ClaimGoals(c, c.R.Json("claimedGoals")?.AsArray()) ? 1 : 0 };
		}

		/// <summary>Adds elixirs: elixirIds and elixirCounts are JSON arrays of the same length.</summary>
		public static JsonNode UpdateUserElixir(Call c)
		{
			var ids = c.R.Json("elixirIds").AsArray().Select(n => (int)n).ToList();
			var counts = c.R.Json("elixirCounts").AsArray().Select(n => (int)n).ToList();
			for (int i = 0; i < Math.Min(ids.Count, counts.Count); i++)
				c.Me.Elixirs[ids[i]] = Math.Max(0, c.Me.Elixirs.GetValueOrDefault(ids[i]) + counts[i]);
			return Ok();
		}

		/// <summary>Buys the tank config.cages[index] (level and price from the config).</summary>
		public static JsonNode addCage(Call c)
		{
			int index = c.R.Int("index", -1);
			if (index < 1 || index >= Data.Cages.Length || c.Me.Cages.Count > index) throw new Refusal(409, "no such cage to buy");
			var conf = Data.Cages[index];
			if (c.Me.Level < conf.Level) throw new Refusal(403, "level too low");
			c.Charge(conf.Type == "coin" ? conf.Price : 0, conf.Type == "coin" ? 0 : conf.Price);
			var cage = c.S.AddCage(c.Me);
			cage.CleanedAt = c.Now;
			return new JsonObject { ["status"] = "ok", ["user_cage"] = c.S.CageEntry(c.Me, cage) };
		}

		public static JsonNode SetCageName(Call c)
		{
			var cage = c.Me.Cage(c["userCageId"]) ?? throw new Refusal(404, "no cage");
			cage.Name = c["name"] ?? "";
			return Ok();
		}

		/// <summary>Makes the second tank the first (order 0) and the first tank order 1, as the game does; the gift basket moves along into the new first tank.</summary>
		public static JsonNode ChangeCagesOrder(Call c)
		{
			var first = c.Me.Cage(c["firstUserCageId"]);
			var second = c.Me.Cage(c["secondUserCageId"]);
			if (first == null || second == null) throw new Refusal(404, "no cage");
			(first.Order, second.Order) = (1, 0);
			var reply = Ok();
			var basket = c.Me.Items.Find(i => i.ItemId == Data.GiftBoxId && !i.InInventory);
			var newFirst = c.Me.OrderedCages.First();
			if (basket != null && basket.CageId != newFirst.Id)
			{
				basket.CageId = newFirst.Id;
				reply["gift_box"] = c.S.ItemJson(basket);
				reply["resources"] = ItemResources(Data.ItemById(Data.GiftBoxId).Pack);
			}
			return reply;
		}

		/// <summary>
		/// Opens a full chest: the player's own (chest_money, chest_exp; the feathers come with the
		/// next sync) or a friend's tank's (friend_chest_money, friend_chest_exp). Chests refill
		/// after ChestRefillSeconds.
		/// </summary>
		public static JsonNode setOpenChest(Call c)
		{
			var cage = c.S.FindCage(c["userCageId"]) ?? throw new Refusal(404, "no cage");
			if (cage.OwnerId == c.Me.Id)
			{
				if (!c.Me.ChestFull(c.Now)) return new JsonObject { ["status"] = "empty" };
				c.Me.ChestOpenedAt = c.Now;
				c.Me.Money += Data.ChestMoney;
				c.AddExp(Data.ChestExp);
			}
			else
			{
				if (cage.ChestOpenedAt >= 0 && c.Now - cage.ChestOpenedAt < Data.ChestRefillSeconds) return new JsonObject { ["status"] = "empty" };
				cage.ChestOpenedAt = c.Now;
				c.Me.Money += Data.FriendChestMoney;
				c.AddExp(Data.FriendChestExp);
			}
			return Ok();
		}

		/// <summary>A ready producer (oyster) starts again; its feather comes with the next sync.</summary>
		public static JsonNode ClaimPearl(Call c)
		{
			var item = c.Me.Item(c["userItemId"]) ?? throw new Refusal(404, "no item");
			var t = Data.ItemById(item.ItemId);
			if (t.ClaimSeconds == 0 || item.ClaimAt > c.Now) return new JsonObject { ["status"] = "not_ready" };
			item.ClaimAt = c.Now + t.ClaimSeconds;
			return Ok();
		}

		// ---- fish and items -------------------------------------------------------------------

		/// <summary>Buys a fish into the tank on screen at its coin or feather price (free from an offer, into the inventory).</summary>
		public static JsonNode BuyBirdAsync(Call c)
		{
			var f = Data.FishById(c["birdId"]) ?? throw new Refusal(404, "no such fish");
			var cage = c.MyCage();
			if (c.Me.Level < f.Level) throw new Refusal(403, "level too low");
			bool fromOffer = c.R.Int("fromOffer") == 1;
			if (!fromOffer && c.Me.Birds.Count(b => b.CageId == cage.Id && !b.InInventory) >= MaxFishInCage) throw new Refusal(409, "tank full");
			if (!fromOffer) c.Charge(f.Price, f.Feather);
			c.AddExp(f.BuyExp);
			int stage = Math.Clamp(c.R.Int("stage", 2), 1, 3);
			var b = c.S.AddBird(c.Me, f, cage.Id, string.IsNullOrEmpty(c["name"]) ? f.Name : c["name"], c.R.Int("gender") == 1 ? 1 : 0, stage);
			// A fish of a special offer goes to the inventory (the client puts it there).
			b.InInventory = fromOffer;
			return new JsonObject { ["status"] = "ok", ["parrot"] = c.S.BirdJson(b), ["resources"] = BirdResources(f.Specie) };
		}

		/// <summary>Buys an item into the tank on screen; isGift is the starter gift basket, given once.</summary>
		public static JsonNode BuyItem(Call c)
		{
			var t = Data.ItemById(c["itemId"]);
			if (t == null || t.Pack == null) throw new Refusal(404, "no such item");
			var cage = c.MyCage();
			if (c.R.Bool("isGift"))
			{
				if (t.Id != Data.GiftBoxId || c.Me.HasGiftBox) throw new Refusal(409, "gift box already given");
				c.Me.HasGiftBox = true;
				cage = c.Me.OrderedCages.First();
			}
			else
			{
				if (t.Id == Data.GiftBoxId) throw new Refusal(403, "not for sale");
				if (c.Me.Level < t.Level) throw new Refusal(403, "level too low");
				c.Charge(t.Price, t.Feather);
				c.AddExp(t.BuyExp);
			}
			var item = c.S.AddItem(c.Me, t, cage.Id, c["position"]);
			return new JsonObject { ["status"] = "ok", ["item"] = c.S.ItemJson(item), ["resources"] = ItemResources(t.Pack) };
		}

		public static JsonNode BuyTheme(Call c)
		{
			var t = Data.ItemById(c["themeId"]);
			if (t == null || t.Type != "background") throw new Refusal(404, "no such theme");
			if (c.Me.Themes.Contains(t.Id)) return new JsonObject { ["status"] = "owned" };
			if (c.R.Int("fromOffer") == 0)
			{
				if (c.Me.Level < t.Level) throw new Refusal(403, "level too low");
				c.Charge(t.Price, t.Feather);
				c.NoEvents = true;
			}
			c.Me.Themes.Add(t.Id);
			return Ok();
		}

		/// <summary>Sells an adult fish for its coin (or feather) price; its experience comes with the next sync.</summary>
		public static JsonNode SellBird(Call c)
		{
			var b = c.Me.Bird(c["userBirdId"]) ?? throw new Refusal(404, "no fish");
			c.S.Age(b);
			if (b.Stage < 3) throw new Refusal(409, "only adults can be sold");
			var f = Data.FishById(b.FishId);
			if (f.SellFeather > 0) c.Me.Feather += f.SellFeather; else c.Me.Money += f.Sell;
			c.Me.Birds.Remove(b);
			return Ok();
		}

		public static JsonNode SellItem(Call c)
		{
			var i = c.Me.Item(c["userItemId"]) ?? throw new Refusal(404, "no item");
			var t = Data.ItemById(i.ItemId);
			if (t.SellFeather > 0) c.Me.Feather += t.SellFeather; else c.Me.Money += t.Sell;
			c.Me.Items.Remove(i);
			return Ok();
		}

		public static JsonNode SetBirdName(Call c)
		{
			(c.Me.Bird(c["userBirdId"]) ?? throw new Refusal(404, "no fish")).Name = c["name"] ?? "";
			return Ok();
		}

		/// <summary>
		/// flag 1 puts a fish ("creature") or an item into the inventory (status "full" at the
		/// inventory_types limit); flag 0 takes it out into userCageId and sends its resources.
		/// </summary>
		public static JsonNode SetInventoryFlag(Call c)
		{
			bool fish = c["type"] == "creature";
			string id = c["userObjectId"];
			bool put = c.R.Int("flag") == 1;
			int limit = Data.InventoryLimits[c.Me.Inventory];
			if (fish)
			{
				var b = c.Me.Bird(id) ?? throw new Refusal(404, "no fish");
				if (put && !b.InInventory && c.Me.Birds.Count(x => x.InInventory) >= limit) return new JsonObject { ["status"] = "full" };
				var cage = c.MyCage();
				if (!put && b.InInventory && c.Me.Birds.Count(x => x.CageId == cage.Id && !x.InInventory) >= MaxFishInCage) return new JsonObject { ["status"] = "cage_full" };
				b.InInventory = put;
				if (!put) b.CageId = cage.Id;
				return put ? Ok() : new JsonObject { ["status"] = "ok", ["resources"] = BirdResources(b.Specie) };
			}
			var i = c.Me.Item(id) ?? throw new Refusal(404, "no item");
			if (put && !i.InInventory && c.Me.Items.Count(x => x.InInventory) >= limit) return new JsonObject { ["status"] = "full" };
			i.InInventory = put;
			if (!put) i.CageId = c.MyCage().Id;
			return put ? Ok() : new JsonObject { ["status"] = "ok", ["resources"] = ItemResources(Data.ItemById(i.ItemId).Pack) };
		}

		public static JsonNode ChangeParrotCage(Call c)
		{
			var b = c.Me.Bird(c["userBirdId"]) ?? throw new Refusal(404, "no fish");
			var cage = c.Me.Cage(c["userCageId"]) ?? throw new Refusal(404, "no cage");
			if (c.Me.Birds.Count(x => x.CageId == cage.Id && !x.InInventory) >= MaxFishInCage) throw new Refusal(409, "tank full");
			b.CageId = cage.Id;
			return Ok();
		}

		public static JsonNode ChangeItemCage(Call c)
		{
			var i = c.Me.Item(c["userItemId"]) ?? throw new Refusal(404, "no item");
			i.CageId = (c.Me.Cage(c["userCageId"]) ?? throw new Refusal(404, "no cage")).Id;
			return Ok();
		}

		/// <summary>Resources of a fish kind (birdId) or species (specie), with the kind's data for a preview.</summary>
		public static JsonNode getBirdResources(Call c)
		{
			var f = Data.FishById(c["birdId"]) ?? Data.Fish.Find(x => x.Specie == c["specie"]) ?? throw new Refusal(404, "no such fish");
			var parrot = Data.ShopFish(f);
			parrot["colors"] = f.Id;
			parrot["properties"] = new JsonObject { ["colours"] = new JsonArray(f.Colour), ["base_colour_names"] = new JsonArray(f.ColourName), ["egg_type"] = 0 };
			return new JsonObject { ["status"] = "ok", ["resources"] = BirdResources(f.Specie), ["parrot"] = parrot };
		}

		/// <summary>
		/// Breeds two adult fish of one species and opposite genders that are ready: the egg goes
		/// into the tank on screen, the parents wait breed_period, an elixir is used up, the tank
		/// (and the player's club) gain breedExp, and the breed log gets the entry. The breed price
		/// itself comes with the next sync.
		/// </summary>
		public static JsonNode BreedBirds(Call c)
		{
			var a = c.Me.Bird(c["firstUserBirdId"]);
			var b = c.Me.Bird(c["secondUserBirdId"]);
			if (a == null || b == null) throw new Refusal(404, "no fish");
			c.S.Age(a); c.S.Age(b);
			if (a.Stage < 3 || b.Stage < 3 || a.Gender == b.Gender || a.Specie != b.Specie) throw new Refusal(409, "these fish cannot breed");
			if (a.BreedReadyAt > c.Now || b.BreedReadyAt > c.Now) throw new Refusal(409, "not ready to breed");
			var cage = c.MyCage();
			if (c.Me.Birds.Count(x => x.CageId == cage.Id && !x.InInventory) >= MaxFishInCage) throw new Refusal(409, "tank full");
			int elixir = c.R.Int("elixirId");
			if (elixir > 0)
			{
				if (c.Me.Elixirs.GetValueOrDefault(elixir) <= 0) throw new Refusal(402, "no such elixir");
				c.Me.Elixirs[elixir]--;
			}
			var mother = a.Gender == 0 ? a : b;
			var father = a.Gender == 0 ? b : a;
			int breedType = Math.Clamp(c.R.Int("breedType"), 0, 3);
			var from = random.Next(2) == 0 ? mother : father;
			var child = c.S.AddBird(c.Me, Data.FishById(from.FishId), cage.Id, c["name"] ?? from.Name, c.R.Int("gender") == 1 ? 1 : 0, 1);
			if (breedType > 1) // 1: the parents' own colours (BREED_TYPE_PARENTS); above: mixed
			{
				child.Colours = mother.Colours.Concat(father.Colours).Distinct().Take(2).ToArray();
				child.ColourNames = mother.ColourNames.Concat(father.ColourNames).Distinct().Take(2).ToArray();
			}
			child.EggType = breedType;
			child.BreedCategory = from.BreedCategory;
			a.BreedReadyAt = b.BreedReadyAt = c.Now + Data.BreedMinutes * 60;
			int clubExp = Math.Max(0, c.R.Int("breedExp"));
			cage.Exp += clubExp;
			cage.Level = Math.Max(cage.Level, c.R.Int("cageLevel"));
			c.AddExp(Data.BreedingExp);
			if (c.Me.ClanId != null && c.S.Clans.TryGetValue(c.Me.ClanId, out var clan) && clubExp > 0)
			{
				clan.Exp += clubExp;
				Post(c, clan, "add_club_exp", null, null, new JsonObject { ["exp"] = clan.Exp });
			}
			JsonObject Props(Bird x) => new JsonObject { ["colours"] = Data.Strs(x.Colours), ["egg_type"] = x.EggType };
			c.Me.BreedLog.Insert(0, new JsonObject {
				["parrot_id_mother"] = mother.FishId, ["parrot_id_father"] = father.FishId, ["parrot_id"] = child.FishId,
				["user_parrot_id"] = int.Parse(child.Id), ["user_cage_id"] = int.Parse(cage.Id), ["name"] = child.Name,
				["mother_properties"] = Props(mother), ["father_properties"] = Props(father), ["properties"] = Props(child),
				["specie"] = child.Specie, ["father_name"] = father.Name, ["mother_name"] = mother.Name, ["elixir_id"] = elixir,
			});
			return new JsonObject { ["status"] = "ok", ["parrot"] = c.S.BirdJson(child), ["resources"] = BirdResources(child.Specie) };
		}

		public static JsonNode GetCrossBreededPets(Call c)
		{
			var species = c.Me.BreedLog.Select(l => l["specie"].ToString()).Distinct().ToList();
			return new JsonObject {
				["status"] = "ok",
				["cross_breed_log"] = Data.Arr(c.Me.BreedLog.Select(l => l.DeepClone())),
				["resources"] = new JsonObject {
					["url"] = Data.HostUrl, ["birds_xmls"] = new JsonArray(),
					["birds"] = Data.Arr(species.Select(s => (JsonNode)new JsonObject { ["specie"] = s, ["images"] = Data.Strs(Data.SpeciesFiles(s)) })) },
			};
		}

		/// <summary>The shop catalogue: fish kinds ("parrots") and items (themes included, the gift basket not).</summary>
		public static JsonNode getShopItems(Call c) => new JsonObject {
			["parrots"] = Data.Arr(Data.Fish.Select(f => (JsonNode)Data.ShopFish(f))),
			["items"] = Data.Arr(Data.Items.Where(t => t.Id != Data.GiftBoxId).Select(t => (JsonNode)Data.ShopItem(t))),
		};
	}
}
