/*
 * Drives a two-button alert. The setters write caller text into the title, description and button
 * labels. Reset returns the dialog to a neutral state before reuse: it drops every click handler
 * on both buttons, shows the cancel button with the passive sprite, and mirrors the OK button
 * across the centre from the cancel button.
 */
using creature;
using loader;
using manager;
using UnityEngine;
using util;

public class AlertDialog : Dialog
{
	public UILabel title;

	public UILabel description;

	public UILabel okLabel;

	public UILabel cancelLabel;

	public UIButton okButton;

	public UIButton cancelButton;

	public UIButton closeButton;

	public GameScene gameScene;

	private static readonly string passiveBtn = "passive_btn";

	private static readonly string passiveBtnPressed = "passive_btn_pressed";

	private static readonly string greenBtn = "btn_green_normal";

	private static readonly string greenBtnPressed = "btn_green_pressed";

	private void Start()
	{
		// The GameScene is looked up once from the main camera and kept for the dialog's life.
		gameScene = Camera.main.GetComponent<GameScene>();
	}

	public void setTitle(string text)
	{
		title.text = text;
	}

	public void setDescription(string text)
	{
		description.text = text;
	}

	public void setOkLabelText(string text)
	{
		okLabel.text = text;
	}

	public void setCancelLabelText(string text)
	{
		cancelLabel.text = text;
	}

	public void Reset()
	{
		okButton.onClick.Clear();
		cancelButton.onClick.Clear();
		cancelButton.Visible(b: true);
		ChangeToPassiveCancel();
		// Only x changes. With cancel at x = -120, OK moves to x = 120 and keeps its own y.
		okButton.transform.localPosition = new Vector2(0f - cancelButton.transform.localPosition.x, okButton.transform.localPosition.y);
	}

	public void ChangeToPassiveCancel()
	{
		cancelButton.normalSprite = passiveBtn;
	}

	public void ChangeToGreenCancel()
	{
		cancelButton.normalSprite = greenBtn;
	}

	public override void Hide()
	{
		base.Hide();
	}
}
