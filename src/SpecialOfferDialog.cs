/*
 * Shows the special offer held by SpecialOfferManager and grants its rewards once bought. Show
 * clears earlier reward rows, reads the offer's RewardData, fills the price labels, adds one row
 * per reward kind whose value is not "0", then logs an analytics event. BuyOffer either spends
 * feathers at once and calls PurchaseCompleted, or starts a store purchase by SKU.
 * PurchaseCompleted grants rewards by walking the rows InitWidgets built, so Show must run before
 * BuyOffer or PurchaseCompleted.
 */
using data;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using manager;
using util;

public class SpecialOfferDialog : Dialog
{

	public UILabel title;
	public UILabel description;
	public UILabel priceDiscount;
	public UILabel price;
	public UILabel percent;
	public UISprite priceFeatherSprite;
	public UISprite priceDiscountFeatherSprite;
	public GameObject table;

	private UITable offerTable;
	private SpecialRewardIIem specialRewardIIem;
	public GameObject specialRewardItemPrefab;
	/// <summary>
	/// Rows built for the current offer in coin, feather, theme, creature order; PurchaseCompleted
	/// grants what is in this list.
	/// </summary>
	private IList<SpecialRewardIIem> specialRewardIIemList = new List<SpecialRewardIIem>();
	private IList<GameObject> offerItemList = new List<GameObject>();

	private RewardData rewardData;
	private GameScene gameScene;

	/// <summary>
	/// Formats the discount as a whole percentage with OFF on a second line, e.g. 25 gives
	/// "25%\nOFF".
	/// </summary>
	public static readonly string percentStr = "{0}%\nOFF";

	public override void Show()
	{
		base.Show();
		// The scene is looked up on the main camera on the first Show and reused afterwards,
		// including by BuyOffer and the server callbacks.
		if (gameScene == null) {
			gameScene = Camera.main.GetComponent<GameScene> ();
		}
		// Old rows are removed before the new offer is read, so rows from an earlier offer are
		// neither shown nor granted.
		ClearOfferView ();
		rewardData = manager.SpecialOfferManager.GetInstance ().currOfferData.rewardData;
		InitWidgets ();

		// Analytics failures are only logged, so the dialog still opens.
		try {
			gameScene.googleAnalytics.LogEvent(new EventHitBuilder()
				.SetEventCategory("offer")
				.SetEventAction(manager.SpecialOfferManager.GetInstance().currOfferData.Name)
				.SetEventLabel("open"));
		} catch(System.Exception ex) {
			Debug.Log(ex.Message + "\n"+ ex.StackTrace);
		}
	}

	public void InitWidgets(){
		offerTable = table.GetComponent<UITable> ();

		title.text = manager.SpecialOfferManager.GetInstance ().currOfferData.Name;
		description.text = manager.SpecialOfferManager.GetInstance ().currOfferData.Description;

		priceDiscount.text = rewardData.DiscountPrice;
		price.text = rewardData.Price;
		// Both prices are parsed as floats and the int cast truncates the percent, e.g. Price "10"
		// and DiscountPrice "7.5" give 100 * 2.5 / 10 = 25, while "3" against "2" gives 33.33,
		// shown as 33.
		float fullPrice = float.Parse (rewardData.Price);
		float discountPrice = float.Parse (rewardData.DiscountPrice);
		percent.text = string.Format (percentStr, (int)(100f * (fullPrice - discountPrice) / fullPrice));
		if (rewardData.isFeatherCurrency) {
			priceFeatherSprite.gameObject.SetActive (true);
			priceDiscountFeatherSprite.gameObject.SetActive (true);
			// Each feather icon sits right of its label's center by half the label width plus
			// three eighths of the icon width, e.g. a 100-wide label and 40-wide icon give x = 50
			// + 15 = 65; the current y is kept.
			priceFeatherSprite.transform.localPosition = new Vector3 (price.width/2 + priceFeatherSprite.width * 3 / 8, priceFeatherSprite.transform.localPosition.y);
			priceDiscountFeatherSprite.transform.localPosition = new Vector3 (priceDiscount.width/2 + priceDiscountFeatherSprite.width * 3 / 8, priceDiscountFeatherSprite.transform.localPosition.y);
		} else {
			priceFeatherSprite.gameObject.SetActive (false);
			priceDiscountFeatherSprite.gameObject.SetActive (false);
			// Cash prices get a dollar sign after the number, e.g. "7.5$".
			price.text += '$';
			priceDiscount.text += '$';
		}

		// A reward kind gets a row only when its string is not exactly "0"; the field
		// specialRewardIIem only holds the newest row.
		if (!rewardData.CoinAmount.Equals("0")) {
			specialRewardIIem = NGUITools.AddChild(table.gameObject, specialRewardItemPrefab).GetComponent<SpecialRewardIIem>();
			specialRewardIIem.Init(rewardData, RewardData.RewardType.type_coin);
			specialRewardIIemList.Add (specialRewardIIem);
		}
		if (!rewardData.FeatherAmount.Equals("0")) {
			specialRewardIIem = NGUITools.AddChild(table.gameObject, specialRewardItemPrefab).GetComponent<SpecialRewardIIem>();
			specialRewardIIem.Init(rewardData, RewardData.RewardType.type_feather);
			specialRewardIIemList.Add (specialRewardIIem);
		}
		if (!rewardData.ThemeId.Equals("0")) {
			specialRewardIIem = NGUITools.AddChild(table.gameObject, specialRewardItemPrefab).GetComponent<SpecialRewardIIem>();
			specialRewardIIem.Init(rewardData, RewardData.RewardType.type_theme);
			specialRewardIIemList.Add (specialRewardIIem);
		}
		if (!rewardData.CreatureId.Equals("0")) {
			specialRewardIIem = NGUITools.AddChild(table.gameObject, specialRewardItemPrefab).GetComponent<SpecialRewardIIem>();
			specialRewardIIem.Init(rewardData, RewardData.RewardType.type_creature);
			specialRewardIIemList.Add (specialRewardIIem);
		}
		// The last row hides its plus sign so plus signs appear only between rows; at least one
		// reward must be non-"0" for this index to exist.
		specialRewardIIemList[specialRewardIIemList.Count - 1].HidePlus ();
		offerTable.Reposition();
	}
	public void ClearOfferView(){
		// Destroys the first child until none remain, so the loop ends only if each destroyed
		// child leaves the table's child list at once.
		while (table.gameObject.transform.childCount > 0) {
			NGUITools.Destroy(table.gameObject.transform.GetChild (0).gameObject);
		}
		specialRewardIIemList.Clear ();
	}

	public override void Hide()
	{
		base.Hide();
	}

	public void BuyOffer(){

		if (rewardData.isFeatherCurrency) {
			// Feather offers compare the balance with DiscountPrice read as an int; when short, a
			// toast appears if payment is disabled, otherwise the feather shop opens, and nothing
			// is bought.
			if (DataManager.GetInstanse().userData.feather < int.Parse(rewardData.DiscountPrice)) {
				if (DataManager.GetInstanse().userData.configData.disablePayment) {
					Util.ShowToastMassage (StringsConstants.HAVE_NOT_MONEY, Color.white, Constants.TOAST_TIME);
				} else {
					gameScene.buyFeathersDialog.Show ();
				}
			} else {
				// With enough feathers the price is charged through ActionManager and rewards are
				// granted immediately.
				ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_BUY_OFFER, int.Parse(rewardData.DiscountPrice), false);
				PurchaseCompleted ();
			}
		} else {
			// Cash offers start a Unibiller purchase for the offer's SKU; this path does not call
			// PurchaseCompleted itself.
			Unibiller.initiatePurchase(Unibiller.GetPurchasableItemById (rewardData.Sku), string.Empty);
		}
	}

	public void PurchaseCompleted() {
		// Hides the dialog, then grants each row: coins and feathers through ActionManager actions
		// with no argument, themes and creatures through server requests.
		Hide ();
		for (int i = 0; i < specialRewardIIemList.Count; i++) {
			if (specialRewardIIemList[i].rewardType == RewardData.RewardType.type_coin) {
				ActionManager.getInstanse ().DoAction (ActionManager.Actions.ACTION_GET_PURCHASED_OFFER_COIN, null, false);
			} else if (specialRewardIIemList[i].rewardType == RewardData.RewardType.type_feather) {
				ActionManager.getInstanse ().DoAction (ActionManager.Actions.ACTION_GET_PURCHASED_OFFER_FEATHER, null, false);
			} else if (specialRewardIIemList[i].rewardType == RewardData.RewardType.type_theme) {
				AddTheme (specialRewardIIemList[i].rewardData.ThemeId);
			} else if (specialRewardIIemList[i].rewardType == RewardData.RewardType.type_creature) {
				AddCreature (specialRewardIIemList[i].rewardData.CreatureId);
			} 
		}
		// Tells the server the user's offer has ended, with a request object that has no callbacks
		// attached, then lets the scene react to the completed purchase.
		manager.HttpClientManager.getInstance().SetOfferEndDate(manager.SpecialOfferManager.GetInstance().currOfferData.UserOfferId, new manager.HttpClientManager.RequestObject());
		gameScene.offerBuyComplete ();
	}

	public void AddCreature(string birdId) {
		// Random.Range with ints excludes the upper bound, so sex is 0 or 1, and 0 picks from the
		// female names.
		int sex = Random.Range (0, 2);
		string[] nameList = (sex == 0) ? Constants.FEMALE_PARROT_NAMES : Constants.MALE_PARROT_NAMES;
		
		int index = Random.Range (0, nameList.Length);
		string birdName = nameList [index];
		// The loading screen shown here is hidden in both the success and the error callback.
		manager.DialogManager.GetInstance().ShowLoadingScreen();
		manager.HttpClientManager.RequestObject request = new manager.HttpClientManager.RequestObject();
		request.onSuccess += (response) => {
			// Response handling is posted through RunOnMainThread before it touches scene objects
			// and managers.
			gameScene.RunOnMainThread(delegate
            {
				IDictionary dict = (IDictionary)response;
				BirdData birdData = new BirdData((IDictionary) dict["parrot"]);

				// A swimming species gets swimFlag set when the user's current cage uses the
				// Valentine theme.
				if (DataManager.GetInstanse().GetUserCurCage().themeId.Equals(Constants.VALENTINE_THEME_ID) && birdData.isSwimmingBirdSpecie()) {
					birdData.swimFlag = true;
				}
				// Goal progress is reported for gained price by species and for the specific
				// creature id before the bird joins the inventory.
				GoalManager.getInstance().HandleGoal(GoalsTypes.type_gain_price, birdData.price, int.Parse(birdData.specie));
				GoalManager.getInstance().HandleGoal(GoalsTypes.type_spicific_creature, birdData.price, int.Parse(birdData.birdId));
				manager.DialogManager.GetInstance().HideLoadingScreen();
				manager.InventoryManager.GetInstance().addCreatureDataToInventory(birdData);
			});
		};
		// A failed request leaves the user only the choice to quit or restart the game.
		request.onError += (errorMessage) => {
			gameScene.RunOnMainThread(() => {
				manager.DialogManager.GetInstance().HideLoadingScreen();
				manager.DialogManager.GetInstance ().ShowAlertDialog (null, StringsConstants.JSON_ERROR, StringsConstants.quit, StringsConstants.restart, false, delegate() {
					gameScene.QuitApplication ();
				}, delegate() {
					GlobalScene.RestartGame ();
				});
			});
		};
		// Requests an adult bird with the chosen name and sex at the global size and animation
		// quality strings.
		manager.HttpClientManager.getInstance().BuyBirdAsync(DataManager.GetInstanse().userData.id, birdId, birdName, sex, BirdData.adult , 
		                                                     Global.sizeString , Global.animQualityString , 1, request);
	}

	public void AddTheme(string themeId) {
		// Nothing is requested when the theme is already the user's current theme.
		if (!DataManager.GetInstanse().userData.currentTheme.Equals(themeId)) {
			manager.HttpClientManager.RequestObject request = new manager.HttpClientManager.RequestObject();
			// On success each shop theme whose ItemId matches is marked owned and stored back into
			// the list; unlike the error path, this runs directly in the callback, not through
			// RunOnMainThread.
			request.onSuccess += (response) => {
				if (manager.ShopDataManager.GetInstance().themes != null) {
					for (int i = 0; i < manager.ShopDataManager.GetInstance().themes.Count; i++) {
                        ShopItemData item = (ShopItemData) manager.ShopDataManager.GetInstance().themes[i];
						if(item.ItemId.Equals(themeId)) {
							item.HasItem = true;
							manager.ShopDataManager.GetInstance().themes[i] = item;
						}
					}
				}
			};
			request.onError += (errorMessage) => {
				gameScene.RunOnMainThread(() => {
					manager.DialogManager.GetInstance ().ShowAlertDialog (null, StringsConstants.JSON_ERROR, StringsConstants.quit, StringsConstants.restart, false, delegate() {
						gameScene.QuitApplication ();
					}, delegate() {
						GlobalScene.RestartGame ();
					});
				});
			};
			manager.HttpClientManager.getInstance().BuyTheme(themeId , "itemtype" , Global.sizeString, true , request);
		}
	}
}
