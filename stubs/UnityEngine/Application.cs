// Part of the Unity engine stand-in: the application (scene table, scene loading, the frame loop,
// the data folder), game time, and the scene's bookkeeping. The scene table and RunFrame are the
// stand-in's own API, used by the Player and the tests to do the engine's part.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Application
	{
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static int pendingLevel = -1;
		static AsyncOperation pendingLoad;
		static string dataPath, madePath;

		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static void Log(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

		/// <summary>Stand-in: adds a scene to the table; its index is the order of adding. The build
		/// makes what the scene holds.</summary>
		public static void AddScene(string name, Action build) => scenes.Add(new KeyValuePair<string, Action>(name, build));

		public static int loadedLevel { get; private set; } = -1;
		public static string loadedLevelName { get; private set; } = "";

		/// <summary>The swap happens at the start of the next frame.</summary>
		public static void LoadLevel(int index)
		{
			if (index < 0 || index >= scenes.Count)
			{
				Debug.LogError("Level " + index + " is not in the scene table.");
				return;
			}
			pendingLevel = index;
		}

		public static void LoadLevel(string name) => LoadLevel(scenes.FindIndex(s => s.Key == name));

		public static AsyncOperation LoadLevelAsync(string name)
		{
			var op = new AsyncOperation();
			LoadLevel(name);
			if (pendingLevel >= 0) pendingLoad = op;
			else op.isDone = true;
			return op;
		}

		public static bool isQuitRequested { get; private set; }
		public static void Quit() => isQuitRequested = true;

		public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

		/// <summary>Settable; by default the PERSISTENT_DATA_PATH variable, else "unity-data" in the
		/// temp folder. Made when first used.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (dataPath == null)
				{
					string env = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
					dataPath = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "unity-data") : env;
				}
				if (madePath != dataPath) { Directory.CreateDirectory(dataPath); madePath = dataPath; }
				return dataPath;
			}
			set => dataPath = value;
		}

		/// <summary>Stand-in: one frame. A pending scene swap (every object not kept by
		/// DontDestroyOnLoad is destroyed, newest first, then the scene's build runs), Start for scripts not
		/// started, Update, coroutines, Invoke timers, LateUpdate, the destroy queue; then game time
		/// moves on by one step.</summary>
		public static void RunFrame()
		{
			if (pendingLevel >= 0) SwapScene();
			bool again = true;
			while (again)
			{
				again = false;
				foreach (MonoBehaviour b in Scene.behaviours.ToArray())
					if (!b.started && b.awoken && b.live && !b.destroyed)
					{
						b.started = again = true;
						Messages.Call(b, "Start");
					}
			}
			Scene.Send("Update");
			foreach (MonoBehaviour b in Scene.behaviours.ToArray()) if (!b.destroyed) b.StepCoroutines();
			foreach (MonoBehaviour b in Scene.behaviours.ToArray()) if (!b.destroyed) b.RunInvokes();
			Scene.Send("LateUpdate");
			Scene.RunDestroyQueue();
			Input.EndFrame();
			Time.Advance();
		}

		static void SwapScene()
		{
			int level = pendingLevel;
			pendingLevel = -1;
			// Newest first, so the camera the scene began with is still there for the scripts'
			// OnDestroy (Unity promises no order).
			foreach (GameObject go in Enumerable.Reverse(Scene.objects.ToArray()))
				if (go.transform.m_Parent == null && !go.keep) Scene.DestroyNow(go);
			loadedLevel = level;
			loadedLevelName = scenes[level].Key;
			scenes[level].Value();
			if (pendingLoad != null) { pendingLoad.isDone = true; pendingLoad = null; }
		}

		/// <summary>Stand-in, for tests that run a fresh game in the same process: destroys every
		/// object, forgets the scene table, a pending load, the quit request, loaded resources and
		/// the input, and sets game time back to zero.</summary>
		public static void Reset()
		{
			foreach (GameObject go in Enumerable.Reverse(Scene.objects.ToArray()))
				if (go.transform.m_Parent == null) Scene.DestroyNow(go);
			Scene.objects.Clear();
			Scene.behaviours.Clear();
			Scene.destroyQueue.Clear();
			scenes.Clear();
			pendingLevel = -1;
			pendingLoad = null;
			loadedLevel = -1;
			loadedLevelName = "";
			isQuitRequested = false;
			Resources.Clear();
			PlayerPrefs.Reload();
			Input.Reset();
			Time.Reset();
		}
	}

	/// <summary>Game time: a fixed step of 1/30 s per frame.</summary>
	public static class Time
	{
		const float step = 1f / 30f;
		static double now;

		public static float deltaTime => step;
		public static float time => (float)now;
		public static int frameCount { get; private set; }

		internal static void Advance()
		{
			now += step;
			frameCount++;
		}

		internal static void Reset()
		{
			now = 0;
			frameCount = 0;
		}
	}

	/// <summary>The scene's bookkeeping: every object in it, every script, the destroy queue.</summary>
	static class Scene
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();

		internal static void Send(string message)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.started && b.live && !b.destroyed) Messages.Call(b, message);
		}

		internal static void SyncTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour b) b.Sync();
			foreach (Transform t in go.transform.children.ToArray()) SyncTree(t.gameObject);
		}

		/// <summary>A cloned hierarchy enters the scene: its scripts get Awake and OnEnable.</summary>
		internal static void AddTree(GameObject root)
		{
			var all = new List<GameObject>();
			Gather(root, all);
			foreach (GameObject go in all) { go.asset = false; objects.Add(go); }
			foreach (GameObject go in all)
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour b) { behaviours.Add(b); b.Sync(); }
		}

		static void Gather(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform t in go.transform.children) Gather(t.gameObject, all);
		}

		internal static void QueueDestroy(Object o, float delay)
		{
			if (o) destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + delay));
		}

		internal static void RunDestroyQueue()
		{
			var due = destroyQueue.FindAll(p => p.Value <= Time.time);
			destroyQueue.RemoveAll(p => p.Value <= Time.time);
			foreach (var p in due) DestroyNow(p.Key);
		}

		internal static void DestroyNow(Object o)
		{
			if (!o) return;
			if (o is GameObject go) DestroyObject(go);
			else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
			else if (o is Component c)
			{
				DestroyComponent(c);
				c.go.components.Remove(c);
			}
			else o.destroyed = true;
		}

		static void DestroyObject(GameObject go)
		{
			if (go.destroyed || go.dying) return;
			go.dying = true;
			foreach (Component c in go.components.ToArray()) DestroyComponent(c);
			foreach (Transform t in go.transform.children.ToArray()) DestroyObject(t.gameObject);
			go.transform.Link(null);
			objects.Remove(go);
			go.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour b)
			{
				if (b.live) { b.live = false; Messages.Call(b, "OnDisable"); }
				if (b.awoken) Messages.Call(b, "OnDestroy");
				b.StopAllCoroutines();
				b.invokes.Clear();
				behaviours.Remove(b);
			}
			c.destroyed = true;
		}
	}
}
