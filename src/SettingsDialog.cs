/*
 * Shows a settings dialog that binds its button clicks and mirrors the stored music, sound and
 * notification preferences into toggles and ON/OFF labels. Show fetches the GameScene from the
 * main camera, adds the click handlers, then refreshes all three displays. Each handler changes a
 * preference through the PreferenceManager singleton and redraws that one display. The tutorial
 * and help buttons hide this dialog before opening the other one.
 */
using UnityEngine;
using System.Xml.Serialization;

using manager;

public class SettingsDialog : Dialog {
	
	public UIToggle musicToggle;
	public UIToggle soundToggle;
	public UIButton tutorialBtn;
	public UIButton helpBtn;
	public UIButton closeBtn;
	public UILabel musicLabel;
	public UILabel soundLabel;
	public UIToggle notificationToggle;
	public UILabel notificationLbl;
	
	GameScene gameScene;

	public override void Show () {
		base.Show ();
		// gameScene is set only here, so the handler methods rely on Show having run first.
		gameScene = Camera.main.GetComponent<GameScene> ();

		EventDelegate.Add (tutorialBtn.onClick, () => {
			ShowTutorialDialog();
		});

		EventDelegate.Add (helpBtn.onClick, () => {
			ShowHelpDialog();
		});

		EventDelegate.Add (musicToggle.GetComponent<UIButton> ().onClick, () => {
			ToggleMusic();
		});

		EventDelegate.Add (soundToggle.GetComponent<UIButton> ().onClick, () => {
			ToggleSound();
		});

		EventDelegate.Add (notificationToggle.GetComponent<UIButton> ().onClick, () => {
			ToggleNotification();
		});

		EventDelegate.Add (closeBtn.onClick, () => {
			Hide();
		});

		SetMusicToggleText ();

		SetSoundToggleText ();

		SetNotificationToggleText ();
	}

	public void ShowTutorialDialog ()
	{
		Hide ();
		gameScene.tutorialDialogScript.Show (false);
	}

	public void ShowHelpDialog ()
	{
		Hide ();
		gameScene.helpDialog.Show ();
	}

	public void ToggleMusic()
	{
		PreferenceManager.getInstance().ToggleMusic(gameScene.musicSource);

		SetMusicToggleText ();
	}

	public void ToggleSound ()
	{
		PreferenceManager.getInstance().ToggleSound();
		SetSoundToggleText ();
	}

	public void ToggleNotification ()
	{
		// Writes the opposite of the stored flag, so each click turns it from true to false or
		// back.
		if (PreferenceManager.getInstance().IsNotificationsEnabled ()) {
			PreferenceManager.getInstance ().SetNotificationsEnabled (false);
		} else {
			PreferenceManager.getInstance ().SetNotificationsEnabled (true);
		}

		SetNotificationToggleText ();
	}

	public void SetMusicToggleText ()
	{
		// A stored value of 0 reads as off, and the toggle is then set to true, the inverse of the
		// label: 0 gives "OFF" with a toggle value of true.
		if (PreferenceManager.getInstance().GetMusic() == 0) {
			musicLabel.text = "OFF";
			musicToggle.value = true;
		} else {
			musicLabel.text = "ON";
			musicToggle.value = false;
		}
	}

	public void SetSoundToggleText () 
	{
		if (PreferenceManager.getInstance().GetSound() == 0) {
			soundLabel.text = "OFF";
			soundToggle.value = true;
		} else {
			soundLabel.text = "ON";
			soundToggle.value = false;
		}
	}


	public void SetNotificationToggleText ()
	{
		if (PreferenceManager.getInstance().IsNotificationsEnabled() ==  false) {
			notificationLbl.text = "OFF";
			notificationToggle.value = true;
		} else {
			notificationLbl.text = "ON";
			notificationToggle.value = false;
		}
	}
}
