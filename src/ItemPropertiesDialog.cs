/*
 * Shows a small button panel beside a placed item in the cage, with buttons to sell it, move it,
 * flip it and zoom it. Show binds the panel to an ItemController and records the static
 * userItemId. It then toggles the sell button and the zoom group based on the item's type, resizes
 * the background to the number of visible slots and clamps the panel's position so its collider
 * stays on screen. The flip and zoom methods change the item's transform and data and set
 * isPositionChanged. Selling and moving go through alert dialogs, HttpClientManager,
 * InventoryManager or the cage switch dialog. RemovingItem handles a successful sale on the main
 * thread. AddFriend only exposes a button field.
 */
using UnityEngine;
using System.Collections.Generic;
using DataLut = data; 
using ItemData = data.ItemData;
using DialogManager = manager.DialogManager;
using HttpClientManager = manager.HttpClientManager;
using Constants = util.Constants;
using Global = util.Global;
using Util = util.Util;
using InventoryManager = manager.InventoryManager;
using ItemController = item.ItemController;

public class ItemPropertiesDialog : Dialog{

	public UIButton sellBtn;
	public UIButton switchBtn;
	public UIButton minusBtn;
	public UIButton plusBtn;
	public UIButton editBtn;
	public UISprite background;
	public UISprite button;
	public UITable buttonsTable;
	
	/// <summary>
	/// Static and overwritten on every Show; the sell request and removeItemById use whatever value
	/// the last Show stored.
	/// </summary>
	public static string userItemId{ get; set; }

	public ItemData itemData;
	
	private static readonly int buttonsMaxCount = 3;
	private BoxCollider2D bgCollider;
	private GameScene gameScene;
	/// <summary>
	/// itemController is the controller passed to Show, and item is looked up by userItemId through
	/// gameScene.GetItemById. Flipping, zooming and sell checks act on item; the sell action and
	/// the inventory move use itemController.
	/// </summary>
	private ItemController itemController;
	// item controled
	private ItemController item; 
	
	/// <summary>
	/// The zoom methods keep the item's y scale between these two bounds: 0.6 and 1.8.
	/// </summary>
	public static float ZOOM_MAX_SCALE = 1.8f;
	public static float ZOOM_MIN_SCALE = 0.6f;
	
	public static float ZOOM_MAX_VALUE = 0.4f;
	public static float ZOOM_MIN_VALUE = -0.4f;
	
	private float bgDefaultWidth;
	private float zoomStep = 0.3f;
	/// <summary>
	/// Starts at buttonsMaxCount (3). The sell button counts as one slot, and the plus, minus and
	/// edit buttons together count as one slot; each hide or show changes the count by exactly one.
	/// </summary>
	private int visibleButtonsCount = buttonsMaxCount;
	private bool firstTime = true;
	
	void Start () 
	{

	}

	public void Show(ItemController itemController, GameScene gameScene)
	{
		base.Show ();
		this.gameScene = gameScene;
		this.itemData = itemController.itemData;
		this.itemController = itemController;
		userItemId = itemData.userItemId;
		// the first invokation calling
		if(firstTime)
		{
			// The background width is cached on the first Show, before any slot is hidden, so
			// SetBgWidth always subtracts from the full three-slot width.
			this.bgDefaultWidth = this.background.width;
			firstTime = false;
			bgCollider = GetComponent<BoxCollider2D>();
		}
		
		this.item = gameScene.GetItemById(userItemId);
		
		// Collect items can't be sold; Easter collect items count as collect items only while
		// enableEaster is on.
		if(this.itemData.isTypeCollect || (this.itemData.isTypeEasterCollect && DataManager.GetInstanse().userData.configData.enableEaster))
		{
			HideSellContainer();
		}
		else
		{
			ShowSellContainer();
		}
		
		// The zoom group is shown only when the item's type string is exactly "decorative".
		if(this.itemData.itemTypeString.Equals("decorative"))
		{
			ShowZoom();
		}
		else
		{
			HideZoom();
		}
		
		Vector2 itemScreenPos;
		
		Camera uiCamera = InputController.GetInstance().uiCamera;
		
		// origin and topRight are the UI camera's world coordinates for the bottom-left and
		// top-right screen corners. The item's point, taken at getY, is projected through the main
		// camera to the screen and then into the same UI world space.
		Vector3 origin = uiCamera.ScreenToWorldPoint(Vector3.zero);
		Vector2 topRight = uiCamera.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height));
		itemScreenPos = Camera.main.WorldToScreenPoint(new Vector3(itemController.transform.position.x, itemController.getY(), itemController.transform.position.z));
		itemScreenPos = uiCamera.ScreenToWorldPoint(itemScreenPos);
		
		Vector2 dialogColliderSize = bgCollider.size;
		
		// Clamps horizontally by half the collider width. For example, with a collider width of 2
		// and the item 0.5 right of origin.x, the panel center moves to origin.x + 1. The vertical
		// check below works the same way.
		if(itemScreenPos.x - dialogColliderSize.x / 2 <= origin.x)
		{
			itemScreenPos = new Vector2(origin.x + dialogColliderSize.x / 2, itemScreenPos.y);
		}
		else if(itemScreenPos.x + dialogColliderSize.x / 2 >= topRight.x)
		{
			itemScreenPos = new Vector2(topRight.x - dialogColliderSize.x / 2, itemScreenPos.y);
		}
		
		// dialog's can not be visible to top
		if(itemScreenPos.y - dialogColliderSize.y / 2 <= origin.y)
		{
			itemScreenPos = new Vector2(itemScreenPos.x, origin.y + dialogColliderSize.y / 2);
		}
		else if(itemScreenPos.y + dialogColliderSize.y / 2 >= topRight.y)
		{
			itemScreenPos = new Vector2(itemScreenPos.x, topRight.y - dialogColliderSize.y / 2);
		}
		
		// Positions the panel through gameScene.itemPropertiesDialogScript, the scene's reference
		// to this dialog, rather than through this object's transform.
		gameScene.itemPropertiesDialogScript.transform.position = itemScreenPos;
	}
	
	/*
	 * Showing and hiding buttons methods
	 * For each button
	 *  	1) hide or show button
	 * 		2) change visibleButtonsCount
	 * 		3) translate buttons 
	 */
	public void HideSellContainer()
	{
		// The activeSelf guard makes repeated calls safe: visibleButtonsCount can't drift below or
		// above the real number of visible slots.
		if(this.sellBtn.gameObject.activeSelf)
		{
			this.sellBtn.gameObject.SetActive(false);
			visibleButtonsCount--;
			SetBgWidth();
			buttonsTable.Reposition();
		}
	}
	
	public void ShowSellContainer()
	{
		if(!this.sellBtn.gameObject.activeSelf)
		{
			this.sellBtn.gameObject.SetActive(true);
			visibleButtonsCount++;
			SetBgWidth();
			buttonsTable.Reposition();
		}
	}
	
	public void HideZoom()
	{
		// Zoom logic
		// if zoom already hidden, then do nothing
		if(this.editBtn.gameObject.activeSelf)
		{
			// Three buttons go, but visibleButtonsCount drops by only one, because the zoom group
			// is a single slot.
			this.plusBtn.gameObject.SetActive(false);
			this.minusBtn.gameObject.SetActive(false);
			this.editBtn.gameObject.SetActive(false);
			visibleButtonsCount--;
			SetBgWidth();
			buttonsTable.Reposition();
		}
	}
	
	public void ShowZoom()
	{
		// if zoom already showing, then do nothing
		if(!this.editBtn.gameObject.activeSelf)
		{
			this.plusBtn.gameObject.SetActive(true);
			this.minusBtn.gameObject.SetActive(true);
			this.editBtn.gameObject.SetActive(true);
			visibleButtonsCount++;
			SetBgWidth();
			buttonsTable.Reposition();
		}
	}
	
	public void SetBgWidth()
	{
		// Each hidden slot removes one button width plus padding on both sides. For example, with
		// a default of 300, a button width of 80, padding.x 5 and one slot hidden, the width is
		// 300 - 90 = 210.
		this.background.width = (int)(bgDefaultWidth - (this.button.width + 2 * buttonsTable.padding.x) * (buttonsMaxCount - visibleButtonsCount));
	}
	
	public void FlipItem()
	{
		// isFlipped and the sign of the x scale are inverted together, so a flipped item has a
		// negative x scale.
		this.item.itemData.isFlipped *= -1;
		this.item.gameObject.transform.localScale = new Vector2(-1 * this.item.gameObject.transform.localScale.x, this.item.gameObject.transform.localScale.y);
		// item Update send logic and flip animation changes
		this.item.FlipItem();
		// item Update send logic
		this.item.isPositionChanged = true;
		
	}

	public void ZoomMinusItem()
	{
		// Shrinking is allowed only while the rounded y scale is at least 90 (0.6 + 0.3). For
		// example, 1.2 goes to 0.9 and then 0.6, and at 0.6 the check fails. Comparing rounded
		// hundredths avoids float noise.
		if(Mathf.Round(this.item.gameObject.transform.localScale.y * 100) >= Mathf.Round((ZOOM_MIN_SCALE + zoomStep) * 100))
		{
			this.item.itemData.zoomValue -= zoomStep;
			// Multiplying the step by isFlipped shrinks the magnitude of x on both sides of zero.
			// For example, with isFlipped at -1, an x of -1.2 becomes -0.9.
			float xScale = this.item.gameObject.transform.localScale.x - this.item.itemData.isFlipped * this.zoomStep;
			this.item.gameObject.transform.localScale = new Vector2(xScale,this.item.gameObject.transform.localScale.y - this.zoomStep);
	
			// item Update send logic to backend
			this.item.isPositionChanged = true;
			
			// Repeated ±0.3 steps can leave y slightly below 1, for example at 0.9999; a value in
			// (0.99, 1) is snapped back to exactly 1.
			if(this.item.gameObject.transform.localScale.y > 0.99f)
			{
				if(this.item.gameObject.transform.localScale.y < 1f)
				{
					this.item.gameObject.transform.localScale = new Vector2(this.item.gameObject.transform.localScale.x, 1f);
				}
			}
			this.item.ChangeItemSize();
		}
	}
	
	public void ZoomPlusItem()
	{
		// Growing is allowed only while the rounded y scale is at most 150 (1.8 - 0.3). For
		// example, 1.5 goes to 1.8, and at 1.8 it stops.
		if(Mathf.Round(this.item.gameObject.transform.localScale.y * 100) <= Mathf.Round((ZOOM_MAX_SCALE - zoomStep) * 100))
		{
			this.item.itemData.zoomValue += zoomStep;
			float xScale = this.item.gameObject.transform.localScale.x + this.item.itemData.isFlipped * this.zoomStep;
			this.item.gameObject.transform.localScale = new Vector2(xScale,this.item.gameObject.transform.localScale.y + this.zoomStep);
			
			// item Update send logic
			this.item.isPositionChanged = true;

			if(this.item.gameObject.transform.localScale.y > 0.99f)
			{
				if(this.item.gameObject.transform.localScale.y < 1f)
				{
					this.item.gameObject.transform.localScale = new Vector2(this.item.gameObject.transform.localScale.x, 1f);
				}
			}
			this.item.ChangeItemSize();
		}
	}
	
	/*
	 * Sell item method
	 * Init Selling logic
	 * Show alert dialog
	 */
	public void SellItem()
	{
		// check, whether item exists
		if(this.item == null)
		{
			return;
		}
		
		// The sell price comes from item.itemData.sellPriceCoins; confirming runs the lambda
		// below, and cancel only closes the alert.
		manager.DialogManager.GetInstance().ShowAlertDialog(null, string.Format(StringsConstants.sellItemMessage, this.item.itemData.sellPriceCoins), StringsConstants.SELL_BUTTON,
		                                                    StringsConstants.cancel, false, new EventDelegate.Callback( () => {
																Hide();
																manager.DialogManager.GetInstance().HideAlertDialog();
																// check, if this is the set item
																if(this.item.itemData.isStandable && gameScene.GetStandableItemCount() <= 1)
																{
																	// The last standable item can't be sold; a toast is
																	// shown instead and no request is sent.
																	util.Util.ShowToastMassage(StringsConstants.stickCount, Color.white, util.Constants.TOAST_TIME);
																}
																else
																{
																	manager.DialogManager.GetInstance().ShowLoadingScreen();

																	HttpClientManager.RequestObject requestObj = new HttpClientManager.RequestObject();
																	requestObj.onSuccess += new HttpClientManager.RequestOnSuccess(SellItemHandle);
																	requestObj.onError += delegate(string errorMessage) { manager.DialogManager.GetInstance().HideLoadingScreen(); };
																	// userItemId is read when the request is sent, not
																	// when the alert was opened.
																	HttpClientManager.getInstance().SellItem(userItemId, requestObj, false);
																}
		                                                    }), new EventDelegate.Callback(manager.DialogManager.GetInstance().HideAlertDialog), null, false);
		

	}

	
	public void SellItemHandle(object jsonObject){
		// The removal is passed to gameScene.RunOnMainThread instead of being run inside the
		// request callback.
		gameScene.RunOnMainThread(new GlobalScene.Runnable(this.RemovingItem));
	}
	
	public void RemovingItem(){
		ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_SELL_ITEM, this.itemController.gameObject, true);
		// Before removal, standable, feed and birdhouse items go through gameScene.flyFromItem.
		if(this.item.itemData.isStandable || this.item.itemData.isFeed || this.item.itemData.isBirdHouse){
			gameScene.flyFromItem(this.item);
		}
		
		gameScene.removeItemById(userItemId);
		
		// Removes the ItemData that Show stored from the current cage's list, keeping the cage
		// data in step with the scene.
		DataManager.GetInstanse().GetUserCurCage().itemDataList.Remove(itemData);
		
		manager.DialogManager.GetInstance().HideLoadingScreen();
	}
	
	public void Move()
	{
		// Collect items skip the inventory-or-cage choice and go straight to the cage switch.
		if(this.itemData.isTypeCollect || (this.itemData.isTypeEasterCollect && DataManager.GetInstanse().userData.configData.enableEaster))
		{
			InitItemSwitch();
		}
		else
		{
			manager.DialogManager.GetInstance().ShowAlertDialog("Move Item", StringsConstants.MOVE_ITEM, StringsConstants.INVENTORY,StringsConstants.OTHER_CAGE, true, new EventDelegate.Callback(MoveItemToInventory),new EventDelegate.Callback(InitItemSwitch), null, true);
		}
		
	}
	
	public void MoveItemToInventory()
	{
		manager.DialogManager.GetInstance().HideAlertDialog();
		// check, whether items count is minimum and this is the set item
		if(this.item.itemData.isStandable && gameScene.GetStandableItemCount() <= 1)
		{
			Hide ();
			util.Util.ShowToastMassage(StringsConstants.stickCountForInventory, Color.white, util.Constants.TOAST_TIME);
			return;
		}
		
		// A full inventory shows a toast and leaves this dialog open; nothing is moved.
		if(manager.InventoryManager.GetInstance().GetInventoryItemsList().Count >= DataManager.GetInstanse().userData.userInventoryItemsLimit)
		{
			util.Util.ShowToastMassage(StringsConstants.INVENTORY_LIMITATION, Color.white, util.Constants.TOAST_TIME);
		}
		else
		{
			Hide ();
			
			if(this.item.itemData.isStandable  || this.item.itemData.isFeed || this.item.itemData.isBirdHouse)
			{
				gameScene.flyFromItem(item);
			}
			manager.DialogManager.GetInstance().ShowLoadingScreen();
			
			// Passes the ItemData from the controller given to Show to InventoryManager; this
			// method never hides the loading screen it shows.
			manager.InventoryManager.GetInstance().addItemToInventory(this.itemController.itemData);
		}
	}
	
	public void InitItemSwitch()
	{
		manager.DialogManager.GetInstance().HideAlertDialog();
		Hide();
		this.gameScene.cagesSwitchDialogScript.Show();
		// The cage switch receives the user's cages, the current cage index and the configured
		// cage count.
		gameScene.cagesSwitchDialogScript.InitSwitchCageView(DataManager.GetInstanse().userData.cages, DataManager.GetInstanse().GetUserCurCage().index, string.Empty, DataManager.GetInstanse().userData.configData.cagesConfig.Count, false, false);
	}
	
}

/// <summary>
/// Holds only a public button reference; its Start is empty.
/// </summary>
public class AddFriend : MonoBehaviour 
{
	public UIButton addBtn;
	
	void Start () 
	{
		
	}
}
