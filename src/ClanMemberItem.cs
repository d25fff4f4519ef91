using UnityEngine;
using data;
using manager;

/// <summary>
/// Row of one clan member. A tap opens the row's action panel (promote, demote, kick, ban) when
/// the player may manage that member; only one panel is open at a time.
/// </summary>
public class ClanMemberItem : MonoBehaviour
{
	public UILabel memberName;
	public UILabel memberRole;
	public UILabel memberLevel;
	public GameObject actionsPanel;
	public UIButton promoteBtn;
	public UIButton demoteBtn;
	public UIButton kickBtn;
	public UIButton banBtn;

	public ClanMemberData memberData;
	private ClanData clanData;

	private static GameObject currentPanel;

	public static void ResetCurrentPanel ()
	{
		if (currentPanel != null) {
			currentPanel.SetActive (false);
			currentPanel = null;
		}
	}

	public void InitMemberItem (ClanMemberData memberData, ClanData clanData)
	{
		this.memberData = memberData;
		this.clanData = clanData;
		memberName.text = memberData.name;
		memberRole.text = memberData.role.Equals (ClanMemberData.ROLE_CO_OWNER) ? StringsConstants.CO_OWNER : memberData.role;
		memberLevel.text = memberData.level.ToString ();
		actionsPanel.SetActive (false);

		UIButton rowBtn = GetComponent<UIButton> ();
		rowBtn.onClick.Clear ();
		EventDelegate.Add (rowBtn.onClick, ShowActions);
		SetAction (promoteBtn, StringsConstants.SURE_TO_PROMOTE, ClanMemberData.ROLE_CO_OWNER, ChatItemData.TYPE_PROMOTE);
		SetAction (demoteBtn, StringsConstants.SURE_TO_DEMOTE, ClanMemberData.ROLE_MEMBER, ChatItemData.TYPE_DEMOTE);
		SetAction (kickBtn, StringsConstants.SURE_TO_KICK_OUT, memberData.role, ClanMemberData.ROLE_KICK);
		SetAction (banBtn, StringsConstants.SURE_TO_BAN, memberData.role, ClanMemberData.ROLE_BAN);
	}

	/// <summary>
	/// Only members of the player's own clan, other than the player, can be managed: the owner
	/// manages everyone, a co-owner only plain members.
	/// </summary>
	private void ShowActions ()
	{
		UserData userData = DataManager.GetInstanse ().userData;
		bool isOwner = ClanManager.GetInstance ().isOwner (clanData);
		bool isMember = memberData.role.Equals (ClanMemberData.ROLE_MEMBER);
		bool canManage = clanData.clanId.Equals (userData.getClanId ()) && !memberData.userId.Equals (userData.id)
			&& (isOwner || (ClanManager.GetInstance ().isCoOwner (clanData) && isMember));
		ResetCurrentPanel ();
		if (!canManage) {
			return;
		}
		promoteBtn.gameObject.SetActive (isOwner && isMember);
		demoteBtn.gameObject.SetActive (isOwner && memberData.role.Equals (ClanMemberData.ROLE_CO_OWNER));
		actionsPanel.SetActive (true);
		currentPanel = actionsPanel;
	}

	private void SetAction (UIButton button, string question, string role, string messageType)
	{
		button.onClick.Clear ();
		EventDelegate.Add (button.onClick, delegate {
			DialogManager.GetInstance ().ShowAlertDialog (null, string.Format (question, memberData.name), StringsConstants.ok, StringsConstants.cancel, false, delegate {
				DialogManager.GetInstance ().HideAlertDialog ();
				DialogManager.GetInstance ().ShowLoadingScreen ();
				ResetCurrentPanel ();
				ClanManager.GetInstance ().promoteOrDemoteUser (clanData, memberData, role, messageType, clanData.clanId);
			}, DialogManager.GetInstance ().HideAlertDialog);
		});
	}
}
