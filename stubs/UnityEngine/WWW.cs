// Part of the Unity engine stand-in: WWW. http(s) URLs are fetched for real with HttpClient on a
// task (isDone when it ends); file:// URLs are read from disk at once. Reading the results before
// isDone waits for the end.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : YieldInstruction, IDisposable
	{
		readonly Task task;
		byte[] data = new byte[0];
		string failure;

		public WWW(string url)
		{
			this.url = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string path = url.Substring(7);
				if (File.Exists(path)) data = File.ReadAllBytes(path);
				else failure = "Couldn't open file " + path;
			}
			else task = Task.Run(Fetch);
		}

		async Task Fetch()
		{
			try
			{
				using (var client = new HttpClient())
				using (HttpResponseMessage response = await client.GetAsync(url))
				{
					data = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e) { failure = (e.InnerException ?? e).Message; }
		}

		public string url { get; }
		public bool isDone => task == null || task.IsCompleted;
		public float progress => isDone ? 1f : 0f;
		public string error { get { task?.Wait(); return failure; } }
		public byte[] bytes { get { task?.Wait(); return data; } }
		public string text => Encoding.UTF8.GetString(bytes);

		/// <summary>A new texture holding the bytes.</summary>
		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}

		public Texture2D textureNonReadable => texture;

		public void Dispose() { }
	}
}
