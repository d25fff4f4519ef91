using UnityEngine;
using System.Collections;
using data;
using manager;
using System;
using util;

public class Rename : Dialog
{	
	private GameScene gameScene;
	//new name for user
	private string curName;
	//reference to friend dialog user name label
	private UILabel userName;
	public UIInput input;

    private bool isClicked; 
	// Use this for initialization
    void Start ()
    {
        gameScene = Camera.main.GetComponent<GameScene>(); 
		// Keeps the profile label so the new name shows without reopening the tab.
		userName = gameScene.friendsDialogScript.profileTabScript.userName;
		input.isSelected = false;
    }

	public override void Show(){
		base.Show(); 
		input.value = string.Empty;
	}

	//user pressed "SET" button
	public void RenameUser()
	{
		curName = input.value;
		// The loading screen stays until the reply; a failed request hides it.
		DialogManager.GetInstance().ShowLoadingScreen();
				HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject();
		requestObject.onSuccess += HandleSetUserName;
		requestObject.onError += delegate(string errorMessage) { DialogManager.GetInstance().HideLoadingScreen(); };
		HttpClientManager.getInstance().RenameUser(curName, requestObject);
	}

    private void HandleSetUserName(object jsonObject) { 
        //the response returns as thread, we must implement abstraction to return this functionality to main thread
        gameScene.RunOnMainThread( () => SetUserNameSuccess(jsonObject)); 
    }
	
	//on Success callback
	public void SetUserNameSuccess (object obj)
	{	
		string newName = Util.OptString((System.Collections.IDictionary)obj, "name",string.Empty);
		// A returned name equal to the current first name is treated as a failed rename.
		if(newName.Equals(DataManager.GetInstanse().userData.firstName))
		{
			DialogManager.GetInstance().HideLoadingScreen();
			Util.ShowToastMassage(StringsConstants.userRenameFailed,Color.white,Constants.TOAST_TIME);
		}
		else
		{
			DialogManager.GetInstance().HideLoadingScreen();
			DataManager.GetInstanse().userData.firstName = curName;
			DataManager.GetInstanse().userData.userFriendData.FirstName = curName;
			userName.text = curName;
			gameScene.friendsDialogScript.friendsTabScript.UserRenamed(curName);
			Util.ShowToastMassage(StringsConstants.userRenameSuccess,Color.white,Constants.TOAST_TIME);
			PreferenceManager.getInstance().SetHasName(true);

			// Opens the friends dialog on the friend tab if it was closed, so the player sees the
			// change.
			if (!gameScene.friendsDialogScript.IsOpen) {
				gameScene.friendsDialogScript.Show ();
				gameScene.friendsDialogScript.FriendTabSelected();
			}
			Hide();
		}
	}

	public override void Hide(){
		base.Hide();
	}
}
