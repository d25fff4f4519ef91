/*
 * Shows a toggle as pressed or not by activating exactly one of its two sprite objects.
 */
using UnityEngine;

public class ClanToggles : MonoBehaviour {

	public GameObject normalSprite;
	public GameObject pressedSprite;
	public UILabel label;

	public void Select()
	{
		normalSprite.SetActive(false);
		pressedSprite.SetActive(true);
	}
	
	public void Deselect()
	{
		pressedSprite.SetActive(false);
		normalSprite.SetActive(true);
	}
}
