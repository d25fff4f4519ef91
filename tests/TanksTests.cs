/*
 * Tests of the tank list: switching, buying, reordering, moving fish and items between tanks, and
 * renaming. Cell picks a CageCell by its child index in a dialog's grid, and Tap runs that cell's
 * button onClick delegates directly, so no touch or frame is needed. Each test then waits with
 * RunUntil for the client to load the server's answer, and compares the client's DataManager data
 * with the server's User.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

public class TanksTests
{
	/// <summary>
	/// Index 0 is the first cell in the grid and 1 is the next; in BuyATank, cell 1 is a tank not
	/// yet owned.
	/// </summary>
	static CageCell Cell(CagesDialog dialog, int i) => dialog.gridView.transform.GetChild(i).GetComponent<CageCell>();

	static void Tap(CageCell cell) => EventDelegate.Execute(cell.GetComponent<UIButton>().onClick);

	[Fact]
	public void SwitchToAnotherTank()
	{
		// Level 3 with a second tank named "Reef", holding one fish and one item, so the switch
		// can be checked by the tank's contents.
		using var game = Game.Known(out _, (s, u) => {
			u.Level = 3;
			var c = s.AddCage(u);
			c.Name = "Reef";
			s.AddBird(u, Data.FishById("201"), c.Id, "Blue", 1, 3);
			s.AddItem(u, Data.ItemById("21"), c.Id, null);
		});
		GameScene scene = game.EnterGameScene();
		scene.InitCageCells();
		Tap(Cell(scene.cagesDialogScript, 1));
		game.RunUntil(() => scene.cageNameLabel.text == "Reef", "the second tank");
		// curCage becomes 1, the index of the tank switched to, and the HTTP client now syncs that
		// tank's id.
		Assert.Equal(1, DataManager.GetInstanse().userData.curCage);
		Assert.Equal("Blue", DataManager.GetInstanse().birdObjects.Single().birdData.name);
		Assert.Equal("21", DataManager.GetInstanse().itemObjects.Single().GetComponent<item.ItemController>().itemData.itemId);
		Assert.Equal(game.Server.State.Users.Values.Single().Cages[1].Id, manager.HttpClientManager.getInstance().syncUserCageId);
	}

	[Fact]
	public void BuyATank()
	{
		using var game = Game.Known(out _, (s, u) => u.Level = 3);
		GameScene scene = game.EnterGameScene();
		User user = game.Server.State.Users.Values.Single();
		scene.InitCageCells();
		Tap(Cell(scene.cagesDialogScript, 1));
		// Confirming the purchase spends all 1000 coins, leaving 0 on the server.
		EventDelegate.Execute(scene.alertDialogScript.okButton.onClick);
		game.RunUntil(() => DataManager.GetInstanse().userData.cages.Count == 2, "the new tank");
		Assert.Equal(2, user.Cages.Count);
		Assert.Equal(user.Cages[1].Id, DataManager.GetInstanse().userData.cages[1].userCageId);
		Assert.Equal(0, user.Money);
	}

	/// <summary>A tank above the player's level is refused outright; one they can't pay for sends them to the coin shop.</summary>
	[Theory]
	[InlineData(1, 1000)]
	[InlineData(3, 999)]
	public void TankOutOfReachIsNotBought(int level, int money)
	{
		using var game = Game.Known(out _, (s, u) => { u.Level = level; u.Money = money; });
		GameScene scene = game.EnterGameScene();
		scene.InitCageCells();
		Tap(Cell(scene.cagesDialogScript, 1));
		// At level 1 the prompt shows only OK, a plain refusal. At level 3 with 999 coins, a
		// cancel button shows as well, and OK opens the coin shop.
		Assert.Equal(level < 3, scene.alertDialogScript.cancelButton.gameObject.activeSelf == false);
		EventDelegate.Execute(scene.alertDialogScript.okButton.onClick);
		game.RunFrames(5);
		Assert.Equal(level >= 3, scene.buyCoinsDialogScript.IsOpen);
		// In both cases neither the server nor the client gains a tank.
		Assert.Single(game.Server.State.Users.Values.Single().Cages);
		Assert.Single(DataManager.GetInstanse().userData.cages);
	}

	[Fact]
	public void MakeATankTheDefault()
	{
		using var game = Game.Known(out _, (s, u) => {
			u.Level = 3;
			// The gift box starts in the first tank, and two more tanks are added, making three.
			s.AddItem(u, Data.ItemById(Data.GiftBoxId), u.Cages[0].Id, null);
			s.AddCage(u);
			s.AddCage(u);
		});
		GameScene scene = game.EnterGameScene();
		User user = game.Server.State.Users.Values.Single();
		Cage third = user.Cages[2];
		scene.InitCageCells();
		EventDelegate.Execute(scene.cagesDialogScript.editBtn.onClick);
		// Edit mode is entered, then the third tank's set-default button is pressed and the prompt
		// confirmed.
		EventDelegate.Execute(Cell(scene.cagesDialogScript, 2).setDefaultBtn.onClick);
		EventDelegate.Execute(scene.alertDialogScript.okButton.onClick);
		game.RunUntil(() => DataManager.GetInstanse().userData.cages[0].userCageId == third.Id, "the new order");
		// The client's list order must match the server's OrderedCages, with the third tank now
		// first.
		Assert.Equal(DataManager.GetInstanse().userData.cages.Select(c => c.userCageId), user.OrderedCages.Select(c => c.Id));
		Assert.Equal(third.Id, user.Items.Single(i => i.ItemId == Data.GiftBoxId).CageId);
		// On the server the gift box now belongs to the third tank, and GetGiftBoxItem finds none
		// in the scene.
		Assert.Null(scene.GetGiftBoxItem());
	}

	[Fact]
	public void MoveAFishAndAnItemToAnotherTank()
	{
		using var game = Game.Known(out _, (s, u) => { u.Level = 3; s.AddCage(u); });
		GameScene scene = game.EnterGameScene();
		User user = game.Server.State.Users.Values.Single();
		string target = user.Cages[1].Id;

		scene.onBirdChange();
		creature.BirdController fish = DataManager.GetInstanse().birdObjects[0];
		fish.birdObject.SendMessage("OnMouseDown");
		Assert.True(scene.birdDialogScript.IsOpen);
		// initSwitch opens the tank picker, and cell 1 is the second tank.
		scene.birdDialogScript.initSwitch();
		Tap(Cell(scene.cagesSwitchDialogScript, 1));
		game.RunUntil(() => DataManager.GetInstanse().birdObjects.Count == 1, "the fish gone");
		Assert.Equal(target, user.Bird(fish.birdData.userBirdId).CageId);

		scene.onItemChange();
		item.ItemController plant = DataManager.GetInstanse().itemObjects.Select(o => o.GetComponent<item.ItemController>()).Single(i => i.itemData.itemId == "22");
		plant.gameObject.SendMessage("OnMouseDown");
		plant.gameObject.SendMessage("OnMouseUp");
		Assert.True(scene.itemPropertiesDialogScript.IsOpen);
		GameServer.Item onServer = user.Item(plant.itemData.userItemId);
		user.Items.Remove(onServer); // the server refuses the move of an item it does not have
		scene.itemPropertiesDialogScript.InitItemSwitch();
		Tap(Cell(scene.cagesSwitchDialogScript, 1));
		// The closing of the loading dialog marks the refusal; the plant must still be in the
		// scene.
		game.RunUntil(() => !scene.loadingDialog.isOpen, "the refusal");
		Assert.NotNull(scene.GetItemById(plant.itemData.userItemId));
		user.Items.Add(onServer);
		scene.itemPropertiesDialogScript.InitItemSwitch();
		Tap(Cell(scene.cagesSwitchDialogScript, 1));
		// With the server's item restored, the same move goes through and the plant leaves the
		// scene.
		game.RunUntil(() => scene.GetItemById(plant.itemData.userItemId) == null, "the plant gone");
		Assert.Equal(target, user.Item(plant.itemData.userItemId).CageId);
		// No errors may be logged across both attempts.
		Assert.Empty(game.Errors);
	}

	[Fact]
	public void RenameATank()
	{
		using var game = new Game();
		GameScene scene = game.EnterGameScene();
		// RenameCage opens the dialog, whose input value Rename submits.
		scene.RenameCage();
		scene.renameCageScript.input.value = "Reef";
		scene.renameCageScript.Rename();
		game.RunUntil(() => scene.cageNameLabel.text == "Reef", "the new name");
		Assert.Equal("Reef", game.Server.State.Users.Values.Single().Cages[0].Name);
	}
}
