using System.Collections.Generic;
using UnityEngine;
using data;

/// <summary>
/// Friends window with three tabs: the friends list (ranked, visit and remove), the community
/// (players the player knows from the clan and from gifts but has not added yet, with an add
/// button) and the profile. Only one tab panel is active at a time.
/// </summary>
public class FriendsDialog : Dialog
{
	public enum FriendMode
	{
		friends,
		community,
		profile
	}

	public static FriendsDialog instance;

	public UIButton closeBtn;
	public UIButton friendsTabBtn;
	public UIButton communityTabBtn;
	public UIButton profileTabBtn;
	public GameObject friendsTab;
	public GameObject communityTab;
	public GameObject profileTab;

	public FriendMode CurrentMode { get; private set; }

	public FriendsTab friendsTabScript {
		get { return friendsTab.GetComponent<FriendsTab> (); }
	}

	public FriendsTab communityTabScript {
		get { return communityTab.GetComponent<FriendsTab> (); }
	}

	public ProfileTab profileTabScript {
		get { return profileTab.GetComponent<ProfileTab> (); }
	}

	public override void Show ()
	{
		instance = this;
		base.Show ();
		closeBtn.onClick.Clear ();
		EventDelegate.Add (closeBtn.onClick, Hide);
		friendsTabBtn.onClick.Clear ();
		EventDelegate.Add (friendsTabBtn.onClick, FriendTabSelected);
		communityTabBtn.onClick.Clear ();
		EventDelegate.Add (communityTabBtn.onClick, delegate {
			CommunityTabSelected (null);
		});
		profileTabBtn.onClick.Clear ();
		EventDelegate.Add (profileTabBtn.onClick, ProfileTabSelected);
	}

	private void SelectTab (FriendMode mode)
	{
		CurrentMode = mode;
		friendsTab.SetActive (mode == FriendMode.friends);
		communityTab.SetActive (mode == FriendMode.community);
		profileTab.SetActive (mode == FriendMode.profile);
	}

	public void FriendTabSelected ()
	{
		SelectTab (FriendMode.friends);
		friendsTabScript.InitFriendView (DataManager.GetInstanse ().userData.friendsDataList);
	}

	/// <summary>
	/// Lists the members of the player's clan and the senders of the player's gifts who are not
	/// friends yet; with a name, only players of that name.
	/// </summary>
	public void CommunityTabSelected (string userName)
	{
		SelectTab (FriendMode.community);
		UserData userData = DataManager.GetInstanse ().userData;
		HashSet<string> known = new HashSet<string> ();
		foreach (FriendData friend in userData.friendsDataList) {
			known.Add (friend.Id);
		}
		List<FriendData> players = new List<FriendData> ();
		if (userData.clanData != null) {
			foreach (ClanMemberData member in userData.clanData.getMembersDataList ()) {
				AddPlayer (players, known, userName, member.userId, member.name, member.level, userData.clanData);
			}
		}
		foreach (IList<GiftData> gifts in userData.giftsList.Values) {
			foreach (GiftData gift in gifts) {
				AddPlayer (players, known, userName, gift.SenderId, gift.SenderName, 0, null);
			}
		}

		FriendsTab tab = communityTabScript;
		tab.update = true;
		tab.InitFriendView (players);
		tab.removeFriendsBtn.gameObject.SetActive (false);
		foreach (FriendItem item in tab.gridView.GetComponentsInChildren<FriendItem> ()) {
			item.ChangeToAddBtn ();
		}
	}

	private static void AddPlayer (List<FriendData> players, HashSet<string> known, string userName, string id, string name, int level, ClanData clan)
	{
		if (string.IsNullOrEmpty (id) || known.Contains (id) || (userName != null && !userName.Equals (name))) {
			return;
		}
		known.Add (id);
		FriendData player = new FriendData ();
		player.Id = id;
		player.FirstName = name;
		player.LastName = string.Empty;
		player.Level = level;
		if (clan != null) {
			player.ClubIcon = clan.icon;
			player.ClubName = clan.name;
		}
		players.Add (player);
	}

	public void ProfileTabSelected ()
	{
		SelectTab (FriendMode.profile);
		profileTabScript.UpdateProfile ();
	}
}
