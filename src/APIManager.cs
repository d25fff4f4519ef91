using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using UnityEngine;
using MiniJSON;
using manager;
using util;

/// <summary>
/// Wraps the ad server calls, a background request thread and a file download queue that a
/// coroutine drains; there is one shared instance.
/// </summary>
public class APIManager
{
	public static readonly string GET_ADS = "get_all_ads";
	public static readonly string GET_ADS_TEST = "get_all_ads_test";
	public static readonly string SET_AD_REWARD_RECEIVED = "set_ad_reward_recieved";

	public static readonly string secret = "YOUR_API_SECRET"; 

	/// <summary>
	/// OnRequestOnSuccess deriliage called if request successful
	/// </summary>
	public event RequestOnSuccess OnRequestOnSuccess;
	/// <summary>
	/// OnRequestOnError deligate called if request fail
	/// </summary>
	public event RequestOnError OnRequestOnError;

	/// <summary>
	/// OnGetStringResponse deligate called if request response come
	/// </summary>
	public event GetStringResponse OnGetStringResponse;

	public WWW www { get; set; }

	public delegate void RequestOnSuccess(object jsonObject);
	public delegate void RequestOnError(string errorMessage);

	private IList<DownloadData> downloadDataList = new List<DownloadData>();

	/// <summary>
	/// The constructor starts the request thread, so it runs once per instance; ClearInstance does
	/// not stop a thread that is already running.
	/// </summary>
	private APIManager ()
	{	
		textures = new Dictionary<string, Texture2D> ();
		requestRunnable = new RequestRunnable ();
		var thread = new System.Threading.Thread (requestRunnable.run);
		thread.Start ();
	}

	private RequestRunnable requestRunnable;
	
	private static APIManager instance;

	/// <summary>
	/// Lazy creation with no lock, so the first call should come from one thread.
	/// </summary>
	public static APIManager GetInstance ()
	{

		if (instance == null) {
			instance = new APIManager ();
		}

		return instance;
	}

	public static void ClearInstance ()
	{
		instance = null;
	}

	public void getAllAds ()
	{
		string market = AdConstants.CONFIG_VERSION;
		string app = AdConstants.appName;

		var requestObject = new RequestObject ();
		requestObject.command = GET_ADS;
		requestObject.requestMethod = "GET";
		requestObject.onSuccess += (object jsonObject) => {
			AdManager.GetInstance ().onSuccess (jsonObject);
		};
		// SendRequestAsyncForAds builds its own query string and ignores this parameter string.
		SendRequestAsyncForAds (requestObject, "&market=" + market + "&app=" + app);
	}

	/// <summary>
	/// DownLoadAdIcon downloads a icon and return it.
	/// </summary>
	/// <param name="iconUrl">Icon URL.</param>
	public void DownLoadAdIcon (string iconUrl, DownloadCompleted onComplete)
	{

		if (!Directory.Exists (AdConstants.SHOP_BACKGROUND_PATH)) {
			Directory.CreateDirectory (AdConstants.SHOP_BACKGROUND_PATH);
		}
		Download (iconUrl, AdConstants.SHOP_BACKGROUND_PATH, onComplete);
	}

	/// <summary>
	/// Only queues the job; nothing is fetched until the Download() coroutine is running.
	/// </summary>
	public void Download (string url, string path, DownloadCompleted downloadCompleted = null)
	{
		// Spaces become %20 in the URL only; the folder path is kept as it is on disk.
		url = url.Replace (" ", "%20");
		var downloadData = new DownloadData { url = url, path = path, downloadCompleted = downloadCompleted };
		downloadDataList.Add (downloadData);
	}

	/// <summary>
	/// Endless coroutine that handles one queued item at a time and yields once per idle frame. It
	/// has to be started on a MonoBehaviour, or queued downloads never run.
	/// </summary>
	public IEnumerator Download ()
	{
		bool t = true;
		while (t) {
			if (downloadDataList.Count == 0) {
				yield return null;
			} else {
				var data = downloadDataList [0];
				// Removing the item before the yield means a job added during the wait goes behind
				// it, not in front of it.
				downloadDataList.Remove (data);
				string fileName = data.url.Substring (data.url.LastIndexOfAny (new char[] { '/', '\\' }) + 1);
				if (fileName.Length == 0 || fileName == "." || fileName == ".." || fileName.IndexOfAny (Path.GetInvalidFileNameChars ()) >= 0) {
					Debug.Log ("Skipping download with unusable file name: " + data.url);
					// Skipped jobs never call their completion callback.
					continue;
				}
				// A file already on disk is not fetched again, so a changed image behind the same
				// URL is never refreshed.
				if (!File.Exists (data.path + "/" + fileName)) {
					www = new WWW (data.url);
					yield return www;
					byte[] bytes = www.bytes;
					// OpenWrite does not truncate. That is harmless here only because this branch
					// runs just when the file does not exist yet.
					Stream stream = File.OpenWrite (data.path + "/" + fileName);
					stream.Write (bytes, 0, bytes.Length);
					stream.Close ();
					// Only jpg, jpeg and png files go into the texture cache. Callbacks for other
					// names get a path that has no entry in textures.
					if (fileName.EndsWith ("jpg") || fileName.EndsWith ("jpeg") || fileName.EndsWith ("png")) {
						var tmpTex = www.textureNonReadable;
						// Dictionary.Add throws if the key is already present, for example when
						// two queued jobs share a file name before the first one finishes.
						textures.Add (data.path + "/" + fileName, tmpTex);
					}
				} else if (!textures.ContainsKey (data.path + "/" + fileName)) {
					if (fileName.EndsWith ("jpg") || fileName.EndsWith ("jpeg") || fileName.EndsWith ("png")) {
						www = new WWW ("file://" + data.path + "/" + fileName);
						yield return www;
						var tmpTex = www.textureNonReadable;
						textures.Add (data.path + "/" + fileName, tmpTex);
					}
				}
				// The callback gets the cache key, which is folder + "/" + file name, and runs on
				// the main thread from inside the coroutine.
				if (data.downloadCompleted != null) {
					data.downloadCompleted (data.path + "/" + fileName);
				}
				// After a cache hit www is still null from the earlier item, so this runs only
				// when this item made a request.
				if (www != null) {
					www.Dispose ();
					www = null;
				}
			}
		}
	}
    /// <summary>
    /// Md5 the specified input.
    /// </summary>
    /// <param name="input">Input.</param>
    public static string Md5 (string input)
	{
		var md5 = new MD5Crypt ();
	
		
		byte[] hash = md5.Hash (Encoding.UTF8.GetBytes (input));
		StringBuilder sb = new StringBuilder ();
		for (int i = 0; i < hash.Length; i++) {
			sb.Append (hash [i].ToString ("x2"));
		}
		
		return sb.ToString ();
	}

	/// <summary>
	/// Key: the full local path built in Download(). Value: a non-readable texture.
	/// </summary>
	public IDictionary<string, Texture2D> textures;

	/// <summary>
	/// Sets the ad reward recieved.
	/// </summary>
	/// <param name="adId">Ad identifier.</param>
	/// <param name="rewardType">Reward type.</param>
	/// <param name="rewardValue">Reward value.</param>
	/// <param name="observer">Observer.</param>
	public void setAdRewardRecieved (int adId, string rewardType, int rewardValue, string position, RequestObject observer)
	{
		string animQualityStr = Global.animQualityString;
		string sizeStr = Global.sizeString;
		observer.command = SET_AD_REWARD_RECEIVED;
		observer.requestMethod = "POST";
		// Each pair begins with '&' because these parameters are appended after "t=...". For POST
		// they become the form body, and a leading '&' just gives an empty field.
		StringBuilder requestParams = new StringBuilder ()
							.Append ("&")
							.Append ("ad_id")
							.Append ("=")
							.Append (adId)
							.Append ("&")
							.Append ("reward_type")
							.Append ("=")
							.Append (rewardType)
							.Append ("&")
							.Append ("reward_value")
							.Append ("=")
							.Append (rewardValue)
							.Append ("&")
							.Append ("anim_quality")
							.Append ("=")
							.Append (animQualityStr)
							.Append ("&")
							.Append ("position")
							.Append ("=")
							.Append (position)
							.Append ("&").Append ("size").Append ("=").Append (sizeStr);
		SendRequestAsync (observer, requestParams.ToString ());
	}

	/// <summary>
	/// SendRequestAsync creates a request from request object and exec
	/// </summary>
	/// <param name="requestObject">Request object.</param>
	/// <param name="requestParams"></param>
	private void SendRequestAsync (RequestObject requestObject, string requestParams = null)
	{

		string userId = HttpClientManager.getInstance ().userId;
		StringBuilder str = new StringBuilder ()
						.Append (Constants.SERVER_URL)
						.Append ("t=")
						.Append (requestObject.command);



		if (userId != null && !userId.Equals (string.Empty)) {
			str.Append ("&user_id=")
				.Append (userId);
		}
		if (requestParams != null) {
			if (requestObject.requestMethod.Equals ("POST")) {
				requestObject.requestParams = requestParams;
			} else {
				str.Append (requestParams);
			}
		}

		string randomStr = Convert.ToString (UnityEngine.Random.Range (1, 1000000));
		// A null userId is concatenated as an empty string, so anonymous calls are signed with
		// md5(random + secret).
		requestObject.secret = APIManager.Md5 (randomStr + APIManager.secret + userId);
		str.Append ("&sig=").Append (requestObject.secret);
		str.Append ("&r=").Append (randomStr);
		str.Append ("&v=").Append (Constants.APP_VERSION);
		str.Append ("&configVersion=").Append (Constants.CONFIG_VERSION);
		requestObject.requestString = str.ToString ();

		requestRunnable.addRequest (requestObject);
	}

	private void SendRequestAsyncForAds (RequestObject requestObject, string requestParams = null)
	{

		string randomStr = Convert.ToString (UnityEngine.Random.Range (1, 1000000));
		// This signature is stored on the request object but is not added to the URL.
		requestObject.secret = APIManager.Md5 (randomStr + APIManager.secret);
		requestObject.requestString = AdConstants.AD_ROTATOR_SERVER_URL + "t=" + requestObject.command;
		requestObject.requestString += "&market=" + AdConstants.CONFIG_VERSION +
		"&app=" + AdConstants.appName + "&video_ads=" + 1;

		requestRunnable.addRequest (requestObject);
	}

	/// <summary>
	/// Runs on its own thread. It drains the queue, starts each web request asynchronously, then
	/// waits for a pulse from addRequest.
	/// </summary>
	private class RequestRunnable
	{

		private ConcurrentQueue<RequestObject> requestQueue = new ConcurrentQueue<RequestObject> ();
		private bool threadStarted = true;

		public RequestRunnable ()
		{
		}

		public void run ()
		{
			while (threadStarted) {
				// Count is read outside the lock here and read again under the lock before Wait, so
				// a request queued after this loop ends is not left waiting.
				while (requestQueue.Count > 0) {
					try {
						// Queue from manager.network, guarded by the lock in addRequest.
						var requestObject = requestQueue.Dequeue ();

						var request = (HttpWebRequest)WebRequest.Create (requestObject.requestString);
						request.Method = requestObject.requestMethod;
						requestObject.request = request;
						if (requestObject.requestParams != null) {
							// Any form body makes the request go through the request stream first;
							// otherwise it asks for the response directly.
							request.BeginGetRequestStream (new AsyncCallback (GetRequestStreamCallback), requestObject);
						} else {
							request.BeginGetResponse (new AsyncCallback (GetResponseCallback), requestObject);
						}
					} catch (Exception ex) {
						Debug.LogException (ex);
					}
				}
				lock (requestQueue) {
					if (requestQueue.Count == 0) {
						System.Threading.Monitor.Wait (requestQueue);
					}
				}
			}
		}

		/// <summary>
		/// Adds the request.
		/// </summary>
		/// <param name="requestObject">Request object.</param>
		public void addRequest (RequestObject requestObject)
		{
			lock (requestQueue) {
				requestQueue.Enqueue (requestObject);
				System.Threading.Monitor.PulseAll (requestQueue);
			}
		}
	}

	/// <summary>
	/// One request together with its listeners. The events fire on a thread-pool callback thread,
	/// not on Unity's main thread.
	/// </summary>
	public class RequestObject
	{
	
		public string requestMethod = "GET";
		public string requestString;
		public string command;
		public string secret;

		public string requestParams;
		public bool silent;


		public HttpWebRequest request;




		/// <summary>
		/// Occurs when on success.
		/// </summary>
		public event RequestOnSuccess onSuccess;
		/// <summary>
		/// Occurs when on error.
		/// </summary>
		public event RequestOnError onError;



		/// <summary>
		/// Occurs when on get string response.
		/// </summary>
		public event GetStringResponse onGetStringResponse;

		/// <summary>
		/// Actions the on success.
		/// </summary>
		/// <param name="jsonObject">Json object.</param>
		public void OnRequestOnSuccess (object jsonObject)
		{
			if (onSuccess != null) {
				onSuccess (jsonObject);
			}
		}

		/// <summary>
		/// Actions the on error.
		/// </summary>
		/// <param name="errorMessage">Error message.</param>
		public void OnRequestOnError (string errorMessage)
		{
			if (onError != null) {
				onError (errorMessage);
			}

		}

		/// <summary>
		/// Checks the on error.
		/// </summary>
		/// <returns><c>true</c>, if on error was checked, <c>false</c> otherwise.</returns>
		public bool CheckOnError ()
		{
			if (this.onError == null) {
				return false;
			}
			return true;
		}



		/// <summary>
		/// Actions the on get string response.
		/// </summary>
		/// <param name="response">Response.</param>
		public void OnGetStringResponse (string response)
		{
			if (onGetStringResponse != null) {
				onGetStringResponse (response);
			}
		}

		/// <summary>
		/// Removes all request listeners.
		/// </summary>
		public void Reset ()
		{
			onSuccess = null;
		}
	}

	/// <summary>
	/// Gets the string response.
	/// </summary>
	/// <param name="response">Response.</param>
	public delegate void GetStringResponse (string response);

	/// <summary>
	/// Downloads the completed.
	/// </summary>
	public delegate void DownloadCompleted (string path);

	/// <summary>
	/// Writes the post data and begins getting the response.
	/// </summary>
	/// <param name="asynchronousResult">Asynchronous result.</param>
	private static void GetRequestStreamCallback (IAsyncResult asynchronousResult)
	{
		// Failures here are logged and reported through onError.
		RequestObject requestObject = (RequestObject)asynchronousResult.AsyncState;
		try {

			HttpWebRequest request = requestObject.request;

			Byte[] postBytes = Encoding.UTF8.GetBytes (requestObject.requestParams);
			request.ContentType = "application/x-www-form-urlencoded";

			Stream postStream = request.EndGetRequestStream (asynchronousResult);

			// Add the post data to the web request
			postStream.Write (postBytes, 0, postBytes.Length);
			postStream.Close ();
			request.BeginGetResponse (new AsyncCallback (GetResponseCallback), requestObject);
		} catch (Exception ex) {
			Debug.Log (ex.Message + ex.StackTrace);
			requestObject.OnRequestOnError (ex.Message);
		}
	}

	/// <summary>
	/// Gets the async response callback.
	/// </summary>
	/// <param name="asynchronousResult">Asynchronous result.</param>
	private static void GetResponseCallback (IAsyncResult asynchronousResult)
	{
		RequestObject requestObject = (RequestObject)asynchronousResult.AsyncState;
		try {
			HttpWebRequest request = requestObject.request;
			HttpWebResponse httpWebResponse = (HttpWebResponse)request.EndGetResponse (asynchronousResult);

			// 301 and 302 count as success, and their body is parsed like a normal reply.
			if (httpWebResponse.StatusCode == HttpStatusCode.OK || httpWebResponse.StatusCode == HttpStatusCode.MovedPermanently || httpWebResponse.StatusCode == HttpStatusCode.Redirect) {
				Stream responseStream = httpWebResponse.GetResponseStream ();
			
				StreamReader sr = new StreamReader (responseStream);
				string str = sr.ReadToEnd ();
				sr.Close ();
				httpWebResponse.Close ();
				// The raw text goes to listeners before parsing, so they see it even when the JSON
				// is not valid.
				requestObject.OnGetStringResponse (str);
				object jsonObject = Json.Deserialize (str);
				if (jsonObject is IDictionary) {
					var dictionary = (IDictionary)jsonObject;						
					requestObject.OnRequestOnSuccess (dictionary);
				} else {
					// Any reply that is not an object is cast to IList. Scalar JSON or invalid
					// text (null) reaches onSuccess as null or throws and goes to onError.
					var dictionaryList = (IList)jsonObject;						
					requestObject.OnRequestOnSuccess (dictionaryList);
				}
			} else {
				httpWebResponse.Close ();
				requestObject.OnRequestOnError ("Bad response from server..");
			}
		} catch (Exception ex) {
			Debug.Log (ex.Message + ex.StackTrace);
			var webEx = ex as WebException;
			if (webEx != null && webEx.Response != null) {
				webEx.Response.Close ();
			}
			requestObject.OnRequestOnError (ex.Message);
		}
	}

	private struct DownloadData
	{
		public string url;
		public string path;
		public DownloadCompleted downloadCompleted;
	}
}
