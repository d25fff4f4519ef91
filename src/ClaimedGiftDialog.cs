using System;
using loader;
using data;
using manager;
using UnityEngine;
using util;
/**
 * Handles claimed gift show dialog view and business logic
 */
public class ClaimedGiftDialog : Dialog{


	private GameScene gameScene;
	public UITexture picTex;
	public Texture coinTex;
	public Texture feathTex;
	public UILabel inventoryDescription;
	public UILabel description;

	public GameObject coinPrefab;
	public GameObject toastPrefab;
	private GiftData giftData;
	
	private bool isCoin;
	private int type;
    private static readonly string coin = "coin";
    private static readonly string feather = "feather";
    private static readonly string elixir= "elixir_gift";

    public int addedElixirCnt { get; set; }

	private float speed = 0.85f;
	private float toastTime = 0.5f;
	
	void Start () {
		
	}
	
	/**
	 * Checks for the image in the loader dataloader dictionary and sets that to the widget
	 * 
	 * @param path is the path of the downloaded image
	 */
	public void ImgDownloadComplete(string path){
		
		// Falls back to a texture on this object when none is assigned; with neither, the image is
		// skipped.
		if(picTex == null){
			picTex = GetComponent<UITexture>();
			if(picTex == null) return;
		}
    	// The downloaded texture is read from the loader's cache under the same path key.
    	picTex.mainTexture =(Texture)DataLoader.getInstance().textures[path];
	}
	
	/**
	 * Downloads the image from the url in the datamodel
	 *
	 * @param flingerItemData is the stucture containing the url of the shop item
	 */
	private void LoadImage(FlingerItemData flingerItemData){
		try {
			// Only shop items have an image to download; a null or other item sends no request.
			if(flingerItemData is ShopItemData){	
						if(!System.IO.Directory.Exists(Constants.SHOP_ITEM_PATH)){
							System.IO.Directory.CreateDirectory(Constants.SHOP_ITEM_PATH);
						}
						HttpClientManager.getInstance().Download(flingerItemData.Url, Constants.SHOP_ITEM_PATH, false, new HttpClientManager.DownloadCompleted(ImgDownloadComplete));
			}
		}catch(Exception e) {
			Debug.Log (e.StackTrace);
			throw e;
		}
	}
	
	/**
	 * Initializes the image with specified in the params
	 * @param texture is the texture if the item currently in workin progress
	 * @param name is the name of the texture to be searches in the Resources. This is used if the texture is null.
	 */
	public void SetTexture(Texture texture, string name){
		// With no texture given, one is loaded from Resources by name under Graphic/Mainview.
		if(texture == null) texture =  Resources.Load("Graphic/Mainview/"+name) as Texture;
		picTex.mainTexture =  texture;
	}
	
	/**
	 * Initializes the dialog elements with the user claimed reward data
	 * @param giftData is the datastructure containing user claimed reward details
	 * @param giftItemData is the data structure of the item claimed by the user
	 * @param giftBirdData is the datastructure of the bird received by the user
	 * @param addToInventory is the flag to check wheter to show the inventory note or not.
	 */
	public void InitClaimedGiftDialog(GiftData giftData, ItemData giftItemData, BirdData giftBirdData, bool addToInventory){
		this.giftData = giftData;
			
		DialogManager.GetInstance().HideLoadingScreen();
		
		// The previous image and any child objects, such as an earlier bird preview, are cleared
		// because this dialog is reused.
		picTex.mainTexture = null; 
		while(picTex.transform.childCount > 0){
			NGUITools.Destroy(picTex.transform.GetChild(0).gameObject);
		}
		
		gameScene = Camera.main.GetComponent<GameScene>();
		if(gameScene == null) 
		{
			Hide();
		}
		
		string itemName = string.Empty;
		ShopItemData accessoryItem = null;
		ShopBirdData shopBird = null;
		bool isRewardFound = false;
			// Only item and bird are matched ignoring case; coin, feather and elixir must match
			// exactly.
			if(String.Compare(giftData.Type, "item", StringComparison.OrdinalIgnoreCase) == 0 ) {
				itemName = giftItemData.name;
				for(int i = 0; i < ShopDataManager.GetInstance ().accessories.Count; i++){
					accessoryItem = (ShopItemData)ShopDataManager.GetInstance ().accessories[i];
					if(String.Compare(giftItemData.itemId, accessoryItem.ItemId) == 0){
						isRewardFound = true;
						break;
					}
				}
				// The flag guards against the loop leaving the last checked entry in accessoryItem
				// when nothing matched.
				if(!isRewardFound) accessoryItem = null;
				if(accessoryItem == null){
					for(int i = 0; i < ShopDataManager.GetInstance ().decorations.Count; i++){
						accessoryItem = (ShopItemData)ShopDataManager.GetInstance ().decorations[i];
						if(String.Compare(giftItemData.itemId, accessoryItem.ItemId) == 0){
							isRewardFound = true;
							break;
						}
					}
				}
				if(!isRewardFound)	accessoryItem = null;
				FlingerItemData item = null;
				if(accessoryItem != null){
					item = accessoryItem;
				} 
				// Type -1 makes AnimateMoney skip the reward counter for items.
				type = -1;
				LoadImage(item);
			} else if(String.Compare(giftData.Type,"bird", StringComparison.OrdinalIgnoreCase) == 0){
				for(int i = 0; i < ShopDataManager.GetInstance ().birds.Count; i++){
					shopBird = (ShopBirdData)ShopDataManager.GetInstance ().birds[i];
					// The title is taken on every pass, so with no match the name shown is the
					// last shop bird's.
					itemName = shopBird.Title;
					if(String.Compare(giftBirdData.birdId, shopBird.BirdId) == 0) {
						OptimalSpineManager.GetInstance ().LoadOptimal(giftBirdData.specie, new BirdProperties(giftBirdData.colours, 0), picTex, false, 1);
						break;
					}
				}
				
				// Type -1 makes AnimateMoney skip the reward counter for birds, as for items.
				type = -1;
				
			} else if(String.Compare(giftData.Type, "coin") == 0) {
				// For coins and seastars Good_id is the amount shown, so 50 gives "50 coins".
				itemName = giftData.Good_id+" coins";
				SetTexture(coinTex,coin);
				type=1;
			} else if(String.Compare(giftData.Type, "feather") == 0 ) {
				itemName = giftData.Good_id + " seastars";
				SetTexture(feathTex,feather);
				type=2;
            } else if (String.Compare(giftData.Type, "elixir") == 0)
            {
                itemName = GetElixirImageName(giftData);
                // The elixir case passes no texture, so SetTexture loads the elixir sprite by name.
                SetTexture(null, GetElixirImage(giftData));
                type = 4;
            }
		description.text = string.Format(StringsConstants.claimGift, itemName);
		if(addToInventory){
			inventoryDescription.gameObject.SetActive(true);
			inventoryDescription.color = Color.red;
		} else {
			inventoryDescription.gameObject.SetActive(false);
		}
	}

    /// <summary>
    /// Good_id 1 to 6 picks an elixir sprite; any other value falls back to the first.
    /// </summary>
    public string GetElixirImage(GiftData giftData)
    {
        string elixirSpriteName= string.Empty;
        switch(giftData.Good_id)
        {
            case 1: 
                elixirSpriteName = "reward_elixir1";
                break;
            case 2: 
                elixirSpriteName = "reward_elixir2";
                break;
            case 3: 
                elixirSpriteName = "reward_elixir3";
                break;
            case 4: 
                elixirSpriteName = "reward_elixir4";
                break;
            case 5: 
                elixirSpriteName = "reward_elixir5";
                break;
            case 6:
                elixirSpriteName = "reward_elixir6";
                break;
            default:
                elixirSpriteName = "reward_elixir1";
                break;
        }
        return elixirSpriteName;
    }

    /// <summary>
    /// Good_id 1 to 6 picks a colour name; any other value gives the plain "Elixir".
    /// </summary>
    public string GetElixirImageName(GiftData giftData)
    {
        string elixirSpriteName = string.Empty;
        switch (giftData.Good_id)
        {
            case 1:
                elixirSpriteName = "Red Elixir";
                break;
            case 2:
                elixirSpriteName = "Green Elixir";
                break;
            case 3:
                elixirSpriteName = "Blue Elixir";
                break;
            case 4:
                elixirSpriteName = "Yellow Elixir";
                break;
            case 5:
                elixirSpriteName = "Pink Elixir";
                break;
            case 6:
                elixirSpriteName = "Black Elixir";
                break;
            default:
                elixirSpriteName = "Elixir";
                break;
        }
        return elixirSpriteName;
    }
	
	/**
	 * Animates coin or seastar to show spread in animation when dialog is closed. 
	 * 
	 * @param actionGameObject is the gameobject to be animated over
	 * @param type is the type of reward
	 * @param price is the amount of reward.
	 */
	public void AnimateMoney(GameObject actionGameObject, int type, string price)
	{
		// Type -1, items, shows no counter.
		if(type != -1)
		{
			GameObject feather = NGUITools.AddChild( InputController.GetInstance().uiCamera.gameObject, coinPrefab);
			// The counter starts at the world origin under the UI camera, then rises 0.33 units.
			feather.transform.position = Vector3.zero;
					
			CoinPrefab prefab = feather.GetComponent<CoinPrefab>();
            // For elixirs the counter shows addedElixirCnt, set from outside; otherwise it shows
            // the price, which Hide passes as Good_id.
            if (type == 4)
            {
                prefab.text.text = "+" + addedElixirCnt.ToString();
            }
            else
            {
                prefab.text.text = "+" + price;
            }
			prefab.SetType(type, giftData);
			feather.GetComponent<CoinPrefab>().SetValues();
			
			iTween.MoveBy(feather, iTween.Hash(  "y", 0.33f, "easetype", iTween.EaseType.easeOutSine, 
												"oncomplete", "OnCoinComplete", "time", Constants.TOAST_TIME));			
		}
	}
	
	/**
	 * Hides the dialog and triggers the coin or the seastar animation
	 */
	public override void Hide(){
		// The counter is launched after the dialog is hidden so it plays over the scene.
		base.Hide();
		AnimateMoney(gameObject,type, giftData.Good_id.ToString());
	}
}
