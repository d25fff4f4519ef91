/*
 * Tests for play inside one tank, each launched with Game.Known and a setUp lambda that edits the
 * server's user before launch. Actions are sent as Unity mouse messages, as executed button
 * delegates or as simulated touches. Each test checks the client at once, then waits with RunUntil
 * for the server to catch up. Several rewards reach the server only when the tank is synced, which
 * the Back helper triggers. Money checks count from the 1000 coins a known user starts with, as
 * the feeding test's 1000 + hungerMoney shows.
 */
using System.Linq;
using GameServer;
using item;
using UnityEngine;
using Xunit;

/// <summary>The tank: tool modes, feeding, feeders, petting, cleaning, chest and elixirs, pearls, timers, a tap on the water.</summary>
public class TankTests
{
	/// <summary>
	/// The back key until the exit prompt shows (a first press may close an ad): the tank is synced
	/// (syncCage) before the prompt, which is then cancelled.
	/// </summary>
	static void Back(Game game, GameScene scene)
	{
		// The loop presses up to three times, with one frame after each press, and stops as soon
		// as the prompt is open; the assert fails if three presses were not enough.
		for (int i = 0; i < 3 && !scene.alertDialogScript.IsOpen; i++)
		{
			Input.SetKeyDown(KeyCode.Escape);
			game.RunFrames(1);
		}
		Assert.True(scene.alertDialogScript.IsOpen, "the exit prompt");
		// Cancelling the prompt leaves the game running so the test can go on.
		EventDelegate.Execute(scene.alertDialogScript.cancelButton.onClick);
	}

	/// <summary>The tank's item of this kind (Game.Find would add one to a placeholder).</summary>
	static T Item<T>() where T : ItemController => DataManager.GetInstanse().itemObjects.Select(i => i.GetComponent<ItemController>()).OfType<T>().First();

	[Fact]
	public void RefillAFeederIsPaidAtTheNextSync()
	{
		// The feeder starts at fullness 2, so a tap has 8 units to refill.
		using var game = Game.Known(out User user, (s, u) => u.Items.First(i => i.ItemId == Data.FeederId).Value = 2);
		GameScene scene = game.EnterGameScene();
		FeederItem feeder = Item<FeederItem>();
		feeder.gameObject.SendMessage("OnMouseDown");
		// The refill shows on the client at once; the server takes the coins later.
		Assert.Equal(10, feeder.itemData.currentFullness);
		Back(game, scene);
		// 8 units at 0.5 coins each cost 4, so 1000 becomes 996. The server's feeder value must
		// reach 10 as well.
		game.RunUntil(() => scene.coinsLabel.text == "996", "the refill paid, 0.5 a unit for 8");
		Assert.Equal(996, user.Money);
		Assert.Equal(10, user.Items.First(i => i.ItemId == Data.FeederId).Value);
	}

	[Fact]
	public void TooFewCoinsLeaveTheFeederAsItWas()
	{
		// With only 3 coins, the 4-coin refill of 8 units can't be paid, so fullness stays at 2
		// and the label keeps showing 3.
		using var game = Game.Known(out _, (s, u) => { u.Money = 3; u.Items.First(i => i.ItemId == Data.FeederId).Value = 2; });
		GameScene scene = game.EnterGameScene();
		FeederItem feeder = Item<FeederItem>();
		feeder.gameObject.SendMessage("OnMouseDown");
		Assert.Equal(2, feeder.itemData.currentFullness);
		Assert.Equal("3", scene.coinsLabel.text);
	}

	[Fact]
	public void PetAFishPaysAtTheNextSyncButNotThroughADialog()
	{
		using var game = Game.Known(out User user, (s, u) => u.Birds.First(b => b.Name == "Nemo").Happiness = 40);
		GameScene scene = game.EnterGameScene();
		creature.BirdController nemo = DataManager.GetInstanse().birdObjects.First(b => b.birdData.name == "Nemo");
		// A touch does not reach the fish through an open dialog.
		scene.goalsDialogScript.Show();
		nemo.birdObject.SendMessage("OnMouseUp");
		Assert.Equal(40, nemo.birdData.happy);
		// A touch beside the ready dialog closes it.
		game.RunUntil(() => scene.goalsDialogScript.IsReady, "the dialog's show tween");
		game.Touch(new Vector2(5, 5));
		Assert.False(scene.goalsDialogScript.IsOpen);
		nemo.birdObject.SendMessage("OnMouseUp");
		// Once the dialog is closed, the same touch fills happiness to its max. The client adds 2
		// coins at once, taking 1000 to 1002, before any sync.
		Assert.Equal(nemo.birdData.maxValue, nemo.birdData.happy);
		Assert.Equal(1002, DataManager.GetInstanse().userData.coin);
		Back(game, scene);
		game.RunUntil(() => user.Money == 1002 && user.Exp == 2 && user.Birds.First(b => b.Name == "Nemo").Happiness == 100, "happy_money 2, happy_exp 2 and the happiness sent with syncCage");
	}

	[Fact]
	public void CleanTheTank()
	{
		using var game = Game.Known(out User user);
		GameScene scene = game.EnterGameScene();
		// Clean mode turns on the dirt colliders, as ChooseAToolModeAndOpenTheSelector checks. The
		// list is copied first because it empties as each dirt is wiped.
		scene.onCleanChange();
		foreach (GameObject dirt in DataManager.GetInstanse().dirts.ToList())
			dirt.SendMessage("OnMouseOver");
		game.RunUntil(() => scene.allCleanDialogScript.IsOpen, "the all-clean dialog");
		Assert.Empty(DataManager.GetInstanse().dirts);
		Assert.False(DataManager.GetInstanse().userData.cageData.isDirty);
		// 1000 plus 10 for cleaning, paid by the server.
		game.RunUntil(() => user.Money == 1010, "clean_cage_money from cleanCage");
	}

	[Fact]
	public void CleanAFriendsTankWhereFishAndDecorModesAreRefused()
	{
		User friend = null;
		// The player's own tank is marked as just cleaned, and Bob is created as a mutual friend
		// whose tank is left as it is.
		using var game = Game.Known(out User user, (s, u) =>
		{
			u.Cages[0].CleanedAt = s.Now;
			friend = s.NewUser(null);
			friend.Name = "Bob";
			u.Friends.Add(friend.Id);
			friend.Friends.Add(u.Id);
		});
		GameScene scene = game.EnterGameScene();
		scene.InitFriendsDialog();
		EventDelegate.Execute(scene.friendsDialogScript.friendsTabBtn.onClick);
		game.RunFrames(2);
		FriendItem bob = scene.friendsDialogScript.friendsTabScript.gridView.GetComponentsInChildren<FriendItem>().Single(i => i.userName.text == "Bob");
		EventDelegate.Execute(bob.visitBtn.onClick);
		// Waiting on both the loaded user id and dirt being present ensures that Bob's tank, not
		// the player's, is on screen.
		game.RunUntil(() => DataManager.GetInstanse().userData.cageData.userId == friend.Id && DataManager.GetInstanse().dirts.Count > 0, "Bob's dirty tank");
		// In a friend's tank, the fish and decor mode calls are refused and the game stays in
		// interaction mode.
		scene.onBirdChange();
		scene.onItemChange();
		Assert.Equal(GameScene.GameMode.game_mode_interaction, GameScene.gameMode);
		scene.onCleanChange();
		foreach (GameObject dirt in DataManager.GetInstanse().dirts.ToList())
			dirt.SendMessage("OnMouseOver");
		game.RunUntil(() => scene.allCleanDialogScript.IsOpen, "the all-clean dialog");
		// Bob's CleanedAt turns positive once the server records the clean, and the 10-coin reward
		// goes to the visitor.
		game.RunUntil(() => friend.Cages[0].CleanedAt > 0, "cleanCage of Bob's tank");
		Assert.Equal(1010, user.Money);
	}

	[Fact]
	public void OpenTheChestAndClaimItsElixirs()
	{
		using var game = Game.Known(out User user, (s, u) => u.Level = 3);
		GameScene scene = game.EnterGameScene();
		// The config lets every elixir but the last drop once.
		foreach (data.ElixirData e in DataManager.GetInstanse().userData.configData.elixirDataList)
		{
			// A single entry at 100 fixes the count of each dropped elixir at one, which the
			// server check for counts of 1 relies on.
			e.chestProbability = 0;
			e.countProbability = new[] { new data.ElixirData.CountProbability { countProbability = 100, count = 1 } };
		}
		DataManager.GetInstanse().userData.configData.elixirDataList.Last().chestProbability = 100;
		Item<ChestItem>().gameObject.SendMessage("OnMouseDown");
		// The chest spawns its elixirs on the client before the server hears of them.
		Assert.Equal(2, scene.userElixirsList.Count);
		game.RunUntil(() => user.Elixirs.Count == 2 && user.Elixirs.Values.All(c => c == 1), "UpdateUserElixir");
		game.RunUntil(() => user.Money == 1050 && user.Feather == 21 && user.Exp == 10, "chest_money and chest_exp from setOpenChest, chest_feather from syncCage");
		ElixirPopupPrefab popup = scene.userElixirsList[0].GetComponent<ElixirPopupPrefab>();
		// The first popup must land before it is touched at its screen position.
		game.RunUntil(() => popup.isReady, "the elixir to land");
		// The chest's goal reward dialog is closed first: a touch does not go through it.
		scene.goalCompleteDialogScript.Hide();
		game.Touch(Camera.main.WorldToScreenPoint(popup.transform.position));
		// Touching the popup claims it and removes it from the list, leaving one.
		Assert.Single(scene.userElixirsList);
		game.RunUntil(() => popup == null, "the claimed elixir to fly away");
	}

	[Fact]
	public void CollectAPearlThenSeeTheTimer()
	{
		// setUp places a producer item with ClaimAt 0, so the first tap claims its pearl.
		using var game = Game.Known(out User user, (s, u) => s.AddItem(u, Data.ItemById("31"), u.Cages[0].Id, "dir:1,x:400,y:100,flip:1,zoom:0").ClaimAt = 0);
		GameScene scene = game.EnterGameScene();
		ProducerItem oyster = Item<ProducerItem>();
		oyster.gameObject.SendMessage("OnMouseDown");
		// The claim resets the client's timer to the configured oysterProduceTime.
		Assert.Equal(DataManager.GetInstanse().userData.configData.oysterProduceTime, oyster.itemData.claimTime);
		game.RunUntil(() => user.Items.Single(i => i.ItemId == "31").ClaimAt > 0, "ClaimPearl");
		Back(game, scene);
		game.RunUntil(() => user.Feather == 21, "oyster_claim_feather sent with syncCage");
		// After one frame, a second tap while the timer runs opens the producer dialog instead of
		// claiming again.
		game.RunFrames(1);
		oyster.gameObject.SendMessage("OnMouseDown");
		Assert.True(scene.producerItemDialog.IsOpen);
	}

	[Fact]
	public void ChooseAToolModeAndOpenTheSelector()
	{
		using var game = Game.Known(out _);
		GameScene scene = game.EnterGameScene();
		var dm = DataManager.GetInstanse();
		// The selector is given 15 frames to open.
		scene.initRightSelector();
		game.RunFrames(15);
		Assert.True(scene.isSelectorOpen);
		// Clean mode sets the sponge tool, closes the selector, makes dirt touchable and turns the
		// fish colliders off. Feeding mode then reverses both collider sets.
		scene.onCleanChange();
		Assert.Equal(GameScene.GameMode.game_mode_clean_cage, GameScene.gameMode);
		Assert.Equal("spongeImg", scene.selectedToolImage.spriteName);
		Assert.False(scene.isSelectorOpen);
		Assert.All(dm.dirts, d => Assert.True(d.GetComponent<BoxCollider>().enabled));
		Assert.All(dm.birdObjects, b => Assert.False(b.birdObject.GetComponent<BoxCollider>().enabled));
		scene.onFeedChange();
		Assert.Equal(GameScene.GameMode.game_mode_feeding, GameScene.gameMode);
		Assert.All(dm.dirts, d => Assert.False(d.GetComponent<BoxCollider>().enabled));
		Assert.All(dm.birdObjects, b => Assert.True(b.birdObject.GetComponent<BoxCollider>().enabled));
		scene.onItemChange();
		Assert.Equal(GameScene.GameMode.game_mode_edit_item, GameScene.gameMode);
		Assert.Equal("decorImg", scene.selectedToolImage.spriteName);
		scene.onBirdChange();
		Assert.Equal(GameScene.GameMode.game_mode_edit_bird, GameScene.gameMode);
		scene.onHandChange();
		Assert.Equal(GameScene.GameMode.game_mode_interaction, GameScene.gameMode);
		Assert.Equal("fingerImg", scene.selectedToolImage.spriteName);
	}

	[Fact]
	public void FeedTheFish()
	{
		using var game = Game.Known(out User user, (s, u) => u.Birds.First(b => b.Name == "Nemo").Hunger = 20);
		GameScene scene = game.EnterGameScene();
		// Hunger 20 shows on the bar as 0.6.
		Assert.Equal(0.6f, scene.hungerProgressBar.value, 3);
		scene.onFeedChange();
		creature.BirdController nemo = DataManager.GetInstanse().birdObjects.First(b => b.birdData.name == "Nemo");
		game.Touch(Camera.main.WorldToScreenPoint(nemo.birdObject.transform.position));
		// One touch in feeding mode drops four pellets.
		Assert.Equal(4, scene.foodList.Count);
		game.RunUntil(() => nemo.birdData.hunger == 100, "Nemo to eat two pellets, 50 each");
		// The bar is checked only after 160 more frames, by which time it must read full.
		game.RunFrames(160);
		Assert.Equal(1f, scene.hungerProgressBar.value);
		Back(game, scene);
		game.RunUntil(() => user.Birds.First(b => b.Name == "Nemo").Hunger == 100, "hunger sent with syncCage");
		// Feeding pays the configured hungerMoney, added to the starting 1000 once the sync lands.
		Assert.Equal(1000 + DataManager.GetInstanse().userData.configData.hungerMoney, user.Money);
	}

	[Fact]
	public void TapTheWaterAndTheFishFlee()
	{
		using var game = Game.Known(out _);
		GameScene scene = game.EnterGameScene();
		Transform fish = DataManager.GetInstanse().birdObjects[0].birdObject.transform;
		Vector2 at = util.Util.GetWorldPositionOnPlane(Camera.main.WorldToScreenPoint(fish.position));
		// The touch point lies 0.8 world units below the fish on the plane, and is converted back
		// to screen space for the touch.
		at.y -= 0.8f;
		Vector2 screen = Camera.main.WorldToScreenPoint(new Vector3(at.x, at.y, 0));
		float before = Vector2.Distance(fish.position, at);
		game.Touch(screen);
		game.RunFrames(15);
		// After 15 frames the fish is farther from the touch point than before, and an active
		// ScreenTouchParticleSystem object shows the touch effect.
		Assert.True(Vector2.Distance(fish.position, at) > before);
		Assert.Contains(GameObject.FindObjectsOfType<GameObject>(), g => g.name.StartsWith("ScreenTouchParticleSystem") && g.activeSelf);
	}
}
