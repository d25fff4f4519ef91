using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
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
	public readonly List<string> Errors = new List<string>();
	readonly Application.LogCallback log;

	public Game(string dataPath = null, Game previous = null, Action<GameServer.GameState> setUp = null)
	{
		Port = previous?.Port ?? FreePort();
		Server = previous?.Server ?? GameServer.Server.Start(Port);
		setUp?.Invoke(Server.State);
		Application.persistentDataPath = dataPath ?? Directory.CreateTempSubdirectory("game-").FullName;
		Application.Reset();
		GlobalScene.ClearManagers();
		Player.UseServer(Address);
		log = (message, stack, type) => { if (type == LogType.Exception || type == LogType.Error) lock (Errors) Errors.Add(message + "\n" + stack); };
		Application.logMessageReceived += log;
		Player.AddScenes();
		Application.LoadLevel(0);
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
		GlobalScene.ClearManagers();
		Application.Reset();
		if (!keepServer) Server.Stop();
	}
}
