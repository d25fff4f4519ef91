/*
 * Drives the breeding lab of a started GameScene through its UI handlers, and checks both the
 * client's DataManager and the in-process server's User. Each test builds a known player with
 * Game.Known, enters the scene, opens the lab with InitBreedLab and selects a pair. Breeding then
 * needs AnimateLeftContainer, a wait until ActionManager has no money left to send, and only then
 * Breed. Later checks wait on server state with RunUntil rather than a fixed number of frames,
 * because the server's replies arrive asynchronously.
 */
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using manager;
using UnityEngine;
using Xunit;

public class BreedLabTests
{
	/// <summary>
	/// The known player's tank holds two fish, one female and one male (the theory below counts two
	/// and singles out the female), so the first row of each grid is that fish.
	/// </summary>
	static BreedLabItem First(UIGrid grid) => grid.transform.GetChild(0).GetComponent<BreedLabItem>();

	/// <summary>Opens the lab and picks the tank's female and male.</summary>
	static BreedLabDialog ChoosePair(GameScene scene)
	{
		scene.InitBreedLab();
		BreedLabDialog lab = scene.breedLabScript;
		// Female first, then male; callers then read breedBtn or start the spin from this selected
		// pair.
		First(lab.femaleGrid).Selected();
		First(lab.maleGrid).Selected();
		return lab;
	}

	[Fact]
	public void BreedWithAnElixirThenSpeedUpTheMother()
	{
		// One elixir with id 1, which the breed must consume on both the server and the client.
		using var game = Game.Known(out User user, (s, u) => { u.Level = 3; u.Elixirs[1] = 1; });
		GameScene scene = game.EnterGameScene();
		Bird daisy = user.Birds.Single(b => b.Name == "Daisy"); // taken now: the egg may get the same name
		BreedLabDialog lab = ChoosePair(scene);
		// Runs the first elixir button's onClick handlers directly, so the elixir is chosen before
		// the spin starts.
		EventDelegate.Execute(lab.elixirGridView.transform.GetChild(0).GetComponent<UIButton>().onClick);
		lab.AnimateLeftContainer();
		// Breed is only called once sendingMoney is back to 0, so the spin's payment reaches the
		// server before the breed request.
		game.RunUntil(() => ActionManager.getInstanse().sendingMoney == 0, "the spin paid");
		lab.Breed();
		// The two starting fish plus the egg make three bird objects on the client.
		game.RunUntil(() => DataManager.GetInstanse().birdObjects.Count == 3, "the egg");
		Bird egg = user.Birds.Last();
		Assert.Equal(1, egg.Stage);
		Assert.Equal(3, egg.EggType); // the elixir's breed type (5, kept to 3 by the server stand-in), rolled at the breed with no spin
		Assert.Equal("1", egg.Specie);
		Assert.Equal(0, user.Elixirs[1]);
		Assert.DoesNotContain(DataManager.GetInstanse().userData.elixirDataList, e => e.id == 1);
		// The 900 coins are checked only after both the spin and the breed have been paid out of
		// the starting coins.
		game.RunUntil(() => user.Money == 900, "the breed paid");

		BreedLabItem mother = First(lab.femaleGrid);
		// Breeding blocks the mother's row; the speed-up below must clear the block once the
		// server's clock reaches her BreedReadyAt.
		Assert.True(mother.isBlocked);
		EventDelegate.Execute(mother.speedUpBtn.onClick);
		game.RunUntil(() => daisy.BreedReadyAt <= game.Server.State.Now, "the mother ready");
		Assert.False(mother.isBlocked);
		// Speeding up costs feathers, so the client's feather count must match the server's
		// afterwards.
		Assert.Equal(user.Feather, DataManager.GetInstanse().userData.feather);
		Assert.Empty(game.Errors);
	}

	/// <summary>A breed that completes two goals with the lab open queues both goal popups, and the next breed runs to its end.</summary>
	[Fact]
	public void TwoGoalsCompletedInTheLabShowInTurnAndTheNextBreedRuns()
	{
		// Adds a second adult pair to the first cage, so the tank holds four fish: Coral and Blue
		// besides Daisy and Nemo.
		using var game = Game.Known(out User user, (s, u) => {
			u.Level = 3;
			s.AddBird(u, Data.FishById("201"), u.Cages[0].Id, "Coral", 0, 3);
			s.AddBird(u, Data.FishById("201"), u.Cages[0].Id, "Blue", 1, 3);
		});
		GameScene scene = game.EnterGameScene();
		// Waits for the goal list, so that the breed below can complete goals from it.
		game.RunUntil(() => GoalManager.getInstance().GetCurrentGoals(false).Count > 0, "the goals");
		void BreedPair(string female, string male)
		{
			scene.InitBreedLab();
			BreedLabDialog lab = scene.breedLabScript;
			foreach (string name in new[] { female, male })
				lab.GetComponentsInChildren<BreedLabItem>().Single(i => i.birdController.birdData.name == name).Selected();
			lab.AnimateLeftContainer();
			game.RunUntil(() => ActionManager.getInstanse().sendingMoney == 0, "the spin paid");
			lab.Breed();
		}
		BreedPair("Coral", "Blue");
		GoalCompleteDialog popup = scene.goalCompleteDialogScript;
		// The two popups must come in this order, each shown only after the previous one is
		// hidden.
		foreach (string goal in new[] { "Breed a fish", "Spend coins" })
		{
			Assert.True(popup.IsOpen);
			Assert.Equal(string.Format(StringsConstants.rewardNote, goal), popup.rewardNote.text);
			popup.Hide();
		}
		Assert.False(popup.IsOpen);
		// Four fish plus the first egg; the second breed then runs to its egg, so the queued
		// popups left the lab usable.
		game.RunUntil(() => user.Birds.Count == 5, "the first egg");
		BreedPair("Daisy", "Nemo");
		game.RunUntil(() => user.Birds.Count == 6, "the second egg");
		Assert.Empty(game.Errors);
	}

	[Fact]
	public void RespinsCostTheCategorysFeathersAndWidenTheWheel()
	{
		using var game = Game.Known(out User user, (s, u) => u.Level = 3);
		GameScene scene = game.EnterGameScene();
		BreedLabDialog lab = ChoosePair(scene);
		lab.AnimateLeftContainer();
		game.RunUntil(() => ActionManager.getInstanse().sendingMoney == 0, "the spin paid");
		// The spin has started after its payment, so the wheel's segments can be read.
		Assert.True(lab.isSpinMode);
		// Common fish: 10% for each of the three colour kinds, so 14 of the 20 segments are the parents'.
		Assert.Equal(14, lab.parentSegments.Count);
		lab.OnSpinButtonClicked();
		// The first respin takes segments from the parents, 14 down to 12.
		game.RunUntil(() => lab.parentSegments.Count == 12, "the wheel widened");
		// After the first respin the client still shows 20 feathers; only the second one, counted
		// as RouletteSpins 2 on the server, brings both sides to 18.
		Assert.Equal(20, DataManager.GetInstanse().userData.feather);
		lab.OnSpinButtonClicked();
		game.RunUntil(() => user.RouletteSpins == 2, "the paid spin synced");
		Assert.Equal(18, user.Feather);
		Assert.Equal(18, DataManager.GetInstanse().userData.feather);
	}

	[Fact]
	public void TheLogShowsEarlierBreeds()
	{
		using var game = Game.Known(out _, (s, u) => {
			// Adds an egg and a breed-log entry whose user_parrot_id and user_cage_id point at it,
			// so the lab can show the entry as an egg.
			Bird egg = s.AddBird(u, Data.FishById("101"), u.Cages[0].Id, "Bubbles", 0, 1);
			JsonObject Props(string colour) => new JsonObject { ["colours"] = new JsonArray(colour), ["egg_type"] = 2 };
			u.BreedLog.Add(new JsonObject {
				["parrot_id_mother"] = "101", ["parrot_id_father"] = "101", ["parrot_id"] = "101", ["user_parrot_id"] = int.Parse(egg.Id),
				["user_cage_id"] = int.Parse(u.Cages[0].Id), ["name"] = "Bubbles", ["mother_properties"] = Props("FF9900"),
				["father_properties"] = Props("FF9900"), ["properties"] = Props("FF9900"), ["specie"] = "1",
				["father_name"] = "Nemo", ["mother_name"] = "Daisy", ["elixir_id"] = 0 });
		});
		GameScene scene = game.EnterGameScene();
		scene.InitBreedLab();
		BreedLabDialog lab = scene.breedLabScript;
		lab.ChangeToLogView();
		// Waits for the single log row, then runs two more frames before the row's fields are
		// read.
		game.RunUntil(() => lab.logsGrid.transform.childCount == 1, "the log");
		game.RunFrames(2);
		BreedLogItem entry = lab.logsGrid.transform.GetChild(0).GetComponent<BreedLogItem>();
		Assert.True(entry.isEgg);
		// Clicking the row fills the labels for the selected pair and child from the entry's
		// mother_name, father_name and name.
		EventDelegate.Execute(entry.toggle.GetComponent<UIButton>().onClick);
		Assert.Equal("Daisy", lab.logSelectedFemaleName.text);
		Assert.Equal("Nemo", lab.logSelectedMaleName.text);
		Assert.Equal("Bubbles", lab.logSelectedChildName.text);
		Assert.True(BreedLabDialog.isRequestSentFlag);
		Assert.Empty(game.Errors);
	}

	/// <summary>No breed without the coins for it, nor with a fish that is not grown up.</summary>
	[Theory]
	[InlineData(49, 3)]
	[InlineData(1000, 2)]
	public void NoBreedWithoutCoinsOrAnAdultPair(int money, int motherStage)
	{
		// Sets the female's stage, with StageEndsAt 600 after the server's Now.
		using var game = Game.Known(out User user, (s, u) => { u.Money = money; u.Birds.Single(b => b.Gender == 0).Stage = motherStage; u.Birds.Single(b => b.Gender == 0).StageEndsAt = s.Now + 600; });
		GameScene scene = game.EnterGameScene();
		BreedLabDialog lab = ChoosePair(scene);
		// Only a stage-3 mother enables the breed button, so the spin is only started in that
		// case.
		Assert.Equal(motherStage == 3, lab.breedBtn.enabled);
		if (lab.breedBtn.enabled)
			lab.AnimateLeftContainer();
		game.RunFrames(5);
		// With 49 coins and an adult pair the coin shop opens; with 1000 coins and a stage-2
		// mother nothing is started and it stays closed.
		Assert.Equal(money < 50, scene.buyCoinsDialogScript.IsOpen);
		// In both cases no egg is made and the client's coins are unchanged.
		Assert.Equal(2, user.Birds.Count);
		Assert.Equal(money, DataManager.GetInstanse().userData.coin);
	}
}
