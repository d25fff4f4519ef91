// Stand-in for the game's server: friends (neighbours), gifts in baskets, clubs (clans) with their
// members, roles and chat, and the inbox.
using System.Text.Json.Nodes;

namespace GameServer
{
	public static partial class Commands
	{
		const string Owner = "owner", CoOwner = "co_owner", Member = "member";
		const int MaxFriends = 50, MaxMembers = 20, ChatPage = 50;

		// ---- friends and gifts ----------------------------------------------------------------

		/// <summary>Neighbours are mutual; the answer is the new neighbour (FriendData).</summary>
		public static JsonNode AddNeighbor(Call c)
		{
			var f = c.S.UserById(c["friendId"]);
			if (f == null || f == c.Me) throw new Refusal(404, "no such player");
			if (c.Me.Friends.Count >= MaxFriends && !c.Me.Friends.Contains(f.Id)) throw new Refusal(409, "too many friends");
			if (!c.Me.Friends.Contains(f.Id)) c.Me.Friends.Add(f.Id);
			if (!f.Friends.Contains(c.Me.Id)) f.Friends.Add(c.Me.Id);
			return new JsonObject { ["status"] = "ok", ["neighbor"] = c.S.FriendJson(f) };
		}

		public static JsonNode RemoveNeighbor(Call c)
		{
			c.Me.Friends.Remove(c["friendId"]);
			c.S.UserById(c["friendId"])?.Friends.Remove(c.Me.Id);
			return Ok();
		}

		/// <summary>Puts a gift into a friend's basket; it can be claimed after GiftClaimSeconds.</summary>
		public static JsonNode AddGiftForFriend(Call c)
		{
			var f = c.S.UserById(c["friendId"]) ?? throw new Refusal(404, "no such player");
			var basket = f.Item(c["basketUserItemId"]) ?? f.Items.Find(i => i.ItemId == Data.GiftBoxId) ?? throw new Refusal(409, "no gift basket");
			string type = c["type"];
			if (!new[] { "bird", "item", "coin", "feather", "elixir" }.Contains(type)) throw new Refusal(400, "unknown gift type");
			c.S.Gifts.Add(new Gift {
				Id = int.Parse(c.S.NextId()), OwnerId = f.Id, BasketId = basket.Id, Type = type, GoodId = c.R.Int("goodId"),
				SenderId = c.Me.Id, SenderName = c.Me.Name, Message = c["message"] ?? "",
				ClaimAt = c.Now + Data.GiftClaimSeconds, ExpireAt = c.Now + Data.GiftExpireSeconds,
			});
			return Ok();
		}

		/// <summary>
		/// Claims a gift (claimFeather feathers when it is claimed early): a fish into the tank on
		/// screen or the inventory, an item into the tank, coins or feathers onto the balance; an
		/// elixir is added by the client's UpdateUserElixir.
		/// </summary>
		public static JsonNode OpenEasterGift(Call c)
		{
			var g = MyGift(c);
			if (g.ClaimAt > c.Now) c.Charge(0, Math.Max(0, c.R.Int("claimFeather")));
			c.S.Gifts.Remove(g);
			var reply = Ok();
			var cage = c.MyCage();
			switch (g.Type)
			{
				case "bird":
					var f = Data.FishById(g.GoodId.ToString()) ?? Data.Fish[0];
					int gender = random.Next(2);
					var names = gender == 1 ? Data.MaleNames : Data.FemaleNames;
					var b = c.S.AddBird(c.Me, f, cage.Id, names[random.Next(names.Length)], gender, 2);
					b.InInventory = c.R.Int("toInventory") == 1;
					reply["parrot"] = c.S.BirdJson(b);
					reply["resources"] = BirdResources(f.Specie);
					break;
				case "item":
					var t = Data.ItemById(g.GoodId.ToString());
					if (t == null || t.Pack == null) t = Data.ItemById("22");
					reply["item"] = c.S.ItemJson(c.S.AddItem(c.Me, t, cage.Id, c["position"]));
					reply["resources"] = ItemResources(t.Pack);
					break;
				case "coin": c.Me.Money += g.GoodId; break;
				case "feather": c.Me.Feather += g.GoodId; break;
			}
			return reply;
		}

		static Gift MyGift(Call c) => c.S.Gifts.Find(x => x.OwnerId == c.Me.Id && x.Id.ToString() == c["giftId"]) ?? throw new Refusal(404, "no such gift");

		/// <summary>Gives up a fish gift with no room for it; the client credits its sell price with the next sync.</summary>
		public static JsonNode SellGift(Call c)
		{
			c.S.Gifts.Remove(MyGift(c));
			return Ok();
		}

		// ---- clubs ------------------------------------------------------------------------------

		/// <summary>A club icon is a flag sprite name, "flag-" and the flag id (ClanData.FLAG).</summary>
		static string FlagIcon(string symbol) => symbol == null || symbol.StartsWith("flag-") ? symbol ?? "flag-1" : "flag-" + symbol;

		static Clan ClanOf(Call c, string id) => id != null && c.S.Clans.TryGetValue(id, out var clan) ? clan : null;

		static ChatMessage Post(Call c, Clan clan, string type, string message, ClanMember target, JsonObject extra)
		{
			var m = new ChatMessage {
				Id = c.S.NextId(), Time = c.S.NextChatTime(), Type = type, SenderId = c.Me.Id, SenderName = c.Me.Name, Message = message,
				TargetId = target?.UserId, TargetName = target?.Name, Role = target?.Role ?? clan.Members.Find(x => x.UserId == c.Me.Id)?.Role, Extra = extra,
			};
			clan.Chat.Add(m);
			return m;
		}

		/// <summary>Messages newer than lastTimeStamp, newest first (ChatItemData), at most ChatPage.</summary>
		static JsonObject Messages(Call c, Clan clan)
		{
			double.TryParse(c["lastTimeStamp"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double since);
			return new JsonObject {
				["status"] = "ok",
				["messages"] = Data.Arr(clan.Chat.Where(m => m.Time > since).OrderByDescending(m => m.Time).Take(ChatPage).Select(m => (JsonNode)c.S.ChatJson(m))),
			};
		}

		static void Leave(Call c, Clan clan, User u)
		{
			clan.Members.RemoveAll(m => m.UserId == u.Id);
			u.ClanId = null;
			if (clan.Members.Count == 0) c.S.Clans.Remove(clan.Id);
			else if (!clan.Members.Any(m => m.Role == Owner)) (clan.Members.Find(m => m.Role == CoOwner) ?? clan.Members[0]).Role = Owner;
		}

		public static JsonNode GetClandataAsync(Call c) => new JsonObject {
			["status"] = "ok", ["clans"] = Data.Arr(c.S.Clans.Values.Select(x => (JsonNode)c.S.ClanJson(x))) };

		/// <summary>name arrives URL-encoded by the client.</summary>
		public static JsonNode SearchClansByName(Call c)
		{
			string text = Uri.UnescapeDataString(c["name"] ?? "").Trim();
			return new JsonObject {
				["status"] = "ok",
				["clans"] = Data.Arr(c.S.Clans.Values.Where(x => x.Name.Contains(text, StringComparison.OrdinalIgnoreCase)).Select(x => (JsonNode)c.S.ClanJson(x))),
			};
		}

		/// <summary>Creates a club owned by the player (its price comes with the next sync).</summary>
		public static JsonNode AddClanData(Call c)
		{
			string name = (c["name"] ?? "").Trim();
			if (name.Length == 0 || c.S.Clans.Values.Any(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
				return new JsonObject { ["status"] = "name_taken" };
			var old = ClanOf(c, c.Me.ClanId);
			if (old != null) Leave(c, old, c.Me);
			var clan = new Clan {
				Id = c.S.NextId(), Name = name, Icon = FlagIcon(c["symbolId"]), Description = c["description"] ?? "", OwnerId = c.Me.Id,
				TypeId = c.R.Int("typeId"), RequiredRating = c.R.Int("requiredLevel"),
			};
			clan.Members.Add(new ClanMember { UserId = c.Me.Id, Name = c.Me.Name, Role = Owner, Level = c.Me.Level });
			c.S.Clans[clan.Id] = clan;
			c.Me.ClanId = clan.Id;
			return new JsonObject { ["status"] = "ok", ["clan_data"] = c.S.ClanJson(clan) };
		}

		public static JsonNode EditClanData(Call c)
		{
			var clan = ClanOf(c, c["clanId"]) ?? throw new Refusal(404, "no clan");
			var me = clan.Members.Find(m => m.UserId == c.Me.Id);
			if (me == null || me.Role == Member) return new JsonObject { ["status"] = "not_allowed" };
			clan.Icon = c["symbolId"] == null ? clan.Icon : FlagIcon(c["symbolId"]);
			clan.Description = c["description"] ?? clan.Description;
			clan.TypeId = c.R.Int("typeId", clan.TypeId);
			clan.RequiredRating = c.R.Int("requiredLevel", clan.RequiredRating);
			return Ok();
		}

		/// <summary>status ok | no_clan | full_clan | low_rating | banned_user; an invitation (invited 1) passes the level check.</summary>
		public static JsonNode JoinClan(Call c)
		{
			var clan = ClanOf(c, c["clanId"]);
			if (clan == null) return new JsonObject { ["status"] = "no_clan" };
			if (clan.Banned.Contains(c.Me.Id)) return new JsonObject { ["status"] = "banned_user" };
			var member = clan.Members.Find(m => m.UserId == c.Me.Id);
			if (member == null)
			{
				if (clan.Members.Count >= MaxMembers) return new JsonObject { ["status"] = "full_clan" };
				if (c["invited"] != "1" && c.Me.Level < clan.RequiredRating)
					return new JsonObject { ["status"] = "low_rating", ["required_rating"] = clan.RequiredRating.ToString() };
				var old = ClanOf(c, c.Me.ClanId);
				if (old != null) Leave(c, old, c.Me);
				member = new ClanMember { UserId = c.Me.Id, Name = c["firstName"] ?? c.Me.Name, Role = Member, Level = c.Me.Level };
				clan.Members.Add(member);
				c.Me.ClanId = clan.Id;
				Post(c, clan, "join", "", null, c.S.MemberJson(member));
			}
			return new JsonObject {
				["status"] = "ok", ["clan_member"] = c.S.MemberJson(member), ["clan"] = c.S.ClanJson(clan), ["required_rating"] = clan.RequiredRating.ToString() };
		}

		public static JsonNode LeaveClan(Call c)
		{
			var clan = ClanOf(c, c["clanId"]);
			if (clan == null || c.Me.ClanId != clan.Id) return new JsonObject { ["status"] = "no_clan" };
			Post(c, clan, "leave", "", null, null);
			Leave(c, clan, c.Me);
			return Ok();
		}

		/// <summary>
		/// An owner or co-owner promotes / demotes (sets role), kicks or bans (removes) a member;
		/// the change is posted to the chat and the newer messages are answered.
		/// </summary>
		public static JsonNode SetRoleInClan(Call c)
		{
			var clan = ClanOf(c, c["clanId"]) ?? throw new Refusal(404, "no clan");
			var me = clan.Members.Find(m => m.UserId == c.Me.Id);
			var target = clan.Members.Find(m => m.UserId == c["targetId"]);
			if (me == null || target == null || me.Role == Member || target.Role == Owner || target == me)
				return new JsonObject { ["status"] = "not_allowed" };
			string type = c["messageType"] ?? "";
			if (type == "kick" || type == "ban")
			{
				var u = c.S.UserById(target.UserId);
				if (u != null) Leave(c, clan, u); else clan.Members.Remove(target);
				if (type == "ban") clan.Banned.Add(target.UserId);
			}
			else target.Role = c["role"] ?? target.Role;
			Post(c, clan, type, "", target, null);
			return Messages(c, clan);
		}

		/// <summary>message arrives URL-encoded and is kept so; the answer carries the messages newer than lastTimeStamp.</summary>
		public static JsonNode SendChatMessage(Call c)
		{
			var clan = ClanOf(c, c["clanId"]);
			if (clan == null || !clan.Members.Any(m => m.UserId == c.Me.Id)) return new JsonObject { ["status"] = "not_member" };
			Post(c, clan, string.IsNullOrEmpty(c["type"]) ? "message" : c["type"], c["message"], null, c.R.Json("extra") as JsonObject);
			return Messages(c, clan);
		}

		public static JsonNode PullMessage(Call c)
		{
			var clan = ClanOf(c, c["clanId"]);
			return clan == null ? new JsonObject { ["status"] = "no_clan" } : Messages(c, clan);
		}

		// ---- inbox -----------------------------------------------------------------------------

		public static JsonNode SendInboxMessage(Call c)
		{
			var to = c.S.UserById(c["friendId"]) ?? throw new Refusal(404, "no such player");
			c.S.Inbox.Add(new InboxMessage {
				Id = c.S.NextId(), ToId = to.Id, SenderId = c.Me.Id, SenderName = c["senderName"] ?? c.Me.Name, Type = c["type"],
				Time = c.Now, Extra = c.R.Json("extra"), Actions = c.R.Json("actions"),
			});
			return Ok();
		}

		public static JsonNode GetUserMessages(Call c) => new JsonObject {
			["status"] = "ok",
			["message_log"] = Data.Arr(c.S.Inbox.Where(m => m.ToId == c.Me.Id).OrderByDescending(m => m.Time).Select(m => (JsonNode)new JsonObject {
				["id"] = m.Id, ["sender_id"] = m.SenderId, ["sender_name"] = m.SenderName, ["type"] = m.Type, ["timestamp"] = m.Time,
				["message"] = m.Type == "invite_to_clan" ? m.SenderName + " invites you to join the club " + m.Extra?["clan_name"] : m.Type,
				["extra"] = m.Extra?.ToJsonString() ?? "{}", ["actions"] = m.Actions?.ToJsonString() ?? "{}" })),
		};

		public static JsonNode RemoveInboxMessage(Call c)
		{
			c.S.Inbox.RemoveAll(m => m.ToId == c.Me.Id && m.Id == c["messageId"]);
			return Ok();
		}
	}
}
