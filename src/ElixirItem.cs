using UnityEngine;
using data;

/// <summary>
/// One elixir in the breed lab: its icon, name and how many the player has. An owned elixir can
/// be selected for the next breed (tap again to deselect); one is used up by the breed.
/// </summary>
public class ElixirItem : MonoBehaviour
{
	public GameObject container;
	public UISprite elixirImage;
	public UILabel nameLabel;
	public UILabel countLabel;
	public GameObject selectedSprite;

	private ElixirData elixirData;

	/// <summary>
	/// index is the elixir's place in the lab's list.
	/// </summary>
	public void Init (ElixirData data, int index)
	{
		elixirData = data;
		elixirImage.spriteName = "elixir" + data.id;
		nameLabel.text = data.name;
		selectedSprite.SetActive (false);
		int count = Camera.main.GetComponent<GameScene> ().breedLabScript.GetElixirCount (data.id);
		countLabel.text = Mathf.Max (count, 0).ToString ();
		elixirImage.alpha = count > 0 ? 1f : 0.5f;
		UIButton button = GetComponent<UIButton> ();
		button.onClick.Clear ();
		EventDelegate.Add (button.onClick, Select);
	}

	private void Select ()
	{
		BreedLabDialog breedLab = Camera.main.GetComponent<GameScene> ().breedLabScript;
		if (breedLab.GetElixirCount (elixirData.id) <= 0) {
			return;
		}
		bool select = breedLab.selectedElixirID != elixirData.id;
		foreach (ElixirItem item in breedLab.elixirItemList) {
			item.selectedSprite.SetActive (false);
		}
		selectedSprite.SetActive (select);
		breedLab.CheckElixirColor (select ? elixirData.id : -1, select ? elixirData.hue : 0);
	}
}
