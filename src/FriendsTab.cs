/*
 * Builds and keeps up to date a grid of friend rows, with per-row remove buttons and an add-friend
 * tile. InitFriendView must run first: it caches the grid and data list, then UpdateView destroys
 * the grid's children and creates one row per friend, which UpdateFriendItems fills by matching
 * each row's index to a data index. The shared removeBtnsVisible and update flags decide whether a
 * rebuild happens and whether remove buttons return on the new rows. Each frame, Update locks
 * removal while the cooldown since the last removal is still running.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using manager;
using data;
using util;


public class FriendsTab : MonoBehaviour {
  public GameObject gridView;
  public GameObject friendItemPrefab;
  public GameObject addFriendPrefab;
  private GameObject addFriend;
  private AddFriend addFriendScript;
  private UIGrid uiGrid;
  private IList<GameObject> friendItemList = new List<GameObject> ();
  private FriendItem friendItem;
  private FriendItem userItem;
  public Camera uiCamera;
  /// <summary>
  /// Friend count at the last rebuild; UpdateView compares against it to skip rebuilding when
  /// nothing was added or removed.
  /// </summary>
  private int currentFriedsCount;
  private IList<FriendData> friendsData = new List<FriendData> ();
  public bool removeBtnsVisible;
  /// <summary>
  /// Forces the next UpdateView to rebuild even when the count is unchanged, and lets
  /// ShowRemoveBtns run again while it is set; UpdateView clears it at the end.
  /// </summary>
  public bool update;
  public UIButton removeFriendsBtn;
  public UILabel removeText;

  public void CreateFriendItems (int itemsCount) {
    for (int i = 0; i < itemsCount; i++) {
      friendItemList.Add (NGUITools.AddChild (gridView, friendItemPrefab));
    }

    // With a single entry, the add-friend tile is appended and the remove button is hidden; with
    // any other count, removal is offered.
    if (itemsCount == 1) {
      addFriend = NGUITools.AddChild (gridView, addFriendPrefab);
      addFriendScript = addFriend.GetComponent <AddFriend> ();
      EventDelegate.Add (addFriendScript.addBtn.onClick, AddFriendBtn);
      removeFriendsBtn.gameObject.SetActive (false);
    } else {
      removeFriendsBtn.gameObject.SetActive (true);
    }
    uiGrid.Reposition ();
  }

  public void InitFriendView (IList<FriendData> friendDataList) {
    uiGrid = gridView.GetComponent <UIGrid> ();
    friendsData = friendDataList;
    UpdateView ();

    EventDelegate.Add (removeFriendsBtn.onClick, ShowRemoveBtns);
  }

  public void UpdateView () {
    // Example: 4 rows shown, 4 entries in the list and update false returns at once; deleting one
    // makes the count 3 and forces a rebuild.
    if (currentFriedsCount == friendsData.Count && !update) {
      return;
    }
    currentFriedsCount = friendsData.Count;
    friendItemList.Clear ();
    ClearView ();
    CreateFriendItems (currentFriedsCount);
    UpdateFriendItems ();
    // When DeleteFriend triggered the rebuild, update is still set at this point, so
    // ShowRemoveBtns passes its guard and puts remove buttons on the new rows; update is cleared
    // only afterwards.
    if (removeBtnsVisible) {
      ShowRemoveBtns ();
    }
    update = false;
  }

  public void UpdateFriendItems () {
    for (int i = 0; i < friendItemList.Count; i++) {
      friendItem = friendItemList [i].GetComponent <FriendItem> ();
      FriendData friendData = friendsData [i];
      try {
        friendItem.InitFriendItem (friendData, i);

        friendItem.ChangeToVisitBtn ();
        friendItem.SetVisitedDate ();

        if (friendData.VisitedFlag) {
          friendItem.Visited ();
        } else {
          friendItem.NotVisited ();
        }
        // The row holding the player's own id is kept, so UserRenamed can relabel it without a
        // rebuild.
        if (friendData.Id == DataManager.GetInstanse ().userData.id) {
          userItem = friendItem;
        }
      } catch (Exception e) {
        Debug.Log (e.Message);
        Debug.Log (e.StackTrace);
        throw e;
      }
    }
  }

  public void InitVisitedFriends () {
    for (int i = 0; i < friendItemList.Count; i++) {
      friendItem = friendItemList [i].GetComponent <FriendItem> ();
      friendItem.SetVisitedDate ();
    }
  }

  public void UserRenamed (string newName) {
    if (userItem == null) {
      return;
    }
    userItem.userName.text = newName;
  }

  public void AddFriendBtn () {
    Camera.main.GetComponent <GameScene> ().friendsDialogScript.CommunityTabSelected (null);
  }

  public void AddFriend (FriendData newFriend) {
    // Finds the first position whose level is not above the new friend's, which assumes levels run
    // high to low. Example: levels 10, 7, 3 and a new level 5 give pos 2; a new level 12 gives 0.
    int pos = 0;
    for (int i = 0; i < friendsData.Count; i++) {
      if (newFriend.Level < friendsData [pos].Level) {
        pos++;
      } else {
        break;
      }
    }
    // The position is computed over friendsData, but the insert goes into the user data's
    // friendsDataList; nothing here rebuilds the view.
    DataManager.GetInstanse ().userData.friendsDataList.Insert (pos, newFriend);
  }

  public void DeleteFriend (FriendData delFriend) {
    friendsData.Remove (delFriend);
    update = true;
    UpdateView ();
  }

  public void ClearView () {
    while (gridView.transform.childCount > 0) {
      NGUITools.Destroy (gridView.transform.GetChild (0).gameObject);
    }
  }

  public void ShowRemoveBtns () {
    if (removeBtnsVisible && !update) {
      return;
    }
    for (int i = 0; i < friendItemList.Count; i++) {
      // The player's own row never gets a remove button.
      if (friendsData [i].Id == DataManager.GetInstanse ().userData.id) {
        continue;
      }
      friendItemList [i].GetComponent <FriendItem> ().ShowBtnRemove ();
    }
    removeBtnsVisible = true;
  }

  public void HideRemoveBtns () {
    for (int i = 0; i < friendItemList.Count; i++) {
      friendItemList [i].GetComponent <FriendItem> ().HideBtnRemove ();
    }
    removeBtnsVisible = false;
  }

  // Use this for initialization
  void Start () {

  }

  // Update is called once per frame
  void Update () {
    // Removal is locked while a last-removal time is stored and less than removeFriendDelay has
    // passed in server time.
    if ((manager.PreferenceManager.getInstance().GetLastRemovedTime() > 0) &&
        (DataManager.GetInstanse().userData.serverTime - manager.PreferenceManager.getInstance().GetLastRemovedTime() <
         DataManager.GetInstanse().userData.configData.removeFriendDelay)) {
      removeFriendsBtn.enabled = false;
      HideRemoveBtns();
      removeText.gameObject.SetActive(true);
      // Remaining time is the delay minus the elapsed time. Example: delay 3600, last removal 1000
      // and server time 1600 give 3600 - 1600 + 1000 = 3000.
      removeText.text = string.Format(StringsConstants.AVAILABLE_IN, Util.convertTimeInSecondsToString(
          DataManager.GetInstanse().userData.configData.removeFriendDelay -
          DataManager.GetInstanse().userData.serverTime +
          manager.PreferenceManager.getInstance().GetLastRemovedTime()));
    } else {
      removeFriendsBtn.enabled = true;
      removeText.gameObject.SetActive(false);
    }
  }

  public void EnableTouches () {
    // Every collider under the input controller's UI panel is disabled first. The open friends
    // dialog's colliders and this tab's colliders are then turned back on, so only those stay
    // touchable. The order matters because the later loops undo the first.
    BoxCollider[] colliders = InputController.GetInstance ().uiPanel.GetComponentsInChildren <BoxCollider> ();
    for (int i = 0; i < colliders.Length; i++) {
      colliders [i].enabled = false;
    }

    if (FriendsDialog.instance != null && FriendsDialog.instance.IsOpen) {
      colliders = FriendsDialog.instance.GetComponentsInChildren <BoxCollider> ();
      for (int i = 0; i < colliders.Length; i++) {
        colliders [i].enabled = true;
      }
    }

    colliders = gameObject.GetComponentsInChildren <BoxCollider> ();
    for (int i = 0; i < colliders.Length; i++) {
      colliders [i].enabled = true;
    }
  }
}
