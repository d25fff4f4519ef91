// Stand-in for the Unity player: it does Unity's part of starting the game. It holds the scene
// table (what the scenes would hold is made here or comes as blank placeholders), makes the game
// server's address the process's default proxy (the game's own URLs stay as written), loads
// scene 0 and runs frames until Application.Quit.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using UnityEngine;
using L = manager.LayoutManager;

public static class Player
{
	public static void Main(string[] args)
	{
		if (args.Length > 0)
			UseServer(args[0]);
		AddScenes();
		Application.LoadLevel(0);
		while (!Application.isQuitRequested)
		{
			Application.RunFrame();
			Thread.Sleep((int)(Time.deltaTime * 1000));
		}
		// As Unity does on quit, the process ends with its worker threads.
		Environment.Exit(0);
	}

	/// <summary>Every HTTP request of the process goes through the server at this address.</summary>
	public static void UseServer(string address)
	{
		var proxy = new WebProxy(address);
		HttpClient.DefaultProxy = proxy;
		WebRequest.DefaultWebProxy = proxy;
	}

	/// <summary>The scene's dialogs under "Dialog Container": layout name, then the dialog's script.</summary>
	static readonly object[] Dialogs =
	{
		L.BIRD_DIALOG, typeof(BirdDialog), L.FRIENDS_BIRD_DIALOG, typeof(FriendsBirdDialog), L.CAGES_DIALOG, typeof(CagesDialog),
		L.GOALS_DIALOG, typeof(GoalsDialog), L.CAGES_SWITCH_PANEL, typeof(CagesDialog), L.ITEM_PROPERTIES, typeof(ItemPropertiesDialog),
		L.RENAME_CONTAINER, typeof(RenameBird), L.CAGE_RENAME_CONTAINER, typeof(RenameCage), L.PROFILE_RENAME_CONTAINER, typeof(Rename),
		L.ALL_CLEAN_DIALOG, typeof(AllCleanDialog), L.BREED_COMPLETED_DIALOG, typeof(BreedCompletedDialog), L.SHOP_DIALOG, typeof(ShopDialog),
		L.GOAL_COMPLETE, typeof(GoalCompleteDialog), L.SCREEN_SHOT, typeof(ScreenShotDialog), L.ALERT_DIALOG, typeof(AlertDialog),
		L.LEVEL_UP_DIALOG, typeof(LevelUpDialog), L.TUTORIAL_DIALOG, typeof(TutorialDialog), L.TUTORIAL_DIALOG_DYNAMIC, typeof(TutorialDialogDynamic),
		L.FRIENDS_DIALOG, typeof(FriendsDialog), L.BIRD_BUY_DIALOG, typeof(BirdBuyDialog), L.ITEM_BUY_DIALOG, typeof(ItemBuyDialog),
		L.GIFTS_LIST_DIALOG, typeof(GiftsListDialog), L.GIFT_DIALOG, typeof(GiftDialog), L.CLAIMED_GIFT_DIALOG, typeof(ClaimedGiftDialog),
		L.GIFT_CONTENT_DIALOG, typeof(GiftContentDialog), L.EGG_DIALOG, typeof(EggDialog), L.BUY_COINS_DIALOG, typeof(BuyCoinsDialog),
		L.BUY_FEATHERS_DIALOG, typeof(BuyFeathersDialog), L.PRODUCER_ITEM_DIALOG, typeof(ProducerItemDialog), L.SETTINGS_DIALOG, typeof(SettingsDialog),
		L.HELP_DIALOG, typeof(HelpDialog), L.BREED_LAB_DIALOG, typeof(BreedLabDialog), L.CLAN_DIALOG, typeof(ClanDialog),
		L.GIFT_CLAIM_DIALOG, typeof(GiftClaimDialog), L.EGG_TYPES_DIALOG, typeof(EggTypesDialog), L.ROULETTE_EGG_DIALOG, typeof(RouletteEggDialog),
		L.BOOST_INFO_DIALOG, typeof(BoostInfoDialog), L.SPECIAL_OFFER_DIALOG, typeof(SpecialOfferDialog), L.BIRD_LIST_DIALOG, typeof(BirdListDialog),
		L.NEWS_DIALOG, typeof(NewsDialog),
	};

	public static void AddScenes()
	{
		// The Resources folder's placeholder files (the eggs' skeletons).
		Resources.folder = Path.Combine(AppContext.BaseDirectory, "Resources");
		Application.AddScene("LoadingScene", delegate
		{
			MainCamera().AddComponent<LoadingScene>();
		});
		Application.AddScene("GameScene", delegate
		{
			GameObject camera = MainCamera();
			camera.AddComponent<AudioSource>();
			// InputController starts first: GameScene.Start may already show and hide the loading
			// screen (silent sign-in), which goes through it.
			camera.AddComponent<InputController>();
			camera.AddComponent<GameScene>();
			camera.AddComponent<ActionManager>();
			new GameObject("ScreenLayer").AddComponent<ScreenController>();
			// The dialogs sit under "Dialog Container", where InputController lists them.
			GameObject container = new GameObject("Dialog Container");
			for (int i = 0; i < Dialogs.Length; i += 2)
			{
				var dialog = (Component)typeof(L).GetMethod("GetLayoutByName").MakeGenericMethod((Type)Dialogs[i + 1]).Invoke(L.GetInstance(), new[] { Dialogs[i] });
				dialog.transform.parent.parent = container.transform;
			}
			// The profile's Google sign-out button waits hidden until a sign-in.
			L.GetInstance().GetLayoutByName<FriendsDialog>(L.FRIENDS_DIALOG).profileTabScript.gplusSignOutBtn.SetActive(false);
			// The elixir popup prefab is touched through its collider.
			GameObject elixirPopup = Resources.Load<GameObject>("Prefabs/ElixirPopup");
			if (elixirPopup.GetComponents<BoxCollider2D>().Length == 0)
				elixirPopup.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
			// The shop button opens the shop (GameScene binds it again after each tank switch).
			EventDelegate.Add(camera.GetComponent<GameScene>().shopBtn.onClick, delegate { camera.GetComponent<GameScene>().ShopDialogScript.Show(); });
			// The loading overlays.
			camera.GetComponent<GameScene>().loadingDialog = new GameObject("Loading").AddComponent<Loading>();
			camera.GetComponent<GameScene>().loadingBlackDialog = new GameObject("LoadingBlack").AddComponent<LoadingBlack>();
			// The clan dialog's tab toggles and its info panel script.
			ClanDialog clan = manager.LayoutManager.GetInstance().GetLayoutByName<ClanDialog>(manager.LayoutManager.CLAN_DIALOG);
			clan.joinToggle = Part<ClanToggles>(clan.tabsTable, "Join");
			clan.inboxToggle = Part<ClanToggles>(clan.tabsTable, "Inbox");
			clan.createToggle = Part<ClanToggles>(clan.tabsTable, "Create");
			clan.myRoomToggle = Part<ClanToggles>(clan.tabsTable, "My Room");
			clan.searchToggle = Part<ClanToggles>(clan.tabsTable, "Search");
			clan.clanInfo = clan.clanInfoPanel.GetComponent<ClanInfo>();
			// The tutorial's six cards on its sliding strip.
			TutorialDialog tutorial = manager.LayoutManager.GetInstance().GetLayoutByName<TutorialDialog>(manager.LayoutManager.TUTORIAL_DIALOG);
			tutorial.tutorialItems = new GameObject[6];
			for (int i = 0; i < 6; i++)
				tutorial.tutorialItems[i] = tutorial.tutorialObjects.transform.Find("Card " + (i + 1)).gameObject;
			// The news badge is hidden until NewsManager finds unseen news.
			camera.GetComponent<GameScene>().newsInfoBg.gameObject.SetActive(false);
			// The roulette egg's label starts hidden (shown, it closes on a touch that misses the egg).
			manager.LayoutManager.GetInstance().GetLayoutByName<RouletteEggDialog>(manager.LayoutManager.ROULETTE_EGG_DIALOG).gameObject.SetActive(false);
			// The breed-complete dialog waits hidden (GameScene.InitBreedCompletedDialog shows it only then).
			manager.LayoutManager.GetInstance().GetLayoutByName<BreedCompletedDialog>(manager.LayoutManager.BREED_COMPLETED_DIALOG).gameObject.SetActive(false);
			// The club chat panel waits closed beyond the screen's right edge (Chat.Open slides it
			// in by its width), so touches on the water do not land on it.
			Chat chat = manager.LayoutManager.GetInstance().GetLayoutByName<Chat>(manager.LayoutManager.CHAT_DIALOG);
			chat.transform.position = new Vector3(camera.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(1, 0.5f, 10)).x + chat.bg.width / 2f, 0, 0);
			// The tanks dialog (not the switch panel) has the edit button for the default tank.
			manager.LayoutManager.GetInstance().GetLayoutByName<CagesDialog>(manager.LayoutManager.CAGES_DIALOG).isCageDialog = true;
			// The breed lab's roulette: the parents' egg finishes each respin's widening.
			BreedLabDialog lab = manager.LayoutManager.GetInstance().GetLayoutByName<BreedLabDialog>(manager.LayoutManager.BREED_LAB_DIALOG);
			lab.roulette.transform.Find("Bg/Parent Egg").gameObject.AddComponent<RoulettEggController>();
			// The log's name labels each sit in a box of the log view, which the log shows and hides.
			foreach (UILabel label in new[] { lab.logSelectedMaleName, lab.logSelectedFemaleName, lab.logSelectedChildName })
			{
				GameObject box = new GameObject(label.name + " Box");
				box.transform.parent = lab.logView.transform;
				label.transform.parent = box.transform;
			}
		});
	}

	/// <summary>The named child of a scene object with its script, as the scene holds it.</summary>
	static T Part<T>(GameObject parent, string name) where T : Component => parent.transform.Find(name).gameObject.GetComponent<T>();

	static GameObject MainCamera()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 0, -10);
		camera.AddComponent<Camera>();
		return camera;
	}
}
