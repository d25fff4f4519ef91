using System.Linq;
using UnityEngine;
using Xunit;

public class AccountTests : System.IDisposable
{
	/// <summary>The sign-in stand-ins have no account again for the next test.</summary>
	public void Dispose()
	{
		// xUnit builds a fresh instance for each test and disposes it afterwards, so these resets
		// run after every test, even those that never set an account.
		GooglePlayGames.PlayGamesPlatform.SetTestUser(null, null);
		FB.SetTestUser(null);
		UTNotifications.Manager.SetTestRegistrationId(null);
	}

	[Fact]
	public void FirstRunShowsTheTutorialThenTheGoalButton()
	{
		// This test alone starts from `new Game()` rather than `Game.Known`, and it expects the
		// tutorial to open on entry.
		using var game = new Game();
		GameScene scene = game.EnterGameScene();
		TutorialDialog tutorial = scene.tutorialDialogScript;
		Assert.True(tutorial.IsOpen);
		Assert.False(scene.goalButton.activeSelf);
		// The spacing of the first two tutorial cards is one page; card 5 must sit exactly five of
		// them from card 0, so the cards are evenly spaced (a width of 800 puts card 5 at 4000).
		// Positions are compared to three decimal places.
		float width = tutorial.tutorialItems[1].transform.position.x - tutorial.tutorialItems[0].transform.position.x;
		Assert.True(width > 0);
		Assert.Equal(width * 5, tutorial.tutorialItems[5].transform.position.x - tutorial.tutorialItems[0].transform.position.x, 3);
		float start = tutorial.tutorialObjects.transform.position.x;
		// `MoveRight` slides the container left by one page once 20 frames have run.
		tutorial.MoveRight();
		game.RunFrames(20);
		Assert.Equal(start - width, tutorial.tutorialObjects.transform.position.x, 3);
		tutorial.CloseDialog();
		// Ninety frames pass after closing before the gift dialog and the enabled goal button are
		// expected.
		game.RunFrames(90);
		Assert.False(tutorial.IsOpen);
		Assert.True(scene.giftContentDialogScript.IsOpen);
		Assert.True(scene.goalButton.activeSelf && scene.goalButton.GetComponent<UIButton>().enabled);
		Assert.True(manager.PreferenceManager.getInstance().IsTutorialPassed());
		Assert.Empty(game.Errors);
	}

	[Fact]
	public void SettingsTogglesAreKeptAndApplied()
	{
		using var game = Game.Known(out _);
		GameScene scene = game.EnterGameScene();
		SettingsDialog settings = scene.settingsDialog;
		EventDelegate.Execute(scene.settingsBtn.onClick);
		// All three switches start on, and music plays unmuted.
		Assert.Equal(new[] { "ON", "ON", "ON" }, new[] { settings.musicLabel.text, settings.soundLabel.text, settings.notificationLbl.text });
		Assert.False(scene.musicSource.mute);
		EventDelegate.Execute(settings.musicToggle.GetComponent<UIButton>().onClick);
		EventDelegate.Execute(settings.soundToggle.GetComponent<UIButton>().onClick);
		EventDelegate.Execute(settings.notificationToggle.GetComponent<UIButton>().onClick);
		Assert.Equal(new[] { "OFF", "OFF", "OFF" }, new[] { settings.musicLabel.text, settings.soundLabel.text, settings.notificationLbl.text });
		Assert.True(scene.musicSource.mute && scene.birdSoundSource.mute);
		// Each switch writes its own PlayerPrefs key, with 0 meaning off.
		Assert.Equal(new[] { 0, 0, 0 }, new[] { PlayerPrefs.GetInt("preference.music"), PlayerPrefs.GetInt("preference.sound"), PlayerPrefs.GetInt("preference.notification.enabled") });
		// Closing and reopening the dialog, then one tap on music, must turn music back on, so the
		// off state survived the reopen rather than resetting.
		EventDelegate.Execute(settings.closeBtn.onClick);
		EventDelegate.Execute(scene.settingsBtn.onClick);
		EventDelegate.Execute(settings.musicToggle.GetComponent<UIButton>().onClick);
		Assert.False(scene.musicSource.mute);
		Assert.Equal(1, PlayerPrefs.GetInt("preference.music"));
		// The help and tutorial buttons each close the settings dialog while opening their own.
		EventDelegate.Execute(settings.helpBtn.onClick);
		Assert.True(scene.helpDialog.IsOpen && !settings.IsOpen);
		EventDelegate.Execute(scene.helpDialog.closeBtn.onClick);
		EventDelegate.Execute(scene.settingsBtn.onClick);
		EventDelegate.Execute(settings.tutorialBtn.onClick);
		Assert.True(scene.tutorialDialogScript.IsOpen && !settings.IsOpen && !scene.helpDialog.IsOpen);
		Assert.Empty(game.Errors);
	}

	/// <summary>
	/// A toast counts when its text is in either the short or the long label.
	/// </summary>
	static bool Toast(string text) => GameObject.FindObjectsOfType<ToastLabel>().Any(t => t.label.text == text || t.longLabel.text == text);

	[Fact]
	public void PlayerWithoutANameIsAskedForOneBeforeTheFriends()
	{
		// The setup clears the has-name preference before the scene starts, which makes opening
		// the friends dialog ask for a name first.
		using var game = Game.Known(out _, (s, u) => manager.PreferenceManager.getInstance().SetHasName(false));
		GameScene scene = game.EnterGameScene();
		GameServer.User user = game.Server.State.Users.Values.Single();
		scene.InitFriendsDialog();
		Rename rename = scene.renameUserScript;
		Assert.True(rename.IsOpen);
		rename.input.value = "Marina";
		// The same `User` object is put back later, so the final name check reads the record the
		// server then updates.
		lock (game.Server.State.Lock) game.Server.State.Users.Remove(user.Id); // the server answers an error
		rename.RenameUser();
		// The loading dialog closing marks the end of the failed request; the rename dialog must
		// still be open for a second try.
		game.RunUntil(() => !scene.loadingDialog.isOpen, "the failure");
		Assert.True(rename.IsOpen);
		lock (game.Server.State.Lock) game.Server.State.Users[user.Id] = user;
		rename.RenameUser();
		game.RunUntil(() => !rename.IsOpen, "the new name");
		Assert.Equal("Marina", user.Name);
		Assert.Equal("Marina", scene.friendsDialogScript.profileTabScript.userName.text);
		Assert.True(scene.friendsDialogScript.IsOpen && Toast(StringsConstants.userRenameSuccess));
		Assert.True(manager.PreferenceManager.getInstance().HasName());
	}

	[Fact]
	public void AnEmptyNameIsRefused()
	{
		// `RenameUser` runs without any value being typed into the input. The refusal must leave
		// the name unchanged on the server and in the client's `userData`, and keep the has-name
		// flag false.
		using var game = Game.Known(out _, (s, u) => manager.PreferenceManager.getInstance().SetHasName(false));
		GameScene scene = game.EnterGameScene();
		GameServer.User user = game.Server.State.Users.Values.Single();
		string name = user.Name;
		scene.renameUserScript.Show();
		scene.renameUserScript.RenameUser();
		game.RunUntil(() => Toast(StringsConstants.userRenameFailed), "the refusal");
		Assert.True(scene.renameUserScript.IsOpen);
		Assert.Equal(name, user.Name);
		Assert.Equal(name, DataManager.GetInstanse().userData.firstName);
		Assert.False(manager.PreferenceManager.getInstance().HasName());
	}

	/// <summary>Opens the friends dialog on the profile tab, as its tab button does.</summary>
	static ProfileTab OpenProfile(Game game, GameScene scene)
	{
		scene.friendsDialogScript.Show();
		EventDelegate.Execute(scene.friendsDialogScript.profileTabBtn.onClick);
		// Two frames run after the tab button so the profile tab can set itself up before it is
		// returned.
		game.RunFrames(2);
		return scene.friendsDialogScript.profileTabScript;
	}

	[Fact]
	public void GoogleSignInLinksTheAccountAndSignOutLeavesIt()
	{
		using var game = Game.Known(out GameServer.User user);
		GameScene scene = game.EnterGameScene();
		// The test account is set before the profile opens. The tab still shows the sign-in button
		// and the in-progress text until `GPlusSignIn` runs.
		GooglePlayGames.PlayGamesPlatform.SetTestUser("g-42", "Marina");
		ProfileTab profile = OpenProfile(game, scene);
		Assert.True(profile.gplusSignInBtn.activeSelf && !profile.gplusSignOutBtn.activeSelf);
		Assert.Equal(StringsConstants.LOGIN_PROGRESS, profile.loginTxt.text);
		profile.GPlusSignIn();
		// Success is read from the server's record, the point at which the link request has been
		// answered.
		game.RunUntil(() => user.GoogleId == "g-42", "the linked account");
		Assert.True(profile.gplusSignOutBtn.activeSelf && !profile.gplusSignInBtn.activeSelf);
		Assert.Equal(StringsConstants.GAME_SAVED, profile.loginTxt.text);
		Assert.True(manager.PreferenceManager.getInstance().IsGooglePlusConnectDialogViewed());
		// Sign-out is checked with no frames run, so its effects must be immediate. It also clears
		// the preference that the connect dialog was viewed.
		profile.GPlusSignOut();
		Assert.False(Social.localUser.authenticated);
		Assert.True(profile.gplusSignInBtn.activeSelf && !profile.gplusSignOutBtn.activeSelf);
		Assert.Equal(StringsConstants.LOGIN_PROGRESS, profile.loginTxt.text);
		Assert.False(manager.PreferenceManager.getInstance().IsGooglePlusConnectDialogViewed());
		Assert.Empty(game.Errors);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AGoogleAccountWithAnotherSaveOffersItsRestore(bool restore)
	{
		GameServer.User other = null;
		// A second save already holds the Google id at level 7. `Single(u => u != other)` then
		// picks the player's own save.
		using var game = Game.Known(out _, (s, u) => { other = s.NewUser(null); other.GoogleId = "g-42"; other.Level = 7; other.FirstTime = false; });
		GameScene scene = game.EnterGameScene();
		GameServer.User me = game.Server.State.Users.Values.Single(u => u != other);
		GooglePlayGames.PlayGamesPlatform.SetTestUser("g-42", "Marina");
		OpenProfile(game, scene).GPlusSignIn();
		game.RunUntil(() => scene.alertDialogScript.IsOpen, "the restore question");
		// The restore question shows the other save's level on its OK button.
		Assert.Equal("Level 7", scene.alertDialogScript.okLabel.text);
		EventDelegate.Execute((restore ? scene.alertDialogScript.okButton : scene.alertDialogScript.cancelButton).onClick);
		if (restore)
		{
			// Restoring reloads through LoadingScene. Afterwards the client runs as the other
			// user, shows level 7 and two news items, and hides the sign-in button.
			game.RunUntil(() => Application.loadedLevelName == "LoadingScene", "the restart");
			GameScene restored = game.EnterGameScene();
			Assert.Equal(other.Id, DataManager.GetInstanse().userData.id);
			Assert.Equal("7", restored.userLevelLabel.text);
			Assert.Equal(2, manager.NewsManager.GetInstance().allNews.Count);
			Assert.False(restored.friendsDialogScript.profileTabScript.gplusSignInBtn.activeSelf);
			Assert.Empty(game.Errors);
		}
		else
		{
			// Declining moves the Google id from the other save onto the player's own.
			game.RunUntil(() => !scene.alertDialogScript.IsOpen, "the linked account");
			Assert.Equal("g-42", me.GoogleId);
			Assert.Null(other.GoogleId);
		}
	}

	[Fact]
	public void FacebookLoginLinksTheAccount()
	{
		using var game = Game.Known(out GameServer.User user);
		GameScene scene = game.EnterGameScene();
		FB.SetTestUser("fb-7");
		ProfileTab profile = OpenProfile(game, scene);
		Assert.True(profile.FBButton.activeSelf);
		profile.FBLogIn();
		// The button hides as soon as login starts, before any server answer arrives.
		Assert.False(profile.FBButton.activeSelf);
		game.RunUntil(() => DataManager.GetInstanse().userData.fbId == "fb-7", "the linked account");
		Assert.Equal("fb-7", user.FbId);
	}

	[Fact]
	public void NewsAreListedWithTheirImagesAndTutorialCards()
	{
		using var game = Game.Known(out _);
		GameScene scene = game.EnterGameScene();
		// The news badge is shown before the dialog opens and hidden once it has opened.
		Assert.True(scene.newsInfoBg.gameObject.activeSelf);
		scene.ShowNewsDialog();
		NewsItem[] items = scene.newsDialog.gridView.GetComponentsInChildren<NewsItem>();
		Assert.Equal(new[] { "Clubs", "Welcome" }, items.Select(i => i.title.text));
		Assert.False(scene.newsInfoBg.gameObject.activeSelf);
		// The images must be both loaded and cached on disk under `NEWS_PATH`.
		game.RunUntil(() => items.All(i => i.texture.mainTexture != null), "the news images");
		Assert.True(System.IO.File.Exists(util.Constants.NEWS_PATH + "/1/2.png"));

		// `items[1]` is "Welcome", by the order asserted above.
		EventDelegate.Execute(items[1].tutorialBtn.onClick);
		TutorialDialogDynamic tutorial = scene.tutorialDialogDynamic;
		Assert.True(tutorial.IsOpen && !scene.newsDialog.IsOpen);
		DynamicTutorialItem[] cards = tutorial.tutorialObjects.GetComponentsInChildren<DynamicTutorialItem>();
		Assert.Equal(new[] { "Welcome 1", "Welcome 2" }, cards.Select(c => c.text.text));
		// The first card has no left button; the last card shows finish instead of right.
		Assert.True(!cards[0].leftBtn.gameObject.activeSelf && cards[1].finishBtn.gameObject.activeSelf && !cards[1].rightBtn.gameObject.activeSelf);
		game.RunUntil(() => cards.All(c => c.picture.mainTexture != null), "the card pictures");
		EventDelegate.Execute(cards[0].rightBtn.onClick);
		game.RunFrames(20);
		// After one step right, the container's x equals the signed gap between the two cards
		// (read after the move), to three decimals.
		Assert.Equal(cards[0].transform.position.x - cards[1].transform.position.x, tutorial.tutorialObjects.transform.position.x, 3);
		EventDelegate.Execute(cards[1].finishBtn.onClick);
		Assert.False(tutorial.IsOpen);
		Assert.Empty(game.Errors);
	}

	[Fact]
	public void ScreenShotIsWrittenAndShown()
	{
		using var game = Game.Known(out _);
		GameScene scene = game.EnterGameScene();
		string file = util.Constants.SCREENSHOT_PATH + "/screenshot.png";
		// The first shot is taken at double width; the second, at the normal size, must be the one
		// both in the file and in the dialog.
		Screen.width *= 2;
		scene.ScreenShot();
		Screen.width /= 2;
		scene.ScreenShot(); // a smaller one replaces it
		try
		{
			byte[] png = System.IO.File.ReadAllBytes(file);
			Texture2D photo = (Texture2D)scene.screenShotDialogScript.photo.mainTexture;
			Assert.Equal(photo.EncodeToPNG(), png);
			Assert.Equal((Screen.width, Screen.height), (photo.width, photo.height));
			Assert.True(scene.screenShotDialogScript.IsOpen);
			EventDelegate.Execute(scene.screenShotDialogScript.okButton.onClick);
			Assert.False(scene.screenShotDialogScript.IsOpen);
		}
		finally
		{
			// The screenshot folder is deleted even when a check fails.
			System.IO.Directory.Delete(util.Constants.SCREENSHOT_PATH, true);
		}
	}

	[Fact]
	public void AnEggHatchIsNotifiedWhileAwayUnlessSwitchedOff()
	{
		UTNotifications.Manager notifications = UTNotifications.Manager.Instance;
		// `Manager.Instance` is shared between tests, so notifications from earlier tests are
		// cancelled first.
		notifications.CancelAllNotifications();
		UTNotifications.Manager.SetTestRegistrationId("reg-1");
		// The setup adds an egg (stage 1), which `AddBird` sets to hatch `EggMinutes * 60` seconds
		// after it is created.
		using var game = Game.Known(out GameServer.User me, (s, u) => s.AddBird(u, GameServer.Data.FishById("101"), u.Cages[0].Id, "Egg", 0, 1));
		GameScene scene = game.EnterGameScene();
		game.RunUntil(() => me.RegistrationId == "reg-1", "the registration id");
		UTNotifications.ReceivedNotification hatch = notifications.notifications.Single(n => n.id == NotificationManager.EGG_HATCH_NOTIFICATION_ID);
		// The hatch delay may fall up to 30 seconds short of the full egg time, allowing for the
		// time between the egg being created and the notification being scheduled.
		Assert.InRange(hatch.delay, GameServer.Data.EggMinutes * 60 - 30, GameServer.Data.EggMinutes * 60);
		// Notifications are enabled only while the app is paused.
		Assert.False(notifications.NotificationsEnabled);
		InputController input = game.Find<InputController>();
		input.OnApplicationPause(true);
		Assert.True(notifications.NotificationsEnabled);
		input.OnApplicationPause(false);
		Assert.False(notifications.NotificationsEnabled);
		EventDelegate.Execute(scene.settingsBtn.onClick);
		EventDelegate.Execute(scene.settingsDialog.notificationToggle.GetComponent<UIButton>().onClick);
		// With the switch off, pausing no longer enables them.
		input.OnApplicationPause(true);
		Assert.False(notifications.NotificationsEnabled);
	}

	[Fact]
	public void TheTankIsReloadedOnlyAfter90SecondsAway()
	{
		using var game = Game.Known(out _);
		GameScene scene = game.EnterGameScene();
		GameServer.User me = game.Server.State.Users.Values.Single();
		InputController input = game.Find<InputController>();
		input.OnApplicationPause(true);
		// The fish is added while paused, under the lock. A short pause must not reload the tank,
		// so the client keeps its 2 fish and is no longer marked paused.
		lock (game.Server.State.Lock) game.Server.State.AddBird(me, GameServer.Data.FishById("101"), me.Cages[0].Id, "Newcomer", 0, 3);
		input.OnApplicationPause(false);
		game.RunFrames(30);
		Assert.Equal(2, DataManager.GetInstanse().birdObjects.Count);
		Assert.False(InputController.gamePaused);
		input.OnApplicationPause(true);
		// Pushing the last play time back by `91 * 1000`, just past the 90 seconds in the test's
		// name, makes the next resume reload the tank, which picks up the third fish.
		manager.PreferenceManager.getInstance().SetLastPlayTime(util.Util.GetUnixTimestamp(System.DateTime.Now) - 91 * 1000);
		input.OnApplicationPause(false);
		game.RunUntil(() => DataManager.GetInstanse().birdObjects.Count == 3, "the reloaded tank");
		game.RunFrames(10);
		Assert.False(InputController.gamePaused);
		Assert.Empty(game.Errors);
	}

	[Fact]
	public void BackKeyClosesADialogThenSyncsTheTankAndQuitsWhenConfirmed()
	{
		using var game = Game.Known(out _);
		GameScene scene = game.EnterGameScene();
		GameServer.Bird fish = game.Server.State.Users.Values.Single().Birds[0];
		// Only the client's copy of the fish is changed. The server's value reaching 40 later
		// shows that the exit prompt synced the tank.
		DataManager.GetInstanse().birdObjects.Single(b => b.birdData.userBirdId == fish.Id).birdData.happy = 40;
		AlertDialog alert = scene.alertDialogScript;
		// Back first closes an open dialog, with no exit prompt.
		scene.settingsDialog.Show();
		Input.SetKeyDown(KeyCode.Escape);
		game.RunFrames(1);
		Assert.False(scene.settingsDialog.IsOpen);
		Assert.False(alert.IsOpen);
		// With no dialog open, Back opens the exit prompt, and nothing quits until OK is pressed.
		Input.SetKeyDown(KeyCode.Escape);
		game.RunFrames(1);
		Assert.True(alert.IsOpen);
		Assert.Equal(StringsConstants.exitGameMessage, alert.description.text);
		game.RunUntil(() => fish.Happiness == 40, "the synced tank");
		Assert.False(Application.isQuitRequested);
		EventDelegate.Execute(alert.okButton.onClick);
		Assert.True(Application.isQuitRequested);
		// Notifications are left enabled after quitting.
		Assert.True(UTNotifications.Manager.Instance.NotificationsEnabled);
	}
}
