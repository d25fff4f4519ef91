/*
 * Runs the shop and inventory window. A menu button picks a category. ShowShopView fetches that
 * category's list from ShopDataManager, CreateShopItems lays the list out in a pool of at most
 * poolSize reusable tiles, and CreatePagingDots builds the page dots. While the user drags,
 * ItemIsInvisible moves the tile at one end of the pool to the other end and loads the
 * neighbouring data entry, so pool order must match screen order and each tile's itemDataIndex
 * must point into dataList. Tile clicks go through InitFlingerClick to purchase, top-up or
 * sell/move dialogs, and RemoveItem and RemoveBird patch the pool in place afterwards.
 */
using UnityEngine;
using data;
using manager;
using System.IO;
using util;
using System;
using System.Collections.Generic;
using System.Collections;
using Object = UnityEngine.Object;

public class ShopDialog : Dialog
{
	/// <summary>
	/// Tells whether the category menu or a category's item list is on screen; ShowShopView
	/// switches to content, while ShowShopMenuPanel and BackToMenuPanel switch back to menu.
	/// </summary>
	public enum ShopMode
	{
		menu,
		content
	};

	public ShopMode CurrentMode {
		get;
		set;
	}

	/// <summary>
	/// Category key of the list being shown. ShowShopView, CreateShopItems, InitFlingerClick and
	/// SetCapacity all read it, so it must be set before ShowShopView runs. An empty string means
	/// nothing has been opened yet, and UpdateObjects then does nothing.
	/// </summary>
	public string curCategory = string.Empty;

	public UILabel curCategoryLabel;
	public UILabel capacity;
	public UIButton newButton;
	public UIButton birdButton;
	public UIButton decorButton;
	public UIButton accessoriesButton;
	public UIButton themeButton;
	public UIButton inventory;

	public GameObject shopMenuPanel;
	public GameObject shopContentPanel;
	
	public UIPanel shopDraggablePanel; // used to drag between categorys
	public UIPanel shopPanel;
	public UIScrollView scrollPanel; // used to scroll items inside of the category
	public GameObject dotsGridView;

	public GameObject flingerItemPrefab;
	public GameObject pagingDotPrefab;
	
	/// <summary>
	/// Tile objects in screen order: slot 0 holds the lowest data index and the last slot the
	/// highest. ItemIsInvisible and RemoveInventoryItem rotate this list instead of creating new
	/// tiles.
	/// </summary>
	private IList<GameObject> itemsPool = new List<GameObject>();
	public UIGrid uiGrid; // hold all visible items (for the current category)
	private IList<GameObject> pagingDots = new List<GameObject>();
	
	private FlingerItem flingerItem;
	private FlingerItem currentInventoryItem;

	public UIButton closeBtn;
	private GameScene gameScene;

	/// <summary>
	/// The list currently laid out. Tiles hold indexes into it, and RemoveInventoryItem and
	/// RemoveItem change it in place.
	/// </summary>
	private IList<FlingerItemData> dataList;
	
	private bool firstTime = true;
	
	private UserData userData;

	private DotItem dotItem;
	private int itemsPerDot;
	private int dotCount;

	/// <summary>
	/// Index in dataList of the data shown by pool slot 0 when the layout is built.
	/// CreatePagingDots uses it to pick the highlighted dot.
	/// </summary>
	private int curItemsStartIndex;

	/// <summary>
	/// Upper bound on tiles. CreateShopItems uses the smaller of this and the list length, but
	/// InitDotClick and ItemIsInvisible index the pool up to this field directly.
	/// </summary>
	private int poolSize = 10; // num of items to display at the same time

	private int newTabDefaultCheckedLevel = 5; //On default, on new tab, user can see new items only from specific level
	/// <summary>
	/// Paging limits. Up to dotMaxCount * defaultItemsPerDot (200) entries get one dot per ten
	/// items; longer lists are spread over exactly dotMaxCount dots.
	/// </summary>
	private int dotMaxCount = 20;
	private int defaultItemsPerDot = 10;

	public UIButton shopPanelCoinButton;
	public UIButton shopPanelFeatherButton;
	public UIButton inventoryBirdsBtn;
	public UIButton inventoryItemsBtn;
	public UILabel shopPanelCoinLabel;
	public UILabel shopPanelFeatherLabel;
	public UILabel emptyItemsLabel;
	public UISprite featuredIcon;

	public UIToggle birdToggle;
	public UIToggle itemToggle;

	/// <summary>
	/// Set by CreateShopItems so that the next Update applies dragAmountX to the scroll view, one
	/// frame after the tiles are built.
	/// </summary>
	private bool updateScrollBar = false;
	private float dragAmountX = 0;

	private int curDotIndex;
	
	/// <summary>
	/// Set while ItemIsInvisible is rotating the pool. A call that finds it set waits a single
	/// frame and then carries on.
	/// </summary>
	private bool isUpdatingList;

	/// <summary>
	/// Signed count of ItemIsInvisible calls in the current scroll direction: positive for positive
	/// x momentum, negative for negative. ItemIsInvisible uses it to skip calls.
	/// </summary>
	private int invisibleCount = 0;

	/// <summary>
	/// True from each CreateShopItems call until the user starts a drag, so no tile is recycled
	/// while a freshly built layout settles.
	/// </summary>
	private bool skipItemIsInvisibleCall = true;

	/// <summary>
	/// World-space distance between neighbouring tiles. -1 means not yet measured; ItemIsInvisible
	/// measures it once from pool slots 0 and 1 and keeps the value after that.
	/// </summary>
	private float gridCellWidth = -1;

	private readonly int SKIP_COUNT = 3;

	/// <summary>
	/// Starts in menu mode and wires each menu button to its category. Every handler stores
	/// curCategory before calling ShowShopView, because the inventory capacity logic reads the
	/// field rather than the argument.
	/// </summary>
	void Start()
	{
		CurrentMode = ShopMode.menu;
		gameScene = Camera.main.GetComponent<GameScene> ();
		userData = DataManager.GetInstanse().userData;

		EventDelegate.Add(newButton.onClick, () => {
			curCategory = ShopDataManager.CATEGORY_NEW;
			ShowShopView(ShopDataManager.CATEGORY_NEW);
		});

		EventDelegate.Add(birdButton.onClick, () => {
			curCategory = ShopDataManager.CATEGORY_BIRDS;
			ShowShopView(ShopDataManager.CATEGORY_BIRDS);
		});

		EventDelegate.Add(decorButton.onClick, () => {
			curCategory = ShopDataManager.CATEGORY_DECORATIVE;
			ShowShopView(ShopDataManager.CATEGORY_DECORATIVE);
		});

		EventDelegate.Add(inventory.onClick, () => {
			curCategory = ShopDataManager.INVENTORY_BIRDS;
			ShowShopView(ShopDataManager.INVENTORY_BIRDS);
			// Opening the inventory always starts on birds, so the bird toggle is switched on to
			// match.
			birdToggle.value = true;
		});

		EventDelegate.Add(themeButton.onClick, () => {
			curCategory = ShopDataManager.CATEGORY_THEME;
			ShowShopView(ShopDataManager.CATEGORY_THEME);
		});

		EventDelegate.Add(accessoriesButton.onClick, () => {
			curCategory = ShopDataManager.CATEGORY_INTERRACTION;
			ShowShopView(ShopDataManager.CATEGORY_INTERRACTION);
		});
		
		// Starting a drag is what allows ItemIsInvisible to recycle tiles again after a rebuild.
		scrollPanel.onDragStarted = delegate {

			skipItemIsInvisibleCall = false;
		};
	}

	/// <summary>
	/// Switches the inventory view to birds. The guard stops a rebuild, and the reset of the scroll
	/// position that comes with it, when birds are already shown.
	/// </summary>
	public void SetInventoryBirds()
	{
		if (curCategory.Equals(ShopDataManager.INVENTORY_BIRDS))
			return;

		curCategory = ShopDataManager.INVENTORY_BIRDS;
		ShowShopView(ShopDataManager.INVENTORY_BIRDS);
	}

	public void SetInventoryItems()
	{
		if (curCategory.Equals(ShopDataManager.INVENTORY_ITEMS))
			return;
		
		curCategory = ShopDataManager.INVENTORY_ITEMS;
		ShowShopView(ShopDataManager.INVENTORY_ITEMS);
	}

	/// <summary>
	/// Rebuilds the current category only when the dialog is open and a category has been chosen,
	/// then closes any purchase or alert dialogs left over the shop.
	/// </summary>
	public void UpdateObjects()
	{
		if (curCategory.Equals(string.Empty) || !IsOpen)
			return;

		ShowShopView(curCategory);

		HideOtherDialogs();
	}

	public void HideOtherDialogs()
	{
		DialogManager.GetInstance().HideAlertDialog();
		
		if (gameScene.buyFeathersDialog.IsOpen)
			gameScene.buyFeathersDialog.Hide();
		
		if (gameScene.buyCoinsDialogScript.IsOpen)
			gameScene.buyCoinsDialogScript.Hide();
		
		if (gameScene.birdBuyDialogScript.IsOpen)
			gameScene.birdBuyDialogScript.Hide();

		if (gameScene.itemBuyDialogScript.IsOpen)
			gameScene.itemBuyDialogScript.Hide();
	}

	/// <summary>
	/// Lays out dataList in the tile pool. The start index comes from, in order of precedence: 0
	/// when the whole list fits in the pool; otherwise the tile whose ItemId or BirdId equals id;
	/// otherwise the position saved for this category by BackToMenuPanel. If id matches nothing,
	/// the previous start index stays. Near the end of a long list, the start is pulled back so the
	/// pool stays full, and the scroll offset is stored for Update to apply.
	/// </summary>
	public void CreateShopItems(string id = "")
	{
		invisibleCount = 0;
		skipItemIsInvisibleCall = true;

		if (dataList.Count == 0) {

			emptyItemsLabel.gameObject.SetActive(true);
			emptyItemsLabel.text = StringsConstants.NO_ITEMS_SHOP;
		} else {
			emptyItemsLabel.gameObject.SetActive(false);
		}

		// This local hides the field of the same name. When the pool is empty, new tiles are made
		// from the prefab; otherwise existing tiles are reused by slot.
		bool firstTime = (itemsPool.Count == 0);
		int poolSize = dataList.Count < this.poolSize ? dataList.Count : this.poolSize;

		if (dataList.Count == poolSize) {
			curItemsStartIndex = 0;
		} else if (id.Equals (string.Empty)) {
			// Resumes at the data index that BackToMenuPanel saved for this category on the last
			// visit.
			curItemsStartIndex = ShopDataManager.GetInstance().GetCurCagegoryIndex (curCategory);
		} else {
			for (int i = 0; i < dataList.Count; i ++) {
				if ((dataList [i] is ShopItemData &&
					(dataList [i] as ShopItemData).ItemId.Equals(id)) ||
			    	(dataList [i] is ShopBirdData &&
					(dataList [i] as ShopBirdData).BirdId.Equals(id))) {

					curItemsStartIndex = i;
					break;
				}
			}
		}

		// The end index is fixed before the start may be pulled back below, so the loop can run
		// past the list; the i >= dataList.Count check stops it.
		int curItemsEndIndex = curItemsStartIndex + poolSize;
		dragAmountX = 0f;


		// Example: 25 entries, start 20. Only 5 entries remain, which is fewer than 10, so offset
		// = (10 - 25) + 20 = 5. The start moves to 15 and the loop fills the tiles with entries 15
		// to 24. dragAmountX is offset times objectsWidth / (widthDiff * poolSize), using the
		// scroll bounds as they are before the reset.
		if (dataList.Count - curItemsStartIndex < this.poolSize && dataList.Count > this.poolSize) {
			int offset = (this.poolSize - dataList.Count) + curItemsStartIndex;
			float panelWidth = (float)shopPanel.width;
			float objectsWidth = (float)scrollPanel.bounds.size.x;
			float widthDiff = objectsWidth - panelWidth;
			float dragableWidth = objectsWidth / (widthDiff * this.poolSize);

			dragAmountX = (float)(offset * dragableWidth);
			curItemsStartIndex -= offset;
		}

		scrollPanel.ResetPosition();

		for (int i = curItemsStartIndex, j = 0; i < curItemsEndIndex; i++, j++)
		{
			if (i >= dataList.Count) {
				break;
			}

			GameObject item = (firstTime)
				? NGUITools.AddChild (uiGrid.gameObject, flingerItemPrefab)
				: itemsPool [j];

			FlingerItem flingerItem = item.GetComponent<FlingerItem> ();
			flingerItem.itemNumber = j;
			flingerItem.itemDataIndex = i;
			flingerItem.shopDialog = this;

			// Old click handlers are cleared before new ones are added, because a reused tile
			// would otherwise fire its previous handlers as well.
			flingerItem.InitFlingerItem (dataList [i]);
			flingerItem.buyBtn.onClick.Clear ();
			flingerItem.panel.GetComponent<UIButton> ().onClick.Clear ();

			// init click events
			EventDelegate.Add(flingerItem.buyBtn.onClick, delegate {
				InitFlingerClick (flingerItem, flingerItem.image.mainTexture);
			});
			
			EventDelegate.Add(flingerItem.panel.GetComponent<UIButton> ().onClick, delegate {
				InitFlingerClick (flingerItem, flingerItem.image.mainTexture);
			});
			
			itemsPool.Add (item);
		}

		scrollPanel.ResetPosition();

		this.firstTime = false;
		updateScrollBar = true;
	}

	/// <summary>
	/// Rebuilds the dot row. The highlighted dot is the start index divided by itemsPerDot, clamped
	/// to the last dot. Example: start 15 with 10 per dot gives dot 1. With zero dots the index
	/// becomes -1 and no dot is highlighted.
	/// </summary>
	public void CreatePagingDots(int dotsCount)
	{
		curDotIndex = curItemsStartIndex / itemsPerDot;

		if(curDotIndex >= dotsCount)
			curDotIndex = dotsCount - 1;

		// This loop can only end because each destroyed child is detached from the grid right
		// away; otherwise childCount would never drop.
		while (dotsGridView.transform.childCount > 0)
		{
			NGUITools.Destroy(dotsGridView.transform.GetChild(0).gameObject);
		}
		
		pagingDots.Clear();

		for (int i = 0; i < dotsCount; i++) {
			GameObject item = NGUITools.AddChild (dotsGridView, pagingDotPrefab);
			pagingDots.Add(item);
			dotItem = item.GetComponent<DotItem>();

			if(i == curDotIndex)
			{
				dotItem.dotToggleBtn.value = true;
			}

			// Copies the loop variable so each dot's handler keeps its own index.
			var index = i;
			EventDelegate.Add(dotItem.dotToggleBtn.GetComponent<UIButton>().onClick, delegate {
				InitDotClick(index);
			});
		}

		dotsGridView.GetComponent<UIGrid>().Reposition();
	}

	/// <summary>
	/// Jumps to a dot's page. The pool is reloaded in place starting at index * itemsPerDot, and
	/// the data index wraps past the end of the list. Example: 25 entries, dot 2, ten tiles: the
	/// tiles show 20 to 24 and then 0 to 4.
	/// </summary>
	public void InitDotClick(int index)
	{
		scrollPanel.ResetPosition();
		scrollPanel.SetDragAmount(0.0f, 0.0f, false);
		
		curDotIndex = index;
		int currIndex = index * itemsPerDot;
		
		for (int i = 0; i < poolSize; i++) {
			int currItemIndex = currIndex + i;
			if(currItemIndex >= dataList.Count) {
				currItemIndex -= dataList.Count;
			}
			itemsPool[i].GetComponent<FlingerItem>().InitFlingerItem (dataList [currItemIndex]);
			itemsPool[i].GetComponent<FlingerItem>().itemDataIndex = currItemIndex;
		}
		
		scrollPanel.ResetPosition();
	}
	
	/// <summary>
	/// Handles a tap on a tile according to the tile's data type. Shop entries check level, then
	/// feathers, then coins (and, for birds, the cage limit) before opening the matching dialog.
	/// Inventory entries open a sell or move-to-cage alert and are remembered in
	/// currentInventoryItem for RemoveItem and RemoveBird.
	/// </summary>
	public void InitFlingerClick (FlingerItem flingerItem, Texture image)
	{
		if (flingerItem.flingerItemData == null)
			return;
		
		if (flingerItem.flingerItemData is ShopItemData) {
			ShopItemData item = (ShopItemData) flingerItem.flingerItemData;

			if(!item.HasItem) {
				
				// A shop item that is not owned and has no price in either currency does nothing
				// on tap.
				if (item.BuyPriceFeather == 0 && item.Price == 0) {
					return;
				}
				// The second operand holds only when the category is NEW and the price is zero. So
				// an item passes if the user's level is high enough, or if it is free in coins on
				// the NEW tab.
				if(userData.level >= item.Level || (curCategory.Equals(ShopDataManager.CATEGORY_NEW) &&
				   (!curCategory.Equals(ShopDataManager.CATEGORY_NEW) || item.Price == 0))) {
					// Feathers are checked before coins. With payments disabled a toast is shown;
					// otherwise a top-up dialog opens and the shop's colliders are turned off so
					// the shop cannot be tapped underneath it.
					if (userData.feather < item.BuyPriceFeather) {
						if(DataManager.GetInstanse().userData.configData.disablePayment) {
							Util.ShowToastMassage(StringsConstants.HAVE_NOT_MONEY, Color.white, Constants.TOAST_TIME);
						} else {
							gameScene.buyFeathersDialog.Show();
							InputController.GetInstance().EnableUITouches();
							DisableShopTouches();
						}
					} else if(userData.coin < item.Price) {
						if(DataManager.GetInstanse().userData.configData.disablePayment) {
							Util.ShowToastMassage(StringsConstants.HAVE_NOT_MONEY, Color.white, Constants.TOAST_TIME);
						} else {
							gameScene.buyCoinsDialogScript.Show();
							InputController.GetInstance().EnableUITouches();
							DisableShopTouches();
						}
					} else {
						gameScene.itemBuyDialogScript.buyLabel.text = StringsConstants.buyCage;
						gameScene.itemBuyDialogScript.InitItemBuy(item, image);
						gameScene.itemBuyDialogScript.Show();
						InputController.GetInstance().EnableUITouches();
						DisableShopTouches();
					}
				}
			} else if(item.HasItem && !item.ItemId.Equals(userData.currentTheme)) {
				gameScene.itemBuyDialogScript.buyLabel.text = StringsConstants.set;
				gameScene.itemBuyDialogScript.InitItemBuy(item, image);
				gameScene.itemBuyDialogScript.Show();
			}
		} else if(flingerItem.flingerItemData is ShopBirdData) {
			
			ShopBirdData shopBird = (ShopBirdData) flingerItem.flingerItemData;
			if (userData.level >= shopBird.Level ||
			    (curCategory.Equals(ShopDataManager.CATEGORY_NEW) &&
			    (!curCategory.Equals(ShopDataManager.CATEGORY_NEW) || shopBird.Price == 0))) {
				if (userData.feather < shopBird.BuyPriceFeather) {
					if (DataManager.GetInstanse().userData.configData.disablePayment) {
						Util.ShowToastMassage (StringsConstants.HAVE_NOT_MONEY, Color.white, Constants.TOAST_TIME);
					} else {
						gameScene.buyFeathersDialog.Show ();
						InputController.GetInstance ().EnableUITouches ();
						DisableShopTouches ();
					}
				} else if (userData.coin < shopBird.Price) {
					if (DataManager.GetInstanse ().userData.configData.disablePayment) {
						Util.ShowToastMassage (StringsConstants.HAVE_NOT_MONEY, Color.white, Constants.TOAST_TIME);
					} else {
						gameScene.buyCoinsDialogScript.Show ();
						InputController.GetInstance ().EnableUITouches ();
						DisableShopTouches ();
					}
				} else if (DataManager.GetInstanse ().GetUserCurCage ().getBirdCount () > Constants.BIRD_MAX_COUNT) {
					Util.ShowToastMassage (string.Format (StringsConstants.breedCountLilitMore, Constants.BIRD_MAX_COUNT), Color.white, Constants.TOAST_TIME);
				} else if (DataManager.GetInstanse ().GetUserCurCage ().getBirdCount () == Constants.BIRD_MAX_COUNT) {
					Util.ShowToastMassage (string.Format(StringsConstants.birdCountLimitEqual, Constants.BIRD_MAX_COUNT), Color.white, Constants.TOAST_TIME);
				} else {
					gameScene.birdBuyDialogScript.InitBirdBuy (shopBird, image);
					gameScene.birdBuyDialogScript.Show ();
					InputController.GetInstance ().EnableUITouches ();
					DisableShopTouches ();
				}
			}
		} else if (flingerItem.flingerItemData is BirdData) {
			currentInventoryItem = flingerItem;
			
			BirdData birdData = (BirdData)flingerItem.flingerItemData;
			
			// An inventory bird cannot leave the inventory while the cage is full, so no alert is
			// shown in that case.
			if(DataManager.GetInstanse().GetUserCurCage().getBirdCount() >= Constants.BIRD_MAX_COUNT) {
				Util.ShowToastMassage(string.Format(StringsConstants.CAGE_LIMITATION, Constants.BIRD_MAX_COUNT), Color.white, util.Constants.TOAST_TIME);
				return;
			}
			
			// The first callback sells the creature and the second moves it to the cage; both
			// close the alert first.
			DialogManager.GetInstance().ShowAlertDialog(StringsConstants.INVENTORY_SELL_OR_MOVE_TITLE, 
			                                            string.Format(StringsConstants.INVENTORY_SELL_OR_MOVE_DESC, birdData.name, birdData.sellPriceCoins), 
			                                            StringsConstants.SELL_BUTTON, StringsConstants.MOVE_TO_CAGE_BUTTON,
			                                            true,
			                                            delegate {
				DialogManager.GetInstance().HideAlertDialog();
				InventoryManager.GetInstance().SellCreatureFromInventory(birdData);
			},
			                                            delegate {							
				DialogManager.GetInstance().HideAlertDialog();
				InventoryManager.GetInstance().RemoveCreatureFromInventory(birdData);
			},
			                                            null, true
			                                            );
		} else if (flingerItem.flingerItemData is ItemData) {
			currentInventoryItem = flingerItem;
			
			ItemData itmData = (ItemData)flingerItem.flingerItemData;
			
			DialogManager.GetInstance().ShowAlertDialog(StringsConstants.INVENTORY_SELL_OR_MOVE_TITLE, 
			                                            string.Format(StringsConstants.INVENTORY_SELL_OR_MOVE_DESC, itmData.name, itmData.sellPriceCoins), 
			                                            StringsConstants.SELL_BUTTON, StringsConstants.MOVE_TO_CAGE_BUTTON,
			                                            true, delegate {
				DialogManager.GetInstance().HideAlertDialog();
				InventoryManager.GetInstance().SellItemFromInventory(itmData);
			},
			                                            delegate {	
				DialogManager.GetInstance().HideAlertDialog();
				InventoryManager.GetInstance().removeItemFromInventory(itmData);
			},
			                                            null, true
			                                            );
		}
	}

	/// <summary>
	/// Asks the server to unlock a shop entry for feathers. The unlock kind and its feather price
	/// come from the entry type: theme, other item, or bird, where birds use TYPE_FISH. Nothing is
	/// sent if the user has fewer feathers than the price.
	/// </summary>
	public void UnlockGoods(FlingerItemData flingerItemData)
	{
		string type = string.Empty;
		string code = string.Empty;
		int price = 0;
		
		if (flingerItemData is ShopItemData) {

			var itemData = (ShopItemData)flingerItemData;

			if(itemData.Category.Equals(ShopDataManager.CATEGORY_THEME)) {
				type = UnlockedGoodsManager.TYPE_THEME;
				price = userData.configData.themeUnlockFeather;
			}
			else  {
				type = UnlockedGoodsManager.TYPE_ITEM;
				price = userData.configData.itemUnlockFeather;
			}
			code = itemData.ItemId;

		} else if (flingerItemData is ShopBirdData) {

			var birdData = (ShopBirdData)flingerItemData;

			type = UnlockedGoodsManager.TYPE_FISH;
			code = birdData.BirdId;
			price = userData.configData.fishUnlockFeather;
		}

		int unlockPrice = price;
		FlingerItemData goodsData = flingerItemData;
		FlingerItem flingItem = flingerItem;

		if(userData.feather < unlockPrice)	{
			return;
		}

		DialogManager.GetInstance().ShowLoadingScreen();

		var requestObject = new HttpClientManager.RequestObject();
		// Both callbacks hop to the main thread through RunOnMainThread before touching the UI. On
		// success the loading screen is hidden and "unlock_id" is read, defaulting to 0.
		requestObject.onSuccess += delegate(object response) {
			var jsonObject = (IDictionary) response;
			gameScene.RunOnMainThread(new GlobalScene.Runnable (delegate() {

				DialogManager.GetInstance().HideLoadingScreen();

				int unlockId = Util.OptInt(jsonObject, "unlock_id", 0);
			}));

		};
		// Any request error offers only quit or restart.
		requestObject.onError += delegate(string errorMessage) {

			gameScene.RunOnMainThread(new GlobalScene.Runnable (delegate() {
				
				DialogManager.GetInstance().ShowAlertDialog(
					null,
					StringsConstants.JSON_ERROR, StringsConstants.quit, StringsConstants.restart,
					false,
					delegate() {
						gameScene.QuitApplication();
					}, 
					GlobalScene.RestartGame,
					null, false
					);
				
			}));
			
		};
		
		HttpClientManager.getInstance().UnlockGood(code, type, requestObject);
	}

	/// <summary>
	/// dataList must be assigned before CreateShopItems, which reads it directly.
	/// </summary>
	public void InitShopView(IList<FlingerItemData> flingerItemDataList, string id = "")
	{
		dataList = flingerItemDataList;
		CreateShopItems(id);
	}
	
	public void ShowShopMenuPanel() {
		if (shopMenuPanel != null) {
			CurrentMode = ShopMode.menu;
			shopMenuPanel.SetActive (true);
		}
	}

	public void HideShopMenuPanel() {
		if (shopMenuPanel != null) {
			shopMenuPanel.SetActive (false);
		}
	}

	/// <summary>
	/// Before going back to the menu, stores the data index of the first pool tile that reports
	/// itself visible as this category's resume position; CreateShopItems reads it on the next
	/// visit. Slots past the pool's length and null slots are skipped.
	/// </summary>
	public void BackToMenuPanel() {
		if (shopMenuPanel != null && shopContentPanel != null) {

			for (int i = 0; i < poolSize; i++) {
				if(i >= itemsPool.Count) {
					continue;
				}

				if (itemsPool[i] == null) {
					continue;
				}

				if (itemsPool[i].gameObject != null) {
					FlingerItem itm = itemsPool[i].gameObject.GetComponent<FlingerItem> ();
					
					if ((itm.verifyVisibility ())) {
						ShopDataManager.GetInstance ().SetCurCategoryIndex (itm.itemDataIndex, curCategory);
						break;
					}
				}
			}

			shopContentPanel.SetActive (false);
			shopMenuPanel.SetActive (true);
			if (capacity.gameObject.activeSelf)
				capacity.gameObject.SetActive (false);
			CurrentMode = ShopMode.menu;

		}
	}

	/// <summary>
	/// Clears the old tiles, fetches the category's list and rebuilds tiles, title, capacity and
	/// dots. A null list closes the whole dialog. Example of the dot maths: 25 entries give 25 / 10
	/// = 2 dots; 250 entries exceed 200, so there are 20 dots of 250 / 20 = 12 items each.
	/// </summary>
	public void ShowShopView(string category, string id = "") {
		CurrentMode = ShopMode.content;
		ClearShopView();
		if (shopMenuPanel != null && shopContentPanel != null) {
			shopContentPanel.SetActive(true);
			shopMenuPanel.SetActive(false);
			var categories = ShopDataManager.GetInstance ().GetList (category);
			if (categories == null) {
				Hide ();
				return;
			}
			InitShopView (categories, id);
			SetShopTitle (category);
			// For items, capacity counts InventoryManager's full item list rather than the tiles;
			// RemoveItem shows that several copies of one item share a tile with a counter.
			if (curCategory.Contains (ShopDataManager.CATEGORY_INVENTORY)) {
				
				int count = 0;
				
				if(curCategory.Equals(ShopDataManager.INVENTORY_ITEMS)) {
					count = InventoryManager.GetInstance().GetInventoryItemsList().Count;
				} else {
					count = categories.Count;
				}
				
				SetCapacity(count, curCategory);
			}

			itemsPerDot = defaultItemsPerDot;

			if(dataList.Count > itemsPerDot * dotMaxCount) {
				dotCount = dotMaxCount;
				itemsPerDot = dataList.Count / dotCount;
			}
			else {
				dotCount = dataList.Count / itemsPerDot;
			}

			CreatePagingDots(dotCount);
		}

		shopDraggablePanel.Refresh ();
		uiGrid.Reposition ();
	}

	/// <summary>
	/// A count of zero hides the capacity label. Otherwise the bird limit is written first and
	/// replaced by the item limit for the item inventory.
	/// </summary>
	public void SetCapacity(int curCount, string category) {

		if(curCount == 0) {
			capacity.gameObject.SetActive(false);
			return;
		}

		capacity.text = string.Format(StringsConstants.CAPACITY, curCount, userData.userInventoryBirdsLimit);
		capacity.gameObject.SetActive(true);

		if(category.Equals(ShopDataManager.INVENTORY_ITEMS)) {
			capacity.text = string.Format(StringsConstants.CAPACITY, curCount, userData.userInventoryItemsLimit);
		}
	}

	public void SetShopTitle(string category) {

		birdToggle.gameObject.SetActive (false);
		itemToggle.gameObject.SetActive (false);

		// On the NEW tab, the featured indicators are hidden when the shop JSON cache file exists
		// and the stored shop items version equals the configured one. Otherwise they are shown,
		// but only outside friend view and from FEATURED_BUTTON_LEVEL up.
		if (category.Equals (ShopDataManager.CATEGORY_NEW)) {
			curCategoryLabel.text = StringsConstants.FEATURED;

			int lastPeakItemsVersion = PreferenceManager.getInstance().GetShopItemsVersion();

			if(File.Exists(ShopDataManager.PATH_JSON_CACHE) && lastPeakItemsVersion == DataManager.GetInstanse().userData.configData.shopItemsVersion) {
				if(gameScene != null && Global.currentViewMode != Global.ViewMode.viewModeFriend) {
					gameScene.shopInfoSprite.gameObject.SetActive(false);
					gameScene.ShopDialogScript.featuredIcon.gameObject.SetActive(false);
				}
			}
			else {
				if(gameScene != null && Global.currentViewMode != Global.ViewMode.viewModeFriend && DataManager.GetInstanse().userData.level >= Constants.FEATURED_BUTTON_LEVEL) {
					gameScene.shopInfoSprite.gameObject.SetActive(true);
					gameScene.ShopDialogScript.featuredIcon.gameObject.SetActive(true);
				}
			}
		} else if (category.Equals (ShopDataManager.CATEGORY_BIRDS)) {
			curCategoryLabel.text = StringsConstants.BIRDS;
		} else if (category.Equals (ShopDataManager.CATEGORY_DECORATIVE)) {
			curCategoryLabel.text = StringsConstants.DECORATIONS;
		} else if (category.Equals (ShopDataManager.CATEGORY_INTERRACTION)) {
			curCategoryLabel.text = StringsConstants.ACCESSORIES;
		} else if (category.Equals (ShopDataManager.CATEGORY_THEME)) {
			curCategoryLabel.text = StringsConstants.THEME;
		} else if (category.Contains (ShopDataManager.CATEGORY_INVENTORY)) {
			curCategoryLabel.text = StringsConstants.INVENTORY;
			birdToggle.gameObject.SetActive (true);
			itemToggle.gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Coroutine that rotates one tile from one end of the pool to the other. After one rotation,
	/// the next two calls in the same direction are skipped. Trace with positive momentum: count 0,
	/// no skip, count becomes 1; count 1 and then 2, skip (1 &lt; 3, 2 &lt; 3); count 3, no skip,
	/// and so on. Reversing direction resets the count, after the skip decision for that call has
	/// been made. Nothing happens until a drag has started after the last rebuild, or when the
	/// whole list fits in the pool.
	/// </summary>
	public IEnumerator ItemIsInvisible(int itemNumber) {

		bool skip = false;

		if (invisibleCount > 0) {

			if (invisibleCount < SKIP_COUNT) {
				skip = true;
			}
			
			if (scrollPanel.currentMomentum.x < 0) {
				invisibleCount = 0;
			}

		} else if (invisibleCount < 0) {
			
			if (-invisibleCount < SKIP_COUNT) {
				skip = true;
			}

			if (scrollPanel.currentMomentum.x > 0) {
				invisibleCount = 0;
			}
		}

		if (scrollPanel.currentMomentum.x > 0) {
			invisibleCount ++;
		} else if (scrollPanel.currentMomentum.x < 0) {
			invisibleCount --;
		}


		if (!skipItemIsInvisibleCall && !skip) {

			if (isUpdatingList) {
				yield return null;
			}

			isUpdatingList = true;

			if (dataList.Count > poolSize)
			{
				scrollPanel.UpdatePosition ();

				if (gridCellWidth == -1) {
					var firstObject = itemsPool [0];
					var secondObject = itemsPool [1];

					gridCellWidth = secondObject.transform.position.x - firstObject.transform.position.x;
				}

				// Positive x momentum: if slot 0 already shows entry 0, nothing changes. Otherwise
				// the last tile is moved one cell left of slot 0, loads entry itemDataIndex - 1,
				// and the pool list shifts right so that tile becomes slot 0. Example: tiles
				// showing 5 to 14 become 4 to 13.
				if (scrollPanel.currentMomentum.x > 0) {
					var firstItem = itemsPool [0];
					var flingItem = firstItem.GetComponent<FlingerItem> ();
					var itemDataIndex = flingItem.itemDataIndex;

					if (itemDataIndex == 0) {
						isUpdatingList = false;
						yield break;
					}

					int dotIndex = 0;

					// Finds the dot for a data index: it counts how many full itemsPerDot steps
					// lie strictly below the index, capped at the last dot. Example with 10 per
					// dot: index 25 gives dot 2, index 20 gives dot 1. The index used is the end
					// tile's before the rotation.
					for(int i = 0; i < itemDataIndex && dotIndex < dotCount - 1;) {
						i += itemsPerDot;
						if(i < itemDataIndex) {
							dotIndex++;
						}
					}

					if(dotIndex != curDotIndex) {

						curDotIndex = dotIndex;
						for (int i = 0; i < pagingDots.Count; i++) {
							bool value = (i == curDotIndex) ? true : false;
							pagingDots [i].GetComponent<DotItem> ().dotToggleBtn.value = value;
						}
					}


					var lastItem = itemsPool [itemsPool.Count - 1];
					Vector2 newPos = firstItem.transform.position;
					newPos.x -= gridCellWidth;

					lastItem.transform.position = newPos;
					lastItem.GetComponent<FlingerItem> ().InitFlingerItem (dataList [itemDataIndex - 1]);
					lastItem.GetComponent<FlingerItem> ().itemDataIndex = itemDataIndex - 1;

					for (int i = poolSize - 2; i >= 0; i--) {
						itemsPool [i].GetComponent<FlingerItem> ().itemNumber++;

						itemsPool [i + 1] = itemsPool [i];
					}

					itemsPool [0] = lastItem;

					lastItem.GetComponent<FlingerItem> ().itemNumber = 0;

				} else if (scrollPanel.currentMomentum.x < 0) {

					var lastItem = itemsPool [poolSize - 1];
					var flingItem = lastItem.GetComponent<FlingerItem> ();
					var itemDataIndex = flingItem.itemDataIndex;

					if (itemDataIndex == dataList.Count - 1) {
						isUpdatingList = false;
						yield break;
					}

					int dotIndex = 0;

					for(int i = 0; i < itemDataIndex && dotIndex < dotCount - 1;) {
						i += itemsPerDot;
						if(i < itemDataIndex) {
							dotIndex++;
						}
					}
					
					if(dotIndex != curDotIndex) {
						
						curDotIndex = dotIndex;
						for (int i = 0; i < pagingDots.Count; i++) {
							bool value = (i == curDotIndex) ? true : false;
							pagingDots [i].GetComponent<DotItem> ().dotToggleBtn.value = value;
						}
					}
					

					var firstItem = itemsPool [0];
					Vector2 newPos = lastItem.transform.position;
					newPos.x += gridCellWidth;
	
					firstItem.transform.position = newPos;
					firstItem.GetComponent<FlingerItem> ().InitFlingerItem (dataList [itemDataIndex + 1]);
					firstItem.GetComponent<FlingerItem> ().itemDataIndex = itemDataIndex + 1;


					for (int i = 1; i < poolSize; i++) {
						itemsPool [i].GetComponent<FlingerItem> ().itemNumber--;
						itemsPool [i - 1] = itemsPool [i];	
					}

					itemsPool [poolSize - 1] = firstItem;
					firstItem.GetComponent<FlingerItem> ().itemNumber = poolSize - 1;
				}

				scrollPanel.UpdatePosition();
			}

			isUpdatingList = false;

		}
	}

	/// <summary>
	/// Removes currentInventoryItem's tile after its entry left the inventory, keeping the tiles in
	/// order. If entries exist past the last tile, the removed tile is recycled at the end to show
	/// the next entry. Else, if entries exist before slot 0, it is recycled at the front. Otherwise
	/// the tile is destroyed and the neighbours close the gap. Example: tiles show 0 to 9 of 20 and
	/// slot 3 is removed: slots 4 to 9 shift back and become 3 to 8, and the freed tile shows the
	/// former entry 10 as index 9.
	/// </summary>
	public void RemoveInventoryItem()
	{
		if (currentInventoryItem != null)
		{						
			int leftMostVisibleItemDataIndex = itemsPool[itemsPool.Count - 1].GetComponent<FlingerItem>().itemDataIndex;
			int rightMostVisibleItemDataIndex = itemsPool[0].GetComponent<FlingerItem>().itemDataIndex;
			int itemPoolIndexToRemove = itemsPool.IndexOf(currentInventoryItem.gameObject);
			
			if(leftMostVisibleItemDataIndex < dataList.Count - 1)
			{
				FlingerItem itemOnLeftMost = itemsPool[itemsPool.Count - 1].GetComponent<FlingerItem>();
				
				Vector2 currItemPosition = itemOnLeftMost.transform.position;
				
				for(int i = itemsPool.Count - 1; i > itemPoolIndexToRemove; i--)
				{
					itemOnLeftMost = itemsPool[i].GetComponent<FlingerItem>();
					itemOnLeftMost.itemNumber--;
					itemOnLeftMost.itemDataIndex--;
					itemsPool[i].transform.position = itemsPool[i-1].transform.position;
				}
				
				itemsPool.Remove(currentInventoryItem.gameObject);
				itemsPool.Add(currentInventoryItem.gameObject);
				
				currentInventoryItem.transform.position = currItemPosition;
				
				// The entry is removed from dataList before the recycled tile reads dataList at
				// the old last index, which now holds the entry that was just past the last tile.
				dataList.Remove(currentInventoryItem.flingerItemData);
				
				itemOnLeftMost = currentInventoryItem.GetComponent<FlingerItem>();
				itemOnLeftMost.InitFlingerItem(dataList[leftMostVisibleItemDataIndex]);
				itemOnLeftMost.itemDataIndex = leftMostVisibleItemDataIndex;
				itemOnLeftMost.itemNumber = itemsPool.Count - 1;
				itemOnLeftMost.shopDialog = this;
				itemOnLeftMost.buyBtn.onClick.Clear();
				itemOnLeftMost.panel.GetComponent<UIButton> ().onClick.Clear();
				// init click events
				EventDelegate.Add(itemOnLeftMost.buyBtn.onClick, delegate {
					InitFlingerClick (itemOnLeftMost, itemOnLeftMost.image.mainTexture);
				});
				
				EventDelegate.Add(itemOnLeftMost.panel.GetComponent<UIButton> ().onClick, delegate {
					InitFlingerClick (itemOnLeftMost, itemOnLeftMost.image.mainTexture);
				});
			}
			else if(rightMostVisibleItemDataIndex > 0)
			{
				FlingerItem itemOnRightMost = itemsPool[0].GetComponent<FlingerItem>();
				
				Vector2 currItemPosition = itemOnRightMost.transform.position;
				
				for(int i = 0; i < itemPoolIndexToRemove; i++)
				{
					itemOnRightMost = itemsPool[i].GetComponent<FlingerItem>();
					itemOnRightMost.itemNumber++;
					itemsPool[i].transform.position = itemsPool[i + 1].transform.position;
				}


				
				for(int i = itemPoolIndexToRemove + 1; i < itemsPool.Count; i++)
				{
					itemOnRightMost = itemsPool[i].GetComponent<FlingerItem>();
					itemOnRightMost.itemDataIndex -= 1;
				}
				
				itemsPool.Remove(currentInventoryItem.gameObject);
				itemsPool.Insert(0, currentInventoryItem.gameObject);
				
				currentInventoryItem.transform.position = currItemPosition;
				
				dataList.Remove(currentInventoryItem.flingerItemData);
				
				itemOnRightMost = currentInventoryItem.GetComponent<FlingerItem>();
				// Entries before slot 0 keep their indexes after the removal, so the recycled
				// front tile shows the entry just before the old first one.
				itemOnRightMost.InitFlingerItem(dataList[rightMostVisibleItemDataIndex - 1]);
				itemOnRightMost.itemDataIndex = rightMostVisibleItemDataIndex - 1;
				itemOnRightMost.itemNumber = 0;
				itemOnRightMost.shopDialog = this;
				itemOnRightMost.buyBtn.onClick.Clear();
				itemOnRightMost.panel.GetComponent<UIButton> ().onClick.Clear();
				
				// init click events
				EventDelegate.Add(itemOnRightMost.buyBtn.onClick, delegate {
					InitFlingerClick (itemOnRightMost, itemOnRightMost.image.mainTexture);
				});
				
				EventDelegate.Add(itemOnRightMost.panel.GetComponent<UIButton> ().onClick, delegate {
					InitFlingerClick (itemOnRightMost, itemOnRightMost.image.mainTexture);
				});
			}
			else if(itemsPool[0].GetComponent<FlingerItem>().verifyVisibility())
			{
				for(int i = itemsPool.Count - 1; i > itemPoolIndexToRemove; i--)
				{
					FlingerItem flingerItem = itemsPool[i].GetComponent<FlingerItem>();
					flingerItem.itemNumber--;
					flingerItem.itemDataIndex--;
					itemsPool[i].transform.position = itemsPool[i-1].transform.position;
				}
				
				itemsPool.Remove(currentInventoryItem.gameObject);
				
				NGUITools.Destroy(currentInventoryItem.gameObject);
				
				dataList.Remove(currentInventoryItem.flingerItemData);
				scrollPanel.ResetPosition();
			}
			else
			{
				for(int i = 0; i < itemPoolIndexToRemove; i++)
				{
					itemsPool[i].transform.position = itemsPool[i + 1].transform.position;
				}
				
				for(int i = itemPoolIndexToRemove + 1; i < itemsPool.Count; i++)
				{
					FlingerItem flingerItem = itemsPool[i].GetComponent<FlingerItem>();
					flingerItem.itemNumber--;
					flingerItem.itemDataIndex -= 1;
				}
				
				itemsPool.Remove(currentInventoryItem.gameObject);
				
				NGUITools.Destroy(currentInventoryItem.gameObject);
				
				dataList.Remove(currentInventoryItem.flingerItemData);
			}

			scrollPanel.panel.Invalidate(true);
		}
	}
	
	/// <summary>
	/// Takes one copy of the tapped inventory item out of InventoryManager. The copy count is read
	/// before the removal. If other copies remain, the tile stays and swaps its data for another
	/// copy with the same itemId, updating both dataList and the counter label. Only the last copy
	/// removes the tile. Requires currentInventoryItem to hold an ItemData.
	/// </summary>
	public void RemoveItem()
	{
		ItemData itemData = (ItemData) currentInventoryItem.flingerItemData;
		int curCount = InventoryManager.GetInstance().getItemsCountByItemId(itemData.itemId);
		InventoryManager.GetInstance().RemoveItemFromMap(itemData);
		
		if(curCount > 1)
		{
			FlingerItemData data = currentInventoryItem.flingerItemData;
			currentInventoryItem.flingerItemData = InventoryManager.GetInstance().GetFirstItemDataByItemId(itemData.itemId);
			dataList[dataList.IndexOf(data)] = currentInventoryItem.flingerItemData;
			currentInventoryItem.counterLabel.text = InventoryManager.GetInstance().getItemsCountByItemId(itemData.itemId).ToString();
		}
		else
		{
			RemoveInventoryItem();
		}
		
		if(dataList.Count == 0) {
			emptyItemsLabel.gameObject.SetActive(true);
			emptyItemsLabel.text = StringsConstants.NO_ITEMS_SHOP;
		}
		
		SetCapacity(InventoryManager.GetInstance().GetInventoryItemsList().Count, curCategory);
	}
	
	/// <summary>
	/// Removes the tapped bird's tile, shows the empty label when nothing is left, and recounts
	/// capacity from InventoryManager's creature list.
	/// </summary>
	public void RemoveBird()
	{
		RemoveInventoryItem();
		if(dataList.Count == 0) {
			emptyItemsLabel.gameObject.SetActive(true);
			emptyItemsLabel.text = StringsConstants.NO_ITEMS_SHOP;
		}
		SetCapacity(InventoryManager.GetInstance().GetInventoryCreatureList().Count, curCategory);
	}

	/// <summary>
	/// The coin and feather labels are refreshed on every open, after the base dialog is shown.
	/// </summary>
	public override void Show ()
	{
		EventDelegate.Add (closeBtn.onClick, Hide);
		base.Show ();

		shopPanelCoinLabel.text = DataManager.GetInstanse ().userData.coin.ToString ();
		shopPanelFeatherLabel.text = DataManager.GetInstanse ().userData.feather.ToString ();
	}

	/// <summary>
	/// Going back to the menu first saves the resume position of the category being left.
	/// </summary>
	public override void Hide ()
	{	
		BackToMenuPanel ();
		base.Hide ();
	}

	/// <summary>
	/// Empties the pool list and destroys every tile under the grid. As in CreatePagingDots, the
	/// loop depends on each destroyed child being detached right away.
	/// </summary>
	public void ClearShopView()
	{
		itemsPool.Clear();
		while (uiGrid.transform.childCount > 0)
		{
			NGUITools.Destroy(uiGrid.transform.GetChild(0).gameObject);
		}
	}
	
	/// <summary>
	/// Rebuilds the current dataList from scratch with the draggable panel moved back to its
	/// origin. CreateShopItems is called without an id, so it resumes at the saved category
	/// position.
	/// </summary>
	public void RefreshShopView()
	{
		ClearShopView();
		
		shopDraggablePanel.gameObject.transform.localPosition = Vector3.zero;
		shopDraggablePanel.clipOffset = Vector2.zero;
		CreateShopItems();
		uiGrid.Reposition();
	}

	/// <summary>
	/// Turns off every BoxCollider under the shop dialog that the scene holds, so taps cannot reach
	/// the shop while a dialog opened from it is on screen. EnableShopTouches switches them all
	/// back on.
	/// </summary>
	public void DisableShopTouches()
	{
		if(gameScene.ShopDialogScript != null) {
			var boxColliders = gameScene.ShopDialogScript.GetComponentsInChildren<BoxCollider> ();

			for (int i = 0; i < boxColliders.Length; i++) {
				boxColliders [i].enabled = false;
			}
		}
	}

	public void EnableShopTouches()
	{
		var boxColliders = gameScene.ShopDialogScript.GetComponentsInChildren<BoxCollider>();
		
		for(int i = 0; i < boxColliders.Length; i++) {
			boxColliders[i].enabled = true;
		}
	}

	public override void Update ()
	{
		base.Update ();

		// Applies the scroll offset computed by CreateShopItems one frame after the tiles were
		// built. The reset comes first so the drag amount is measured from the start of the
		// content.
		if (updateScrollBar) {
			scrollPanel.ResetPosition();
			scrollPanel.SetDragAmount(dragAmountX, 0.0f, false);
			scrollPanel.Drag();

			updateScrollBar = false;
		}
	}
}
