/*
 * Drives the social features against the in-process server: visiting a friend's tank and its
 * chest, adding a gift sender as a neighbour, removing friends up to the configured limit, and
 * claiming, selling and sending gifts through gift baskets. Start wraps Game.Known and, before the
 * optional setUp, makes Bob a mutual friend of the player, keeping both users in fields. xUnit
 * builds a new instance for each test, so those fields never carry over. Every test ends by
 * asserting that no error or exception was logged.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FriendTests
{
	/// <summary>
	/// Set inside Start's setUp callback, so they are only valid once Start has built the game.
	/// </summary>
	GameServer.User me, friend;

	/// <summary>A known player with one friend, Bob, who has a tank of his own.</summary>
	Game Start(System.Action<GameServer.GameState> setUp = null) => Game.Known(out _, (s, u) =>
	{
		me = u;
		// NewUser(null) adds Bob to the server state. Both Friends lists are filled, so the
		// friendship is mutual before the client loads.
		friend = s.NewUser(null);
		friend.Name = "Bob";
		friend.Level = 5;
		me.Friends.Add(friend.Id);
		friend.Friends.Add(me.Id);
		// Runs after me and friend are set, so a setUp can refer to both.
		setUp?.Invoke(s);
	});

	/// <summary>A gift basket in the player's tank with a gift in it from a player who is not a friend.</summary>
	static GameServer.Gift GiftFromStranger(GameServer.GameState s, GameServer.User to, string type, int goodId, long claimIn = 0)
	{
		// Carol gets no Friends entry, so she is a stranger to the player.
		var carol = s.NewUser(null);
		carol.Name = "Carol";
		// An existing gift basket is reused; otherwise one is added to the player's first cage.
		var basket = to.Items.Find(i => i.ItemId == GameServer.Data.GiftBoxId) ?? s.AddItem(to, GameServer.Data.ItemById(GameServer.Data.GiftBoxId), to.Cages[0].Id, "dir:1,x:400,y:300,flip:1,zoom:0");
		to.HasGiftBox = true;
		// ClaimAt is claimIn past the server's Now and ExpireAt 3600 past it. With the default
		// claimIn of 0, the gift is claimable at once and not yet expired.
		var gift = new GameServer.Gift { Id = int.Parse(s.NextId()), OwnerId = to.Id, BasketId = basket.Id, Type = type, GoodId = goodId, SenderId = carol.Id, SenderName = carol.Name, Message = "", ClaimAt = s.Now + claimIn, ExpireAt = s.Now + 3600 };
		s.Gifts.Add(gift);
		return gift;
	}

	/// <summary>
	/// Single fails unless exactly one row in the tab's grid has that name.
	/// </summary>
	static FriendItem Row(FriendsTab tab, string name) => tab.gridView.GetComponentsInChildren<FriendItem>().Single(i => i.userName.text == name);

	/// <summary>
	/// Joins the logged errors, so an empty string means none.
	/// </summary>
	static string Errors(Game game) => string.Join("\n", game.Errors);

	[Fact]
	public void VisitAFriendsTankAndComeHome()
	{
		using var game = Start();
		GameScene scene = game.EnterGameScene();
		scene.InitFriendsDialog();
		EventDelegate.Execute(scene.friendsDialogScript.profileTabBtn.onClick);
		// The profile tab shows the player's name, compared after trimming.
		Assert.Equal(me.Name, scene.friendsDialogScript.profileTabScript.userName.text.Trim());
		EventDelegate.Execute(scene.friendsDialogScript.friendsTabBtn.onClick);
		game.RunFrames(2);
		FriendItem bob = Row(scene.friendsDialogScript.friendsTabScript, "Bob");
		EventDelegate.Execute(bob.visitBtn.onClick);
		// The visit has finished once the view mode is the friend's and the loaded cage belongs to
		// Bob.
		game.RunUntil(() => util.Global.currentViewMode == util.Global.ViewMode.viewModeFriend && DataManager.GetInstanse().userData.cageData.userId == friend.Id, "the friend's tank");
		Assert.Equal("Bob", scene.friendName.text);
		// The client's fish and items must be exactly Bob's, compared as sorted id lists.
		Assert.Equal(friend.Birds.Select(b => b.Id).OrderBy(x => x), DataManager.GetInstanse().birdObjects.Select(b => b.birdData.userBirdId).OrderBy(x => x));
		Assert.Equal(friend.Items.Select(i => i.Id).OrderBy(x => x), DataManager.GetInstanse().userData.cageData.itemDataList.Select(i => i.userItemId).OrderBy(x => x));

		// The friend's chest pays the friend amounts to the visitor.
		int coins = DataManager.GetInstanse().userData.coin, money = me.Money;
		// Single fails unless the friend's tank holds exactly one chest.
		ChestItem chest = DataManager.GetInstanse().itemObjects.Select(o => o.GetComponent<ChestItem>()).Single(c => c != null);
		chest.SendMessage("OnMouseDown");
		game.RunUntil(() => me.Money == money + GameServer.Data.FriendChestMoney, "the friend's chest paid");
		// The client's coin total rises by the same FriendChestMoney as the server's balance.
		Assert.Equal(coins + GameServer.Data.FriendChestMoney, DataManager.GetInstanse().userData.coin);

		// In a friend's tank the shop button brings the player home.
		EventDelegate.Execute(scene.shopBtn.onClick);
		game.RunUntil(() => util.Global.currentViewMode == util.Global.ViewMode.viewModeUser && DataManager.GetInstanse().userData.cageData.userId == me.Id, "home");
		game.RunFrames(5);
		// Back home, the client shows the player's own fish and hides the friend's name.
		Assert.Equal(me.Birds.Select(b => b.Id).OrderBy(x => x), DataManager.GetInstanse().birdObjects.Select(b => b.birdData.userBirdId).OrderBy(x => x));
		Assert.False(scene.friendNameObject.activeSelf);
		scene.InitFriendsDialog();
		game.RunFrames(2);
		// Reopening the friends dialog shows Bob's row marked as visited.
		Assert.True(Row(scene.friendsDialogScript.friendsTabScript, "Bob").visitedFlag.activeSelf);
		Assert.Equal("", Errors(game));
	}

	[Fact]
	public void AddAGiftSenderAsNeighbourAndRemoveHim()
	{
		GameServer.User carol = null;
		// Carol exists only as the sender of a coin gift, and her user is found from the gift's
		// SenderId.
		using var game = Start(s => carol = s.UserById(GiftFromStranger(s, me, "coin", 50).SenderId));
		GameScene scene = game.EnterGameScene();
		scene.InitFriendsDialog();
		EventDelegate.Execute(scene.friendsDialogScript.communityTabBtn.onClick);
		game.RunFrames(2);
		// The visit button on a community row adds Carol as a neighbour on both sides rather than
		// visiting.
		EventDelegate.Execute(Row(scene.friendsDialogScript.communityTabScript, "Carol").visitBtn.onClick);
		game.RunUntil(() => DataManager.GetInstanse().userData.getFriendById(carol.Id) != null, "Carol among the friends");
		Assert.Contains(carol.Id, me.Friends);
		Assert.Contains(me.Id, carol.Friends);

		EventDelegate.Execute(scene.friendsDialogScript.friendsTabBtn.onClick);
		game.RunFrames(2);
		// The remove button turns on removal; RemoveUser on a row then asks, and the alert's OK
		// removes.
		EventDelegate.Execute(scene.friendsDialogScript.friendsTabScript.removeFriendsBtn.onClick);
		Row(scene.friendsDialogScript.friendsTabScript, "Carol").RemoveUser();
		EventDelegate.Execute(scene.alertDialogScript.okButton.onClick);
		game.RunUntil(() => DataManager.GetInstanse().userData.getFriendById(carol.Id) == null, "Carol removed");
		game.RunFrames(2);
		Assert.DoesNotContain(carol.Id, me.Friends);
		Assert.DoesNotContain(scene.friendsDialogScript.friendsTabScript.gridView.GetComponentsInChildren<FriendItem>(), i => i.userName.text == "Carol");
		Assert.Equal("", Errors(game));
	}

	[Fact]
	public void RemovingStopsAtTheLimitForADelay()
	{
		// Four more neighbours make five friends, counting Bob.
		using var game = Start(s =>
		{
			for (int i = 0; i < 4; i++)
			{
				var u = s.NewUser(null);
				u.Name = "Neighbour " + i;
				me.Friends.Add(u.Id);
				u.Friends.Add(me.Id);
			}
		});
		GameScene scene = game.EnterGameScene();
		// The client's configured limit allows four removals.
		Assert.Equal(4, DataManager.GetInstanse().userData.configData.removeFriendLimit);
		scene.InitFriendsDialog();
		game.RunFrames(2);
		FriendsTab tab = scene.friendsDialogScript.friendsTabScript;
		for (int i = 0; i < 4; i++)
		{
			// Each neighbour's id is looked up by name through the server state.
			string id = me.Friends.Single(f => game.Server.State.UserById(f).Name == "Neighbour " + i);
			Row(tab, "Neighbour " + i).RemoveUser();
			EventDelegate.Execute(scene.alertDialogScript.okButton.onClick);
			game.RunUntil(() => DataManager.GetInstanse().userData.getFriendById(id) == null, "a removal");
			game.RunFrames(2);
			Assert.DoesNotContain(id, me.Friends);
		}
		// The fifth removal, Bob's, is stopped: no alert opens, Bob stays a friend and the tab's
		// removeText appears.
		Row(tab, "Bob").RemoveUser();
		game.RunFrames(5);
		Assert.False(scene.alertDialogScript.IsOpen);
		Assert.Contains(friend.Id, me.Friends);
		Assert.True(tab.removeText.gameObject.activeSelf);
		Assert.Equal("", Errors(game));
	}

	/// <summary>
	/// Single fails unless exactly one item object carries a CollectionItem, the basket.
	/// </summary>
	static item.CollectionItem Basket() => DataManager.GetInstanse().itemObjects.Select(o => o.GetComponent<item.CollectionItem>()).Single(c => c != null);

	[Fact]
	public void ClaimAGiftFromTheBasket()
	{
		GameServer.Gift gift = null;
		using var game = Start(s => gift = GiftFromStranger(s, me, "item", 21));
		GameScene scene = game.EnterGameScene();
		int items = DataManager.GetInstanse().itemObjects.Count;
		// Tapping the basket lists the pending gift with its sender's name.
		Basket().SendMessage("OnMouseDown");
		game.RunFrames(2);
		Assert.True(scene.giftDialogScript.IsOpen);
		GiftItem row = scene.giftDialogScript.gridView.GetComponentsInChildren<GiftItem>().Single();
		Assert.Equal("Carol", row.nameLbl.text);
		// Claiming the rock gift deletes it on the server, adds one item object with the new
		// rock's userItemId and empties the list.
		EventDelegate.Execute(row.claimBtn.onClick);
		game.RunUntil(() => scene.claimedGiftDialogScript.IsOpen, "the claimed gift dialog");
		game.RunFrames(2);
		Assert.DoesNotContain(gift, game.Server.State.Gifts);
		GameServer.Item rock = me.Items.Single(i => i.ItemId == "21");
		Assert.Equal(items + 1, DataManager.GetInstanse().itemObjects.Count);
		Assert.Contains(DataManager.GetInstanse().itemObjects, o => o.GetComponent<item.ItemController>().itemData.userItemId == rock.Id);
		Assert.Empty(scene.giftDialogScript.gridView.GetComponentsInChildren<GiftItem>());
		Assert.Equal("", Errors(game));
	}

	[Fact]
	public void SellAFishGiftWhenTankAndInventoryAreFull()
	{
		GameServer.Gift gift = null;
		using var game = Start(s =>
		{
			gift = GiftFromStranger(s, me, "bird", 101);
			// With Inventory 0 holding InventoryLimits[0] stored fish and the tank filled to
			// BIRD_MAX_COUNT, the gift fish has nowhere to go.
			me.Inventory = 0;
			while (me.Birds.Count < util.Constants.BIRD_MAX_COUNT) s.AddBird(me, GameServer.Data.FishById("101"), me.Cages[0].Id, "Fish", 0, 3);
			for (int i = 0; i < GameServer.Data.InventoryLimits[0]; i++) s.AddBird(me, GameServer.Data.FishById("101"), null, "Kept", 0, 3).InInventory = true;
		});
		GameScene scene = game.EnterGameScene();
		int money = me.Money, birds = me.Birds.Count;
		Basket().SendMessage("OnMouseDown");
		game.RunFrames(2);
		EventDelegate.Execute(scene.giftDialogScript.gridView.GetComponentsInChildren<GiftItem>().Single().claimBtn.onClick);
		// Instead of placing the fish, the claim opens giftClaimDialog and offers its Sell price.
		game.RunUntil(() => scene.giftClaimDialog.IsOpen, "the sell offer");
		int price = GameServer.Data.FishById("101").Sell;
		Assert.Equal("Sell " + price, scene.giftClaimDialog.sell.text);
		// The buy button sells: the money rises by the price, the gift is gone and the fish count
		// is unchanged.
		EventDelegate.Execute(scene.giftClaimDialog.buyBtn.onClick);
		game.RunUntil(() => me.Money == money + price, "the sale paid");
		Assert.DoesNotContain(gift, game.Server.State.Gifts);
		Assert.Equal(birds, me.Birds.Count);
		Assert.False(scene.giftClaimDialog.IsOpen);
		Assert.Equal("", Errors(game));
	}

	[Fact]
	public void PutAGiftIntoAFriendsBasketOnceInTheDelay()
	{
		GameServer.Item basket = null;
		// Bob's tank gets a basket before the game starts.
		using var game = Start(s => basket = s.AddItem(friend, GameServer.Data.ItemById(GameServer.Data.GiftBoxId), friend.Cages[0].Id, "dir:1,x:400,y:300,flip:1,zoom:0"));
		GameScene scene = game.EnterGameScene();
		// setCage loads Bob's tank directly, without going through the friends dialog.
		scene.setCage(DataManager.GetInstanse().userData.getFriendById(friend.Id), null);
		game.RunUntil(() => DataManager.GetInstanse().userData.cageData.userId == friend.Id, "the friend's tank");
		game.RunFrames(2);
		Basket().SendMessage("OnMouseDown");
		Assert.True(scene.giftsListDialogScript.IsOpen);
		scene.giftsListDialogScript.input.value = "Hello";
		scene.giftsListDialogScript.PutGift();
		game.RunUntil(() => !scene.loadingDialog.isOpen, "the gift put");
		GameServer.Gift gift = game.Server.State.Gifts.Single();
		// The stored gift belongs to Bob, sits in his basket and carries the sender and the
		// message.
		Assert.Equal((friend.Id, basket.Id, me.Id, "Hello"), (gift.OwnerId, gift.BasketId, gift.SenderId, gift.Message));

		// A second gift to the same friend waits for easter_gift_delay_for_friend minutes.
		Basket().SendMessage("OnMouseDown");
		Assert.False(scene.giftsListDialogScript.IsOpen);
		Assert.Single(game.Server.State.Gifts);
		Assert.Equal("", Errors(game));
	}

	[Fact]
	public void NewPlayerGetsTheGiftBasketAfterTheTutorial()
	{
		// A plain Game with no known user, so the tutorial runs.
		using var game = new Game();
		GameScene scene = game.EnterGameScene();
		game.RunUntil(() => scene.tutorialDialogScript.IsOpen, "the tutorial");
		// Closing the tutorial opens the gift basket offer.
		scene.tutorialDialogScript.CloseDialog();
		Assert.True(scene.giftContentDialogScript.IsOpen);
		GameServer.User user = game.Server.State.Users.Values.Single();
		user.HasGiftBox = true; // the server refuses a second basket
		scene.giftContentDialogScript.SetGiftBox();
		game.RunUntil(() => !scene.loadingDialog.isOpen, "the refusal");
		user.HasGiftBox = false;
		scene.giftContentDialogScript.SetGiftBox();
		// With the flag cleared, SetGiftBox places the basket. The server sets HasGiftBox, and its
		// item id matches the client's basket.
		game.RunUntil(() => DataManager.GetInstanse().itemObjects.Any(o => o.GetComponent<item.CollectionItem>() != null), "the basket in the tank");
		Assert.True(user.HasGiftBox);
		Assert.Equal(Basket().itemData.userItemId, user.Items.Single(i => i.ItemId == GameServer.Data.GiftBoxId).Id);
		Assert.Equal("", Errors(game));
	}
}
