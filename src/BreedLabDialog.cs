/*
 * Runs a breeding dialog. It lists the player's non-egg birds in a female grid and a male grid.
 * Picking a bird of one gender hides birds of other species in the other grid. Once both are
 * chosen, a coin payment opens a 20-segment roulette whose coloured areas come from the configured
 * probabilities for the male's breed category. Feather-paid respins grow the green area and roll
 * the outcome again. Breed then passes the pair, the rolled breed type, the exp and the elixir to
 * BreedManager. A second tab fetches the cross-breed log from the server once and reuses it
 * afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using creature;
using data;
using loader;
using manager;
using System;
using System.Collections;
using util;

public class BreedLabDialog : Dialog
{
    private static readonly int RED_COLOR   =   0;
    private static readonly int YELLOW_COLOR = 60;
    private static readonly int GREEN_COLOR = 110;
    private static readonly int BLUE_COLOR  = 240;
    private static readonly int PINK_COLOR  = 290;

    /// <summary>
    /// Players at or below this level always get the COLORED2 outcome from RotateRoulette, unless
    /// an elixir is selected.
    /// </summary>
    private static readonly int LEVEL_FOR_MIXED_BREED_TYPE = 2;

    /// <summary>
    /// Sprite names for the breed button. The pressed sprite doubles as its idle, disabled look
    /// until both parents are chosen.
    /// </summary>
    private static readonly string breedBtnNormal = "breed_btn.10";
    private static readonly string breedBtnPressed = "breed_btn_pressed.10";

    private static readonly string finishBtnNormal = "btn_green_normal";
    private static readonly string finishBtnPressed = "btn_green_pressed";

    public static string userCageId = "0";

    public SpineBird spineBird
    {
        get;
        set;
    }

    /// <summary>
    /// Set by the first Show call; the static UpdateObjects uses it to rebuild the grids from
    /// outside.
    /// </summary>
    public static BreedLabDialog instance;

    public UIPanel femalePanel;
    public UIGrid femaleGrid;
    public UIPanel malePanel;
    public UIGrid maleGrid;
    public UITexture femaleBird;
    public UITexture maleBird;
    public UIButton breedBtn;
    public UIToggle birdToggle;
    public UIToggle logToggle;
    public GameObject breedView;
    public GameObject logView;
    public GameObject breedItemPrefab;
    public GameObject breedLogItemPrefab;

    /// <summary>
    /// Selectable breed items for each gender. They are rebuilt by InitItems and matched to birds
    /// by userBirdId.
    /// </summary>
    private IList<BreedLabItem> breedFemaleItemList = new List<BreedLabItem>();
    private IList<BreedLabItem> breedMaleItemList = new List<BreedLabItem>();
    private IList<BreedLogItem> logItemList = new List<BreedLogItem>();
    /// <summary>
    /// Items from the opposite grid that were hidden because their species differs from the first
    /// pick; kept so they can be shown again.
    /// </summary>
    private IList<BreedLabItem> dataList = new List<BreedLabItem>();
    /// <summary>
    /// Running suffix used in CreateBreedItem to give each grid item a unique, sortable name.
    /// </summary>
    private int itemsCounter = 0;

    private BirdController birdController;

    public GameObject particleBG;
    public GameObject particleMale;
    public GameObject particleFemale;

    public BreedLabItem femaleLabItem;
    public BreedLabItem maleLabItem;

    /// <summary>
    /// isSelectedItem becomes true on the first pick; isFirstFemale records which gender was picked
    /// first, and that decides which grid gets filtered.
    /// </summary>
    private bool isSelectedItem;
    private bool isFirstFemale;

    private GameScene gameScene;

    public UIPanel logsPanel;
    public UIGrid logsGrid;
    /// <summary>
    /// Static, so once the log request has succeeded, later opens of the log tab reuse logsDataList
    /// and make no new server call.
    /// </summary>
    public static bool isRequestSentFlag;
    public UITexture parentFemale;
    public UITexture parentMale;
    public UITexture child;
	public UITexture logElixir;
    
    //roulette
    private static readonly float ROULETTE_RADIUS = 90f;
    public bool isSpinning;
    public UILabel selectedMaleName;
    public UILabel selectedFemaleName;
    public UILabel logSelectedMaleName;
    public UILabel logSelectedFemaleName;
    public UILabel logSelectedChildName;

    public GameObject roulette;
    public GameObject leftContainer;
    public GameObject rightContainer;
    public GameObject rouletteContainer;
    /// <summary>
    /// Breed type constant from BreedManager chosen by the last RotateRoulette call; Breed sends it
    /// to CheckBreed.
    /// </summary>
    public int breedType;
    /// <summary>
    /// Roulette segment clones. parentSegments holds the yellow parent-outcome slices that respins
    /// can convert; greenSegments holds every other clone so Hide can destroy them.
    /// </summary>
    public List<GameObject> parentSegments = new List<GameObject>();
    public List<GameObject> greenSegments = new List<GameObject>();
    /// <summary>
    /// Angle in degrees from which the egg marker positions are measured around the wheel.
    /// </summary>
    private float startingAngle = 189;
    /// <summary>
    /// Outcome chances in percent. colorProb1 grows with club and respin boosts, and
    /// colorProbDiscreet is that value rounded up to whole 5% slices.
    /// </summary>
    private float colorProb1;
    private float colorProbDiscreet;
    private float colorProb2;
    private float colorProb3;
    private float midProb;

    public UIButton finishBtn;
    public UISprite finishBtnSprite;
    private BreedLogItem currentLogItem;

    /// <summary>
    /// Index into the configured spin price array for the current breed category; capped at the
    /// array's last index.
    /// </summary>
    public int spinCount = 0;
    public UILabel spinLabel;
    public UILabel spinCost;
    public UILabel breedBriceLabel;
    public GameObject breedPriceContainer;
    public UIButton spinBtn;
    public UIButton closeBtn;

    /// <summary>
    /// True while the roulette is open. It stops the close button from hiding the dialog and makes
    /// InitItems keep the current selection.
    /// </summary>
    public bool isSpinMode = false;
    public UISprite breedBg;
    public UISprite breedBgShort;
    public UISprite eggStick;

    /// <summary>
    /// Outcome of the last roll, set together with breedType in RotateRoulette.
    /// </summary>
    public EggColorMode eggColorMode = EggColorMode.coloredOne;
    public GameObject currentEggOnStick;
    public Texture question;
    /// <summary>
    /// Set when items are added; ChangeToBreedView repositions the grids once and clears it.
    /// </summary>
    private bool reposition;


    public UIButton eggBtn1;
    public UIButton eggBtn2;
    public UIButton eggBtn3;
    public UIButton eggBtn4;

    private GameObject arrow;

    /// <summary>
    /// Only the first respin plays the slice rotation tween; IncreaseColoredArea sets this false
    /// afterwards.
    /// </summary>
    public bool startTweening = true;

    /// <summary>
    /// Egg marker transforms on the wheel, found by path in AnimateLeftContainer and moved again by
    /// IncreaseColoredArea.
    /// </summary>
    private Transform coloredEgg1;
    private Transform coloredEgg2;
    private Transform coloredEgg3;
    private Transform parentEgg;
    /// <summary>
    /// Number of 18-degree slices per outcome. The four counts always add up to 20 after
    /// AnimateLeftContainer.
    /// </summary>
    private int colored1Count;
    private int colored3Count;
    private int colored2Count;
    private int parentCount;
    public UISprite probabilityBg;
    public UILabel probabilityLabel;

    public UILabel clubCurrentBoost;

    /// <summary>
    /// Number of parent slices a respin turns green: the boost percent divided by 5 and rounded up.
    /// </summary>
    public int configCount = 0;
    public int[] respinBoostPercents;
    public int respinIndex = 0;

    public GameObject probabilityTransform;

    public GameObject toastPrefab;

    //elixir
    public GameObject elixirGridView;
    public GameObject elxirPrefab;
    private UIGrid elixirUiGrid;
    public IList<ElixirItem> elixirItemList = new List<ElixirItem>();
    private IList<ElixirItem> elixirItemLockedList = new List<ElixirItem>();

    private IList<ElixirData> elixirList = new List<ElixirData>();
    private IList<ElixirData> elixirLockedList = new List<ElixirData>();

    public IList<BreedLogData> logsDataList = new List<BreedLogData>();

    private bool isElixirFirstTime = true;
    /// <summary>
    /// -1 means no elixir is chosen. RotateRoulette treats any other value as an elixir pick, while
    /// Breed records it in the log data only when it is above 0.
    /// </summary>
    public int selectedElixirID = -1;
    public UISprite elixirLogImage;
    private int breedExp;
    public GameObject elixirContainer;
    public GameObject elixirLockedContainer;
    public UILabel unlockLabel;

    /// <summary>
    /// Stays true until a paid respin happens; Breed rolls the outcome itself while it is still
    /// true.
    /// </summary>
    public bool isFirstSpin = true;
    /// <summary>
    /// Copied from hidePlusIcon after a respin; once true, further respins roll again but no longer
    /// enlarge the green area.
    /// </summary>
    private bool stopSpinning;

    private bool hidePlusIcon;

    
    /// <summary>
    /// adjustEggsScale divides the slice count by scaleRatio, then clamps the result between
    /// minScale and maxScale.
    /// </summary>
    private float scaleRatio = 5f;
    private float minScale = 0.8f;
    private float maxScale = 0.8f;

    public enum BirdLabMode
    {
        breed,
        log
    }

    /// <summary>
    /// Roulette outcome categories; RotateRoulette pairs each one with a BreedManager breed type.
    /// </summary>
    public enum EggColorMode
    {
        coloredOne, coloredTwo, coloredThree, parent
    }

    /// <summary>
    /// Both grids are built before first display. The arrow lookup expects a child path Bg/Arrow
    /// under the roulette object.
    /// </summary>
    void Start()
    {
        breedBtn.normalSprite = breedBtnPressed;
        InitItems();
        arrow = roulette.transform.FindChild("Bg").FindChild("Arrow").gameObject;
    }

    /// <summary>
    /// Resets the dialog to a clean breed view each time it opens: no selection, question-mark
    /// portraits, hidden filtered items shown again, and the elixir grid rebuilt.
    /// </summary>
    public override void Show()
    {
        if (gameScene == null)
        {
            gameScene = Camera.main.GetComponent<GameScene>();
        }

        // Alphabetic sorting works together with CreateBreedItem's names, which are a zero-padded
        // species followed by a counter, so birds group by species.
        if (instance == null)
        {
            instance = this;

            maleGrid.sorting = UIGrid.Sorting.Alphabetic;
            femaleGrid.sorting = UIGrid.Sorting.Alphabetic;
        }

        ChangeToBreedView();

        breedBtn.normalSprite = breedBtnPressed;
        breedBtn.enabled = false;
        isSelectedItem = false;

        ResetToQuestionTexture(femaleBird);
        ResetToQuestionTexture(maleBird);

        if (femaleLabItem != null)
        {
            femaleLabItem.Deselect();
        }

        if (maleLabItem != null)
        {
            maleLabItem.Deselect();
        }

        femaleLabItem = null;
        maleLabItem = null;

        selectedMaleName.text = string.Empty;
        selectedFemaleName.text = string.Empty;

        breedBtn.gameObject.SetActive(true);
        breedBg.gameObject.SetActive(true);
        breedBgShort.gameObject.SetActive(false);
        eggStick.gameObject.SetActive(false);
        breedPriceContainer.gameObject.SetActive(false);

        // Items hidden by an earlier species filter are shown again, since both selections were
        // just cleared.
        for (int i = 0; i < dataList.Count; i++)
        {
            dataList[i].gameObject.SetActive(true);
        }

        UpdateBreedLabItems(breedFemaleItemList);
        UpdateBreedLabItems(breedMaleItemList);

        base.Show();

        birdToggle.value = true;

        maleGrid.Reposition();
        femaleGrid.Reposition();
        logsGrid.Reposition();

        // The delegate is added on every Show. It closes the dialog only outside spin mode, so the
        // roulette cannot be dismissed mid-flow.
        spinCount = 0;
        EventDelegate.Add(closeBtn.onClick, delegate ()
        {
            if (!isSpinMode)
            {
                Hide();
            }
        });

        BlockFinishButton();
        gameScene.breedInfoSprite.gameObject.SetActive(false);
        
        SetEggButtons();

        femalePanel.GetComponent<UIScrollView>().ResetPosition();
        malePanel.GetComponent<UIScrollView>().ResetPosition();

        // Shows the boost of the clan level entry matching the player's clan level, using the
        // first boost of that entry. If no entry matches, the label keeps its previous state.
        if (DataManager.GetInstanse().userData.clanData!=null && DataManager.GetInstanse().userData.configData.canShowClubExp)
        {
            for (int i = 0; i < DataManager.GetInstanse().userData.clanLevelDataList.Count; i++)
            {
                if(DataManager.GetInstanse().userData.clanLevelDataList[i].Level == DataManager.GetInstanse().userData.clanData.clanLevel)
                {
                    clubCurrentBoost.gameObject.SetActive(true);
                    clubCurrentBoost.text = "+" + DataManager.GetInstanse().userData.clanLevelDataList[i].ClanBoostsList[0].ClubBoostValue.ToString() + "%";
                }
            }
        }
        else
        {
            clubCurrentBoost.gameObject.SetActive(false);
        }

        selectedElixirID = -1;
        //elixir
        InitElixirView(DataManager.GetInstanse().userData.configData.originalElixirDataList);
        gameScene.DisableUserElixirs();

        unlockLabel.text = DataManager.GetInstanse().userData.configData.elixirUnlockLevel.ToString();

        // The elixir grid is visible only from the configured unlock level; below it, a locked
        // panel shows the required level.
        if (DataManager.GetInstanse().userData.level >= DataManager.GetInstanse().userData.configData.elixirUnlockLevel)
        {
            elixirContainer.SetActive(true);
            elixirLockedContainer.SetActive(false);
        }
        else
        {
            elixirContainer.SetActive(false);
            elixirLockedContainer.SetActive(true);
        }
    }

    /// <summary>
    /// Adds one elixir cell under the grid and records it so AnimateElixirs can reach its tween.
    /// Failures are logged and then thrown again.
    /// </summary>
    public void CreateElixirItem(ElixirData data, int index)
    {
        try
        {
            ElixirItem elixirItem = NGUITools.AddChildOriginalPosition(elixirGridView, elxirPrefab).GetComponent<ElixirItem>();
            elixirItem.Init(data, index);
            elixirItemList.Add(elixirItem);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            Debug.Log(e.StackTrace);
            throw e;
        }
        elixirUiGrid.Reposition();
    }

    /// <summary>
    /// Rebuilds the elixir grid from the given data. gameScene and the UIGrid are fetched again
    /// here, so this can run before Show has cached them.
    /// </summary>
    public void InitElixirView(IList<ElixirData> listData)
    {
        ClearElixirView();
        gameScene = Camera.main.GetComponent<GameScene>();
        elixirUiGrid = elixirGridView.GetComponent<UIGrid>();
        elixirList = listData;
        CreateElixirList();
        isElixirFirstTime = false;
        elixirUiGrid.Reposition();
    }

    public void CreateElixirList()
    {
        for (int i = 0; i < elixirList.Count; i++)
        {
            CreateElixirItem(elixirList[i], i);
        }
    }

    /// <summary>
    /// The loop ends because NGUITools.Destroy detaches each child at once. A plain deferred
    /// Destroy would leave childCount unchanged within the frame.
    /// </summary>
    public void ClearElixirView()
    {
        elixirItemList.Clear();

        while (elixirGridView.transform.childCount > 0)
        {
            NGUITools.Destroy(elixirGridView.transform.GetChild(0).gameObject);
        }
    }

    /// <summary>
    /// Each container tween is started, then given a delay of 0.03 s times its index; for example,
    /// item 3 waits 0.09 s. ResetToBeginning then rewinds every tween so it runs from its first
    /// frame with the new stagger.
    /// </summary>
    public void AnimateElixirs()
    {
        float delay = 0.03f;
        for (int i = 0; i < elixirItemList.Count; i++)
        {
            elixirItemList[i].container.GetComponent<TweenPosition>().delay = delay;
        }

        for (int i = 0; i < elixirItemList.Count; i++)
        {
            elixirItemList[i].container.GetComponent<TweenPosition>().Play(true);
            elixirItemList[i].container.GetComponent<TweenPosition>().delay = delay * i;
        }
        ResetToBEginningElixirsTween();
    }

    public void ResetToBEginningElixirsTween()
    {
        for (int i = 0; i < elixirItemList.Count; i++)
        {
            elixirItemList[i].container.GetComponent<TweenPosition>().ResetToBeginning();
        }
    }

    public void CallOnFinish()
    {
        elixirGridView.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Records the chosen elixir. RotateRoulette and Breed read selectedElixirID; the hue argument
    /// is not stored.
    /// </summary>
    public void CheckElixirColor(int id, int hue)
    {
        selectedElixirID = id;
    }
    

    /// <summary>
    /// The four egg help buttons are shown only to players below Constants.EGG_BUTTONS_LEVEL.
    /// </summary>
    public void SetEggButtons()
    {
        if(DataManager.GetInstanse().userData.level < Constants.EGG_BUTTONS_LEVEL)
        {
            eggBtn1.gameObject.SetActive(true);
            eggBtn2.gameObject.SetActive(true);
            eggBtn3.gameObject.SetActive(true);
            eggBtn4.gameObject.SetActive(true);
        }
        else
        {
            eggBtn1.gameObject.SetActive(false);
            eggBtn2.gameObject.SetActive(false);
            eggBtn3.gameObject.SetActive(false);
            eggBtn4.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only the collider is toggled, so the button keeps its look but ignores clicks.
    /// </summary>
    public void BlockFinishButton()
    {
        finishBtn.GetComponent<BoxCollider>().enabled = false;
    }

    public void UnBlockFinishButton()
    {
        finishBtn.GetComponent<BoxCollider>().enabled = true;
    }

    public void ShakeButton()
    {
        iTween.ShakePosition(finishBtn.gameObject, new Vector3(0.03f, 0.03f), 0.3f);
    }

    public static void UpdateObjects()
    {
        if (instance != null)
        {
            instance.InitItems();
        }
    }
    public void FinishAnimComplete()
    {
    }

    /// <summary>
    /// Clears a portrait slot. It lazily loads the question mark texture, shows an Empty Label
    /// sibling if one exists, and destroys any child objects, such as a bird made by CloneBird.
    /// </summary>
    public void ResetToQuestionTexture(UITexture texture)
    {
        if (question == null)
        {
            question = Resources.Load("Graphic/Mainview/question_mark") as Texture;
        }

        texture.mainTexture = question;
        if (texture.transform.parent.FindChild("Empty Label") != null)
        {
            texture.transform.parent.FindChild("Empty Label").gameObject.SetActive(true);
        }

        while (texture.transform.childCount > 0)
        {
            NGUITools.Destroy(texture.transform.GetChild(0).gameObject);
        }
    }

    /// <summary>
    /// Besides closing, disables item colliders until OnTweenComplete turns them back on. It also
    /// destroys the roulette clones; the template Sprite segment is in neither list, so it survives
    /// and is cloned again on the next spin.
    /// </summary>
    public override void Hide()
    {
        base.Hide();

        finishBtn.gameObject.SetActive(false);
        spinBtn.gameObject.SetActive(false);
        for (int i = 0; i < breedFemaleItemList.Count; i++)
        {
            breedFemaleItemList[i].boxCollider.enabled = false;
        }

        for (int i = 0; i < breedMaleItemList.Count; i++)
        {
            breedMaleItemList[i].boxCollider.enabled = false;
        }

        foreach (GameObject segment in greenSegments)
        {
            Destroy(segment);

        }
        greenSegments.Clear();

        foreach (GameObject segment in parentSegments)
        {
            Destroy(segment);
        }
        parentSegments.Clear();
    }

    /// <summary>
    /// Starts spin mode for the selected pair: checks the cage limit, charges the spin price in
    /// coins and builds the wheel. It reads maleLabItem and femaleLabItem without null checks, so
    /// both must be selected first.
    /// </summary>
    public void AnimateLeftContainer()
    {
        // A count above the cage maximum and a count equal to it show different toasts; both stop
        // here.
        if (DataManager.GetInstanse().GetUserCurCage().getBirdCount() > Constants.BIRD_MAX_COUNT)
        {
            Util.ShowToastMassage(string.Format(StringsConstants.breedCountLilitMore, Constants.BIRD_MAX_COUNT), Color.white, Constants.TOAST_TIME);
            return;
        }

        if (DataManager.GetInstanse().GetUserCurCage().getBirdCount() == Constants.BIRD_MAX_COUNT)
        {
            Util.ShowToastMassage(string.Format(StringsConstants.birdCountLimitEqual, Constants.BIRD_MAX_COUNT), Color.white, Constants.TOAST_TIME);
            return;
        }

        manager.BreedManager.GetInstanse().setBirdClubExp(maleLabItem.birdController.birdData.sellExp);
        // Integer average of the two parents' coin prices; for example, 100 and 51 give 75.
        int spinPrice = (femaleLabItem.birdController.birdData.breedPriceCoins + maleLabItem.birdController.birdData.breedPriceCoins) / 2;
        if (DataManager.GetInstanse().userData.coin >= spinPrice)
        {

            parentSegments.Clear();
            isFirstSpin = true;
            isSpinMode = true;
            closeBtn.gameObject.SetActive(false);
            birdToggle.gameObject.SetActive(false);
            logToggle.gameObject.SetActive(false);

            parentCount = 0;
            colored1Count = 0;
            colored2Count = 0;
            colored3Count = 0;

            // All three chances come from the breed category of the male bird.
            colorProb1 = DataManager.GetInstanse().userData.configData.breedProbabilities[maleLabItem.birdController.birdData.breedCategory].eggColoredProb1;
            colorProb2 = DataManager.GetInstanse().userData.configData.breedProbabilities[maleLabItem.birdController.birdData.breedCategory].eggColoredProb2;
            colorProb3 = DataManager.GetInstanse().userData.configData.breedProbabilities[maleLabItem.birdController.birdData.breedCategory].eggColoredProb3;
            int clubBoostValue = 0;
            if (DataManager.GetInstanse().userData.configData.canShowClubExp) {
                clubBoostValue = manager.ClanManager.GetInstance().getClanBoostForSpinUpgrade();
            }

            // The club boost widens the green outcome. The rounding step then turns colorProb1
            // into whole 5% slices, rounding up: 23 becomes 25, and 20 stays 20.
            colorProb1 += clubBoostValue;
            int tempcolor1 = colorProb1 / 5f > (int)colorProb1 / 5 ? (int)colorProb1/5+1 : (int)colorProb1/5;
            colorProbDiscreet = tempcolor1 * 5;

            respinBoostPercents = DataManager.GetInstanse().userData.configData.respinExpandPercents[maleLabItem.birdController.birdData.breedCategory];
            // Number of parent slices the first respin would convert: the first boost percent
            // divided by 5 and rounded up, so 12 gives 3.
            configCount = respinBoostPercents[0] / 5f > respinBoostPercents[0] / 5 ? respinBoostPercents[0] / 5 + 1 : respinBoostPercents[0] / 5;

            // 20 slices of 18 degrees each. The template Sprite is slice 0, and copies 1 to 19 are
            // rotated i*18 degrees around the same centre.
            int segmentCount = 20;
            float angleInBetween = (float)360 / segmentCount;
            Vector3 localAngles = Vector3.zero;
            Transform greenSegment = roulette.transform.FindChild("Bg").FindChild("Sprite");
            greenSegment.gameObject.GetComponent<UISprite>().color = new Color32(85, 171, 21, 255);
            for (int i = 1; i < segmentCount; i++)
            {
                localAngles.z = i * angleInBetween;
                GameObject greenSegmentInstance = Instantiate(greenSegment.gameObject) as GameObject;
                greenSegmentInstance.transform.parent = greenSegment.parent;
                greenSegmentInstance.transform.localEulerAngles = localAngles;
                greenSegmentInstance.transform.localScale = Vector3.one;
                greenSegmentInstance.transform.localPosition = greenSegment.localPosition;
                greenSegments.Add(greenSegmentInstance);

                // With clubBoostValue 10, slices above 20 - 2 = 18 (here slice 19) are tinted
                // light green. A later colour rule in this loop can override the tint.
                if (i > segmentCount - clubBoostValue / 5)
                {
                    greenSegmentInstance.GetComponent<UISprite>().color = new Color32(107, 197, 37, 255);
                }

                // Colouring is cumulative from slice 1. With colorProb2 = 10, colorProb3 = 10 and
                // colorProb1 = 50: slices 1 and 2 are blue, 3 and 4 red, 5 to 10 yellow parent
                // slices, and 11 to 19 stay green.
                if (i <= colorProb2/5.0f)
                {
                    colored2Count++;
                    greenSegmentInstance.GetComponent<UISprite>().color = new Color32(20, 98, 255, 255);
                }
                else if (i <= (colorProb3 + colorProb2)/5.0f)
                {
                    colored3Count++;
                    greenSegmentInstance.GetComponent<UISprite>().color = new Color32(255, 41, 33, 255);
                }
                else if (i <= (segmentCount - colorProb1/5.0f))
                {
                    parentCount++;
                    greenSegmentInstance.GetComponent<UISprite>().color = new Color32(255, 227, 4, 255);
                    // Yellow slices move from greenSegments to parentSegments, so respins can
                    // convert them later and Hide still destroys them.
                    parentSegments.Add(greenSegmentInstance);
                    greenSegments.Remove(greenSegmentInstance);
                }
            }

            // Green gets the remainder, which includes the template slice 0. In the example above:
            // 20 - (2 + 2 + 6) = 10.
            colored1Count = segmentCount - (colored2Count + colored3Count + parentCount);

            if (clubBoostValue > 0)
            {
                greenSegment.gameObject.GetComponent<UISprite>().color = new Color32(107, 197, 37, 255);
            }

            // The x coordinate gets the 20.68006 offset and the y coordinate gets the 15.4 offset.
            float xPos = 15.4f;
            float yPos = 20.68006f;
            coloredEgg1 = roulette.transform.FindChild("Bg/Colored1 Egg");
            if (colored1Count == 0)
            {
                coloredEgg1.gameObject.SetActive(false);
            }
            else
            {
                coloredEgg1.gameObject.SetActive(true);
                // The green egg sits in the middle of the green run, measured backwards from
                // startingAngle. With 10 green slices it is at 189 - 90 = 99 degrees.
                float xPos1 = ROULETTE_RADIUS * Mathf.Cos((startingAngle - colored1Count * angleInBetween / 2) * Mathf.Deg2Rad) + yPos;
                float yPos1 = ROULETTE_RADIUS * Mathf.Sin((startingAngle - colored1Count * angleInBetween / 2) * Mathf.Deg2Rad) + xPos;
                adjustEggsScale(coloredEgg1, colored1Count);
                coloredEgg1.localPosition = new Vector2(xPos1, yPos1);
            }

            coloredEgg2 = roulette.transform.FindChild("Bg/Colored2 Egg");
            if (colored2Count == 0)
            {
                coloredEgg2.gameObject.SetActive(false);
            }
            else
            {
                coloredEgg2.gameObject.SetActive(true);
                // The blue egg sits in the middle of the blue run after startingAngle. With 2 blue
                // slices: 189 + 18 = 207 degrees, giving x ≈ 90*cos(207°) + 20.68 ≈ -59.5 and y ≈
                // 90*sin(207°) + 15.4 ≈ -25.5.
                float xPos2 = ROULETTE_RADIUS * Mathf.Cos((startingAngle + colored2Count * angleInBetween / 2) * Mathf.Deg2Rad) + yPos;
                float yPos2 = ROULETTE_RADIUS * Mathf.Sin((startingAngle + colored2Count * angleInBetween / 2) * Mathf.Deg2Rad) + xPos;
                adjustEggsScale(coloredEgg2, colored2Count);
                coloredEgg2.localPosition = new Vector2(xPos2, yPos2);
            }

            coloredEgg3 = roulette.transform.FindChild("Bg/Colored3 Egg");
            if (colored3Count == 0)
            {
                coloredEgg3.gameObject.SetActive(false);
            }
            else
            {
                coloredEgg3.gameObject.SetActive(true);
                // The red and parent eggs are offset by the runs before them, so the markers
                // follow the same order as the slice colouring.
                float xPos3 = ROULETTE_RADIUS * Mathf.Cos((startingAngle + colored2Count * angleInBetween + colored3Count * angleInBetween / 2) * Mathf.Deg2Rad) + yPos;
                float yPos3 = ROULETTE_RADIUS * Mathf.Sin((startingAngle + colored2Count * angleInBetween + colored3Count * angleInBetween / 2) * Mathf.Deg2Rad) + xPos;
                adjustEggsScale(coloredEgg3, colored3Count);
                coloredEgg3.localPosition = new Vector2(xPos3, yPos3);
            }

            parentEgg = roulette.transform.FindChild("Bg/Parent Egg");
            if (parentCount == 0)
            {
                parentEgg.gameObject.SetActive(false);
            }
            else
            {
                parentEgg.gameObject.SetActive(true);
                float xPos3 = ROULETTE_RADIUS * Mathf.Cos((startingAngle + colored2Count * angleInBetween + colored3Count * angleInBetween + parentCount * angleInBetween / 2) * Mathf.Deg2Rad) + yPos;
                float yPos3 = ROULETTE_RADIUS * Mathf.Sin((startingAngle + colored2Count * angleInBetween + colored3Count * angleInBetween + parentCount * angleInBetween / 2) * Mathf.Deg2Rad) + xPos;
                adjustEggsScale(parentEgg, parentCount);
                parentEgg.localPosition = new Vector2(xPos3, yPos3);
            }

            // A negative amount through ACTION_ADD_COIN spends the coins. This happens only after
            // the balance check above.
            ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_ADD_COIN, -spinPrice);

            // Enabling the tweens slides the bird panels aside and brings the roulette in. The
            // breed button is swapped for the short background.
            leftContainer.GetComponent<TweenPosition>().enabled = true;
            rightContainer.GetComponent<TweenPosition>().enabled = true;
            rouletteContainer.GetComponent<TweenPosition>().enabled = true;
            breedBtn.gameObject.SetActive(false);
            breedBg.gameObject.SetActive(false);
            breedBgShort.gameObject.SetActive(true);
            breedPriceContainer.gameObject.SetActive(false);
            spinCount = 0;
            respinIndex = 0;
        }
        else
        {
            gameScene.buyCoinsDialogScript.Show();
        }

    }

    /// <summary>
    /// Scale is the slice count divided by 5, clamped to [0.8, 0.8]. A count of 10 gives 2, which
    /// ends at 0.8, as does any other count.
    /// </summary>
    public void adjustEggsScale(Transform egg, int count)
    {
        float newScale = ((float)count / scaleRatio);
        if (newScale < minScale) { newScale = minScale; }
        if (newScale >= maxScale) { newScale = maxScale; }
        egg.localScale = new Vector2(newScale, newScale);
    }

    public void AnimateRightContainer()
    {
        rightContainer.GetComponent<TweenPosition>().enabled = true;
    }

    /// <summary>
    /// Shows the cost of the next respin for the male's breed category. Prices of zero or less hide
    /// the cost labels.
    /// </summary>
    public void AnimateRouletteContainer()
    {
        int[] spinPricesArray = DataManager.GetInstanse().userData.configData.breedSpinPrices[maleLabItem.birdController.birdData.breedCategory];
        if (spinPricesArray[spinCount] <= 0)
        {
            spinLabel.gameObject.SetActive(false);
            spinCost.gameObject.SetActive(false);
        }
        else
        {
            spinLabel.gameObject.SetActive(true);
            spinCost.gameObject.SetActive(true);
            spinCost.text = spinPricesArray[spinCount].ToString();
        }


    }

    /// <summary>
    /// Shows the averaged coin price only when both parents are chosen and the price is positive;
    /// otherwise the container keeps its current state.
    /// </summary>
    private void SetBreedPrice()
    {
        if (femaleLabItem != null && maleLabItem != null)
        {
           int  breedPrice = (femaleLabItem.birdController.birdData.breedPriceCoins + maleLabItem.birdController.birdData.breedPriceCoins) / 2;
            if (breedPrice > 0)
            {
                breedBriceLabel.text = "Breed for " + breedPrice;
                breedPriceContainer.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Greys out birds that cannot breed yet and refreshes every item's name.
    /// </summary>
    private void UpdateBreedLabItems(IList<BreedLabItem> breedItemsList)
    {
        if (breedItemsList != null)
        {
            for (int i = 0; i < breedItemsList.Count; i++)
            {
                if (breedItemsList[i].birdController.birdData.canBreed)
                {
                    breedItemsList[i].EnableItem();
                }
                else
                {
                    breedItemsList[i].DisableItem();
                }

                breedItemsList[i].UpdateBirdNameInView();
            }
        }
    }

    public void UpdateTimers()
    {
        UpdateTimersInList(breedFemaleItemList);
        UpdateTimersInList(breedMaleItemList);
    }

    /// <summary>
    /// Birds not yet able to breed, or not adult, refresh their countdown. Ready birds still marked
    /// blocked are enabled again.
    /// </summary>
    public void UpdateTimersInList(IList<BreedLabItem> breedItemsList)
    {
        if (breedItemsList == null)
        {
            return;
        }
        for (int i = 0; i < breedItemsList.Count; i++)
        {
            if (!breedItemsList[i].birdController.birdData.canBreed || !breedItemsList[i].isAdult)
            {
                breedItemsList[i].UpdateTimer();
            }
            else
            {
                if (breedItemsList[i].isBlocked)
                {
                    breedItemsList[i].EnableItem();
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds both grids from DataManager.birdObjects, skipping eggs. The selected controllers
    /// are captured first because ClearView destroys the old item objects.
    /// </summary>
    private void InitItems()
    {
        BirdController femaleBc = femaleLabItem != null ? femaleLabItem.birdController : null;
        BirdController maleBc = maleLabItem != null ? maleLabItem.birdController : null;
        dataList.Clear();
        ClearView(breedFemaleItemList, femaleGrid);
        ClearView(breedMaleItemList, maleGrid);
        itemsCounter = 0;

        // Outside spin mode the selection is dropped. In spin mode it must survive, since the
        // roulette flow still reads both lab items.
        if (!isSpinMode)
        {
            breedBtn.normalSprite = breedBtnPressed;
            breedBtn.enabled = false;
            isSelectedItem = false;

            ResetToQuestionTexture(femaleBird);
            ResetToQuestionTexture(maleBird);

            femaleLabItem = null;
            maleLabItem = null;

            selectedMaleName.text = string.Empty;
            selectedFemaleName.text = string.Empty;
        }

        femalePanel.GetComponent<UIScrollView>().ResetPosition();
        malePanel.GetComponent<UIScrollView>().ResetPosition();

        for (int i = 0; i < DataManager.GetInstanse().birdObjects.Count; i++)
        {
            birdController = DataManager.GetInstanse().birdObjects[i];

            if (birdController.birdData.age != BirdData.egg)
            {
                AddItem(birdController);
            }
        }

        // New items are matched to the earlier selection by userBirdId. If a selected bird is
        // gone, the field becomes null.
        if (isSpinMode)
        {
            femaleLabItem = FindItemByBird(breedFemaleItemList, femaleBc);
            maleLabItem = FindItemByBird(breedMaleItemList, maleBc);
        }

        femaleGrid.Reposition();
        maleGrid.Reposition();
    }

    /// <summary>
    /// Returns the first item whose bird has the same userBirdId, or null when none matches or bc
    /// is null.
    /// </summary>
    private BreedLabItem FindItemByBird(IList<BreedLabItem> list, BirdController bc)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (bc != null && list[i].birdController.birdData.userBirdId.Equals(bc.birdData.userBirdId))
            {
                return list[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Any gender other than female goes to the male grid. The reposition flag makes
    /// ChangeToBreedView reposition again later.
    /// </summary>
    public void AddItem(BirdController bc)
    {
        if (bc.birdData.gender == BirdData.female)
        {
            CreateBreedItem(breedFemaleItemList, femaleGrid, bc);
        }
        else
        {
            CreateBreedItem(breedMaleItemList, maleGrid, bc);
        }
        reposition = true;
        maleGrid.Reposition();
        femaleGrid.Reposition();
    }

    public void RemoveItem(BirdController bc)
    {
        if (bc.birdData.gender == BirdData.female)
        {
            RemoveItemFromList(breedFemaleItemList, bc);
        }
        else
        {
            RemoveItemFromList(breedMaleItemList, bc);
        }
    }

    /// <summary>
    /// Removes the first item for this bird from its list and from dataList, then destroys it. The
    /// break keeps the loop from reading the list after it has changed.
    /// </summary>
    public void RemoveItemFromList(IList<BreedLabItem> list, BirdController bc)
    {
        for (int i = 0; i < list.Count; i++)
        {
            BreedLabItem tempItem = list[i];

            if (tempItem.birdController.birdData.userBirdId.Equals(bc.birdData.userBirdId))
            {
                list.Remove(tempItem);

                if (dataList.Contains(tempItem))
                {
                    dataList.Remove(tempItem);
                }
                NGUITools.Destroy(tempItem.gameObject);
                break;
            }
        }
    }

    public void ChangeItemAge(BirdController bc)
    {
        if (bc.birdData.gender == BirdData.female)
        {
            ChangeItemAgeInList(breedFemaleItemList, bc);
        }
        else
        {
            ChangeItemAgeInList(breedMaleItemList, bc);
        }
    }

    public void ChangeItemAgeInList(IList<BreedLabItem> list, BirdController bc)
    {
        for (int i = 0; i < list.Count; i++)
        {
            BreedLabItem tempItem = list[i];

            if (tempItem.birdController.birdData.userBirdId.Equals(bc.birdData.userBirdId))
            {
                tempItem.ChangeAge();
                break;
            }
        }
    }

    /// <summary>
    /// Runs on each paid respin. While more parent slices remain than the next step converts, and
    /// the roulette is neither spinning nor capped, it turns the last configCount yellow slices
    /// green and raises the green chance.
    /// </summary>
    private void IncreaseColoredArea()
    {
        if (parentSegments.Count > configCount && !isSpinning && !stopSpinning)
        {
            int segmentCount = 20;
            float angleInBetween = (float)360 / segmentCount;
            // Recomputed from the current boost percent, rounded up to 5% slices: 12% gives 3
            // slices.
            configCount = respinBoostPercents[respinIndex] / 5f > respinBoostPercents[respinIndex] / 5 ? respinBoostPercents[respinIndex] / 5 + 1 : respinBoostPercents[respinIndex] / 5;
            for (int i = 1; i <= configCount; i++)
            {
                // Works from the end of parentSegments. For each yellow slice, a green copy is
                // placed at the same spot one depth lower, so it shows as the yellow slice turns
                // away.
                GameObject greenSegment = Instantiate(parentSegments[parentSegments.Count - i]) as GameObject;
                greenSegment.transform.parent = parentSegments[parentSegments.Count - i].transform.parent;
                greenSegment.transform.localScale = Vector3.one;
                greenSegment.transform.localPosition = parentSegments[parentSegments.Count - i].transform.localPosition;
                greenSegment.GetComponent<UISprite>().depth = parentSegments[parentSegments.Count - i].GetComponent<UISprite>().depth - 1;
                greenSegment.GetComponent<UISprite>().color = new Color32(85, 171, 21, 255);

                if (startTweening)
                {
                    // iTween RotateBy takes z in full turns, so -18*k/360 is -18*k degrees. With
                    // configCount 3, the last slice turns 54°, the next 36°, the next 18°.
                    iTween.RotateBy(parentSegments[parentSegments.Count - i], iTween.Hash("z", -angleInBetween * (configCount - i + 1) / 360, "time", 0.49f));
                }
                greenSegments.Add(greenSegment);
            }
            // The converted yellow slices are moved into greenSegments so Hide still destroys
            // them, and they are no longer converted again.
            greenSegments.AddRange(parentSegments.GetRange(parentSegments.Count - configCount, configCount));
            parentSegments.RemoveRange(parentSegments.Count - configCount, configCount);
            startTweening = false;
            // colorProbDiscreet grows by whole slices, while colorProb1, which RotateRoulette
            // reads, grows by the exact boost percent.
            colorProbDiscreet += configCount * 5;
            colorProb1 += respinBoostPercents[respinIndex];
            colored1Count += configCount;



            float xPos = 15.4f;
            float yPos = 20.68006f;
            if (colored1Count == 0)
            {
                coloredEgg1.gameObject.SetActive(false);
            }
            else
            {
                coloredEgg1.gameObject.SetActive(true);
                float xPos1 = ROULETTE_RADIUS * Mathf.Cos((startingAngle - colored1Count * angleInBetween / 2) * Mathf.Deg2Rad) + yPos;
                float yPos1 = ROULETTE_RADIUS * Mathf.Sin((startingAngle - colored1Count * angleInBetween / 2) * Mathf.Deg2Rad) + xPos;
                adjustEggsScale(coloredEgg1, colored1Count);
                // The green and parent eggs glide to their new positions over 0.5 s. The blue and
                // red runs are unchanged, so those eggs are simply placed again.
                iTween.MoveTo(coloredEgg1.gameObject, iTween.Hash("x", xPos1, "y", yPos1, "time", 0.5f, "islocal", true));
            }

            if (colored2Count == 0)
            {
                coloredEgg2.gameObject.SetActive(false);
            }
            else
            {
                coloredEgg2.gameObject.SetActive(true);
                float xPos2 = ROULETTE_RADIUS * Mathf.Cos((startingAngle + colored2Count * angleInBetween / 2) * Mathf.Deg2Rad) + yPos;
                float yPos2 = ROULETTE_RADIUS * Mathf.Sin((startingAngle + colored2Count * angleInBetween / 2) * Mathf.Deg2Rad) + xPos;
                adjustEggsScale(coloredEgg2, colored2Count);
                coloredEgg2.localPosition = new Vector2(xPos2, yPos2);
            }

            if (colored3Count == 0)
            {
                coloredEgg3.gameObject.SetActive(false);
            }
            else
            {
                coloredEgg3.gameObject.SetActive(true);
                float xPos3 = ROULETTE_RADIUS * Mathf.Cos((startingAngle + colored2Count * angleInBetween + colored3Count * angleInBetween / 2) * Mathf.Deg2Rad) + yPos;
                float yPos3 = ROULETTE_RADIUS * Mathf.Sin((startingAngle + colored2Count * angleInBetween + colored3Count * angleInBetween / 2) * Mathf.Deg2Rad) + xPos;
                adjustEggsScale(coloredEgg3, colored3Count);
                coloredEgg3.localPosition = new Vector2(xPos3, yPos3);
            }

            // The parent run shrinks by exactly the slices converted above, so the counts still
            // add up to 20.
            parentCount -= configCount;
            if (parentCount == 0)
            {
                parentEgg.gameObject.SetActive(false);
            }
            else
            {
                parentEgg.gameObject.SetActive(true);
                float xPos3 = ROULETTE_RADIUS * Mathf.Cos((startingAngle + colored2Count * angleInBetween + colored3Count * angleInBetween + parentCount * angleInBetween / 2) * Mathf.Deg2Rad) + yPos;
                float yPos3 = ROULETTE_RADIUS * Mathf.Sin((startingAngle + colored2Count * angleInBetween + colored3Count * angleInBetween + parentCount * angleInBetween / 2) * Mathf.Deg2Rad) + xPos;
                adjustEggsScale(parentEgg, parentCount);

                // iTween calls OnSegmentOpeningComplete when the parent egg tween ends.
                iTween.MoveTo(parentEgg.gameObject, iTween.Hash("x", xPos3, "y", yPos3, "time", 0.5f, "islocal", true, "oncomplete", "OnSegmentOpeningComplete"));
            }
        }
        // hidePlusIcon is set by EnableProbabilityView at the last boost index. From then on,
        // respins skip the enlargement block above.
        stopSpinning = hidePlusIcon;
        // Every respin rolls the outcome again, using the boosted chances above.
        RotateRoulette();
    }

    /// <summary>
    /// Picks the breed outcome. A selected elixir wins first, then low player level, then a roll
    /// against cumulative chances: green, blue, red, and finally parent.
    /// </summary>
    public void RotateRoulette()
    {
        // The z component of the arrow's rotation quaternion is cleared before each roll.
        Quaternion rotation = arrow.transform.rotation;
        rotation.z = 0;
        arrow.transform.rotation = rotation;

        // The integer Random.Range gives 0 to 99, so probCoeff runs from 0.00 to 0.99.
        float probCoeff = UnityEngine.Random.Range(0, 100) / 100f;
        float t_c_1 = colorProb1 / 100f;
        float t_c_2 = colorProb2 / 100f;
        float t_c_3 = colorProb3 / 100f;


        if (selectedElixirID != -1)
        {
            eggColorMode = EggColorMode.coloredTwo;
            breedType = manager.BreedManager.BREED_TYPE_COLORED5;
        }
        else if(DataManager.GetInstanse().userData.level <= LEVEL_FOR_MIXED_BREED_TYPE)
        {
            eggColorMode = EggColorMode.coloredOne;
            breedType = manager.BreedManager.BREED_TYPE_COLORED2;
        }
        else if (probCoeff <= t_c_1)
        {
            eggColorMode = EggColorMode.coloredOne;
            breedType = manager.BreedManager.BREED_TYPE_COLORED3;
        }
        else if (probCoeff <= t_c_1 + t_c_2)
        {
            eggColorMode = EggColorMode.coloredTwo;
            breedType = manager.BreedManager.BREED_TYPE_COLORED4;
        }
        else if (probCoeff <= t_c_1 + t_c_2 + t_c_3)
        {
            eggColorMode = EggColorMode.coloredThree;
            breedType = manager.BreedManager.BREED_TYPE_COLORED6;
        }
        else
        {
            eggColorMode = EggColorMode.parent;
            breedType = manager.BreedManager.BREED_TYPE_PARENTS;
        }
    }

    /// <summary>
    /// Changes the sprite, the collider and the button component together, so the button looks and
    /// acts disabled at once.
    /// </summary>
    public void FinishButtonEnabled(bool isEnabled)
    {
        finishBtnSprite.spriteName = isEnabled ? finishBtnNormal : finishBtnPressed;
        finishBtn.collider.enabled = isEnabled;
        finishBtn.enabled = isEnabled;
    }

    /// <summary>
    /// Paid respin. The feather price is read at spinCount for the male's category. Clicks while
    /// isSpinning is true do nothing, even with enough feathers.
    /// </summary>
    public void OnSpinButtonClicked()
    {
        int[] spinPricesArray = DataManager.GetInstanse().userData.configData.breedSpinPrices[maleLabItem.birdController.birdData.breedCategory];
        if (DataManager.GetInstanse().userData.feather >= spinPricesArray[spinCount])
        {
            if (!isSpinning)
            {
                // The spent amount is added to ActionManager's rouletteSpin total before the
                // feathers are deducted with a negative amount.
                ActionManager.getInstanse().rouletteSpin += spinPricesArray[spinCount];
                ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_ADD_FEATHER, -spinPricesArray[spinCount]);
                IncreaseColoredArea();
                isFirstSpin = false;
                GoalManager.getInstance().HandleGoal((int)GameEvents.SPIN_ROULETTE_MULTI_BIRD);

                // spinCount stops at the last price index, so every later respin costs the last
                // configured price.
                if (spinCount < (spinPricesArray.Length - 1))
                {
                    spinCount += 1;
                }
            }
        }
        else
         {
             gameScene.buyFeathersDialog.Show();
        }


    }

    /// <summary>
    /// Shows the next boost as "+N%" while boosts remain. hidePlusIcon is updated only after the
    /// check, so the last boost is shown once and the badge is hidden on the following call.
    /// </summary>
    public void EnableProbabilityView()
    {
        probabilityBg.gameObject.SetActive(true);

        if (respinIndex < respinBoostPercents.Length && !hidePlusIcon)
        {
            probabilityLabel.text = "+" + respinBoostPercents[respinIndex] + "%";
        }
        else
        {
            
            probabilityBg.gameObject.SetActive(false);
        }

        hidePlusIcon = respinIndex == respinBoostPercents.Length - 1;
    }

    public void DisableProbabilityView(bool isEnd)
    {
        if (isEnd)
        {
            probabilityLabel.text = "+0%";
        }
    }

    /// <summary>
    /// Names the item with a five-digit species and a five-digit counter: species "12" with counter
    /// 3 gives "0001200003". int.Parse throws if specie is not numeric.
    /// </summary>
    public void CreateBreedItem(IList<
        BreedLabItem> list, UIGrid grid, BirdController bc)
    {
        BreedLabItem breedLabItem = NGUITools.AddChild(grid.gameObject, breedItemPrefab).GetComponent<BreedLabItem>();

        GameObject temp = breedLabItem.gameObject;

        int specie = int.Parse(bc.birdData.specie);
        string conertedSpecie = specie.ToString("00000");
        temp.name = conertedSpecie + (itemsCounter++).ToString("00000");

        breedLabItem.birdController = bc;
        breedLabItem.Init(bc);
        list.Add(breedLabItem);
    }

    /// <summary>
    /// Adds the given number of empty log items. SetLogItems initialises them by index, so the
    /// count must equal logsDataList.Count.
    /// </summary>
    public void CreateLogItems(int itemsCount)
    {
        for (int i = 0; i < itemsCount; i++)
        {
            logItemList.Add(NGUITools.AddChild(logsGrid.gameObject, breedLogItemPrefab).GetComponent<BreedLogItem>());
        }

        logsGrid.Reposition();
    }

    /// <summary>
    /// Completes breeding. It repeats the cage limit checks, charges the averaged coin price, puts
    /// both parents out of breeding, and hands the pair, breed type, exp and elixir to
    /// BreedManager.
    /// </summary>
    public void Breed()
    {
        if (DataManager.GetInstanse().GetUserCurCage().getBirdCount() > Constants.BIRD_MAX_COUNT)
        {
            Util.ShowToastMassage(string.Format(StringsConstants.breedCountLilitMore, Constants.BIRD_MAX_COUNT), Color.white, Constants.TOAST_TIME);
            return;
        }

        if (DataManager.GetInstanse().GetUserCurCage().getBirdCount() == Constants.BIRD_MAX_COUNT)
        {
            Util.ShowToastMassage(string.Format(StringsConstants.birdCountLimitEqual, Constants.BIRD_MAX_COUNT), Color.white, Constants.TOAST_TIME);
            return;
        }

        if (femaleLabItem != null && maleLabItem != null)
        {
            int breedPrice = (femaleLabItem.birdController.birdData.breedPriceCoins + maleLabItem.birdController.birdData.breedPriceCoins) / 2;
            if (DataManager.GetInstanse().userData.coin >= breedPrice)
            {
                BirdData femaleBirdData = femaleLabItem.birdController.birdData;
                BirdData maleBirdData = maleLabItem.birdController.birdData;

                // Both parents are marked unable to breed, and each gets its breedPeriod copied
                // into updateBreedTimeMillis. UpdateTimersInList then counts them down.
                femaleBirdData.canBreed = false;
                maleBirdData.canBreed = false;
                
                femaleBirdData.canShowNotification = false;
                maleBirdData.canShowNotification = false;

                femaleLabItem.DisableItem();
                maleLabItem.DisableItem();

                femaleBirdData.updateBreedTimeMillis = femaleBirdData.breedPeriod;
                maleBirdData.updateBreedTimeMillis = maleBirdData.breedPeriod;

                // A new log record is started in BreedManager with both parent species. The elixir
                // is added only for ids above 0.
                manager.BreedManager.GetInstanse().newCrossBasketData = new BreedLogData();
                manager.BreedManager.GetInstanse().newCrossBasketData.firstParentId = femaleBirdData.specie;
                manager.BreedManager.GetInstanse().newCrossBasketData.secondParentId = maleBirdData.specie;

                if (selectedElixirID > 0)
                {
                    manager.BreedManager.GetInstanse().newCrossBasketData.elixirId = selectedElixirID;
                }

                // The breedType sent is the one rolled by the last roulette spin. Without a spin
                // the outcome is rolled here.
                if (isFirstSpin)
                {
                    RotateRoulette();
                }

                // Exp comes from the female's sellExp. levelUpValue stays -1 unless the cage level
                // data for that exp is at or above the current cage level; in that case it becomes
                // the new level and is stored in DataManager.
                breedExp = Util.getClubExp(femaleBirdData.sellExp);
                CageLevelData newCageData = DataManager.GetInstanse().GetCageLevelData(breedExp);
                int levelUpValue = -1;
                if( newCageData != null && newCageData.level >= DataManager.GetInstanse().GetUserCurCage().level)
                {
                    DataManager.GetInstanse().cageLevelData = newCageData;
                    levelUpValue = newCageData.level;
                }

                BreedManager.GetInstanse().CheckBreed(femaleLabItem.birdController, maleLabItem.birdController, breedType, breedExp, levelUpValue, selectedElixirID);
                GoalManager.getInstance().HandleGoal((int)GameEvents.BREED_BIRDS_COINS, breedPrice);
                GoalManager.getInstance().HandleGoal((int)GameEvents.BREED_BIRDS_SPECIES, breedPrice, int.Parse(femaleLabItem.birdController.birdData.specie));
                GoalManager.getInstance().SpendCoin(breedPrice);
                ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_ADD_COIN, -breedPrice);

                // The toggles and close button hidden by AnimateLeftContainer are shown again
                // before the dialog hides.
                closeBtn.gameObject.SetActive(true);
                birdToggle.gameObject.SetActive(true);
                logToggle.gameObject.SetActive(true);
                Hide();
                DialogManager.GetInstance().ShowLoadingScreen();
                ShowParticles();

                // The used elixir is removed from the game scene, and an analytics event records
                // the breed category, elixir id, breed type and current feather count.
                gameScene.RemoveElixir(selectedElixirID);
                gameScene.googleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("Breed category: "+maleLabItem.birdController.birdData.breedCategory)
                .SetEventAction("Elixir id: "+selectedElixirID)
                .SetEventLabel("Breed type: "+breedType)
                .SetEventValue((long)DataManager.GetInstanse().userData.feather));
            }
            else
            {
                gameScene.buyCoinsDialogScript.Show();
            }

            // Spin mode ends and the finish button is unblocked even when the player lacked coins,
            // after the coin dialog is shown.
            isSpinMode = false;
            UnBlockFinishButton();
        }
        else
        {
            Util.ShowToastMassage(StringsConstants.selectBirdsToBreed, Color.white, Constants.TOAST_TIME);
        }
    }

    public void OnActionCompleted()
    {
        
    }

    /// <summary>
    /// Returns early if the dialog is already open on this view; otherwise it switches views and
    /// does any grid repositioning left pending by AddItem.
    /// </summary>
    public void ChangeToBreedView()
    {
        if (breedView.activeSelf && IsOpen)
        {
            return;
        }

        logView.SetActive(false);
        breedView.SetActive(true);
        elixirLogImage.gameObject.SetActive(false);

        if (reposition)
        {
            maleGrid.Reposition();
            femaleGrid.Reposition();

            reposition = false;
        }
    }

    /// <summary>
    /// Switching to the log tab always goes through InitLogs, which shows the loading screen until
    /// the log items are built.
    /// </summary>
    public void ChangeToLogView()
    {
        if (logView.activeSelf && IsOpen)
        {
            return;
        }

        breedView.SetActive(false);
        logView.SetActive(true);

        InitLogs();
    }

    /// <summary>
    /// The sprite name is "elixir" followed by the id, so id 3 uses "elixir3".
    /// </summary>
    public void ShowElixirLogImage(int elixirId)
    {
        elixirLogImage.gameObject.SetActive(true);
        elixirLogImage.spriteName = "elixir" + elixirId;
    }

    /// <summary>
    /// Destroys every grid child and then empties the list, so no entry refers to a destroyed item.
    /// </summary>
    public void ClearView(IList<BreedLabItem> list, UIGrid grid)
    {
        while (grid.transform.childCount > 0)
        {
            NGUITools.Destroy(grid.transform.GetChild(0).gameObject);
        }

        list.Clear();
    }

    public void ClearLogsView()
    {
        logItemList.Clear();

        while (logsGrid.gameObject.transform.childCount > 0)
        {
            NGUITools.Destroy(logsGrid.gameObject.transform.GetChild(0).gameObject);
        }
    }

    /// <summary>
    /// First pick, or another pick of the gender chosen first: clears the male side and hides males
    /// of other species. Otherwise, when female is the second gender, it enables the breed button
    /// if a male is set. For example, pick a species 5 female first, and only species 5 males
    /// remain.
    /// </summary>
    public void FemaleSelected(BreedLabItem labItem)
    {
        if (!isSelectedItem || isSelectedItem && isFirstFemale)
        {
            if (!isSelectedItem)
            {
                isSelectedItem = true;
                isFirstFemale = true;
            }

            if (maleLabItem != null)
            {
                maleLabItem.Deselect();
            }

            maleLabItem = null;
            breedBtn.normalSprite = breedBtnPressed;
            breedBtn.enabled = false;
            ResetToQuestionTexture(maleBird);
            selectedMaleName.text = string.Empty;

            // Items hidden by the previous filter are shown again and forgotten before filtering
            // for the new species.
            for (int i = 0; i < dataList.Count; i++)
            {
                dataList[i].gameObject.SetActive(true);
            }

            dataList.Clear();

            for (int i = 0; i < breedMaleItemList.Count; i++)
            {
                if (breedMaleItemList[i].birdController.birdData.specie != labItem.birdController.birdData.specie)
                {
                    breedMaleItemList[i].gameObject.SetActive(false);
                    dataList.Add(breedMaleItemList[i]);
                }
            }

            maleGrid.Reposition();
        }
        else
        {
            if (maleLabItem != null)
            {
                breedBtn.enabled = true;
                breedBtn.normalSprite = breedBtnNormal;
                AnimateElixirs();
            }
        }

        if (femaleLabItem != null)
        {
            femaleLabItem.Deselect();
        }

        femaleLabItem = labItem;

        LoadImage(femaleLabItem, femaleBird, BirdData.female);

        selectedFemaleName.text = femaleLabItem.birdName.text;
        selectedFemaleName.gameObject.SetActive( true);

        // The price label is updated only when both sides are set.
        SetBreedPrice();
    }

    /// <summary>
    /// Mirror of FemaleSelected. The first male pick filters the female grid by species, and a male
    /// picked second enables the breed button if a female is set.
    /// </summary>
    public void MaleSelected(BreedLabItem labItem)
    {
        if (!isSelectedItem || isSelectedItem && !isFirstFemale)
        {
            if (!isSelectedItem)
            {
                isSelectedItem = true;
                isFirstFemale = false;
            }

            if (femaleLabItem != null)
            {
                femaleLabItem.Deselect();
            }

            femaleLabItem = null;

            breedBtn.normalSprite = breedBtnPressed;
            breedBtn.enabled = false;
            ResetToQuestionTexture(femaleBird);
            selectedFemaleName.text = string.Empty;

            for (int i = 0; i < dataList.Count; i++)
            {
                dataList[i].gameObject.SetActive(true);
            }

            dataList.Clear();

            for (int i = 0; i < breedFemaleItemList.Count; i++)
            {
                if (breedFemaleItemList[i].birdController.birdData.specie != labItem.birdController.birdData.specie)
                {
                    breedFemaleItemList[i].gameObject.SetActive(false);
                    dataList.Add(breedFemaleItemList[i]);
                }
            }

            femaleGrid.Reposition();
        }
        else
        {
            if (femaleLabItem != null)
            {
                breedBtn.enabled = true;
                breedBtn.normalSprite = breedBtnNormal;
                AnimateElixirs();
            }
        }

        if (maleLabItem != null)
        {
            maleLabItem.Deselect();
        }

        maleLabItem = labItem;

        LoadImage(maleLabItem, maleBird, BirdData.male);

        selectedMaleName.text = maleLabItem.birdName.text;
        selectedMaleName.gameObject.SetActive( true);

        SetBreedPrice();
    }

    /// <summary>
    /// Clears the texture and lets OptimalSpineManager release whatever it had loaded into it.
    /// </summary>
    public static void ResetTexture(UITexture texture)
    {
        texture.mainTexture = null;
        OptimalSpineManager.GetInstance().ResetTexture(texture);
    }
    
    /// <summary>
    /// Fills a portrait slot. Non-spine birds reuse the item's texture at pixel-perfect size, and
    /// spine birds are rendered through OptimalSpineManager, mirrored for females. The slot's
    /// parent must have an Empty Label child.
    /// </summary>
    private void LoadImage(BreedLabItem labItem, UITexture texture, int gender)
    {
        ResetTexture(texture);
        texture.transform.parent.FindChild("Empty Label").gameObject.SetActive(false);

        

        if (!labItem.birdController.birdData.isSpine)
        {
            texture.mainTexture = labItem.birdTexture.mainTexture;
            texture.MakePixelPerfect();
        }
        else
        {
            OptimalSpineManager.GetInstance().LoadOptimal(labItem.birdController.birdData.specie,
            new BirdProperties(labItem.birdController.birdData.colours, labItem.birdController.birdData.eggType), texture, gender == BirdData.female, 1f);
        }       
    }

    /// <summary>
    /// Makes a UI copy of a spine bird inside a portrait. It removes BirdAI, moves the copy to the
    /// UI layer, resets the pose, clears the animation and fits it to the texture. On failure it
    /// logs, shows the no-image placeholder and returns null.
    /// </summary>
    public GameObject CloneBird(GameObject gameObj, UITexture texture, int gender)
    {
        try
        {
            GameObject temp = Instantiate(gameObj) as GameObject;
            Destroy(temp.GetComponent<BirdAI>());

            spineBird = temp.GetComponent<SpineBird>();
            spineBird.gameObject.layer = LayerMask.NameToLayer("UI");

            spineBird.playerAnim.skeleton.SetToSetupPose();

            spineBird.playerAnim.AnimationName = string.Empty;

            spineBird.transform.parent = texture.transform;
            BoxCollider2D bc = spineBird.GetComponent<BoxCollider2D>();
            // Scales the copy so its collider height fills the texture; females are mirrored by a
            // negative x. With a texture height of 200 and a collider height of 4, the scale is
            // 50. A collider centre of (0.1, 1.5) then gives a local position of (-5, -75).
            float scale = texture.height / bc.size.y;
            spineBird.transform.localScale = new Vector2((gender == BirdData.female ? -scale : scale), scale);
            spineBird.transform.localPosition = -new Vector3(bc.center.x, bc.center.y) * Mathf.Abs(spineBird.transform.localScale.x);

            return temp;
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.Log(e.Message + "\n" + e.StackTrace);
            OptimalSpineManager.GetInstance().ShowNoImage(texture);
        }

        return null;
    }

    /// <summary>
    /// Resets the log detail panel, then either asks the server for the breed log or, if it has
    /// already arrived, rebuilds items from the cached list. The loading screen stays up until
    /// SetLogItems hides it.
    /// </summary>
    public void InitLogs()
    {
        ClearLogsView();

        logSelectedMaleName.transform.parent.gameObject.SetActive(false);
        logSelectedFemaleName.transform.parent.gameObject.SetActive(false);
        logSelectedChildName.transform.parent.gameObject.SetActive(false);

        ResetToQuestionTexture(parentFemale);
        ResetToQuestionTexture(parentMale);
        ResetToQuestionTexture(child);

        DialogManager.GetInstance().ShowLoadingScreen();

        if (!isRequestSentFlag)
        {
            HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject();
            requestObject.onSuccess += GetLogsSuccess;
            HttpClientManager.getInstance().GetCrossBreededPets(requestObject);
        }
        else
        {
            SetLogItems();
        }
    }

    /// <summary>
    /// Server callback. The work is marshalled onto the main thread because it touches Unity
    /// objects. It expects a "cross_breed_log" list and an optional "resources" dictionary.
    /// </summary>
    public void GetLogsSuccess(object jsonObject)
    {
        gameScene.RunOnMainThread(delegate ()
        {
            IDictionary userData = (IDictionary)jsonObject;
            IList<object> logData = (List<object>)userData["cross_breed_log"];
            logsDataList.Clear();
            for (int i = 0; i < logData.Count; i++)
            {
                IDictionary data = (IDictionary)logData[i];
                BreedLogData newData = new BreedLogData(data);

                // Each record is appended to the user's global logDataList, which is not cleared
                // here. logsDataList is cleared first and refilled.
                DataManager.GetInstanse().userData.logDataList.Add(newData);
                logsDataList.Add(newData);
            }

            // Any bird resources in the reply are queued in DataLoader. If downloads are pending,
            // the first one starts and SetLogItems runs again on success; otherwise the loading
            // screen is hidden.
            DataLoader.getInstance().Reset();
            DataLoader.getInstance().onSuccess += SetLogItems;

            if (userData.Contains("resources"))
            {
                DataLoader.getInstance().processBirdResources((IDictionary)userData["resources"]);
            }

            if (DataLoader.getInstance().downloadDataURL.Count != 0 &&
                DataLoader.getInstance().downloadDataPath.Count != 0)
            {
                HttpClientManager.getInstance().Download(DataLoader.getInstance().downloadDataURL[0],
                    DataLoader.getInstance().downloadDataPath[0], true, DataLoader.getInstance().DownloadCompleted);
            }
            else
            {
                DialogManager.GetInstance().HideLoadingScreen();
            }

            isRequestSentFlag = true;
            SetLogItems();
        });
    }

    /// <summary>
    /// Shows the chosen log entry: father, mother and child names and images, with the child drawn
    /// as an egg when the item is marked as one. The elixir badge is shown only for elixir ids
    /// above 0.
    /// </summary>
    public void LogItemSelected(BreedLogItem breedLogItem)
    {
        if (currentLogItem != null)
        {
            currentLogItem.Deselect();
        }

        currentLogItem = breedLogItem;

        ResetTexture(parentMale);
        ResetTexture(parentFemale);
        ResetTexture(child);

        SetLogName(logSelectedMaleName, breedLogItem.logData.fatherName);
        SetLogName(logSelectedFemaleName, breedLogItem.logData.motherName);
        SetLogName(logSelectedChildName, breedLogItem.logData.name);
        OptimalSpineManager.GetInstance().LoadOptimal(breedLogItem.logData.birdsSpecie, breedLogItem.logData.fatherProp, parentMale, false, 1f);
        OptimalSpineManager.GetInstance().LoadOptimal(breedLogItem.logData.birdsSpecie, breedLogItem.logData.motherProp, parentFemale, true, 1f);
        if (breedLogItem.isEgg)
        {
            breedLogItem.LoadEgg(breedLogItem.logData.childProp.eggType, child);
        }
        else
        {
            OptimalSpineManager.GetInstance().LoadOptimal(breedLogItem.logData.birdsSpecie, breedLogItem.logData.childProp, child, false, 1f);
        }
        
        if(breedLogItem.logData.elixirId > 0)
        {
            ShowElixirLogImage(breedLogItem.logData.elixirId);
        }
        else
        {
            elixirLogImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the count of the first owned elixir with this id, or -1 when the player has none of
    /// that id.
    /// </summary>
    public int GetElixirCount(int elixirId)
    {
        int tempCount = -1;

        for (int i = 0; i < DataManager.GetInstanse().userData.elixirDataList.Count; i++)
        {
            if (DataManager.GetInstanse().userData.elixirDataList[i].id == elixirId)
            {
                tempCount = DataManager.GetInstanse().userData.elixirDataList[i].count;
                break;
            }
        }

        return tempCount;
    }

    public void SetLogName(UILabel label, string birdName)
    {
        label.text = birdName;
        label.transform.parent.gameObject.SetActive(true);
    }

    public void SetLogItems()
    {
        // The grid is cleared first, since SetLogItems can run again from the loader callback.
        ClearLogsView();
        CreateLogItems(logsDataList.Count);

        BirdData birdData = null;
        IList<BirdData> birdDatas = DataManager.GetInstanse().GetUserCurCage().birdDataList;
        // The child is shown as an egg only if a bird in the current cage has the logged userPetId
        // and is still an egg. If no bird matches, it is shown as a grown bird.
        for (int i = 0; i < logsDataList.Count; i+=1)
        {
            birdData = null;
            for (int j = 0; j < birdDatas.Count; j++)
            {
                if( int.Parse(birdDatas[j].userBirdId) == logsDataList[i].userPetId)
                {
                    birdData = birdDatas[j];
                    break;
                }
            }

            if (birdData == null)
            {
                logItemList[i].Init(logsDataList[i], false);
            }
            else
            {
                logItemList[i].Init(logsDataList[i], birdData.age == BirdData.egg);
            }
        }

        logsPanel.GetComponent<UIScrollView>().ResetPosition();
        DialogManager.GetInstance().HideLoadingScreen();
    }

    /// <summary>
    /// Plays the three breed effect prefabs at their own prefab positions.
    /// </summary>
    private void ShowParticles()
    {
        Instantiate(particleBG);
        Instantiate(particleMale);
        Instantiate(particleFemale);
    }

    public void InitEggTypesDialog()
    {
        gameScene.eggTypesDialog.Show();
    }

    /// <summary>
    /// Re-enables item clicks once the open tween ends, undoing the collider block set in Hide.
    /// </summary>
    public override void OnTweenComplete()
    {
        base.OnTweenComplete();
        for (int i = 0; i < breedFemaleItemList.Count; i++)
        {
            breedFemaleItemList[i].boxCollider.enabled = true;
        }

        for (int i = 0; i < breedMaleItemList.Count; i++)
        {
            breedMaleItemList[i].boxCollider.enabled = true;
        }
    }
}
