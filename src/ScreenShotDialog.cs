/*
 * Dialog showing a screenshot: setSprite puts the texture in the photo widget, setOkLabelText sets
 * the button text, and the ok button hides the dialog once Start has wired it.
 */
using UnityEngine;
using util;
using data;
using manager;


public class ScreenShotDialog : Dialog
{
	public	UILabel				okLabel;
	public UIButton				okButton;
	public UISprite				background;
	public UITexture 			photo;
	
	private GameScene			gameScene;
	void Start () {
		gameScene = Camera.main.GetComponent<GameScene>();
		EventDelegate.Add(okButton.onClick, new EventDelegate.Callback(Hide));
	}
	
	public void 				setOkLabelText(string text)
	{
		okLabel.text = text;
	}
	
	public void					setSprite(Texture2D texture)
	{
		photo.mainTexture = texture;
	}
}
