/*
 * Runs the purchase of one shop bird. InitBirdBuy fills the dialog from a ShopBirdData and picks a
 * random name for the current gender. Show wires the cancel, refresh and buy buttons, and BirdBuy
 * sends the typed name and chosen gender to the server. On success the reply is handled through
 * RunOnMainThread: goals and coin spending are recorded, and the bird is added at once if its
 * texture is cached or embedded, otherwise after its resources download. The chosen gender is
 * static, so it carries over between dialogs and openings.
 */
using creature;
using data;
using loader;
using manager;
using System;
using System.Collections;
using UnityEngine;
using util;

public class BirdBuyDialog : Dialog
{
	public UILabel birdName;

	public UILabel birdPrice;

	public UILabel inputValue;

	public UISprite priceImage;

	public UITexture birdImage;

	public UIButton cancelBtn;

	public UIButton buyBtn;

	public UIButton refreshBtn;

	public UIButton maleBtn;

	public UIButton femaleBtn;

	public UISprite maleToggleSprite;

	public UISprite femaleToggleSprite;

	private GameScene gameScene;

	private FlingerItemData flingerItemData;

	public UIPanel mainPanel;

	/// <summary>
	/// InitBirdBuy sets this to false at its end, so every later call flips the gender.
	/// </summary>
	public bool isFirstTime = true;

	/// <summary>
	/// FEMALE is 0 and MALE is 1. currentGender only ever holds one of them, so GetRandomName
	/// always takes a branch.
	/// </summary>
	private static readonly int FEMALE = 0;

	private static readonly int MALE = FEMALE + 1;

	private static int currentGender = MALE;

	private static readonly string COIN_IMG = "coin";

	private static readonly string FEATHER_IMG = "feather";

	public override void Show()
	{
		EventDelegate.Add(cancelBtn.onClick, Hide);
		EventDelegate.Add(refreshBtn.onClick, OnRefresh);
		EventDelegate.Add(buyBtn.onClick, delegate
		{
			BirdBuy();
		});
		base.Show();
	}

	public void InitBirdBuy(FlingerItemData flingerItemData, Texture image)
	{
		this.flingerItemData = flingerItemData;
		gameScene = Camera.main.GetComponent<GameScene>();
		// flingerItemData must be a ShopBirdData. The cast throws InvalidCastException otherwise,
		// both here and in BirdBuy.
		ShopBirdData shopBirdData = (ShopBirdData)flingerItemData;
		birdName.text = GetRandomName();
		birdImage.mainTexture = image;
		// A positive Price shows a coin icon and a zero or negative one a feather, but the number
		// shown is always SalePrice. For example, Price 0 and SalePrice 30 show a feather and
		// "30".
		if (shopBirdData.Price > 0)
		{
			SetMoney(COIN_IMG, shopBirdData.SalePrice);
		}
		else
		{
			SetMoney(FEATHER_IMG, shopBirdData.SalePrice);
		}
		SetBirdName(shopBirdData.Title);
		// From the second call on, the gender toggles (MALE becomes FEMALE and back) and the
		// gender buttons are redrawn to match. The first call keeps the stored gender.
		if (!isFirstTime)
		{
			if (currentGender != FEMALE)
			{
				currentGender = FEMALE;
			}
			else
			{
				currentGender = MALE;
			}
			SetCurrentGender();
		}
		SetNameRandom();
		gameScene.callSyncCage();
		isFirstTime = false;
	}

	public void BirdBuy()
	{
		// The gender is read before Hide, so the request carries the value chosen when buy was
		// tapped.
		int g = currentGender;
		Hide();
		DialogManager.GetInstance().ShowLoadingScreen();
		HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject();
		// Both request callbacks hand their work to gameScene.RunOnMainThread, where all scene and
		// dialog changes happen.
		requestObject.onSuccess += delegate(object response)
		{
			gameScene.RunOnMainThread(delegate
			{
				// The reply must be a dictionary with a "parrot" entry. It also needs a
				// "resources" entry when the bird's texture has to be downloaded.
				IDictionary responseJson = (IDictionary)response;
				BirdData birdData = new BirdData((IDictionary)responseJson["parrot"]);
				// Swimming species are flagged to swim only in a cage with the Valentine theme.
				if (DataManager.GetInstanse().GetUserCurCage().themeId.Equals(Constants.VALENTINE_THEME_ID) && birdData.isSwimmingBirdSpecie())
				{
					birdData.swimFlag = true;
				}
				// The specie and bird id strings go through int.Parse, which throws
				// FormatException on non-numeric text.
				GoalManager.getInstance().HandleGoal(GoalData.TYPE_HAVE_X_BIRD_Y_SPECIE_Z_CAGE, birdData.price, int.Parse(birdData.specie));
				GoalManager.getInstance().HandleGoal(GoalData.TYPE_HAVE_X_BIRD_Y_ID_Z_CAGE, birdData.price, int.Parse(birdData.birdId));
				GoalManager.getInstance().SpendCoin(birdData.price);
				// The cached or embedded path hides the loading screen at once. The download path
				// hides the dialogs right away but leaves the loading screen up until the download
				// callback has added the bird.
				if (DataManager.GetInstanse().birdsTextureList.ContainsKey(birdData.birdId) || birdData.fromEmbed)
				{
					gameScene.AddBirdByData(birdData);
					DialogManager.GetInstance().HideLoadingScreen();
					Hide();
					gameScene.ShopDialogScript.Hide();
				}
				else
				{
					// If starting the download throws, the error is logged and the loading
					// screen and dialogs are closed.
					try
					{
						DataLoader.getInstance().DownloadBirdResources((IDictionary)responseJson["resources"], delegate
						{
							gameScene.AddBirdByData(birdData);
							DialogManager.GetInstance().HideLoadingScreen();
						});
						Hide();
						gameScene.ShopDialogScript.Hide();
					}
					catch (Exception ex)
					{
						Debug.LogError(ex);
						DialogManager.GetInstance().HideLoadingScreen();
						Hide();
						gameScene.ShopDialogScript.Hide();
					}
				}
				// This runs after either branch, so in edit-item mode onHandChange can fire before
				// a downloading bird has been added.
				if (GameScene.gameMode == GameScene.GameMode.game_mode_edit_item)
				{
					gameScene.onHandChange();
				}
			});
		};
		// Any request error hides the loading screen and offers to quit or restart the game.
		requestObject.onError += delegate(string errorMessage)
		{
			gameScene.RunOnMainThread(delegate
			{
				DialogManager.GetInstance().HideLoadingScreen();
				DialogManager.GetInstance().ShowAlertDialog(null, StringsConstants.JSON_ERROR, StringsConstants.quit, StringsConstants.restart, false, delegate()
				{
					gameScene.QuitApplication();
				}, delegate()
				{
					GlobalScene.RestartGame();
				});
			});
		};
		// The name sent is whatever inputValue holds now, random or typed. The bird is requested
		// at teenage age with the global size and animation quality strings.
		HttpClientManager.getInstance().BuyBirdAsync(DataManager.GetInstanse().userData.id, ((ShopBirdData)flingerItemData).BirdId, inputValue.text, g, BirdData.teenage, util.Global.sizeString, util.Global.animQualityString, 0, requestObject);
	}

	private void Start()
	{
	}

	public void SetNameRandom()
	{
		inputValue.text = GetRandomName();
	}

	public void SetMoney(string moneyImage, int price)
	{
		// Any image name other than COIN_IMG shows the feather sprite.
		if (moneyImage.Equals(COIN_IMG))
		{
			priceImage.spriteName = COIN_IMG;
		}
		else
		{
			priceImage.spriteName = FEATHER_IMG;
		}
		birdPrice.text = price.ToString();
	}

	public void SetBirdName(string name)
	{
		birdName.text = name;
	}

	public string GetRandomName()
	{
		string result = null;
		if (currentGender == MALE)
		{
			result = util.Util.GetRandomMaleName();
		}
		else if (currentGender == FEMALE)
		{
			result = util.Util.GetRandomFemaleName();
		}
		return result;
	}

	public void onMaleChange()
	{
		currentGender = MALE;
		SetNameRandom();
		CheckMaleButton();
	}

	public void onFemaleChange()
	{
		currentGender = FEMALE;
		SetNameRandom();
		CheckFeMaleButton();
	}

	public void OnRefresh()
	{
		SetNameRandom();
	}

	public int GetCurrentGender()
	{
		return currentGender;
	}

	/// <summary>
	/// Redraws the gender buttons from currentGender. The two checks never both match because the
	/// value is only 0 or 1.
	/// </summary>
	public void SetCurrentGender()
	{
		if (currentGender == MALE)
		{
			CheckMaleButton();
		}
		if (currentGender == FEMALE)
		{
			CheckFeMaleButton();
		}
	}

	public void CheckMaleButton()
	{
		maleBtn.normalSprite = "gender_male_down";
		femaleBtn.normalSprite = "gender_female_up";
	}

	public void CheckFeMaleButton()
	{
		maleBtn.normalSprite = "gender_male_up";
		femaleBtn.normalSprite = "gender_female_down";
	}

	public override void Hide()
	{
		// gameScene is assigned only in InitBirdBuy, so Hide needs InitBirdBuy to have run first.
		// Shop touches are re-enabled before the base hide.
		gameScene.ShopDialogScript.EnableShopTouches();
		base.Hide();
	}
}
