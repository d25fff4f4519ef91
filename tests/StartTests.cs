/*
 * Each test drives a Game harness through the start of play and checks the client against the
 * in-process server's state. The cases are a first launch, a relaunch in the same data folder, a
 * reinstall that keeps only the device id, and a forced update. Tests that relaunch close the
 * first Game with keepServer, so that the second Game, built with the first one passed in, meets
 * the same users.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void NewPlayerReachesTheirTank()
	{
		using var game = new Game();
		GameScene scene = game.EnterGameScene();
		GameServer.User user = game.Server.State.Users.Values.Single();
		Assert.Equal(user.Id, manager.PreferenceManager.GetUserID());
		// Every fish the server keeps outside the inventory must be spawned in the tank. On
		// failure, the errors the harness collected are shown.
		Assert.True(user.Birds.Count(b => !b.InInventory) == DataManager.GetInstanse().birdObjects.Count, string.Join("\n", game.Errors));
		Assert.Equal(user.Money.ToString(), scene.coinsLabel.text);
		Assert.Equal(user.Feather.ToString(), scene.feathersLabel.text);
		Assert.Equal(user.Level.ToString(), scene.userLevelLabel.text);
	}

	[Fact]
	public void ReturningPlayerLoadsWhatTheLastGameChanged()
	{
		var first = new Game();
		first.EnterGameScene();
		ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_ADD_COIN, 25);
		GameServer.User user = first.Server.State.Users.Values.Single();
		// Closing waits until the server shows the 25 added coins as 1025 and the client has
		// nothing left in sendingMoney.
		first.RunUntil(() => user.Money == 1025 && ActionManager.getInstanse().sendingMoney == 0, "the synced coins");
		first.Close(keepServer: true);

		using var second = new Game(Application.persistentDataPath, first);
		GameScene scene = second.EnterGameScene();
		Assert.Single(second.Server.State.Users);
		Assert.Equal("1025", scene.coinsLabel.text);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void KnownDeviceOffersRestoreOrNewGame(bool restore)
	{
		var first = new Game();
		first.EnterGameScene();
		string device = File.ReadAllText(Path.Combine(Application.persistentDataPath, "device-id"));
		string firstId = manager.PreferenceManager.GetUserID();
		first.Close(keepServer: true);

		// A fresh data folder holding only the copied device-id file mimics a reinstall: the
		// server knows the device, but the client has no saved user.
		string reinstalled = Directory.CreateTempSubdirectory("game-").FullName;
		File.WriteAllText(Path.Combine(reinstalled, "device-id"), device);
		using var second = new Game(reinstalled, first);
		AlertDialog alert = second.OpenAlert("the restore dialog");
		EventDelegate.Execute((restore ? alert.okButton : alert.cancelButton).onClick);
		second.EnterGameScene();
		// Restoring reuses the first user, so the server still holds one; starting a new game adds
		// a second.
		Assert.Equal(restore ? 1 : 2, second.Server.State.Users.Count);
		Assert.Equal(restore, manager.PreferenceManager.GetUserID() == firstId);
	}

	[Fact]
	public void NewerUpdateVersionStopsAtTheUpdateDialog()
	{
		// An update version one above APP_VERSION must keep the game on LoadingScene with the
		// update dialog after 30 frames, and no user id is ever saved.
		using var game = new Game(setUp: state => state.UpdateVersion = int.Parse(util.Constants.APP_VERSION) + 1);
		AlertDialog alert = game.OpenAlert("the update dialog");
		game.RunFrames(30);
		Assert.Equal("LoadingScene", Application.loadedLevelName);
		Assert.Equal(StringsConstants.update, alert.okLabel.text);
		Assert.Equal("", manager.PreferenceManager.GetUserID());
	}
}
