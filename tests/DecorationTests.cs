/*
 * Drives decoration handling through the in-process game and checks what the server stores:
 * moving, flipping and zooming a placed item, selling it from the tank or the inventory, and the
 * refusals for the last standable decoration and for a full inventory. Each test enters GameScene,
 * calls onItemChange and then opens an item's properties dialog with Touch, which replays Unity's
 * mouse messages at the item's screen point. The sale tests remove the server's record before the
 * first request and put it back afterwards, so one run sees both the refusal and the success.
 */
using System.Linq;
using data;
using item;
using manager;
using UnityEngine;
using Xunit;

public class DecorationTests
{
	/// <summary>The tank object of the server's item of this kind.</summary>
	static ItemController Placed(GameScene scene, GameServer.User user, string itemId) => scene.GetItemById(user.Items.First(i => i.ItemId == itemId).Id);

	/// <summary>A touch on an item in the edit mode: pressed where it stands, moved by (dx, dy) pixels, released.</summary>
	static void Touch(ItemController item, float dx = 0, float dy = 0)
	{
		// The press lands on the item's projected screen point. A drag is sent only for a non-zero
		// offset, so Touch(item) alone is a plain tap, which the tests use to open the properties
		// dialog.
		Vector3 at = Camera.main.WorldToScreenPoint(item.transform.position);
		Input.mousePosition = at;
		item.SendMessage("OnMouseDown");
		if (dx != 0 || dy != 0)
		{
			Input.mousePosition = at + new Vector3(dx, dy, 0);
			item.SendMessage("OnMouseDrag");
		}
		item.SendMessage("OnMouseUp");
	}

	/// <summary>
	/// Checks both labels of every live ToastLabel, so the message is found whichever of the two
	/// shows it.
	/// </summary>
	static bool Toasted(string message) => Object.FindObjectsOfType<ToastLabel>().Any(t => t.label.text == message || t.longLabel.text == message);

	[Fact]
	public void AMovedFlippedAndZoomedDecorationIsSavedByTheTimer()
	{
		using var game = Game.Known(out GameServer.User user);
		GameScene scene = game.EnterGameScene();
		GameServer.Item plant = user.Items.Single(i => i.ItemId == "22");
		scene.onItemChange();
		ItemController item = scene.GetItemById(plant.Id);
		float x = item.transform.position.x;
		// Dragging 100 pixels left must move the plant left in world space before anything is
		// saved.
		Touch(item, -100, 0);
		Assert.True(item.transform.position.x < x);
		// The feeder is dragged too, so the one timed save is checked to carry both items' new
		// positions.
		ItemController feeder = Placed(scene, user, GameServer.Data.FeederId);
		Touch(feeder, 100, 0);
		// A tap without a drag opens the properties dialog for the plant.
		Touch(item);
		ItemPropertiesDialog properties = scene.itemPropertiesDialogScript;
		Assert.True(properties.IsOpen);
		properties.FlipItem();
		properties.ZoomPlusItem();
		properties.ZoomPlusItem();
		properties.ZoomMinusItem();
		// Two zoom steps up and one down leave the plant at scale 1.3, and the flip negates only
		// x.
		Assert.Equal(new Vector2(-1.3f, 1.3f), (Vector2)item.transform.localScale);
		// The plant's screen x is scaled to an 800-pixel-wide frame, the unit the stored position
		// uses. On a 1600-pixel screen, a point at 800 becomes 400.
		int screenX = (int)(Camera.main.WorldToScreenPoint(item.transform.position).x / Screen.width * 800);
		// 10 * 30 frames are ten seconds at the 30 frames a second these tests count with. The
		// save comes from a timer, not from the touches themselves.
		game.RunFrames(10 * 30);
		// Frames then run until the server's stored string differs from the plant's starting
		// position, which marks the save's arrival.
		game.RunUntil(() => plant.Position != "dir:1,x:600,y:100,flip:1,zoom:0", "the saved position");
		Assert.StartsWith("dir:", plant.Position);
		Assert.Contains(",x:" + screenX + ",", plant.Position);
		// The stored form ends with flip -1 and zoom 0.3, matching the scale checked above.
		Assert.EndsWith(",flip:-1,zoom:0.3", plant.Position);
		int feederY = (int)Camera.main.WorldToScreenPoint(feeder.transform.position).y;
		// The feeder is expected at stored x 300, with its y taken unscaled from its current
		// screen point.
		Assert.StartsWith("dir:0,x:300,y:" + feederY + ",", user.Items.Single(i => i.ItemId == GameServer.Data.FeederId).Position);
	}

	[Fact]
	public void SellingADecorationPaysItsPrice()
	{
		using var game = Game.Known(out GameServer.User user);
		GameScene scene = game.EnterGameScene();
		scene.onItemChange();
		ItemController plant = Placed(scene, user, "22");
		GameServer.Item onServer = user.Items.Single(i => i.ItemId == "22");
		user.Items.Remove(onServer); // the server refuses to sell an item it does not have
		Touch(plant);
		scene.itemPropertiesDialogScript.SellItem();
		// Confirming the alert sends the sale, which the server refuses while it has no record of
		// the plant.
		EventDelegate.Execute(scene.alertDialogScript.okButton.onClick);
		game.RunUntil(() => !scene.loadingDialog.isOpen, "the refusal");
		// After the refusal has closed the loading dialog, the plant is still in the tank.
		Assert.NotNull(scene.GetItemById(onServer.Id));
		user.Items.Add(onServer);
		Touch(plant);
		scene.itemPropertiesDialogScript.SellItem();
		EventDelegate.Execute(scene.alertDialogScript.okButton.onClick);
		// Waits until no item object in the data manager holds this plant's controller.
		game.RunUntil(() => DataManager.GetInstanse().itemObjects.All(o => o.GetComponent<ItemController>() != plant), "the sold plant to leave");
		Assert.DoesNotContain(user.Items, i => i.ItemId == "22");
		Assert.Equal(1030, user.Money);
		// The coin label is read two frames after the server's balance has already been checked.
		game.RunFrames(2);
		Assert.Equal("1030", scene.coinsLabel.text);
	}

	[Fact]
	public void TheLastStandableDecorationIsNotSold()
	{
		using var game = Game.Known(out GameServer.User user);
		GameScene scene = game.EnterGameScene();
		// Buys a rock from the shop's decoration category and confirms it in the buy dialog.
		EventDelegate.Execute(ShopTests.OpenCategory(game, scene, s => s.decorButton).Single(t => t.title.text == "Rock").buyBtn.onClick);
		EventDelegate.Execute(scene.itemBuyDialogScript.buyBtn.onClick);
		// The && keeps Placed from running before the server has the rock, since its First would
		// throw.
		game.RunUntil(() => user.Items.Any(i => i.ItemId == "21") && Placed(scene, user, "21") != null, "the rock in the tank");
		game.RunFrames(40);
		scene.onItemChange();
		Touch(Placed(scene, user, "21"));
		scene.itemPropertiesDialogScript.SellItem();
		EventDelegate.Execute(scene.alertDialogScript.okButton.onClick);
		game.RunFrames(5);
		// The sale is refused on the client with the stickCount toast, and the rock stays both on
		// the server and in the tank.
		Assert.True(Toasted(StringsConstants.stickCount));
		Assert.Contains(user.Items, i => i.ItemId == "21");
		Assert.NotNull(Placed(scene, user, "21"));
	}

	[Fact]
	public void TheInventoryTakesAFishAndAnItemAndGivesThemBackOrSells()
	{
		using var game = Game.Known(out GameServer.User user);
		GameScene scene = game.EnterGameScene();
		// Number of fish in the tank before the move, used to count one out and back in.
		int fish = DataManager.GetInstanse().birdObjects.Count;

		scene.onBirdChange();
		FishAI nemo = DataManager.GetInstanse().birdObjects[0].birdObject.GetComponent<FishAI>();
		Input.mousePosition = Camera.main.WorldToScreenPoint(nemo.transform.position);
		nemo.SendMessage("OnMouseDown");
		Assert.True(scene.birdDialogScript.IsOpen);
		// Move asks through the alert, and OK sends the fish to the inventory.
		scene.birdDialogScript.Move();
		EventDelegate.Execute(scene.alertDialogScript.okButton.onClick);
		game.RunUntil(() => DataManager.GetInstanse().birdObjects.Count == fish - 1, "the fish to leave the tank");
		Assert.Single(user.Birds, b => b.InInventory);

		scene.onItemChange();
		Touch(Placed(scene, user, "22"));
		scene.itemPropertiesDialogScript.Move();
		EventDelegate.Execute(scene.alertDialogScript.okButton.onClick);
		// The server's flag and the client's inventory list must both agree before the shop is
		// opened.
		game.RunUntil(() => user.Items.Single(i => i.ItemId == "22").InInventory && InventoryManager.GetInstance().GetInventoryItemsList().Count == 1, "the plant in the inventory");

		// The inventory tab first shows a single row, the stored fish, even though the plant is
		// stored too.
		FlingerItem[] birds = ShopTests.OpenCategory(game, scene, s => s.inventory);
		Assert.Single(birds);
		EventDelegate.Execute(birds[0].buyBtn.onClick);
		// For this row the alert's cancel button puts the fish back in the tank instead of selling
		// it.
		EventDelegate.Execute(scene.alertDialogScript.cancelButton.onClick);
		game.RunUntil(() => DataManager.GetInstanse().birdObjects.Count == fish, "the fish back in the tank");
		Assert.DoesNotContain(user.Birds, b => b.InInventory);

		// Refilling the grid lists the stored plant as its only row.
		scene.ShopDialogScript.SetInventoryItems();
		FlingerItem[] items = scene.ShopDialogScript.uiGrid.GetComponentsInChildren<FlingerItem>();
		Assert.Single(items);
		EventDelegate.Execute(items[0].buyBtn.onClick);
		// Here OK sells the stored plant, and the balance afterwards matches the one after a sale
		// from the tank.
		EventDelegate.Execute(scene.alertDialogScript.okButton.onClick);
		game.RunUntil(() => InventoryManager.GetInstance().GetInventoryItemsList().Count == 0, "the plant sold");
		Assert.DoesNotContain(user.Items, i => i.ItemId == "22");
		Assert.Equal(1030, user.Money);
	}

	[Fact]
	public void TheInventoryRefusesAnItemOverItsLimit()
	{
		// A first game creates the known user and closes while keeping the server, so the state
		// can be changed between two runs.
		var first = Game.Known(out _);
		first.EnterGameScene();
		first.Close(keepServer: true);
		GameServer.GameState state = first.Server.State;
		GameServer.User user = state.Users.Values.Single();
		// With Inventory at 0, the client's limit is checked to equal InventoryLimits[0], and that
		// many stored rocks fill it exactly.
		user.Inventory = 0;
		for (int i = 0; i < GameServer.Data.InventoryLimits[0]; i++)
			state.AddItem(user, GameServer.Data.ItemById("21"), user.Cages[0].Id, null).InInventory = true;

		// The same data path and previous game reuse the server and port, and FreshProcess keeps
		// the device's goal file.
		using var game = new Game(first.DataPath, first);
		GameScene scene = game.EnterGameScene();
		Assert.Equal(GameServer.Data.InventoryLimits[0], DataManager.GetInstanse().userData.userInventoryItemsLimit);
		scene.onItemChange();
		Touch(Placed(scene, user, "22"));
		scene.itemPropertiesDialogScript.Move();
		EventDelegate.Execute(scene.alertDialogScript.okButton.onClick);
		game.RunFrames(5);
		// The move is refused with the INVENTORY_LIMITATION toast, and the plant stays in the tank
		// and out of the inventory.
		Assert.True(Toasted(StringsConstants.INVENTORY_LIMITATION));
		Assert.False(user.Items.Single(i => i.ItemId == "22").InInventory);
		Assert.NotNull(Placed(scene, user, "22"));
	}
}
