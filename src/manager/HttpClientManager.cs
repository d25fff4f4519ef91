using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using MiniJSON;
using loader;
using util;

namespace manager
{
	/// <summary>
	/// Client of the game server: one method a command, a background request thread and a file
	/// download queue that a coroutine drains; there is one shared instance.
	/// Every command goes to Constants.SERVER_URL as t=&lt;method name&gt;&amp;user_id=…, then its
	/// own parameters (named after the method's parameters), then sig, r, v and configVersion.
	/// GET commands carry their parameters in the query, POST commands in a form-encoded body.
	/// Threading: the request thread only does the HTTP work. Callbacks (onSuccess, onError,
	/// onGetStringResponse, download callbacks) are called on the main thread, from coroutines
	/// that GlobalScene starts through Download(), because some callers touch Unity objects
	/// directly in their handlers (LoadingScene.CheckForNewUserSuccess moves the progress bar)
	/// and GlobalScene.RunOnMainThread's list is not safe to fill from another thread. Handlers
	/// that re-post through RunOnMainThread still work; their work runs one frame later.
	/// </summary>
	public class HttpClientManager
	{
		public const string GET = "GET";
		public const string POST = "POST";

		/// <summary>
		/// Milliseconds a command may take before it is reported to onError.
		/// </summary>
		private const int REQUEST_TIMEOUT = 30000;
		private const int CONNECTION_CHECK_TIMEOUT = 3000;

		public delegate void RequestOnSuccess (object jsonObject);
		public delegate void RequestOnError (string errorMessage);
		public delegate void GetStringResponse (string response);
		public delegate void DownloadCompleted (string path);

		/// <summary>
		/// The scene whose coroutines run the downloads and the callbacks; set by GlobalScene.Start.
		/// </summary>
		public GlobalScene globalScene;
		/// <summary>
		/// Server id of the player; sent as user_id and signed into sig. Null until the profile
		/// is loaded.
		/// </summary>
		public string userId;
		/// <summary>
		/// Owner of the cage on screen (the player or a visited friend); getCageInfo and
		/// getResources send it as cageOwnerId.
		/// </summary>
		public string cageOwnerId;
		/// <summary>
		/// The cage on screen; getCageInfo, getResources and the cage-bound commands send it as
		/// userCageId.
		/// </summary>
		public string syncUserCageId;

		private static HttpClientManager instance;

		private RequestRunnable requestRunnable;

		/// <summary>
		/// Filled and drained on the main thread only.
		/// </summary>
		private List<DownloadData> downloadDataList = new List<DownloadData> ();

		private HttpClientManager ()
		{
			requestRunnable = new RequestRunnable ();
			var thread = new Thread (requestRunnable.run);
			thread.IsBackground = true;
			thread.Start ();
		}

		public static HttpClientManager getInstance ()
		{
			if (instance == null) {
				instance = new HttpClientManager ();
			}
			return instance;
		}

		/// <summary>
		/// Stops the request thread; answers still pending for the old instance are dropped.
		/// </summary>
		public static void ClearInstance ()
		{
			if (instance != null) {
				instance.requestRunnable.stop ();
			}
			instance = null;
		}

		#region "Account"

		public void checkForNewUser (RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "checkForNewUser", GET, "deviceId", SystemInfo.deviceUniqueIdentifier);
		}

		public void checkForGoogleConnectedAccount (string googlePlayId, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "checkForGoogleConnectedAccount", GET, "googlePlayId", googlePlayId);
		}

		/// <summary>
		/// A new player is sent with userId null, inviterId "-1" and balances of -1; the server
		/// creates the account and answers with the whole profile.
		/// </summary>
		public void getUserInfo (string userId, string inviterId, string socialId, int coins, int feathers, long experience,
		                         int[] screenSize, string registrationId, string lang, bool newUser, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "getUserInfo", GET, "userId", userId, "inviterId", inviterId, "socialId", socialId,
			                  "coins", coins, "feathers", feathers, "experience", experience, "screenSize", screenSize,
			                  "registrationId", registrationId, "lang", lang, "newUser", newUser,
			                  "deviceId", SystemInfo.deviceUniqueIdentifier);
		}

		public void ConnectGooglePlus (string googlePlayId, string googlePlayName, int force, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "ConnectGooglePlus", POST, "googlePlayId", googlePlayId, "googlePlayName", googlePlayName, "force", force);
		}

		public void UpdateGooglePlusOrFbMap (string socialId, string socialType, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "UpdateGooglePlusOrFbMap", GET, "socialId", socialId, "socialType", socialType);
		}

		public void RenameUser (string name, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "RenameUser", POST, "name", name);
		}

		public void SaveGCMRegistrationId (string provider, string registrationId, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "SaveGCMRegistrationId", POST, "provider", provider, "registrationId", registrationId);
		}

		/// <summary>
		/// json is {"claimed_goals":[goal ids]}.
		/// </summary>
		public void sync (string json, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "sync", POST, "json", json);
		}

		#endregion

		#region "Cages"

		/// <summary>
		/// Resources of the cage named by cageOwnerId and syncUserCageId.
		/// </summary>
		public void getResources (string size, string animQuality, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "getResources", GET, "size", size, "animQuality", animQuality,
			                  "cageOwnerId", cageOwnerId, "userCageId", syncUserCageId);
		}

		public void GetInventoryItems (RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "GetInventoryItems", GET);
		}

		/// <summary>
		/// The cage named by cageOwnerId and syncUserCageId; for a friend the answer also lists the
		/// friend's cages.
		/// </summary>
		public void getCageInfo (RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "getCageInfo", GET, "cageOwnerId", cageOwnerId, "userCageId", syncUserCageId);
		}

		public void SetTheme (string themeId, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "SetTheme", GET, "themeId", themeId, "userCageId", syncUserCageId);
		}

		public void cleanCage (string userCageId, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "cleanCage", GET, "userCageId", userCageId);
		}

		/// <summary>
		/// json is a list of {position, user_item_id, user_cage_id}.
		/// </summary>
		public void setItmesPosition (string json, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "setItmesPosition", POST, "json", json);
		}

		/// <summary>
		/// Sends the counters the client spent or earned since the last sync and the state of the
		/// cage on screen. Null lists are left out.
		/// </summary>
		public void syncCage (int instantGrowFeather, int breedSpeedUpFeather, int eggHatchFeather, int rouletteSpin,
		                      int sendingMoney, int sendingExp, int sendingFeather,
		                      IList feed, IList birds, IList removedGifts, IList claimedGoals, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "syncCage", POST, "userCageId", syncUserCageId,
			                  "instantGrowFeather", instantGrowFeather, "breedSpeedUpFeather", breedSpeedUpFeather,
			                  "eggHatchFeather", eggHatchFeather, "rouletteSpin", rouletteSpin,
			                  "sendingMoney", sendingMoney, "sendingExp", sendingExp, "sendingFeather", sendingFeather,
			                  "feed", feed, "birds", birds, "removedGifts", removedGifts, "claimedGoals", claimedGoals);
		}

		/// <summary>
		/// elixirIds and elixirCounts are JSON arrays of the same length.
		/// </summary>
		public void UpdateUserElixir (string elixirIds, string elixirCounts, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "UpdateUserElixir", POST, "elixirIds", elixirIds, "elixirCounts", elixirCounts);
		}

		public void addCage (int index, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "addCage", GET, "index", index);
		}

		public void SetCageName (string userCageId, string name, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "SetCageName", POST, "userCageId", userCageId, "name", name);
		}

		public void ChangeCagesOrder (int firstUserCageId, int secondUserCageId, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "ChangeCagesOrder", GET, "firstUserCageId", firstUserCageId, "secondUserCageId", secondUserCageId);
		}

		public void setOpenChest (string userCageId, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "setOpenChest", GET, "userCageId", userCageId);
		}

		public void ClaimPearl (string userItemId, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "ClaimPearl", GET, "userItemId", userItemId);
		}

		#endregion

		#region "Birds and items"

		/// <summary>
		/// The bird goes into the cage on screen (syncUserCageId).
		/// </summary>
		public void BuyBirdAsync (string userId, string birdId, string name, int gender, int stage, string size,
		                          string animQuality, int fromOffer, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "BuyBirdAsync", POST, "userId", userId, "birdId", birdId, "name", name,
			                  "gender", gender, "stage", stage, "size", size, "animQuality", animQuality, "fromOffer", fromOffer,
			                  "userCageId", syncUserCageId);
		}

		/// <summary>
		/// The item goes into the cage on screen (syncUserCageId) at position ("dir:1,x:…,y:…,flip:1,zoom:0").
		/// </summary>
		public void BuyItem (string itemId, string position, bool isGift, string size, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "BuyItem", GET, "itemId", itemId, "position", position, "isGift", isGift,
			                  "size", size, "userCageId", syncUserCageId);
		}

		public void BuyTheme (string themeId, string itemType, string size, bool fromOffer, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "BuyTheme", GET, "themeId", themeId, "itemType", itemType, "size", size, "fromOffer", fromOffer);
		}

		public void SellBird (string userBirdId, RequestObject requestObject, bool fromInventory = false)
		{
			SendRequestAsync (requestObject, "SellBird", GET, "userBirdId", userBirdId, "fromInventory", fromInventory);
		}

		public void SellItem (string userItemId, RequestObject requestObject, bool fromInventory)
		{
			SendRequestAsync (requestObject, "SellItem", GET, "userItemId", userItemId, "fromInventory", fromInventory);
		}

		public void SetBirdName (string userBirdId, string name, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "SetBirdName", POST, "userBirdId", userBirdId, "name", name);
		}

		/// <summary>
		/// type is "creature" or "item"; flag 1 puts the object into the inventory, 0 takes it out
		/// into userCageId.
		/// </summary>
		public void SetInventoryFlag (string type, string userObjectId, int flag, string userCageId, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "SetInventoryFlag", GET, "type", type, "userObjectId", userObjectId, "flag", flag, "userCageId", userCageId);
		}

		public void ChangeParrotCage (string userBirdId, string userCageId, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "ChangeParrotCage", GET, "userBirdId", userBirdId, "userCageId", userCageId);
		}

		public void ChangeItemCage (string userItemId, string userCageId, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "ChangeItemCage", GET, "userItemId", userItemId, "userCageId", userCageId);
		}

		public void getBirdResources (string birdId, string specie, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "getBirdResources", GET, "birdId", birdId, "specie", specie);
		}

		/// <summary>
		/// The child goes into the cage on screen (syncUserCageId).
		/// </summary>
		public void BreedBirds (string firstUserBirdId, string secondUserBirdId, string name, string gender, string size,
		                        string animQuality, int breedType, int breedExp, int cageLevel, int elixirId, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "BreedBirds", POST, "firstUserBirdId", firstUserBirdId, "secondUserBirdId", secondUserBirdId,
			                  "name", name, "gender", gender, "size", size, "animQuality", animQuality, "breedType", breedType,
			                  "breedExp", breedExp, "cageLevel", cageLevel, "elixirId", elixirId, "userCageId", syncUserCageId);
		}

		public void GetCrossBreededPets (RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "GetCrossBreededPets", GET);
		}

		#endregion

		#region "Shop, goals, news, offers and purchases"

		public void getShopItems (RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "getShopItems", GET);
		}

		public void UnlockGood (string code, string type, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "UnlockGood", GET, "code", code, "type", type);
		}

		/// <summary>
		/// The answer is a list of goal objects.
		/// </summary>
		public void GetGoals (RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "GetGoals", GET);
		}

		public void GetAchievements (RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "GetAchievements", GET);
		}

		public void GetUserNews (RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "GetUserNews", GET);
		}

		public void SetOfferEndDate (string userOfferId, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "SetOfferEndDate", GET, "userOfferId", userOfferId);
		}

		public void OfferPurchase (string orderId, string offerId, string sku, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "OfferPurchase", GET, "orderId", orderId, "offerId", offerId, "sku", sku);
		}

		/// <summary>
		/// type is "coin" or "feather"; purchaseData and signature are the store's receipt.
		/// </summary>
		public void GoogleCheckoutCallback (string orderId, string type, string sku, long timestamp, string purchaseData,
		                                    string signature, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "GoogleCheckoutCallback", POST, "orderId", orderId, "type", type, "sku", sku,
			                  "timestamp", timestamp, "purchaseData", purchaseData, "signature", signature);
		}

		#endregion

		#region "Friends and gifts"

		public void AddNeighbor (string friendId, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "AddNeighbor", GET, "friendId", friendId);
		}

		public void RemoveNeighbor (string friendId, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "RemoveNeighbor", GET, "friendId", friendId);
		}

		public void AddGiftForFriend (int goodId, string type, string friendId, string basketUserItemId, string message, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "AddGiftForFriend", POST, "goodId", goodId, "type", type, "friendId", friendId,
			                  "basketUserItemId", basketUserItemId, "message", message);
		}

		/// <summary>
		/// toInventory 1 puts a bird into the inventory instead of the cage on screen
		/// (syncUserCageId); claimFeather is the price of an early claim.
		/// </summary>
		public void OpenEasterGift (string giftId, string goodId, string type, string position, bool isGift, string size,
		                            string animQuality, int claimFeather, int toInventory, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "OpenEasterGift", GET, "giftId", giftId, "goodId", goodId, "type", type,
			                  "position", position, "isGift", isGift, "size", size, "animQuality", animQuality,
			                  "claimFeather", claimFeather, "toInventory", toInventory, "userCageId", syncUserCageId);
		}

		public void SellGift (string giftId, int claimEarly, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "SellGift", GET, "giftId", giftId, "claimEarly", claimEarly);
		}

		#endregion

		#region "Clans, chat and inbox"

		/// <summary>
		/// message arrives URL-encoded from the caller and is stored and returned as it is.
		/// </summary>
		public void SendChatMessage (string type, string message, string clanId, string userName, string senderId, string role,
		                             string lastTimeStamp, string extra, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "SendChatMessage", POST, "type", type, "message", message, "clanId", clanId,
			                  "userName", userName, "senderId", senderId, "role", role, "lastTimeStamp", lastTimeStamp, "extra", extra);
		}

		public void PullMessage (string lastTimeStamp, string clanId, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "PullMessage", GET, "lastTimeStamp", lastTimeStamp, "clanId", clanId);
		}

		/// <summary>
		/// name arrives URL-encoded from the caller.
		/// </summary>
		public void SearchClansByName (string name, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "SearchClansByName", GET, "name", name);
		}

		public void AddClanData (string name, string symbolId, string description, string typeId, string requiredLevel, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "AddClanData", POST, "name", name, "symbolId", symbolId, "description", description,
			                  "typeId", typeId, "requiredLevel", requiredLevel);
		}

		public void EditClanData (string clanId, string symbolId, string description, int typeId, string requiredLevel, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "EditClanData", POST, "clanId", clanId, "symbolId", symbolId, "description", description,
			                  "typeId", typeId, "requiredLevel", requiredLevel);
		}

		/// <summary>
		/// invited is "1" when the player accepts an invitation from the inbox.
		/// </summary>
		public void JoinClan (string clanId, string memberId, string firstName, int level, string invited, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "JoinClan", POST, "clanId", clanId, "memberId", memberId, "firstName", firstName,
			                  "level", level, "invited", invited);
		}

		public void LeaveClan (string clanId, string memberId, string firstName, string role, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "LeaveClan", POST, "clanId", clanId, "memberId", memberId, "firstName", firstName, "role", role);
		}

		public void SetRoleInClan (string myId, string targetId, string myName, string targetName, string role, string messageType,
		                           string clanId, string myRole, string lastTimeStamp, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "SetRoleInClan", POST, "myId", myId, "targetId", targetId, "myName", myName,
			                  "targetName", targetName, "role", role, "messageType", messageType, "clanId", clanId,
			                  "myRole", myRole, "lastTimeStamp", lastTimeStamp);
		}

		public void GetClandataAsync (RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "GetClandataAsync", GET);
		}

		/// <summary>
		/// extra and actions are JSON objects kept with the message.
		/// </summary>
		public void SendInboxMessage (string friendId, string senderName, string type, string extra, string actions, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "SendInboxMessage", POST, "friendId", friendId, "senderName", senderName, "type", type,
			                  "extra", extra, "actions", actions);
		}

		public void GetUserMessages (RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "GetUserMessages", GET);
		}

		public void RemoveInboxMessage (string messageId, RequestObject requestObject)
		{
			SendRequestAsync (requestObject, "RemoveInboxMessage", GET, "messageId", messageId);
		}

		#endregion

		#region "Logs and connection"

		/// <summary>
		/// Posts the text to the exception handler; nobody waits for the answer.
		/// </summary>
		public void SendLog (string log)
		{
			var requestObject = new RequestObject ();
			requestObject.command = "SendLog";
			requestObject.requestMethod = POST;
			requestObject.requestString = Constants.EXCEPTION_HANDLING_URL;
			requestObject.requestParams = BuildParams ("user_id", userId, "v", Constants.APP_VERSION, "log", log);
			requestRunnable.addRequest (requestObject);
		}

		public void SendLog (Exception ex)
		{
			SendLog (ex.Message + "\n" + ex.StackTrace);
		}

		/// <summary>
		/// Blocks for at most CONNECTION_CHECK_TIMEOUT; true when the server answers at all, even
		/// with an error status.
		/// </summary>
		public static bool CheckForInternetConnection ()
		{
			try {
				var request = (HttpWebRequest)WebRequest.Create (Constants.SERVER_URL);
				request.Timeout = CONNECTION_CHECK_TIMEOUT;
				request.GetResponse ().Close ();
				return true;
			} catch (WebException ex) {
				if (ex.Response != null) {
					ex.Response.Close ();
					return true;
				}
				return false;
			} catch (Exception) {
				return false;
			}
		}

		#endregion

		#region "Requests"

		/// <summary>
		/// Builds the command's URL (and body for POST) and queues it for the request thread.
		/// parameters are name/value pairs; see BuildParams.
		/// </summary>
		private void SendRequestAsync (RequestObject requestObject, string command, string requestMethod, params object[] parameters)
		{
			requestObject.command = command;
			requestObject.requestMethod = requestMethod;
			string requestParams = BuildParams (parameters);

			StringBuilder str = new StringBuilder ()
				.Append (Constants.SERVER_URL)
				.Append ("t=")
				.Append (command);
			if (!string.IsNullOrEmpty (userId)) {
				str.Append ("&user_id=").Append (Uri.EscapeDataString (userId));
			}
			if (requestMethod.Equals (POST)) {
				requestObject.requestParams = requestParams;
			} else if (requestParams.Length > 0) {
				str.Append ("&").Append (requestParams);
			}

			string randomStr = Convert.ToString (UnityEngine.Random.Range (1, 1000000));
			// A null userId is concatenated as an empty string, as APIManager signs its calls.
			requestObject.secret = APIManager.Md5 (randomStr + APIManager.secret + userId);
			str.Append ("&sig=").Append (requestObject.secret);
			str.Append ("&r=").Append (randomStr);
			str.Append ("&v=").Append (Constants.APP_VERSION);
			str.Append ("&configVersion=").Append (Constants.CONFIG_VERSION);
			requestObject.requestString = str.ToString ();

			requestRunnable.addRequest (requestObject);
		}

		/// <summary>
		/// Form-encodes name/value pairs: null values are left out, bools become 1/0, numbers
		/// are written in decimal, arrays and lists as JSON.
		/// </summary>
		private static string BuildParams (params object[] parameters)
		{
			StringBuilder str = new StringBuilder ();
			for (int i = 0; i + 1 < parameters.Length; i += 2) {
				object value = parameters [i + 1];
				if (value == null) {
					continue;
				}
				string text;
				if (value is bool) {
					text = (bool)value ? "1" : "0";
				} else if (value is string) {
					text = (string)value;
				} else if (value is IEnumerable) {
					text = Json.Serialize (value);
				} else {
					text = Convert.ToString (value, CultureInfo.InvariantCulture);
				}
				if (str.Length > 0) {
					str.Append ("&");
				}
				str.Append (parameters [i]).Append ("=").Append (Uri.EscapeDataString (text));
			}
			return str.ToString ();
		}

		/// <summary>
		/// Main thread: hands each finished request to its listeners, in the order they finished.
		/// </summary>
		private IEnumerator DeliverResponses ()
		{
			while (true) {
				RequestObject requestObject;
				while ((requestObject = requestRunnable.nextResponse ()) != null) {
					Deliver (requestObject);
				}
				yield return null;
			}
		}

		/// <summary>
		/// The raw text goes to onGetStringResponse first; a JSON object or array goes to
		/// onSuccess, anything else and failed requests to onError. An "events" object in the
		/// answer is handed to DataManager.HandleEvents after onSuccess, so a handler that clears
		/// the pending ActionManager counters (syncCage) does it before the balance is applied.
		/// HandleEvents reads the user data and ActionManager, so it is called only in the game
		/// scene.
		/// </summary>
		private void Deliver (RequestObject requestObject)
		{
			object jsonObject = null;
			try {
				if (requestObject.errorMessage != null) {
					requestObject.onError?.Invoke (requestObject.errorMessage);
					return;
				}
				requestObject.onGetStringResponse?.Invoke (requestObject.response);
				jsonObject = Json.Deserialize (requestObject.response);
				if (!(jsonObject is IDictionary) && !(jsonObject is IList)) {
					requestObject.onError?.Invoke ("Bad response from server..");
					return;
				}
				requestObject.onSuccess?.Invoke (jsonObject);
			} catch (Exception ex) {
				Debug.LogException (ex);
				SendLog (ex);
			}
			IDictionary reply = jsonObject as IDictionary;
			if (reply != null && reply.Contains ("events") && reply ["events"] is IDictionary
			    && DataManager.GetInstanse ().scene is GameScene && DataManager.GetInstanse ().userData != null) {
				DataManager.GetInstanse ().HandleEvents ((IDictionary)reply ["events"]);
			}
		}

		/// <summary>
		/// Runs on its own thread: takes one request at a time, waits for its answer (at most
		/// REQUEST_TIMEOUT) and leaves it for DeliverResponses.
		/// </summary>
		private class RequestRunnable
		{
			private Queue<RequestObject> requestQueue = new Queue<RequestObject> ();
			private Queue<RequestObject> responseQueue = new Queue<RequestObject> ();
			private bool threadStarted = true;

			public void run ()
			{
				while (true) {
					RequestObject requestObject;
					lock (requestQueue) {
						while (threadStarted && requestQueue.Count == 0) {
							Monitor.Wait (requestQueue);
						}
						if (!threadStarted) {
							return;
						}
						requestObject = requestQueue.Dequeue ();
					}
					Execute (requestObject);
					lock (responseQueue) {
						responseQueue.Enqueue (requestObject);
					}
				}
			}

			public void addRequest (RequestObject requestObject)
			{
				lock (requestQueue) {
					requestQueue.Enqueue (requestObject);
					Monitor.PulseAll (requestQueue);
				}
			}

			public RequestObject nextResponse ()
			{
				lock (responseQueue) {
					return responseQueue.Count > 0 ? responseQueue.Dequeue () : null;
				}
			}

			public void stop ()
			{
				lock (requestQueue) {
					threadStarted = false;
					Monitor.PulseAll (requestQueue);
				}
			}

			/// <summary>
			/// Fills response, or errorMessage when the server cannot be reached or answers with an
			/// error status.
			/// </summary>
			private static void Execute (RequestObject requestObject)
			{
				try {
					var request = (HttpWebRequest)WebRequest.Create (requestObject.requestString);
					request.Method = requestObject.requestMethod;
					request.Timeout = REQUEST_TIMEOUT;
					request.ReadWriteTimeout = REQUEST_TIMEOUT;
					if (requestObject.requestParams != null) {
						byte[] postBytes = Encoding.UTF8.GetBytes (requestObject.requestParams);
						request.ContentType = "application/x-www-form-urlencoded";
						request.ContentLength = postBytes.Length;
						using (Stream postStream = request.GetRequestStream ()) {
							postStream.Write (postBytes, 0, postBytes.Length);
						}
					}
					using (var response = (HttpWebResponse)request.GetResponse ())
					using (var reader = new StreamReader (response.GetResponseStream (), Encoding.UTF8)) {
						requestObject.response = reader.ReadToEnd ();
					}
				} catch (Exception ex) {
					requestObject.errorMessage = ex.Message;
				}
			}
		}

		/// <summary>
		/// One command together with its listeners. The listeners are public fields, so callers
		/// may add (+=) or replace (=) them; they are called on the main thread.
		/// </summary>
		public class RequestObject
		{
			public string requestMethod = GET;
			public string requestString;
			public string command;
			public string secret;
			/// <summary>
			/// Form body of a POST command.
			/// </summary>
			public string requestParams;
			/// <summary>
			/// Raw answer, set by the request thread.
			/// </summary>
			public string response;
			/// <summary>
			/// Set by the request thread when the command failed.
			/// </summary>
			public string errorMessage;

			public RequestOnSuccess onSuccess;
			public RequestOnError onError;
			public GetStringResponse onGetStringResponse;

			/// <summary>
			/// Removes all request listeners.
			/// </summary>
			public void Reset ()
			{
				onSuccess = null;
				onError = null;
				onGetStringResponse = null;
			}
		}

		#endregion

		#region "Downloads"

		/// <summary>
		/// Queues a file. It is saved as path + "/" + the URL's file name, and png/jpg files are
		/// put into DataLoader.textures under that same key, which is what downloadCompleted gets.
		/// sceneResource files (cage, bird, item and background art and data) are fetched again
		/// every time, so a changed file on the server is picked up; other files (shop, goal and
		/// news icons) are taken from disk when they are already there. Nothing is fetched until
		/// the Download() coroutine runs.
		/// </summary>
		public void Download (string url, string path, bool sceneResource, DownloadCompleted downloadCompleted = null)
		{
			if (string.IsNullOrEmpty (url)) {
				return;
			}
			string fileName = url.Substring (url.LastIndexOf ('/') + 1);
			if (fileName.Length == 0 || fileName == "." || fileName == ".." || fileName.IndexOfAny (Path.GetInvalidFileNameChars ()) >= 0) {
				// Skipped jobs never call their completion callback.
				Debug.Log ("Skipping download with unusable file name: " + url);
				return;
			}
			downloadDataList.Add (new DownloadData {
				url = url,
				path = path,
				fileName = fileName,
				sceneResource = sceneResource,
				downloadCompleted = downloadCompleted
			});
		}

		/// <summary>
		/// Endless coroutine started by GlobalScene.Start. It also starts the coroutine that
		/// delivers the server's answers, then handles one queued file at a time. A job is taken
		/// off the queue only when it is done, so a job cut off by a scene change is done again
		/// by the next scene's coroutine. The callback runs even when the download failed, so a
		/// chain of downloads goes on.
		/// </summary>
		public IEnumerator Download ()
		{
			if (globalScene != null) {
				globalScene.StartCoroutine (DeliverResponses ());
			}
			while (true) {
				if (downloadDataList.Count == 0) {
					yield return null;
					continue;
				}
				DownloadData data = downloadDataList [0];
				string filePath = data.path + "/" + data.fileName;
				bool image = data.fileName.EndsWith ("png") || data.fileName.EndsWith ("jpg") || data.fileName.EndsWith ("jpeg");
				bool fetch = data.sceneResource || !File.Exists (filePath);
				if (fetch || (image && !DataLoader.getInstance ().textures.ContainsKey (filePath))) {
					WWW www = new WWW (fetch ? data.url.Replace (" ", "%20") : "file://" + filePath);
					yield return www;
					Store (www, data.url, filePath, fetch, image);
					www.Dispose ();
				}
				downloadDataList.RemoveAt (0);
				if (data.downloadCompleted != null) {
					try {
						data.downloadCompleted (filePath);
					} catch (Exception ex) {
						Debug.LogException (ex);
					}
				}
			}
		}

		/// <summary>
		/// Writes a fetched file to disk and keeps an image's texture; a failed download leaves
		/// the disk as it was.
		/// </summary>
		private static void Store (WWW www, string url, string filePath, bool fetched, bool image)
		{
			try {
				if (!string.IsNullOrEmpty (www.error)) {
					Debug.Log ("Download failed: " + url + " " + www.error);
					return;
				}
				if (fetched) {
					Directory.CreateDirectory (Path.GetDirectoryName (filePath));
					File.WriteAllBytes (filePath, www.bytes);
				}
				if (image) {
					DataLoader.getInstance ().textures [filePath] = www.textureNonReadable;
				}
			} catch (Exception ex) {
				Debug.LogException (ex);
			}
		}

		private class DownloadData
		{
			public string url;
			public string path;
			public string fileName;
			public bool sceneResource;
			public DownloadCompleted downloadCompleted;
		}

		#endregion
	}
}
