/*
 * Drives one cell of the cage list: buying a locked cage, switching the viewed cage, moving a bird
 * or item into this cage, and making this cage the first one. initCageCell must run first, because
 * every path uses the GameScene it caches. Each server action shows the loading screen and sends a
 * request through HttpClientManager with success and error handlers. The scene and DataManager
 * changes then happen inside RunOnMainThread. index ties the cell to the cage list, and
 * CagesComparator re-sorts that list after a reorder.
 */
using UnityEngine;
using System.Collections;
using data;
using manager;
using creature;
using item;
using System.Collections.Generic;
using System;
using util;
using loader;
using Random = UnityEngine.Random;

public class CageCell : MonoBehaviour {
	private const string CAGE_NORMAL = "cage_normal";

	/// <summary>
	/// Position of this cell's cage in userData.cages, or in the friend's Cages list in friend
	/// view. Every request and data update below uses it.
	/// </summary>
	public int index { get; set; }

	public UILabel birdCount;
	public UILabel lockedLevel;
	public UIButton cageBtn;

	public UISprite cageCellBg;

	public int price { get; set; }

	public int level { get; set; }

	public BoxCollider boxCollider;

	public CageData cageData;
	public GameObject cagesSwitchDialog;
	public CagesDialog cagesDialogScript;
		
	private CagesComparator cagesComparator = new CagesComparator();

	public void setBirdCount(int count){
		birdCount.text = count.ToString();
	}

	public void setLockedLevel(int level){
		lockedLevel.text = "Level " + level;
	}

	public void setCageName(string name){
		lockedLevel.text = name;
	}

	public UILabel BirdCount
	{
		get { return birdCount; }
	}

	public UILabel LockedLevel
	{
		get { return lockedLevel; }
	}

	public void Start () {

	}
	
	/// <summary>
	/// Caches the GameScene from the main camera together with the two dialogs. This must happen
	/// before any click handler runs.
	/// </summary>
	public void initCageCell(){
		gameScene = Camera.main.GetComponent<GameScene>();
		cagesSwitchDialog = gameScene.cagesSwitchDialogScript.gameObject;
		cagesDialogScript = gameScene.cagesDialogScript.GetComponent<CagesDialog>();
	}

	public data.CagesConfig cagesConfig{ get; set; }

	public UIButton setDefaultBtn;
	public UISprite defaultBtnBg;
		
	/// <summary>
	/// Asks for confirmation. OK runs orderCages, which makes this cage the first one, and Cancel
	/// only hides the alert.
	/// </summary>
	public void SetDefaultCage(){
		DialogManager.GetInstance().ShowAlertDialog(StringsConstants.orderCageDialogTitle,
		                                            StringsConstants.orderCageDialogDesc,
		                                            StringsConstants.ok,
		                                            StringsConstants.cancel,
		                                            false,
		                                            new EventDelegate.Callback(orderCages),
		                                            delegate {
														DialogManager.GetInstance().HideAlertDialog();},
		                                            null,
		                                            false);
	}
		
	public void ShowDialog()
	{
		int coin = DataManager.GetInstanse().userData.coin;
				
		// Level is checked before coins, so a player below the required level gets only an OK
		// notice, even when also short of coins.
		if (DataManager.GetInstanse().userData.level < level) {
			DialogManager.GetInstance().ShowOkDialog(null,
			                                         string.Format(StringsConstants.cantBuy, level),
			                                         StringsConstants.ok,
			                                         new EventDelegate.Callback(Cancel),
			                                         null);
		} else if (coin < price) {
			// When coins are short, the buy button leads to BuyCageIfNotMoney instead of buying
			// directly.
			DialogManager.GetInstance().ShowAlertDialog(null,
			                                            string.Format(StringsConstants.newCageMessage, price),
			                                            StringsConstants.buyCage,
			                                            StringsConstants.cancel,
			                                            false,
			                                            new EventDelegate.Callback(BuyCageIfNotMoney),
			                                            new EventDelegate.Callback(Cancel),
			                                            null,
			                                            false);
		} else {
			DialogManager.GetInstance().ShowAlertDialog(null,
			                                            string.Format(StringsConstants.newCageMessage, price),
			                                            StringsConstants.buyCage,
			                                            StringsConstants.cancel,
			                                            false,
			                                            new EventDelegate.Callback(BuyCage),
			                                            new EventDelegate.Callback(Cancel),
			                                            null,
			                                            false);
		}
	}
		
	public void Cancel()
	{
		DialogManager.GetInstance().HideAlertDialog();
	}
		
	public void BuyCageIfNotMoney()
	{
		DialogManager.GetInstance().HideAlertDialog();
				
		int coin = DataManager.GetInstanse().userData.coin;
				
		// Re-reads the balance when the button is pressed. If it is still short, the coin purchase
		// dialog opens; otherwise the cage is bought.
		if (coin < price) {
			gameScene.buyCoinsDialogScript.Show();
		} else {
			BuyCage();
		}
	}
		
	public void BuyCage()
	{
		DialogManager.GetInstance().HideAlertDialog();
				
		cagesDialogScript.Hide();
				
		// The response arrives through onSuccess or onError, and both handlers move their work
		// onto the main thread.
		HttpClientManager.RequestObject handler = new HttpClientManager.RequestObject();
		handler.onSuccess += addCageSuccess;
		handler.onError += addCageError;
				
		DialogManager.GetInstance().ShowLoadingScreen();
				
		HttpClientManager.getInstance().addCage(index, handler);
	}
		
	public void addCageSuccess(object jsonObject)
	{
		gameScene.RunOnMainThread(delegate() {
						
			System.Collections.IDictionary outerJson = (System.Collections.IDictionary)jsonObject;

			// Only a response carrying user_cage adds a new CageData, built with this cell's
			// index, to the user's cage list.
			if(outerJson.Contains("user_cage"))
			{
				cageData = new CageData((System.Collections.IDictionary)outerJson["user_cage"], index);
				DataManager.GetInstanse().userData.cages.Add(cageData);

				DialogManager.GetInstance().HideLoadingScreen();
				Util.ShowToastMassage(StringsConstants.SUCCESSFULLY_BOUGHT, Color.white, Constants.TOAST_TIME);
							
				// Goals receive the price only for coin-priced cages and 0 for other types. For
				// example, a coin cage priced 500 records 500 coins spent.
				GoalManager.getInstance().HandleGoal(GoalData.TYPE_HAVE_CAGE, cagesConfig.getType() == CagesConfig.TYPE_COIN ? price : 0);
				GoalManager.getInstance().SpendCoin(cagesConfig.getType() == CagesConfig.TYPE_COIN ? price : 0);
			}
						
		});
	}
		
	public void BirdsCountView(object obj)
	{		
		BirdCount.enabled = true;
		setBirdCount(0);
	}

	/// <summary>
	/// Shared error handler for buying, bird switching, item switching and reordering. It logs the
	/// message and hides the loading screen on the main thread.
	/// </summary>
	public void addCageError(string errorMessage)
	{
		Debug.Log("Erroooor : " + errorMessage);
		gameScene.RunOnMainThread(delegate() {
			DialogManager.GetInstance().HideLoadingScreen();
		});
	}
		
	public void SwitchCageOnClick()
	{
		try
		{
			// In friend view the cage is looked up in the friend's list, and the friend is passed
			// to setCage.
			if(util.Global.currentViewMode == util.Global.ViewMode.viewModeFriend){
				gameScene.cagesSwitchDialogScript.Hide();
					
				gameScene.setCage(DataManager.GetInstanse().userData.currentFriend,
				                  DataManager.GetInstanse().userData.currentFriend.Cages[index].userCageId);
			} else{
				gameScene.cagesDialogScript.Hide();
					
				// When the chosen cage differs from the one stored in BreedLabDialog, that id is
				// replaced and isRequestSentFlag is reset to false.
				if (!BreedLabDialog.userCageId.Equals(DataManager.GetInstanse().userData.cages[index].userCageId)) {
					BreedLabDialog.userCageId = DataManager.GetInstanse().userData.cages[index].userCageId;
					BreedLabDialog.isRequestSentFlag = false;
				}
					
				gameScene.setCage(null, DataManager.GetInstanse().userData.cages[index].userCageId);
					
				GoalManager.getInstance().UpdateCurrentCageGoals(DataManager.GetInstanse().GetUserCurCage());
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	public void SwitchBirdCage(){
				
		// The limit check parses the count label text, so setBirdCount must have filled it with a
		// number before this runs.
		if (int.Parse(birdCount.text) >= Constants.BIRD_MAX_COUNT) {
			Util.ShowToastMassage(string.Format(StringsConstants.CAGE_LIMITATION, Constants.BIRD_MAX_COUNT),
			                      Color.white, Constants.TOAST_TIME);
		} else {
			gameScene.cagesSwitchDialogScript.Hide();
					
			DialogManager.GetInstance().ShowLoadingScreen();
					
			HttpClientManager.RequestObject handler = new HttpClientManager.RequestObject();
			handler.onSuccess += SwitchCageHandle;
			handler.onError += addCageError;
					
			HttpClientManager.getInstance().ChangeParrotCage(CagesDialog.userBirdId,
			                                                 DataManager.GetInstanse().userData.cages[index].userCageId,
			                                                 handler);
		}
	}
		
	private void SwitchCageHandle(object jsonObject)
	{
		// Two main-thread actions are queued in this order. BirdSwitchComplete still needs the
		// bird object in the scene to read its data, and only afterwards is the bird removed.
		// IsOpen is set directly on the calling thread.
		gameScene.RunOnMainThread(BirdSwitchComplete);
		gameScene.RunOnMainThread(delegate{
			gameScene.RemoveBirdById(CagesDialog.userBirdId);
		});
		cagesDialogScript.IsOpen = false;
	}
		
	private void BirdSwitchComplete(){
		// The bird carries either a SpineBird or an AnimatedBird component, and the one found
		// supplies birdData to the target cage.
		BirdController bird = gameScene.getBirdById(CagesDialog.userBirdId).GetComponent<SpineBird>();
		if (bird == null) {
			bird = gameScene.getBirdById(CagesDialog.userBirdId).GetComponent<AnimatedBird>();
		}
			

		DataManager.GetInstanse().userData.cages[index].addBirdData(bird.birdData);
				
		Util.ShowToastMassage(StringsConstants.changeCageSuccess, Color.white, Constants.TOAST_TIME);
	}
		
	public void SwitchItemCage(){
		ItemController item = gameScene.GetItemById(ItemPropertiesDialog.userItemId);

		gameScene.cagesSwitchDialogScript.Hide();

		// The switch dialog is hidden even when the item is no longer in the scene.
		if (item == null) { return; }

		// The last standable item cannot be moved: with a count of 1, only a toast is shown.
		if (item.itemData.isStandable && gameScene.GetStandableItemCount() <= 1) {
			Util.ShowToastMassage(StringsConstants.stickCountForSwitch, Color.white, Constants.TOAST_TIME);
		} else {
			DialogManager.GetInstance().ShowLoadingScreen();

			HttpClientManager.RequestObject handler = new HttpClientManager.RequestObject();
			handler.onSuccess += SwitchItemHandle;
			handler.onError += addCageError;
						
			HttpClientManager.getInstance().ChangeItemCage(ItemPropertiesDialog.userItemId, DataManager.GetInstanse().userData.cages[index].userCageId, handler);
		}
	}
		
	public void SwitchItemHandle(object jsonObject) 
	{
		gameScene.RunOnMainThread(SwitchingItem);
	}
		
	public void SwitchingItem()
	{
		DialogManager.GetInstance().HideLoadingScreen();
				
		ItemPropertiesDialog itemPropertiesDialog = LayoutManager.GetInstance().GetLayoutByName<ItemPropertiesDialog>(LayoutManager.ITEM_PROPERTIES);
						
		ItemController item = gameScene.GetItemById(ItemPropertiesDialog.userItemId);
				
		// flyFromItem runs for standable, feed and bird-house items before the item is removed
		// from the scene.
		if (item != null && (item.itemData.isStandable || item.itemData.isFeed || item.itemData.isBirdHouse)) {
			gameScene.flyFromItem(item);
		}
				
		if (item != null) {
			gameScene.removeItemById(ItemPropertiesDialog.userItemId);
			// The item data moves from the current cage's list to the target cage, using the data
			// held by ItemPropertiesDialog.
			DataManager.GetInstanse().GetUserCurCage().itemDataList.Remove(itemPropertiesDialog.itemData);
			DataManager.GetInstanse().userData.cages[index].addItemData(itemPropertiesDialog.itemData);
		}
	}
		
	public void closePanel(object obj)
	{
		Util.ShowToastMassage(StringsConstants.changeCageSuccess, Color.white, Constants.TOAST_TIME);
		cagesSwitchDialog.SetActive(false);
		gameScene.birdDialogScript.gameObject.SetActive(false);
	}

	public void orderCages()
	{
		DialogManager.GetInstance().HideAlertDialog();

		// Cage ids are stored as strings and parsed to ints for the request that swaps the first
		// cage with this one.
		int firstCageId = int.Parse(DataManager.GetInstanse().userData.cages[0].userCageId);
		int secondCageId = int.Parse(DataManager.GetInstanse().userData.cages[index].userCageId);

		gameScene.cagesDialogScript.Hide();

		DialogManager.GetInstance().ShowLoadingScreen();
	
		HttpClientManager.RequestObject handler = new HttpClientManager.RequestObject();
		handler.onSuccess += delegate(object jsonObject) { OrderCagesSuccess(jsonObject); };
		handler.onError += addCageError;
			
		HttpClientManager.getInstance().ChangeCagesOrder(firstCageId, secondCageId, handler);
	}

	public void OrderCagesSuccess(object jsonObject)
	{
		gameScene.RunOnMainThread(delegate {
			DialogManager.GetInstance().HideLoadingScreen();

			IDictionary outerJson = (IDictionary)jsonObject;

			if (outerJson["status"].ToString().Equals("ok")) {

				int prevCageIndex = DataManager.GetInstanse().userData.curCage;

				// The local order values mirror the swap: the old first cage gets "1" and this
				// cage gets "0", so sorting puts this cage first.
				DataManager.GetInstanse().userData.cages[0].order = "1";
				DataManager.GetInstanse().userData.cages[index].order = "0";

				// When the player was viewing the old first cage, its gift box item is removed
				// from the scene and its data is moved to this cage.
				if (prevCageIndex == 0) {
					
					ItemController giftBox = gameScene.GetGiftBoxItem();

					if (giftBox != null) {
						gameScene.removeItemById(giftBox.itemData.userItemId);
						DataManager.GetInstanse().GetUserCurCage().itemDataList.Remove(giftBox.itemData);
						DataManager.GetInstanse().userData.cages[index].addItemData(giftBox.itemData);	
					}

					SotrCagesShowDialog();
				}
				else if (prevCageIndex == index) {
					if (outerJson.Contains("gift_box")) {		
						
						ItemData giftBoxData = new ItemData((IDictionary)outerJson["gift_box"]);
						DataManager.GetInstanse().GetUserCurCage().itemDataList.Add(giftBoxData);

						if (DataManager.GetInstanse().itemsTextureList.ContainsKey(giftBoxData.packId)) {
							
							gameScene.AddItem(giftBoxData);

							DialogManager.GetInstance().HideLoadingScreen();
		
							SotrCagesShowDialog();
						}
						else{
							try{
								DialogManager.GetInstance().ShowLoadingScreen();
				
								DataLoader.getInstance().DownloadItemsResources((IDictionary)outerJson["resources"], delegate(){
							
									gameScene.AddItem(giftBoxData);
					
									DialogManager.GetInstance().HideLoadingScreen();
					
									SotrCagesShowDialog();

								});
							}
							catch(Exception e)	{
								Debug.Log(e.Message);
								Debug.Log(e.StackTrace);

								HttpClientManager.getInstance().SendLog(e);
				
								// If starting the download fails, the error is logged and the
								// player is offered to quit or restart the game.
								DialogManager.GetInstance().ShowAlertDialog(null, StringsConstants.JSON_ERROR,
								                                            StringsConstants.quit,
								                                            StringsConstants.restart,
								                                            false,
								                                            new EventDelegate.Callback(delegate() 
								{
									gameScene.QuitApplication();
								}),
								new EventDelegate.Callback(GlobalScene.RestartGame),
								null,
								false);
							}
						}
					} else {
						SotrCagesShowDialog();
					}
				} else {
					SotrCagesShowDialog();
				}
			}
		});
	}

	public void SotrCagesShowDialog()
	{
		// Sorting changes indices, so curCage is set again from the id saved before the sort,
		// which keeps it pointing at the same cage.
		string curCageUserId = DataManager.GetInstanse().GetUserCurCage().userCageId;
		List<CageData> cages = DataManager.GetInstanse().userData.cages as List<CageData>;
		cages.Sort(cagesComparator);
		
		DataManager.GetInstanse().userData.setCurCageByCageId(curCageUserId);
		
		gameScene.cagesDialogScript.Show();
		gameScene.cagesDialogScript.InitView(cages, true, DataManager.GetInstanse().userData.level,
		                                     DataManager.GetInstanse().userData.curCage,
		                                     DataManager.GetInstanse().userData.configData.cagesConfig.Count);
		Util.ShowToastMassage(StringsConstants.orderCageSuccess, Color.white, Constants.TOAST_TIME);
	}
		
	/// <summary>
	/// Filled by initCageCell and null until then.
	/// </summary>
	private GameScene gameScene;
		
	/// <summary>
	/// Orders cages by numeric order, then by numeric userCageId. For example, orders "0", "1", "1"
	/// with ids 7, 3, 5 sort as id 7 (order 0), then id 3, then id 5.
	/// </summary>
	public class CagesComparator : IComparer<CageData> {

		public int Compare (CageData object1, CageData object2) {

			if (int.Parse(object1.order) < int.Parse(object2.order)) {
				return -1;
			} else if (int.Parse(object1.order) > int.Parse(object2.order)) {
				return 1;
			} else {
				if (int.Parse(object1.userCageId) < int.Parse(object2.userCageId)) {
					return -1;
				} else if (int.Parse(object1.userCageId) > int.Parse(object2.userCageId)) {
					return 1;
				}
			}

			return 0;
		}
	}
}
