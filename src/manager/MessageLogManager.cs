/*
 * Handles clan messages in the player's inbox: it sends clan invitations, loads incoming messages
 * into inboxMessages, accepts an invitation by joining its clan, and deletes messages. Each server
 * call registers an onSuccess handler that switches to the main thread through the GameScene taken
 * when the singleton was built. Several accept outcomes go on to call RemoveMessage, which deletes
 * the server copy and rebuilds the inbox grid from the remaining list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using System;

namespace manager
{
	public class MessageLogManager
	{
		private static MessageLogManager instance;
		private static GlobalScene.Runnable tz;

		public static readonly string ACTION_ACCEPT = "accept";
		public static readonly string ACTION_REJECT = "reject";


		public static readonly string TYPE_INVITE_TO_CLAN = "invite_to_clan";
		public static readonly string TYPE_KICK_FROM_CLAN = "kick_from_clan";

		/// <summary>
		/// Set once in the constructor. Unlike InventoryManager, GetInstance never refreshes it.
		/// </summary>
		public GameScene scene{ get; set;}

		/// <summary>
		/// Gets each friend id at the time its invitation is sent, before any reply arrives.
		/// Nothing here ever removes an entry.
		/// </summary>
		public List<string> invitedPlayers = new List<string>();
		public IList<data.MessageLogData> inboxMessages = new List<data.MessageLogData>();

		private MessageLogManager ()
		{
			scene = UnityEngine.Camera.main.GetComponent<GameScene> ();
		}

		public static MessageLogManager GetInstance ()
		{
			if (instance == null)
			{
				instance = new MessageLogManager ();
			}
			return instance;
		}

		public static void ClearInstance ()
		{
			instance = null;
		}

		/// <summary>
		/// Serializes the current user's clan id, name, icon, required rating and banned list, plus
		/// the accept and reject action names, into JSON strings. It sends them as an
		/// invite_to_clan message signed with the user's first name. The success handler shows a
		/// toast and hides the loading screen without reading the reply's status.
		/// </summary>
		public void SendInviteToCLubMessage(string friendID)
		{
			IDictionary clanData = new Dictionary<string, object>();
			clanData.Add("clan_id", DataManager.GetInstanse().userData.clanData.clanId);
			clanData.Add("clan_name", DataManager.GetInstanse().userData.clanData.name);
			clanData.Add("icon", DataManager.GetInstanse().userData.clanData.icon);
			clanData.Add("requiredRating", DataManager.GetInstanse().userData.clanData.requiredRating);
			clanData.Add("banned_users", DataManager.GetInstanse().userData.clanData.bannedUsersList);
			
			string clanDataString = Json.Serialize(clanData);
			
			invitedPlayers.Add (friendID);
			IDictionary invatationActions = new Dictionary<string, object>();
			invatationActions.Add("action_1", ACTION_ACCEPT);
			invatationActions.Add("action_2", ACTION_REJECT);

			string invatationActionString = Json.Serialize(invatationActions);

			HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject();
			requestObject.onSuccess += delegate(object jsonObject) 
			{
				scene.RunOnMainThread(delegate{
					util.Util.ShowToastMassage(StringsConstants.success, Color.white, util.Constants.TOAST_TIME_SLOW);
					DialogManager.GetInstance().HideLoadingScreen();
				});
			};

			HttpClientManager.getInstance().SendInboxMessage(friendID, DataManager.GetInstanse().userData.firstName, 
			                                                 MessageLogManager.TYPE_INVITE_TO_CLAN, clanDataString, invatationActionString, requestObject);
		}

		public void GetInboxMessages()
		{
			HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
			requestObject.onSuccess += InboxMessagesSuccess;
			HttpClientManager.getInstance ().GetUserMessages (requestObject);
		}

		/// <summary>
		/// A reply whose status is not "ok" is ignored. Each message in "message_log" becomes a
		/// MessageLogData appended to inboxMessages, which is not cleared first.
		/// </summary>
		public void InboxMessagesSuccess (object json)
		{
			this.scene.RunOnMainThread (delegate {
				IDictionary jsonObject = (IDictionary) json;
				
				if (!jsonObject ["status"].ToString ().Equals ("ok"))
					return;

				IList messageLog = (List<object>) jsonObject ["message_log"];

				// Any message at all turns on the inbox tab's notification dot and the club icon.
				// An empty log leaves both as they were.
				if(messageLog.Count > 0)
				{
					this.scene.clanDialog.inboxToggle.transform.FindChild ("Notification").gameObject.SetActive (true);
					scene.clubInfoSprite.gameObject.SetActive (true);
				}

				for (int i = 0; i < messageLog.Count; i++)
				{
					data.MessageLogData logData = new data.MessageLogData((IDictionary)messageLog[i]);
					this.inboxMessages.Add (logData);
				}			
			});	
		}

		/// <summary>
		/// Sends JoinClan with the clan id from the message plus the user's id, first name and
		/// level. The statuses "ok", "no_clan" and "full_clan" all end by deleting the message.
		/// "low_rating" and "banned_user" only show a toast and keep the message.
		/// </summary>
		public void AcceptInvitation(data.MessageLogData logData)
		{
			DialogManager.GetInstance().HideAlertDialog();
			DialogManager.GetInstance().ShowLoadingScreen();
			
			HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
			requestObject.onSuccess += delegate (object jsonObject) {
				scene.RunOnMainThread (delegate {
					DialogManager.GetInstance().HideLoadingScreen();
					
					IDictionary response = (IDictionary)jsonObject;
					
					if (response["status"].ToString ().Equals ("ok"))
					{
						// When the "clan" key is missing or null, the join still counts: the views
						// update and the message is removed, but the local clan data and role stay
						// unchanged.
						if (response["clan"] !=null)
						{
							DataManager.GetInstanse().userData.clanData = new data.ClanData((IDictionary)response["clan"]);
							DataManager.GetInstanse().userData.clanRole = data.ClanMemberData.ROLE_MEMBER;
						}

						ClanManager.GetInstance().updateClanAndChatViewAfterJoin();
						RemoveMessage(logData);
					}
					else if (response["status"].ToString ().Equals ("no_clan"))
					{
						RemoveMessage(logData);
						util.Util.ShowToastMassage(StringsConstants.NO_CLAN_MESSAGE, Color.white, util.Constants.TOAST_TIME);			
					}
					else if (response["status"].ToString ().Equals ("full_clan"))
					{
						RemoveMessage(logData);
						util.Util.ShowToastMassage(StringsConstants.CLAN_IS_FULL, Color.white, util.Constants.TOAST_TIME);
					}
					else if (response["status"].ToString ().Equals("low_rating"))
					{				
						// The toast fills in the reply's "required_rating" value, or null when
						// that key is absent.
						util.Util.ShowToastMassage(string.Format(StringsConstants.REQUIRED_INVITE_LEVEL,
						                                         util.Util.OptString(response, "required_rating", null)), Color.white, util.Constants.TOAST_TIME_SLOW);
					}
					else if (response["status"].ToString ().Equals("banned_user"))
					{				
						util.Util.ShowToastMassage(StringsConstants.HAVE_BEEN_BANNED, Color.white, util.Constants.TOAST_TIME_SLOW);
					}
				});
			};
			
			HttpClientManager.getInstance().JoinClan(logData.extra.clanId, DataManager.GetInstanse().userData.id, DataManager.GetInstanse().userData.firstName,
			                                         DataManager.GetInstanse().userData.level,"1", requestObject);	
		}

		/// <summary>
		/// Deletes the message on the server. On success it destroys every child of the inbox grid,
		/// then rebuilds the grid only if the message was still in inboxMessages. If the message
		/// was not in the list, the grid is left empty.
		/// </summary>
		public void RemoveMessage(data.MessageLogData data)
		{
			DialogManager.GetInstance().HideAlertDialog();
			DialogManager.GetInstance().ShowLoadingScreen();
			HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
			requestObject.onSuccess += delegate (object jsonObject) {
				scene.RunOnMainThread (delegate {
					DialogManager.GetInstance ().HideLoadingScreen ();

					while (scene.clanDialog.inboxgridView.transform.childCount > 0) {
						NGUITools.Destroy (scene.clanDialog.inboxgridView.transform.GetChild (0).gameObject);
					}
					if (GetInstance ().inboxMessages.Contains (data))
					{
						GetInstance().inboxMessages.Remove(data);
						scene.clanDialog.InitInboxView();
					}
				});
			};
			
			HttpClientManager.getInstance().RemoveInboxMessage(data.id, requestObject);
		}
	}
}
