// Stand-in for the game's server: its state in memory (users, cages, fish, items, elixirs, gifts,
// goals, friends, clans with chat, inbox messages, news, ads, special offers) and the JSON shapes the game's
// parsers read (UserData, CageData, BirdData, ItemData, GiftData, FriendData, ChatItemData, OfferData).
using System.Text.Json.Nodes;

namespace GameServer
{
	public class User
	{
		public string Id, Name = "", DeviceId, GoogleId, GoogleName, FbId, RegistrationId, ClanId;
		public int Money = 1000, Feather = 20, Level = 1, Inventory = 1;
		public long Exp, LastOnline, ChestOpenedAt = -1;
		public bool HasGiftBox, FirstTime = true;
		public List<Cage> Cages = new List<Cage>();
		public List<Bird> Birds = new List<Bird>();
		public List<Item> Items = new List<Item>();
		public List<string> Themes = new List<string> { Data.DefaultTheme };
		public Dictionary<int, int> Elixirs = new Dictionary<int, int>();
		public List<string> Friends = new List<string>();
		public List<long> ClaimedGoals = new List<long>();
		/// <summary>Shop goods unlocked early: "type:code" → unlock id.</summary>
		public Dictionary<string, string> Unlocked = new Dictionary<string, string>();
		public List<JsonObject> BreedLog = new List<JsonObject>();
		public HashSet<string> Orders = new HashSet<string>();
		public List<int> RewardedAds = new List<int>();
		public List<Offer> Offers = new List<Offer>();
		public int SpentOnSpeedUps, RouletteSpins;

		public IEnumerable<Cage> OrderedCages => Cages.OrderBy(c => c.Order);
		public Cage Cage(string id) => Cages.Find(c => c.Id == id);
		public Bird Bird(string id) => Birds.Find(b => b.Id == id);
		public Item Item(string id) => Items.Find(i => i.Id == id);
		public bool ChestFull(long now) => ChestOpenedAt < 0 || now - ChestOpenedAt >= Data.ChestRefillSeconds;
	}

	/// <summary>A time-limited special offer of one player (user_info.user_offers, in OfferData's shape).</summary>
	public class Offer
	{
		public string Id = "1", UserOfferId = "1", Name = "Special offer", Description = "", Currency = "money", Sku = "offer_1", ThemeId = "0", CreatureId = "0";
		public int Coins, Feathers;
		public double Price = 9.99, DiscountPrice = 4.99;
		public long EndsAt;
		public bool Paid;

		public JsonObject Json(long now) => new JsonObject {
			["offer_id"] = Id, ["user_offer_id"] = UserOfferId, ["name"] = Name, ["description"] = Description, ["time_left"] = EndsAt - now,
			["reward"] = new JsonObject {
				["coins"] = Coins.ToString(), ["feathers"] = Feathers.ToString(), ["theme_id"] = ThemeId, ["creature_id"] = CreatureId,
				["price"] = Price.ToString(System.Globalization.CultureInfo.InvariantCulture),
				["discount_price"] = DiscountPrice.ToString(System.Globalization.CultureInfo.InvariantCulture), ["currency"] = Currency, ["sku"] = Sku } };
	}

	public class Cage
	{
		public string Id, OwnerId, Name = "", Theme = Data.DefaultTheme;
		public int Order, Exp, Level = 1, MaxBirds = 30;
		public long CleanedAt = long.MinValue / 2, ChestOpenedAt = -1;
	}

	public class Bird
	{
		public string Id, FishId, Specie, Name, CageId;
		public int Gender, Stage, Hunger = 100, EggType, BreedCategory = 1;
		public float Happiness = 100, Cleanness = 100;
		public long Birthdate, StageEndsAt, BreedReadyAt;
		public bool InInventory;
		public string[] Colours, ColourNames;
	}

	public class Item
	{
		public string Id, ItemId, CageId, Position = "dir:1,x:-1,y:-1,flip:1,zoom:0";
		public float Value;
		public long ClaimAt;
		public bool InInventory;
	}

	public class Gift
	{
		public int Id, GoodId;
		public string OwnerId, BasketId, Type, SenderId, SenderName, Message;
		public long ClaimAt, ExpireAt;
	}

	public class Clan
	{
		public string Id, Name, Icon, Description, OwnerId;
		public int TypeId, RequiredRating, Exp;
		public int Level => Enumerable.Range(1, 5).Last(l => Exp >= Data.ClanLevelExp(l));
		public List<ClanMember> Members = new List<ClanMember>();
		public List<string> Banned = new List<string>();
		public List<ChatMessage> Chat = new List<ChatMessage>();
	}

	public class ClanMember { public string UserId, Name, Role; public int Level; }

	public class ChatMessage
	{
		public string Id, Type, SenderId, SenderName, Message, TargetId, TargetName, Role;
		public double Time;
		public JsonObject Extra;
	}

	public class InboxMessage
	{
		public string Id, ToId, SenderId, SenderName, Type;
		public long Time;
		public JsonNode Extra, Actions;
	}

	/// <summary>An own cross-promotion ad of the ad server.</summary>
	public class Ad { public int Id, Probability = 100, RewardValue, FullscreenCount = 1; public string Title, Description, Package, RewardType = "feather"; }

	/// <summary>Everything the server keeps, guarded by one lock (the listener answers one request at a time).</summary>
	public class GameState
	{
		/// <summary>Sent as config.update_version; above the game's APP_VERSION (13) it forces the update dialog.</summary>
		public int UpdateVersion;
		/// <summary>Sent as config.shop_items_version; a change makes the client fetch the shop catalogue again.</summary>
		public int ShopItemsVersion = 1;
		/// <summary>Seconds added to the clock, so a test can let time pass (eggs hatch, chests refill).</summary>
		public long ClockOffset;
		public readonly object Lock = new object();
		/// <summary>File names answered with 404, so a test can fail a download.</summary>
		public HashSet<string> Unserved = new HashSet<string>();
		public Dictionary<string, User> Users = new Dictionary<string, User>();
		public List<Gift> Gifts = new List<Gift>();
		public Dictionary<string, Clan> Clans = new Dictionary<string, Clan>();
		public List<InboxMessage> Inbox = new List<InboxMessage>();
		public List<Ad> Ads = new List<Ad> { new Ad { Id = 1, Title = "Pet game", Description = "Try our other game", Package = "example.petgame", RewardValue = 2 } };
		public List<string> Logs = new List<string>();
		int nextId = 1000;
		double lastChatTime;

		public long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ClockOffset;
		public string NextId() => (++nextId).ToString();

		/// <summary>Chat times are unix seconds with a fraction, strictly increasing so the client's "newer than" polling sees each once.</summary>
		public double NextChatTime()
		{
			double t = Math.Round(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0 + ClockOffset, 3);
			return lastChatTime = Math.Max(t, Math.Round(lastChatTime + 0.001, 3));
		}

		public User UserById(string id) => id != null && Users.TryGetValue(id, out var u) ? u : null;
		public Cage FindCage(string cageId) => Users.Values.SelectMany(u => u.Cages).FirstOrDefault(c => c.Id == cageId);

		/// <summary>A new player: the first tank with a feeder, a plant and a pair of goldfish.</summary>
		public User NewUser(string id)
		{
			var u = new User { Id = id ?? NextId(), LastOnline = Now };
			u.Name = "Player " + u.Id;
			Users[u.Id] = u;
			var cage = AddCage(u);
			AddItem(u, Data.ItemById(Data.FeederId), cage.Id, "dir:1,x:200,y:120,flip:1,zoom:0");
			AddItem(u, Data.ItemById("22"), cage.Id, "dir:1,x:600,y:100,flip:1,zoom:0");
			AddBird(u, Data.FishById("101"), cage.Id, "Nemo", 1, 3);
			AddBird(u, Data.FishById("101"), cage.Id, "Daisy", 0, 3);
			return u;
		}

		public Cage AddCage(User u)
		{
			var c = new Cage { Id = NextId(), OwnerId = u.Id, Order = u.Cages.Count == 0 ? 0 : u.Cages.Max(x => x.Order) + 1 };
			u.Cages.Add(c);
			return c;
		}

		public Item AddItem(User u, ItemType t, string cageId, string position)
		{
			var i = new Item { Id = NextId(), ItemId = t.Id, CageId = cageId, Value = t.MaxValue, Position = position ?? "dir:1,x:-1,y:-1,flip:1,zoom:0" };
			if (t.ClaimSeconds > 0) i.ClaimAt = Now + t.ClaimSeconds;
			u.Items.Add(i);
			return i;
		}

		/// <summary>stage: 1 egg, 2 teenage, 3 adult (BirdData's numbers).</summary>
		public Bird AddBird(User u, FishType f, string cageId, string name, int gender, int stage)
		{
			var b = new Bird {
				Id = NextId(), FishId = f.Id, Specie = f.Specie, Name = name, CageId = cageId, Gender = gender, Stage = stage,
				Birthdate = Now, Colours = new[] { f.Colour }, ColourNames = new[] { f.ColourName },
			};
			b.StageEndsAt = stage == 1 ? Now + Data.EggMinutes * 60 : stage == 2 ? Now + Data.TeenMinutes * 60 : 0;
			u.Birds.Add(b);
			return b;
		}

		/// <summary>Moves a fish on through its stages by the clock (egg → teenage → adult).</summary>
		public void Age(Bird b)
		{
			while (b.Stage < 3 && b.StageEndsAt <= Now)
			{
				b.Stage++;
				b.StageEndsAt = b.Stage == 2 ? b.StageEndsAt + Data.TeenMinutes * 60 : 0;
			}
		}

		// ---- JSON in the shapes the game's parsers read -----------------------------------------

		static readonly string[] stages = { "", "egg", "teenage", "adult" };

		public JsonObject BirdJson(Bird b)
		{
			Age(b);
			var f = Data.FishById(b.FishId);
			long breedLeft = Math.Max(0, b.BreedReadyAt - Now);
			return new JsonObject {
				["user_parrot_id"] = b.Id, ["parrot_id"] = b.FishId, ["name"] = b.Name, ["gender"] = b.Gender, ["max_value"] = 100,
				["happiness"] = b.Happiness, ["hunger"] = b.Hunger, ["birthdate"] = b.Birthdate.ToString(), ["stage"] = stages[b.Stage],
				["can_breed"] = b.Stage == 3 && breedLeft == 0 ? 1 : 0, ["sell_exp"] = f.SellExp, ["specie"] = b.Specie, ["level"] = f.Level,
				["price"] = f.Price, ["sell_price_coins"] = f.Sell, ["buy_price_feather"] = f.Feather, ["sell_price_feather"] = f.SellFeather,
				["sele"] = 0, ["age"] = (int)Math.Max(0, b.StageEndsAt - Now), ["colors"] = b.FishId, ["capacity"] = 1,
				["cleanness"] = b.Cleanness, ["remain_breed_seconds"] = breedLeft, ["breed_period"] = Data.BreedMinutes,
				["egg_period"] = Data.EggMinutes, ["teen_period"] = Data.TeenMinutes,
				["properties"] = new JsonObject { ["colours"] = Data.Strs(b.Colours), ["base_colour_names"] = Data.Strs(b.ColourNames), ["egg_type"] = b.EggType },
				["spine"] = 1, ["breed_category"] = b.BreedCategory, ["breed_price_coins"] = f.BreedPrice, ["scale"] = 1,
			};
		}

		public JsonObject ItemJson(Item i)
		{
			var t = Data.ItemById(i.ItemId);
			return new JsonObject {
				["user_item_id"] = i.Id, ["item_id"] = i.ItemId, ["user_cage_id"] = i.CageId ?? "", ["current_value"] = i.Value,
				["max_value"] = t.MaxValue, ["pack_id"] = t.Pack, ["name"] = t.Name, ["position"] = i.Position,
				["position_type"] = t.PositionType, ["standable"] = t.Standable ? "1" : "0", ["is_animate"] = t.Animate ? "1" : "0",
				["level"] = t.Level, ["price"] = t.Price, ["sell_price_coins"] = t.Sell, ["buy_price_feather"] = t.Feather,
				["sell_price_feather"] = t.SellFeather, ["sale"] = 0, ["buy_exp"] = t.BuyExp, ["type"] = t.Type,
				["description"] = t.Description, ["claim_time"] = (int)Math.Max(0, i.ClaimAt - Now),
				// Producers never expire here (an expire_time of 0 reads as expired).
				["expire_time"] = t.ClaimSeconds > 0 ? int.MaxValue : 0, ["on_off"] = -1,
			};
		}

		/// <summary>Cage-list entry (CageData.initNotLoaded).</summary>
		public JsonObject CageEntry(User u, Cage c) => new JsonObject {
			["user_cage_id"] = c.Id, ["name"] = c.Name, ["cage_order"] = c.Order.ToString(), ["max_parrot"] = c.MaxBirds,
			["cage_parrot_counts"] = u.Birds.Count(b => b.CageId == c.Id && !b.InInventory),
		};

		/// <summary>Whole cage (CageData.init and CageData.getCageInfo: dirty and cageChestMoneyIsUsed as strings).</summary>
		public JsonObject CageJson(User u, Cage c)
		{
			var j = CageEntry(u, c);
			j["current_theme"] = c.Theme;
			j["cageChestMoneyIsUsed"] = c.ChestOpenedAt >= 0 && Now - c.ChestOpenedAt < Data.ChestRefillSeconds ? "1" : "0";
			j["from_embed"] = 0;
			j["dirty"] = Now - c.CleanedAt >= Data.DirtySeconds ? "1" : "0";
			j["user_id"] = u.Id;
			j["screen_width"] = 800;
			j["screen_height"] = 480;
			j["items"] = Data.Arr(u.Items.Where(i => i.CageId == c.Id && !i.InInventory).Select(i => (JsonNode)ItemJson(i)));
			j["parrots"] = Data.Arr(u.Birds.Where(b => b.CageId == c.Id && !b.InInventory).Select(b => (JsonNode)BirdJson(b)));
			j["exp"] = c.Exp;
			j["level"] = c.Level;
			return j;
		}

		public JsonObject GiftJson(Gift g) => new JsonObject {
			["id"] = g.Id, ["good_id"] = g.GoodId, ["type"] = g.Type, ["claim_time"] = (int)Math.Max(0, g.ClaimAt - Now),
			["expire_time"] = (int)Math.Max(0, g.ExpireAt - Now), ["sender_id"] = g.SenderId, ["message"] = g.Message, ["sender_name"] = g.SenderName,
		};

		/// <summary>FriendData's second shape (user_id, name, icon, clan_name; the club ones null without a club).</summary>
		public JsonObject FriendJson(User f)
		{
			var clan = f.ClanId != null && Clans.TryGetValue(f.ClanId, out var c) ? c : null;
			return new JsonObject {
				["user_id"] = f.Id, ["name"] = f.Name, ["icon"] = clan?.Icon, ["clan_name"] = clan?.Name,
				["experience"] = f.Exp, ["level"] = f.Level,
			};
		}

		public JsonObject MemberJson(ClanMember m) => new JsonObject { ["user_id"] = m.UserId, ["name"] = m.Name, ["role"] = m.Role, ["level"] = m.Level };

		public JsonObject ClanJson(Clan c) => new JsonObject {
			["clan_id"] = c.Id, ["name"] = c.Name, ["icon"] = c.Icon, ["description"] = c.Description, ["type"] = c.TypeId,
			["required_rating"] = c.RequiredRating, ["level"] = c.Level, ["exp"] = c.Exp, ["banned_users"] = Data.Strs(c.Banned),
			["members"] = Data.Arr(c.Members.Select(m => (JsonNode)MemberJson(m))),
		};

		public JsonObject ChatJson(ChatMessage m) => new JsonObject {
			["message_id"] = m.Id, ["timestamp"] = m.Time.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture),
			["type"] = m.Type, ["sender_user_id"] = m.SenderId, ["sender_name"] = Uri.EscapeDataString(m.SenderName ?? ""),
			["message"] = m.Message ?? "", ["target_user_id"] = m.TargetId ?? "", ["target_name"] = Uri.EscapeDataString(m.TargetName ?? ""),
			["role"] = m.Role ?? "", ["extra_object"] = m.Extra?.DeepClone(),
		};
	}
}
