/*
 * Fetches the news list from the server, keeps it in allNews, and saves each entry's images under
 * Constants.NEWS_PATH. Tutorial card images go into a subfolder named after the news id.
 * ShowNotificationOnIcon relies on allNews filled by Init: the news icon turns on when the first
 * entry's release date is later than the date stored in preferences.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using data;

namespace manager
{
	public class NewsManager
	{
		private static NewsManager instance;
		/// <summary>
		/// Set from the camera's LoadingScene in the constructor and used to run the news callback
		/// on the main thread.
		/// </summary>
		public static GlobalScene scene;
		public static GameScene gameScene;

		public IList<NewsData> allNews;

		private NewsManager ()
		{
			scene = UnityEngine.Camera.main.GetComponent<LoadingScene>();
		}

		/// <summary>
		/// Replaces allNews with an empty list before the request, so entries from any earlier call
		/// are dropped. The reply is treated as a JSON array of news objects, and each one starts
		/// its image downloads as soon as it is added.
		/// </summary>
		public void Init()
		{
			allNews = new List<NewsData> ();

			HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
			requestObject.onSuccess += delegate(object jsonObject)
			{
				scene.RunOnMainThread(delegate {
					IList<object> x = (List<object>)jsonObject;
					for(int i = 0; i < x.Count; i++)
					{
						IDictionary curDic = (IDictionary)x[i];
						NewsData curData = new NewsData(curDic);
						allNews.Add(curData);
						DownloadImages(curData);
					}
				});
			};

			HttpClientManager.getInstance ().GetUserNews (requestObject);
		}

		public static NewsManager GetInstance ()
		{
			if (instance == null)
			{
				instance = new NewsManager ();
			}
			return instance;
		}

		public static void ClearInstance ()
		{
			instance = null;
		}

		private void DownloadImages(NewsData curData)
		{
			string newsPath = util.Constants.NEWS_PATH;

			try {
			if (!Directory.Exists(newsPath))
				Directory.CreateDirectory(newsPath);

			HttpClientManager.getInstance().Download(curData.imgUrl, newsPath, false, null);

			if (curData.tutorialCards != 0)
			{
				newsPath += "/" + curData.id;
				if (!Directory.Exists(newsPath))
					Directory.CreateDirectory(newsPath);

				for (int i = 0; i < curData.tutorialCards; i++)
				{
					// Card files are numbered from 1. For example, tutorialCards = 3 requests
					// 1.png, 2.png and 3.png from NEWS_URL plus the news id.
					string cardImgUrl = util.Constants.NEWS_URL + curData.id + "/" + (i+1) + ".png";
					HttpClientManager.getInstance().Download(cardImgUrl, newsPath, false, null);
				}
			}
			}catch(Exception e)
			{
				// Any folder or download error is only logged, and the remaining images for this
				// entry are skipped.
				Debug.Log (e.Message + "\n" + e.StackTrace);
			}
		}

		public void ShowNotificationOnIcon()
		{
			gameScene = UnityEngine.Camera.main.GetComponent<GameScene> ();

			// Only allNews[0] is compared with the stored date, so the order the server returns
			// decides which release counts.
			if (allNews != null && allNews.Count > 0 && allNews[0].dateReleased > PreferenceManager.getInstance().GetPLastNewsReleaseedDate())
			{
				gameScene.newsInfoBg.gameObject.SetActive(true);
			}
		}
	}
}
