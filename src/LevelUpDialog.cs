/*
 * Level-up dialog whose labels are filled through plain setters. Show waits until no dialog in the
 * InputController list is open, and Hide may follow up with a store-rating alert.
 */
using UnityEngine;
using System;
using util;
using data;
using manager;

public class LevelUpDialog : Dialog {
	
	public	UILabel				title;
	public	UILabel				description;
	public	UILabel				level;
	public UILabel				okLabel;
	public UIButton				okButton;

	private GameScene			gameScene;
	                                
	/// <summary>
	/// Dialog this one is waiting on; it is set in Show and cleared in OnDialogHide.
	/// </summary>
	private Dialog						openDialog;	
	void Start () {
		gameScene = Camera.main.GetComponent<GameScene>();
	}

	public	void				setTitle(string text)
	{
		title.text = text;
	}
	
	public void 				setDescription(string text)
	{
		description.text = text;
	}

	public void 				setLevel(string nextLevel)
	{
		level.text = nextLevel.ToString();
	}
	
	public void 				setOkLabelText(string text)
	{
		okLabel.text = text;
	}

	public override void Hide(){
		base.Hide(); 
		// The rating alert appears only when the level is exactly 5 at hide time; its first button
		// runs RateApp and its second only hides the alert.
		if (DataManager.GetInstanse().userData.level == 5)
		{
			DialogManager.GetInstance().ShowAlertDialog(string.Empty, StringsConstants.RATING_NOTE, StringsConstants.ok, StringsConstants.notNow,false,new EventDelegate.Callback(RateApp), 
			                                            new EventDelegate.Callback(DialogManager.GetInstance().HideAlertDialog), null,false);
		}
	}
	
	public override void Show()
	{
		//if there are any dialogs open we should wait for them to be closed
		for (int i = 0; i < InputController.GetInstance().dialogList.Length; i++)
		{
			Dialog dialog = InputController.GetInstance().dialogList[i];
			if(dialog.IsOpen)
			{
				openDialog = dialog;
				break;
			}
		}
		
		if(openDialog != null)
		{
			openDialog.onHide += OnDialogHide;
		}
		else
		{
			base.Show();
		}
	}
	
	private void OnDialogHide()
	{
		// Unsubscribing before retrying makes the handler run once per wait; Show then rescans the
		// list and may wait on another open dialog.
		openDialog.onHide -= OnDialogHide;
		openDialog = null;
		Show();
	}

	public void RateApp(){
		DialogManager.GetInstance().HideAlertDialog();

		// The Google config value opens the Play Market URL; any other value opens the Amazon
		// store URL.
		if (Constants.CONFIG_VERSION.Equals(Constants.GOOGLE_CONFIG_VERSION)) {
			Application.OpenURL (Constants.GOOGLE_PLAY_MARKET_URL);
		} else {
			Application.OpenURL (Constants.AMAZON_APP_STORE_URL);
		}
	}
}
