/*
 * Builds tutorial cards at runtime from NewsData. InitDynamicTutorialDialog caches the scene, item
 * width and card prefab on its first call with cards, clears old cards, creates one card per
 * tutorialCards, places them one width apart and returns the container to x = 0. The first card
 * hides its left button, and the last hides right and skip and shows finish; paging and hiding
 * work as in the static tutorial.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using data;
using util;

public class TutorialDialogDynamic : Dialog {

	public GameObject tutorialObjects;
	private GameObject tutorialPrefab;

	private GameScene gameScene;

	private float itemWidth;

	private IList<DynamicTutorialItem> dynamicTutorialItemList = new List<DynamicTutorialItem>();
	private IList<GameObject> tutorialObjectList = new List<GameObject>();
	private bool firstTime = true;
	private NewsData newsData;
	
	public TutorialDialogDynamic() {
	}


	public void CreateTutorialItem(NewsData newsData, int index) {

		try {
			DynamicTutorialItem dynamicTutorialItem = NGUITools.AddChild(tutorialObjects, tutorialPrefab).GetComponent<DynamicTutorialItem>();
			tutorialObjectList.Add(dynamicTutorialItem.gameObject);
			// Each card gets its text by index, a local folder named by news id and an image URL
			// numbered from 1, e.g. index 0 loads "<news id>/1.png" under NEWS_URL.
			dynamicTutorialItem.InitTutorialItem(newsData.texts[index], Constants.NEWS_PATH + "/" + newsData.id, Constants.NEWS_URL + newsData.id + "/" + (index + 1) +".png", index);
			dynamicTutorialItemList.Add(dynamicTutorialItem);
		} catch (System.Exception e) {
			Debug.Log(e.Message);
			Debug.Log(e.StackTrace);
			// Failures, such as fewer texts than cards, are logged and rethrown, which ends the
			// whole build.
			throw e;
		}
		
	}

	public void InitDynamicTutorialDialog(NewsData newsData) {
		// With no cards the method returns before setup or clearing, so earlier cards stay as they
		// were.
		if (newsData.tutorialCards == 0) {
			return;
		}
		if (firstTime) {
			firstTime = false;
			gameScene = Camera.main.GetComponent<GameScene> ();
			Vector2 itemLeftPosition = Util.GetWorldPositionOnPlane (new Vector2 (Screen.width / 3, Screen.height / 3), 0) - Util.GetWorldPositionOnPlane (Vector2.zero, 0);
			itemWidth = itemLeftPosition.x;
			tutorialPrefab = Resources.Load("Prefabs/Dynamic Tutorial Item") as GameObject;

		}
		this.newsData = newsData;
		ClearDialog ();
		CreateDynamicTutorialList (newsData);
		for (int i = 1; i < newsData.tutorialCards; i++) {
			tutorialObjectList [i].transform.position = new Vector2 (tutorialObjectList [i - 1].transform.position.x + itemWidth, tutorialObjectList [i - 1].transform.position.y);
		}
		// Resetting x undoes earlier paging so the first card is in view.
		tutorialObjects.transform.localPosition = new Vector3 (0f, tutorialObjects.transform.localPosition.y, tutorialObjects.transform.localPosition.z);
	}

	public void CreateDynamicTutorialList(NewsData newsData) {
		for (int i = 0; i < newsData.tutorialCards; i++) {
			CreateTutorialItem (newsData, i);
		}
		if (dynamicTutorialItemList.Count == 0) {
			return;
		}
		dynamicTutorialItemList[0].leftBtn.gameObject.SetActive (false);
		int lastIndex = dynamicTutorialItemList.Count - 1;
		dynamicTutorialItemList[lastIndex].rightBtn.gameObject.SetActive (false);
		dynamicTutorialItemList[lastIndex].skipBtn.gameObject.SetActive (false);
		dynamicTutorialItemList[lastIndex].finishBtn.gameObject.SetActive (true);
	}

	public void ClearDialog()
	{
		dynamicTutorialItemList.Clear ();
		tutorialObjectList.Clear ();
		// Lists are cleared and every child destroyed so a new NewsData starts from an empty
		// container.
		while (tutorialObjects.transform.childCount > 0) {
			NGUITools.Destroy(tutorialObjects.transform.GetChild (0).gameObject);
		}
	}

	public void Show(bool isFirstTime = false)
	{
		base.Show ();
		this.gameObject.transform.localScale = new Vector3 (1f, 1f, 1f);
	}
	
	public void MoveRight()
	{
		iTween.MoveAdd(tutorialObjects, iTween.Hash("x", -itemWidth, "time", 0.4f));
	}
	
	public void MoveLeft()
	{
		iTween.MoveAdd(tutorialObjects, iTween.Hash("x", itemWidth, "time", 0.4f));
	}
	
	public void CloseDialog()
	{
		Hide();
	}

	
	public override void Hide() {
		base.Hide ();
		if (!DataManager.GetInstanse().userData.hasGiftBox) {
			Camera.main.GetComponent<GameScene>().giftContentDialogScript.Show();
		}
	}

	public override void TweenDialog() {
	}
}
