/*
 * Shows four feather packages and, when an advert is ready, a row that rewards feathers for
 * watching a video. Show picks one of two backgrounds based on ad availability and moves the
 * package rows onto the matching anchor object. It then follows the same order as the coin dialog:
 * wire close, cache GameScene, fill the rows through InitFeatherBuy, SetFeatherStrikedText and
 * SetDiscountBadge, wire the buy buttons, then open. WatchVideo checks ad availability again when
 * called, rather than relying on the state seen in Show. Package data and SKUs come from the
 * shared config, indexed 0 to 3 for the four rows.
 */
using System;
using UnityEngine;

public class BuyFeathersDialog : Dialog
{
	public UILabel row1FeatherLabel;
	public UILabel row2FeatherLabel;
	public UILabel row3FeatherLabel;
	public UILabel row4FeatherLabel;

	public UILabel row1DollarSighLabel;
	public UILabel row2DollarSighLabel;
	public UILabel row3DollarSighLabel;
	public UILabel row4DollarSighLabel;

	public UILabel row1DiscountSighLabel;
	public UILabel row2DiscountSighLabel;
	public UILabel row3DiscountSighLabel;
	public UILabel row4DiscountSighLabel;

	public UISprite strikedSprite1;
	public UISprite strikedSprite2;
	public UISprite strikedSprite3;
	public UISprite strikedSprite4;

	public UISprite badge;
	public UISprite newBadge;

	public UIButton row1BuyBtn;
	public UIButton row2BuyBtn;
	public UIButton row3BuyBtn;
	public UIButton row4BuyBtn;

	public UIButton closeBtn;
	
	public UISprite newBg;
	public UISprite bg;

	public GameScene gameScene;

	public GameObject rowsContainer;
	public GameObject bgTransform;
	public GameObject newBgTransform;
	
	public GameObject videoRow;
	public UILabel videoFeatherLabel;

	private string discount20 = "discount_20";
	private string discount30 = "discount_30";
	private string discount40 = "discount_40";
	private string discount50 = "discount_50";

	
	public override void Show()
	{
		// With an ad available, bg and the video row are used, the reward amount is written to the
		// video label, and the rows sit at bgTransform. Otherwise newBg replaces bg, the video row
		// is hidden and the rows move to newBgTransform.
		if (AdvertManager.GetInstance().AdExists())
		{
			newBg.gameObject.SetActive(false);
			bg.gameObject.SetActive(true);
			videoRow.gameObject.SetActive(true);

			// Only the world position is copied, so the anchor objects decide where the rows land
			// in each layout.
			rowsContainer.transform.position = bgTransform.transform.position;
			videoFeatherLabel.text = DataManager.GetInstanse().userData.configData.adRewardFeathers.ToString();
		} else {
			newBg.gameObject.SetActive(true);
			bg.gameObject.SetActive(false);
			videoRow.gameObject.SetActive(false);
			
			rowsContainer.transform.position = newBgTransform.transform.position;
		}
		EventDelegate.Add(closeBtn.onClick, delegate ()
		{
			Hide();
		});

		gameScene = Camera.main.GetComponent<GameScene>();

		InitFeatherBuy();
        
		// Row n buys feather_skus[n-1]; Hide runs first so the shop gets its touches back before
		// the store flow starts.
		EventDelegate.Add(row1BuyBtn.onClick, delegate ()
		{
			Hide();
			Unibiller.initiatePurchase(Unibiller.GetPurchasableItemById(DataManager.GetInstanse().userData.configData.feather_skus[0]),string.Empty);
		});
		EventDelegate.Add(row2BuyBtn.onClick, delegate ()
		{
			Hide();
			Unibiller.initiatePurchase(Unibiller.GetPurchasableItemById(DataManager.GetInstanse().userData.configData.feather_skus[1]),string.Empty);
		});
		EventDelegate.Add(row3BuyBtn.onClick, delegate()
		{
			Hide();
			Unibiller.initiatePurchase(Unibiller.GetPurchasableItemById(DataManager.GetInstanse().userData.configData.feather_skus[2]),string.Empty);
		});
		EventDelegate.Add(row4BuyBtn.onClick, delegate()
		{
			Hide();
			Unibiller.initiatePurchase(Unibiller.GetPurchasableItemById(DataManager.GetInstanse().userData.configData.feather_skus[3]),string.Empty);
		});

		base.Show();
	}
	
	/// <summary>
	/// Plays an ad and grants adRewardFeathers inside the callback passed to ShowAd; with no ad
	/// ready it shows the no-video toast instead.
	/// </summary>
	public void WatchVideo()
	{
		if (AdvertManager.GetInstance().AdExists())
		{
			AdvertManager.GetInstance().ShowAd(delegate
			{
				// The reward goes through ActionManager with the configured amount before the
				// animation and analytics below, so the grant does not depend on them.
				ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_ADD_FEATHER, DataManager.GetInstanse().userData.configData.adRewardFeathers, false);
				if (gameScene != null)
				{
					// The floating amount animation needs the scene, so it is skipped when
					// gameScene was never cached, for example if WatchVideo runs before Show.
					util.Util.AnimateMoney(DataManager.GetInstanse().userData.configData.adRewardFeathers.ToString(), gameScene);	
				}
				
				// Analytics errors, including a null gameScene, are caught and logged so they do
				// not propagate out of the callback after the reward is granted.
				try
				{
					gameScene.googleAnalytics.LogEvent(new EventHitBuilder()
						.SetEventCategory("VideoAds")
						.SetEventAction("Ad name: " + AdvertManager.GetInstance().curAdName)
						.SetEventLabel("Reward: Earn free seastar")
						.SetEventValue(DataManager.GetInstanse().userData.configData.adRewardFeathers));
					
				}
				catch (Exception e)
				{
					Debug.Log(e.Message + "\n" + e.StackTrace);
				}
			});
		} else 
		{
			util.Util.ShowToastMassage(StringsConstants.NO_VIDEO_AVAILABLE, Color.white, util.Constants.TOAST_TIME);
		}
	}

	/// <summary>
	/// Same layout as the coin packages: entry 0 of each feather package is the amount and entry 1
	/// the price shown after a dollar sign; four packages are required.
	/// </summary>
	public void InitFeatherBuy()
	{
		row1FeatherLabel.text = DataManager.GetInstanse().userData.configData.paymentPackagesFeathers[0][0].ToString();
		row2FeatherLabel.text = DataManager.GetInstanse().userData.configData.paymentPackagesFeathers[1][0].ToString();
		row3FeatherLabel.text = DataManager.GetInstanse().userData.configData.paymentPackagesFeathers[2][0].ToString();
		row4FeatherLabel.text = DataManager.GetInstanse().userData.configData.paymentPackagesFeathers[3][0].ToString();

		row1DollarSighLabel.text = "$" + DataManager.GetInstanse().userData.configData.paymentPackagesFeathers[0][1];
		row2DollarSighLabel.text = "$" + DataManager.GetInstanse().userData.configData.paymentPackagesFeathers[1][1];
		row3DollarSighLabel.text = "$" + DataManager.GetInstanse().userData.configData.paymentPackagesFeathers[2][1];
		row4DollarSighLabel.text = "$" + DataManager.GetInstanse().userData.configData.paymentPackagesFeathers[3][1];

		SetFeatherStrikedText(DataManager.GetInstanse().userData.configData.showDiscountOnFeatherPackages, DataManager.GetInstanse().userData.configData.showDiscountBadge);
	}

	/// <summary>
	/// Enabled discounts show the strike sprites and the entry-2 price labels for all four rows;
	/// disabled discounts hide the strike sprites and both badges.
	/// </summary>
	public void SetFeatherStrikedText(bool isDiscountOnFeatherPackages, bool showDiscoutBadge)
	{
		if (isDiscountOnFeatherPackages)
		{
			strikedSprite1.gameObject.SetActive(true);
			strikedSprite2.gameObject.SetActive(true);
			strikedSprite3.gameObject.SetActive(true);
			strikedSprite4.gameObject.SetActive(true);

			row1DiscountSighLabel.gameObject.SetActive(true);
			row2DiscountSighLabel.gameObject.SetActive(true);
			row3DiscountSighLabel.gameObject.SetActive(true);
			row4DiscountSighLabel.gameObject.SetActive(true);

			row1DiscountSighLabel.text = "$" + DataManager.GetInstanse().userData.configData.paymentPackagesFeathers[0][2];
			row2DiscountSighLabel.text = "$" + DataManager.GetInstanse().userData.configData.paymentPackagesFeathers[1][2];
			row3DiscountSighLabel.text = "$" + DataManager.GetInstanse().userData.configData.paymentPackagesFeathers[2][2];
			row4DiscountSighLabel.text = "$" + DataManager.GetInstanse().userData.configData.paymentPackagesFeathers[3][2];

			if (showDiscoutBadge)
			{
				SetDiscountBadge(DataManager.GetInstanse().userData.configData.discountBadgeValue);
			}
		} else {
			strikedSprite1.gameObject.SetActive(false);
			strikedSprite2.gameObject.SetActive(false);
			strikedSprite3.gameObject.SetActive(false);
			strikedSprite4.gameObject.SetActive(false);

			badge.gameObject.SetActive(false);
			newBadge.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Gives badge and newBadge the same sprite for 20, 30, 40 or 50 and hides both for any other
	/// value. Whatever the value, newBadge ends inactive because of the last line, so only badge
	/// can stay visible, and only if it was already active.
	/// </summary>
	public void SetDiscountBadge(int badgeValue)
	{
		if (badgeValue == 20)
		{
			badge.spriteName = discount20;
			newBadge.spriteName = discount20;
		} else if (badgeValue == 30)
		{
			badge.spriteName = discount30;
			newBadge.spriteName = discount30;
		} else if (badgeValue == 40) {
			badge.spriteName = discount40;
			newBadge.spriteName = discount40;
		} else if (badgeValue == 50)
		{
			badge.spriteName = discount50;
			newBadge.spriteName = discount50;
		} else
		{
			badge.gameObject.SetActive(false);
			newBadge.gameObject.SetActive(false);
		}

		// When called from SetFeatherStrikedText, which passes this same config value, a zero has
		// already hidden the badge in the else branch.
		if (DataManager.GetInstanse().userData.configData.discountBadgeValue == 0)
		{
			badge.gameObject.SetActive(false);
		}

		newBadge.gameObject.SetActive(false);
	}

	public override void Hide ()
	{
		// Restores shop touches if the shop dialog is open, as the coin dialog does; gameScene
		// must have been set by Show.
		if (gameScene.ShopDialogScript.IsOpen)
		{
			gameScene.ShopDialogScript.EnableShopTouches();
		}
		
		base.Hide();
	}
}
