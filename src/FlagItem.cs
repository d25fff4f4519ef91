using UnityEngine;
using data;

/// <summary>
/// One clan flag to pick in the clan dialog's flag list; imageId is the flag id.
/// </summary>
public class FlagItem : MonoBehaviour
{
	public UISprite flagImage;

	public string imageId;

	public void Init (int id)
	{
		imageId = id.ToString ();
		flagImage.spriteName = ClanData.FLAG + imageId;
	}
}
