// Part of the Unity engine stand-in: the screen (800x480 unless set) and the device.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; set; } = 800;
		public static int height { get; set; } = 480;
		public static float dpi { get; set; } = 160f;
		public static int sleepTimeout { get; set; } = -2;
	}

	public static class SystemInfo
	{
		static readonly object gate = new object();
		static string idFile, id;

		public static string deviceModel { get; set; } = "Desktop";
		public static string operatingSystem { get; set; } = RuntimeInformation.OSDescription;

		/// <summary>Made once per data folder and kept in persistentDataPath/device-id, so it
		/// stays the same from run to run.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				lock (gate)
				{
					string file = Path.Combine(Application.persistentDataPath, "device-id");
					if (file != idFile)
					{
						idFile = file;
						id = File.Exists(file) ? File.ReadAllText(file).Trim() : null;
						if (string.IsNullOrEmpty(id)) File.WriteAllText(file, id = Guid.NewGuid().ToString("N"));
					}
					return id;
				}
			}
		}
	}
}
