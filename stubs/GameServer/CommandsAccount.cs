// Stand-in for the game's server: account commands (new user / restore, profile, sign-in links,
// name, sync of claimed goals), goals, news, purchases and the ad server's commands. Each public
// static method answers the api.php command of its name; replies are computed from the request
// and the state.
using System.Text.Json.Nodes;

namespace GameServer
{
	public static partial class Commands
	{
		static JsonObject Ok() => new JsonObject { ["status"] = "ok" };

		/// <summary>status 0: no account for this device yet; otherwise the account's user_id.</summary>
		public static JsonNode checkForNewUser(Call c)
		{
			var u = c.S.Users.Values.FirstOrDefault(x => x.DeviceId != null && x.DeviceId == c["deviceId"]);
			return u == null ? new JsonObject { ["status"] = 0 } : new JsonObject { ["status"] = 1, ["user_id"] = u.Id };
		}

		public static JsonNode checkForGoogleConnectedAccount(Call c)
		{
			var u = c.S.Users.Values.FirstOrDefault(x => x.GoogleId != null && x.GoogleId == c["googlePlayId"]);
			return u == null ? new JsonObject { ["status"] = 0 } : new JsonObject { ["status"] = 1, ["user_id"] = u.Id };
		}

		/// <summary>
		/// The whole profile (UserData). newUser=1 creates the account; an id the server does not
		/// know (its memory was lost) is made again with the balances the client kept.
		/// </summary>
		public static JsonNode getUserInfo(Call c)
		{
			User u;
			if (c.R.Bool("newUser"))
			{
				u = c.S.NewUser(null);
				var inviter = c.S.UserById(c["inviterId"]);
				if (inviter != null) { inviter.Friends.Add(u.Id); u.Friends.Add(inviter.Id); inviter.Money += Data.InviteBonus; }
			}
			else
			{
				string id = c["userId"] ?? c["user_id"];
				u = c.S.UserById(id);
				if (u == null)
				{
					u = c.S.NewUser(id);
					if (c.R.Int("coins", -1) >= 0) u.Money = c.R.Int("coins");
					if (c.R.Int("feathers", -1) >= 0) u.Feather = c.R.Int("feathers");
					if (long.TryParse(c["experience"], out long exp) && exp > 0) { c.U = u; c.AddExp(exp); }
				}
			}
			c.U = u;
			if (c["deviceId"] != null)
			{
				foreach (var other in c.S.Users.Values.Where(x => x.DeviceId == c["deviceId"])) other.DeviceId = null;
				u.DeviceId = c["deviceId"];
			}
			if (c["registrationId"] != null) u.RegistrationId = c["registrationId"];
			var cages = u.OrderedCages.ToList();
			var gifts = new JsonObject();
			foreach (var g in c.S.Gifts.Where(g => g.OwnerId == u.Id).GroupBy(g => g.BasketId))
				gifts[g.Key] = Data.Arr(g.Select(x => (JsonNode)c.S.GiftJson(x)));
			var info = new JsonObject {
				["uid"] = u.Id, ["first_name"] = u.Name, ["last_name"] = "", ["pic_square"] = "",
				["has_gift_box"] = u.HasGiftBox ? 1 : 0, ["fb_id"] = u.FbId ?? "", ["google_plus_id"] = u.GoogleId ?? "",
				["level"] = u.Level, ["experience"] = u.Exp, ["money"] = u.Money, ["feather"] = u.Feather,
				["first_time"] = u.FirstTime ? 1 : 0, ["open_chest"] = u.ChestFull(c.Now) ? 1 : 0, ["has_easter_basket"] = 0,
				["inventory"] = u.Inventory, ["old_last_online"] = u.LastOnline, ["server_time"] = c.Now,
				["user_cages"] = Data.Arr(cages.Select(x => (JsonNode)c.S.CageEntry(u, x))),
				["user_themes"] = Data.Arr(u.Themes.Select(t => (JsonNode)new JsonObject { ["theme_id"] = t, ["spine"] = 0 })),
				["elixirs"] = Data.Arr(u.Elixirs.Select(e => (JsonNode)new JsonObject { ["elixir_id"] = e.Key, ["count"] = e.Value })),
				["rewarded_ads"] = Data.Ints(u.RewardedAds.ToArray()),
				["user_offers"] = Data.Arr(u.Offers.Where(o => o.EndsAt > c.Now).Select(o => (JsonNode)o.Json(c.Now))),
				["user_gifts"] = gifts,
				["completed_goals"] = string.Join(",", u.ClaimedGoals),
			};
			if (u.ClanId != null && c.S.Clans.TryGetValue(u.ClanId, out var clan)) info["clan"] = c.S.ClanJson(clan);
			u.FirstTime = false;
			return new JsonObject {
				["user_info"] = info,
				["current_cage"] = c.S.CageJson(u, cages[0]),
				["config"] = Data.Config(c.S.UpdateVersion, c.S.ShopItemsVersion),
				["friends"] = Data.Arr(u.Friends.Select(c.S.UserById).Where(f => f != null).Select(f => (JsonNode)c.S.FriendJson(f))),
				["clan_levels"] = Data.ClanLevels(),
			};
		}

		/// <summary>"replace" when the Google account already belongs to another player.</summary>
		public static JsonNode ConnectGooglePlus(Call c)
		{
			var other = c.S.Users.Values.FirstOrDefault(x => x != c.Me && x.GoogleId == c["googlePlayId"]);
			if (other != null && c.R.Int("force") == 0)
				return new JsonObject { ["status"] = "replace", ["restoringUserLvl"] = other.Level, ["restoringUserId"] = other.Id };
			if (other != null) other.GoogleId = null;
			c.Me.GoogleId = c["googlePlayId"];
			c.Me.GoogleName = c["googlePlayName"];
			return Ok();
		}

		/// <summary>Links the social id to this player, taking it away from any other.</summary>
		public static JsonNode UpdateGooglePlusOrFbMap(Call c)
		{
			bool google = c["socialType"] != "fb";
			foreach (var x in c.S.Users.Values.Where(x => (google ? x.GoogleId : x.FbId) == c["socialId"]))
				if (google) x.GoogleId = null; else x.FbId = null;
			if (google) c.Me.GoogleId = c["socialId"]; else c.Me.FbId = c["socialId"];
			return Ok();
		}

		/// <summary>Answers the name now in effect: the old one when the new is empty or taken.</summary>
		public static JsonNode RenameUser(Call c)
		{
			string name = (c["name"] ?? "").Trim();
			if (name.Length > 0 && name.Length <= 20 && !c.S.Users.Values.Any(x => x != c.Me && x.Name == name)) c.Me.Name = name;
			return new JsonObject { ["status"] = "ok", ["name"] = c.Me.Name };
		}

		public static JsonNode SaveGCMRegistrationId(Call c)
		{
			c.Me.RegistrationId = c["registrationId"];
			return Ok();
		}

		/// <summary>Records claimed goals; claimed_goals 1 tells the client they are saved.</summary>
		public static JsonNode sync(Call c)
		{
			var ids = c.R.Json("json")?["claimed_goals"]?.AsArray();
			return new JsonObject { ["status"] = "ok", ["claimed_goals"] = ClaimGoals(c, ids) ? 1 : 0 };
		}

		static bool ClaimGoals(Call c, JsonArray ids)
		{
			if (ids == null) return false;
			foreach (var id in ids)
				if (long.TryParse(id.ToString(), out long g) && !c.Me.ClaimedGoals.Contains(g)) c.Me.ClaimedGoals.Add(g);
			return true;
		}

		/// <summary>Every goal, a top-level array in GoalData's shape (the client picks by level and completed_goals).</summary>
		public static JsonNode GetGoals(Call c) => Data.Arr(Data.Goals.Select((g, i) => (JsonNode)new JsonObject {
				["goal_id"] = g.Id, ["title"] = g.Title, ["description"] = g.Title, ["value"] = g.Value, ["count"] = g.Count, ["goal_type"] = g.Type,
				["reward"] = new JsonObject { ["Coin"] = g.Coin, ["Exp"] = g.Exp, ["Feather"] = g.Feather }.ToJsonString(),
				["img_url"] = Data.HostUrl + "goals/" + g.Id + ".png", ["max_level"] = Data.MaxLevel, ["position"] = i, ["min_level"] = g.MinLevel,
				["cage"] = 0, ["hint"] = "", ["released"] = 1, ["statistics"] = "", ["params"] = "" }));

		public static JsonNode GetAchievements(Call c) => new JsonArray();

		/// <summary>A top-level array, newest first.</summary>
		public static JsonNode GetUserNews(Call c) => Data.Arr(Data.News.OrderByDescending(n => n.Id).Select(n => (JsonNode)new JsonObject {
			["id"] = n.Id, ["title"] = n.Title, ["description"] = n.Description, ["img_url"] = Data.HostUrl + "news/" + n.Id + ".png",
			["date_released"] = 1700000000 + n.Id * 86400, ["tutorial_cards"] = n.Cards,
			["texts"] = Data.Strs(Enumerable.Range(1, n.Cards).Select(i => n.Title + " " + i)) }));

		/// <summary>exist 0 for a new order: the package of this sku is credited; 1 for an order seen before.</summary>
		public static JsonNode GoogleCheckoutCallback(Call c)
		{
			if (!c.Me.Orders.Add(c["orderId"] ?? "")) return new JsonObject { ["exist"] = 1 };
			foreach (var p in Data.CoinPackages.Where(p => p.Sku == c["sku"])) c.Me.Money += p.Amount;
			foreach (var p in Data.FeatherPackages.Where(p => p.Sku == c["sku"])) c.Me.Feather += p.Amount;
			return new JsonObject { ["exist"] = 0 };
		}

		/// <summary>exists 0 for a new order: the offer of this id is paid (its rewards come with SetOfferEndDate).</summary>
		public static JsonNode OfferPurchase(Call c)
		{
			if (!c.Me.Orders.Add("offer:" + c["orderId"])) return new JsonObject { ["exists"] = 1 };
			foreach (var o in c.Me.Offers.Where(o => o.Id == c["offerId"] && o.Sku == c["sku"])) o.Paid = true;
			return new JsonObject { ["exists"] = 0 };
		}

		/// <summary>Ends the player's offer; a paid one (feather offers are paid by the sync's feathers) gives its coins and feathers.</summary>
		public static JsonNode SetOfferEndDate(Call c)
		{
			var o = c.Me.Offers.Find(x => x.UserOfferId == c["userOfferId"] && x.EndsAt > c.Now) ?? throw new Refusal(404, "no such offer");
			if (o.Currency != "feather" && !o.Paid) throw new Refusal(402, "offer not paid");
			c.Me.Money += o.Coins;
			c.Me.Feather += o.Feathers;
			o.EndsAt = c.Now;
			return Ok();
		}

		/// <summary>Unlocks a shop good (type theme, item or fish) before its level, for the config's unlock feathers; kept once.</summary>
		public static JsonNode UnlockGood(Call c)
		{
			string key = c["type"] + ":" + c["code"];
			if (!c.Me.Unlocked.ContainsKey(key))
			{
				c.Charge(0, Data.UnlockFeather);
				c.Me.Unlocked[key] = c.S.NextId();
			}
			return new JsonObject { ["status"] = "ok", ["unlock_id"] = int.Parse(c.Me.Unlocked[key]) };
		}

		// ---- the ad server ----------------------------------------------------------------------

		public static JsonNode get_all_ads(Call c) => new JsonObject {
			["status"] = "ok",
			["ads"] = Data.Arr(c.S.Ads.Select(a => (JsonNode)new JsonObject {
				["ad_id"] = a.Id, ["probability"] = a.Probability, ["icon_url"] = "http://ads.example/appservice/images/" + a.Id + "_icon.png",
				["image_url"] = "http://ads.example/appservice/images/" + a.Id + ".png", ["action_url"] = "market://details?id=" + a.Package,
				["title"] = a.Title, ["description"] = a.Description, ["package_name"] = a.Package, ["reward_type"] = a.RewardType,
				["reward_value"] = a.RewardValue, ["fullscreen_count"] = a.FullscreenCount })),
			// The rewarded-video network (its SDK stand-in has a video only when a test makes one ready).
			["video_ads"] = new JsonArray(new JsonObject { ["ad_id"] = "1", ["name"] = "vungle", ["probability"] = 100, ["view_conut"] = 10 }),
		};

		/// <summary>Records that the player got an ad's reward (user_info.rewarded_ads); the client adds the feathers itself, with the next sync.</summary>
		public static JsonNode set_ad_reward_recieved(Call c)
		{
			var ad = c.S.Ads.Find(a => a.Id == c.R.Int("ad_id")) ?? throw new Refusal(404, "no such ad");
			if (c.Me.RewardedAds.Contains(ad.Id)) return new JsonObject { ["status"] = "rewarded" };
			c.Me.RewardedAds.Add(ad.Id);
			return Ok();
		}
	}
}
