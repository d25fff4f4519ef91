/*
 * Shows the details panel for one tapped bird and runs its actions. Show(FishAI) stores the bird's
 * controller, fills name, sex, age, mood bars and colours, places the panel beside the bird on the
 * UI camera and pauses the bird's AI. Every other method reads birdController, so Show must come
 * first. Selling goes through an alert, a server request and removal on the main thread; moving
 * offers the inventory or another cage. Instant grow and instant breed cost feathers priced by
 * CalculateInstantGrowFeather, falling back to the buy-feathers dialog or a toast when the user
 * has too few.
 */
using creature;
using data;
using loader;
using manager;
using System;
using UnityEngine;
using util;

public class BirdDialog : Dialog
{
	public UILabel birdName;

	public UILabel adultLabel;

	public UILabel timerLabel;

	public UISprite background;

	public UISprite birdSexSprite;

	public UISprite sellBtnBg;

	public UISlider happyProgressBar;

	public UISlider hungerProgressBar;

	public UIButton sellBtn;

	public UIButton switchBtn;

	public UIButton renameBtn;

	public UIButton hatchBtn;

	public UIButton breedSpeedUpBtn;

	public UILabel breedFreeSpeedUpLabel;

	public UILabel breedSpeedUpLabel;

	public UILabel breedSpeedUpPriceLabel;

	public UILabel instantGrowLabel;

	public UILabel instantGrowFreeLabel;

	public UILabel instantGrowPriceLabel;

	public BirdController birdController;

	public Camera uiCamera;

	public UITexture image;

	private GameScene gameScene;

	private Vector3 screenPosition;

	/// <summary>
	/// Used by DisableSellButton as the single tint for all four button states.
	/// </summary>
	public Color sellBtnColor;

	private Color maleColor = new Color32(107, 218, byte.MaxValue, byte.MaxValue);

	private Color femaleColor = new Color32(byte.MaxValue, 69, 173, byte.MaxValue);

	private Color teenColor = new Color32(240, 189, 125, byte.MaxValue);

	public static readonly string MALE_SPRITE = "gender_male_down";

	public static readonly string FEMALE_SPRITE = "gender_female_down";

	public UILabel sellCoinLabel;

	public UILabel sellExpLabel;

	public UISprite sellCoinSprite;

	public UISprite sellExpSprite;

	public UISprite bgOverSprite;

	public void Show(FishAI fishAI)
	{
		base.Show();
		birdController = fishAI.spineBird;
		gameScene = Camera.main.GetComponent<GameScene>();
		setBirdImage(birdController.birdData);
		setSex(birdController);
		setAge(birdController);
		// Each bar gets the stat divided by maxValue as its slider value.
		setHappyness(birdController.birdData.happy / birdController.birdData.maxValue);
		setHunger(birdController.birdData.hunger / birdController.birdData.maxValue);
		setBackground(birdController.birdData);
		birdName.text = birdController.birdData.name;
		Vector2 dialogPoint = new Vector2(fishAI.transform.position.x, fishAI.transform.position.y);
		// A bird at x ≥ 0 gets the panel 1.5 world units to its left, and one at x < 0 gets it to
		// its right. For example, x = 2 gives 0.5 and x = -2 gives -0.5.
		dialogPoint = ((!(birdController.getX() < 0f)) ? new Vector2(dialogPoint.x + -1.5f, dialogPoint.y) : new Vector2(dialogPoint.x + 1.5f, dialogPoint.y));
		// The y is capped so that the point plus the background height stays within Screen.height.
		if (dialogPoint.y + background.height > Screen.height)
		{
			dialogPoint = new Vector2(dialogPoint.x, Screen.height - background.height);
		}
		birdController.birdObject.GetComponent<FishAI>().pauseAI();
		// The point is taken to screen pixels with the main camera and back to world space with
		// the UI camera, so the panel lands over the bird on the UI layer.
		Vector2 screenPoint = Camera.main.WorldToScreenPoint(dialogPoint);
		Vector2 uiPoint = InputController.GetInstance().uiCamera.ScreenToWorldPoint(screenPoint);
		gameScene.birdDialogScript.transform.position = uiPoint;
		SetSellButtonView();
		// The speed-up button starts hidden. UpdateTimer shows it again only for an adult that
		// cannot breed yet.
		breedSpeedUpBtn.gameObject.SetActive(false);
		SetTimer();
		SetMode(birdController.birdData);
		// The feather price is computed when the button is tapped, from the remaining breed time
		// at that moment.
		EventDelegate.Add(breedSpeedUpBtn.onClick, delegate
		{
			CanBreed(util.Util.CalculateInstantGrowFeather(birdController.birdData.updateBreedTimeMillis));
		});
		UpdateGrow();
		sellCoinLabel.text = birdController.birdData.sellPriceCoins.ToString();
		sellExpLabel.text = birdController.birdData.sellExp.ToString();
	}

	public override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// Both layouts use the same x positions and differ only in y: -100 here versus -165 in
	/// SetDefaultButtonsPosition.
	/// </summary>
	public void SetButtonsPositionToCenter()
	{
		switchBtn.transform.localPosition = new Vector3(-85f, -100f, 0f);
		sellBtn.transform.localPosition = new Vector3(60f, -100f, 0f);
	}

	public void SetDefaultButtonsPosition()
	{
		switchBtn.transform.localPosition = new Vector3(-85f, -165f, 0f);
		sellBtn.transform.localPosition = new Vector3(60f, -165f, 0f);
	}

	public void SetMode(BirdData birdData)
	{
		// Outside edit view mode the grow label and hatch button are left as they are.
		if (util.Global.currentViewMode == util.Global.view_mode.view_mode_edit)
		{
			if (birdData.age == BirdData.adult)
			{
				adultLabel.gameObject.SetActive(false);
				hatchBtn.gameObject.SetActive(false);
			}
			else
			{
				adultLabel.gameObject.SetActive(true);
				hatchBtn.gameObject.SetActive(true);
			}
		}
	}

	public void SetTimer()
	{
		// Only an adult still waiting to breed gets a countdown. For any other bird, an active
		// timer label is hidden.
		if (birdController.birdData.age == BirdData.adult && !birdController.birdData.canBreed)
		{
			UpdateTimer();
		}
		else if (timerLabel.gameObject.activeSelf)
		{
			timerLabel.gameObject.SetActive(false);
		}
	}

	public void UpdateTimer()
	{
		// Non-adults return at once and leave every label untouched.
		if (birdController.birdData.age != BirdData.adult)
		{
			return;
		}
		if (!birdController.birdData.canBreed)
		{
			if (!timerLabel.gameObject.activeSelf)
			{
				timerLabel.gameObject.SetActive(true);
			}
			// The remaining milliseconds are divided by 1000 before formatting, so 90000 becomes
			// 90 seconds.
			timerLabel.text = string.Format(StringsConstants.NEXT_BREED_DIALOG_TEXT, util.Util.convertTimeInSecondsToString(birdController.birdData.updateBreedTimeMillis / 1000));
			breedSpeedUpBtn.gameObject.SetActive(true);
			// A positive price shows the blue sprites and the number. A price of zero or less
			// switches to the free label and the breed sprites.
			if (util.Util.CalculateInstantGrowFeather(birdController.birdData.updateBreedTimeMillis) > 0)
			{
				breedFreeSpeedUpLabel.gameObject.SetActive(false);
				breedSpeedUpLabel.gameObject.SetActive(true);
				breedSpeedUpPriceLabel.text = string.Empty + util.Util.CalculateInstantGrowFeather(birdController.birdData.updateBreedTimeMillis);
				breedSpeedUpBtn.normalSprite = "blue_speedup";
				breedSpeedUpBtn.pressedSprite = "blue_speedup_pressed";
			}
			else
			{
				breedFreeSpeedUpLabel.gameObject.SetActive(true);
				breedSpeedUpLabel.gameObject.SetActive(false);
				breedSpeedUpBtn.normalSprite = "breed_speedup";
				breedSpeedUpBtn.pressedSprite = "breed_speedup_pressed";
			}
		}
		else if (timerLabel.gameObject.activeSelf)
		{
			timerLabel.gameObject.SetActive(false);
			breedSpeedUpBtn.gameObject.SetActive(false);
		}
	}

	private void Start()
	{
	}

	public void confirmBirdSellDialog()
	{
		// Only adults can be sold. A teenage bird gets a toast and the panel stays open.
		if (birdController.birdData.age == BirdData.adult)
		{
			// The panel is hidden before the alert opens. OK sells the bird, while Cancel only
			// closes the alert.
			Hide();
			DialogManager.GetInstance().ShowAlertDialog(null, string.Format(StringsConstants.sellBirdMessage, birdController.birdData.name, birdController.birdData.sellPriceCoins), StringsConstants.ok, StringsConstants.cancel, isCloseBtnExists: false, delegate
			{
				sellBird();
			}, delegate
			{
				Cancel();
			});
		}
		else
		{
			Util.ShowToastMassage(StringsConstants.CANT_SELL_TEEN, Color.white, Constants.TOAST_TIME);
		}
	}

	public void Cancel()
	{
		DialogManager.GetInstance().HideAlertDialog();
	}

	public void sellBird()
	{
		DialogManager.GetInstance().HideAlertDialog();
		DialogManager.GetInstance().ShowLoadingScreen();
		HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject();
		// On success the server reply is not read; removal runs on the main thread through
		// initSellBird. On error only the loading screen is hidden, so the bird stays.
		requestObject.onSuccess += initSellBird;
		requestObject.onError += delegate(string errorMessage) { DialogManager.GetInstance().HideLoadingScreen(); };
		HttpClientManager.getInstance().SellBird(birdController.birdData.userBirdId, requestObject);
	}

	public void initSellBird(object jsonObject)
	{
		gameScene.RunOnMainThread(RemovingBird);
	}

	public void RemovingBird()
	{
		// The sell action receives the bird object before RemoveBirdById takes the bird out of the
		// scene.
		ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_SELL_BIRD, birdController.birdObject, showPopupMessage: true);
		gameScene.RemoveBirdById(birdController.birdData.userBirdId);
		DialogManager.GetInstance().HideLoadingScreen();
	}

	public void Move()
	{
		// The close button is enabled here, so the alert can be dismissed without moving the bird.
		DialogManager.GetInstance().ShowAlertDialog("Move Fish", StringsConstants.MOVE_BIRD, StringsConstants.INVENTORY, StringsConstants.OTHER_CAGE, isCloseBtnExists: true, delegate
		{
			MoveBirdToInventory();
		}, delegate
		{
			initSwitch();
		}, null, true);
	}

	public void initSwitch()
	{
		DialogManager.GetInstance().HideAlertDialog();
		Hide();
		gameScene.cagesSwitchDialogScript.Show();
		// The switch view gets all cages, the current cage index, this bird's id and the number of
		// configured cages.
		gameScene.cagesSwitchDialogScript.InitSwitchCageView(DataManager.GetInstanse().userData.cages, DataManager.GetInstanse().GetUserCurCage().index, birdController.birdData.userBirdId, DataManager.GetInstanse().userData.configData.cagesConfig.Count, true, false);
	}

	public void MoveBirdToInventory()
	{
		DialogManager.GetInstance().HideAlertDialog();
		// The move is refused once the inventory holds as many creatures as the limit, for example
		// 10 birds with a limit of 10. The panel then stays open.
		if (InventoryManager.GetInstance().GetInventoryCreatureList().Count >= DataManager.GetInstanse().userData.userInventoryBirdsLimit)
		{
			Util.ShowToastMassage(StringsConstants.INVENTORY_LIMITATION, Color.white, Constants.TOAST_TIME);
		}
		else
		{
			Hide();
			DialogManager.GetInstance().ShowLoadingScreen();
			InventoryManager.GetInstance().addCreatureToInventory(birdController.birdData);
		}
	}

	private void setSex(BirdController birdController)
	{
		// Any gender other than male shows the female sprite.
		if (birdController.birdData.gender == BirdData.male)
		{
			birdSexSprite.spriteName = MALE_SPRITE;
		}
		else
		{
			birdSexSprite.spriteName = FEMALE_SPRITE;
		}
	}

	public void UpdateData(BirdController birdController)
	{
		// Updates for other birds are ignored. Only an update for the bird on display refreshes
		// the age view.
		if (this.birdController.birdData.userBirdId == birdController.birdData.userBirdId)
		{
			setAge(birdController);
		}
	}

	private void setAge(BirdController birdController)
	{
		// An adult loses the grow label and hatch button and gets white sell sprites. A teenage
		// bird shows them, and any other age changes nothing.
		if (birdController.birdData.age == BirdData.adult)
		{
			adultLabel.enabled = false;
			hatchBtn.gameObject.SetActive(false);
			sellBtnBg.color = Color.white;
			sellCoinSprite.color = Color.white;
			sellExpSprite.color = Color.white;
		}
		else if (birdController.birdData.age == BirdData.teenage)
		{
			adultLabel.enabled = true;
			hatchBtn.gameObject.SetActive(true);
		}
	}

	public void UpdateGrow()
	{
		adultLabel.text = string.Format(StringsConstants.GROWS_DIALOG_TEXT, util.Util.convertTimeInSecondsToString(birdController.birdData.ageChangeTimeSeconds));
		// Unity's overloaded != also treats a destroyed label as null. The grow text is always
		// set, but the price part is skipped when the label is missing or gone.
		if (!(instantGrowPriceLabel != null))
		{
			return;
		}
		// Priced from the seconds left until adulthood, with onAgeUp set. A price of zero or less
		// shows the free label and the plain instantGrow sprites.
		int instantGrowPrice = util.Util.CalculateInstantGrowFeather(birdController.birdData.ageChangeTimeSeconds, onAgeUp: true);
		if (instantGrowPrice > 0)
		{
			instantGrowPriceLabel.text = string.Empty + instantGrowPrice;
			hatchBtn.normalSprite = "instantGrowBlue";
			hatchBtn.pressedSprite = "instantGrowBluePressed";
			instantGrowFreeLabel.gameObject.SetActive(false);
			instantGrowLabel.gameObject.SetActive(true);
		}
		else
		{
			hatchBtn.normalSprite = "instantGrow";
			hatchBtn.pressedSprite = "instantGrowPressed";
			instantGrowFreeLabel.gameObject.SetActive(true);
			instantGrowLabel.gameObject.SetActive(false);
		}
	}

	public void SetSellButtonView()
	{
		// Outside edit view mode the sell button keeps its current look.
		if (util.Global.currentViewMode == util.Global.view_mode.view_mode_edit)
		{
			if (birdController.birdData.age == BirdData.adult)
			{
				EnableSellButton();
			}
			else
			{
				DisableSellButton();
				// Teenage birds end with a null pressed sprite, replacing the empty string that
				// DisableSellButton sets.
				sellBtn.pressedSprite = null;
			}
		}
	}

	public void DisableSellButton()
	{
		// The button only looks inactive: every state gets the same tint and the coin and exp
		// icons drop to half alpha. Its enabled state is not changed here.
		sellBtn.defaultColor = sellBtnColor;
		sellBtn.hover = sellBtnColor;
		sellBtn.pressed = sellBtnColor;
		sellBtn.disabledColor = sellBtnColor;
		sellBtn.pressedSprite = string.Empty;
		sellCoinSprite.alpha = 0.5f;
		sellExpSprite.alpha = 0.5f;
	}

	public void EnableSellButton()
	{
		sellBtn.defaultColor = Color.white;
		sellBtn.hover = Color.white;
		sellBtn.pressed = Color.white;
		sellBtn.disabledColor = Color.white;
		sellBtn.pressedSprite = "sellBtnPressed";
		// Setting color to white also sets alpha back to 1, undoing the 0.5 from
		// DisableSellButton.
		sellCoinSprite.color = Color.white;
		sellExpSprite.color = Color.white;
	}

	private void setBirdImage(BirdData birdData)
	{
		// NGUITools.Destroy detaches each child before destroying it, so childCount falls on every
		// pass and the loop ends. Old bird renders are cleared before the new one loads.
		image.mainTexture = null;
		while (image.transform.childCount > 0)
		{
			NGUITools.Destroy(image.transform.GetChild(0).gameObject);
		}
		OptimalSpineManager.GetInstance().LoadOptimal(birdData.specie, new BirdProperties(birdData.colours), image);
	}

	private void setBackground(BirdData birdData)
	{
		// Teenage age is checked first, so a teen gets teenColor whatever its gender.
		if (birdData.age == BirdData.teenage)
		{
			bgOverSprite.color = teenColor;
		}
		else if (birdData.gender == BirdData.male)
		{
			bgOverSprite.color = maleColor;
		}
		else
		{
			bgOverSprite.color = femaleColor;
		}
	}

	private void setHappyness(float persent)
	{
		happyProgressBar.value = persent;
	}

	private void setHunger(float persent)
	{
		hungerProgressBar.value = persent;
	}

	public void Breed()
	{
		// Hide runs before the breed check, so the panel is closed whatever the check leads to.
		Hide();
		manager.BreedManager.GetInstanse().CheckBreed(birdController);
	}

	public void RenameBird()
	{
		Hide();
		DialogManager.GetInstance().ShowBirdRenameDialog(birdController.birdObject);
	}

	public void InstantGrow()
	{
		int instantGrowFeather = util.Util.CalculateInstantGrowFeather(birdController.birdData.ageChangeTimeSeconds, onAgeUp: true);
		// With enough feathers the bird grows at once. For example, a price of 5 with 3 feathers
		// falls through to the payment checks.
		if (DataManager.GetInstanse().userData.feather >= instantGrowFeather)
		{
			Hatch(instantGrowFeather);
			return;
		}
		// With payments disabled the user only gets a toast. Otherwise the buy-feathers dialog
		// opens with UI touches on and shop touches off.
		if (DataManager.GetInstanse().userData.configData.disablePayment)
		{
			Util.ShowToastMassage(StringsConstants.HAVE_NOT_MONEY, Color.white, Constants.TOAST_TIME);
			return;
		}
		gameScene.buyFeathersDialog.Show();
		gameScene.GetComponent<InputController>().EnableUITouches();
		gameScene.ShopDialogScript.DisableShopTouches();
	}

	public void CanBreed(int instantGrowFeather)
	{
		// Same flow as InstantGrow, but priced from the remaining breed wait and ending in
		// InstantBreed.
		if (DataManager.GetInstanse().userData.feather >= instantGrowFeather)
		{
			InstantBreed(instantGrowFeather);
			return;
		}
		if (DataManager.GetInstanse().userData.configData.disablePayment)
		{
			Util.ShowToastMassage(StringsConstants.HAVE_NOT_MONEY, Color.white, Constants.TOAST_TIME);
			return;
		}
		gameScene.buyFeathersDialog.Show();
		gameScene.GetComponent<InputController>().EnableUITouches();
		gameScene.ShopDialogScript.DisableShopTouches();
	}

	public void InstantBreed(int instantBreedFeather)
	{
		// The alert is hidden only when one exists.
		if (DialogManager.GetInstance().alertDialog != null)
		{
			DialogManager.GetInstance().HideAlertDialog();
		}
		gameScene.RunOnMainThread(delegate
		{
			// Exceptions are sent to the server log instead of propagating out of the main-thread
			// callback.
			try
			{
				Hide();
				// Clearing the wait and setting canBreed makes the bird breedable right away.
				// callSyncCage runs after the change.
				birdController.birdData.updateBreedTimeMillis = 0L;
				birdController.birdData.canBreed = true;
				// The feathers spent are added to the running breed speed-up total, and DoAction
				// then runs with the same amount.
				ActionManager.getInstanse().breedSpeedUpFeather += instantBreedFeather;
				ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_INSTANT_GROW, instantBreedFeather, showPopupMessage: false);
				gameScene.callSyncCage();
				Util.SendSpeedupEvent(gameScene, "CanBreed", instantBreedFeather);
			}
			catch (Exception e)
			{
				HttpClientManager.getInstance().SendLog(e);
			}
		});
	}

	public void Hatch(int instantGrowFeather)
	{
		if (DialogManager.GetInstance().alertDialog != null)
		{
			DialogManager.GetInstance().HideAlertDialog();
		}
		gameScene.RunOnMainThread(delegate
		{
			try
			{
				Hide();
				// Each instant grow is counted on the scene before the bird is made adult and the
				// feathers spent are recorded.
				gameScene.instantGrowCount++;
				gameScene.ChangeBirdAge(birdController, BirdData.adult);
				ActionManager.getInstanse().instantGrowFeather += instantGrowFeather;
				ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_INSTANT_GROW, instantGrowFeather, showPopupMessage: false);
				Util.ShowToastMassage(StringsConstants.INSTANT_GROW, Color.white, Constants.TOAST_TIME);
				gameScene.callSyncCage();
				Util.SendSpeedupEvent(gameScene, "TeenToAdult", instantGrowFeather);
			}
			catch (Exception e)
			{
				HttpClientManager.getInstance().SendLog(e);
			}
		});
	}

	public override void Hide()
	{
		base.Hide();
	}
}
