// Part of the Unity engine stand-in: Resources.Load and the asset classes it gives (text assets,
// scriptable objects). The project's Resources folders are not here: what a path would hold is a
// blank placeholder made on demand (a prefab is a blank game object), unless `folder` is set and
// holds a file of that name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>A folder standing for the Resources folder, or null: Load reads path.* from it.</summary>
		public static string folder { get; set; }

		/// <summary>What an untyped Load gives, by the path's first folder; other paths hold prefabs.</summary>
		public static readonly Dictionary<string, Type> folderKinds = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
		{
			{ "Music", typeof(AudioClip) }, { "Sounds", typeof(AudioClip) },
			{ "Graphic", typeof(Texture2D) }, { "Textures", typeof(Texture2D) }
		};

		/// <summary>How many blank assets LoadAll gives for a folder with no files.</summary>
		public static int blankFolderSize { get; set; } = 8;

		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type kind = systemTypeInstance;
			if (kind == typeof(Object))
			{
				int slash = path.IndexOf('/');
				if (slash < 0 || !folderKinds.TryGetValue(path.Substring(0, slash), out kind)) kind = typeof(GameObject);
			}
			string key = kind.FullName + ":" + path;
			if (loaded.TryGetValue(key, out Object asset) && asset) return asset;
			string file = FindFiles(path, Path.GetFileName(path) + ".*");
			return loaded[key] = Make(kind, Path.GetFileName(path), file);
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			string key = typeof(T).FullName + ":" + path + "/*";
			var list = new List<T>();
			if (folder != null && Directory.Exists(Path.Combine(folder, path)))
				foreach (string file in Directory.GetFiles(Path.Combine(folder, path)))
					if (!file.EndsWith(".meta")) list.Add((T)Make(typeof(T), Path.GetFileNameWithoutExtension(file), file));
			if (list.Count == 0)
				for (int i = 0; i < blankFolderSize; i++)
				{
					string name = path + "/" + i;
					if (!loaded.TryGetValue(typeof(T).FullName + ":" + name, out Object o) || !o)
						loaded[typeof(T).FullName + ":" + name] = o = Make(typeof(T), i.ToString(), null);
					list.Add((T)o);
				}
			return list.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };

		internal static void Clear() => loaded.Clear();

		static string FindFiles(string path, string pattern)
		{
			if (folder == null) return null;
			string dir = Path.Combine(folder, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			string[] files = Directory.GetFiles(dir, pattern);
			return files.Length > 0 ? files[0] : null;
		}

		static Object Make(Type kind, string name, string file)
		{
			if (kind == typeof(GameObject) || typeof(Component).IsAssignableFrom(kind))
			{
				var prefab = new GameObject(name, true, true);
				return kind == typeof(GameObject) ? prefab : prefab.GetComponent(kind);
			}
			Object asset = Blank(kind, name);
			if (file != null)
			{
				if (asset is TextAsset text) text.bytes = File.ReadAllBytes(file);
				if (asset is Texture2D texture) texture.LoadImage(File.ReadAllBytes(file));
			}
			return asset;
		}

		/// <summary>A new blank asset of that kind (a Texture is a 2x2 Texture2D).</summary>
		internal static Object Blank(Type kind, string name)
		{
			if (kind == typeof(Texture) || kind == typeof(Object)) kind = typeof(Texture2D);
			Object asset = typeof(ScriptableObject).IsAssignableFrom(kind)
				? ScriptableObject.CreateInstance(kind)
				: (Object)Activator.CreateInstance(kind, true);
			asset.name = name;
			return asset;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Messages.Call(so, "Awake");
			Messages.Call(so, "OnEnable");
			return so;
		}
	}

	/// <summary>Text and bytes; setting one replaces the other (the text is the bytes as UTF-8).</summary>
	public class TextAsset : Object
	{
		string m_Text;
		byte[] m_Bytes;

		public TextAsset() { }
		public TextAsset(string text) { m_Text = text; }

		public virtual string text
		{
			get => m_Text ?? (m_Bytes != null ? Encoding.UTF8.GetString(m_Bytes) : "");
			set { m_Text = value; m_Bytes = null; }
		}

		public virtual byte[] bytes
		{
			get => m_Bytes ?? Encoding.UTF8.GetBytes(text);
			set { m_Bytes = value; m_Text = null; }
		}

		public override string ToString() => text;
	}
}
