/*
 * Shows the purchase dialog for one shop item and carries out the purchase through
 * HttpClientManager. InitItemBuy must run first: it stores the item, finds the GameScene on the
 * main camera and fills the labels and image. ItemBuy then hides the dialog, shows the loading
 * screen and takes one of two paths. Themes are applied directly if already owned, or bought and
 * then applied. Any other item is bought, added to the current cage's item list and placed in the
 * scene, after its resources are downloaded if needed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DataLut = data;
using UnityEngine;
using HttpClientManager = manager.HttpClientManager;
using GoalManager = manager.GoalManager;
using FlingerItemData = data.FlingerItemData;
using ShopItemData = data.ShopItemData;
using ItemData = data.ItemData;

public class ItemBuyDialog : Dialog 
{
	public UILabel title;
	public UILabel desc;
	public UILabel buyLabel; 
	public UITexture itemImage;
	public UIButton cancelBtn;
	public UIButton buyBtn;
	/// <summary>
	/// Set by InitItemBuy; ItemBuy casts it to ShopItemData, so the object passed in must be a
	/// ShopItemData.
	/// </summary>
	FlingerItemData flingerItemData;
	GameScene gameScene;
	public UIPanel mainPanel;

	public override void Show ()
	{
		EventDelegate.Add(cancelBtn.onClick,Hide);
		EventDelegate.Add(buyBtn.onClick,ItemBuy);
		base.Show ();
	}

	/// <summary>
	/// Sets gameScene, which both ItemBuy and Hide dereference, so this must run before either of
	/// them or they throw NullReferenceException.
	/// </summary>
	public void InitItemBuy(FlingerItemData flingerItemData,Texture image)
	{
		this.flingerItemData = flingerItemData;
		this.gameScene = Camera.main.GetComponent<GameScene>();

		// An explicit cast, so a FlingerItemData that is not a ShopItemData throws
		// InvalidCastException before any label is set.
		ShopItemData itemData = (ShopItemData)flingerItemData;
		itemImage.mainTexture = image;
		title.text = itemData.Name;
		desc.text = itemData.Description;
		this.gameScene.callSyncCage();
	}

	public void ItemBuy()
	{
		ShopItemData itmData = (ShopItemData)this.flingerItemData;
		this.Hide();
		manager.DialogManager.GetInstance().ShowLoadingScreen();
		// Theme purchases are split by category; every other category goes through BuyItem in the
		// else branch.
		if(itmData.Category.Equals(manager.ShopDataManager.CATEGORY_THEME))
		{
			if(itmData.HasItem)
			{
				// An owned theme is applied locally with no server request and no coin change.
				gameScene.SetCurentTheme(itmData);
			}
			else
			{
				HttpClientManager.RequestObject requestObj=new HttpClientManager.RequestObject();
				requestObj.onSuccess+= delegate(object response) 
				{
					((ShopItemData)itmData).HasItem = true;
					IDictionary resObj = (IDictionary)response;
					// HasItem is set inside the callback, while coin spending, the action record
					// and theme switching go to gameScene.RunOnMainThread.
					gameScene.RunOnMainThread(new GlobalScene.Runnable( ()=>{
						GoalManager.getInstance().SpendCoin(((ShopItemData)itmData).SalePrice);
						ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_BUY_THEME, itmData, false);
						gameScene.SetCurentTheme(itmData);
					}));
				};
				
				requestObj.onError+= delegate(string errorMessage) 
				{
					// On failure the only ways out are the alert's quit and restart callbacks.
					gameScene.RunOnMainThread(new GlobalScene.Runnable( ()=>{
						manager.DialogManager.GetInstance().ShowAlertDialog(null,StringsConstants.JSON_ERROR, StringsConstants.quit, StringsConstants.restart,false, new EventDelegate.Callback(delegate(){
							gameScene.QuitApplication();
						}), new EventDelegate.Callback(GlobalScene.RestartGame), null, false);
					}));
				};
				
				HttpClientManager.getInstance().BuyTheme(((ShopItemData)itmData).ItemId, "itemtype", util.Global.sizeString, false, requestObj);
			}
		}
		else
		{
			HttpClientManager.RequestObject requestObj = new HttpClientManager.RequestObject();
			requestObj.onSuccess += delegate(object response)
			{
				// The response dictionary's "item" entry becomes the new ItemData; its itemId is
				// parsed with int.Parse as the id for two of the goal calls.
				gameScene.RunOnMainThread( new GlobalScene.Runnable( ()=> {
					IDictionary resObj = (IDictionary)response;
					ItemData itemData = new ItemData((IDictionary) resObj["item"]);
					// increase amount of spent coins goal
					GoalManager.getInstance().HandleGoal(data.GoalData.TYPE_HAVE_X_ITEM_Y_ID_Z_CAGE, ((ShopItemData)itmData).SalePrice, int.Parse(itemData.itemId));	
					// increase amount of steal points goal
					GoalManager.getInstance().HandleGoal(data.GoalData.TYPE_HAVE_X_ITEM_Y_CAGE, ((ShopItemData)itmData).SalePrice);
					// increase amount of items bought
					GoalManager.getInstance().HandleGoal(data.GoalData.TYPE_GET_X_OF_Y_ITEM, ((ShopItemData)itmData).SalePrice, int.Parse(itemData.itemId));
					// Coins are deducted by Price, while the three goal updates above are fed
					// SalePrice.
					GoalManager.getInstance().SpendCoin(((ShopItemData)itmData).Price);
					
					// The item joins the current cage's data list before its scene object exists,
					// including when its resources still have to be downloaded.
					DataManager.GetInstanse().GetUserCurCage().itemDataList.Add(itemData);
					GameObject itemObject = null;
					
					// If the item's packId already has textures loaded, the object is added and
					// pulsed at once; otherwise the "resources" entry is downloaded first.
					if(DataManager.GetInstanse().itemsTextureList.ContainsKey(itemData.packId))
					{
						Hide();
						gameScene.ShopDialogScript.Hide();
						itemObject = gameScene.AddItem(itemData);
						manager.DialogManager.GetInstance().HideLoadingScreen();
						itemObject.GetComponent<item.ItemController>().PingPongItem();
					}
					else
					{
						try
						{
							// Here AddItem, HideLoadingScreen and PingPongItem run only in the
							// download success callback, while both dialogs are hidden as soon as
							// the download starts.
							loader.DataLoader.getInstance().DownloadItemsResources((IDictionary)resObj["resources"],new loader.DataLoader.OnDataLoadSuccess(() => {
								itemObject = gameScene.AddItem(itemData);
								manager.DialogManager.GetInstance().HideLoadingScreen();
								itemObject.GetComponent<item.ItemController>().PingPongItem();
							}));	
							Hide();
							gameScene.ShopDialogScript.Hide();
						}
						catch(System.Exception ex)
						{
							// If the download call throws, the exception is logged, sent through
							// SendLog and the quit/restart alert is shown.
							Debug.Log(ex.Message);
							Debug.Log(ex.StackTrace);
							HttpClientManager.getInstance().SendLog(ex);
							manager.DialogManager.GetInstance().ShowAlertDialog(null, StringsConstants.JSON_ERROR, StringsConstants.quit, StringsConstants.restart, false, new EventDelegate.Callback(delegate(){
								gameScene.QuitApplication();
							}), new EventDelegate.Callback(GlobalScene.RestartGame), null, false);
						}		
					}
				}));
			};
			
			// The placement string is sent as a literal.
			HttpClientManager.getInstance().BuyItem(itmData.ItemId, "dir:1,x:-1,y:-1,flip:1,zoom:0", false, util.Global.sizeString, requestObj);
		}
	}

	public override void Hide()
	{
		// Shop touches are re-enabled before the base hide, so closing this dialog by any path
		// hands input back to the shop.
		this.gameScene.ShopDialogScript.EnableShopTouches();
		base.Hide();
	}
}
