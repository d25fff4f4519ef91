// Stand-in for the game's server: its data in the plainest working form — the config that
// ConfigData reads, the catalogue (species, fish, items, themes, elixirs, goals, news) and the files
// the game downloads (atlas "pack" files and XML for src/loader, the fish's Spine files, blank PNG
// images made in code).
using System.IO.Compression;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class Species { public string Id, Name; public float Speed; }

	/// <summary>A kind of fish sold in the shop (a "parrot" in the game's JSON).</summary>
	public class FishType
	{
		public string Id, Specie, Name, Colour, ColourName;
		public int Level, Price, Feather, Sell, SellFeather, SellExp, BuyExp, BreedPrice;
	}

	/// <summary>An item kind: accessory, decoration, theme (type "background") or the gift basket; Type is also its shop category.</summary>
	public class ItemType
	{
		public string Id, Pack, Name, Type, PositionType = "bottom", Description = "";
		public bool Standable, Animate, New;
		public int Level = 1, Price, Feather, Sell, SellFeather, BuyExp, MaxValue, ClaimSeconds;
	}

	public static class Data
	{
		public const string HostUrl = "http://contenthost.example/fishgame_new/";
		public const int EggMinutes = 10, TeenMinutes = 30, BreedMinutes = 60, ChestRefillSeconds = 4 * 3600, DirtySeconds = 2 * 3600;
		public const int ChestMoney = 50, ChestExp = 10, ChestFeather = 1, FriendChestMoney = 20, FriendChestExp = 5;
		public const int UnlockFeather = 3, CleanMoney = 10, CleanExp = 5, FeederExp = 5, FriendFeederExp = 3, BreedingExp = 20, InviteBonus = 10;
		public const double FeederMoney = 0.5, FriendFeederMoney = 0.25;
		public static readonly int[] InventoryLimits = { 5, 10 };
		public const int GiftClaimSeconds = 3600, GiftExpireSeconds = 3 * 24 * 3600, ItemFrame = 64, FishW = 48, FishH = 32;

		public static readonly List<Species> Species = new List<Species> {
			new Species { Id = "1", Name = "Goldfish", Speed = 1f },
			new Species { Id = "2", Name = "Angelfish", Speed = 0.8f },
			new Species { Id = "3", Name = "Seahorse", Speed = 0.5f },
		};

		public static readonly List<FishType> Fish = new List<FishType> {
			new FishType { Id = "101", Specie = "1", Name = "Goldfish", Colour = "FF9900", ColourName = "orange", Level = 1, Price = 100, Sell = 50, SellExp = 5, BuyExp = 10, BreedPrice = 50 },
			new FishType { Id = "102", Specie = "1", Name = "Red Goldfish", Colour = "DD2200", ColourName = "red", Level = 2, Price = 150, Sell = 75, SellExp = 5, BuyExp = 15, BreedPrice = 60 },
			new FishType { Id = "201", Specie = "2", Name = "Angelfish", Colour = "3366FF", ColourName = "blue", Level = 2, Price = 300, Sell = 150, SellExp = 10, BuyExp = 20, BreedPrice = 100 },
			new FishType { Id = "301", Specie = "3", Name = "Seahorse", Colour = "FFDD00", ColourName = "yellow", Level = 3, Feather = 5, SellFeather = 2, SellExp = 15, BuyExp = 30, BreedPrice = 150 },
		};

		public const string GiftBoxId = "419", FeederId = "11", DefaultTheme = "1";

		public static readonly List<ItemType> Items = new List<ItemType> {
			new ItemType { Id = "11", Pack = "food", Name = "Feeder", Type = "food", Price = 50, Sell = 25, BuyExp = 5, MaxValue = 10 },
			new ItemType { Id = "21", Pack = "deco", Name = "Rock", Type = "decorative", Standable = true, Price = 80, Sell = 40, BuyExp = 5 },
			new ItemType { Id = "22", Pack = "deco", Name = "Plant", Type = "decorative", Price = 60, Sell = 30, BuyExp = 5 },
			new ItemType { Id = "23", Pack = "deco", Name = "Shell", Type = "decorative", New = true, Level = 2, Feather = 3, SellFeather = 1, BuyExp = 10 },
			new ItemType { Id = "31", Pack = "deco", Name = "Oyster", Type = "producer", Level = 2, Price = 200, Sell = 100, BuyExp = 10, ClaimSeconds = 3600 },
			new ItemType { Id = GiftBoxId, Pack = "gift", Name = "Gift basket", Type = "collect" },
			new ItemType { Id = "1", Name = "Ocean", Type = "background" },
			new ItemType { Id = "2", Name = "Reef", Type = "background", Level = 2, Price = 500 },
			new ItemType { Id = "3", Name = "Lagoon", Type = "background", Price = 300 },
		};

		public static readonly string[] FemaleNames = { "Bella", "Daisy", "Coco", "Ginger" };
		public static readonly string[] MaleNames = { "Bubbles", "Finn", "Nemo", "Rocky" };

		public const int MaxLevel = 40;
		/// <summary>Experience at which a player of this level reaches the next one (config.leveling[level]).</summary>
		public static int Leveling(int level) => 100 * level * level;

		public static FishType FishById(string id) => Fish.Find(f => f.Id == id);
		public static ItemType ItemById(string id) => Items.Find(i => i.Id == id);
		public static IEnumerable<string> Packs => Items.Where(i => i.Pack != null).Select(i => i.Pack).Distinct();

		/// <summary>Club levels (ClanLevelData): club exp ranges, each with a spin boost.</summary>
		public static JsonArray ClanLevels() => Arr(Enumerable.Range(1, 5).Select(l => (JsonNode)new JsonObject {
			["level"] = l, ["min_exp"] = ClanLevelExp(l), ["max_exp"] = ClanLevelExp(l + 1),
			["boosts"] = new JsonArray(new JsonObject { ["type"] = "spin_upgrade", ["value"] = 5 * l, ["name"] = "Spin upgrade" }) }));

		public static int ClanLevelExp(int level) => 500 * (level - 1) * level;

		public static JsonArray Arr(IEnumerable<JsonNode> nodes) => new JsonArray(nodes.ToArray());
		public static JsonArray Ints(params int[] values) => Arr(values.Select(v => (JsonNode)v));
		public static JsonArray Strs(IEnumerable<string> values) => Arr(values.Select(v => (JsonNode)v));

		/// <summary>The config object with every key ConfigData requires. updateVersion is the server's setting.</summary>
		public static JsonObject Config(int updateVersion, int shopItemsVersion = 1)
		{
			var leveling = new int[MaxLevel + 1];
			for (int i = 1; i < leveling.Length; i++) leveling[i] = Leveling(i);
			var specie = new JsonObject();
			foreach (var s in Species) specie[s.Id] = new JsonObject { ["name"] = s.Name, ["speed"] = s.Speed };
			string[] hsvNames = { "red", "orange", "yellow", "green", "blue", "purple" };
			int[] hsv = { 0, 15, 15, 45, 45, 70, 70, 160, 160, 260, 260, 345 };
			return new JsonObject {
				["leveling"] = Ints(leveling),
				["chest_money"] = ChestMoney, ["chest_exp"] = ChestExp, ["chest_feather"] = ChestFeather,
				["friend_chest_money"] = FriendChestMoney, ["friend_chest_exp"] = FriendChestExp,
				["happy_money"] = 2, ["happy_exp"] = 2, ["friend_happy_money"] = 1, ["friend_happy_exp"] = 1,
				["breed_happy_min"] = 50, ["hunger_money"] = 1, ["hunger_exp"] = 1,
				["feeder_money"] = FeederMoney, ["feeder_fill_exp"] = FeederExp, ["friend_feeder_money"] = FriendFeederMoney, ["friend_feeder_fill_exp"] = FriendFeederExp,
				["clean_cage_money"] = CleanMoney, ["clean_cage_exp"] = CleanExp, ["breeding_exp"] = BreedingExp,
				["max_type_count"] = 7, ["show_edit_cages_level"] = 3, ["enable_cross_breeding"] = 1,
				["free_speedup_minutes"] = 5, ["buy_parrot_exp"] = 10, ["buy_item_exp"] = 5,
				["friend_chest_elixir_prob"] = 20, ["elixir_unlock_level"] = 3,
				["specie"] = specie,
				["cage_level"] = Arr(new[] { (1, 0, 1), (2, 500, 2), (3, 2000, 3), (4, 8000, 4) }.Select(c =>
					(JsonNode)new JsonObject { ["id"] = c.Item1, ["level"] = c.Item1, ["exp"] = c.Item2, ["nest_count"] = c.Item3 })),
				["walk_birds_species"] = new JsonArray(),
				["swimming_birds_species"] = Strs(Species.Select(s => s.Id)),
				["male_female_birds_species"] = Strs(Species.Select(s => s.Id)),
				["happy_speed"] = 0.5, ["hunger_speed"] = 0.5, ["invite_bonus"] = InviteBonus,
				["cages"] = Arr(Cages.Select(c => (JsonNode)new JsonObject { ["level"] = c.Level, ["price"] = c.Price, ["type"] = c.Type })),
				["hsv_range"] = Arr(hsvNames.Select((n, i) => (JsonNode)new JsonObject { ["name"] = n, ["range"] = Ints(hsv[2 * i], hsv[2 * i + 1]) })),
				["elixirs"] = Arr(Elixirs.Select(e => (JsonNode)new JsonObject {
					["id"] = e.Id, ["name"] = e.Name, ["hue"] = e.Hue, ["price_currency"] = "feather", ["price"] = e.Price,
					["chest_probability"] = 30,
					["count_probability"] = new JsonArray(new JsonObject { ["probability"] = 70, ["count"] = 1 }, new JsonObject { ["probability"] = 30, ["count"] = 2 }) })),
				["payment_packages"] = new JsonObject {
					["coin"] = Arr(CoinPackages.Select(p => (JsonNode)new JsonArray(p.Usd, p.Amount, p.Discount))),
					["feather"] = Arr(FeatherPackages.Select(p => (JsonNode)new JsonArray(p.Usd, p.Amount, p.Discount))),
					["coin_skus"] = Strs(CoinPackages.Select(p => p.Sku)),
					["feather_skus"] = Strs(FeatherPackages.Select(p => p.Sku)),
				},
				["easter_gifts"] = new JsonObject {
					["birds"] = Ints(101, 201), ["items"] = Ints(21, 22), ["coin"] = Ints(50, 100), ["feather"] = Ints(1, 2) },
				["enable_easter"] = 0, ["easter_chickens"] = new JsonArray(),
				["inventory_types"] = Arr(InventoryLimits.Select((n, i) => (JsonNode)new JsonObject {
					["id"] = i, ["birds_limit"] = n, ["items_limit"] = n, ["expand_feather"] = 10 * (i + 1) })),
				["gifts_probability"] = new JsonObject { ["birds"] = 20, ["items"] = 30, ["coin"] = 30, ["feather"] = 10, ["elixir"] = 10 },
				["roulette_staff"] = Ints(1, 2, 3, 4, 5, 6),
				["club_exp_coefficient"] = 1.5,
				["halloween_candies_probabilites"] = new JsonArray(), ["christmas_toys_probabilites"] = new JsonArray(),
				["package_stuff"] = new JsonObject(),
				["send_notifications"] = 1, ["allow_sharing"] = 0, ["shop_items_version"] = shopItemsVersion, ["goal_limit"] = 5,
				["goal_list_version"] = 1, ["show_goals"] = 1, ["video_ads_limit"] = 10, ["goal_skip_feather"] = 10,
				["ad_reward_feathers"] = 2, ["show_roulette"] = 1, ["roulette_free_spins"] = 1, ["roulette_spin_feather"] = 2,
				["show_ads"] = 1, ["show_ad_package"] = 1, ["tutorial_flag"] = 1, ["show_banner"] = 0, ["clear_local_cache"] = 0, ["enable_gifts"] = 1,
				["easter_gift_delay_for_friend"] = 60, ["new_easter_gift_delay_for_friend"] = 60, ["create_clan_coins"] = 500,
				["pulling_seconds"] = 10, ["max_members_in_clan"] = 20, ["show_clubexp_view"] = 1, ["items_data_version"] = 1,
				["update_version"] = updateVersion, ["update_dialog_text"] = "A new version is available.",
				["update_dialog_url"] = HostUrl + "update", ["instant_grow_feather"] = 1, ["remove_friend_delay"] = 24,
				["remove_friend_limit"] = 4, ["oyster_claim_feather"] = 1, ["fish_unlock_feather"] = UnlockFeather, ["item_unlock_feather"] = UnlockFeather, ["theme_unlock_feather"] = UnlockFeather, ["oyster_produce_time"] = 3600,
				["easter_claim_feather"] = 2, ["min_period_toset_notification"] = 1,
				["breed_categories"] = Arr(BreedCategories.Select(b => (JsonNode)new JsonObject {
					["name"] = b.Name, ["id"] = b.Id,
					["egg_probability"] = "{\"parents\":70,\"randomly_mixed_colors\":10,\"nice_colors\":10,\"priority_mother_father\":10}",
					["spin_in_feathers"] = "{\"f\":[" + string.Join(",", b.Spins) + "]}",
					["respin_expand_percents"] = "[10,20,30]" })),
			};
		}

		public static readonly (int Level, int Price, string Type)[] Cages = { (1, 0, "coin"), (3, 1000, "coin"), (5, 20, "feather"), (8, 5000, "coin") };
		public static readonly (int Id, string Name, int Hue, int Price)[] Elixirs = { (1, "Red elixir", 0, 5), (2, "Green elixir", 120, 5), (3, "Blue elixir", 220, 8) };
		public static readonly (double Usd, int Amount, int Discount, string Sku)[] CoinPackages = { (0.99, 1000, 0, "coins_1"), (4.99, 6000, 10, "coins_2"), (9.99, 13000, 20, "coins_3"), (19.99, 28000, 30, "coins_4") };
		public static readonly (double Usd, int Amount, int Discount, string Sku)[] FeatherPackages = { (0.99, 10, 0, "feathers_1"), (4.99, 60, 10, "feathers_2"), (9.99, 130, 20, "feathers_3"), (19.99, 280, 30, "feathers_4") };
		public static readonly (int Id, string Name, int[] Spins)[] BreedCategories = { (1, "Common", new[] { 0, 2, 4 }), (2, "Rare", new[] { 2, 4, 8 }) };

		/// <summary>Goals in the shape GoalData reads; goal_type is GoalData's TYPE_ code (Constants.GOALS_DESCRIPTION index + 1).
		/// Value is the good a goal is about (an item or fish id; 0 for any).</summary>
		public static readonly (long Id, string Title, int Type, int Count, int Coin, int Exp, int Feather, int MinLevel, int Value)[] Goals = {
			(1, "Spend coins", 18, 100, 100, 20, 0, 1, 0), (2, "Love your fish", 14, 5, 50, 10, 0, 1, 0),
			(3, "Clean a tank", 16, 1, 50, 10, 1, 1, 0), (4, "Empty the chest", 21, 1, 30, 10, 0, 1, 0),
			(5, "Breed a fish", 22, 1, 200, 50, 2, 2, 0), (6, "Get a second tank", 5, 2, 300, 50, 3, 3, 0),
			(7, "Buy a plant", 4, 1, 40, 10, 0, 1, 22),
		};

		public static readonly (int Id, string Title, string Description, int Cards)[] News = {
			(1, "Welcome", "Welcome to your new aquarium!", 2), (2, "Clubs", "Join a club and chat with other players.", 1),
		};

		/// <summary>A shop entry in the shape ShopItemData reads ("type" is the shop category).</summary>
		public static JsonObject ShopItem(ItemType t) => new JsonObject {
			["item_id"] = t.Id, ["type"] = t.Type, ["name"] = t.Name,
			["description"] = t.Description, ["level"] = t.Level, ["price"] = t.Price, ["buy_price_feather"] = t.Feather, ["sale"] = 0,
			["sell_price_coins"] = t.Sell, ["buy_exp"] = t.BuyExp, ["is_new"] = t.New ? 1 : 0, ["is_special"] = 0, ["is_animate"] = t.Animate ? 1 : 0, ["spine"] = 0,
		};

		/// <summary>A shop entry in the shape ShopBirdData reads.</summary>
		public static JsonObject ShopFish(FishType f) => new JsonObject {
			["parrot_id"] = f.Id, ["specie"] = f.Specie, ["name"] = f.Name, ["level"] = f.Level, ["price"] = f.Price,
			["buy_price_feather"] = f.Feather, ["sale"] = 0, ["sell_price_coins"] = f.Sell, ["buy_exp"] = f.BuyExp, ["capacity"] = 1,
			["is_new"] = 0, ["is_special"] = 0,
		};

		// ---- files -------------------------------------------------------------------------

		/// <summary>A species' Spine files (the fish behaviours drive Spine fish only); shop.json is the preview's skeleton.</summary>
		public static string[] SpeciesFiles(string specie) => new[] { "skeleton.json", "skeleton.atlas.txt", "skeleton.png", "shop.json" }.Select(f => "birds/" + specie + "/" + f).ToArray();
		public static string[] PackFiles(string pack) => new[] { "items/" + pack + "/pack", "items/" + pack + "/pack.png" };
		public static string[] ThemeFiles(string theme) => new[] { "backgrounds/" + theme + "/" + theme + ".png" };
		public const string ItemsXml = "items/items_data.xml";

		/// <summary>
		/// The bytes of a file the game downloads, by its path under the host, or null when there is
		/// none: texturePacker atlases, loader XML, blank PNG images (any .png/.jpg).
		/// </summary>
		public static byte[] File(string path)
		{
			string[] p = path.Trim('/').Split('/');
			int i = Array.IndexOf(p, "fishgame_new");
			if (i >= 0) p = p.Skip(i + 1).ToArray();
			string name = p[^1];
			if (p.Length == 3 && p[0] == "birds" && p[1] == "birds_xmls" && FishById(Path.GetFileNameWithoutExtension(name)) != null)
				return Encoding.UTF8.GetBytes("<bird footX=\"" + FishW / 2 + "\" footY=\"0\"><keyframe name=\"swim\" start=\"0\" end=\"1\" loop=\"0\" delay=\"0\"/>"
					+ "<keyframe name=\"eat\" start=\"2\" end=\"3\"/></bird>");
			if (p.Length == 3 && p[0] == "birds" && Species.Any(s => s.Id == p[1]))
			{
				if (name.EndsWith(".json")) return Encoding.UTF8.GetBytes("{\"skeleton\":{\"width\":" + FishW + ",\"height\":" + FishH + "},\"bones\":[{\"name\":\"root\"}],\"animations\":{\"swim\":{}}}");
				if (name == "skeleton.atlas.txt") return Encoding.UTF8.GetBytes("skeleton.png\nformat: RGBA8888\nfilter: Linear,Linear\nrepeat: none\n");
				if (name == "skeleton.png") return Png(FishW, FishH);
			}
			if (p.Length == 2 && p[0] == "items" && name == "items_data.xml")
			{
				var sb = new StringBuilder("<items>");
				foreach (var t in Items.Where(t => t.Pack != null))
					sb.Append("<item id=\"" + t.Id + "\"" + (t.Standable || t.Type == "food" ? " point1_x=\"4\" point1_y=\"8\" point2_x=\"" + (ItemFrame - 4) + "\" point2_y=\"20\"" : "") + "/>");
				return Encoding.UTF8.GetBytes(sb.Append("</items>").ToString());
			}
			if (p.Length == 3 && p[0] == "items" && Packs.Contains(p[1]))
			{
				// A producer's produce, open and close animation runs over frames 0-50; other kinds have one frame.
				var frames = Items.Where(t => t.Pack == p[1]).SelectMany(t => Enumerable.Range(0, t.Type == "producer" ? 51 : 1).Select(k => (t.Id, k))).ToList();
				if (name == "pack") return Atlas(frames, ItemFrame, ItemFrame);
				if (name == "pack.png") return Png(ItemFrame * frames.Count, ItemFrame);
			}
			if (p.Length == 3 && p[0] == "backgrounds" && name == p[1] + ".png") return Png(800, 480);
			if (name.EndsWith(".png") || name.EndsWith(".jpg")) return Png(64, 64);
			return null;
		}

		/// <summary>A texturePacker pack file: one page "pack.png", regions laid out left to right.</summary>
		static byte[] Atlas(List<(string Name, int Index)> regions, int w, int h)
		{
			var sb = new StringBuilder("pack.png\nformat: RGBA8888\nfilter: Linear,Linear\nrepeat: none\n");
			for (int i = 0; i < regions.Count; i++)
				sb.Append(regions[i].Name + "\n  rotate: false\n  xy: " + i * w + ", 0\n  size: " + w + ", " + h + "\n  orig: "
					+ w + ", " + h + "\n  offset: 0, 0\n  index: " + regions[i].Index + "\n");
			return Encoding.UTF8.GetBytes(sb.ToString());
		}

		static readonly Dictionary<(int, int), byte[]> pngs = new Dictionary<(int, int), byte[]>();
		static uint[] crcTable;

		/// <summary>A blank (fully transparent) RGBA PNG of the given size.</summary>
		public static byte[] Png(int w, int h)
		{
			lock (pngs)
			{
				if (pngs.TryGetValue((w, h), out var cached)) return cached;
				var raw = new MemoryStream();
				using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true)) z.Write(new byte[h * (w * 4 + 1)]);
				var png = new MemoryStream();
				png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
				var ihdr = new byte[13];
				BE(ihdr, 0, (uint)w); BE(ihdr, 4, (uint)h);
				ihdr[8] = 8; ihdr[9] = 6;
				Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", raw.ToArray()); Chunk(png, "IEND", new byte[0]);
				return pngs[(w, h)] = png.ToArray();
			}
		}

		static void BE(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			var head = new byte[8];
			BE(head, 0, (uint)data.Length);
			Encoding.ASCII.GetBytes(type).CopyTo(head, 4);
			if (crcTable == null)
			{
				crcTable = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
					crcTable[n] = c;
				}
			}
			uint crc = 0xFFFFFFFF;
			foreach (byte b in head.Skip(4).Concat(data)) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			var tail = new byte[4];
			BE(tail, 0, crc ^ 0xFFFFFFFF);
			s.Write(head); s.Write(data); s.Write(tail);
		}
	}
}
