/*
 * Drives one row of the creature list: it fills the name, sell values, gender badge and picture,
 * and swaps between an adult panel and a teen/egg panel. InitBirdListItem wires the row to a
 * BirdController and its BirdData. UpdateGrow and UpdateTimer refresh the countdowns and speed-up
 * prices. Paid speed-ups go through InstantGrow or CanBreed and then Hatch or InstantBreed, and
 * video rewards take the same path at zero cost. Each mutation is queued on the scene's main
 * thread and ends with a cage sync. Selling waits for an HTTP reply before RemovingBird drops the
 * creature from the scene.
 */
using UnityEngine;
using data;
using util;
using creature;
using manager;


public class BirdListItem : MonoBehaviour
{
    public UITexture birdTexture;
    public UILabel name;
    public UIButton editName;
    public BirdData birdData;
    public GameObject adultBirdContainer;
    public GameObject teenBirdContainer;
    public UIButton adultSellBtn;
    public UIButton adultMoveBtn;
    public UIButton teenSellBtn;
    public UIButton teenMoveBtn;
    public UIButton teenSpeedUpBtn;
    public UIButton videoSpeedUp;
    public UILabel sellExpValue;
    public UILabel sellPrice;
    public UILabel sellSecondExpValue;
    public UILabel sellSecondPrice;
    public UISprite sexBg;
    public UILabel breedFreeSpeedUpLabel;
    public UILabel breedSpeedUpLabel;
    public UILabel breedSpeedUpPriceLabel;
    public UIButton hatchBtn;
    public UILabel instantGrowLabel;
    public UILabel instantGrowFreeLabel;
    public UILabel instantGrowPriceLabel;
    public UILabel timerLabel;
    public UILabel adultLabel;

    public static readonly string MALE_SPRITE = "boy";
    public static readonly string FEMALE_SPRITE = "girl";
    /// <summary>
    /// Scale factor for non-adult pictures. ResetTexture divides by it to bring a grown creature
    /// back to full size.
    /// </summary>
    private static readonly float teenageCoef = 0.7f;

    public BirdController birdController;
    private bool isFemale = false;
    private bool isAdult = false;
    /// <summary>
    /// Inclusive cost range in which SetVideoButtonMode offers the watch-video speed-up. A cost of
    /// 0 (free) or 4 is outside it.
    /// </summary>
    private int minSeastarSum = 1;
    private int maxSeastarSum = 3;
    private GameScene gameScene;

    // Use this for initialization
    void Start()
    {
        // Cached here and used by every click handler and mutation below, so those need Start to
        // have run before they fire.
        gameScene = Camera.main.GetComponent<GameScene>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    #region Public

    /// <summary>
    /// The row object may be set up more than once, so the button handlers are cleared before they
    /// are re-added.
    /// </summary>
    public void InitBirdListItem(BirdController birdController)
    {
        birdData = birdController.birdData;
        this.birdController = birdController;

        name.text = birdData.name;

        // The first sell pair shows the experience with an " EXP" suffix. The second pair shows
        // bare numbers.
        sellExpValue.text = birdData.sellExp + " EXP";
        sellPrice.text = birdData.sellPriceCoins.ToString();

        sellSecondExpValue.text = birdData.sellExp.ToString();
        sellSecondPrice.text = birdData.sellPriceCoins.ToString();

        // isFemale is only ever set to true here. A reused row keeps any true value left from an
        // earlier creature. isAdult is reset on each call.
        if (birdData.gender == BirdData.female)
        {
            isFemale = true;
        }

        isAdult = false;
        if (birdData.age == BirdData.adult)
        {
            isAdult = true;
        }

        // Hidden first so that SetMode, through SetVideoButtonMode, is the only thing that can
        // turn the video button back on.
        videoSpeedUp.gameObject.SetActive(false);
        SetMode(birdData);

        if (isAdult)
        {
            adultBirdContainer.SetActive(true);
            teenBirdContainer.SetActive(false);
        }
        else
        {
            // Grow text and prices only apply to eggs and teens, and UpdateGrow returns early for
            // adults anyway.
            UpdateGrow();
            adultBirdContainer.SetActive(false);
            teenBirdContainer.SetActive(true);
        }

        if (birdData.age != BirdData.egg)
        {
            // Hatched creatures load the animated model, scaled by teenageCoef while not adult.
            // Eggs load an egg picture instead.
            OptimalSpineManager.GetInstance().LoadOptimal(birdData.specie, new BirdProperties(birdData.colours, birdData.eggType), birdTexture,
                false, !isAdult ? teenageCoef : 1f);
        }
        else
        {
            OptimalSpineManager.GetInstance().LoadRouletteEgg(birdData.eggType, birdData.colours, birdTexture);
        }

        SetTimer();

        // Starts hidden. UpdateTimer shows it again while an adult is waiting to breed.
        teenSpeedUpBtn.gameObject.SetActive(false);
        teenSpeedUpBtn.onClick.Clear();
        EventDelegate.Add(teenSpeedUpBtn.onClick, () =>
        {
            // The cost is read from birdController at click time, not at setup, so it matches the
            // breed timer's remaining value.
            this.CanBreed(Util.CalculateInstantGrowFeather(birdController.birdData.updateBreedTimeMillis, false));
        });

        SetSex(birdController);

        hatchBtn.onClick.Clear();
        EventDelegate.Add(hatchBtn.onClick, () =>
        {
            InstantGrow();
        });

        videoSpeedUp.onClick.Clear();
        EventDelegate.Add(videoSpeedUp.onClick, () =>
        {
            ShowVideo();
        });
    }

    /// <summary>
    /// Called when the creature becomes adult while the row is shown. SetMode hides the hatch
    /// controls for the new age. ResetTexture removes the teen shrink from the loaded picture.
    /// </summary>
    public void ChangeAge(BirdData birdData)
    {
        isAdult = true;
        adultBirdContainer.SetActive(true);
        teenBirdContainer.SetActive(false);
        SetMode(birdData);
        ResetTexture();
    }

    public void ResetTexture()
    {
        if (birdTexture.transform.childCount > 0)
        {
            // Undoes the 0.7 shrink: a child at scale 0.7 becomes 0.7 / 0.7 = 1. It only acts when
            // a picture child has been attached to the texture.
            birdTexture.transform.GetChild(0).localScale /= teenageCoef;
        }
    }

    #endregion Public

    #region Private

    /// <summary>
    /// Any gender value other than male gets the female sprite.
    /// </summary>
    private void SetSex(BirdController birdController)
    {
        if (birdController.birdData.gender == BirdData.male)
        {
            sexBg.spriteName = MALE_SPRITE;
        }
        else
        {
            sexBg.spriteName = FEMALE_SPRITE;
        }
    }

    /// <summary>
    /// Three outcomes. If the user has enough feathers, the breed speed-up happens and its controls
    /// are hidden. If payments are switched off in config, a toast reports the shortfall. Otherwise
    /// the buy-feathers dialog opens, UI touches are enabled and the shop's own touches are
    /// disabled.
    /// </summary>
    public void CanBreed(int instantGrowFeather)
    {
        if (DataManager.GetInstanse().userData.feather >= instantGrowFeather)
        {
            teenSpeedUpBtn.gameObject.SetActive(false);
            videoSpeedUp.gameObject.SetActive(false);
            timerLabel.gameObject.SetActive(false);
            InstantBreed(instantGrowFeather);

        }
        else if (DataManager.GetInstanse().userData.configData.disablePayment)
        {
            Util.ShowToastMassage(StringsConstants.HAVE_NOT_MONEY, Color.white, Constants.TOAST_TIME);
            return;
        }
        else
        {
            gameScene.buyFeathersDialog.Show();
            gameScene.GetComponent<InputController>().EnableUITouches();
            gameScene.ShopDialogScript.DisableShopTouches();
            return;
        }
    }
    /// <summary>
    /// The reward callback applies the speed-up at zero cost with byVideo set, so no feathers are
    /// added to the ActionManager totals. Adults get InstantBreed. Eggs are hatched to teen, and
    /// teens are grown to adult.
    /// </summary>
    public void ShowVideo()
    {
        if (AdvertManager.GetInstance().AdExists())
        {
            AdvertManager.GetInstance().ShowAd(delegate
            {
                // Only the analytics event value uses this. Adults are priced on the millisecond
                // breed timer with false, and others on the seconds growth timer with true.
                int videoGrowPrice = isAdult ? Util.CalculateInstantGrowFeather(birdController.birdData.updateBreedTimeMillis, false)
                : Util.CalculateInstantGrowFeather(birdController.birdData.ageChangeTimeSeconds, true);
                try
                {
                    gameScene.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("VideoAds").SetEventAction("Ad name: " + AdvertManager.GetInstance().curAdName).
                    SetEventLabel("Reward: " + (isAdult ? "Instant Breed" : "Grow") + " SpeedUp").SetEventValue(videoGrowPrice));
                }
                catch (System.Exception e)
                {
                    // Analytics failures are logged and swallowed so that the reward below still
                    // runs.
                    UnityEngine.Debug.Log(e.Message + "\n" + e.StackTrace);
                }

                videoSpeedUp.gameObject.SetActive(false);
                if (birdData.age != BirdData.adult)
                {
                    hatchBtn.gameObject.SetActive(false);
                    adultLabel.gameObject.SetActive(false);
                    if (birdData.age == BirdData.egg)
                    {
                        Hatch(0, false, true);
                    }
                    else
                    {
                        Hatch(0, true, true);
                    }
                }
                else
                {
                    teenSpeedUpBtn.gameObject.SetActive(false);
                    timerLabel.gameObject.SetActive(false);
                    InstantBreed(0, true);
                }
                videoSpeedUp.gameObject.SetActive(false);
            });
        }
        else
        {
            Util.ShowToastMassage(StringsConstants.NO_VIDEO_AVAILABLE, Color.white, Constants.TOAST_TIME);
        }
    }

    public void InstantBreed(int instantBreedFeather, bool byVideo = false)
    {
        // Any open alert is closed before the change is queued.
        if (DialogManager.GetInstance().alertDialog != null)
        {
            DialogManager.GetInstance().HideAlertDialog();
        }
        gameScene.RunOnMainThread((GlobalScene.Runnable)delegate
        {
            try
            {
                // Zeroing the timer and setting canBreed makes the next UpdateTimer take its ready
                // branch, which hides the timer and the speed-up buttons.
                birdController.birdData.updateBreedTimeMillis = 0;
                birdController.birdData.canBreed = true;
                // Video rewards pass byVideo, so only paid speed-ups add to the feather spend
                // total. DoAction below still runs with the passed amount, which is 0 for video.
                if (!byVideo)
                {
                    ActionManager.getInstanse().breedSpeedUpFeather += instantBreedFeather;
                }

                ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_INSTANT_GROW, instantBreedFeather, false);
                gameScene.callSyncCage();
                Util.SendSpeedupEvent(gameScene, "CanBreed", instantBreedFeather);
            }
            catch (System.Exception e)
            {
                // Errors inside the queued work are sent through the HTTP log call and not
                // rethrown, so a failure skips the rest of the steps silently.
                HttpClientManager.getInstance().SendLog(e);
            }
        });
    }

    /// <summary>
    /// Only acts in the BIRDS view mode. In other modes the hatch button and grow label keep
    /// whatever state they had.
    /// </summary>
    public void SetMode(BirdData birdData)
    {
        if (Global.currentViewMode == Global.ViewMode.BIRDS)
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
                SetVideoButtonMode(Util.CalculateInstantGrowFeather(this.birdController.birdData.ageChangeTimeSeconds, true));
            }
        }
    }
    public void SetVideoButtonMode(int curSeastar)
    {
        // Both the price range and ad availability must hold. For example, a cost of 2 with an ad
        // loaded shows the button, and a cost of 2 with no ad hides it.
        if (curSeastar >= minSeastarSum && curSeastar <= maxSeastarSum && AdvertManager.GetInstance().AdExists())
            videoSpeedUp.gameObject.SetActive(true);
        else
            videoSpeedUp.gameObject.SetActive(false);
    }

    public void RenameBird()
    {
        DialogManager.GetInstance().ShowBirdRenameDialog(birdController.birdObject);
    }

    /// <summary>
    /// Only adults go on to sellBird. Teens and eggs each get their own refusal toast.
    /// </summary>
    public void confirmBirdSellDialog()
    {
        if (birdController.birdData.age == BirdData.adult)
        {
            sellBird();

        }
        else if (birdController.birdData.age == BirdData.teenage)
        {
            Util.ShowToastMassage(StringsConstants.CANT_SELL_TEEN, Color.white, Constants.TOAST_TIME);
        }
        else
        {
            Util.ShowToastMassage(StringsConstants.CANT_SELL_EGG, Color.white, Constants.TOAST_TIME);
        }
    }

    /// <summary>
    /// Refreshes the growth countdown and the hatch button's look. A positive price gets blue
    /// sprites and the price label, and a zero price gets the green or free variants. Egg and teen
    /// sprites differ in both cases.
    /// </summary>
    public void UpdateGrow()
    {
        if (isAdult)
        {
            return;
        }
        adultLabel.text = string.Format(StringsConstants.GROWS_DIALOG_TEXT, Util.convertTimeInSecondsToString(birdController.birdData.ageChangeTimeSeconds));

        // The price block is skipped when no price label is assigned, which leaves the countdown
        // text as the only update.
        if (instantGrowPriceLabel != null)
        {
            int instantGrowPrice = Util.CalculateInstantGrowFeather(birdController.birdData.ageChangeTimeSeconds, true);
            SetVideoButtonMode(instantGrowPrice);
            if (instantGrowPrice > 0)
            {
                instantGrowPriceLabel.text = string.Empty + instantGrowPrice;
                if (birdData.age == BirdData.egg)
                {
                    hatchBtn.normalSprite = "egg_speedup_blue";
                    hatchBtn.pressedSprite = "egg_speedup_blue_pressed";
                }
                else
                {
                    hatchBtn.normalSprite = "instantGrowBlue";
                    hatchBtn.pressedSprite = "instantGrowBluePressed";
                }
                instantGrowFreeLabel.gameObject.SetActive(false);
                instantGrowLabel.gameObject.SetActive(true);
            }
            else
            {
                if (birdData.age == BirdData.egg)
                {
                    hatchBtn.normalSprite = "egg_speedup_green";
                    hatchBtn.pressedSprite = "egg_speedup_green_pressed";
                }
                else
                {
                    hatchBtn.normalSprite = "instantGrow";
                    hatchBtn.pressedSprite = "instantGrowPressed";
                }
                instantGrowFreeLabel.gameObject.SetActive(true);
                instantGrowLabel.gameObject.SetActive(false);
            }
        }
    }

    public void InstantGrow()
    {
        // The growth cost comes from the seconds timer with true, the same pairing UpdateGrow uses
        // for the price it shows.
        int instantGrowFeather = Util.CalculateInstantGrowFeather(birdController.birdData.ageChangeTimeSeconds, true);
        if (DataManager.GetInstanse().userData.feather >= instantGrowFeather)
        {
            hatchBtn.gameObject.SetActive(false);
            videoSpeedUp.gameObject.SetActive(false);
            adultLabel.gameObject.SetActive(false);
            if (birdData.age == BirdData.egg)
            {
                // An egg hatches to teen (isTeenage false), and a teen grows to adult (isTeenage
                // true).
                Hatch(instantGrowFeather, false);
            }
            else
            {
                Hatch(instantGrowFeather, true);
            }
        }
        else if (DataManager.GetInstanse().userData.configData.disablePayment)
        {
            Util.ShowToastMassage(StringsConstants.HAVE_NOT_MONEY, Color.white, Constants.TOAST_TIME);
            return;
        }
        else
        {
            gameScene.buyFeathersDialog.Show();
            gameScene.GetComponent<InputController>().EnableUITouches();
            gameScene.ShopDialogScript.DisableShopTouches();
            return;
        }
    }

    /// <summary>
    /// isTeenage names the creature's current age: true moves teen to adult and adds to
    /// instantGrowFeather, while false moves egg to teen and adds to eggHatchFeather.
    /// instantGrowCount is bumped in both cases. The work is queued on the main thread.
    /// </summary>
    public void Hatch(int instantGrowFeather, bool isTeenage, bool byVideo = false)
    {
        if (DialogManager.GetInstance().alertDialog != null)
        {
            DialogManager.GetInstance().HideAlertDialog();
        }
        gameScene.RunOnMainThread((GlobalScene.Runnable)delegate
        {
            try
            {
                gameScene.instantGrowCount++;
                if (isTeenage)
                {
                    gameScene.ChangeBirdAge(birdController, BirdData.adult);
                    if (!byVideo)
                    {
                        ActionManager.getInstanse().instantGrowFeather += instantGrowFeather;
                    }
                    Util.ShowToastMassage(StringsConstants.INSTANT_GROW, Color.white, Constants.TOAST_TIME);
                    Util.SendSpeedupEvent(gameScene, "TeenToAdult", instantGrowFeather);
                }
                else
                {
                    gameScene.ChangeBirdAge(birdController, BirdData.teenage);
                    if (!byVideo)
                    {
                        ActionManager.getInstanse().eggHatchFeather += instantGrowFeather;
                    }
                    Util.ShowToastMassage(StringsConstants.HATCH_SUCCESSFUL, Color.white, Constants.TOAST_TIME);
                    Util.SendSpeedupEvent(gameScene, "Hatch", instantGrowFeather);
                }
                ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_INSTANT_GROW, instantGrowFeather, false);
                gameScene.callSyncCage();
            }
            catch (System.Exception e)
            {
                HttpClientManager.getInstance().SendLog(e);
            }
        });
    }

    /// <summary>
    /// Only adults can be moved. The alert offers inventory or another cage, wired to
    /// MoveBirdToInventory and initSwitch.
    /// </summary>
    public void Move()
    {
        if (birdController.birdData.age == BirdData.adult)
        {
            DialogManager.GetInstance().ShowAlertDialog("Move Fish", StringsConstants.MOVE_BIRD, StringsConstants.INVENTORY, StringsConstants.OTHER_CAGE, true, MoveBirdToInventory, initSwitch, null, true);
        }
        else
        {
            Util.ShowToastMassage(StringsConstants.CANT_MOVE_TEEN, Color.white, Constants.TOAST_TIME);
        }
        
    }

    public void MoveBirdToInventory()
    {
        DialogManager.GetInstance().HideAlertDialog();
        // The limit is inclusive: with a limit of 10 and 10 creatures already stored, the move is
        // refused.
        if (InventoryManager.GetInstance().GetInventoryCreatureList().Count >= DataManager.GetInstanse().userData.userInventoryBirdsLimit)
        {
            Util.ShowToastMassage(StringsConstants.INVENTORY_LIMITATION, Color.white, Constants.TOAST_TIME);
        }
        else
        {
            DialogManager.GetInstance().ShowLoadingScreen();
            InventoryManager.GetInstance().addCreatureToInventory(birdController.birdData);
        }
    }

    public void sellBird()
    {
        DialogManager.GetInstance().HideAlertDialog();
        DialogManager.GetInstance().ShowLoadingScreen();
        // Both sell colliders are disabled while the request is pending, so further taps on either
        // sell button do nothing. The error handler only hides the loading screen.
        teenSellBtn.GetComponent<BoxCollider>().enabled = false;
        adultSellBtn.GetComponent<BoxCollider>().enabled = false;
        var request = new HttpClientManager.RequestObject();
        request.onSuccess += initSellBird;
        request.onError += delegate(string errorMessage) { DialogManager.GetInstance().HideLoadingScreen(); };
        // On success the reply goes to initSellBird, which moves the removal onto the main thread.
        HttpClientManager.getInstance().SellBird(birdController.birdData.userBirdId, request, false);
    }

    public void initSwitch()
    {
        DialogManager.GetInstance().HideAlertDialog();
        gameScene.cagesSwitchDialogScript.Show();
        // Passes all cages, the current cage index, this creature's id and the number of
        // configured cages to the cage picker.
        gameScene.cagesSwitchDialogScript.InitSwitchCageView(DataManager.GetInstanse().userData.cages, DataManager.GetInstanse().GetUserCurCage().index, birdController.birdData.userBirdId, DataManager.GetInstanse().userData.configData.cagesConfig.Count, true, false);
    }

    public void initSellBird(object jsonObject)
    {
        gameScene.RunOnMainThread(RemovingBird);
    }

    public void UpdateBirdNameInView()
    {
        name.text = birdData.name;
    }

    /// <summary>
    /// Order matters. The sell action is recorded while birdController still refers to the
    /// creature, and only then is the creature removed by id and the list's empty label and gender
    /// counts refreshed.
    /// </summary>
    public void RemovingBird()
    {
        ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_SELL_BIRD, birdController.birdObject, true);
        gameScene.RemoveBirdById(birdController.birdData.userBirdId);
        DialogManager.GetInstance().HideLoadingScreen();
        gameScene.birdListDialog.SetNoBirdsLabel();
        gameScene.birdListDialog.SetGenderCount();
        teenSellBtn.GetComponent<BoxCollider>().enabled = false;
        adultSellBtn.GetComponent<BoxCollider>().enabled = false;
    }

    public void Cancel()
    {
        DialogManager.GetInstance().HideAlertDialog();
    }

    /// <summary>
    /// Only adults are handled. While breeding is locked, it shows the countdown (milliseconds
    /// divided by 1000 for display) and the speed-up button, priced from the same millisecond
    /// timer. Once canBreed is true it hides the timer, speed-up and video buttons.
    /// </summary>
    public void UpdateTimer()
    {
        if (birdController.birdData.age == BirdData.adult)
        {
            if (!birdController.birdData.canBreed)
            {
                if (!timerLabel.gameObject.activeSelf)
                {
                    timerLabel.gameObject.SetActive(true);
                }
                timerLabel.text = string.Format(StringsConstants.NEXT_BREED_DIALOG_TEXT, Util.convertTimeInSecondsToString(birdController.birdData.updateBreedTimeMillis / 1000));
                teenSpeedUpBtn.gameObject.SetActive(true);

                SetVideoButtonMode(Util.CalculateInstantGrowFeather(birdController.birdData.updateBreedTimeMillis, false));

                // A positive cost shows the price with blue sprites. Zero shows the free label
                // with the breed sprites.
                if (Util.CalculateInstantGrowFeather(birdController.birdData.updateBreedTimeMillis, false) > 0)
                {
                    breedFreeSpeedUpLabel.gameObject.SetActive(false);
                    breedSpeedUpLabel.gameObject.SetActive(true);
                    breedSpeedUpPriceLabel.text = string.Empty + Util.CalculateInstantGrowFeather(birdController.birdData.updateBreedTimeMillis, false);
                    teenSpeedUpBtn.normalSprite = "blue_speedup";
                    teenSpeedUpBtn.pressedSprite = "blue_speedup_pressed";
                }
                else
                {
                    breedFreeSpeedUpLabel.gameObject.SetActive(true);
                    breedSpeedUpLabel.gameObject.SetActive(false);
                    teenSpeedUpBtn.normalSprite = "breed_speedup";
                    teenSpeedUpBtn.pressedSprite = "breed_speedup_pressed";
                }
            }
            else
            {
                if (timerLabel.gameObject.activeSelf)
                {
                    timerLabel.gameObject.SetActive(false);
                    teenSpeedUpBtn.gameObject.SetActive(false);
                }
                if (videoSpeedUp.gameObject.activeSelf)
                {
                    videoSpeedUp.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// The timer is filled in only for adults that cannot breed yet. Every other case just makes
    /// sure the label is hidden.
    /// </summary>
    public void SetTimer()
    {
        if (birdController.birdData.age == BirdData.adult && !birdController.birdData.canBreed)
        {
            UpdateTimer();
        }
        else if (timerLabel.gameObject.activeSelf)
        {
            timerLabel.gameObject.SetActive(false);
        }
    }
    #endregion
}
