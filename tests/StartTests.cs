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
		Assert.True(user.Birds.Count(b => !b.InInventory) == DataManager.GetInstanse().birdObjects.Count, string.Join("\n", game.Errors));
		Assert.Equal(user.Money.ToString(), scene.coinsLabel.text);
		Assert.Equal(user.Feather.ToString(), scene.feathersLabel.text);
		Assert.Equal(user.Level.ToString(), scene.userLevelLabel.text);
	}
}
