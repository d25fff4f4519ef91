using UnityEngine;
using data;
using util;

/// <summary>
/// Elixir that flew out of an opened chest (ChestItem.AnimateElixirs). The elixir is already
/// counted to the player; once it has landed (isReady) a tap claims it: it flies to the breed lab
/// button, its count is shown and it disappears.
/// </summary>
public class ElixirPopupPrefab : MonoBehaviour
{
	public bool isReady;

	private ElixirData elixirData;

	/// <summary>
	/// Called by the chest's flight when it lands, with the elixir it carries.
	/// </summary>
	private void OnElixirComplete (object data)
	{
		elixirData = (ElixirData)data;
		isReady = true;
	}

	public void ClaimElixir ()
	{
		isReady = false;
		GameScene gameScene = Camera.main.GetComponent<GameScene> ();
		gameScene.userElixirsList.Remove (gameObject);
		gameScene.friendsElixirsList.Remove (gameObject);
		if (elixirData != null) {
			Util.ShowToastMassage ("+" + elixirData.addedElixirCount + " " + elixirData.name, Color.white, Constants.ELIXIR_TOAST_TIME);
		}
		Vector2 target = InputController.GetInstance ().uiCamera.WorldToScreenPoint (gameScene.breedLabBtn.transform.position);
		target = Util.GetWorldPositionOnPlane (target, 0);
		iTween.MoveTo (gameObject, iTween.Hash ("position", (Vector3)target, "time", 0.5f, "easetype", iTween.EaseType.easeOutSine,
			"oncomplete", "OnClaimComplete", "oncompletetarget", gameObject));
	}

	private void OnClaimComplete ()
	{
		Destroy (gameObject);
	}
}
