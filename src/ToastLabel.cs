/*
 * Toast label that flies to the UI-space point over a world object, then refreshes the scene's
 * coin, experience and feather displays and destroys itself.
 */
using UnityEngine;
using manager;
using data;
using util;

public class ToastLabel : MonoBehaviour {

	public UILabel label;
	public UILabel longLabel;
	private GameScene gameScene;

	private void Start () {
		gameScene = Camera.main.GetComponent<GameScene>();
	}
	
	private void Update () {

	}

	public void InitPosition(GameObject currontObject, float delay) {
		// The world position becomes viewport coordinates through the main camera and then world
		// coordinates through the UI camera, with z dropped.
		Vector2 objectPoint = new Vector2(currontObject.transform.position.x, currontObject.transform.position.y);
		Vector2 guiStart = Camera.main.WorldToViewportPoint(objectPoint);
		Vector2 move = InputController.GetInstance().uiCamera.ViewportToWorldPoint(guiStart);
		// iTween calls OnActionCompleted on finish.
		iTween.MoveTo(this.gameObject, iTween.Hash("x", move.x, "y", move.y, "delay", delay, "oncomplete", "OnActionCompleted", "time", 0.5f));
	}

	public void OnActionCompleted()
	{
		UserData userData = DataManager.GetInstanse().userData;
		int userLvl = userData.level;
		// Thresholds come from leveling at the current and the previous level, so level must be at
		// least 1.
		int mNextLvlExp = userData.configData.leveling[userLvl];
		int mPrevLvlExp = userData.configData.leveling[userLvl - 1];
		
		gameScene.coinsLabel.text = DataManager.GetInstanse().userData.coin.ToString();
		gameScene.setExp(userData.experience, mNextLvlExp, mPrevLvlExp, userLvl);
		gameScene.SetFeathers(DataManager.GetInstanse().userData.feather);
		Destroy(gameObject);
	}

	public void OnToastComleted()
	{
		Destroy(gameObject);
	}
}
