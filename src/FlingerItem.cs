/*
 * Fills one reusable shop or inventory tile from whatever item record it is handed, and tracks
 * whether that tile is visible inside its scroll panel. InitFlingerItem sets up the labels and
 * icons according to the record's runtime type. It also raises a flag that the next Update turns
 * into an image download. ImgDownloadComplete accepts a finished download only if it matches the
 * most recent request. Update keeps checking panel visibility while the shop scrolls, and tells
 * the ShopDialog whenever the tile goes from visible to hidden.
 */
using System;

using System.IO;

using UnityEngine;


using data;

using manager;

using util;

using loader;

/// <summary>
/// Tiles are reused, so each Init call switches every widget it touches explicitly on or off rather
/// than relying on defaults.
/// </summary>
public class FlingerItem:MonoBehaviour {
	public data.FlingerItemData flingerItemData
	{
		get;
		set;
	}
	public UISprite specialIcon;
	
	public UISprite newIcon;
	
	public GameObject unlockLayout;
	
	public GameObject itemPropertiesContainer;
	
	public UILabel capacityValue;
	
	public GameObject salesContainer;
	
	public UISprite bg;
	
	public UILabel title;
	
	public UITexture image;
	
	public UILabel salesLabel;
	
	public UILabel unlockLabel;
	
	public UILabel sellsForLabel;
	
	public UILabel expLabel;
	
	public UILabel counterLabel;
	
	public UISprite priceImg;
	
	public UISprite counterBg;
	
	public UILabel price;
	
	public UIPanel panel;
	
	public Vector2 widgetSize;
	
	public ShopDialog shopDialog;
	
	public int itemNumber;
	
	public int itemDataIndex;
	
	public UIButton buyBtn;
	
	/// <summary>
	/// Sprite names for the price icon and the buy button; the coin or feather pair is chosen by
	/// which currency the item is priced in.
	/// </summary>
	private static readonly string COIN_IMG = "coin";
	
	private static readonly string FEATHER_IMG = "feather";
	
	private static readonly string COIN_BTN_MODE = "btn_green_normal";
	
	private static readonly string COIN_BTN_PRESSED_MODE = "btn_green_normal_pressed";
	
	private static readonly string FEATHER_BTN_MODE = "purpleBtn";
	
	private static readonly string FEATHER_BTN_PRESSED_MODE = "purpleBtnPressed";
	
	private UserData userData;
	
	public UISprite gender;
	
	public UISprite buyBtnBg;
	
	public UISprite isAnimated;
	
	/// <summary>
	/// The last visibility seen by CheckVisibilty; only a change from this value triggers the
	/// hidden-tile callback.
	/// </summary>
	private bool isItemVisible = true;
	
	private void LoadImage ()
	{
		// Stored so ImgDownloadComplete can reject callbacks from downloads requested before the
		// tile was given another item.
		downloadImageUrl = flingerItemData.Url;
		if (!Directory.Exists (flingerItemData.Path)) {
			Directory.CreateDirectory (flingerItemData.Path);
		}
		HttpClientManager.getInstance ().Download (flingerItemData.Url, flingerItemData.Path, false, new HttpClientManager.DownloadCompleted (ImgDownloadComplete));
	}
	
	/// <summary>
	/// Set by InitImageLoad and cleared by Update after one LoadImage call, so a download starts on
	/// the frame after initialisation.
	/// </summary>
	private bool downloadImage = false;
	
	private string downloadImageUrl;
	
	public void InitImageLoad (data.FlingerItemData flingerItemData)
	{
		// No download is requested while the inventory view is selected; that mode uses its own
		// image path, such as the Spine load in the BirdData branch.
		if (!ShopDataManager.IsInventorySelected) {
			downloadImage = true;
		}
		if (image != null) {
			// Clears the previous item's texture so a reused tile shows nothing until the new
			// image arrives.
			image.mainTexture = null;
		}
	}
	
	public void ImgDownloadComplete (string path)
	{
		string imageUrl = null;
		string imagePath = null;
		// Only the last path segment, including its slash, is compared. For example, a URL ending
		// in ".../x/b.png" and a path ending in "cache/b.png" both reduce to "/b.png" and match.
		if (downloadImageUrl != null && path != null) {
			imageUrl = downloadImageUrl.Substring (downloadImageUrl.LastIndexOf ("/"));
			imagePath = path.Substring (path.LastIndexOf ("/"));
		}
		
		// A mismatch means this callback belongs to an older request, so the tile keeps its
		// current texture.
		if (imageUrl == null || imagePath == null || !imageUrl.Equals (imagePath)) {
			return;
		}
		
		if (image == null && this != null) {
			image = GetComponent<UITexture> ();
			if (image == null) {
				return;
			}
		}	
		// The texture is read from DataLoader's textures table keyed by the full local path, not
		// the URL.
		image.mainTexture = (Texture)DataLoader.getInstance ().textures [path];
	}

	/// <summary>
	/// Sets only the record and the image reload, skipping all price, lock and label setup.
	/// </summary>
	public void SetGoalItemImage(data.FlingerItemData flingerItemData) 
	{
		this.flingerItemData = flingerItemData;
		InitImageLoad (flingerItemData);
	}

	public void InitFlingerItem(data.FlingerItemData flingerItemData) {
		this.flingerItemData=flingerItemData;
		userData = DataManager.GetInstanse ().userData;
		priceImg.gameObject.SetActive (true);
		title.gameObject.SetActive (true);
		counterBg.gameObject.SetActive (false);
		InitImageLoad (flingerItemData);
		isAnimated.gameObject.SetActive (false);
		// The first matching type test wins, so the order of these branches matters if any of
		// these record types derive from one another.
		if (flingerItemData is ShopItemData) {
			gender.gameObject.SetActive (false);
			ShopItemData flingerItemDataShopItemData = (ShopItemData)flingerItemData;
			if (flingerItemDataShopItemData.IsAnimated) {
				isAnimated.gameObject.SetActive (true);
			} else {
				isAnimated.gameObject.SetActive (false);
			}
			
			title.text = flingerItemDataShopItemData.Name;
			if (flingerItemDataShopItemData.IsSpecial) {
				specialIcon.gameObject.SetActive (true);
			} else {
				specialIcon.gameObject.SetActive (false);
			}
			if (flingerItemDataShopItemData.IsNew) {
				newIcon.gameObject.SetActive (true);
			} else {
				newIcon.gameObject.SetActive (false);
			}
			
			// The sale container is shown for items under sale and hidden otherwise, since tiles
			// are reused.
			if (flingerItemDataShopItemData.UnderSale) {
				salesContainer.SetActive (true);
				salesLabel.text = flingerItemDataShopItemData.SalePercent + "%";
			} else {
				salesContainer.SetActive (false);
			}
			
			// Coin pricing means a zero feather price and a nonzero Price, and feather pricing is
			// the reverse. In both cases the label shows SalePrice, not Price.
			if (flingerItemDataShopItemData.BuyPriceFeather == 0 && flingerItemDataShopItemData.Price != 0) {
				priceImg.spriteName = COIN_IMG;
				buyBtn.normalSprite = COIN_BTN_MODE;
				buyBtn.pressedSprite = COIN_BTN_PRESSED_MODE;
				
				buyBtn.gameObject.SetActive (true);
				price.text = flingerItemDataShopItemData.SalePrice.ToString ();
			} else if (flingerItemDataShopItemData.BuyPriceFeather != 0 && flingerItemDataShopItemData.Price == 0) {
				priceImg.spriteName = FEATHER_IMG;
				buyBtn.normalSprite = FEATHER_BTN_MODE;
				buyBtn.pressedSprite = FEATHER_BTN_PRESSED_MODE;
				
				buyBtn.gameObject.SetActive (true);
				price.text = flingerItemDataShopItemData.SalePrice.ToString ();
			} else if (flingerItemDataShopItemData.BuyPriceFeather == 0 && flingerItemDataShopItemData.Price == 0) {
				buyBtn.gameObject.SetActive (false);
				if (userData.currentTheme.Equals (flingerItemDataShopItemData.ItemId)) {
					price.text = StringsConstants.CURRENT;
				} else {
					price.text = StringsConstants.FREE;
				}
			}
			unlockLayout.SetActive (false);
			itemPropertiesContainer.SetActive (true);
			// At or above the required level, this re-shows the buy button, which also undoes the
			// hide applied to free items above.
			if (flingerItemDataShopItemData.Level <= userData.level) {
				buyBtn.gameObject.SetActive (true);
				title.gameObject.SetActive (true);
			} else if (!(shopDialog.curCategory.Equals (ShopDataManager.CATEGORY_NEW) && flingerItemDataShopItemData.Price == 0)) {
				unlockLayout.SetActive (true);
				buyBtn.gameObject.SetActive (false);
				itemPropertiesContainer.SetActive (false);
				unlockLabel.text = StringsConstants.UNLOCKS_AT + " " + flingerItemDataShopItemData.Level;
				price.text = StringsConstants.UNLOCK;
				priceImg.gameObject.SetActive (false);
			}
			// An owned background skips the lock and the sale badge and offers USE, or CURRENT
			// when it is the active theme.
			if (flingerItemDataShopItemData.Category.Equals ("background")) {
				itemPropertiesContainer.SetActive (false);
				if (flingerItemDataShopItemData.HasItem) {
					priceImg.gameObject.SetActive (false);
					unlockLayout.SetActive (false);
					buyBtn.gameObject.SetActive (true);
					title.gameObject.SetActive (true);
					salesContainer.SetActive (false);
					price.text = StringsConstants.USE;
					if (userData.currentTheme.Equals (flingerItemDataShopItemData.ItemId)) {
						price.text = StringsConstants.CURRENT;
					}
				}
			} else {
				sellsForLabel.text = flingerItemDataShopItemData.SellPriceCoins.ToString ();
				expLabel.text = flingerItemDataShopItemData.BuyExp.ToString ();
			}
		} else if (flingerItemData is ShopBirdData) {
			gender.gameObject.SetActive (false);
			ShopBirdData flingerItemDataShopItemData = (ShopBirdData)flingerItemData;
			capacityValue.text = flingerItemDataShopItemData.Capacity + "";
			title.text = flingerItemDataShopItemData.Title;
			expLabel.text = flingerItemDataShopItemData.BuyExp + "";
			if (flingerItemDataShopItemData.IsSpecial) {
				specialIcon.gameObject.SetActive (true);
			} else {
				specialIcon.gameObject.SetActive (false);
			}
			
			if (flingerItemDataShopItemData.IsNew) {
				newIcon.gameObject.SetActive (true);
			} else {
				newIcon.gameObject.SetActive (false);
			}
			
			if (flingerItemDataShopItemData.UnderSale) {
				salesContainer.SetActive (true);
				salesLabel.text = flingerItemDataShopItemData.SalePercent + "%";
			} else {
				salesContainer.SetActive (false);
			}
			
			if (flingerItemDataShopItemData.BuyPriceFeather == 0 && flingerItemDataShopItemData.Price != 0) {
				priceImg.spriteName = COIN_IMG;
				buyBtn.normalSprite = COIN_BTN_MODE;
				buyBtn.pressedSprite = COIN_BTN_PRESSED_MODE;
				
				buyBtn.gameObject.SetActive (true);
				price.text = flingerItemDataShopItemData.SalePrice.ToString ();
			} else if (flingerItemDataShopItemData.BuyPriceFeather != 0 && flingerItemDataShopItemData.Price == 0) {
				priceImg.spriteName = FEATHER_IMG;
				buyBtn.normalSprite = FEATHER_BTN_MODE;
				buyBtn.pressedSprite = FEATHER_BTN_PRESSED_MODE;
				
				buyBtn.gameObject.SetActive (true);
				price.text = flingerItemDataShopItemData.SalePrice.ToString ();
			}
			
			sellsForLabel.text = flingerItemDataShopItemData.SellPriceCoins.ToString ();
			unlockLayout.SetActive (false);
			itemPropertiesContainer.SetActive (true);
			if (flingerItemDataShopItemData.Level <= userData.level) {
				title.gameObject.SetActive (true);
			} else if (!shopDialog.curCategory.Equals (ShopDataManager.CATEGORY_NEW) || flingerItemDataShopItemData.Price != 0) {
				unlockLayout.SetActive (true);
				buyBtn.gameObject.SetActive (false);
				itemPropertiesContainer.SetActive (false);
				unlockLabel.text = StringsConstants.UNLOCKS_AT + " " + flingerItemDataShopItemData.Level;
				price.text = StringsConstants.UNLOCK;
				priceImg.gameObject.SetActive (false);
			}
		} else if (flingerItemData is BirdData) {
			BirdData birdData = (BirdData)flingerItemData;
			capacityValue.text = birdData.capacity + "";
			title.text = birdData.name;
			buyBtn.gameObject.SetActive (true);
			price.text = StringsConstants.USE;
			specialIcon.gameObject.SetActive (false);
			
			newIcon.gameObject.SetActive (false);
			
			salesContainer.SetActive (false);
			
			itemPropertiesContainer.SetActive (false);
			priceImg.gameObject.SetActive (false);
			
			gender.gameObject.SetActive (true);
			if (birdData.gender == BirdData.female) {
				gender.spriteName = "girl";
			} else {
				gender.spriteName = "boy";
			}
			// Removes children left by an earlier Spine load before loading the bird again, so
			// reused tiles do not stack animations.
			image.mainTexture = null;
			while (image.transform.childCount > 0) {
				NGUITools.Destroy (image.transform.GetChild (0).gameObject);
			}
			OptimalSpineManager.GetInstance ().LoadOptimal (birdData.specie, new BirdProperties (birdData.colours, 0), image, false, 1);
			
		} else if (flingerItemData is ItemData) {
			
			ItemData itemData = (ItemData)flingerItemData;
			title.text = itemData.name;
			
			buyBtn.gameObject.SetActive (true);
			price.text = StringsConstants.USE;
			
			specialIcon.gameObject.SetActive (false);
			
			newIcon.gameObject.SetActive (false);
			
			salesContainer.SetActive (false);
			
			itemPropertiesContainer.SetActive (false);
			priceImg.gameObject.SetActive (false);
			
			gender.gameObject.SetActive (false);
			counterBg.gameObject.SetActive (true);
			// The counter shows how many of this item the inventory holds, read fresh at each
			// Init.
			counterLabel.text = InventoryManager.GetInstance ().getItemsCountByItemId (itemData.itemId).ToString ();
		}
	}
	
	void Start ()
	{
		isItemVisible = panel.IsVisible (image);
	}
	
	/// <summary>
	/// Queries the panel directly without updating isItemVisible or notifying the dialog.
	/// </summary>
	public bool verifyVisibility ()
	{
		return panel.IsVisible (image);
	}
	
	private bool changedVisibility = false;
	
	void Update ()
	{
		// While the scroll has horizontal momentum, visibility is rechecked every frame. On the
		// first frame at rest, the visibility and on-screen widget size are recorded, and
		// changedVisibility stops that from repeating.
		if (Mathf.Abs (shopDialog.scrollPanel.currentMomentum.x) > 0) {
			CheckVisibilty ();
		} else if(!changedVisibility) {
			isItemVisible = panel.IsVisible (image);
			widgetSize = NGUIMath.CalculateAbsoluteWidgetBounds (gameObject.transform).size;
			changedVisibility = true;
		}
		if (downloadImage) {
			LoadImage ();
			downloadImage = false;
		}
	}

	private void CheckVisibilty() {

		bool itemVisible = panel.IsVisible (image);
		// Only a transition to hidden starts the dialog coroutine for this itemNumber; becoming
		// visible just updates the stored state.
		if (itemVisible != isItemVisible) {
			isItemVisible = itemVisible;
			if (!isItemVisible) {
				StartCoroutine (shopDialog.ItemIsInvisible (itemNumber));
			} 
		} 
	}
}
