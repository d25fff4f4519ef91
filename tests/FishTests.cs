/*
 * Drives a fish's life through the game and checks that client and server agree: the fish card and
 * its preview, selling from the card or the fish list, renaming, feather and video speed-ups,
 * hatching and the quick breed with its cooldown. Tap is the usual entry point; it calls
 * onBirdChange, sends OnMouseDown to the named fish and waits for its card. AddYoungFish is passed
 * to Game.Known as setUp, so the extra fish exist in the server's state before the game starts.
 * Frame counts assume 30 frames a second, as the breeding waits multiply ANIMATION_SECONDS by 30.
 */
using System.IO;
using System.Linq;
using creature;
using UnityEngine;
using Xunit;

/// <summary>A fish: its card, selling, renaming, speed-ups with feathers or a video, eggs and quick breed.</summary>
public class FishTests
{
	/// <summary>
	/// First throws if no fish in the tank has that name, so callers get the fish or a failure,
	/// never null.
	/// </summary>
	static BirdController Fish(string name) => DataManager.GetInstanse().birdObjects.First(b => b.birdData.name == name);

	/// <summary>Picks the fish tool and taps the named fish; its card opens.</summary>
	static BirdController Tap(Game game, GameScene scene, string name)
	{
		scene.onBirdChange();
		BirdController fish = Fish(name);
		// The message goes to the fish's game object. The wait covers a card that opens on a later
		// frame.
		fish.birdObject.SendMessage("OnMouseDown");
		game.RunUntil(() => scene.birdDialogScript.IsOpen, "the fish card");
		return fish;
	}

	/// <summary>
	/// True if any live toast shows the message on its short or its long label.
	/// </summary>
	static bool Toasted(string message) =>
		Object.FindObjectsOfType<ToastLabel>().Any(t => t.label.text == message || t.longLabel.text == message);

	/// <summary>A teenage fish and an egg of the parents' colours beside the pair in the player's tank (the server's state at the start).</summary>
	static void AddYoungFish(GameServer.GameState state, GameServer.User user)
	{
		// Teeny and Eggy join the first cage. Later checks expect Teeny at stage 2 before growing
		// and 3 after it, and Eggy at 2 once hatched.
		state.AddBird(user, GameServer.Data.FishById("101"), user.Cages[0].Id, "Teeny", 1, 2);
		// The egg's EggType is set to the parents' breed type.
		state.AddBird(user, GameServer.Data.FishById("101"), user.Cages[0].Id, "Eggy", 0, 1).EggType = manager.BreedManager.BREED_TYPE_PARENTS;
	}

	[Fact]
	public void LookAtAFishLoadsItsPreview()
	{
		using Game game = Game.Known(out _);
		GameScene scene = game.EnterGameScene();
		// Removing the device's pack for species 1 makes the card fetch the preview again. The
		// wait ends when an OptimalSpine of that species sits under the card image.
		Directory.Delete(DataManager.GetInstanse().birdPackPath + "/1", true);
		Tap(game, scene, "Daisy");
		BirdDialog card = scene.birdDialogScript;
		Assert.Equal("Daisy", card.birdName.text);
		Assert.Equal(BirdDialog.FEMALE_SPRITE, card.birdSexSprite.spriteName);
		game.RunUntil(() => card.image.GetComponentInChildren<OptimalSpine>() != null, "the preview from getBirdResources");
		Assert.Equal("1", card.image.GetComponentInChildren<OptimalSpine>().Specie);
	}

	[Fact]
	public void SellAFishFromItsCard()
	{
		using Game game = Game.Known(out GameServer.User user);
		GameScene scene = game.EnterGameScene();
		GameServer.Bird nemo = user.Birds.Single(b => b.Name == "Nemo");
		user.Birds.Remove(nemo); // the server refuses to sell a fish it does not have
		Tap(game, scene, "Nemo");
		// Confirming on the card sends the sale; after the refusal both fish are still in the
		// tank.
		scene.birdDialogScript.confirmBirdSellDialog();
		EventDelegate.Execute(scene.alertDialogScript.okButton.onClick);
		game.RunUntil(() => !scene.loadingDialog.isOpen, "the refusal");
		Assert.Equal(2, DataManager.GetInstanse().birdObjects.Count);
		user.Birds.Add(nemo);
		Tap(game, scene, "Nemo");
		scene.birdDialogScript.confirmBirdSellDialog();
		EventDelegate.Execute(scene.alertDialogScript.okButton.onClick);
		// With the record back, the second sale leaves one fish and brings the server and the coin
		// label to 1050.
		game.RunUntil(() => DataManager.GetInstanse().birdObjects.Count == 1, "the fish to leave");
		Assert.DoesNotContain(user.Birds, b => b.Name == "Nemo");
		Assert.Equal(1050, user.Money);
		Assert.Equal("1050", scene.coinsLabel.text);
	}

	[Fact]
	public void SellAFishFromTheFishList()
	{
		using Game game = Game.Known(out GameServer.User user);
		GameScene scene = game.EnterGameScene();
		EventDelegate.Execute(scene.birdButton.onClick);
		game.RunFrames(2);
		BirdListItem[] items = scene.birdListDialog.GetComponentsInChildren<BirdListItem>();
		// The rows are compared in name order, since the list's own order is not checked.
		Assert.Equal(new[] { "Daisy", "Nemo" }, items.Select(i => i.name.text).OrderBy(n => n));
		GameServer.Bird daisy = user.Birds.Single(b => b.Name == "Daisy");
		user.Birds.Remove(daisy);
		// From the list, confirmBirdSellDialog sends the sale with no alert to confirm.
		items.Single(i => i.name.text == "Daisy").confirmBirdSellDialog();
		game.RunUntil(() => !scene.loadingDialog.isOpen, "the refusal");
		Assert.Equal(2, DataManager.GetInstanse().birdObjects.Count);
		user.Birds.Add(daisy);
		items.Single(i => i.name.text == "Daisy").confirmBirdSellDialog();
		game.RunUntil(() => DataManager.GetInstanse().birdObjects.Count == 1, "the fish to leave");
		Assert.DoesNotContain(user.Birds, b => b.Name == "Daisy");
		Assert.Equal("1050", scene.coinsLabel.text);
		// Daisy was the only female, so the list's female count drops to 0.
		Assert.Equal("0", scene.birdListDialog.femaleCountLabel.text);
	}

	[Fact]
	public void RenameAFish()
	{
		using Game game = Game.Known(out GameServer.User user);
		GameScene scene = game.EnterGameScene();
		BirdController fish = Tap(game, scene, "Nemo");
		scene.birdDialogScript.RenameBird();
		// The rename input opens filled with the current name.
		Assert.Equal("Nemo", scene.renameBirdScript.input.value);
		scene.renameBirdScript.input.value = "Goldie";
		scene.renameBirdScript.Rename();
		game.RunUntil(() => !scene.renameBirdScript.IsOpen, "the rename");
		Assert.Equal("Goldie", fish.birdData.name);
		// The fish's client data and the server's record both carry the new name.
		Assert.Equal("Goldie", user.Bird(fish.birdData.userBirdId).Name);
	}

	[Fact]
	public void GrowATeenAndHatchAnEggWithFeathers()
	{
		using Game game = Game.Known(out GameServer.User user, AddYoungFish);
		GameScene scene = game.EnterGameScene();
		BirdController teen = Tap(game, scene, "Teeny");
		// InstantGrow spends one feather. The wait is for the server at 19 with no feather sends
		// still pending in ActionManager.
		scene.birdDialogScript.InstantGrow();
		game.RunUntil(() => user.Feather == 19 && ActionManager.getInstanse().sendingFeather == 0, "the sync of the instant grow");
		Assert.Equal(data.BirdData.adult, teen.birdData.age);

		BirdController egg = Fish("Eggy");
		BaseAnimation eggSprite = egg.birdObject.GetComponent<BaseAnimation>();
		// The egg's BaseAnimation stays in allItemsCheckY while it is an egg and leaves it when
		// the egg hatches into a fish with FishAI.
		Assert.Contains(eggSprite, scene.allItemsCheckY);
		// A touch on the egg's body (its collider sits above the pivot).
		game.Touch(Camera.main.WorldToScreenPoint(egg.birdObject.transform.position + new Vector3(0, 0.2f, 0)));
		Assert.True(scene.eggDialogScript.IsOpen);
		EventDelegate.Execute(scene.eggDialogScript.hatchBtn.onClick);
		game.RunUntil(() => Fish("Eggy").birdObject.GetComponent<FishAI>() != null, "the egg to hatch");
		Assert.DoesNotContain(eggSprite, scene.allItemsCheckY);
		// The hatch spends another feather, so the label reads 18 before the server has caught up.
		Assert.Equal("18", scene.feathersLabel.text);
		game.RunUntil(() => user.Feather == 18, "the sync of the speed-ups");
		Assert.Equal(3, user.Bird(teen.birdData.userBirdId).Stage);
		Assert.Equal(2, user.Bird(egg.birdData.userBirdId).Stage);
	}

	[Fact]
	public void QuickBreedRunsToItsEndAndTheCooldownIsSpedUp()
	{
		using Game game = Game.Known(out GameServer.User user);
		GameScene scene = game.EnterGameScene();
		BirdController nemo = Tap(game, scene, "Nemo");
		scene.birdDialogScript.Breed();
		// During the swim to the nest the scene stays in game_mode_invalid_state.
		Assert.Equal(GameScene.GameMode.game_mode_invalid_state, GameScene.gameMode);
		// The pair swims to the nest; both arrivals send the request, the egg joins the tank.
		game.RunUntil(() => DataManager.GetInstanse().birdObjects.Count == 3, "the egg");
		// The third object is the egg, and the server holds a stage-1 bird for it.
		Assert.Equal(data.BirdData.egg, DataManager.GetInstanse().birdObjects[2].birdData.age);
		Assert.Contains(user.Birds, b => b.Stage == 1);
		Assert.False(scene.breedCompletedScript.IsOpen);
		// The completion dialog opens only after the breed animation: ANIMATION_SECONDS times 30
		// frames, plus five. With 2 seconds that would be 65 frames.
		game.RunFrames((int)(manager.BreedManager.ANIMATION_SECONDS * 30) + 5);
		Assert.True(scene.breedCompletedScript.IsOpen);
		Assert.Equal(GameScene.GameMode.game_mode_edit_bird, GameScene.gameMode);
		// Both parents are then on cooldown.
		Assert.False(nemo.birdData.canBreed);
		Assert.False(Fish("Daisy").birdData.canBreed);

		EventDelegate.Execute(scene.breedCompletedScript.okBtn.onClick);
		nemo.birdObject.SendMessage("OnMouseDown");
		game.RunUntil(() => scene.birdDialogScript.IsOpen, "the fish card");
		// While the cooldown lasts, the card shows the speed-up button. One frame after the click,
		// Nemo can breed again and the label shows one feather spent.
		Assert.True(scene.birdDialogScript.breedSpeedUpBtn.gameObject.activeSelf);
		EventDelegate.Execute(scene.birdDialogScript.breedSpeedUpBtn.onClick);
		game.RunFrames(1);
		Assert.True(nemo.birdData.canBreed);
		Assert.Equal("19", scene.feathersLabel.text);
	}

	/// <summary>Skipping before the pair reaches the nest sends the one request and ends the breeding at once.</summary>
	[Fact]
	public void SkippedQuickBreedStillBreedsOnce()
	{
		using Game game = Game.Known(out GameServer.User user);
		GameScene scene = game.EnterGameScene();
		Tap(game, scene, "Nemo");
		scene.birdDialogScript.Breed();
		game.RunFrames(1);
		// Skipping one frame into the swim opens the completion dialog at once.
		scene.SkipBreeding();
		Assert.True(scene.breedCompletedScript.IsOpen);
		Assert.Equal(GameScene.GameMode.game_mode_edit_bird, GameScene.gameMode);
		game.RunUntil(() => DataManager.GetInstanse().birdObjects.Count == 3, "the egg");
		// After the whole animation has been waited out, there are still exactly three fish on
		// server and client, so the breed request is not sent twice.
		game.RunFrames((int)(manager.BreedManager.ANIMATION_SECONDS * 30) + 5);
		Assert.Equal(3, user.Birds.Count);
		Assert.Equal(3, DataManager.GetInstanse().birdObjects.Count);
	}

	[Fact]
	public void VideoSpeedUpFromTheFishList()
	{
		using Game game = Game.Known(out GameServer.User user, AddYoungFish);
		GameScene scene = game.EnterGameScene();
		EventDelegate.Execute(scene.birdButton.onClick);
		game.RunFrames(2);
		BirdListItem teen = scene.birdListDialog.GetComponentsInChildren<BirdListItem>().Single(i => i.name.text == "Teeny");
		teen.ShowVideo();
		// With no ad ready, the video button only toasts NO_VIDEO_AVAILABLE, and the fish stays
		// teenage.
		Assert.True(Toasted(StringsConstants.NO_VIDEO_AVAILABLE));
		Assert.Equal(data.BirdData.teenage, teen.birdData.age);

		// Vungle.MakeAdReady lets the list row show its video button.
		Vungle.MakeAdReady();
		game.RunUntil(() => teen.videoSpeedUp.gameObject.activeSelf, "the video button");
		EventDelegate.Execute(teen.videoSpeedUp.onClick);
		// One frame after the click the video grows the fish without spending feathers: server
		// stage 3, balance 20.
		game.RunFrames(1);
		Assert.Equal(data.BirdData.adult, teen.birdData.age);
		Assert.Equal("20", scene.feathersLabel.text);
		game.RunUntil(() => user.Bird(teen.birdData.userBirdId).Stage == 3, "the sync of the grown fish");
		Assert.Equal(20, user.Feather);
	}

	[Fact]
	public void TeenCannotBeSoldNorGrownWithoutFeathers()
	{
		using Game game = Game.Known(out GameServer.User user, AddYoungFish);
		// The balance is zeroed on the server's user after Game.Known returns and before GameScene
		// is reached.
		user.Feather = 0;
		GameScene scene = game.EnterGameScene();
		BirdController teen = Tap(game, scene, "Teeny");
		// A teen can't be sold: the toast shows and no confirmation alert opens.
		scene.birdDialogScript.confirmBirdSellDialog();
		Assert.True(Toasted(StringsConstants.CANT_SELL_TEEN));
		Assert.False(scene.alertDialogScript.IsOpen);

		// Without feathers, InstantGrow opens the buy-feathers dialog instead, and the fish stays
		// teenage on both sides.
		scene.birdDialogScript.InstantGrow();
		game.RunFrames(1);
		Assert.True(scene.buyFeathersDialog.IsOpen);
		Assert.Equal(data.BirdData.teenage, teen.birdData.age);
		Assert.Contains(user.Birds, b => b.Name == "Teeny" && b.Stage == 2);
	}
}
