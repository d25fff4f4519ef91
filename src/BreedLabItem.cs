/*
 * Drives one selectable tile in the breeding lab. Init loads a creature's data and picture, marks
 * the tile blocked or enabled from age and breed readiness, and wires the speed-up button.
 * Selected passes adult, unblocked and well-fed tiles to the lab dialog as the female or male
 * pick, and Deselect clears that. The countdown and speed-up price come from the breed timer for
 * adults and the growth timer for teens. The feather checks, instant breed and main-thread queuing
 * work like the creature list row, but here paid speed-ups always add to the feather totals.
 */
using UnityEngine;
using creature;
using System.IO;
using System;
using util;
using data;
using manager;
using loader;

public class BreedLabItem : MonoBehaviour
{
    private static readonly string femaleBg = "lab_item_bg_selected_female.9";
    private static readonly string maleBg = "male_item_selected.9";
    private static readonly string normalBg = "breedItemPassiveBg";
    private static readonly string disabledBg = "breedItemDisabled";
    private static readonly string bg = "newListBg";
    private static readonly float teenageCoef = 0.7f;

    public UITexture birdTexture;
    public UISprite background;
    public UIButton button;
    public BoxCollider boxCollider;
    public UILabel birdName;
    public UILabel time;
    public UILabel timeTitle;
    public UILabel modeLabel;

    private bool isFemale = false;
    private bool isSelected = false;
    public bool isBlocked = false;
    public bool isHunger = false;
    public bool isAdult = false;

    public BirdController birdController;
    private BirdData birdData;
    private GameScene gameScene;
    private BreedLabDialog breedLabDialog;

    /// <summary>
    /// Size of the texture widget before any picture is set. ImgDownloadComplete shrinks larger
    /// downloads to fit within it.
    /// </summary>
    private Vector2 textureDefaultSize;
    private Vector3 textureScale;
    private float x;

    public UISprite heartreadyMode;
    public UIButton speedUpBtn;
    public UILabel speedUpFreeLabel;
    public UILabel speedUpLabel;
    public UILabel speedUpPriceLabel;

    public Color passiveModeColor;
    // Use this for initialization
    void Start()
    {
        // Only tiles that show a countdown (teens, or adults still waiting to breed) refresh it on
        // start.
        if (birdData != null)
        {
            if (!isAdult ||
                !birdData.canBreed)
            {
                UpdateTimer();
            }
        }
    }
    /// <summary>
    /// Checks run in this order, so a blocked adult gets the breed-too-often toast even if it is
    /// also hungry. A tile that is already selected ignores further taps.
    /// </summary>
    public void Selected()
    {
        if (!isAdult)
        {
            Util.ShowToastMassage(StringsConstants.CANT_BREED_BABY, Color.white, Constants.TOAST_TIME);
            return;
        }
        if (isBlocked)
        {
            Util.ShowToastMassage(StringsConstants.CANT_BREED_OFTEN, Color.white, Constants.TOAST_TIME);
            return;
        }
        if (isHunger)
        {
            Util.ShowToastMassage(StringsConstants.CANT_BREED_HUNGER, Color.white, Constants.TOAST_TIME);
            return;
        }
        if (isSelected)
        {
            return;
        }
        isSelected = true;
        if (isFemale)
        {
            button.normalSprite = femaleBg;
            breedLabDialog.FemaleSelected(this);
        }
        else
        {
            button.normalSprite = maleBg;
            breedLabDialog.MaleSelected(this);
        }
    }
    public void Init(BirdController bc)
    {
        gameScene = Camera.main.GetComponent<GameScene>();
        breedLabDialog = gameScene.breedLabScript;

        // Captured before any picture loads, because MakePixelPerfect in the download callback
        // changes the widget's size.
        textureDefaultSize = new Vector2(birdTexture.width, birdTexture.height);

        birdData = bc.birdData;

        if (birdData.gender == BirdData.female)
        {
            isFemale = true;
        }
        

        if (birdData.age == BirdData.adult)
        {
            isAdult = true;
        }

        // Adults pay to skip the breed wait through CanBreed. Teens pay to grow here directly: the
        // feathers are added and the action is recorded before the age changes, and the tile is
        // greyed out if it is already hungry.
        EventDelegate.Add(speedUpBtn.onClick, () =>
        {
            if (isAdult)
            {
                this.CanBreed(Util.CalculateInstantGrowFeather(birdController.birdData.updateBreedTimeMillis, false));
            }
            else
            {
                int instantGrowFeather = Util.CalculateInstantGrowFeather(birdController.birdData.ageChangeTimeSeconds, true);
                if (DataManager.GetInstanse().userData.feather >= instantGrowFeather)
                {
                    ActionManager.getInstanse().instantGrowFeather += instantGrowFeather;
                    ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_INSTANT_GROW, instantGrowFeather, false);
                    gameScene.ChangeBirdAge(birdController, BirdData.adult);
                    Util.SendSpeedupEvent(gameScene, "TeenToAdult", instantGrowFeather);
                    if (isHunger)
                    {
                        button.normalSprite = disabledBg;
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
        });

        // Teens and adults still waiting to breed start blocked with a countdown. Ready adults
        // start enabled, and their hunger is checked there.
        if (!isAdult || !birdData.canBreed)
        {
            DisableItem();
        }
        else
        {
            EnableItem();
        }

        
        birdName.text = birdData.name;

        if (!birdData.isSpine)
        {
            LoadImage();
        }
        else
        {
            // Animated models get the teen scale when not adult, and isFemale is passed through.
            // Flat pictures are downloaded and mirrored in ImgDownloadComplete instead.
            OptimalSpineManager.GetInstance().LoadOptimal(birdData.specie, new BirdProperties(birdData.colours, 0), birdTexture,
                isFemale, !isAdult ? teenageCoef : 1f);
        }
        

    }

    public void ChangeAge()
    {
        EnableItem();
        isAdult = true;
        ResetTexture();
    }

    public void ResetTexture()
    {
        if (birdTexture.transform.childCount > 0)
        {
            birdTexture.transform.GetChild(0).localScale /= teenageCoef;
        }
    }

    /// <summary>
    /// Marks the tile unselectable and shows the countdown and speed-up button. The ready or hungry
    /// icon is hidden.
    /// </summary>
    public void DisableItem()
    {
        this.isBlocked = true;
        DisableBtn();
        time.gameObject.SetActive(true);
        UpdateTimer();

        speedUpBtn.gameObject.SetActive(true);

        heartreadyMode.gameObject.SetActive(false);
    }
    /// <summary>
    /// Teens keep the passive background, and blocked adults get the disabled one.
    /// </summary>
    private void DisableBtn()
    {
        if (!isAdult)
        {
            button.normalSprite = normalBg;
        }
        else
        {
            button.normalSprite = disabledBg;
        }
    }
    public void EnableItem()
    {
        this.isBlocked = false;
        EnableBtn();
        time.gameObject.SetActive(false);
        speedUpBtn.gameObject.SetActive(false);
        // Re-evaluates hunger each time the tile is enabled, so a ready adult can still end up
        // refused for hunger.
        SetTeenMode();
    }
    private void EnableBtn()
    {
        button.normalSprite = bg;
    }

    public void SetTeenMode()
    {
        heartreadyMode.gameObject.SetActive(true);

        // The threshold is maxValue divided by (100 / breedHappyMin). For example, breedHappyMin
        // 25 gives 100 / 25 = 4, and with maxValue 200 the threshold is 50, so a hunger of 50 or
        // less marks the creature hungry.
        if (birdData.hunger <= (birdData.maxValue / (100 / DataManager.GetInstanse().userData.configData.breedHappyMin)))
        {
            isHunger = true;
            DisableBtn();

            heartreadyMode.spriteName = "hungerIcon";

            modeLabel.gameObject.SetActive(true);
        }
        else
        {
            isHunger = false;
            EnableBtn();

            heartreadyMode.spriteName = "breed_mode";
            modeLabel.gameObject.SetActive(false);
        }
    }

    public void UpdateTimer()
    {
        int instantGrowFeather = 0;

        if (isAdult)
        {

            // The breed timer is in milliseconds and is divided by 1000 for display. The growth
            // timer below is already in seconds, which is why the true and false cost flags
            // differ.
            time.text = string.Empty + Util.convertTimeInSecondsToString((long)birdData.updateBreedTimeMillis / 1000);
            timeTitle.text = StringsConstants.NEXT_BREED_TEXT;
            instantGrowFeather = Util.CalculateInstantGrowFeather(birdData.updateBreedTimeMillis, false);
        }
        else
        {
            timeTitle.text = StringsConstants.GROWS_TEXT;
            time.text = string.Empty + Util.convertTimeInSecondsToString(birdData.ageChangeTimeSeconds);
            instantGrowFeather = Util.CalculateInstantGrowFeather(birdData.ageChangeTimeSeconds, true);
        }

        SetSpeedupButtonStyle(instantGrowFeather);
    }

    private void LoadImage()
    {
        try
        {
            if (!Directory.Exists(Constants.SHOP_BIRD_PATH))
            {
                Directory.CreateDirectory(Constants.SHOP_BIRD_PATH);
            }

            // The picture is fetched by birdId into the shop picture folder, and
            // ImgDownloadComplete receives the saved path. Any exception is logged and rethrown to
            // the caller.
            HttpClientManager.getInstance().Download(Constants.BIRDS_URL + birdData.birdId + ".png", Constants.SHOP_BIRD_PATH, false, ImgDownloadComplete);
        }
        catch (Exception ex)
        {
            Debug.Log(ex.StackTrace);
            throw ex;
        }
    }

    public void ImgDownloadComplete(string path)
    {
        // The callback can arrive after the tile has been destroyed, so it returns early in that
        // case.
        if (birdTexture == null)
        {
            return;
        }

        birdTexture.mainTexture = DataLoader.getInstance().textures[path];
        birdTexture.MakePixelPerfect();

        if (birdTexture.height > textureDefaultSize.y || birdTexture.width > textureDefaultSize.x)
        {
            // Fits the longer side inside the default box. For example, a 200x150 picture in a
            // 100x100 box has width as the longer side, so x = 100 / 200 = 0.5 on every axis.
            x = (birdTexture.height > birdTexture.width) ? (textureDefaultSize.y / birdTexture.height) : (textureDefaultSize.x / birdTexture.width);
            birdTexture.gameObject.transform.localScale = new Vector3(x, x, x);
        }

        if (isFemale)
        {
            textureScale = birdTexture.gameObject.transform.localScale;
            // Female pictures are mirrored by negating the x scale.
            birdTexture.gameObject.transform.localScale = new Vector3(-textureScale.x, textureScale.y, textureScale.z);
        }
    }

    public void Deselect()
    {
        isSelected = false;
        button.normalSprite = bg;
    }

    public void UpdateBirdNameInView()
    {
        birdName.text = birdData.name;
    }

    public void SetSpeedupButtonStyle(int calcFeather)
    {
        // Resets the tile background on every call, including calls that come from DisableItem.
        button.normalSprite = normalBg;
        if (calcFeather > 0)
        {
            speedUpPriceLabel.text = calcFeather.ToString();
            if (isAdult)
            {
                speedUpBtn.normalSprite = "blue_speedup";
                speedUpBtn.pressedSprite = "blue_speedup_pressed";
            }
            else
            {
                speedUpBtn.normalSprite = "instantGrowBlue";
                speedUpBtn.pressedSprite = "instantGrowBluePressed";
            }
            speedUpFreeLabel.gameObject.SetActive(false);
            speedUpLabel.gameObject.SetActive(true);
        }
        else
        {
            if (isAdult)
            {
                speedUpBtn.normalSprite = "breed_speedup";
                speedUpBtn.pressedSprite = "breed_speedup_pressed";
            }
            else
            {
                speedUpBtn.normalSprite = "instantGrow";
                speedUpBtn.pressedSprite = "instantGrowPressed";
            }
            speedUpFreeLabel.gameObject.SetActive(true);
            speedUpLabel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same three-way feather check as the list row: pay, a toast when payments are disabled, or
    /// the buy-feathers dialog.
    /// </summary>
    public void CanBreed(int instantGrowFeather)
    {
        if (DataManager.GetInstanse().userData.feather >= instantGrowFeather)
        {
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

    public void InstantBreed(int instantBreedFeather)
    {
        if (DialogManager.GetInstance().alertDialog != null)
        {
            DialogManager.GetInstance().HideAlertDialog();
        }
        gameScene.RunOnMainThread((GlobalScene.Runnable)delegate
        {
            try
            {
                birdController.birdData.updateBreedTimeMillis = 0;
                birdController.birdData.canBreed = true;
                // Unlike the list row there is no video path here, so the cost is always added to
                // the breed speed-up total.
                ActionManager.getInstanse().breedSpeedUpFeather += instantBreedFeather;
                ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_INSTANT_GROW, instantBreedFeather, false);

                if (isBlocked)
                {
                    // A blocked tile is reopened at once, which also runs the hunger check in
                    // SetTeenMode.
                    EnableItem();
                }
                gameScene.callSyncCage();
                Util.SendSpeedupEvent(gameScene, "CanBreed", instantBreedFeather);
            }
            catch (Exception e)
            {
                HttpClientManager.getInstance().SendLog(e);
            }
        });
    }
}
