// Stand-in for the Unity player: it does Unity's part of starting the game. It holds the scene
// table (what the scenes would hold is made here or comes as blank placeholders), makes the game
// server's address the process's default proxy (the game's own URLs stay as written), loads
// scene 0 and runs frames until Application.Quit.
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using UnityEngine;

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

	public static void AddScenes()
	{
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
