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
			camera.AddComponent<GameScene>();
			camera.AddComponent<InputController>();
			camera.AddComponent<ActionManager>();
			new GameObject("ScreenLayer").AddComponent<ScreenController>();
		});
	}

	static GameObject MainCamera()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 0, -10);
		camera.AddComponent<Camera>();
		return camera;
	}
}
