/*
 * These xUnit tests drive the shop only through its buttons, against an in-process game server.
 * Each test builds a Game, enters the game scene, and opens a category with OpenCategory, which
 * returns that category's tiles. It then clicks buy buttons and waits with RunUntil until both the
 * server's records and the scene reflect the result. The tests cover tile contents and marks,
 * catalogue caching by version, buying fish, items and themes, and the level lock.
 */
using System.IO;
using System.Linq;
using data;
using manager;
using UnityEngine;
using Xunit;

public class ShopTests
{
	/// <summary>Opens the shop with its button and one category with its button; returns the category's tiles.</summary>
	internal static FlingerItem[] OpenCategory(Game game, GameScene scene, System.Func<ShopDialog, UIButton> category)
	{
		// Clicking earlier could open the category before the catalogue it lists has arrived.
		game.RunUntil(() => ShopDataManager.GetInstance().birds != null, "the shop catalogue");
		EventDelegate.Execute(scene.shopBtn.onClick);
		EventDelegate.Execute(category(scene.ShopDialogScript).onClick);
		// Two frames give the dialog time to fill its grid before the tiles are read.
		game.RunFrames(2);
		return scene.ShopDialogScript.uiGrid.GetComponentsInChildren<FlingerItem>();
	}

	/// <summary>
	/// Single throws if no tile, or more than one, has this title, so a missing or duplicated title
	/// fails the test.
	/// </summary>
	static FlingerItem Tile(FlingerItem[] tiles, string title) => tiles.Single(t => t.title.text == title);

	[Fact]
	public void BrowsingShowsEachCategoryWithImagesAndMarks()
	{
		using var game = Game.Known(out _);
		GameScene scene = game.EnterGameScene();
		FlingerItem[] fish = OpenCategory(game, scene, s => s.birdButton);
		Assert.True(scene.ShopDialogScript.IsOpen);
		// The fish tiles must follow the server's fish order exactly, unlike the sorted checks
		// below.
		Assert.Equal(GameServer.Data.Fish.Select(f => f.Name), fish.Select(t => t.title.text));
		game.RunUntil(() => fish.All(t => t.image.mainTexture != null), "the tile images");
		Assert.False(Tile(fish, "Goldfish").unlockLayout.activeSelf);
		Assert.True(Tile(fish, "Angelfish").unlockLayout.activeSelf);
		// The label is the constant, a space, then the level, here 2.
		Assert.Equal(StringsConstants.UNLOCKS_AT + " 2", Tile(fish, "Angelfish").unlockLabel.text);

		FlingerItem[] decorations = OpenCategory(game, scene, s => s.decorButton);
		Assert.Equal(new[] { "Plant", "Rock", "Shell" }, decorations.Select(t => t.title.text).OrderBy(n => n));
		Assert.True(Tile(decorations, "Shell").newIcon.gameObject.activeSelf);
		Assert.False(Tile(decorations, "Rock").newIcon.gameObject.activeSelf);
		// Only Shell shows a new mark, and the new category lists just that tile.
		Assert.Equal(new[] { "Shell" }, OpenCategory(game, scene, s => s.newButton).Select(t => t.title.text));
		Assert.Equal(new[] { "Lagoon", "Ocean", "Reef" }, OpenCategory(game, scene, s => s.themeButton).Select(t => t.title.text).OrderBy(n => n));
	}

	[Fact]
	public void TheCachedCatalogueServesUntilItsVersionChanges()
	{
		var first = new Game();
		first.EnterGameScene();
		// Reaching version 1 means the catalogue was fetched and written to the cache file.
		first.RunUntil(() => PreferenceManager.getInstance().GetShopItemsVersion() == 1, "the shop catalogue");
		first.Close(keepServer: true);
		string path = ShopDataManager.PATH_JSON_CACHE;
		// The cached JSON is altered so the next game can tell cached data from server data.
		File.WriteAllText(path, File.ReadAllText(path).Replace("\"name\":\"Goldfish\"", "\"name\":\"Cached fish\""));

		var second = new Game(Application.persistentDataPath, first);
		second.EnterGameScene();
		// The altered name shows the cache was used, since the server's version did not change.
		Assert.Equal("Cached fish", ((ShopBirdData)ShopDataManager.GetInstance().birds[0]).Title);
		second.Close(keepServer: true);

		// Raising the server's version makes the stored version stale, so the next game fetches
		// the catalogue again.
		second.Server.State.ShopItemsVersion = 2;
		using var third = new Game(Application.persistentDataPath, second);
		third.EnterGameScene();
		third.RunUntil(() => PreferenceManager.getInstance().GetShopItemsVersion() == 2, "the new catalogue");
		Assert.Equal("Goldfish", ((ShopBirdData)ShopDataManager.GetInstance().birds[0]).Title);
		// The cache file itself is rewritten with server data; its fish sit under the "parrots"
		// key.
		Assert.Equal("Goldfish", System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(path))["parrots"][0]["name"].ToString());
	}

	[Fact]
	public void BuyingAFishPutsItInTheTank()
	{
		using var game = Game.Known(out GameServer.User user);
		GameScene scene = game.EnterGameScene();
		// The fish count is taken before buying so the wait can look for exactly one more.
		int fish = DataManager.GetInstanse().birdObjects.Count;
		EventDelegate.Execute(Tile(OpenCategory(game, scene, s => s.birdButton), "Goldfish").buyBtn.onClick);
		Assert.True(scene.birdBuyDialogScript.IsOpen);
		EventDelegate.Execute(scene.birdBuyDialogScript.buyBtn.onClick);
		game.RunUntil(() => DataManager.GetInstanse().birdObjects.Count == fish + 1, "the new fish");
		// The user goes from two fish to three.
		Assert.Equal(3, user.Birds.Count);
		Assert.Equal("900", scene.coinsLabel.text);
		Assert.False(scene.ShopDialogScript.IsOpen);
	}

	[Fact]
	public void BuyingAnItemPutsItInTheTank()
	{
		using var game = Game.Known(out GameServer.User user);
		GameScene scene = game.EnterGameScene();
		EventDelegate.Execute(Tile(OpenCategory(game, scene, s => s.decorButton), "Rock").buyBtn.onClick);
		Assert.True(scene.itemBuyDialogScript.IsOpen);
		EventDelegate.Execute(scene.itemBuyDialogScript.buyBtn.onClick);
		GameServer.Item rock = null;
		// The lambda stores the found item in rock, so the scene lookup uses the server's Id for
		// the item with ItemId "21".
		game.RunUntil(() => (rock = user.Items.Find(i => i.ItemId == "21")) != null && scene.GetItemById(rock.Id) != null, "the rock in the tank");
		Assert.Equal("920", scene.coinsLabel.text);
	}

	[Fact]
	public void BuyingAThemeChangesTheBackground()
	{
		using var game = Game.Known(out GameServer.User user);
		GameScene scene = game.EnterGameScene();
		game.Server.State.Unserved.Add("3.png"); // the new background's image fails to download
		EventDelegate.Execute(Tile(OpenCategory(game, scene, s => s.themeButton), "Lagoon").buyBtn.onClick);
		EventDelegate.Execute(scene.itemBuyDialogScript.buyBtn.onClick);
		game.RunUntil(() => DataManager.GetInstanse().backGroundId == "3" && !scene.ShopDialogScript.IsOpen, "the new background");
		// Extra frames let a failed image download play out before the background is checked.
		game.RunFrames(5);
		Assert.True(DataManager.GetInstanse().background != null); // shown without its image, not destroyed
		game.Server.State.Unserved.Clear();
		Assert.Equal("3", user.Cages[0].Theme);
		Assert.Contains("3", user.Themes);
		Assert.Equal(700, user.Money);
		game.RunFrames(5);
		Assert.Equal("700", scene.coinsLabel.text);

		// Owned themes are applied again without a charge.
		foreach (var (theme, id) in new[] { ("Ocean", "1"), ("Lagoon", "3") })
		{
			EventDelegate.Execute(Tile(OpenCategory(game, scene, s => s.themeButton), theme).buyBtn.onClick);
			EventDelegate.Execute(scene.itemBuyDialogScript.buyBtn.onClick);
			// The theme name doubles as the description of what is awaited.
			game.RunUntil(() => DataManager.GetInstanse().backGroundId == id && !scene.ShopDialogScript.IsOpen, theme);
		}
		game.RunFrames(5);
		// Coins, both in the client data and in the label, stay at 700 after both reapplications.
		Assert.Equal((700, "700"), (DataManager.GetInstanse().userData.coin, scene.coinsLabel.text));
	}

	[Fact]
	public void AFishAboveThePlayersLevelIsNotSold()
	{
		using var game = Game.Known(out _);
		GameScene scene = game.EnterGameScene();
		EventDelegate.Execute(Tile(OpenCategory(game, scene, s => s.birdButton), "Angelfish").buyBtn.onClick);
		// Two frames would be enough for a buy dialog to open if the click were accepted.
		game.RunFrames(2);
		Assert.False(scene.birdBuyDialogScript.IsOpen);
		// The server still holds only the two starting fish.
		Assert.Equal(2, game.Server.State.Users.Values.Single().Birds.Count);
	}
}
