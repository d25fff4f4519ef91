/*
 * Shows four coin packages read from the shared config data, each row with a coin amount, a dollar
 * price and, when discounts are on, a second price with a strike sprite and an optional percentage
 * badge. Show wires the close and buy buttons and caches the GameScene from the main camera. It
 * then fills the rows through InitCoinBuy, which passes the discount flags to SetCoinStrikedText
 * and from there to SetDiscountBadge, and opens the base dialog last. Each buy button closes the
 * dialog first and then starts a store purchase for its SKU, so coin_skus must line up with the
 * four packages.
 */
using UnityEngine;

public class BuyCoinsDialog : Dialog
{
	public UILabel row1CoinLabel;
	public UILabel row2CoinLabel;
	public UILabel row3CoinLabel;
	public UILabel row4CoinLabel;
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

	public UIButton row1BuyBtn;
	public UIButton row2BuyBtn;
	public UIButton row3BuyBtn;
	public UIButton row4BuyBtn;

	public UIButton closeBtn;
    
	public GameScene gameScene;

	/// <summary>
	/// Sprite names for the badge, one of which SetDiscountBadge picks from the configured
	/// percentage.
	/// </summary>
	private string discount20 = "discount_20";
	private string discount30 = "discount_30";
	private string discount40 = "discount_40";
	private string discount50 = "discount_50";

	public override void Show()
	{
		EventDelegate.Add(closeBtn.onClick, delegate ()
		{
			Hide();
		});

		// Hide reaches the shop dialog through this reference, so it is set before any button can
		// call Hide.
		gameScene = Camera.main.GetComponent<GameScene>();

		InitCoinBuy();

		// Row n buys coin_skus[n-1], so the row order on screen must follow the SKU order in the
		// config.
		EventDelegate.Add(row1BuyBtn.onClick, delegate ()
		{
			Hide();
			Unibiller.initiatePurchase(Unibiller.GetPurchasableItemById(DataManager.GetInstanse().userData.configData.coin_skus[0]),string.Empty);
        });
		EventDelegate.Add(row2BuyBtn.onClick, delegate ()
		{
			Hide();
			Unibiller.initiatePurchase(Unibiller.GetPurchasableItemById(DataManager.GetInstanse().userData.configData.coin_skus[1]),string.Empty);
        });
		EventDelegate.Add(row3BuyBtn.onClick, delegate ()
		{
			Hide();
			Unibiller.initiatePurchase(Unibiller.GetPurchasableItemById(DataManager.GetInstanse().userData.configData.coin_skus[2]),string.Empty);
        });
		EventDelegate.Add(row4BuyBtn.onClick, delegate ()
		{
			Hide();
			Unibiller.initiatePurchase(Unibiller.GetPurchasableItemById(DataManager.GetInstanse().userData.configData.coin_skus[3]),string.Empty);
        });

		base.Show();
	}
    
	/// <summary>
	/// Each package is an array whose entry 0 is the coin amount and entry 1 the shown price; a
	/// package like {500, 4.99, ...} gives the labels 500 and $4.99. paymentPackagesCoins needs at
	/// least four packages.
	/// </summary>
	public void InitCoinBuy()
	{
		row1CoinLabel.text = DataManager.GetInstanse().userData.configData.paymentPackagesCoins[0][0].ToString();
		row2CoinLabel.text = DataManager.GetInstanse().userData.configData.paymentPackagesCoins[1][0].ToString();
		row3CoinLabel.text = DataManager.GetInstanse().userData.configData.paymentPackagesCoins[2][0].ToString();
		row4CoinLabel.text = DataManager.GetInstanse().userData.configData.paymentPackagesCoins[3][0].ToString();

		row1DollarSighLabel.text = "$" + DataManager.GetInstanse().userData.configData.paymentPackagesCoins[0][1];
		row2DollarSighLabel.text = "$" + DataManager.GetInstanse().userData.configData.paymentPackagesCoins[1][1];
		row3DollarSighLabel.text = "$" + DataManager.GetInstanse().userData.configData.paymentPackagesCoins[2][1];
		row4DollarSighLabel.text = "$" + DataManager.GetInstanse().userData.configData.paymentPackagesCoins[3][1];

		SetCoinStrikedText(DataManager.GetInstanse().userData.configData.showDiscountOnCoinPackages, DataManager.GetInstanse().userData.configData.showDiscountBadge);
	}

	/// <summary>
	/// Turns the strike sprites and the entry-2 price labels on together when discounts are
	/// enabled. When discounts are off, it hides the strike sprites and the badge and leaves the
	/// discount labels untouched.
	/// </summary>
	public void SetCoinStrikedText(bool isDiscountOnCoinPackages, bool showDiscoutBadge)
	{
		if (isDiscountOnCoinPackages)
		{
			strikedSprite1.gameObject.SetActive(true);
			strikedSprite2.gameObject.SetActive(true);
			strikedSprite3.gameObject.SetActive(true);
			strikedSprite4.gameObject.SetActive(true);	

			row1DiscountSighLabel.gameObject.SetActive(true);
			row2DiscountSighLabel.gameObject.SetActive(true);
			row3DiscountSighLabel.gameObject.SetActive(true);
			row4DiscountSighLabel.gameObject.SetActive(true);

			row1DiscountSighLabel.text = "$" + DataManager.GetInstanse().userData.configData.paymentPackagesCoins[0][2];
			row2DiscountSighLabel.text = "$" + DataManager.GetInstanse().userData.configData.paymentPackagesCoins[1][2];
			row3DiscountSighLabel.text = "$" + DataManager.GetInstanse().userData.configData.paymentPackagesCoins[2][2];
			row4DiscountSighLabel.text = "$" + DataManager.GetInstanse().userData.configData.paymentPackagesCoins[3][2];

			// The badge is only updated when both flags are set; a discount without the badge flag
			// leaves the badge as the scene left it.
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
		}
   	}

	/// <summary>
	/// Maps 20, 30, 40 or 50 to the matching sprite and hides the badge for any other value, such
	/// as 35 or 0. It only swaps the sprite and never activates the badge, so a badge hidden
	/// earlier stays hidden.
	/// </summary>
	public void SetDiscountBadge(int badgeValue)
	{
		if (badgeValue == 20)
		{
			badge.spriteName = discount20;
		} else if (badgeValue == 30)
		{
			badge.spriteName = discount30;
		} else if (badgeValue == 40) {
			badge.spriteName = discount40;
		} else if (badgeValue == 50)
		{
			badge.spriteName = discount50;
		} else
		{
			badge.gameObject.SetActive(false);
		}

		// Reads the config value again instead of badgeValue; when called from SetCoinStrikedText
		// both are the same, so a 0 has already been hidden by the else branch above.
		if (DataManager.GetInstanse().userData.configData.discountBadgeValue == 0)
		{
			badge.gameObject.SetActive(false);
		}
	}

	public override void Hide ()
	{
		// Gives touch input back to the shop dialog if it is still open underneath, then closes
		// this dialog.
		if (gameScene.ShopDialogScript.IsOpen)
		{
			gameScene.ShopDialogScript.EnableShopTouches();
		}
		base.Hide();
	}

}
