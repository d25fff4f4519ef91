// Part of the Unity engine stand-in: player preferences, kept as JSON in
// persistentDataPath/playerprefs.json; read when first used, written on every change and on Save.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Holds one Store of three typed maps, loaded lazily and again when persistentDataPath changes
	/// or Reload clears it; every call takes the same lock, and each setter first removes the key
	/// from all three maps, so a key keeps only its latest type.
	/// </summary>
	public static class PlayerPrefs
	{
		sealed class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static readonly object gate = new object();
		static Store store;
		static string file;

		/// <summary>The values of the file under the current persistentDataPath (read again when
		/// that folder changes).</summary>
		static Store Data
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "playerprefs.json");
				if (store == null || path != file)
				{
					file = path;
					store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
				}
				return store;
			}
		}

		internal static void Reload() { lock (gate) store = null; }

		public static int GetInt(string key, int defaultValue = 0) { lock (gate) return Data.ints.TryGetValue(key, out int v) ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { lock (gate) return Data.floats.TryGetValue(key, out float v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { lock (gate) return Data.strings.TryGetValue(key, out string v) ? v : defaultValue; }

		public static void SetInt(string key, int value) { lock (gate) { DeleteKey(key); Data.ints[key] = value; Save(); } }
		public static void SetFloat(string key, float value) { lock (gate) { DeleteKey(key); Data.floats[key] = value; Save(); } }
		public static void SetString(string key, string value) { lock (gate) { DeleteKey(key); Data.strings[key] = value ?? ""; Save(); } }

		public static bool HasKey(string key)
		{
			lock (gate) return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			lock (gate)
			{
				Data.ints.Remove(key);
				Data.floats.Remove(key);
				Data.strings.Remove(key);
			}
		}

		public static void DeleteAll()
		{
			lock (gate)
			{
				Store values = Data;
				values.ints.Clear();
				values.floats.Clear();
				values.strings.Clear();
				Save();
			}
		}

		public static void Save()
		{
			lock (gate)
			{
				Store values = Data;
				File.WriteAllText(file, JsonSerializer.Serialize(values));
			}
		}
	}
}
