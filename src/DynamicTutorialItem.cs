using System.IO;
using UnityEngine;
using loader;
using manager;

/// <summary>
/// One card of the news tutorial: its text and picture, and the buttons that move the carousel or
/// close it. The dialog hides the left button of the first card and puts finish in place of right
/// and skip on the last.
/// </summary>
public class DynamicTutorialItem : MonoBehaviour
{
	public UILabel text;
	public UITexture picture;
	public UIButton leftBtn;
	public UIButton rightBtn;
	public UIButton skipBtn;
	public UIButton finishBtn;

	/// <summary>
	/// The picture is downloaded from imageUrl into directory (the news card folder); index is the
	/// card's place in the carousel.
	/// </summary>
	public void InitTutorialItem (string cardText, string directory, string imageUrl, int index)
	{
		text.text = cardText;
		finishBtn.gameObject.SetActive (false);
		TutorialDialogDynamic dialog = Camera.main.GetComponent<GameScene> ().tutorialDialogDynamic;
		EventDelegate.Add (leftBtn.onClick, dialog.MoveLeft);
		EventDelegate.Add (rightBtn.onClick, dialog.MoveRight);
		EventDelegate.Add (skipBtn.onClick, dialog.CloseDialog);
		EventDelegate.Add (finishBtn.onClick, dialog.CloseDialog);
		if (!Directory.Exists (directory)) {
			Directory.CreateDirectory (directory);
		}
		HttpClientManager.getInstance ().Download (imageUrl, directory, false, ImgDownloadComplete);
	}

	public void ImgDownloadComplete (string path)
	{
		picture.mainTexture = DataLoader.getInstance ().textures [path];
	}
}
