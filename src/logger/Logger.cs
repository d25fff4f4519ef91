/*
 * Lazily created singleton whose DebugLog passes messages to globalScene.RunOnMainThread and
 * prints them only in debug builds.
 */
using UnityEngine;

namespace logger{
	public class Logger  {

		private Logger()
		{

		}

		private static Logger instance = null;

		public static Logger GetInstance()
		{
			if (instance == null)
			{
							instance = new Logger();
			}
				return instance;

		}

		public GlobalScene globalScene {get; set;}

		public void DebugLog(string text)
		{
			globalScene.RunOnMainThread (delegate {
				if(Debug.isDebugBuild){
				Debug.Log (text);
				}
			});
		}

	}
}
