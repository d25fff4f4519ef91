/*
 * Drives one row of the friends dialog for a friend or community user. It builds the row from
 * FriendData and switches its action button between ADD and VISIT. It also runs add, remove, visit
 * and club-invite actions, opening confirmations through DialogManager and server calls through
 * HttpClientManager. Server success callbacks are moved onto the main thread through GameScene
 * before they touch the UI. PreferenceManager keeps a per-friend visit stamp and a count of
 * removals, which together produce a visited flag lasting up to 12 hours and a limit on removals
 * followed by a cooldown.
 */
using System;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using data;

using manager;

using util;

public class FriendItem : MonoBehaviour
{
	
	/// <summary>
	/// Assigned in Start. Handlers that use it need Start to have run, whereas InitFriendItem reads
	/// Camera.main directly.
	/// </summary>
	private GameScene gameScene;

	private FriendData friendData;

	public GameObject visitedFlag;

	public UISprite background;

	public GameObject removeBtn;

	public UIButton visitBtn;

	public UIButton inviteBtn;

	public UISprite btnSprite;

	public UITexture friendPic;

	public UILabel userName;

	public UILabel level;

	public UILabel btnText;

	public UILabel index;

	public UISprite indexBg;

	public UISprite clubIcon;

	public UILabel clubName;

	public GameObject clubInfo;

	/// <summary>
	/// Static, so a single panel reference is shared across all rows; ResetCurrentPanel hides it.
	/// </summary>
	private static GameObject currentPanel;

	
	void Start ()
	{
		gameScene = Camera.main.GetComponent<GameScene> ();

	}

	private void OnLongTouch ()
	{
	}
	
	public void InitFriendItem (FriendData friendData, int index)
	{
		this.friendData = friendData;
		// The local user's own row shows "You" and blank button text.
		if (friendData.Id.Equals (DataManager.GetInstanse ().userData.id)) {
            userName.text = "You";
			btnText.text = string.Empty;
		} else {
			userName.text = friendData.FirstName;
		}
		// Friends mode shows a 1-based rank, so index 0 displays "1". Other modes show club info
		// instead.
		if (Camera.main.GetComponent<GameScene> ().friendsDialogScript.CurrentMode == FriendsDialog.FriendMode.friends) {
			this.index.text = (index + 1).ToString ();
			indexBg.gameObject.SetActive (true);
		} else {
			this.index.text = string.Empty;
			indexBg.gameObject.SetActive (false);
			InitClub ();
		}
		InitInviteButton ();
		level.text = string.Format (StringsConstants.FRIEND_LEVEL, friendData.Level);
		// A row-click listener is added only for other users in friends mode; it reveals the
		// remove button.
		if (!friendData.Id.Equals (DataManager.GetInstanse ().userData.id) && Camera.main.GetComponent<GameScene> ().friendsDialogScript.CurrentMode == FriendsDialog.FriendMode.friends) {
			EventDelegate.Add (this.GetComponent<UIButton> ().onClick, InitMemberItemListener);
		}
	}
	
	public void InitClub ()
	{
		if (friendData.ClubIcon != null && friendData.ClubName != null) {
			clubInfo.SetActive (true);
			clubIcon.spriteName = friendData.ClubIcon;
			clubName.text = friendData.ClubName;
		}
	}
	
	public void InitInviteButton ()
	{
		// Invite is offered only when the local user has a clan, the row is someone else, and that
		// person has no club.
		if (IsFriendInClan () == false && !friendData.Id.Equals (DataManager.GetInstanse ().userData.id) && DataManager.GetInstanse ().userData.clanData != null) {
			inviteBtn.gameObject.SetActive (true);
		} else {
			inviteBtn.gameObject.SetActive (false);
		}
	}
	
	public bool IsFriendInClan ()
	{
		// Membership is inferred from both club icon and club name being present.
		if (friendData.ClubIcon != null && friendData.ClubName != null) {
			return true;
		}
		return false;
	}
	
	public void ShowFriendClub ()
	{
		gameScene.friendsDialogScript.Hide ();
		gameScene.initClanDialog (friendData.ClubName);
	}
	
	public void InitMemberItemListener ()
	{
		ResetCurrentPanel ();
		removeBtn.gameObject.SetActive (true);
	}
	
	public static void ResetCurrentPanel ()
	{
		if (currentPanel != null) {
			currentPanel.SetActive (false);
		}
	}
	
	public void ChangeToAddBtn ()
	{
		btnSprite.spriteName = "blue_btn";
        btnText.text = "ADD";
		// The click list is cleared before adding a handler, so the button runs only AddUser and
		// not an earlier VisitUser.
		visitBtn.onClick.Clear ();
		EventDelegate.Add (visitBtn.onClick, AddUser);
	}
	
	public void ChangeToVisitBtn ()
	{
		if (friendData != null && friendData.Id.Equals (DataManager.GetInstanse ().userData.id)) {
            // The own row hides the button through alpha rather than deactivating it.
            btnSprite.alpha  = 0;
		} else {
			btnSprite.spriteName = "btn_green_normal";
			btnText.text = "VISIT";
			visitBtn.onClick.Clear ();
			EventDelegate.Add (visitBtn.onClick, VisitUser);
		}
	}
	
	public void AddUser ()
	{
		// Blocks the request when the friends list count minus one reaches the limit. For example,
		// with a limit of 50, a count of 51 gives 50 >= 50 and shows the toast.
		if (DataManager.GetInstanse ().userData.friendsDataList.Count - 1 >= Constants.FRIENDS_LIMIT) {
			Util.ShowToastMassage (string.Format (StringsConstants.friendsLimit), Color.white, Constants.TOAST_TIME);
			return;
		}
		DialogManager.GetInstance ().ShowLoadingScreen ();
		HttpClientManager.RequestObject request = new HttpClientManager.RequestObject ();
		request.onSuccess += AddUserSuccess;
		HttpClientManager.getInstance ().AddNeighbor (friendData.Id + "", request);
	}
	
	public void AddUserSuccess (object jsonObject)
	{
		// The HTTP callback is run through GameScene on the main thread because SetFriendItem
		// changes UI objects.
		gameScene.RunOnMainThread (delegate() {
			SetFriendItem (jsonObject);
		});
	}
	
	public void SetFriendItem (object jsonObject)
	{
		IDictionary json = (IDictionary)jsonObject;
		// Expects a dictionary with a "neighbor" entry and replaces friendData with the server's
		// version before the row is re-pointed to VISIT.
		IDictionary friendDataJson = (IDictionary)json ["neighbor"];
		friendData = new FriendData (friendDataJson);
		gameScene.friendsDialogScript.friendsTabScript.AddFriend (friendData);
		GoalManager.getInstance ().HandleGoal (GoalData.TYPE_HAVE_X_FRIEND);
		ChangeToVisitBtn ();
		DialogManager.GetInstance ().HideLoadingScreen ();
		gameScene.friendsDialogScript.communityTabScript.EnableTouches ();
	}
	
	public void ShowBtnRemove ()
	{
		removeBtn.SetActive (true);
	}
	
	public void HideBtnRemove ()
	{
		removeBtn.SetActive (false);
	}
	
	public void Visited ()
	{
		visitedFlag.SetActive (true);
	}
	
	public void InviteToClub ()
	{
		DialogManager.GetInstance ().ShowAlertDialog (null,
                                              string.Format (StringsConstants.SURE_TO_INVITE, friendData.FirstName),
                                              StringsConstants.ok,
                                              StringsConstants.cancel, false, InitInvite, Cancel);
	}

	public void InitInvite()
	{
		// The invite button is hidden before the message is sent, so the same friend cannot be
		// invited twice from this row.
		inviteBtn.gameObject.SetActive (false);
		DialogManager.GetInstance ().HideAlertDialog ();
		DialogManager.GetInstance().ShowLoadingScreen();
		MessageLogManager.GetInstance ().SendInviteToCLubMessage (friendData.Id);
	}
	
	public void SetVisitedDate ()
	{
		// The stamp is "day-hour-year" as written by VisitUser; an empty string means not visited.
		string str = PreferenceManager.getInstance ().GetVisitedFriend (friendData.Id);
		if (!str.Equals (string.Empty)) {
			int day = 0;
			int hour = 0;
			int HOURS = 12;
            int year = 2016;
			string[] str_arr = str.Split (new char[] { '-' });
			if (str_arr.Length != 0 && !str_arr [0].Equals (string.Empty)) {
				day = int.Parse (str_arr [0]);
				hour = int.Parse (str_arr [1]);
				// Older stamps with only two parts fall back to the fixed default year.
				if (str_arr.Length>2) {
					year = int.Parse (str_arr [2]);
				}
			}
			int curDay = DateTime.Now.DayOfYear;
			int curHour = DateTime.Now.Hour;
			int curYear = DateTime.Now.Year;
			// The flag expires on a later year, a later day, or an hour difference of 12 or more,
			// and the stamp is then cleared. For example, a visit at day 100 hour 9 expires by
			// hour 22 the same day but still holds at hour 15.
			if (curYear>year || curDay > day || Mathf.Abs (curHour - hour) >= HOURS) {
				PreferenceManager.getInstance ().SetVisitedFriend (friendData.Id, string.Empty);
				friendData.VisitedFlag = false;
			} else {
				friendData.VisitedFlag = true;
			}
		} else {
			friendData.VisitedFlag = false;
		}
	}
	
	public void NotVisited ()
	{
		visitedFlag.SetActive (false);
	}
	
	public bool CheckCanRemvoe ()
	{
		long unixTime = DataManager.GetInstanse ().userData.serverTime;
		long removeDelay = DataManager.GetInstanse ().userData.configData.removeFriendDelay;
		int heartsCout = PreferenceManager.getInstance ().GetRemovedFriendsCount ();
		long lastHeartTaken = PreferenceManager.getInstance ().GetLastRemovedTime ();
		// Removal is allowed while the count stays below the limit. Once it reaches the limit and
		// the delay has passed since the recorded time, the counters are reset but this call still
		// returns false, so removal is allowed from the next call.
		if (heartsCout < DataManager.GetInstanse ().userData.configData.removeFriendLimit) {
			return true;
		}
		if ((lastHeartTaken > 0) && (unixTime - lastHeartTaken) > removeDelay) {
			PreferenceManager.getInstance ().SetRemovedFriendsCount (0);
			PreferenceManager.getInstance ().SetLastRemovedTime (0);
		}
		return false;
	}
	
	public void RemoveUser ()
	{
		if (CheckCanRemvoe ()) {
			DialogManager.GetInstance ().ShowAlertDialog (null,
                                              string.Format (StringsConstants.removeFriend, friendData.FirstName),
                                              StringsConstants.ok,
                                              StringsConstants.cancel, false, InitRemoveUser, Cancel);
		}
	}
	
	public void InitRemoveUser ()
	{
		DialogManager.GetInstance ().HideAlertDialog ();
		DialogManager.GetInstance ().ShowLoadingScreen ();
		HttpClientManager.RequestObject request = new HttpClientManager.RequestObject ();
		request.onSuccess += RemoveUserSuccess;
		HttpClientManager.getInstance ().RemoveNeighbor (friendData.Id, request);
	}
	
	public void Cancel ()
	{
		DialogManager.GetInstance ().HideAlertDialog ();
	}
	
	public void RemoveUserSuccess (object jsonObject)
	{
		gameScene.RunOnMainThread (delegate() {
			DeleteFriendItem (jsonObject);
		});
	}
	
	public void DeleteFriendItem (object jsonObject)
	{
		gameScene.friendsDialogScript.friendsTabScript.DeleteFriend (friendData);
		PreferenceManager.getInstance ().SetRemovedFriendsCount (PreferenceManager.getInstance ().GetRemovedFriendsCount () + 1);
		// The time is recorded only when the count lands exactly on the limit, which starts the
		// cooldown that CheckCanRemvoe measures.
		if (PreferenceManager.getInstance ().GetRemovedFriendsCount () == DataManager.GetInstanse ().userData.configData.removeFriendLimit) {
			PreferenceManager.getInstance ().SetLastRemovedTime (DataManager.GetInstanse ().userData.serverTime);
		}
		DialogManager.GetInstance ().HideLoadingScreen ();
	}
	
	public void VisitUser ()
	{
		gameScene.friendsDialogScript.Hide ();
		// A first visit marks the friend and asks the friends tab to refresh. An existing stamp is
		// not overwritten, so the 12-hour window in SetVisitedDate counts from the first visit.
		if (!friendData.Id.Equals (DataManager.GetInstanse ().userData.id) && !friendData.VisitedFlag) {
			friendData.VisitedFlag = true;
			gameScene.friendsDialogScript.friendsTabScript.update = true;
			if (PreferenceManager.getInstance ().GetVisitedFriend (friendData.Id) == string.Empty) {
				PreferenceManager.getInstance ().SetVisitedFriend (friendData.Id, DateTime.Today.DayOfYear + "-" + DateTime.Now.Hour + "-" + DateTime.Today.Year);
			}
		}
		// The own row goes home; a friend with no cages opens with a null cage id, otherwise with
		// the first cage's id.
		if (friendData.Id.Equals (DataManager.GetInstanse ().userData.id)) {
			gameScene.HomeBtnPressed ();
		} else if (friendData.Cages == null) {
			gameScene.setCage (friendData, null);
		} else {
			gameScene.setCage (friendData, friendData.Cages [0].userCageId);
		}
		try {
			if (!friendData.Id.Equals (DataManager.GetInstanse ().userData.id)) {
			}   
        } catch (Exception e) {
			Debug.Log (e.Message);
			Debug.Log (e.StackTrace);
			throw e;
		}
	}
}
