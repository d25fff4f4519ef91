/*
 * Keeps the club chat in memory and in step with the server. A timer set up by
 * SetTimerForEventPooling calls OnPullMesaageHandler, which asks for messages newer than
 * lastTimeStamp, and both pulled and sent replies go through UpdateMessages. UpdateMessages drops
 * messages at or before the stored timestamp, advances it, applies join, leave and club-experience
 * changes to ClanManager, and puts displayable messages at the front of chatItemDataList,
 * replacing older copies with the same id. PreloadMessages fills the list on first load and raises
 * the unread flag when the newest message is later than the user's previous online time.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using data;
using UnityEngine;
using util;

namespace manager
{
    public class ClanChatManager
	{	
		private static ClanChatManager instance;
		
		private List<ChatItemData> chatItemDataList = new List<ChatItemData>();
		/// <summary>
		/// Stamp of the newest handled message as a numeric string, sent with every pull and send;
		/// "0" makes any message of the first batch count as new.
		/// </summary>
		private string lastTimeStamp = "0";
		private string acceptedRevengeRequestMessageId = string.Empty;
		private Timer pullMessageTimer;
		private int recievedMessagesCount;
		private bool isNewMessageRecieved;
		/// <summary>
		/// Static, so it outlives ClearInstance; GetInstance sets it to false only when it creates
		/// a new instance.
		/// </summary>
		private static bool isChatMessageReceived;
		public static bool showDonateDialog = true;
		/// <summary>
		/// Refreshed from the main camera by the methods that send requests; their callbacks and
		/// UpdateMessages use it for main-thread work and the club slider.
		/// </summary>
		public GameScene scene;

		public bool GetIsChatMessageReceived ()
		{
			return isChatMessageReceived;
		}

		public void SetChatMessageReceived (bool value)
		{
			isChatMessageReceived = value;
		}

		public int GetRecievedMessagesCount ()
		{
			return recievedMessagesCount;
		}

		public void SetRecievedMessagesCount (int recievedMessagesCount)
		{
			this.recievedMessagesCount = recievedMessagesCount;
		}

		public bool IsNewMessageRecieved ()
		{
			return isNewMessageRecieved;
		}

		public void SetNewMessageRecieved (bool isNewMessageRecieved)
		{
			this.isNewMessageRecieved = isNewMessageRecieved;
		}

		public string GetLastTimeStamp ()
		{
			return lastTimeStamp;
		}

		public void SetLastTimeStamp (string lastTimeStamp)
		{
			this.lastTimeStamp = lastTimeStamp;
		}

		public List<ChatItemData> GetChatItemDataList ()
		{
			return chatItemDataList;
		}

		public void SsetChatItemDataList (List<ChatItemData> chatItemDataList)
		{
			this.chatItemDataList = chatItemDataList;
		}

		public string GetAcceptedRevengeRequestMessageId ()
		{
			return acceptedRevengeRequestMessageId;
		}

		public void SetAcceptedRevengeRequestMessageId (string acceptedRevengeRequestMessageId)
		{
			this.acceptedRevengeRequestMessageId = acceptedRevengeRequestMessageId;
		}

		/// <summary>
		/// Removes only the first item whose type and id both match; nothing happens when none
		/// does.
		/// </summary>
		public void RemoveChatItemData (string messageId, string type)
		{
			for (int i = 0; i < chatItemDataList.Count; i++) {
				if (chatItemDataList [i].messageType.Equals (type) && chatItemDataList [i].messageId.Equals (messageId)) {
					chatItemDataList.RemoveAt (i);
					break;
				}
			}
		}

		public static ClanChatManager GetInstance ()
		{
			if (instance == null) {
				instance = new ClanChatManager ();
				isChatMessageReceived = false;
			}
			return instance;
		}

		public static void ClearInstance ()
		{
			instance = null;
		}

		/// <summary>
		/// Sends with the current lastTimeStamp and an empty JSON field; an ok reply goes through
		/// UpdateMessages, so the reply's messages are merged the same way pulled ones are.
		/// </summary>
		public void SendChatMessage (string message, string messageType)
		{
			string clubId = DataManager.GetInstanse ().userData.getClanId ();
			string userName = DataManager.GetInstanse ().userData.firstName;
			string userId = DataManager.GetInstanse ().userData.id;
			string role = DataManager.GetInstanse ().userData.clanRole;
			scene = Camera.main.GetComponent<GameScene> ();
			HttpClientManager.RequestObject sendMessageRequest = new HttpClientManager.RequestObject ();
			sendMessageRequest.onSuccess = delegate(object jsonObject) {
				scene.RunOnMainThread (delegate {
					IDictionary data = (IDictionary)jsonObject;
					if (data ["status"].ToString ().Equals ("ok")) {
						UpdateMessages (data, false);
					}
				
				});
			};
			HttpClientManager.getInstance ().SendChatMessage (messageType, Util.UrlEncode (message), clubId, userName, userId, role, lastTimeStamp, string.Empty, sendMessageRequest);
		}

		/// <summary>
		/// Clears the cached chat, disposes any earlier pull timer, and registers a new one with
		/// the configured pullingSeconds that calls OnPullMesaageHandler.
		/// </summary>
		public void SetTimerForEventPooling ()
		{
			GameScene g = Camera.main.GetComponent<GameScene> ();
			chatItemDataList.Clear ();
			int timerPull = DataManager.GetInstanse ().userData.configData.pullingSeconds;
			if (pullMessageTimer != null) {
				pullMessageTimer.Dispose (g);
			}
			pullMessageTimer = new Timer (timerPull, true, true);
			pullMessageTimer.completeTimerHandler += OnPullMesaageHandler;
			g.AddUpdateable (pullMessageTimer);
		}

		/// <summary>
		/// Pulls only while the user belongs to a club and the view mode is the user's own; other
		/// ticks send nothing.
		/// </summary>
		public void OnPullMesaageHandler ()
		{
			if (DataManager.GetInstanse ().userData.clanData != null && Global.currentViewMode == Global.ViewMode.viewModeUser) {
				scene = Camera.main.GetComponent<GameScene> ();
				HttpClientManager.RequestObject pullMessageRequest = new HttpClientManager.RequestObject ();
				pullMessageRequest.onSuccess = delegate(object jsonObject) {
					scene.RunOnMainThread (delegate {
						IDictionary data = (IDictionary)jsonObject;
						if (data ["status"].ToString ().Equals ("ok")) {
							UpdateMessages (data, false);
						}
					
					});
				};
				HttpClientManager.getInstance ().PullMessage (lastTimeStamp, DataManager.GetInstanse ().userData.clanData.clanId, pullMessageRequest);
			}		
		}

		/// <summary>
		/// Walks the response from last entry to first and lets index 0 set the stamp, so the
		/// server list is taken as newest first. With stamp 100 and messages stamped 130, 120, 90
		/// at indices 0 to 2: 90 is skipped, 120 then 130 are handled, and the stamp becomes 130.
		/// </summary>
		public void UpdateMessages (IDictionary response, bool updateUI)
		{
			List<ChatItemData> tempChatItemDataList = new List<ChatItemData> ();
			List<object> messagesList = (List<object>)response ["messages"];

			for (int i = messagesList.Count - 1; i >= 0; i--) {
				IDictionary dataDict = (IDictionary)messagesList [i];
				ChatItemData chatItemData = new ChatItemData (dataDict);
				//если время сообщения старее чем время последней посылки, то сообщение уже отработано
				if (double.Parse (chatItemData.timestamp) <= double.Parse (lastTimeStamp)) {
					continue;
				}
				// Only index 0 moves the stamp; when that message is stale, the stamp stays as it
				// was.
				if (i == 0) {
					lastTimeStamp = chatItemData.timestamp;
				}
				if (chatItemData.messageType.Equals (ChatItemData.TYPE_JOIN)) {
					ClanManager.GetInstance ().addMemberToClan (new ClanMemberData (chatItemData.extraObject));
				}
				if (chatItemData.messageType.Equals (ChatItemData.TYPE_LEAVE)) {
					ClanManager.GetInstance ().removeMemberFromClan (chatItemData.userId);
				} 
				// The experience from the message's extra data changes the club level and
				// refreshes the slider through scene.
				if (chatItemData.messageType.Equals (ChatItemData.TYPE_ADD_CLUB_EXP)) {
					ClanManager.GetInstance ().clanInfo.ChangeClanExpAndLevel (chatItemData.extraObject ["exp"].ToString ());
					scene.SetClubSlider ();
				}
				// Only types accepted by checkMessageType are kept for the chat list.
				if (checkMessageType (chatItemData.messageType)) {
					tempChatItemDataList.Add (chatItemData);
				}
			}
			// Each new item first removes existing items with the same non-empty id, then goes to
			// the front, so a repeated message replaces its older copy and the newest ends up
			// first.
			for (int i = 0; i < tempChatItemDataList.Count; i++) {
				for (int j = 0; j < chatItemDataList.Count; j++) {
					if (!chatItemDataList [j].messageId.Equals (string.Empty) && !tempChatItemDataList [i].messageId.Equals (string.Empty) && chatItemDataList [j].messageId.Equals (tempChatItemDataList [i].messageId)) {
						chatItemDataList.RemoveAt (j);
					}
				}
				chatItemDataList.Insert (0, tempChatItemDataList [i]);
				// Kick, ban, leave, demote and promote changes are applied for each stored
				// message.
				UpdateClanDataByMessage (tempChatItemDataList [i]);
			}
			// The new-message flag and the count describe only this batch, not a running total.
			SetNewMessageRecieved (IsNewMessageRecieved (tempChatItemDataList.Count));
			SetRecievedMessagesCount (tempChatItemDataList.Count);
			// The chat UI is rebuilt when this batch holds displayable messages.
			if (tempChatItemDataList.Count > 0 && Chat.instance != null) {
				Chat.instance.InitChat ();
			}
		}

		/// <summary>
		/// Unregisters the timer from the scene's updates but keeps the reference, so
		/// SetTimerForEventPooling can still dispose it before creating a new one.
		/// </summary>
		public void RemovePullRequests ()
		{
			scene = Camera.main.GetComponent<GameScene> ();
			if (pullMessageTimer != null) {
				scene.RemoveUpdateable (pullMessageTimer);
			}
		}

		/// <summary>
		/// True for any positive count; it also sets the static unread flag when a chat window
		/// exists and is closed.
		/// </summary>
		public bool IsNewMessageRecieved (int messagesCount)
		{
			if (messagesCount > 0) {
				if (Chat.instance != null && !Chat.instance.isOpen) {
					isChatMessageReceived = true;
				}
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Reads the messages in list order, takes the first entry's stamp as the newest, and
		/// appends them, so the list keeps the server's order. clanData is read without a check, so
		/// it must be set before this call.
		/// </summary>
		public void PreloadMessages ()
		{
			scene = Camera.main.GetComponent<GameScene> ();
			HttpClientManager.RequestObject pullMessageRequest = new HttpClientManager.RequestObject ();
			pullMessageRequest.onSuccess = delegate(object jsonObject) {
				scene.RunOnMainThread (delegate {
					IDictionary data = (IDictionary)jsonObject;
					if (data ["status"].ToString ().Equals ("ok")) {
						IList list = (List<object>)data ["messages"];
						for (int i = 0; i < list.Count; i++) {
							IDictionary result = (IDictionary)list [i];
							ChatItemData chatItemData = new ChatItemData (result);
							if (i == 0) {
								lastTimeStamp = chatItemData.timestamp;
							}
							if (checkMessageType (chatItemData.messageType)) {
								chatItemDataList.Add (chatItemData);
							}
						}
						// oldLastOnline and the newest stamp are compared as numbers; a later
						// message marks the chat unread and shows the notification icon unless the
						// chat is open.
						if (double.Parse (DataManager.GetInstanse ().userData.oldLastOnline.ToString ()) < double.Parse (lastTimeStamp)) {
							isChatMessageReceived = true;
							if (!scene.chatScript.isOpen) {
								scene.notificationImage.gameObject.SetActive (true);
							}
						}
					}
				
				});
			};
			HttpClientManager.getInstance ().PullMessage (lastTimeStamp, DataManager.GetInstanse ().userData.clanData.clanId, pullMessageRequest);
		}

		/// <summary>
		/// Leave removes the sender, kick and ban remove the target user, demote and promote set
		/// the target's role; other types change nothing.
		/// </summary>
		public void UpdateClanDataByMessage (ChatItemData chatItemData)
		{
			if (chatItemData.messageType.Equals (ChatItemData.TYPE_LEAVE)) {
				ClanManager.GetInstance ().removeMemberFromClan (chatItemData.userId);
			} else if (chatItemData.messageType.Equals (ChatItemData.TYPE_KICK)) {
				ClanManager.GetInstance ().removeMemberFromClan (chatItemData.targetUserId);
			} else if (chatItemData.messageType.Equals (ChatItemData.TYPE_BAN)) {
				ClanManager.GetInstance ().removeMemberFromClan (chatItemData.targetUserId);
			} else if (chatItemData.messageType.Equals (ChatItemData.TYPE_DEMOTE)) {
				ClanManager.GetInstance ().setMemberRole (chatItemData.targetUserId, ClanMemberData.ROLE_MEMBER);
			} else if (chatItemData.messageType.Equals (ChatItemData.TYPE_PROMOTE)) {
				ClanManager.GetInstance ().setMemberRole (chatItemData.targetUserId, ClanMemberData.ROLE_CO_OWNER);
			}
		}

		public void ShowWarriorsRecievedMessage (ChatItemData chatItemData)
		{
		}

		private string GetAskerNameFromChatMessages ()
		{
			string firstPhraseTypeString = string.Empty;
			return firstPhraseTypeString;
		}

		public void sendClanRevengeResultMessage (string defenderName, string defenderID, int wonPercent, int starCount)
		{
		}

		public void SendShareFightReplayMessage (string fightLogData, string userName, string userId, string clanId, string role)
		{
		}

		/// <summary>
		/// List of types kept for display; the comparison is exact and case-sensitive.
		/// </summary>
		private bool checkMessageType (string messageType)
		{
			if (messageType.Equals (ChatItemData.TYPE_ACCEPT_REVENGE) ||
			    messageType.Equals (ChatItemData.TYPE_ASK_FOR_REVENGE) ||
			    messageType.Equals (ChatItemData.TYPE_ASK_TROOPS) ||
			    messageType.Equals (ChatItemData.TYPE_CLAN_REVENGE_RESULT) ||
			    messageType.Equals (ChatItemData.TYPE_DEMOTE) ||
			    messageType.Equals (ChatItemData.TYPE_DONATE_MONEY) ||
			    messageType.Equals (ChatItemData.TYPE_KICK) ||
				messageType.Equals (ChatItemData.TYPE_BAN) ||
			    messageType.Equals (ChatItemData.TYPE_MESSAGE) ||
			    messageType.Equals (ChatItemData.TYPE_STICKER) ||
			    messageType.Equals (ChatItemData.TYPE_PROMOTE) ||
			    messageType.Equals (ChatItemData.TYPE_SHARE_FIGHT_RESULT)) {
				return true;
			} else {
				return false;
			}
		}
	}
}
