/*
 * Drives the club screens of GameScene against the in-process server: browsing, searching, joining
 * and leaving, creating and editing, member roles, levels, chat and invitations. Each test starts
 * a known player at level 4 with StartAtClubLevel, seeds clubs owned by fresh server users through
 * AddClub, enters the scene and calls the dialogs' handlers directly. Most clicks that send a
 * request are followed by Confirm on the alert dialog, and then RunUntil waits for the server's
 * change to show in DataManager's userData or in the server's GameState. Each test ends by
 * checking that no error or exception was logged.
 */
using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>Clubs, club chat and the club inbox, from GameScene as the Player starts it.</summary>
public class ClanTests
{
	/// <summary>A known player at level 4, when clubs open.</summary>
	static Game StartAtClubLevel(out User me, Action<GameState, User> setUp = null) => Game.Known(out me, (s, u) => { u.Level = 4; setUp?.Invoke(s, u); });

	/// <summary>A club of another player (its owner), with the given members besides.</summary>
	static Clan AddClub(GameState s, string name, params User[] members)
	{
		// The owner is a new server user and is never the player, so the player starts outside the
		// club unless passed in members.
		User owner = s.NewUser(null);
		var clan = new Clan { Id = s.NextId(), Name = name, Icon = "flag-3", Description = "Fish lovers", OwnerId = owner.Id, TypeId = 1 };
		// The owner goes into Members, so a club made with no extra members already shows one
		// member, as the "1/20" count in the browse test expects.
		clan.Members.Add(new ClanMember { UserId = owner.Id, Name = owner.Name, Role = "owner", Level = 1 });
		foreach (User m in members)
		{
			clan.Members.Add(new ClanMember { UserId = m.Id, Name = m.Name, Role = "member", Level = m.Level });
			// Both sides of membership are set: the club's Members list and each user's ClanId,
			// which the leave test later checks is cleared.
			m.ClanId = clan.Id;
		}
		owner.ClanId = clan.Id;
		// Clubs are keyed by their Id in the server state.
		s.Clans[clan.Id] = clan;
		return clan;
	}

	static void Click(UIButton button) => EventDelegate.Execute(button.onClick);

	/// <summary>
	/// Confirms an open alert by running its OK button's handlers.
	/// </summary>
	static void Confirm(GameScene scene) => Click(scene.alertDialogScript.okButton);

	/// <summary>
	/// The client's copy of the player's data, read after each server reply.
	/// </summary>
	static data.UserData Me => DataManager.GetInstanse().userData;

	[Fact]
	public void BrowseJoinAndLeaveAClub()
	{
		Clan clan = null;
		using var game = StartAtClubLevel(out User me, (s, u) => clan = AddClub(s, "Coral Reef"));
		GameScene scene = game.EnterGameScene();
		scene.initClanDialog(null);
		// The join list fills after a server reply, so rows are awaited, not read at once.
		game.RunUntil(() => scene.clanDialog.joinListgridView.GetComponentsInChildren<ClanItem>().Length == 1, "the join list");
		ClanItem row = scene.clanDialog.joinListgridView.GetComponentInChildren<ClanItem>();
		Assert.Equal("Coral Reef", row.clanName.text);
		// One member (the owner) out of 20 places.
		Assert.Equal("1/20", row.clanMembersCount.text);

		Click(row.GetComponent<UIButton>());
		ClanInfo info = scene.clanDialog.clanInfo;
		Assert.Equal("Fish lovers", info.clanDescription.text);
		Click(info.joinBtn);
		// Joining goes through an alert, so nothing is sent before Confirm.
		Confirm(scene);
		game.RunUntil(() => Me.clanData != null, "joining");
		Assert.Contains(clan.Members, m => m.UserId == me.Id && m.Role == "member");
		// The open club info updates its count to the owner and the player.
		Assert.Equal("2/20", info.membersCountLabel.text);

		Assert.True(info.leaveBtn.gameObject.activeSelf);
		Click(info.leaveBtn);
		Confirm(scene);
		game.RunUntil(() => Me.clanData == null, "leaving");
		Assert.DoesNotContain(clan.Members, m => m.UserId == me.Id);
		Assert.Null(game.Server.State.Users[me.Id].ClanId);
		// The chat button's collider is disabled while the club dialog is open and enabled again
		// once it closes, which the close below checks.
		Assert.False(scene.chatButton.GetComponent<BoxCollider>().enabled);
		Click(scene.clanDialog.closeBtn);
		Assert.False(scene.clanDialog.IsOpen);
		Assert.True(scene.chatButton.GetComponent<BoxCollider>().enabled);
		Assert.Empty(game.Errors);
	}

	[Fact]
	public void SearchFindsClubsByName()
	{
		using var game = StartAtClubLevel(out _, (s, me) => { AddClub(s, "Coral Reef"); AddClub(s, "Deep Sea"); });
		GameScene scene = game.EnterGameScene();
		scene.initClanDialog(null);
		// The search text is lower case while the club's name starts with a capital, so only a
		// match that ignores case finds "Coral Reef", and "Deep Sea" must not appear.
		scene.clanDialog.SelectSearchTab("coral");
		scene.clanDialog.InitSearchView();
		game.RunUntil(() => scene.clanDialog.searchListgridView.GetComponentsInChildren<ClanItem>().Length > 0, "search results");
		Assert.Equal(new[] { "Coral Reef" }, scene.clanDialog.searchListgridView.GetComponentsInChildren<ClanItem>().Select(r => r.clanName.text));
		// An empty hint label means the search found results.
		Assert.Equal(string.Empty, scene.clanDialog.searchHintLabel.text);
		Assert.Empty(game.Errors);
	}

	[Fact]
	public void CreateAClubForCoinsThenEditIt()
	{
		using var game = StartAtClubLevel(out User me, (s, u) => AddClub(s, "Coral Reef"));
		GameScene scene = game.EnterGameScene();
		int coins = Me.coin;
		scene.initClanDialog(null);
		ClanDialog dialog = scene.clanDialog;
		dialog.CreateClanTabSelected(false);
		// The name is already used by the seeded club.
		dialog.clanName.value = "Coral Reef"; // taken: nothing is charged or created
		dialog.CreateClan();
		// The refusal is awaited through the loading dialog closing, since no data changes to wait
		// on.
		game.RunUntil(() => !scene.loadingDialog.isOpen, "the refusal");
		Assert.Equal(coins, Me.coin);
		Assert.True(dialog.IsOpen);
		dialog.clanName.value = "Goldies";
		dialog.clanDesc.value = "For goldfish";
		dialog.CreateClan();
		game.RunUntil(() => Me.clanData != null, "the new club");
		// The seeded club is the only other one, so the new club is the single club with another
		// name.
		Clan clan = game.Server.State.Clans.Values.Single(c => c.Name != "Coral Reef");
		Assert.Equal("Goldies", clan.Name);
		Assert.Equal(me.Id, clan.Members.Single(m => m.Role == "owner").UserId);
		// The client's coins fall by ClanDialog.createClanPrice and by nothing else.
		Assert.Equal(coins - ClanDialog.createClanPrice, Me.coin);

		// Reopening the dialog shows the player's own club, where an owner gets the edit button.
		scene.initClanDialog(null);
		Assert.True(dialog.clanInfo.editBtn.gameObject.activeSelf);
		Click(dialog.clanInfo.editBtn);
		Click(dialog.browseFlagBtn);
		// The fifth flag row, whose icon the server must store as flag-5.
		Click(dialog.flagsUIGridView.GetComponentsInChildren<FlagItem>()[4].GetComponent<UIButton>());
		dialog.SaveClan();
		game.RunUntil(() => Me.clanData.icon == "flag-5", "the edit");
		Assert.Equal("flag-5", clan.Icon);
		Assert.Empty(game.Errors);
	}

	[Fact]
	public void TooFewCoinsForAClubOpensTheCoinShop()
	{
		// Ten coins are below the price of a club.
		using var game = StartAtClubLevel(out _, (s, me) => me.Money = 10);
		GameScene scene = game.EnterGameScene();
		scene.initClanDialog(null);
		scene.clanDialog.CreateClanTabSelected(false);
		scene.clanDialog.clanName.value = "Goldies";
		scene.clanDialog.CreateClan();
		// No server reply is awaited, so a fixed number of frames gives the dialog time to react.
		game.RunFrames(10);
		Assert.True(scene.buyCoinsDialogScript.IsOpen);
		// No request reached the server: no club exists and the coins are unchanged.
		Assert.Empty(game.Server.State.Clans);
		Assert.Null(Me.clanData);
		Assert.Equal(10, Me.coin);
	}

	[Fact]
	public void OwnerPromotesAndDemotesAMember()
	{
		Clan clan = null;
		using var game = StartAtClubLevel(out _, (s, me) => {
			User fin = s.NewUser(null);
			fin.Name = "Fin";
			clan = AddClub(s, "Coral Reef", me, fin);
			// AddClub makes another user the owner; this line makes the player owner and everyone
			// else, including that user, a member.
			clan.Members.ForEach(m => m.Role = m.UserId == me.Id ? "owner" : "member"); // the player owns it
		});
		GameScene scene = game.EnterGameScene();
		ClanMember fin = clan.Members.Single(m => m.Name == "Fin");
		// Promotes Fin to co_owner, then demotes back to member, reopening the dialog each time
		// since the change closes it.
		foreach (string role in new[] { "co_owner", "member" })
		{
			scene.initClanDialog(null);
			// Fin's row is found by user id, because rows are rebuilt each time the dialog opens.
			ClanMemberItem row = scene.clanDialog.clanInfo.membersListGrid.GetComponentsInChildren<ClanMemberItem>().Single(r => r.memberData.userId == fin.UserId);
			Click(row.GetComponent<UIButton>());
			Assert.True(row.actionsPanel.activeSelf);
			Click(role == "co_owner" ? row.promoteBtn : row.demoteBtn);
			Confirm(scene);
			// The server's role and the dialog closing are both awaited before the client's member
			// list is checked.
			game.RunUntil(() => fin.Role == role && !scene.clanDialog.IsOpen, role);
			Assert.Equal(role, Me.clanData.getMembersDataList().Single(m => m.userId == fin.UserId).role);
		}
		// The chat list is newest first, so the demote message comes before the promote one.
		Assert.Equal(new[] { "demote", "promote" }, manager.ClanChatManager.GetInstance().GetChatItemDataList().Select(m => m.messageType).Take(2));
		Assert.Empty(game.Errors);
	}

	[Fact]
	public void ClubLevelsShowTheirBoosts()
	{
		using var game = StartAtClubLevel(out _, (s, me) => {
			Clan clan = AddClub(s, "Coral Reef", me);
			// 1500 experience puts the club at level 2.
			clan.Exp = 1500;
		});
		GameScene scene = game.EnterGameScene();
		scene.initClanDialog(null);
		ClanInfo info = scene.clanDialog.clanInfo;
		Assert.Equal(2, Me.clanData.clanLevel);
		Click(info.boostBtn);
		Assert.True(scene.clanDialog.clanBoostView.activeSelf);
		ClanBoostItem[] items = scene.clanDialog.clanBoostView.GetComponentsInChildren<ClanBoostItem>();
		Assert.Equal(Me.clanLevelDataList.Count, items.Length);
		// The second boost row, for level 2, is marked as the current one; the third still shows
		// the experience it needs.
		Assert.Equal("boost_list_bg_selected", items[1].boostBg.spriteName);
		Assert.True(items[2].requiredExp.gameObject.activeSelf);
		Assert.Empty(game.Errors);
	}

	[Fact]
	public void ChatSendsAndPollsMessages()
	{
		User fin = null;
		Clan clan = null;
		using var game = StartAtClubLevel(out _, (s, me) => { fin = s.NewUser(null); fin.Name = "Fin"; clan = AddClub(s, "Coral Reef", me, fin); });
		GameScene scene = game.EnterGameScene();
		scene.initChat();
		scene.chatScript.messageInput.value = "hello all";
		scene.chatScript.Send();
		game.RunUntil(() => Rows(scene).Contains("hello all"), "my message in the chat");
		// The server stores chat text URL-encoded, so it is decoded before comparing.
		Assert.Equal("hello all", System.Net.WebUtility.UrlDecode(clan.Chat.Last().Message));
		// Spaces, an ampersand and a percent sign check that the text is encoded on sending and
		// comes back unchanged.
		scene.chatScript.messageInput.value = "fish & chips 100%";
		scene.chatScript.Send();
		game.RunUntil(() => Rows(scene).Contains("fish & chips 100%"), "my next message in the open chat");
		// Closes the chat again, so the messages below arrive while it is closed.
		scene.initChat();

		// While the chat is closed another member writes and a new player joins: the next poll
		// brings both, and the chat shows the message when opened.
		var newcomer = new ClanMember { UserId = "99", Name = "Nemo", Role = "member", Level = 2 };
		// The server state is changed from the test thread while the server may be serving a
		// request, so the state's Lock is held.
		lock (game.Server.State.Lock)
		{
			clan.Members.Add(newcomer);
			clan.Chat.Add(new ChatMessage { Id = "m1", Time = game.Server.State.NextChatTime(), Type = "join", SenderId = "99", SenderName = "Nemo",
				Extra = game.Server.State.MemberJson(newcomer) });
			// The message is stored encoded, as the client would send it; it must show as "hi
			// there".
			clan.Chat.Add(new ChatMessage { Id = "m2", Time = game.Server.State.NextChatTime(), Type = "message", SenderId = fin.Id, SenderName = "Fin", Message = "hi%20there" });
		}
		// Runs enough frames for the configured pulling interval to pass in game time, so the chat
		// manager polls at least once.
		game.RunFrames((int)(Me.configData.pullingSeconds / Time.deltaTime) + 1);
		// Three chat items: the two sent messages and the new one, so the join entry is not
		// counted among them.
		game.RunUntil(() => manager.ClanChatManager.GetInstance().GetChatItemDataList().Count == 3, "the poll");
		scene.initChat();
		// Rows are newest first.
		Assert.Equal(new[] { "hi there", "fish & chips 100%", "hello all" }, Rows(scene));
		// The join entry's Extra carries the newcomer, who is added to the client's member list.
		Assert.Contains(Me.clanData.getMembersDataList(), m => m.userId == "99");
		Assert.Empty(game.Errors);
	}

	static string[] Rows(GameScene scene) => scene.chatScript.chatListgridView.GetComponentsInChildren<ChatMessageItem>().Select(r => r.message.text).ToArray();

	[Fact]
	public void InboxInvitationsAreAcceptedOrRejected()
	{
		Clan reef = null, deep = null;
		using var game = StartAtClubLevel(out User me, (s, u) => {
			reef = AddClub(s, "Coral Reef");
			deep = AddClub(s, "Deep Sea");
			foreach (Clan c in new[] { reef, deep })
				s.Inbox.Add(new InboxMessage { Id = s.NextId(), ToId = u.Id, SenderId = c.OwnerId, SenderName = "Owner", Type = "invite_to_clan", Time = s.Now,
					Extra = System.Text.Json.Nodes.JsonNode.Parse("{\"clan_id\":\"" + c.Id + "\",\"clan_name\":\"" + c.Name + "\",\"icon\":\"flag-3\"}") });
		});
		GameScene scene = game.EnterGameScene();
		// The inbox is loaded when the scene starts, before the club dialog is opened.
		game.RunUntil(() => manager.MessageLogManager.GetInstance().inboxMessages.Count == 2, "the inbox at start");
		scene.initClanDialog(null);
		scene.clanDialog.ActivateInboxView();
		InboxItem[] items = scene.clanDialog.inboxgridView.GetComponentsInChildren<InboxItem>();
		Assert.Equal(2, items.Length);
		InboxItem toReef = items.Single(i => i.clubName.text == "Coral Reef"), toDeep = items.Single(i => i.clubName.text == "Deep Sea");

		toReef.Accept();
		Confirm(scene);
		// Accepting joins the club and removes that invitation from the server's inbox.
		game.RunUntil(() => Me.clanData != null && game.Server.State.Inbox.Count == 1, "joining by invitation");
		Assert.Equal(reef.Id, Me.clanData.clanId);
		Assert.Contains(reef.Members, m => m.UserId == me.Id);

		toDeep.Reject();
		Confirm(scene);
		// Rejecting removes the last invitation on both sides without joining.
		game.RunUntil(() => game.Server.State.Inbox.Count == 0 && manager.MessageLogManager.GetInstance().inboxMessages.Count == 0, "the rejection");
		Assert.DoesNotContain(deep.Members, m => m.UserId == me.Id);
		Assert.Empty(game.Errors);
	}

	[Fact]
	public void InviteAFriendToMyClub()
	{
		User friend = null;
		Clan clan = null;
		using var game = StartAtClubLevel(out _, (s, me) => {
			friend = s.NewUser(null);
			// Friendship is set on both users.
			friend.Friends.Add(me.Id);
			me.Friends.Add(friend.Id);
			clan = AddClub(s, "Coral Reef", me);
		});
		GameScene scene = game.EnterGameScene();
		scene.InitFriendsDialog();
		// Only the friend row with a visible invite button is picked.
		FriendItem item = scene.friendsDialogScript.friendsTabScript.gridView.GetComponentsInChildren<FriendItem>().Single(f => f.inviteBtn.gameObject.activeSelf);
		item.InviteToClub();
		Confirm(scene);
		game.RunUntil(() => game.Server.State.Inbox.Count == 1, "the invitation");
		InboxMessage sent = game.Server.State.Inbox[0];
		Assert.Equal(friend.Id, sent.ToId);
		// The invitation names the player's club.
		Assert.Equal(clan.Id, sent.Extra["clan_id"].ToString());
		Assert.Empty(game.Errors);
	}
}
