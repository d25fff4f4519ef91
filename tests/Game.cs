using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One game as the Player starts it: the server stand-in in process, a fresh device folder, the
/// Player's scene table, scene 0 loaded, frames run on demand.
/// </summary>
public sealed class Game : IDisposable
{
	public readonly GameServer.Server Server;
	public readonly int Port;
	/// <summary>The device's folder (persistentDataPath).</summary>
	public readonly string DataPath;
	public readonly List<string> Errors = new List<string>();
	readonly Application.LogCallback log;

	public Game(string dataPath = null, Game previous = null, Action<GameServer.GameState> setUp = null)
	{
		Port = previous?.Port ?? FreePort();
		Server = previous?.Server ?? GameServer.Server.Start(Port);
		DataPath = dataPath ?? Directory.CreateTempSubdirectory("game ").FullName;
		Application.persistentDataPath = DataPath;
		FreshProcess(previous?.DataPath == DataPath);
		setUp?.Invoke(Server.State);
		Application.Reset();
		GlobalScene.ClearManagers();
		Player.UseServer(Address);
		log = (message, stack, type) => { if (type == LogType.Exception || type == LogType.Error) lock (Errors) Errors.Add(message + "\n" + stack); };
		Application.logMessageReceived += log;
		Player.AddScenes();
		Application.LoadLevel(0);
	}

	/// <summary>
	/// A game of a player the server and this device know already: the server's user (made with
	/// NewUser, its first start past), its id kept on the device with the tutorial seen, a name set,
	/// music and sound on. setUp changes the server's state, or the device's, before the game starts.
	/// </summary>
	public static Game Known(out GameServer.User me, Action<GameServer.GameState, GameServer.User> setUp = null)
	{
		GameServer.User user = null;
		var game = new Game(setUp: s =>
		{
			user = s.NewUser(null);
			user.FirstTime = false;
			manager.PreferenceManager.SetUserId(user.Id);
			manager.PreferenceManager device = manager.PreferenceManager.getInstance();
			device.SetTutorialPassed(true);
			device.SetHasName(true);
			device.SetMusic(1);
			device.SetSound(1);
			setUp?.Invoke(s, user);
		});
		me = user;
		return game;
	}

	/// <summary>
	/// The real game runs one game a process; here many run in one, so what a process starts with is
	/// put back: the goal store's singleton (its save timer stopped) and, on another device, its file,
	/// whose path is fixed at the process's first start; the SDKs' static events and cached ads, and the
	/// advert manager that subscribes to them once a run; the game's static flags.
	/// </summary>
	static void FreshProcess(bool sameDevice)
	{
		const BindingFlags statics = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
		FieldInfo goals = typeof(DbAdapter).GetField("instance", statics);
		var store = (DbAdapter)goals.GetValue(null);
		if (store != null)
			((System.Threading.Timer)typeof(DbAdapter).GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(store))?.Dispose();
		goals.SetValue(null, null);
		if (!sameDevice && File.Exists(util.Constants.GOAL_DATA_FILE_PATH))
			File.Delete(util.Constants.GOAL_DATA_FILE_PATH);
		foreach (string e in new[] { "onBillerReady", "onPurchaseCompleteEvent", "onPurchaseFailed" })
			typeof(Unibiller).GetField(e, statics).SetValue(null, null);
		Unibiller.testPaysNext = null;
		typeof(AdvertManager).GetField("instance", statics).SetValue(null, null);
		foreach (string e in new[] { "onAdStartedEvent", "onCachedAdAvailableEvent", "onAdFinishedEvent" })
			typeof(Vungle).GetField(e, statics).SetValue(null, null);
		typeof(Vungle).GetField("adReady", statics).SetValue(null, false);
		AdColony.OnVideoStarted = null;
		AdColony.OnV4VCResult = null;
		AdColony.OnAdAvailabilityChange = null;
		((HashSet<string>)typeof(AdColony).GetField("readyZones", statics).GetValue(null)).Clear();
		BreedLabDialog.isRequestSentFlag = false;
		BreedLabDialog.userCageId = "0";
		InputController.gamePaused = false;
		manager.ShopDataManager.IsInitialized = false;
		manager.ShopDataManager.IsInventorySelected = false;
	}

	public string Address => "http://127.0.0.1:" + Port;

	/// <summary>Runs frames until the condition holds; fails after a bound of real time. Frames
	/// wait a little, so that game time does not run far ahead of the server's replies.</summary>
	public void RunUntil(Func<bool> condition, string what, int seconds = 30)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (!condition())
		{
			Assert.True(DateTime.Now < end, "timed out waiting for " + what + "\n" + string.Join("\n", Errors));
			Application.RunFrame();
			System.Threading.Thread.Sleep(5);
		}
	}

	/// <summary>Runs until the loading scene's alert dialog is open, and returns it.</summary>
	public AlertDialog OpenAlert(string what)
	{
		RunUntil(() => Find<LoadingScene>()?.alertDialogScript?.IsOpen == true, what);
		return Find<LoadingScene>().alertDialogScript;
	}

	/// <summary>A touch that begins at this screen point, as Unity reports it for one frame.</summary>
	public void Touch(Vector2 at)
	{
		Input.mousePosition = at;
		Input.SetTouches(new Touch { position = at, phase = TouchPhase.Began });
		RunFrames(1);
		Input.SetTouches();
	}

	public void RunFrames(int count)
	{
		for (int i = 0; i < count; i++) Application.RunFrame();
	}

	public T Find<T>() where T : Component => UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault();

	/// <summary>Runs until GameScene has started and built the player's tank.</summary>
	public GameScene EnterGameScene()
	{
		RunUntil(() => Application.loadedLevelName == "GameScene", "GameScene");
		RunFrames(10);
		return Find<GameScene>();
	}

	public static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	/// <summary>Leaves the game; the server stays for a next game when keepServer is set.</summary>
	public void Dispose() => Close(false);

	public void Close(bool keepServer)
	{
		Application.logMessageReceived -= log;
		Application.Reset();
		GlobalScene.ClearManagers();
		if (!keepServer) Server.Stop();
	}
}
