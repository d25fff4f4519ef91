using System.Collections.Generic;
using UnityEngine;
using data;
using manager;
using util;

/// <summary>
/// Clan info panel of the clan dialog: name, flag, level and exp, the member list, and the join,
/// leave, edit and boosts buttons. Joining, leaving and member roles go through ClanManager,
/// which updates this panel when the server answers.
/// </summary>
public class ClanInfo : MonoBehaviour
{
	public UILabel clanNameLABEL;
	public UILabel clanDescription;
	public UILabel clanLevelLabel;
	public UILabel clanExpLabel;
	public UILabel clanAccessLabel;
	public UILabel membersCountLabel;
	public UISprite clanIcon;
	public UIGrid membersListGrid;
	public GameObject membersListPanel;
	public GameObject memberItemPrefab;
	public UIButton joinBtn;
	public UIButton leaveBtn;
	public UIButton editBtn;
	public UIButton boostBtn;
	public UIButton backBtn;

	private ClanData clanData;
	private bool fromSearch;
	private List<ClanMemberItem> memberItems = new List<ClanMemberItem> ();

	/// <summary>
	/// fromSearch makes Back return to the search results instead of the join list; showActions
	/// offers join, leave and edit as the player's membership allows.
	/// </summary>
	public void InitClanInfo (ClanData clanData, bool fromSearch, bool showActions)
	{
		this.clanData = clanData;
		this.fromSearch = fromSearch;
		UserData userData = DataManager.GetInstanse ().userData;
		bool isMine = clanData.clanId.Equals (userData.getClanId ());

		clanNameLABEL.text = clanData.name;
		clanDescription.text = clanData.description;
		clanIcon.spriteName = clanData.icon;
		clanAccessLabel.text = clanData.getClanAccessability ();
		ShowLevel ();

		joinBtn.gameObject.SetActive (showActions && userData.clanData == null && clanData.clanTypeId == ClanData.TYPE_OPEN);
		leaveBtn.gameObject.SetActive (showActions && isMine);
		editBtn.gameObject.SetActive (showActions && isMine && ClanManager.GetInstance ().isOwner (clanData));
		boostBtn.gameObject.SetActive (isMine);
		backBtn.gameObject.SetActive (!isMine);
		SetClick (joinBtn, Join);
		SetClick (leaveBtn, Leave);
		SetClick (editBtn, delegate {
			ClanDialog.instance.CreateClanTabSelected (true);
		});
		SetClick (boostBtn, ShowBoosts);
		SetClick (backBtn, delegate {
			if (this.fromSearch) {
				ClanDialog.instance.ActivateSearchView ();
			} else {
				ClanDialog.instance.ActivateJoinView (false);
			}
		});

		ClanMemberItem.ResetCurrentPanel ();
		foreach (ClanMemberItem item in memberItems) {
			NGUITools.Destroy (item.gameObject);
		}
		memberItems.Clear ();
		foreach (ClanMemberData member in clanData.getMembersDataList ()) {
			AddMemberItem (member);
		}
	}

	private static void SetClick (UIButton button, EventDelegate.Callback callback)
	{
		button.onClick.Clear ();
		EventDelegate.Add (button.onClick, callback);
	}

	private void ShowLevel ()
	{
		clanLevelLabel.text = string.Format (StringsConstants.CLAN_LEVEL, clanData.clanLevel);
		clanExpLabel.text = string.Format (StringsConstants.CLUB_EXP, clanData.clanExp);
	}

	private void ShowMembersCount ()
	{
		membersCountLabel.text = clanData.getMembersDataList ().Count + "/" + DataManager.GetInstanse ().userData.configData.maxMembersInClan;
	}

	/// <summary>
	/// Adds a row for the member, replacing a row of the same user; nothing before a clan is shown.
	/// </summary>
	public void AddMemberItem (ClanMemberData member)
	{
		if (clanData == null) {
			return;
		}
		RemoveMemberItem (member);
		ClanMemberItem item = NGUITools.AddChild (membersListGrid.gameObject, memberItemPrefab).GetComponent<ClanMemberItem> ();
		item.InitMemberItem (member, clanData);
		memberItems.Add (item);
		membersListGrid.Reposition ();
		ShowMembersCount ();
	}

	public void RemoveMemberItem (ClanMemberData member)
	{
		ClanMemberItem item = FindItem (member.userId);
		if (item != null) {
			memberItems.Remove (item);
			NGUITools.Destroy (item.gameObject);
			membersListGrid.Reposition ();
		}
		if (clanData != null) {
			ShowMembersCount ();
		}
	}

	public void UpdateItemRole (ClanMemberData member)
	{
		ClanMemberItem item = FindItem (member.userId);
		if (item != null) {
			item.InitMemberItem (member, clanData);
		}
	}

	private ClanMemberItem FindItem (string userId)
	{
		return memberItems.Find (item => item.memberData.userId.Equals (userId));
	}

	/// <summary>
	/// Club exp reported in the chat is added to the player's clan; the clan reaches the highest
	/// level whose exp range has begun.
	/// </summary>
	public void ChangeClanExpAndLevel (string exp)
	{
		ClanData myClan = DataManager.GetInstanse ().userData.clanData;
		if (myClan == null) {
			return;
		}
		myClan.clanExp += int.Parse (exp);
		foreach (ClanLevelData levelData in DataManager.GetInstanse ().userData.clanLevelDataList) {
			if (myClan.clanExp >= levelData.MinExp && levelData.Level > myClan.clanLevel) {
				myClan.clanLevel = levelData.Level;
			}
		}
		if (clanData != null && clanData.clanId.Equals (myClan.clanId)) {
			clanData.clanExp = myClan.clanExp;
			clanData.clanLevel = myClan.clanLevel;
			ShowLevel ();
		}
	}

	private void Join ()
	{
		DialogManager.GetInstance ().ShowAlertDialog (null, StringsConstants.JOIN_CLAN_TITLE, StringsConstants.ok, StringsConstants.cancel, false, delegate {
			DialogManager.GetInstance ().HideAlertDialog ();
			ClanManager.GetInstance ().joinClan (clanData);
		}, DialogManager.GetInstance ().HideAlertDialog);
	}

	/// <summary>
	/// An owner cannot leave while other members remain.
	/// </summary>
	private void Leave ()
	{
		if (ClanManager.GetInstance ().isOwner (clanData) && clanData.getMembersDataList ().Count > 1) {
			Util.ShowToastMassage (StringsConstants.CANT_LEAVE_MESSAGE, Color.white, Constants.TOAST_TIME_SLOW);
			return;
		}
		DialogManager.GetInstance ().ShowAlertDialog (null, StringsConstants.LEAVE_CLAN_TITLE, StringsConstants.ok, StringsConstants.cancel, false, delegate {
			DialogManager.GetInstance ().HideAlertDialog ();
			DialogManager.GetInstance ().ShowLoadingScreen ();
			ClanManager.GetInstance ().leaveClan (clanData);
		}, DialogManager.GetInstance ().HideAlertDialog);
	}

	private void ShowBoosts ()
	{
		ClanDialog dialog = ClanDialog.instance;
		dialog.clanInfoPanel.SetActive (false);
		dialog.clanBoostView.SetActive (true);
		BoostInfo boostInfo = dialog.clanBoostView.GetComponent<BoostInfo> ();
		boostInfo.InitBoostInfoDialog (DataManager.GetInstanse ().userData.clanLevelDataList, clanData.clanLevel);
		SetClick (boostInfo.backBtn, delegate {
			dialog.clanBoostView.SetActive (false);
			dialog.clanInfoPanel.SetActive (true);
		});
	}
}
