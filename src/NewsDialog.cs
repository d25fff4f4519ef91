/*
 * News list dialog. The first Show builds one NewsItem per entry of NewsManager's allNews under
 * the grid, and later Shows only reposition the existing items. Every Show also marks the news as
 * seen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using data;
using manager;

public class NewsDialog : Dialog {

	private UIGrid uiGrid;
	public GameObject gridView;
	public GameObject newsItemPrefab;
	private GameScene gameScene;
	private NewsItem newsItem;
	public GameObject gridPanel;
	private IList<NewsItem> newsItemList = new List<NewsItem>();
	private IList<NewsData> newsList = new List<NewsData>();
	private bool isFirstTime = true;

	public override void Show(){
		base.Show();
		InitNewsDialog(NewsManager.GetInstance().allNews);
		HideNotificationIcon();
	}

	public void CreateNewsItem(NewsData data, int index){
		try {
			NewsItem item = NGUITools.AddChild(gridView, newsItemPrefab).GetComponent<NewsItem>();
			item.InitNewsItem(data);
			newsItemList.Add(item);
		} catch (Exception e) {
			Debug.Log(e.Message);
			Debug.Log(e.StackTrace);
			// Logs the failure, then rethrows, so the list build stops at the failing item.
			throw e;
		}
		uiGrid.Reposition();
	}

	public void InitNewsDialog(IList<NewsData> newsData){
		// Built only once: later calls ignore newsData, so the list keeps the entries from the
		// first call.
		if (isFirstTime) {
			gameScene = Camera.main.GetComponent<GameScene>();
			uiGrid = gridView.GetComponent<UIGrid>();
			newsList = newsData;
			CreateNewsList();
			isFirstTime = false;
		}
		uiGrid.Reposition();
	}

	public void CreateNewsList(){
		for (int i = 0; i < newsList.Count; i++) {
			CreateNewsItem(newsList[i], i);
		}
	}

	public void HideNotificationIcon(){
		if (newsList.Count > 0) {
			// Stores the first entry's release date as the last one seen and hides the scene's
			// news badge; with no news nothing changes.
			PreferenceManager.getInstance().SetLastNewsReleasedDate(newsList[0].dateReleased);
			gameScene.newsInfoBg.gameObject.SetActive(false);
		}
	}

	public override void Hide(){
		base.Hide();
	}
}
