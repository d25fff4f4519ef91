/*
 * Drives goals and levelling in GameScene against the in-process server. EnterWithGoals waits
 * until the goal list and the shop list are both loaded; the tests then tap the tank's chest, open
 * the goals dialog and run the rows' buttons. Client results such as labels, dialogs and
 * GoalManager's list are checked at once, and the server's User is then awaited with RunUntil,
 * since syncing is asynchronous.
 */
using System.Linq;
using GameServer;
using manager;
using UnityEngine;
using Xunit;

/// <summary>Goals and level up: a goal reached and claimed, "go" to its good, a goal skipped, a level reached.</summary>
public class GoalTests
{
	/// <summary>A known player in their tank, with the goal list and the shop list loaded.</summary>
	static GameScene EnterWithGoals(Game game)
	{
		GameScene scene = game.EnterGameScene();
		// Goal rows and the "go" button need both lists, so the tests wait for both before acting.
		game.RunUntil(() => GoalManager.getInstance().GetCurrentGoals(false).Count > 0 && ShopDataManager.IsInitialized, "the goals and the shop list");
		return scene;
	}

	/// <summary>
	/// Finds the chest among the tank's items and sends it OnMouseDown, as a tap on it would.
	/// </summary>
	static void TapChest() => DataManager.GetInstanse().itemObjects.Select(i => i.GetComponent<item.ItemController>()).OfType<ChestItem>().First().gameObject.SendMessage("OnMouseDown");

	/// <summary>Opens the goals dialog with the goal button and returns the row of this goal.</summary>
	static GoalItem OpenGoal(Game game, GameScene scene, string title)
	{
		// Runs the goal button's handlers, then two frames so the rows are built.
		EventDelegate.Execute(scene.goalButton.GetComponent<UIButton>().onClick);
		game.RunFrames(2);
		Assert.True(scene.goalsDialogScript.IsOpen);
		return scene.goalsDialogScript.gridView.GetComponentsInChildren<GoalItem>().Single(g => g.Title.text == title);
	}

	[Fact]
	public void EmptyingTheChestCompletesAGoalThatIsClaimed()
	{
		using var game = Game.Known(out _);
		GameScene scene = EnterWithGoals(game);
		User user = game.Server.State.Users.Values.Single();
		TapChest();
		// Emptying the chest completes the goal at once on the client and opens its reward popup.
		Assert.True(scene.goalCompleteDialogScript.IsOpen);
		Assert.Equal(string.Format(StringsConstants.rewardNote, "Empty the chest"), scene.goalCompleteDialogScript.rewardNote.text);
		scene.goalCompleteDialogScript.Hide();

		GoalItem row = OpenGoal(game, scene, "Empty the chest");
		// A completed goal shows Claim instead of Skip.
		Assert.True(row.ClaimBtn.gameObject.activeSelf);
		Assert.False(row.SkipBtn.gameObject.activeSelf);
		row.InitClaim();
		// The client shows the reward at once, 1080 coins from the starting 1000, before the
		// server has replied.
		Assert.Equal((1000 + 50 + 30).ToString(), scene.coinsLabel.text);
		game.RunUntil(() => user.ClaimedGoals.Contains(4) && user.Money == 1000 + 50 + 30, "the claim synced with its reward");
		// The claim is stored in DbAdapter until synced; an empty unsynced list means the server
		// accepted it.
		game.RunUntil(() => DbAdapter.GetInstance().getNotSynchedClaimedGoals()?.Count == 0, "the goal marked synced");
		Assert.DoesNotContain(GoalManager.getInstance().GetCurrentGoals(false), g => g.Id == 4);
		Assert.DoesNotContain(scene.goalsDialogScript.gridView.GetComponentsInChildren<GoalItem>(), g => g.Title.text == "Empty the chest");
	}

	[Fact]
	public void GoOpensTheShopAtTheGoalsGood()
	{
		using var game = Game.Known(out _);
		GameScene scene = EnterWithGoals(game);
		GoalItem row = OpenGoal(game, scene, "Buy a plant");
		game.RunFrames(2);
		Assert.True(row.GoToItemBtn.gameObject.activeSelf);
		EventDelegate.Execute(row.GoToItemBtn.onClick);
		// "Go" closes the goals dialog and opens the shop at the decorations category.
		Assert.False(scene.goalsDialogScript.IsOpen);
		Assert.True(scene.ShopDialogScript.IsOpen);
		Assert.Equal(StringsConstants.DECORATIONS, scene.ShopDialogScript.curCategoryLabel.text);
		Assert.Empty(game.Errors);
	}

	[Theory]
	[InlineData(20)]
	[InlineData(5)]
	public void SkippingAGoalCostsFeathers(int feathers)
	{
		using var game = Game.Known(out _, (s, u) => u.Feather = feathers);
		GameScene scene = EnterWithGoals(game);
		User user = game.Server.State.Users.Values.Single();
		GoalItem row = OpenGoal(game, scene, "Love your fish");
		// An unreached goal shows its progress and can be skipped.
		Assert.Equal("0 / 5", row.Value.text);
		EventDelegate.Execute(row.SkipBtn.onClick);
		Assert.True(scene.alertDialogScript.IsOpen);
		EventDelegate.Execute(scene.alertDialogScript.okButton.onClick);
		// The skip costs 10 feathers: 20 pays it, 5 opens the feather shop instead.
		bool paid = feathers >= 10;
		Assert.Equal(!paid, scene.buyFeathersDialog.IsOpen);
		// A paid skip removes goal 2 from the client's list at once.
		Assert.Equal(paid, !GoalManager.getInstance().GetCurrentGoals(false).Any(g => g.Id == 2));
		if (paid)
			game.RunUntil(() => user.ClaimedGoals.Contains(2) && user.Feather == feathers - 10, "the skip synced");
		else
		{
			// Nothing is sent, so frames are run and the server checked for no change.
			game.RunFrames(10);
			Assert.Empty(user.ClaimedGoals);
			Assert.Equal(feathers, user.Feather);
		}
	}

	[Fact]
	public void ExperienceToTheNextLevelShowsTheLevelUpAndTheRating()
	{
		// Level 4 with 10 experience to go: the chest gives 10; reaching level 5 asks for a rating.
		using var game = Game.Known(out _, (s, u) => { u.Level = 4; u.Exp = Data.Leveling(4) - 10; });
		GameScene scene = EnterWithGoals(game);
		User user = game.Server.State.Users.Values.Single();
		TapChest();
		// The chest's experience levels the player up on the client at once.
		Assert.Equal(5, DataManager.GetInstanse().userData.level);
		Assert.Equal("5", scene.userLevelLabel.text);
		// The level-up waits for the goal's reward dialog that the chest opened.
		Assert.False(scene.levelUpDialogScript.IsOpen);
		scene.goalCompleteDialogScript.Hide();
		Assert.True(scene.levelUpDialogScript.IsOpen);
		Assert.Equal("5", scene.levelUpDialogScript.level.text);
		// Closing the level-up dialog opens the rating alert for level 5.
		EventDelegate.Execute(scene.levelUpDialogScript.okButton.onClick);
		Assert.False(scene.levelUpDialogScript.IsOpen);
		Assert.True(scene.alertDialogScript.IsOpen);
		Assert.Equal(StringsConstants.RATING_NOTE, scene.alertDialogScript.description.text);
		EventDelegate.Execute(scene.alertDialogScript.okButton.onClick);
		Assert.False(scene.alertDialogScript.IsOpen);
		// The new level reaches the server afterwards.
		game.RunUntil(() => user.Level == 5, "the level on the server");
	}
}
