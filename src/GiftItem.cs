/*
 * Drives one row of the gift list. InitGiftItem picks an expired, claimable or waiting layout from
 * the gift's ExpireTime and ClaimTime, then wires the two claim buttons. A waiting gift gets a
 * util.Timer registered with the scene, whose completion handler reruns WaitView until ClaimTime
 * reads zero; ClaimView then takes over and disposes the timer. A claim sends an open-gift request
 * whose success handler runs GiftClaim on the main thread. GiftClaim downloads resources, adds the
 * item, bird or elixir, shows the claimed dialog and removes the gift from the list. When a bird
 * fits in neither the cage nor the inventory, its data is fetched instead and SellGift offers to
 * sell it.
 */
using data;
using manager;
using System.Collections;
using UnityEngine;
using Table = util.Table;
using Util = util.Util;
using DG.Tweening;
using Ease = util.TweenEase;
using System;
using util;
using System.Collections.Generic;
using creature;
using loader;

public class GiftItem : MonoBehaviour
{

    public UISprite giftPic, background;
    public UILabel expireLbl, fromLbl, claimInLbl, nameLbl, timeLbl;
    public UIButton messageBtn, instantClaimBtn;
    public GiftData curGiftData;
    GameScene gameScene;
    public util.Timer timer;
    public BirdData birdData;
    public ItemData itemData;
    public GameObject nameObject;
    /// <summary>
    /// Feather cost of an instant claim. InstantClaimView copies it into claimfeather and writes it
    /// on the price label.
    /// </summary>
    private static readonly int instantClaimPrice = 1;
    private static readonly int giftTexturesCount = 5;

    private static readonly string GIFT_TYPE_BIRD = "bird";
    private static readonly string GIFT_TYPE_ELIXIR = "elixir";
    private static readonly string GIFT_TYPE_CLUB_GIFT = "club_gift";
	/// <summary>
	/// Set to 1 on the InitInstantClaim path and to 0 on the Claim path, just before a no-space
	/// bird fetches its data. SellGift later sends it with the sell request.
	/// </summary>
	private int claimEarly;
	public UILabel instantClaimLabel, instantClaimLabelFree, instantClaimPriceLabel;
    /// <summary>
    /// Price that the instant-claim button checks and charges. It stays at the int default of 0
    /// until InstantClaimView sets it.
    /// </summary>
    private int claimfeather;
    public UIButton claimBtn;
    private Color nameColor = new Color32(6, 69, 173, 255);
	
    void Start()
    {
       
    }

    public void InitGiftItem(GiftData giftData, int i)
    {
        // Looked up on every init because the timer registration, the buy-feathers handler and
        // every later callback go through gameScene.
        gameScene = Camera.main.GetComponent<GameScene>();
        curGiftData = giftData;
		// Cycles through the gift sprites by row index, so row 7 gets 7 % 5 + 1, which is gift3.
		giftPic.spriteName = "gift" + (i % giftTexturesCount + 1);

        nameLbl.color = nameColor;
        nameLbl.text = curGiftData.SenderName;
        // The message button is only switched on here; an empty Message leaves it in whatever
        // state the prefab has.
        if (!curGiftData.Message.Equals(string.Empty))
            messageBtn.gameObject.SetActive(true);
        // The checks run in order: ExpireTime 0 gives the expired layout, ClaimTime 0 gives the
        // claim layout, and anything else is still waiting. For example, ExpireTime 10 with
        // ClaimTime 90 shows the instant-claim price and a "1m 30s" countdown.
        if (curGiftData.ExpireTime == 0)
        {
            ExpireView();
        }
        else if (curGiftData.ClaimTime == 0)
        {
            ClaimView();
        }
        else
        {
            InstantClaimView();
            // WaitView runs once right away so the label is filled before the first timer
            // completion.
            WaitView();
            timer = new util.Timer(1f, true, true);
            timer.completeTimerHandler += WaitView;
            gameScene.AddUpdateable(timer);
        }

        // Clearing first keeps a reinitialised row from stacking handlers, which would send one
        // claim request per added delegate.
        instantClaimBtn.onClick.Clear();
        EventDelegate.Add(instantClaimBtn.onClick, delegate
        {
            // With 0 feathers and claimfeather 1, the claim is refused and the buy path below runs
            // instead.
            if (DataManager.GetInstanse().userData.feather >= claimfeather)
            {
                InitInstantClaim(claimfeather);
            }
            else
            {
				// When payment is disabled, only a toast appears. Otherwise the buy-feathers
				// dialog opens with UI touches enabled and shop touches disabled.
				if (DataManager.GetInstanse().userData.configData.disablePayment) {
					util.Util.ShowToastMassage (StringsConstants.HAVE_NOT_MONEY, Color.white, Constants.TOAST_TIME);
				}else{
	                gameScene.buyFeathersDialog.Show();
	                gameScene.GetComponent<InputController>().EnableUITouches();
					gameScene.ShopDialogScript.DisableShopTouches();
				}
            }
        });
		
		claimBtn.onClick.Clear ();
        EventDelegate.Add(claimBtn.onClick, delegate
        {
				// A free claim passes zero, and the request sends that price.
				InitInstantClaim(0);
		});
    }

    /// <summary>
    /// Hides every claim control, shows the expire label and aligns the sender text with the row's
    /// height.
    /// </summary>
    public void ExpireView()
    {
        instantClaimBtn.gameObject.SetActive(false);
        claimInLbl.gameObject.SetActive(false);
        timeLbl.gameObject.SetActive(false);
        instantClaimBtn.gameObject.SetActive(false);
        expireLbl.gameObject.SetActive(true);

        // Only y changes. fromLbl and nameObject move to the row transform's y and keep their own
        // x.
        fromLbl.transform.position = new Vector2(fromLbl.transform.position.x, this.transform.position.y);
        nameObject.transform.position = new Vector2(nameObject.transform.position.x, this.transform.position.y);
		claimBtn.gameObject.SetActive (false);
    }

    /// <summary>
    /// Shows the free claim button and hides the countdown labels.
    /// </summary>
    public void ClaimView()
    {
        instantClaimBtn.gameObject.SetActive(true);
        claimInLbl.gameObject.SetActive(false);
        timeLbl.gameObject.SetActive(false);
        instantClaimBtn.gameObject.SetActive(false);

		fromLbl.transform.position = new Vector2(fromLbl.transform.position.x, this.transform.position.y);
        nameObject.transform.position = new Vector2(nameObject.transform.position.x, this.transform.position.y);


        // Disposes the timer that called WaitView, which ends the per-tick updates once the gift
        // becomes claimable.
        if (timer != null)
            timer.Dispose(gameScene);
		claimBtn.gameObject.SetActive (true);
    }

    /// <summary>
    /// Switches the row to the paid early-claim look and sets the price that the instant-claim
    /// button checks.
    /// </summary>
    public void InstantClaimView()
    {
		claimBtn.gameObject.SetActive (false);
		
        claimfeather = instantClaimPrice;

        instantClaimLabelFree.gameObject.SetActive(false);
        instantClaimLabel.gameObject.SetActive(true);

        instantClaimPriceLabel.text = string.Empty + instantClaimPrice;

        instantClaimBtn.normalSprite = "present_speedup_blue";
        instantClaimBtn.pressedSprite = "present_speedup_pressed_blue";
    }

    public void WaitView()
    {
        // While the gift dialog is closed the tick does nothing, so the label keeps its last text.
        if (!gameScene.giftDialogScript.IsOpen)
            return;

        string time;

        // Nothing in this class lowers ClaimTime, so the countdown shows whatever value
        // curGiftData holds at each tick.
        int wait = curGiftData.ClaimTime;
        if (wait == 0)
        {
            ClaimView();
            return;
        }

        // Splits seconds into parts and drops leading zero units. For example, 3725 gives "1h 2m
        // 5s" and 125 gives "2m 5s".
        int hours = wait / 3600;
        int remainder = wait - (hours * 3600);
        int minutes = remainder / 60;
        remainder = remainder - (minutes * 60);
        int seconds = remainder;
        time = hours + "h " + minutes + "m " + seconds + "s";
        if (hours == 0)
        {
            time = minutes + "m " + seconds + "s";
            if (minutes == 0)
            {
                time = seconds + "s";
                if (seconds == 0)
                {
                    time = string.Empty;
                }
            }
        }

        timeLbl.text = time;
    }

    public void ShowMessage()
    {
        DialogManager.GetInstance().ShowOkDialog(String.Format(StringsConstants.giftMessage,curGiftData.SenderName), curGiftData.Message, "Close", DialogManager.GetInstance().HideAlertDialog, null);
    }
	
	/// <summary>
	/// A coin-type gift hides the instant-claim button; other types leave it unchanged.
	/// </summary>
	public void InitGiftGromClubView(){
		if(curGiftData.Type.Equals("coin")){
			instantClaimBtn.gameObject.SetActive(false);
		}
	}

    /// <summary>
    /// The request sends the price passed in as instantGrowFeather. Bird gifts
    /// go to the cage while below BIRD_MAX_COUNT, then to the inventory (last flag 1), and
    /// otherwise fall through to the sell offer.
    /// </summary>
    public void InitInstantClaim(int instantGrowFeather)
    {
		DialogManager.GetInstance ().ShowLoadingScreen ();
		HttpClientManager.RequestObject request = new HttpClientManager.RequestObject ();
		request.onSuccess += ClaimSuccess;
		if (curGiftData.Type.Equals (GIFT_TYPE_BIRD)) {
			// The cage is used while its bird count is under BIRD_MAX_COUNT (last argument 0).
			// Otherwise the inventory is used if it is under the user's limit (last argument 1).
			if (DataManager.GetInstanse ().birdObjects.Count < Constants.BIRD_MAX_COUNT) {
                HttpClientManager.getInstance().OpenEasterGift(curGiftData.Id.ToString(), curGiftData.Good_id.ToString(), 
                    curGiftData.Type, "dir:1,x:55,y:189,flip:1,zoom:0", true, Global.sizeString, Global.animQualityString, instantGrowFeather, 0, request);
			} else if (InventoryManager.GetInstance ().GetInventoryCreatureList().Count < DataManager.GetInstanse().userData.userInventoryBirdsLimit) {
                HttpClientManager.getInstance().OpenEasterGift(curGiftData.Id.ToString(), curGiftData.Good_id.ToString(), 
                    curGiftData.Type, "dir:1,x:55,y:189,flip:1,zoom:0", true, Global.sizeString, Global.animQualityString, instantGrowFeather, 1, request);
			} else {
				// Neither place has room, so claimEarly is stored for SellGift and the bird's data
				// is fetched through GetGiftSuccess. ClaimSuccess is not reached on this path.
				claimEarly = 1;
				DialogManager.GetInstance ().ShowLoadingScreen ();
				HttpClientManager.RequestObject birdReqObj = new HttpClientManager.RequestObject ();
				birdReqObj.onSuccess += GetGiftSuccess;
				HttpClientManager.getInstance ().getBirdResources (curGiftData.Good_id.ToString (), "0", birdReqObj);
			}
		} else
        if (curGiftData.Type.Equals(GIFT_TYPE_ELIXIR))
        {
            // Elixirs send the same placement string as birds, and all other types send the string
            // below.
            HttpClientManager.getInstance().OpenEasterGift(curGiftData.Id.ToString(), curGiftData.Good_id.ToString(),
                curGiftData.Type, "dir:1,x:55,y:189,flip:1,zoom:0", true, Global.sizeString, Global.animQualityString, instantGrowFeather, 0, request);
        }
        else
        {
            HttpClientManager.getInstance().OpenEasterGift(curGiftData.Id.ToString(), curGiftData.Good_id.ToString(),
                curGiftData.Type, "dir:1,x:-1,y:-1,flip:1,zoom:0", true, Global.sizeString, Global.animQualityString, instantGrowFeather, 0, request);
        }
    }

	/// <summary>
	/// Follows the same bird placement rules as InitInstantClaim but charges claimfeather and sets
	/// claimEarly to 0. It has no elixir branch, so elixirs send the non-bird placement string.
	/// </summary>
	public void Claim(){
		HttpClientManager.RequestObject request = new HttpClientManager.RequestObject ();
		DialogManager.GetInstance ().ShowLoadingScreen ();
		request.onSuccess += ClaimSuccess;
		if (curGiftData.Type.Equals (GIFT_TYPE_BIRD)) {
			
			if (DataManager.GetInstanse ().birdObjects.Count < Constants.BIRD_MAX_COUNT) {
                HttpClientManager.getInstance().OpenEasterGift(curGiftData.Id.ToString(), curGiftData.Good_id.ToString(), 
                    curGiftData.Type, "dir:1,x:55,y:189,flip:1,zoom:0", true, Global.sizeString, Global.animQualityString, claimfeather, 0, request);
			} else if (InventoryManager.GetInstance ().GetInventoryCreatureList().Count < DataManager.GetInstanse().userData.userInventoryBirdsLimit) {
                HttpClientManager.getInstance().OpenEasterGift(curGiftData.Id.ToString(), curGiftData.Good_id.ToString(),
                    curGiftData.Type, "dir:1,x:55,y:189,flip:1,zoom:0", true, Global.sizeString, Global.animQualityString, claimfeather, 1, request);
			} else {
				claimEarly = 0;
				DialogManager.GetInstance ().ShowLoadingScreen ();
				HttpClientManager.RequestObject birdReqObj = new HttpClientManager.RequestObject ();
				birdReqObj.onSuccess += GetGiftSuccess;
				HttpClientManager.getInstance ().getBirdResources (curGiftData.Good_id.ToString (), "0", birdReqObj);
			}
					
		} else {
            HttpClientManager.getInstance().OpenEasterGift(curGiftData.Id.ToString(), curGiftData.Good_id.ToString(),
                curGiftData.Type, "dir:1,x:-1,y:-1,flip:1,zoom:0", true, Global.sizeString, Global.animQualityString, claimfeather, 0, request);
		}
	}
	
	/// <summary>
	/// Downloads the bird's resources on the main thread, builds an OptimalData from "parrot" and
	/// offers a no-space dialog. Its confirm action sells the bird and its cancel action only hides
	/// the dialog. The catch only logs errors, so a failure leaves the loading screen up.
	/// </summary>
	public void GetGiftSuccess(object jsonObject){
		gameScene.RunOnMainThread (delegate {
			IDictionary response = (IDictionary)jsonObject;
			try{
				DataLoader.getInstance().DownloadBirdResources((IDictionary)response["resources"], delegate
				{
					OptimalData curData = new OptimalData((IDictionary)response["parrot"]);
					DialogManager.GetInstance ().HideLoadingScreen ();
					DialogManager.GetInstance().ShowGiftClaimDialog(curData, null, StringsConstants.NO_SPACE_CAGE_AND_INVENTORY, delegate{
								SellGift(curData);
						}, delegate{
							DialogManager.GetInstance().HideGiftClaimDialog();
						},	null);
				});
			}
			catch (Exception e){
				Debug.Log (e.Message + " " + e.StackTrace);
			}
		});
	}

	/// <summary>
	/// On success the gift leaves the list, both dialogs close and the OptimalData's sellPriceCoins
	/// is added through ACTION_ADD_COIN.
	/// </summary>
	public void SellGift(OptimalData curData){
		DialogManager.GetInstance ().ShowLoadingScreen ();
		HttpClientManager.RequestObject request = new HttpClientManager.RequestObject ();
		request.onSuccess += (jsonObject)=>{
			gameScene.RunOnMainThread(()=>{
				gameScene.giftDialogScript.RemoveGift(curGiftData);
				DialogManager.GetInstance ().HideGiftClaimDialog ();
				DialogManager.GetInstance ().HideLoadingScreen ();
				ActionManager.getInstanse ().DoAction (ActionManager.Actions.ACTION_ADD_COIN, curData.sellPriceCoins, false);
			});
		};
		HttpClientManager.getInstance ().SellGift (curGiftData.Id.ToString (), 
			claimEarly, request);
	}
	
    /// <summary>
    /// Success handler for every open-gift request. GiftClaim runs through
    /// gameScene.RunOnMainThread because it touches UI and scene objects.
    /// </summary>
    public void ClaimSuccess(object jsonObject)
    {
        gameScene.RunOnMainThread(delegate
        {
            GiftClaim(jsonObject);
        });
    }

	/// <summary>
	/// Reads the itemData field, so GiftClaim sets that field before it queues this call.
	/// </summary>
	public void AddItem(){
        gameScene.AddItem(itemData);
	}
	/// <summary>
	/// Reads the birdData field, which GiftClaim assigns before it queues this call.
	/// </summary>
	public void AddBird(){
		gameScene.AddBirdByData(birdData);
	}

    public void GiftClaim(object jsonObject)
    { 
        IDictionary response = (IDictionary)jsonObject;
        // The type checks here ignore case, unlike the exact Equals checks used when sending the
        // request.
        if (string.Compare(curGiftData.Type, "item", StringComparison.OrdinalIgnoreCase) == 0)
        {
            try
            {
                DataLoader.getInstance().DownloadItemsResources((IDictionary)response["resources"], delegate
                {
                    ItemData curData = new ItemData((IDictionary)response["item"]);

                    this.itemData = curData;

                    // Goal progress is reported with the item's price and its parsed itemId.
                    // int.Parse throws on a non-numeric id, and the catch below only logs it.
                    GoalManager.getInstance().HandleGoal(GoalData.TYPE_HAVE_X_ITEM_Y_ID_Z_CAGE, curData.price, int.Parse(curData.itemId));
                    GoalManager.getInstance().HandleGoal(GoalData.TYPE_HAVE_X_ITEM_Y_CAGE, curData.price);
                    GoalManager.getInstance().HandleGoal(GoalData.TYPE_GET_X_OF_Y_ITEM, curData.price, int.Parse(curData.itemId));
                    // The item joins the current cage's list first, and then the scene object is
                    // created from itemData on the main thread.
                    DataManager.GetInstanse().GetUserCurCage().itemDataList.Add(curData);
                    gameScene.RunOnMainThread(AddItem);
                    DialogManager.GetInstance().HideLoadingScreen();
                    DialogManager.GetInstance().ShowClaimedGiftDialog(curGiftData, itemData, null, false);
                    gameScene.giftDialogScript.RemoveGift(curGiftData);
                });
            }
            catch (Exception e) {
                Debug.Log (e.Message + " " + e.StackTrace);
            }
		}
		else if (string.Compare(curGiftData.Type, "bird", StringComparison.OrdinalIgnoreCase) == 0)
        {
            try
            {
                DataLoader.getInstance().DownloadBirdResources((IDictionary)response["resources"], delegate
                {
                    BirdData curData = new BirdData((IDictionary)response["parrot"]);
                    this.birdData = curData;
                    bool sellBird = false;
                    // A full cage sends the bird to the inventory instead of the scene and tells
                    // the claimed dialog that sellBird is true.
                    if (DataManager.GetInstanse().birdObjects.Count >= Constants.BIRD_MAX_COUNT)
                    {
                        sellBird = true;
                    }
                    // Swimming species get swimFlag when the current cage uses the
                    // VALENTINE_THEME_ID theme.
                    if (DataManager.GetInstanse().GetUserCurCage().themeId.Equals(Constants.VALENTINE_THEME_ID) && curData.isSwimmingBirdSpecie())
                    {
                        curData.swimFlag = true;
                    }
                    GoalManager.getInstance().HandleGoal(GoalData.TYPE_HAVE_X_BIRD_Y_SPECIE_Z_CAGE, curData.price, int.Parse(curData.specie));
                    GoalManager.getInstance().HandleGoal(GoalData.TYPE_HAVE_X_BIRD_Y_ID_Z_CAGE, curData.price, int.Parse(curData.birdId));
                    DialogManager.GetInstance().HideLoadingScreen();
                    // The gift is removed before the bird is added, so the list updates even if
                    // adding the bird fails later.
                    gameScene.giftDialogScript.RemoveGift(curGiftData);
                    if (!sellBird)
                    {
                        gameScene.RunOnMainThread(AddBird);
                    }else{
						
						InventoryManager.GetInstance().addCreatureDataToInventory(curData);
					}

                    DialogManager.GetInstance().ShowClaimedGiftDialog(curGiftData, null, birdData, sellBird);
                });
            }
            catch (Exception e)
            {
                Debug.Log(e.Message + " " + e.StackTrace);
            } 
        }
        else if (string.Compare(curGiftData.Type, "elixir", StringComparison.OrdinalIgnoreCase)==0) {
            // Elixirs need no resource download and are added straight from Good_id.
            DialogManager.GetInstance().HideLoadingScreen();
            gameScene.AddElixirById(curGiftData.Good_id);
            gameScene.giftDialogScript.RemoveGift(curGiftData);
            DialogManager.GetInstance().ShowClaimedGiftDialog(curGiftData, null, null, false);
        }
        else
        {
            // Any other type is only announced and removed; nothing is added to the scene here.
            DialogManager.GetInstance().HideLoadingScreen();
            DialogManager.GetInstance().ShowClaimedGiftDialog(curGiftData, null, null, false);
            gameScene.giftDialogScript.RemoveGift(curGiftData);
        }
    }

    /// <summary>
    /// Closes the gift dialog and opens the community tab on the sender when the user has a name;
    /// otherwise it asks the user to pick one first.
    /// </summary>
    public void Link()
    {
        gameScene.giftDialogScript.Hide();
        if (PreferenceManager.getInstance().HasName())
        {
            gameScene.friendsDialogScript.Show();
            gameScene.friendsDialogScript.CommunityTabSelected(curGiftData.SenderName);
        }
        else
        {
            gameScene.renameUserScript.Show();
        }

    }

    public void RemoveItem()
    {
        // The timer is disposed before the row is destroyed so the scene stops updating it.
        // Without this, its handler would touch destroyed labels.
        if (this.timer != null)
            timer.Dispose(gameScene);
        NGUITools.Destroy(this.gameObject);
    }
}
