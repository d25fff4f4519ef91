/*
 * Profile tab. Start wires the rename button, hides the Facebook button once a Facebook id exists,
 * and hides Google sign-in on the Amazon config. It shows a red login prompt for users without
 * Facebook who haven't seen the Google Plus connect dialog. The sign-in and sign-out switches swap
 * the Google buttons and, for users without Facebook, show red progress text or green saved text.
 * UpdateProfile fills the name and level, then EnableTouches limits input to this tab and an open
 * friends dialog.
 */
using UnityEngine;
using data;
using manager;
using util;

public class ProfileTab : MonoBehaviour
{
	private GameScene gameScene;

	public UITexture picture;
	public UILabel userName;
	public UILabel level;
	public Camera uiCamera;
	public GameObject FBButton;
	public GameObject gplusSignInBtn;
	public GameObject gplusSignOutBtn;
	public UIButton renameBtn;
	public UILabel loginTxt;
	public Color redColor,greenColor;
	// Use this for initialization
	void Start ()
	{
		gameScene = Camera.main.GetComponent<GameScene>(); 
		EventDelegate.Add(renameBtn.onClick, new EventDelegate.Callback(gameScene.renameUserScript.Show));
		// A null or empty fbId counts as not linked to Facebook; the same test recurs in the
		// methods below.
		if(DataManager.GetInstanse ().userData.fbId == null || DataManager.GetInstanse ().userData.fbId.Equals (string.Empty))
		{
			FBButton.SetActive(true);
		}
		else
		{
			FBButton.SetActive(false);
		}

		if (Constants.CONFIG_VERSION.Equals (Constants.AMAZON_CONFIG_VERSION)) {
			gplusSignInBtn.SetActive(false);
		}

		if (DataManager.GetInstanse().userData.fbId == null || DataManager.GetInstanse().userData.fbId.Equals (string.Empty)) {
			if (!PreferenceManager.getInstance().IsGooglePlusConnectDialogViewed()) {
				loginTxt.gameObject.SetActive(true);
				loginTxt.text = StringsConstants.LOGIN_PROGRESS;
				loginTxt.color = redColor;
			} else {
				loginTxt.gameObject.SetActive(false);
			}
		}else {
			loginTxt.gameObject.SetActive(false);
		}
	}

	public void UpdateProfile()
	{
		// The displayed name is the first and last name joined by one space.
		userName.text = DataManager.GetInstanse().userData.firstName + " " + DataManager.GetInstanse().userData.lastName;
		level.text = DataManager.GetInstanse().userData.level.ToString();	
		EnableTouches();
	}

	public void FBLogIn()
	{
		FacebookManager.GetInstance().FacebookLogin();
		// The button is hidden right after login starts, without waiting for the result.
		FBButton.SetActive(false);
	}

	public void GPlusSignIn()
	{
		gameScene.GoogleAuthenticate();
	}
	public void GPlusSignOut()
	{
		gameScene.GooglePlusSignOut();
	}

	public void ChangeToSignInBtn()
	{
		gplusSignOutBtn.SetActive (false);
		gplusSignInBtn.SetActive (true);
		
		if (DataManager.GetInstanse().userData.fbId == null || DataManager.GetInstanse().userData.fbId.Equals (string.Empty)) {
			loginTxt.gameObject.SetActive(true);
			loginTxt.text = StringsConstants.LOGIN_PROGRESS;
			loginTxt.color = redColor;
			}	
	}

	public void ChangeToSignOutBtn()
	{
		gplusSignInBtn.SetActive (false);
		gplusSignOutBtn.SetActive (true);
		
		if (DataManager.GetInstanse().userData.fbId == null || DataManager.GetInstanse().userData.fbId.Equals (string.Empty)) {
			loginTxt.gameObject.SetActive (true);
			loginTxt.text = StringsConstants.GAME_SAVED;
			loginTxt.color = greenColor;
		}
	}

	public void f()
	{
		DialogManager.GetInstance ().HideAlertDialog ();
	}

	public void EnableTouches()
	{
		// Disables every BoxCollider under the UI panel first, then re-enables those of an open
		// FriendsDialog and of this tab, so only they take touches.
		BoxCollider[] colls = InputController.GetInstance().uiPanel.GetComponentsInChildren<BoxCollider>(); 
		for (int i = 0; i < colls.Length; i++) { 
			colls[i].enabled = false; 
		} 
		if (FriendsDialog.instance != null && FriendsDialog.instance.IsOpen) {
			colls = FriendsDialog.instance.GetComponentsInChildren<BoxCollider>(); 
			for (int i = 0; i < colls.Length; i++) { 
				colls[i].enabled = true; 
			} 
		}
		colls = gameObject.GetComponentsInChildren<BoxCollider>(); 
		for (int i = 0; i < colls.Length; i++) {
			colls[i].enabled = true;
		}
	}
}
