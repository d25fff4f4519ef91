/*
 * Drives the main cage scene: Start sets up sound, dialogs, buttons, timers and particles, then
 * initCage builds the background, item objects and bird objects from the current cage data held in
 * DataManager, and Update finishes sizing the background on a later frame. The tool toggles switch
 * the static gameMode and turn dirt, item or fish colliders on or off to match. Repeating timers
 * age eggs and young birds, count down breeding, refresh the hunger and happiness bars, and push
 * item positions and pending counters to the server through callSyncCage. Moving between the
 * user's own cages and a friend's goes through setCage, which fetches missing data and then clears
 * and rebuilds the scene in DataLoadingSuccess. Elixir rewards, dirt cleaning, screenshots and the
 * sliding right-hand selector are handled here too.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using DG.Tweening;
using texturePacker;

using util;
using loader;
using logger;
using manager;
using data;
using animation;
using creature;
using item;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using Spine;

public class GameScene : GlobalScene
{
    //-------------------dialogs strat------------------------

    public CagesDialog cagesDialogScript
    {
        get;
        set;
    }

    public CagesDialog cagesSwitchDialogScript
    {
        get;
        set;
    }

    public GoalsDialog goalsDialogScript
    {
        get;
        set;
    }

    public RenameBird renameBirdScript
    {
        get;
        set;
    }

    public AllCleanDialog allCleanDialogScript
    {
        get;
        set;
    }

    public BreedCompletedDialog breedCompletedScript
    {
        get;
        set;
    }

    public RenameCage renameCageScript
    {
        get;
        set;
    }

    public Rename renameUserScript
    {
        get;
        set;
    }

    public BirdDialog birdDialogScript
    {
        get;
        set;
    }

    public GiftsListDialog giftsListDialogScript
    {
        get;
        set;
    }

    public GiftDialog giftDialogScript
    {
        get;
        set;
    }

    public FriendsBirdDialog friendsBirdDialogScript
    {
        get;
        set;
    }

    public GoalCompleteDialog goalCompleteDialogScript
    {
        get;
        set;
    }

    public ItemPropertiesDialog itemPropertiesDialogScript
    {
        get;
        set;
    }

    public ShopDialog ShopDialogScript
    {
        get;
        set;
    }

    public FriendsDialog friendsDialogScript
    {
        get;
        set;
    }

    public Chat chatScript
    {
        get;
        set;
    }

    public ScreenShotDialog screenShotDialogScript
    {
        get;
        set;
    }

    public TutorialDialog tutorialDialogScript
    {
        get;
        set;
    }

    public TutorialDialogDynamic tutorialDialogDynamic
    {
        get;
        set;
    }

    public BirdBuyDialog birdBuyDialogScript
    {
        get;
        set;
    }

    public EggDialog eggDialogScript
    {
        get;
        set;
    }

    public ItemBuyDialog itemBuyDialogScript
    {
        get;
        set;
    }

    public ClaimedGiftDialog claimedGiftDialogScript
    {
        get;
        set;
    }

    public GiftContentDialog giftContentDialogScript
    {
        get;
        set;
    }

    public ProducerItemDialog producerItemDialog
    {
        get;
        set;
    }

    public BuyCoinsDialog buyCoinsDialogScript
    {
        get;
        set;
    }

    public BuyFeathersDialog buyFeathersDialog
    {
        get;
        set;
    }

    public SettingsDialog settingsDialog
    {
        get;
        set;
    }

    public HelpDialog helpDialog
    {
        get;
        set;
    }

    public BreedLabDialog breedLabScript
    {
        get;
        set;
    }

    public EggTypesDialog eggTypesDialog
    {
        get;
        set;
    }

    public ClanDialog clanDialog
    {
        get;
        set;
    }

    public GiftClaimDialog giftClaimDialog
    {
        get;
        set;
    }

    public RouletteEggDialog rouletteEggDialogScript
    {
        get;
        set;
    }

    public BoostInfoDialog boostInfoDialogScript
    {
        get;
        set;
    }

    public SpecialOfferDialog specialOfferDialog
    {
        get;
        set;
    }

    public BirdListDialog birdListDialog
    {
        get;
        set;
    }

    public NewsDialog newsDialog
    {
        get;
        set;
    }

    public Dialog lastDialog
    {
        get;
        set;
    }

    public AlertDialog alertDialogScript
    {
        get;
        set;
    }

    public LevelUpDialog levelUpDialogScript
    {
        get;
        set;
    }

    //-------------------dialogs end------------------------

    public List<GameObject> foodList
    {
        get;
        set;
    }

    public InputController inputController
    {
        get;
        set;
    }

    public bool hideMainViewFlag
    {
        get;
        set;
    }

    public bool showMainViewFlag
    {
        get;
        set;
    }

    /// <summary>
    /// These counters are read from DataManager once, when the component is constructed; initUI
    /// copies them into the labels, and after that only SetCoins and SetFeathers change coins and
    /// feathers.
    /// </summary>
    private string cageName = DataManager.GetInstanse().userData.cageData.name;
    /// <summary>
    /// World position the sponge was last moved to, written by ShowSponge and UpdateSpongePosition.
    /// </summary>
    public Vector2 spongeVec = new Vector2();//sponge last position

    private int coins = DataManager.GetInstanse().userData.coin;
    private int feathers = DataManager.GetInstanse().userData.feather;

    private int userLevel = DataManager.GetInstanse().userData.level;
    private int birdCount = DataManager.GetInstanse().userData.cageData.birdDataList.Count;
    private long experience = DataManager.GetInstanse().userData.experience;
    /// <summary>
    /// Bounds for the experience bar: the leveling entry at the current level is the upper value
    /// and the entry one below it the lower; initUI passes both to setExp.
    /// </summary>
    private int expMaxVal = DataManager.GetInstanse().userData.configData.leveling[DataManager.GetInstanse().userData.level];
    private int expMinVal = DataManager.GetInstanse().userData.configData.leveling[DataManager.GetInstanse().userData.level - 1];

    //for animation
    public List<BaseAnimation> allObjects = new List<BaseAnimation>(); //all creatures and items
    /// <summary>
    /// With allObjects above, which holds every bird, egg and item, this list holds hatched birds
    /// only and the next one holds items and eggs. InitBirds, InitItems, AddBirdByData, AddItem,
    /// RemoveItem, RemoveBird and clearScene keep the three lists in step.
    /// </summary>
    public List<BaseAnimation> allBirdsCheckY = new List<BaseAnimation>(); // only creatures 
    public List<BaseAnimation> allItemsCheckY = new List<BaseAnimation>();

    /// <summary>
    /// One shared comparer instance; it keeps its two renderers in fields between calls, so it is
    /// meant for use from one sort at a time.
    /// </summary>
    private CoordComparator coordComparator = new CoordComparator();
    /// <summary>
    /// Orders scene objects by sorting order first and, within the same order, by height: an object
    /// lower on screen sorts after one higher up.
    /// </summary>
    public class CoordComparator : IComparer<BaseAnimation>
    {
        private Renderer rRenderer;
        private Renderer lRenderer;

        public CoordComparator()
        {
            ;
        }

        public int Compare(BaseAnimation r, BaseAnimation l)
        {
            if (r == null || l == null)
            {
                return -1;
            }
            float rY = r.gameObject.transform.position.y;
            float lY = l.gameObject.transform.position.y;

            // Birds are compared by their centre; any other object by its lower edge, half its
            // height below its position. Example: an item at y 1.0 with height 0.8 counts as 0.6,
            // so a bird at y 0.7 compares higher and sorts before it.
            if (!(r is BirdController))
            {
                rY -= r.getHeight() / 2;
            }
            if (!(l is BirdController))
            {
                lY -= l.getHeight() / 2;
            }

            // Items are looked up through their own spriteRenderer; every other object uses the
            // renderer on its GameObject.
            rRenderer = r is ItemController ? (r as ItemController).spriteRenderer : r.renderer;
            lRenderer = l is ItemController ? (l as ItemController).spriteRenderer : l.renderer;


            // When either renderer is missing or both share a sorting order, only the y values
            // decide: equal gives 0, a lower r gives 1 (r after l) and a higher r gives -1.
            if (rRenderer == null || lRenderer == null || rRenderer.sortingOrder == lRenderer.sortingOrder)
            {

                if (rY == lY)
                {
                    return 0;
                }
                if (rY < lY)
                {
                    return 1;
                }
                return -1;
            }
            else
            {
                // Different sorting orders win over position: the object with the larger
                // sortingOrder sorts after the other.
                return rRenderer.sortingOrder > lRenderer.sortingOrder ? 1 : -1;
            }

        }
    }

    /// <summary>
    /// Orders birds from top to bottom by world y; at equal y the one further right comes first,
    /// because a smaller r.x returns 1 and puts r after l.
    /// </summary>
    public class BirdCoordComparator : IComparer<BaseAnimation>
    {
        public BirdCoordComparator()
        {

        }
        public int Compare(BaseAnimation r, BaseAnimation l)
        {
            if (r == null || l == null)
            {
                return -1;
            }
            float rY = r.gameObject.transform.position.y;
            float lY = l.gameObject.transform.position.y;
            float rX = r.gameObject.transform.position.x;
            float lX = l.gameObject.transform.position.x;

            if (rY == lY)
            {
                return rX < lX ? 1 : -1;
            }
            if (rY < lY)
            {
                return 1;
            }
            return -1;
        }
    }

    /// <summary>
    /// Duration handed to iTween for the right selector slide, used for opening and closing alike.
    /// </summary>
    private float selectorAnimSpeed = 0.3f;

    /// <summary>
    /// Spawned elixir objects for the user's cage and for a friend's cage; DataLoadingSuccess
    /// destroys the objects in both lists through DestroyFriendElixirs and DisableUserElixirs when
    /// a cage is switched.
    /// </summary>
    public IList<GameObject> userElixirsList = new List<GameObject>();
    public IList<GameObject> friendsElixirsList = new List<GameObject>();

    /// <summary>
    /// Elixirs granted by the most recent chest or gift, each with addedElixirCount set; AddElixir
    /// and AddElixirById clear it before filling it.
    /// </summary>
    public IList<ElixirData> addedElixirList = new List<ElixirData>();

    /// <summary>
    /// firstUpdate lets Update run its tutorial and goal start-up once; enableShopBtn, once cleared
    /// by the tutorial, blocks both EnableShopBtn and DisableShopBtn; allowSelectorTouch is false
    /// while the selector slide is running.
    /// </summary>
    private bool firstUpdate = true;
    private bool enableShopBtn = true;
    private bool allowSelectorTouch = true;

    /// <summary>
    /// Runs the whole scene set-up inside one try, so any exception stops the remaining steps at
    /// that point; it is logged and sent through SendLog instead of being thrown.
    /// </summary>
    public void Start()
    {

        try
        {
            base.Start();

            // Initialises the Facebook SDK with an empty completion callback, so nothing in this
            // scene waits for it.
            FB.Init(delegate()
            {
            }, util.Constants.FB_APP_ID, true, true, true, false, true, null, null);

            // Each scene start begins in interaction mode; gameMode is static, so a value left
            // from an earlier scene is reset here.
            GameScene.gameMode = GameScene.GameMode.game_mode_interaction;

            CalculateTopBottomBounds();

            PurchaseManager.GetInstance().Init(this);

            NotificationManager.getInstance().Init();

            // Keeps the device screen from dimming while the scene runs.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // Both claim timers must be registered with the updateable list, or they are never
            // advanced.
            AddUpdateable(DataManager.GetInstanse().userData.claimTimer);
            AddUpdateable(DataManager.GetInstanse().userData.cages[0].claimTimer);

            DbAdapter.GetInstance();  // init db adapter
            // The DataManager lists are cleared before initCage fills them, so no entries from an
            // earlier run of this scene are mixed in with the new objects.
            DataManager.GetInstanse().itemObjects.Clear(); //clear item list
            DataManager.GetInstanse().birdObjects.Clear(); //clear bird list
            foodList = new List<GameObject>(); //init food guids

            // Each sound gets its own AudioSource on this object so music, bird ambience,
            // cleaning, hatching and the wheel can play at once; music and bird ambience loop.
            musicSource = gameObject.AddComponent<AudioSource>();
            musicSource.volume = 0.7f;
            birdSoundSource = gameObject.AddComponent<AudioSource>();
            cleanSoundSource = gameObject.AddComponent<AudioSource>();
            eggHatchSoundSource = gameObject.AddComponent<AudioSource>();
            wheelSource = gameObject.AddComponent<AudioSource>();
            wheelSource.playOnAwake = false;
            // Clicks play through the main camera's AudioSource; ClickSound looks it up again if
            // this reference is null.
            clickSoundSource = Camera.main.audio;

            musicSource.loop = true;
            birdSoundSource.loop = true;

            showMainViewFlag = true;


            SoundManager.getInstance().playMusic("normalsoundtrack", musicSource);
            SoundManager.getInstance().playSound("bgBirdSound", birdSoundSource);

            goalsDialogScript = LayoutManager.GetInstance().GetLayoutByName<GoalsDialog>(LayoutManager.GOALS_DIALOG);

            SoundManager.getInstance().playMusic("normalsoundtrack", musicSource);
            SoundManager.getInstance().playSound("bgBirdSound", birdSoundSource);



            cagesDialogScript = LayoutManager.GetInstance().GetLayoutByName<CagesDialog>(LayoutManager.CAGES_DIALOG);
            cagesSwitchDialogScript = LayoutManager.GetInstance().GetLayoutByName<CagesDialog>(LayoutManager.CAGES_SWITCH_PANEL);

            itemPropertiesDialogScript = LayoutManager.GetInstance().GetLayoutByName<ItemPropertiesDialog>(LayoutManager.ITEM_PROPERTIES);
            renameBirdScript = LayoutManager.GetInstance().GetLayoutByName<RenameBird>(LayoutManager.RENAME_CONTAINER);
            renameCageScript = LayoutManager.GetInstance().GetLayoutByName<RenameCage>(LayoutManager.CAGE_RENAME_CONTAINER);
            renameUserScript = LayoutManager.GetInstance().GetLayoutByName<Rename>(LayoutManager.PROFILE_RENAME_CONTAINER);
            ShopDialogScript = LayoutManager.GetInstance().GetLayoutByName<ShopDialog>(LayoutManager.SHOP_DIALOG);
            allCleanDialogScript = LayoutManager.GetInstance().GetLayoutByName<AllCleanDialog>(LayoutManager.ALL_CLEAN_DIALOG);
            breedCompletedScript = LayoutManager.GetInstance().GetLayoutByName<BreedCompletedDialog>(LayoutManager.BREED_COMPLETED_DIALOG);
            goalCompleteDialogScript = LayoutManager.GetInstance().GetLayoutByName<GoalCompleteDialog>(LayoutManager.GOAL_COMPLETE);

            friendsDialogScript = LayoutManager.GetInstance().GetLayoutByName<FriendsDialog>(LayoutManager.FRIENDS_DIALOG);
            screenShotDialogScript = LayoutManager.GetInstance().GetLayoutByName<ScreenShotDialog>(LayoutManager.SCREEN_SHOT);
            alertDialogScript = LayoutManager.GetInstance().GetLayoutByName<AlertDialog>(LayoutManager.ALERT_DIALOG);
            levelUpDialogScript = LayoutManager.GetInstance().GetLayoutByName<LevelUpDialog>(LayoutManager.LEVEL_UP_DIALOG);
            tutorialDialogScript = LayoutManager.GetInstance().GetLayoutByName<TutorialDialog>(LayoutManager.TUTORIAL_DIALOG);
            tutorialDialogDynamic = LayoutManager.GetInstance().GetLayoutByName<TutorialDialogDynamic>(LayoutManager.TUTORIAL_DIALOG_DYNAMIC);
            birdBuyDialogScript = LayoutManager.GetInstance().GetLayoutByName<BirdBuyDialog>(LayoutManager.BIRD_BUY_DIALOG);
            itemBuyDialogScript = LayoutManager.GetInstance().GetLayoutByName<ItemBuyDialog>(LayoutManager.ITEM_BUY_DIALOG);
            claimedGiftDialogScript = LayoutManager.GetInstance().GetLayoutByName<ClaimedGiftDialog>(LayoutManager.CLAIMED_GIFT_DIALOG);
            giftContentDialogScript = LayoutManager.GetInstance().GetLayoutByName<GiftContentDialog>(LayoutManager.GIFT_CONTENT_DIALOG);
            producerItemDialog = LayoutManager.GetInstance().GetLayoutByName<ProducerItemDialog>(LayoutManager.PRODUCER_ITEM_DIALOG);
            eggDialogScript = LayoutManager.GetInstance().GetLayoutByName<EggDialog>(LayoutManager.EGG_DIALOG);

            buyCoinsDialogScript = LayoutManager.GetInstance().GetLayoutByName<BuyCoinsDialog>(LayoutManager.BUY_COINS_DIALOG);
            buyFeathersDialog = LayoutManager.GetInstance().GetLayoutByName<BuyFeathersDialog>(LayoutManager.BUY_FEATHERS_DIALOG);
            settingsDialog = LayoutManager.GetInstance().GetLayoutByName<SettingsDialog>(LayoutManager.SETTINGS_DIALOG);
            helpDialog = LayoutManager.GetInstance().GetLayoutByName<HelpDialog>(LayoutManager.HELP_DIALOG);
            breedLabScript = LayoutManager.GetInstance().GetLayoutByName<BreedLabDialog>(LayoutManager.BREED_LAB_DIALOG);
            clanDialog = LayoutManager.GetInstance().GetLayoutByName<ClanDialog>(LayoutManager.CLAN_DIALOG);
            giftClaimDialog = LayoutManager.GetInstance().GetLayoutByName<GiftClaimDialog>(LayoutManager.GIFT_CLAIM_DIALOG);
            rouletteEggDialogScript = LayoutManager.GetInstance().GetLayoutByName<RouletteEggDialog>(LayoutManager.ROULETTE_EGG_DIALOG);
            boostInfoDialogScript = LayoutManager.GetInstance().GetLayoutByName<BoostInfoDialog>(LayoutManager.BOOST_INFO_DIALOG);
            birdListDialog = LayoutManager.GetInstance().GetLayoutByName<BirdListDialog>(LayoutManager.BIRD_LIST_DIALOG);
            newsDialog = LayoutManager.GetInstance().GetLayoutByName<NewsDialog>(LayoutManager.NEWS_DIALOG);
            specialOfferDialog = LayoutManager.GetInstance().GetLayoutByName<SpecialOfferDialog>(LayoutManager.SPECIAL_OFFER_DIALOG);

            chatScript = LayoutManager.GetInstance().GetLayoutByName<Chat>(LayoutManager.CHAT_DIALOG);

            eggTypesDialog = LayoutManager.GetInstance().GetLayoutByName<EggTypesDialog>(LayoutManager.EGG_TYPES_DIALOG);

            // Repeating timer that calls itemPositionUpdate, which sends dragged items' new
            // positions to the server.
            timerItemPositionUpdate = new Timer(10, true, true);
            timerItemPositionUpdate.completeTimerHandler += itemPositionUpdate;
            AddUpdateable(timerItemPositionUpdate); //sending drap and dropped items to the server

            // fishZMin and fishZMax are half the world x of the left and right screen edges on the
            // z = 0 plane; if the edges map to -6 and 6 they become -3 and 3. bottomItemsY is the
            // world y one eighth of the screen height above the bottom edge and topItemsY that of
            // the top edge.
            Vector2 fishZP = Util.GetWorldPositionOnPlane(Vector2.zero, 0);
            fishZMin = fishZP.x / 2;
            fishZP = Util.GetWorldPositionOnPlane(new Vector2(Screen.width, 0), 0);
            fishZMax = fishZP.x / 2;
            bottomItemsY = Util.GetWorldPositionOnPlane(new Vector2(0, Screen.height / 8), 0).y;
            topItemsY = Util.GetWorldPositionOnPlane(new Vector2(0, Screen.height), 0).y;

            // The bubble particle system is instantiated once here and moved by
            // ChangeSceneBubblesPosition; its x range spans the full screen width on the z = 0
            // plane.
            sceneBubbleObj = Resources.Load("Prefabs/SceneBubbleParticle") as GameObject;
            sceneBubbleParticles = (Instantiate(sceneBubbleObj) as GameObject).GetComponent<ParticleSystem>();
            sceneBubbleMinMaxXPosition = new Vector2(Util.GetWorldPositionOnPlane(Vector2.zero, 0).x, Util.GetWorldPositionOnPlane(new Vector2(Screen.width, 0), 0).x);
            sceneBubbleParticles.GetComponent<SpriteRenderer>().sortingOrder = 2;

            // initCage runs only after the bounds above are known and before initUI, so cage
            // objects exist when the labels are first filled.
            initCage();

            timerUpdateStats = new Timer(60, true, true);
            timerUpdateStats.completeTimerHandler += UpdateStats;
            AddUpdateable(timerUpdateStats);

            ShopDataManager.scene = this;
            // The shop button is switched back on once shop data finishes loading; Update's first
            // pass switches it off until then.
            ShopDataManager.GetInstance().onShopDataLoadComplete += delegate()
            {
                EnableShopBtn();
            };

            initUI();

            MessageLogManager.GetInstance().GetInboxMessages();

            // Refreshes the cage hunger and happiness bars through initHungerTimer on a short
            // repeating period.
            timerHappyHungerProgressBar = new Timer(5f, true, true);
            timerHappyHungerProgressBar.completeTimerHandler += initHungerTimer;
            AddUpdateable(timerHappyHungerProgressBar);

            birdDialogScript = LayoutManager.GetInstance().GetLayoutByName<BirdDialog>(LayoutManager.BIRD_DIALOG);
            // Whenever the bird dialog shows, every BoxCollider tagged "Bottom Right" in the UI
            // panel is switched on again.
            birdDialogScript.onShow += delegate()
            {
                BoxCollider[] colliders = InputController.GetInstance().uiPanel.GetComponentsInChildren<BoxCollider>();
                for (int i = 0; i < colliders.Length; i++)
                {
                    if (colliders[i].tag.Equals("Bottom Right"))
                    {
                        colliders[i].enabled = true;
                    }
                }
            };

            friendsBirdDialogScript = LayoutManager.GetInstance().GetLayoutByName<FriendsBirdDialog>(LayoutManager.FRIENDS_BIRD_DIALOG);
            giftsListDialogScript = LayoutManager.GetInstance().GetLayoutByName<GiftsListDialog>(LayoutManager.GIFTS_LIST_DIALOG);
            giftDialogScript = LayoutManager.GetInstance().GetLayoutByName<GiftDialog>(LayoutManager.GIFT_DIALOG);

            inputController = Camera.main.GetComponent<InputController>();

            // The coin and feather buttons open their purchase dialogs only while the config does
            // not disable payments; otherwise a tap does nothing.
            EventDelegate.Add(coinButton.onClick, delegate()
            {
                if (!DataManager.GetInstanse().userData.configData.disablePayment)
                {
                    buyCoinsDialogScript.Show();
                }
            });
            EventDelegate.Add(featherButton.onClick, delegate()
            {
                if (!DataManager.GetInstanse().userData.configData.disablePayment)
                {
                    buyFeathersDialog.Show();
                }
            });

			EventDelegate.Add(settingsBtn.onClick, delegate()
			{  			
				settingsDialog.Show();
			});

            EventDelegate.Add(goalButton.GetComponent<UIButton>().onClick, delegate()
            {
                goalsDialogScript.Show();
            });

            EventDelegate.Add(birdButton.onClick, delegate()
            {
                birdListDialog.Show();
            });

            // The free-reward button starts hidden. AdManager receives the package flag only when
            // the build's config version equals the Google config version.
            HideGetFreeSeastarBtn();
            AdManager.GetInstance().InitData(DataManager.GetInstanse().userData.configData.showAds,
                DataManager.GetInstanse().userData.configData.showAdPackage && Constants.CONFIG_VERSION.Equals(Constants.GOOGLE_CONFIG_VERSION));

            // Plays a rewarded ad if one is ready; the reward callback grants the configured
            // number of feathers through ActionManager, animates the amount and logs an analytics
            // event. Without an ad a toast is shown instead.
            EventDelegate.Add(getFreeSeastarBtn.onClick, delegate()
            {
                if (AdvertManager.GetInstance().AdExists())
                {
                    AdvertManager.GetInstance().ShowAd(delegate()
                    {
                        ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_ADD_FEATHER, DataManager.GetInstanse().userData.configData.adRewardFeathers, false);
                        Util.AnimateMoney(DataManager.GetInstanse().userData.configData.adRewardFeathers.ToString(), this);
                        try
                        {
                            googleAnalytics.LogEvent(new EventHitBuilder()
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
                }
                else
                {
                    Util.ShowToastMassage(StringsConstants.NO_VIDEO_AVAILABLE, Color.white, Constants.TOAST_TIME);
                }
            });

            // Signs in to Google Play Games at start only if the user has already been through the
            // connect dialog before.
            if (PreferenceManager.getInstance().IsGooglePlusConnectDialogViewed())
            {
                GoogleAuthenticate();
            }
            // Starts server sync, the server time timer and the chat timers once the cage and UI
            // exist.
            DataManager.GetInstanse().SendSyncRequest();
            DataManager.GetInstanse().userData.setServerTimeTimer();
            chatScript.StartChatTimers();

            // Two one-period repeating timers: one counts breeding cool-downs in
            // breedPeriodTimerCompliate, the other ages eggs and young birds in eggTimerComplete.
            breedPeriodTimer = new Timer(1, true, true);
            breedPeriodTimer.completeTimerHandler += breedPeriodTimerCompliate;
            AddUpdateable(breedPeriodTimer);

            eggTimer = new Timer(1, true, true);
            eggTimer.completeTimerHandler += eggTimerComplete;
            AddUpdateable(eggTimer);

            // The clean and screen-touch prefabs are only kept as templates and are instantiated
            // on the first touch; the background particles are instantiated at once and loop at
            // quarter speed.
            GameObject obj = Resources.Load("Prefabs/CleanParticleSystem") as GameObject;
            cleanParticles = obj.GetComponent<ParticleSystem>();

            obj = Resources.Load("Prefabs/ScreenTouchParticleSystem") as GameObject;
            screenTouchParticles = obj.GetComponent<ParticleSystem>();

            obj = Resources.Load("Prefabs/BgParticleSystem") as GameObject;
            bgParticles = (Instantiate(obj) as GameObject).GetComponent<ParticleSystem>();
            if (bgParticles != null)
            {
                bgParticles.loop = true;
                bgParticles.playOnAwake = true;
                bgParticles.playbackSpeed = 0.25f;
                bgParticles.renderer.sortingOrder = 1;
            }

            // Button positions as laid out in the scene are stored before BlockButtonsByLevel can
            // hide or change any of them.
            breedBtnPosition = breedLabBtn.transform.localPosition;
            friendBtnPosition = friendsBtn.transform.localPosition;
            cageBtnPosition = cagesBtn.transform.localPosition;
            chatBtnPosition = chatRoomButton.transform.localPosition;

            BlockButtonsByLevel();

            try
            {
                googleAnalytics.bundleVersion = util.Constants.APP_VERSION;
                googleAnalytics.LogScreen("Game Scene");
            }
            catch (Exception e)
            {
                logger.Logger.GetInstance().DebugLog("googleAnalytics  " + e.Message);
            }

            goalButton.GetComponent<TweenPosition>().enabled = true;

            InitClubButtonExpBar();

            // The offer button shows only for an offer with a positive EndDate; its timer is
            // registered so offerTimerComplete can count the label down and hide the button when
            // the offer ends.
            if (SpecialOfferManager.GetInstance().OfferExists() && SpecialOfferManager.GetInstance().currOfferData.EndDate > 0)
            {
                specialOfferBtn.gameObject.SetActive(true);
                specialOfferTimeLbl.text = Util.convertTimeInSecondsToString(SpecialOfferManager.GetInstance().currOfferData.EndDate);
                SpecialOfferManager.GetInstance().offerTimer.completeTimerHandler += offerTimerComplete;
                AddUpdateable(SpecialOfferManager.GetInstance().offerTimer);
            }
            else
            {
                specialOfferBtn.gameObject.SetActive(false);
            }

            selectedToolImage.spriteName = fingerImgName;

            // The sponge is found by name and hidden at once; it appears only while cleaning.
            sponge = GameObject.Find("cleanSponge");
            HideSponge();
            // Open and closed x of the right selector: x is the current x shifted left by the
            // sprite's world width (from corner 0 to corner 2), y is the current x itself.
            rightSelectorBgPositionsX = new Vector2(rightSelectorBg.transform.position.x - (rightSelectorBg.worldCorners[2].x-rightSelectorBg.worldCorners[0].x), 
                rightSelectorBg.transform.position.x);
            NewsManager.GetInstance().ShowNotificationOnIcon();

        }
        catch (Exception e)
        {
            HttpClientManager.getInstance().SendLog(e);
            Debug.LogException(e);
        }
    }

    public void ShowGetFreeSeastarBtn()
    {
        getFreeSeastarBtn.gameObject.SetActive(true);
    }

    public void HideGetFreeSeastarBtn()
    {
        getFreeSeastarBtn.gameObject.SetActive(false);
    }

    public void ShowNewsDialog()
    {
        newsDialog.Show();
    }

    /// <summary>
    /// Shows the club progress bar only for a user in a clan when the config allows club
    /// experience; otherwise the bar is hidden and SetClubSlider is not called.
    /// </summary>
    public void InitClubButtonExpBar()
    {
        if (DataManager.GetInstanse().userData.clanData != null && DataManager.GetInstanse().userData.configData.canShowClubExp)
        {
            clubProgressBar.gameObject.SetActive(true);
            SetClubSlider();
            clubLevelLabel.text = DataManager.GetInstanse().userData.clanData.clanLevel.ToString();
        }
        else
        {
            clubProgressBar.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Finds the clan level table entry matching the clan's level and sets the bar from that
    /// level's MinExp to the next level's MinExp. Example: MinExp 100 at the current level and 250
    /// at the next, with 160 experience, gives (160 - 100) / 150 = 0.4 and the text "160/250". The
    /// top level uses its own MaxExp as the upper bound; with no matching level nothing changes.
    /// </summary>
    public void SetClubSlider()
    {
        float minExp;

        IList<ClanLevelData> clanLevelDataList = DataManager.GetInstanse().userData.clanLevelDataList;
        ClanData clanData = DataManager.GetInstanse().userData.clanData;
        for (int i = 0; i < clanLevelDataList.Count; i++)
        {
            if (clanData.clanLevel == clanLevelDataList[i].Level)
            {
                minExp = DataManager.GetInstanse().userData.clanLevelDataList[i].MinExp;

                if (i < clanLevelDataList.Count - 1)
                {
                    clubProgressBar.value = (float)(clanData.clanExp - minExp) / (clanLevelDataList[i + 1].MinExp - minExp);
                    clubProgressBarValue.text = clanData.clanExp + "/" + clanLevelDataList[i + 1].MinExp;

                }
                else
                {
                    clubProgressBar.value = (float)(clanData.clanExp - minExp) / (clanLevelDataList[i].MaxExp - minExp);
                    clubProgressBarValue.text = clanData.clanExp + "/" + clanLevelDataList[i].MaxExp;
                }
            }
        }
    }

    /// <summary>
    /// Flips between the show and hide states; Update then fades the main view panel toward alpha 1
    /// or 0.
    /// </summary>
    public void ShowMainViewPanel()
    {
        if (!showMainViewFlag)
        {
            hideMainViewFlag = false;
            showMainViewFlag = true;
        }
        else
        {
            hideMainViewFlag = true;
            showMainViewFlag = false;
        }
    }

    /// <summary>
    /// Spawns one to three bubble prefabs, since the integer form of Random.Range excludes its
    /// upper bound 4.
    /// </summary>
    public void BubbleTimerHandler()
    {
        int bubbleCount = UnityEngine.Random.Range(1, 4);
        for (int i = 0; i < bubbleCount; i++)
        {
            GameObject bubble = (GameObject)Instantiate(Resources.Load("Prefabs/bubble"));
        }
    }

    /// <summary>
    /// Looks the sponge up by name again if the cached reference is null, and does nothing if there
    /// is still no sponge.
    /// </summary>
    public void ShowSponge(Vector2 touchPosition)
    {
        if (sponge == null)
        {
            sponge = GameObject.Find("cleanSponge");
            if (sponge == null)
            {
                return;
            }
        }
        spongeVec = Util.GetWorldPositionOnPlane(touchPosition);
        sponge.transform.position = spongeVec;
        sponge.SetActive(true);
    }

    /**
     * Update sponge position if moving mouse during clean mode
     * */
    public void UpdateSpongePosition(Vector2 touchPosition)
    {
        // Unlike ShowSponge this does not search for the sponge, so it only moves a sponge that
        // was already found.
        if (sponge == null)
        {
            return;
        }
        spongeVec = Util.GetWorldPositionOnPlane(touchPosition);
        sponge.transform.position = spongeVec;
    }

    /**
     * hide sponge during clean mode
     * */
    public void HideSponge()
    {
        if (sponge == null)
        {
            return;
        }
        sponge.SetActive(false);
    }

    /**
    * Make all birds panic when fish cage are tapped
    * */

    public void PanicSwim(Vector2 touchPosition)
    {
        // Every fish whose distance from the tapped point, both projected onto the plane, lies
        // strictly between 0.5 and 1.2 world units is told to panic; fish nearer or farther are
        // left alone, as are birds without a FishAI.
        float panicMaxRange = 1.2f;
        float panicMinRange = 0.5f;
        for (int i = 0; i < DataManager.GetInstanse().birdObjects.Count; i++)
        {
            GameObject bird = DataManager.GetInstanse().birdObjects[i].birdObject;

            Vector2 birdCoord = Util.GetWorldPositionOnPlane(touchPosition);

            Vector2 touchCoord = Util.GetWorldPositionOnPlane(Camera.main.WorldToScreenPoint(bird.transform.position));

            float distanfce = (float)Math.Sqrt((touchCoord.x - birdCoord.x) * (touchCoord.x - birdCoord.x) + (touchCoord.y - birdCoord.y) * (touchCoord.y - birdCoord.y));
            if (distanfce > panicMinRange && distanfce < panicMaxRange)
                if (bird.GetComponent<FishAI>() != null)
                    bird.GetComponent<FishAI>().MakePanic(touchPosition);
        }

    }
   
    /// <summary>
    /// Registers one feed action and drops four food pieces along a line to the right of the touch,
    /// each gap 0.1 wider than the one before.
    /// </summary>
    public void AddFood(Vector2 touchPosition)
    {
        Vector2 curVec = Util.GetWorldPositionOnPlane(touchPosition);
        float dif = 0.1f;

        ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_FEED, null, false);

        // Trace from a start x of x0: pieces land at x0, x0 + 0.1, x0 + 0.3 and x0 + 0.6. Each
        // piece goes into foodList so clearScene can destroy it.
        for (int i = 0; i < 4; i++)
        {
            GameObject food = (GameObject)Instantiate(Resources.Load("Prefabs/food"));
            food.renderer.sortingOrder = 2;
            food.transform.position = curVec;
            curVec.Set(curVec.x + dif, curVec.y);
            dif += 0.1f;
            foodList.Add(food);
        }
    }
	
	/**
	 * For showing optional roulette and receiving the content.
	 * @param title - Title of roulette to get type in Egg.cs.
	 * @param eggObject - eggObject to hide after hatching.
	 * */
    public void ShowRouletteEggDialog(UILabel title, GameObject eggObject)
    {
        rouletteEggDialogScript.Show(title.text, eggObject);
    }

    //--------------buttons & labels start-----------------

    public GameObject cageViewButton;
    public UIButton coinButton;
    public UIButton featherButton;
    public UIButton shopBtn;
    public UIButton feedBtn;
    public GameObject breedLabBtn;
    public GameObject clanDialogBtn;
	public UIButton settingsBtn;
    public UIButton chatButton;
    public UIButton chatRoomButton;
    public UIButton cagesBtn;

    public UIButton friendsBtn;
    public UIButton cageViewBtn;
	
    public UIButton newsBtn;
    public UISprite notificationImage;

    public GameObject friendNameObject;
    public UILabel friendName;


    public UILabel coinsLabel;
    public UILabel feathersLabel;
    public UILabel userLevelLabel;
    public UILabel expValueLabel;
    public UILabel birdCountLabel;
    public UILabel cageNameLabel;
    public UILabel clubLevelLabel;
    public UILabel clubProgressBarValue;

    public UISlider expProgressBar;
    public UISlider happyProgressBar;
    public UISlider hungerProgressBar;
    public UISlider clubProgressBar;

    public UIToggle cleanToggle;
    public UIToggle itemToggle;
    public UIToggle birdToggle;
    public UIToggle handToggle;
    public UIToggle feedToggle;
    /// <summary>
    /// The tool toggle now in effect; it stays null until the first mode change, and the
    /// friend-view branches then fall back to the hand toggle.
    /// </summary>
    private UIToggle currentToggle;

    public Loading loadingDialog;
    public LoadingBlack loadingBlackDialog;
    public GameObject bottomLeftAnchor;
    public GameObject bottomRightAnchor;

    public int instantGrowCount = 0;
    /// <summary>
    /// Set by setBackground once a new background is built; Update then calls SetBgSize, which
    /// clears it again.
    /// </summary>
    public bool setBgSize = false;

    public UISprite breedInfoSprite;
    public UISprite shopInfoSprite;
    public UISprite clubInfoSprite;

    public GameObject goalButtonPosition;
    public GameObject clubExpPosition;

    //--------------buttons & labels end & -------------------- 


    public GoogleAnalyticsV4 googleAnalytics;

    public AudioSource musicSource;
    public AudioSource birdSoundSource;
    public AudioSource clickSoundSource;
    public AudioSource cleanSoundSource;
    public AudioSource eggHatchSoundSource;
    public AudioSource wheelSource;

    /// <summary>
    /// Averages hunger and happiness over hatched birds only, each as a fraction of that bird's
    /// maxValue. Example: two birds with hunger 50 and 30 out of 100 give a hunger bar of (0.5 +
    /// 0.3) / 2 = 0.4.
    /// </summary>
    public void initHungerTimer()
    {
        int allBirdsCount = 0;
        float hungerPercent = 0;
        float happynessPercent = 0;
        for (int i = 0; i < DataManager.GetInstanse().birdObjects.Count; i++)
        {
            BirdController tmpBirdController = DataManager.GetInstanse().birdObjects[i];
            if (tmpBirdController.birdData.age != BirdData.egg)
            {
                allBirdsCount++;
                hungerPercent += tmpBirdController.birdData.hunger / (float)tmpBirdController.birdData.maxValue;
                happynessPercent += tmpBirdController.birdData.happy / (float)tmpBirdController.birdData.maxValue;
            }

        }

        setCageHunger(hungerPercent / (float)allBirdsCount);
        setCageHappyness(happynessPercent / (float)allBirdsCount);
    }


    public void setCageHappyness(float persent)
    {
        happyProgressBar.value = persent;
    }


    public void setCageHunger(float persent)
    {
        hungerProgressBar.value = persent;
    }

    /// <summary>
    /// Looks the three widgets up by name on the first call, when the button reference is still
    /// null; ShowBottomWidgets depends on these references being set either here or in the scene.
    /// </summary>
    public void HideBottomWidgets()
    {
        if (cageViewButton == null)
        {
            cageViewButton = GameObject.Find("Cage View Button");
            bottomLeftAnchor = GameObject.Find("BottomLeftAnchor");
            bottomRightAnchor = GameObject.Find("BottomRightAnchor");
        }

        cageViewButton.SetActive(false);
        bottomLeftAnchor.SetActive(false);
        bottomRightAnchor.SetActive(false);
    }


    public void ShowBottomWidgets()
    {
        cageViewButton.SetActive(true);
        bottomLeftAnchor.SetActive(true);
        bottomRightAnchor.SetActive(true);
    }


    public GameObject goalButton;

    /// <summary>
    /// goalBtnPos is the goal button's position as laid out, stored by initUI; HideGoalBtn uses it
    /// to tell whether the button has already been moved away.
    /// </summary>
    private Vector3 goalBtnPos;
    private Vector3 goalBtnScale;

    private Timer timerItemPositionUpdate;
    private Timer timerUpdateStats;

    private Timer timerHappyHungerProgressBar;

    private Timer breedPeriodTimer;
    private Timer eggTimer;

    /// <summary>
    /// While false, setCage first runs callSyncCage to send pending changes before switching cages.
    /// </summary>
    private bool fillingCageFirstTime = false;

    /// <summary>
    /// State carried between setCage, the HTTP callbacks and the runnables they queue: the target
    /// cage's data, the friend who owns it (null for the user's own cages) and the requested cage
    /// ids.
    /// </summary>
    private CageData cageSetRunnableCageData;
    private FriendData cageSetRunnableFriendData;
    private CageData friendCage;
    private string userCageId;
    private string cageSetUserCageId;

    /// <summary>
    /// Background size divided into the camera size in SetBgSize; setBackgroundImage and
    /// setBackgroundSpine set them on different scales.
    /// </summary>
    private float bgWidth;
    private float bgHeight;
    /// <summary>
    /// The background being prepared; SetBgSize activates it and moves it into
    /// DataManager.background, destroying the previous one.
    /// </summary>
    private GameObject newBackground;
    private GameObject sponge;

    public Texture pauseTexture;
    /**
     * Initializing widgets (Initialized in game scene json)
     * */
    public void initUI()
    {
        coinsLabel.text = coins.ToString();
        feathersLabel.text = feathers.ToString();
        birdCountLabel.text = birdCount.ToString();
        cageNameLabel.text = cageName;

        setExp(experience, expMaxVal, expMinVal, userLevel);

        goalBtnPos = goalButton.transform.position;

        if (GoalManager.getInstance().isDisabled)
        {
            HideGoalBtn();
        }
    }

    /**
     * setting coin counter value if we have changed it somewhere
     * */
    public void SetCoins(int coins)
    {
        this.coins = coins;
        coinsLabel.text = coins.ToString();
    }
    /**
     * setting featherCounter counter value if we have changed it somewhere
     * */
    public void SetFeathers(int feathers)
    {
        this.feathers = feathers;
        feathersLabel.text = feathers.ToString();
    }

    /**
     * Seting up GameMode in bird mode and animating button toggle
     * */

    public void onBirdChange()
    {
        // Choosing the active tool again is a no-op, so the mode is not reset and no click plays.
        if (currentToggle == birdToggle)
            return;

        // Bird mode is refused in a friend's cage: the previous toggle (or the hand toggle if
        // none) is set on again so the toggle group does not show the bird tool, and a toast
        // explains why.
        if (Global.currentViewMode == Global.ViewMode.viewModeFriend)
        {
            if (currentToggle == null)
                handToggle.value = true;
            else
                currentToggle.value = true;
            Util.ShowToastMassage(StringsConstants.cantSeeBirdsFriendsCage, Color.white, Constants.TOAST_TIME);
            return;
        }

        // Leaving clean mode switches dirt colliders off (and item colliders back on) and fish
        // colliders on; leaving item mode only brings fish back.
        if (currentToggle == cleanToggle)
        {
            SetDirtsEnability(false);
            SetFishesEnability(true);
        }
        else if (currentToggle == itemToggle)
        {
            SetFishesEnability(true);
        }

		RemoveCleanParticles();
        currentToggle = birdToggle;
        currentToggle.value = true;

        ClickSound();

        gameMode = GameMode.game_mode_edit_bird;
        selectedToolImage.spriteName = fishImgName;
        CloseRightSelector();

    }
    /**
     * Seting up GameMode in clean mode and animating button toggle
     * */

    public void onCleanChange()
    {
        // Cleaning is allowed in any view mode; fish colliders and visuals go off and dirt
        // colliders on, which also switches item colliders off.
        if (currentToggle == cleanToggle)
            return;
        SetFishesEnability(false);
        SetDirtsEnability(true);
        currentToggle = cleanToggle;
        currentToggle.value = true;

        ClickSound();
        gameMode = GameMode.game_mode_clean_cage;
        selectedToolImage.spriteName = spongeImgName;
        CloseRightSelector();
    }

    /**
     * Seting up GameMode in interaction mode and animating button toggle
     * */
    public void onHandChange()
    {
        // Same collider restoring as onBirdChange; the hand tool has no friend-view check, so it
        // is the mode the friend branches fall back to.
        if (currentToggle == handToggle)
            return;

        if (currentToggle == cleanToggle)
        {
            SetDirtsEnability(false);
            SetFishesEnability(true);
        }
        else if (currentToggle == itemToggle)
        {
            SetFishesEnability(true);
        }

		RemoveCleanParticles();
        currentToggle = handToggle;
        currentToggle.value = true;

        ClickSound();
        gameMode = GameMode.game_mode_interaction;
        selectedToolImage.spriteName = fingerImgName;
        CloseRightSelector();
    }

    /**
     * Seting up GameMode in feed mode and animating button toggle
     * */
    public void onFeedChange()
    {
        // Same restoring step as the hand tool, then switches to feeding, where taps drop food.
        if (currentToggle == feedToggle)
            return;

        if (currentToggle == cleanToggle)
        {
            SetDirtsEnability(false);
            SetFishesEnability(true);
        }
        else if (currentToggle == itemToggle)
        {
            SetFishesEnability(true);
        }
        ClickSound();
        currentToggle = feedToggle;
        currentToggle.value = true;
        gameMode = GameMode.game_mode_feeding;
        selectedToolImage.spriteName = feederImgName;
		RemoveCleanParticles();
        CloseRightSelector();
    }

    /// <summary>
    /// Makes 100 random swaps directly in the given list and returns that same list, so the
    /// caller's list, here the config list, keeps its new order afterwards.
    /// </summary>
    private IList<ElixirData> ShuffleList(IList<ElixirData> inputList)
    {
        int shotCount = 0;
        while (shotCount < 100)
        {
            shotCount++;
            int firstIndex = UnityEngine.Random.Range(0, inputList.Count);
            int seconIndex = UnityEngine.Random.Range(0, inputList.Count);
            ElixirData temp = inputList[firstIndex];
            inputList[firstIndex] = inputList[seconIndex];
            inputList[seconIndex] = temp;
        }
        return inputList;
    }

    /// <summary>
    /// Picks one elixir id with chance proportional to chestProbability over the shuffled config
    /// list, and returns 0 if the loop reaches no entry.
    /// </summary>
    public int GetRandomElixir()
    {
        IList<ElixirData> elixirDataList = ShuffleList(DataManager.GetInstanse().userData.configData.elixirDataList);
        ElixirData elixirToAdd = null;

        float randomFloat = 1;
        float probability = 0;

        int elixirId = 0;

        for (int i = 0; i < elixirDataList.Count; i++)
        {
            probability += elixirDataList[i].chestProbability;
        }

        float relativeProbability = 0;
        randomFloat = UnityEngine.Random.Range(0f, 1f);
        for (int i = 0; i < elixirDataList.Count; i++)
        {
            // Running share of the total weight. Example: weights 1 and 3 give a total of 4 and
            // running shares 0.25 and 1.0; a roll of 0.6 passes 0.25 and stops at the second
            // entry.
            relativeProbability += (elixirDataList[i].chestProbability / probability);
            if (relativeProbability >= randomFloat)
            {
                elixirId = elixirDataList[i].id;
                break;
            }
        }

        return elixirId;
    }

    /// <summary>
    /// Grants exactly one of the given elixir: an entry the user already holds has its count
    /// raised, otherwise the config entry is added to the user's list. The result is logged,
    /// recorded in addedElixirList and handed to the claimed-gift dialog, then sent to the server.
    /// </summary>
    public void AddElixirById(int elixirId)
    {
        addedElixirList.Clear();

        IList<ElixirData> elixirDataList = DataManager.GetInstanse().userData.configData.elixirDataList;
        ElixirData elixirToAdd = null;
        ElixirData userElixirData = null;

        int elixirCount = 1;
        bool elixirAlreadyAdded = false;

        HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject();
        requestObject.onSuccess += AddElixirSuccess;
        string elixirsData = "[";
        string elixirCounts = "[";
        for (int i = 0; i < elixirDataList.Count; i++)
        {
            elixirToAdd = elixirDataList[i];
            if (elixirToAdd.id == elixirId)
            {
                for (int j = 0; j < DataManager.GetInstanse().userData.elixirDataList.Count; j++)
                {
                    if (DataManager.GetInstanse().userData.elixirDataList[j].id == elixirToAdd.id)
                    {
                        DataManager.GetInstanse().userData.elixirDataList[j].count += elixirCount;
                        userElixirData = DataManager.GetInstanse().userData.elixirDataList[j];
                        userElixirData.addedElixirCount = elixirCount;
                        userElixirData.name = elixirToAdd.name;
                        addedElixirList.Add(userElixirData);
                        elixirAlreadyAdded = true;
                        break;
                    }
                }
                if (!elixirAlreadyAdded)
                {
                    elixirToAdd.count += elixirCount;
                    elixirToAdd.addedElixirCount = elixirCount;
                    DataManager.GetInstanse().userData.elixirDataList.Add(elixirToAdd);
                    addedElixirList.Add(elixirToAdd);
                }
                googleAnalytics.LogEvent(new EventHitBuilder()
                  .SetEventCategory("Elixir")
                  .SetEventAction("View mode: Gift")
                  .SetEventLabel("Elixir id: " + elixirToAdd.id.ToString())
                  .SetEventValue(elixirCount));
                if (elixirCount > 0)
                {
                    // A single grant is sent as one-element lists, for example "[7]" and "[1]".
                    elixirsData += elixirToAdd.id + "]";
                    elixirCounts += elixirCount + "]";
                }
                break;
            }
        }
        if (claimedGiftDialogScript != null)
        {
            claimedGiftDialogScript.addedElixirCnt = elixirCount;
        }
        HttpClientManager.getInstance().UpdateUserElixir(elixirsData, elixirCounts, requestObject);
    }
	
	/**
	 * Add elixir to user or friend after chest hath been clicked.
	 * */
    public void AddElixir()
    {
        // Below the configured unlock level a chest gives no elixirs and nothing is sent.
        if (DataManager.GetInstanse().userData.level >= DataManager.GetInstanse().userData.configData.elixirUnlockLevel)
        {
            addedElixirList.Clear();
            // In a friend's cage the chest gives nothing when a 0–99 roll falls below
            // friendChestElixirProb; the roll happens after addedElixirList is cleared.
            if (Global.currentViewMode == Global.ViewMode.viewModeFriend && UnityEngine.Random.Range(0, 100) < DataManager.GetInstanse().userData.configData.friendChestElixirProb)
            {
                return;
            }
            IList<ElixirData> elixirDataList = DataManager.GetInstanse().userData.configData.elixirDataList;
            int randomNum;
            ElixirData elixirToAdd = null;
            bool elixirAlreadyAdded = false;
            int elixirCount = 0;

            string elixirsData = "[";
            string elixirCounts = "[";
            bool isBreak = false;
            HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject();
            requestObject.onSuccess += AddElixirSuccess;
            IList<ElixirData> mixedElixirDataList;
            // A friend's cage uses the shuffled list and stops after its first hit, so which
            // single elixir is given depends on the random order; the user's own cage walks the
            // list in config order and may give several.
            if (Global.currentViewMode == Global.ViewMode.viewModeFriend)
            {
                mixedElixirDataList = ShuffleList(DataManager.GetInstanse().userData.configData.elixirDataList);
            }
            else
            {
                mixedElixirDataList = DataManager.GetInstanse().userData.configData.elixirDataList;
            }

            ElixirData userElixirData = null;
            for (int i = 0; i < mixedElixirDataList.Count; i++)
            {
                randomNum = UnityEngine.Random.Range(0, 100);
                elixirAlreadyAdded = false;
                elixirCount = 0;
                // Each entry gets its own 0–99 roll and is granted when its chestProbability is at
                // most that roll. Example: chestProbability 30 is granted on rolls 30 to 99, 70 of
                // the 100 values.
                if (mixedElixirDataList[i].chestProbability <= randomNum)
                {
                    elixirToAdd = mixedElixirDataList[i];
                    for (int j = 0; j < DataManager.GetInstanse().userData.elixirDataList.Count; j++)
                    {
                        if (DataManager.GetInstanse().userData.elixirDataList[j].id == elixirToAdd.id)
                        {
                            // In a friend's cage exactly one elixir is given and the loop ends; in
                            // the user's own cage GetElixirCount rolls the amount, which can be 0.
                            if (Global.currentViewMode == Global.ViewMode.viewModeFriend)
					{
                                elixirCount = 1;
                                isBreak = true;
                            }
                            else
                            {
                                elixirCount = GetElixirCount(elixirToAdd);
					}
                            DataManager.GetInstanse().userData.elixirDataList[j].count += elixirCount;
                            userElixirData = DataManager.GetInstanse().userData.elixirDataList[j];
                            userElixirData.addedElixirCount = elixirCount;
                            userElixirData.name = elixirToAdd.name;
                            addedElixirList.Add(userElixirData);
                            elixirAlreadyAdded = true;
                            break;
                        }
                    }
                    if (!elixirAlreadyAdded)
                    {
                        if (Global.currentViewMode == Global.ViewMode.viewModeFriend)
				    {
                            elixirCount = 1;
                            isBreak = true;
                        }
                        else
                        {
                            elixirCount = GetElixirCount(elixirToAdd);
				    }

                        elixirToAdd.count += elixirCount;
                        elixirToAdd.addedElixirCount = elixirCount;
                        DataManager.GetInstanse().userData.elixirDataList.Add(elixirToAdd);
                        addedElixirList.Add(elixirToAdd);
                    }
                    googleAnalytics.LogEvent(new EventHitBuilder()
                      .SetEventCategory("Elixir")
                      .SetEventAction("View mode: " + Global.currentViewMode.ToString())
                      .SetEventLabel("Elixir id: " + elixirToAdd.id.ToString())
                      .SetEventValue(elixirCount));
                    if (elixirCount > 0)
                    {
                        // Each hit is followed by ","; the lists are closed after the loop.
                        elixirsData += elixirToAdd.id + ",";
                        elixirCounts += elixirCount + ",";
                    }
                }
                if (isBreak)
                {
                    break;
                }
            }
            // Strips the trailing comma and closes each list; hits of id 3 with count 2 and id 5
            // with count 1 become "[3,5]" and "[2,1]", and no hits give "[]" for both.
            elixirsData = elixirsData.TrimEnd(',') + "]";
            elixirCounts = elixirCounts.TrimEnd(',') + "]";
            HttpClientManager.getInstance().UpdateUserElixir(elixirsData, elixirCounts, requestObject);
        }
    }

    /// <summary>
    /// Walks countProbability from the last entry to the first and returns the count of the first
    /// entry whose value is at least a 0–99 roll, or 0 if none is. Example: entries (count 1, 90)
    /// and (count 3, 20): a roll of 15 gives 3, 50 gives 1 and 95 gives 0.
    /// </summary>
    public int GetElixirCount(ElixirData elixirData)
    {
        int randomNum = UnityEngine.Random.Range(0, 100);
        int elixirCount = 0;
        for (int j = elixirData.countProbability.Count - 1; j >= 0; j--)
        {
            if (elixirData.countProbability[j].countProbability >= randomNum)
            {
                elixirCount = elixirData.countProbability[j].count;
                break;
            }
        }
        return elixirCount;
    }

    /// <summary>
    /// Shared success handler for both elixir requests; it does nothing, since the local lists were
    /// changed before the request was sent.
    /// </summary>
    public void AddElixirSuccess(object jsonObject)
    {
    }

    /// <summary>
    /// Uses one of the user's elixirs and removes the entry from the list once its count reaches
    /// zero or below; an id the user does not hold changes nothing.
    /// </summary>
    public void RemoveElixir(int elixirId)
    {
        for (int i = 0; i < DataManager.GetInstanse().userData.elixirDataList.Count; i++)
        {
            if (DataManager.GetInstanse().userData.elixirDataList[i].id == elixirId)
            {
                DataManager.GetInstanse().userData.elixirDataList[i].count -= 1;
                if (DataManager.GetInstanse().userData.elixirDataList[i].count <= 0)
                {
                    DataManager.GetInstanse().userData.elixirDataList.Remove(DataManager.GetInstanse().userData.elixirDataList[i]);
                }
                break;
            }
        }
    }

    /**
     * Setting up GameMode in item mode
     * and animating button toggle
     * */
    public void onItemChange()
    {
        if (currentToggle == itemToggle)
            return;

        // Dragging items is refused in a friend's cage with the same toggle reset and toast as
        // bird mode.
        if (Global.currentViewMode == Global.ViewMode.viewModeFriend)
        {
            if (currentToggle == null)
                handToggle.value = true;
            else
                currentToggle.value = true;

            Util.ShowToastMassage(StringsConstants.cantDragInFriendsCage, Color.white, Constants.TOAST_TIME);
            return;
        }

        if (currentToggle == cleanToggle)
        {
            SetDirtsEnability(false);
        }
        // Birds sitting in houses are let out first, then fish colliders and visuals are hidden so
        // only items can be dragged.
        ReleaseBirdsFromFishHouse();
        SetFishesEnability(false, false);
		RemoveCleanParticles();
        currentToggle = itemToggle;
        currentToggle.value = true;

        ClickSound();
        gameMode = GameMode.game_mode_edit_item;
        selectedToolImage.spriteName = decorImgName;
        CloseRightSelector();

    }
    
	/// <summary>
	/// Every item whose data is marked as a bird house is cast to BirdHouseItem, so that flag must
	/// only be set on items carrying that component.
	/// </summary>
	public void ReleaseBirdsFromFishHouse()
	{
		for (int i = 0; i < DataManager.GetInstanse().itemObjects.Count; i++)
        {
            ItemController tmpItem = DataManager.GetInstanse().itemObjects[i].GetComponent<ItemController>();
            if (tmpItem.itemData.isBirdHouse)
            {
				((BirdHouseItem)tmpItem).ReleaseBirds();
			}
		}
	}

	/**
	 * Switch on and off dirts box collider
	 * */
    public void SetDirtsEnability(bool enabled)
    {
        BoxCollider dirtItemCollider;
        // Each list is skipped when null or empty, and objects without a BoxCollider are passed
        // over.
        IList<GameObject> empty = DataManager.GetInstanse().dirts;
        if (empty != null && empty.Count != 0)
        {
            for (int i = 0; i < empty.Count; i++)
            {

                dirtItemCollider = empty[i].GetComponent<BoxCollider>();
                if (dirtItemCollider != null)
                {
                    dirtItemCollider.enabled = enabled;


                }


            }
        }

        empty = DataManager.GetInstanse().itemObjects;
        if (empty != null && DataManager.GetInstanse().itemObjects.Count != 0)
        {
			//if enabled -> items disabled
            for (int i = 0; i < empty.Count; i++)
            {
                dirtItemCollider = empty[i].GetComponent<BoxCollider>();
                if (dirtItemCollider != null)
                {
                    dirtItemCollider.enabled = !enabled;
                }
            }
        }
    }
    /**
     * Switch on and off fish box collider
     * */

    public void SetFishesEnability(bool enabled, bool visibility = true)
    {
        // Collider state and visibility are set apart: item mode passes false for both to hide the
        // fish entirely, while clean mode only makes them untouchable. The hunger bubble and its
        // particles follow visibility when the fish has one.
        BoxCollider fishCollider;
        FishAI tmpFishAi;

        IList<BirdController> empty = DataManager.GetInstanse().birdObjects;
        if (empty != null && empty.Count != 0)
        {
            for (int i = 0; i < empty.Count; i++)
            {

                fishCollider = empty[i].getGameObject().GetComponent<BoxCollider>();
                if (fishCollider != null)
                {
                    fishCollider.enabled = enabled;
                }

                tmpFishAi = empty[i].getGameObject().GetComponent<FishAI>();
                if (tmpFishAi != null)
                {
                    if (tmpFishAi.hungerBubble != null)
                    {
                        tmpFishAi.hungerBubble.renderer.enabled = visibility;
                        tmpFishAi.bubbleParticles.gameObject.SetActive(visibility);
                    }
                    tmpFishAi.renderer.enabled = visibility;
                }
            }
        }
    }


    /// <summary>
    /// Sets the exp.
    /// </summary>
    /// <param name="curVal">Current value.</param>
    /// <param name="maxVal">Max value.</param>
    /// <param name="minVal">Minimum value.</param>
    /// <param name="userLevel">User level.</param>
    public void setExp(long curVal, int maxVal, int minVal, int userLevel)
    {
        // The bar is the share of the current level's range already earned. Example: minVal 100,
        // maxVal 300 and 150 experience fill it to (150 - 100) / 200 = 0.25. When minVal exceeds
        // maxVal only the labels change.
        expValueLabel.text = curVal.ToString() + "/" + maxVal.ToString();
        if (minVal <= maxVal)
            expProgressBar.value = (float)(curVal - minVal) / (float)(maxVal - minVal) / 1;
        userLevelLabel.text = userLevel.ToString();
    }

    /// <summary>
    /// Before any textures are loaded the cage resources are loaded asynchronously and
    /// DataLoadingSuccess builds the cage later; otherwise background, items and, if asked, birds
    /// are built now. Egg notifications are scheduled only for the user's own cage, and dirt is
    /// added for a cage flagged dirty.
    /// </summary>
    public void initCage(bool initBirds = true)
    {
        if (DataLoader.getInstance().textures.Count == 0)
        {
            DataLoader.getInstance().loadCageResourcesAsync(null, DataLoadingSuccess);
        }
        else
        {
            this.setBackground(DataManager.GetInstanse().backGroundId);
            InitItems();
            if (initBirds)
            {
                InitBirds();
                if (Global.currentViewMode == Global.ViewMode.viewModeUser)
                {
                    ScheduleEggHatchNotification();
                }

                initHungerTimer();
                if (DataManager.GetInstanse().userData.cageData.isDirty)
                {
                    AddDirts();
                }
            }
        }
    }

    public void SkipBreeding()
    {
        BreedManager.GetInstanse().Skip();
    }

    /// <summary>
    /// Shows the loading screen until sign-in answers; on success the profile tab switches to its
    /// sign-out button, the connect dialog counts as seen and the account id and name are sent to
    /// the server, whose reply goes to GooglePlusResponse.
    /// </summary>
    public void GoogleAuthenticate()
    {
        try
        {
            DialogManager.GetInstance().ShowLoadingScreen();
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    DialogManager.GetInstance().HideLoadingScreen();
                    friendsDialogScript.profileTabScript.ChangeToSignOutBtn();
                    PreferenceManager.getInstance().SetGooglePlusConnectDialogViewed(true);
                    Debug.Log("Google auth success: " + Social.localUser.id);

                    HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject();
                    requestObject.onSuccess += GooglePlusResponse;

                    HttpClientManager.getInstance().ConnectGooglePlus(Social.localUser.id, Social.localUser.userName, 0, requestObject);
                }
                else
                {

                    DialogManager.GetInstance().HideLoadingScreen();
                    Debug.Log("Google auth error");
                }
            });
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message + "\n" + ex.StackTrace);
            DialogManager.GetInstance().HideLoadingScreen();
        }
    }

    /// <summary>
    /// The HTTP reply is handled on the main thread because GooglePlusAPIResponse works with
    /// dialogs and scene state.
    /// </summary>
    public void GooglePlusResponse(object jsonObject)
    {
        RunOnMainThread(delegate()
        {
            GooglePlusAPIResponse(jsonObject);
        });
    }

    /// <summary>
    /// Marks the restore dialog as seen; only a "replace" status, meaning the server holds another
    /// game for this account, leads to a prompt comparing the restored level with the current one.
    /// </summary>
    public void GooglePlusAPIResponse(object jsonObject)
    {
        IDictionary responseData = (IDictionary)jsonObject;
        string status = responseData["status"].ToString();
        PreferenceManager.getInstance().SetGooglePlusRestoreDialogViewed(true);

        if (status.Equals("replace"))
        {
            string level = responseData["restoringUserLvl"].ToString();
            string userLevel = DataManager.GetInstanse().userData.level.ToString();
            DialogManager.GetInstance().ShowAlertDialog(StringsConstants.gameExists, StringsConstants.gameExistsDecs,
                "Level " + level,
                "Level " + userLevel, false, delegate ()
            {
                //YES ACTION
                IDictionary responseData2 = (IDictionary)jsonObject;
                try
                {
                    // Accepting closes every open dialog, clears user data and the loader, stores
                    // the restoring user id, marks tutorial and name as done and restarts the game
                    // so that account is loaded from scratch.
                    foreach (Dialog dialog in InputController.GetInstance().dialogList)
                    {
                        if (dialog.IsOpen)
                        {
                            dialog.Hide();
                        }
                    }
                    DataManager.GetInstanse().clearUserData();
                    DataLoader.getInstance().Reset();
                    DialogManager.GetInstance().HideAlertDialog();
                    string userId = responseData["restoringUserId"].ToString();
                    DataManager.GetInstanse().userData.id = userId;
                    PreferenceManager.getInstance().SetTutorialPassed(true);
                    PreferenceManager.getInstance().SetBelvorixUserId("-1");
                    PreferenceManager.SetUserId(userId);
                    PreferenceManager.getInstance().SetHasName(true);
                    GlobalScene.RestartGame();
                }
                catch (Exception ex)
                {
                    Debug.Log(ex.Message + "\n" + ex.StackTrace);
                }
            }, delegate ()
            {
                //NO ACTION
                IDictionary responseData2 = (IDictionary)jsonObject;
                try
                {
                    // Declining keeps the current game and asks the server to map this Google Play
                    // Games account to it; GooglePlusMapHandle then closes the alert.
                    HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject();
                    requestObject.onSuccess += GooglePlusMapHandle;
					HttpClientManager.getInstance().UpdateGooglePlusOrFbMap(Social.Active.localUser.id, "gplus", requestObject);
                }
                catch (Exception)
                {
                }
            }, null, false);
        }
    }

    /// <summary>
    /// Signs out of Google Play Games and resets the connect flag, so the next Start does not sign
    /// in on its own.
    /// </summary>
    public void GooglePlusSignOut()
    {
        PlayGamesPlatform.Instance.SignOut();
        PreferenceManager.getInstance().SetGooglePlusConnectDialogViewed(false);
        friendsDialogScript.profileTabScript.ChangeToSignInBtn();
    }

    public void GooglePlusMapHandle(object jsonObject)
    {
        RunOnMainThread(delegate()
        {
            DialogManager.GetInstance().HideAlertDialog();
        });
    }

    /// <summary>
    /// Shows the breed-completed dialog only if it is not already active, so repeated calls do not
    /// show it twice.
    /// </summary>
    public void InitBreedCompletedDialog()
    {
        if (!breedCompletedScript.gameObject.activeSelf)
        {
            breedCompletedScript.Show();
        }
    }
    
    /// <summary>
    /// Schedules one local hatch notification for the egg due soonest among eggs with at least
    /// minPeriodToSetNotification seconds left; if there is none, nothing is scheduled.
    /// </summary>
    public void ScheduleEggHatchNotification()
    {
        IList<BirdData> birdDataList = DataManager.GetInstanse().userData.cageData.birdDataList;
        int minTimeToNotify = DataManager.GetInstanse().userData.configData.minPeriodToSetNotification;
        int eggMinPeriod = 0;
        BirdData eggBirdData = null;
        for (int i = 0; i < birdDataList.Count; i++)
        {
            if (birdDataList[i].age == BirdData.egg && birdDataList[i].ageChangeTimeSeconds >= minTimeToNotify)
            {
                // A period of 0 marks "nothing found yet". Example: with a minimum of 60 and eggs
                // at 30, 300 and 120 seconds, 30 is skipped, 300 is taken first and 120 then
                // replaces it.
                if (eggMinPeriod == 0)
                {
                    eggMinPeriod = birdDataList[i].ageChangeTimeSeconds;
                    eggBirdData = birdDataList[i];
                }
                if (birdDataList[i].ageChangeTimeSeconds < eggMinPeriod)
                {
                    eggMinPeriod = birdDataList[i].ageChangeTimeSeconds;
                    eggBirdData = birdDataList[i];
                }

            }

        }

        if (eggMinPeriod > 0)
        {
            // The cage number shown is curCage + 1, and the title uses the name of the egg's
            // species from the config.
            string contentText = String.Format(StringsConstants.EGG_HATCHED_NOTIFICATION_TEXT, DataManager.GetInstanse().userData.curCage + 1);
            string contentTitle = String.Format(StringsConstants.EGG_HATCHED_NOTIFICATION_TITLE, DataManager.GetInstanse().userData.configData.specie[int.Parse(eggBirdData.specie)].name);
            NotificationManager.getInstance().ScheduleHatchNotification(eggMinPeriod, contentTitle, contentText);
        }
    }

    /// <summary>
    /// Builds every bird of the current cage as a SpineBird, whatever its isSpine flag; each bird
    /// is in its own try, so one failing bird is logged and sent without stopping the rest.
    /// </summary>
    private void InitBirdsSpine()
    {
        GameObject bird = null;
        BirdController curBirdController;

        IList<BirdData> birdDataList = DataManager.GetInstanse().userData.cageData.birdDataList;

        for (int i = 0; i < birdDataList.Count; i++)
        {
            try
            {
                bird = new GameObject("BirdObject" + birdDataList[i].birdId);
                curBirdController = bird.AddComponent<SpineBird>();
                curBirdController.birdData = birdDataList[i];
                if (curBirdController.birdData.age != BirdData.egg)
                {
                    allBirdsCheckY.Add(bird.GetComponent<BaseAnimation>());
                    string elementPath = DataManager.GetInstanse().birdPackPath + "/" + birdDataList[i].specie;

                    (curBirdController as SpineBird).Init(elementPath);
                    if ((curBirdController as SpineBird).containsErrorsInFiles)
                    {
                        if (Directory.Exists(elementPath))
                        {
                            Directory.Delete(elementPath, true);
                        }
                        DialogManager.GetInstance().ShowAlertDialog(null, StringsConstants.JSON_ERROR, StringsConstants.quit, StringsConstants.restart,
                            false, () => QuitApplication(), () => RestartGame(), null, false);
                        break;
                    }
                }
                else
                {
                    allItemsCheckY.Add(bird.GetComponent<BaseAnimation>());
                }
                BirdFactory.GetInstance().AddTrueComponent(bird, curBirdController.birdData);

                DataManager.GetInstanse().birdObjects.Add(curBirdController);
                allObjects.Add(bird.GetComponent<BaseAnimation>());

                if (curBirdController.birdData.age != BirdData.egg)
                {
                    curBirdController.initSettings();
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                HttpClientManager.getInstance().SendLog(ex);
            }
        }
    }
    /// <summary>
    /// Creates one GameObject per bird in the current cage, choosing SpineBird or AnimatedBird from
    /// the data, then adds the species component and registers the bird in the object and sort
    /// lists. An exception on one bird is logged and sent and the loop goes on.
    /// </summary>
    private void InitBirds()
    {
        GameObject bird = null;
        BirdController curBirdController;
        BirdXmlLoader xmlLoader = new BirdXmlLoader();
        IList<BirdData> birdDataList = DataManager.GetInstanse().userData.cageData.birdDataList;
        TextureAtlas atlas = null;

        for (int i = 0; i < birdDataList.Count; i++)
        {
            try
            {
                bird = new GameObject("BirdObject" + birdDataList[i].birdId);

                // Atlas birds load from the species' "pack" path, Spine birds from the species
                // folder itself.
                String elementPath = DataManager.GetInstanse().birdPackPath + "/" + birdDataList[i].specie + "/pack";

                if (birdDataList[i].isSpine)
                {
                    curBirdController = bird.AddComponent<SpineBird>();
                    elementPath = DataManager.GetInstanse().birdPackPath + "/" + birdDataList[i].specie;
                }
                else
                {
                    curBirdController = bird.AddComponent<AnimatedBird>();
                }
                curBirdController.birdData = birdDataList[i];

                if (curBirdController.birdData.age != BirdData.egg)
                {
                    if (birdDataList[i].isSpine)
                    {
                        (curBirdController as SpineBird).Init(elementPath);
                        // A Spine bird with broken files has its folder deleted so it can be
                        // fetched again, an alert offers quit or restart, and the loop stops, so
                        // the birds after it are not created.
                        if ((curBirdController as SpineBird).containsErrorsInFiles)
                        {
                            if (Directory.Exists(elementPath))
                            {
                                Directory.Delete(elementPath, true);
                            }
                            DialogManager.GetInstance().ShowAlertDialog(null, StringsConstants.JSON_ERROR, StringsConstants.quit, StringsConstants.restart,
                                false, () => QuitApplication(), () => RestartGame(), null, false);
                            break;
                        }
                    }
                    else
                    {
                        // Atlases are cached per birdId in DataManager, so several birds of the
                        // same id share one atlas; clearScene empties the cache.
                        if (!DataManager.GetInstanse().birdsTextureList.ContainsKey(birdDataList[i].birdId))
                        {
                            atlas = new TextureAtlas(elementPath);
                            DataManager.GetInstanse().birdsTextureList.Add(birdDataList[i].birdId, atlas);
                        }
                        else
                        {
                            atlas = DataManager.GetInstanse().birdsTextureList[birdDataList[i].birdId];
                        }
                        curBirdController.spriteRegions = atlas.findRegions(birdDataList[i].birdId);
                        xmlLoader.loadXml(DataManager.GetInstanse().birdXmlPath + "/" + birdDataList[i].birdId + ".xml", curBirdController);
                    }
                }
                // Eggs skip the animation loading above but still get the species component and
                // are registered like any bird.
                BirdFactory.GetInstance().AddTrueComponent(bird, curBirdController.birdData);

                DataManager.GetInstanse().birdObjects.Add(curBirdController);
                allObjects.Add(bird.GetComponent<BaseAnimation>());

                // Hatched birds are sorted as birds and get their settings set up; eggs are sorted
                // with items.
                if (curBirdController.birdData.age != BirdData.egg)
                {
                    allBirdsCheckY.Add(bird.GetComponent<BaseAnimation>());
                    curBirdController.initSettings();
                }
                else
                {
                    allItemsCheckY.Add(bird.GetComponent<BaseAnimation>());
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                HttpClientManager.getInstance().SendLog(ex);
            }
        }
    }

    /// <summary>
    /// Parses the items data XML into a fresh ItemsData on every call; InitItems keeps the first
    /// result in DataManager.
    /// </summary>
    public ItemsData GetItemsData()
    {
        ItemsData itemsData = new ItemsData();
        ItemXmlLoader itemXmlLoader = new ItemXmlLoader();
        itemXmlLoader.LoadXml(DataManager.GetInstanse().itemXmlPath + "/items_data.xml", itemsData);

        return itemsData;
    }

    /// <summary>
    /// Creates one object per item in the current cage, each in its own try so one bad item does
    /// not stop the rest, and adds the chest item in the first cage only.
    /// </summary>
    private void InitItems()
    {
        if (DataManager.GetInstanse().itemsData == null)
        {
            DataManager.GetInstanse().itemsData = GetItemsData();
        }

        GameObject item = null;
        CageData cageData = DataManager.GetInstanse().userData.cageData;
        IList<ItemData> itemDataList = cageData.itemDataList;

        for (int i = 0; i < itemDataList.Count; i++)
        {
            try
            {

                item = ItemFactory.getInstance().Create(itemDataList[i]);
                DataManager.GetInstanse().itemObjects.Add(item);
                allObjects.Add(item.GetComponent<AnimationController>());
                allItemsCheckY.Add(item.GetComponent<AnimationController>());
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                HttpClientManager.getInstance().SendLog(ex);
            }
        }
        if (cageData.index == 0)
        {
            bool isChestItemEmpty;
            // Whether the chest is empty comes from the user's data in their own cage and from the
            // cage data in a friend's cage.
            if (Global.currentViewMode == Global.ViewMode.viewModeUser)
            {
                isChestItemEmpty = DataManager.GetInstanse().userData.isChestEmpty;
            }
            else
            {
                isChestItemEmpty = cageData.isChestEmpty;
            }
            item = ItemFactory.getInstance().CreateChestItem(isChestItemEmpty);
            DataManager.GetInstanse().itemObjects.Add(item);
            allObjects.Add(item.GetComponent<AnimationController>());
            allItemsCheckY.Add(item.GetComponent<AnimationController>());
        }
    }

    public void setBackground(String backgroundId)
    {
        //remvoe all unused textures to free up memory 
        //it is important to unload unused textures before setting new background
        
        Resources.UnloadUnusedAssets();
		
        // A background counts as Spine only if the user's theme dictionary holds this id with the
        // value true; unknown ids load as a flat image.
        bool isSpine = DataManager.GetInstanse().userData.userThemeIdsDic.ContainsKey(backgroundId) && DataManager.GetInstanse().userData.userThemeIdsDic[backgroundId];
		
        // A background prepared earlier but not yet sized is thrown away, so only the newest
        // request ends up shown.
        if (newBackground != null)
        {

            Destroy(newBackground);
        }
		
        if (isSpine)
        {
            setBackgroundSpine(backgroundId);
        }
        else
        {
            setBackgroundImage(backgroundId);
        }
        newBackground.SetActive(false);         //after setting complete -> setting bg position and scale in Update method

        setBgSize = true;
    }

    public void setBackgroundImage(string backgroundId)
    {

        // Image backgrounds take the shared background size divided by 100, Spine backgrounds the
        // raw values, so SetBgSize scales each by its own measure.
        bgWidth = SpineAnimationController.BACKGROUND_WIDTH / 100f;
        bgHeight = SpineAnimationController.BACKGROUND_HEIGHT / 100f;

        GameObject bkgd = new GameObject("backGround");
        newBackground = bkgd;

        SpriteRenderer spriteRenderer = bkgd.AddComponent("SpriteRenderer") as SpriteRenderer;
        spriteRenderer.sortingOrder = 0; // 0 sorting order for backGound
        // The path is built from DataManager's current backGroundId, not from the parameter, so
        // that id must be set before this is called.
        String spritePath = DataManager.GetInstanse().backgroundPath + "/" + DataManager.GetInstanse().backGroundId + ".png";
        try
        {
            // A background texture that is not loaded yet only logs an error, and the new
            // background stays without a sprite.
            Texture2D theTexture = DataLoader.getInstance().textures[spritePath];
            spriteRenderer.sprite = Sprite.Create(theTexture, new Rect(0, 0, theTexture.width, theTexture.height), new Vector2(0.5f, 0.5f));
        }
        catch (KeyNotFoundException ex)
        {
            Debug.LogError(ex.Message);
        }
    }

    /// <summary>
    /// Runs one frame after setBackground through Update: it swaps in the new background, stretches
    /// it to fill the camera, builds the floor collider and its outline, then repositions every
    /// item, egg and fish and sets the bubble ranges.
    /// </summary>
    private void SetBgSize()
    {
        if (DataManager.GetInstanse().background != null)
            Destroy(DataManager.GetInstanse().background);

        newBackground.SetActive(true);
        DataManager.GetInstanse().background = newBackground;

        // Scale is camera size over background size. Example: orthographic size 5 on a 1920 by
        // 1080 screen gives a camera 10 high and about 17.78 wide; a background 20 by 10 would be
        // scaled to about 0.89 by 1.
        float cameraHeight = Camera.main.orthographicSize * 2;

        float cameraWidth = cameraHeight / Screen.height * Screen.width;
        DataManager.GetInstanse().background.transform.localScale = new Vector2(cameraWidth / bgWidth, cameraHeight / bgHeight);

        SpineAnimationController spineController = newBackground.GetComponent<SpineAnimationController>();
        Collider2D bottomCollider = null;
        if (spineController != null)
        {
            // For a Spine background the floor comes from bounding-box attachments in the "bounds"
            // slot of any skin; if more than one is found, the last one becomes the floor
            // collider.
            string slotName = "bounds";
            int slotIndex = spineController.playerAnim.skeleton.FindSlotIndex(slotName);

            List<string> collectedAttachmentsNames = new List<string>();
            foreach (Skin skin in spineController.playerAnim.skeleton.data.skins)
            {
                collectedAttachmentsNames.Clear();
                skin.FindNamesForSlot(slotIndex, collectedAttachmentsNames);
                for (int i = 0; i < collectedAttachmentsNames.Count; i++)
                {
                    string placeholderName = collectedAttachmentsNames[i];
                    Attachment attachment = skin.GetAttachment(slotIndex, placeholderName);
                    if (attachment is BoundingBoxAttachment)
                    {
                        bottomCollider = SkeletonUtility.AddBoundingBoxAsComponent((BoundingBoxAttachment)attachment, newBackground);
                    }
                }
            }
        }
        if (bottomCollider != null)
        {
            PolygonCollider2D backInsideCollider = (PolygonCollider2D)bottomCollider;
            bottomColliderMaxY = backInsideCollider.points[0].y;
            bottomColliderMinY = backInsideCollider.points[0].y;

            // Scans the polygon's points for the lowest and highest y, still in local units; the
            // scaling follows after both branches.
            for (int i = 1; i < backInsideCollider.points.Length; i++)
            {
                if (backInsideCollider.points[i].y > bottomColliderMaxY)
                {
                    bottomColliderMaxY = backInsideCollider.points[i].y;
                }
                else if (backInsideCollider.points[i].y < bottomColliderMinY)
                {
                    bottomColliderMinY = backInsideCollider.points[i].y;
                }
            }

            // The outline is stored in world scale for GetXByYInCollider.
            bgBottomColliderPoints = new Vector2[backInsideCollider.points.Length];
            for (int i = 0; i < backInsideCollider.points.Length; i++)
            {
                bgBottomColliderPoints[i] = new Vector2(
                    backInsideCollider.points[i].x * newBackground.transform.localScale.x,
                    backInsideCollider.points[i].y * newBackground.transform.localScale.y);
            }
        }
        else
        {
            // Without a Spine outline the floor is a box across the full background width covering
            // its bottom 5/16. Example: a background 10 high gives a box 3.125 high centred at y
            // -3.4375.
            BoxCollider2D backInsideCollider = newBackground.AddComponent<BoxCollider2D>();
            Vector2 bgDimensions = new Vector2(newBackground.renderer.bounds.size.x / newBackground.transform.localScale.x,
                newBackground.renderer.bounds.size.y / newBackground.transform.localScale.y);
            backInsideCollider.size = new Vector2(bgDimensions.x, bgDimensions.y * 5f / 16f);
            backInsideCollider.center = new Vector2(0, -bgDimensions.y / 2 + backInsideCollider.size.y / 2);

            bgBottomColliderPoints = new Vector2[4];

            // The box's four corners, scaled to world size, go into the outline from bottom-left,
            // up to top-left, across to top-right and down to bottom-right.
            float top = backInsideCollider.center.y * newBackground.transform.localScale.y + backInsideCollider.size.y * newBackground.transform.localScale.y / 2;
            float bottom = backInsideCollider.center.y * newBackground.transform.localScale.y - backInsideCollider.size.y * newBackground.transform.localScale.y / 2;

            float left = -backInsideCollider.size.x * newBackground.transform.localScale.x / 2;
            float right = backInsideCollider.size.x * newBackground.transform.localScale.x / 2;
            bgBottomColliderPoints[0] = new Vector2(left, bottom);
            bgBottomColliderPoints[1] = new Vector2(left, top);
            bgBottomColliderPoints[2] = new Vector2(right, top);
            bgBottomColliderPoints[3] = new Vector2(right, bottom);

            bottomCollider = backInsideCollider;

            bottomColliderMinY = backInsideCollider.center.y - backInsideCollider.size.y / 2;
            bottomColliderMaxY = backInsideCollider.center.y + backInsideCollider.size.y / 2;
        }
        // Both floor bounds are multiplied into world scale here, once for either branch.
        bottomColliderMaxY *= newBackground.transform.localScale.y;
        bottomColliderMinY *= newBackground.transform.localScale.y;
        bgBottomCollider = bottomCollider;

        // Positions of items, eggs and fish depend on the floor just built, so they are set again
        // after every background change.
        for (int i = 0; i < DataManager.GetInstanse().itemObjects.Count; i++)
        {
            ItemController item = DataManager.GetInstanse().itemObjects[i].GetComponent<ItemController>();
            item.InitItemPosition();
        }
        
        for (int i = 0; i < DataManager.GetInstanse().birdObjects.Count; i++)
        {
            SpineEggBird eggBird = DataManager.GetInstanse().birdObjects[i].getGameObject().GetComponent<SpineEggBird>();
            if (eggBird != null)
            {
                eggBird.InitEggPosition();
            }
            else
            {
                FishAI fishAi = DataManager.GetInstanse().birdObjects[i].getGameObject().GetComponent<FishAI>();    
                fishAi.InitAI();    
                fishAi.ChangePosition();    
            }
        }
        // Bubbles spawn between the bottom screen edge and just below the floor's top (0.15 under
        // it), with z taken from GetBubbleZByY for both ends and clamped to -8 to 25.
        sceneBubbleMinMaxYPosition = new Vector2(Util.GetWorldPositionOnPlane(Vector2.zero, 0).y, bottomColliderMaxY - 0.15f);
        sceneBubbleMinMaxZPosition = new Vector2(GetBubbleZByY(sceneBubbleMinMaxYPosition.x, zMaxLimit, zMinLimit), 
            GetBubbleZByY(sceneBubbleMinMaxYPosition.y, zMaxLimit, zMinLimit));

        ChangeSceneBubblesPosition();
        setBgSize = false;
    }

    /// <summary>
    /// Builds a Spine background from the current backgroundPath; if its files fail to load, the
    /// folder is deleted so it can be downloaded again and the quit or restart alert is shown.
    /// </summary>
    public void setBackgroundSpine(String backgroundId)
    {
        bgWidth = SpineAnimationController.BACKGROUND_WIDTH;
        bgHeight = SpineAnimationController.BACKGROUND_HEIGHT;

        newBackground = new GameObject("background");
        SpineAnimationController spineController = newBackground.AddComponent<SpineAnimationController>();
        try
        {
            spineController.Init(DataManager.GetInstanse().backgroundPath);
        }
        catch (Exception)
        {
            if (Directory.Exists(DataManager.GetInstanse().backgroundPath))
            {
                Directory.Delete(DataManager.GetInstanse().backgroundPath, true);
            }
            DialogManager.GetInstance().ShowAlertDialog(null, StringsConstants.JSON_ERROR, StringsConstants.quit, StringsConstants.restart,
                false, () => QuitApplication(), () => RestartGame(), null, false);
            return;
        }

        // The background always plays its "animation" animation and sorts at 0, under everything
        // else.
        spineController.playerAnim.AnimationName = "animation";

        spineController.renderer.sortingOrder = 0; // 0 sorting order for backGound
    }

    /// <summary>
    /// Returns the first item whose itemId equals the gift box id, or null if the cage has none.
    /// </summary>
    public ItemController GetGiftBoxItem()
    {
        ItemController itemController;
        for (int i = 0; i < DataManager.GetInstanse().itemObjects.Count; i++)
        {
            itemController = DataManager.GetInstanse().itemObjects[i].GetComponent<ItemController>();
            if (Constants.GIFT_BOX_ID.Equals(itemController.itemData.itemId))
            {
                return itemController;
            }
        }
        return null;
    }

    /**
     * finds random  item for birds from cage
     * */
    public ItemController getRandomStick(ItemController excludeItemActor = null)
    {
        IList<ItemController> itemList = new List<ItemController>();
        for (int i = 0; i < DataManager.GetInstanse().itemObjects.Count; i++)
        {
            itemList.Add(DataManager.GetInstanse().itemObjects[i].GetComponent<ItemController>());
        }
        IList<int> correctItemIndexList = new List<int>();
        for (int i = 0; i < itemList.Count; i++)
        {
            if (itemList[i].itemData.isStandable)
            {
                if (excludeItemActor == null || itemList[i] != excludeItemActor)
                {
                    correctItemIndexList.Add(i);
                }
            }
        }
        // Returns null when no standable item is left after the exclusion; otherwise picks one
        // uniformly.
        if (correctItemIndexList.Count == 0)
        {
            return null;
        }

        int rndIndex = UnityEngine.Random.Range(0, correctItemIndexList.Count);
        return itemList[correctItemIndexList[rndIndex]];
    }

    /// <summary>
    /// Like getRandomStick but limited to feeders, and only those whose fullness is not exactly 0,
    /// so birds are not sent to empty feeders.
    /// </summary>
    public ItemController getRandomFeeder(ItemController excludeItemActor = null)
    {
        IList<ItemController> itemList = new List<ItemController>();
        for (int i = 0; i < DataManager.GetInstanse().itemObjects.Count; i++)
        {
            itemList.Add(DataManager.GetInstanse().itemObjects[i].GetComponent<ItemController>());
        }
        IList<int> correctItemIndexList = new List<int>();
        for (int i = 0; i < itemList.Count; i++)
        {
            if (itemList[i].itemData.isFeed)
            {
                if (excludeItemActor == null || itemList[i] != excludeItemActor)
                {
                    if (DataManager.GetInstanse().itemObjects[i].GetComponent<FeederItem>().itemData.currentFullness != 0f)
                    {
                        correctItemIndexList.Add(i);
                    }
                }
            }
        }
        if (correctItemIndexList.Count == 0)
        {
            return null;
        }


        int rndIndex = UnityEngine.Random.Range(0, correctItemIndexList.Count);
        return itemList[correctItemIndexList[rndIndex]];
    }

    /// <summary>
    /// Picks a random bird house other than excludeItem, or null if there is none.
    /// </summary>
    public ItemController GetRandomBirdHouseForFlyingBirds(ItemController excludeItem = null)
    {
        IList<ItemController> itemList = new List<ItemController>();
        ItemController itemController = null;
        for (int i = 0; i < DataManager.GetInstanse().itemObjects.Count; i++)
        {
            itemController = DataManager.GetInstanse().itemObjects[i].GetComponent<ItemController>();
            if (itemController.itemData.isBirdHouse)
            {
                if (excludeItem == null || itemController != excludeItem)
                {
                    itemList.Add(itemController);
                }
            }
        }
        if (itemList.Count == 0)
        {
            return null;
        }
        return itemList[UnityEngine.Random.Range(0, itemList.Count)];
    }

    private static readonly string fingerImgName = "fingerImg";
    private static readonly string spongeImgName = "spongeImg";
    private static readonly string feederImgName = "feederImg";
    private static readonly string decorImgName = "decorImg";
    private static readonly string fishImgName = "fishImg";
    /// <summary>
    /// Outer clamp for bubble depth, used by SetBgSize; the near and far limits are public for
    /// other classes.
    /// </summary>
    public static readonly float zMaxLimit = 25;
    public static readonly float zMinLimit = -8;
    public static readonly float zMaxNearLimit = 3;
    public static readonly float zMinFarLimit = 1;

    /// <summary>
    /// Each frame fades the main view panel, runs the one-time start-up steps and completes a
    /// pending background resize; exceptions are caught so one bad frame does not stop the scene.
    /// </summary>
    public override void Update()
    {
        try
        {
            base.Update();

            // The panel's alpha moves by 4 per second, so a full fade in or out takes about a
            // quarter of a second.
            if (hideMainViewFlag)
            {
                if (mainViewPanel.GetComponent<UIPanel>().alpha > 0)
                    mainViewPanel.GetComponent<UIPanel>().alpha -= 4 * Time.deltaTime;
            }
            else if (showMainViewFlag)
            {
                if (mainViewPanel.GetComponent<UIPanel>().alpha < 1)
                    mainViewPanel.GetComponent<UIPanel>().alpha += 4 * Time.deltaTime;
            }

            if (firstUpdate)
            {
                firstUpdate = false;
                // On the first frame an unseen tutorial starts unless an alert is already open; it
                // is marked as passed straight away and the shop button stays disabled for the
                // rest of the scene.
                if (!PreferenceManager.getInstance().IsTutorialPassed() && !alertDialogScript.IsOpen)
                {
                    goalButton.AddComponent<GoalBtnScript>();
                    goalButton.SetActive(false);
                    tutorialDialogScript.Show(true);
                    PreferenceManager.getInstance().SetTutorialPassed(true);
                    enableShopBtn = false;
                }
                DisableShopBtn();

                GoalManager.getInstance().GetCurrentGoals(true);
            }

            if (setBgSize)
            {
                RunOnMainThread(SetBgSize);
            }
        }
        catch (Exception ex)
        {
            // Only the first exception of a scene run is sent through SendLog, while every one is
            // still logged locally, so an error that repeats each frame does not flood the server.
            if (!isLogSent)
            {
                HttpClientManager.getInstance().SendLog(ex);
                isLogSent = true;
            }
            Debug.LogException(ex);
        }

    }

    /// <summary>
    /// Sends every bird resting on the given item to a new position; copyList is filled alongside
    /// but not read further.
    /// </summary>
    public void flyFromItem(ItemController itemController)
    {
        IList<BirdController> birdsList = DataManager.GetInstanse().birdObjects;
        IList<BirdController> copyList = new List<BirdController>();
        for (int i = 0; i < birdsList.Count; i++)
        {
            copyList.Add(birdsList[i]);
            if (copyList[i].interactingItem == itemController)
            {
                FishAI fishAI = birdsList[i].getGameObject().GetComponent<FishAI>();
                fishAI.ChangePosition();
            }
        }
    }

    /// <summary>
    /// Same as flyFromItem but leaves the given bird on the item, matching birds by userBirdId; the
    /// bird's controller is looked up as AnimatedBird and then as SpineBird.
    /// </summary>
    public void FlyFromItem(ItemController itemController, GameObject excludeBird)
    {
        IList<BirdController> birdsList = DataManager.GetInstanse().birdObjects;
        BirdController excludeBirdGameObject = excludeBird.GetComponent<AnimatedBird>();
        if (excludeBirdGameObject == null)
        {
            excludeBirdGameObject = excludeBird.GetComponent<SpineBird>();
        }
        BirdController curBird = null;
        for (int i = 0; i < birdsList.Count; i++)
        {
            curBird = birdsList[i];
            if (curBird.interactingItem == itemController && curBird.birdData.userBirdId != excludeBirdGameObject.birdData.userBirdId)
            {
                FishAI fishAI = birdsList[i].getGameObject().GetComponent<FishAI>();
                fishAI.ChangePosition();
            }
        }
    }

    /// <summary>
    /// Destroys every loaded texture and empties the loader's texture cache, so later loads start
    /// from nothing.
    /// </summary>
    private void ClearTextures()
    {

        Dictionary<string, Texture2D> textureBank = DataLoader.getInstance().textures;
        foreach (var value in textureBank)
        {
            Destroy(value.Value);
        }
        textureBank.Clear();
    }

    /// <summary>
    /// Destroys the first material of each cached array and empties the cache.
    /// </summary>
    private void ClearMaterials()
    {

        Dictionary<string, Material[]> materialBank = DataLoader.getInstance().allMaterials;
        foreach (var value in materialBank)
        {
            Destroy(value.Value[0]);
        }
        materialBank.Clear();
    }

    /**
     * clearing all scene objects except of root game object and standard sceneObjects(ui, createDialog, etc)
     * */

    public void clearScene()
    {
        IList<BirdController> fishObjects = DataManager.GetInstanse().birdObjects;
        for (int i = 0; i < fishObjects.Count; i++)
        {
            // FishAI is disposed before its object is destroyed.
            FishAI fishAI = fishObjects[i].getGameObject().GetComponent<FishAI>();
            if (fishAI != null)
            {
                fishAI.Dispose();
            }
            Destroy(fishObjects[i].getGameObject());
        }

        IList<GameObject> itemObjects = DataManager.GetInstanse().itemObjects;
        BirdHouseItem tmpBirdHouseItem;
        for (int i = 0; i < itemObjects.Count; i++)
        {
            tmpBirdHouseItem = itemObjects[i].GetComponent<BirdHouseItem>();
            if (tmpBirdHouseItem != null)
            {
                // Each bird house's eyes have timers in the updateable list; these are removed
                // before the eyes are destroyed so the timers are not kept running.
                for (int j = 0; j < tmpBirdHouseItem.birdHouseEyes.Count; j++)
                {
                    RemoveUpdateable(tmpBirdHouseItem.birdHouseEyes[j].GetComponent<BirdHouseItemEyes>().timer);
                    Destroy(tmpBirdHouseItem.birdHouseEyes[j]);
                }
            }
            Destroy(itemObjects[i]);
        }

        for (int i = 0; i < foodList.Count; i++)
        {
            Destroy(foodList[i]);
        }

        foodList.Clear();

        for (int i = 0; i < DataManager.GetInstanse().dirts.Count; i++)
        {
            Destroy(DataManager.GetInstanse().dirts[i]);
        }
        DataManager.GetInstanse().dirts.Clear();
        fishObjects.Clear();
        itemObjects.Clear();
        allObjects.Clear();
        allBirdsCheckY.Clear();
        allItemsCheckY.Clear();
        if (DataManager.GetInstanse().background != null)
        {

            Destroy(DataManager.GetInstanse().background);
            DataManager.GetInstanse().background = null;
        }

        // Texture and material caches are cleared after every object that used them is gone, then
        // unused assets are unloaded and a garbage collection is forced.
        ClearTextures();
        ClearMaterials();

        DataManager.GetInstanse().birdsTextureList.Clear();
        DataManager.GetInstanse().itemsTextureList.Clear();

        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    public void DisableUserElixirs()
    {
        if (userElixirsList.Count > 0)
        {
            for (int i = 0; i < userElixirsList.Count; i++)
            {
                Destroy(userElixirsList[i]);
            }
        }
    }
    public void EnableUserElixirs()
    {
        if (userElixirsList.Count > 0)
        {
            for (int i = 0; i < userElixirsList.Count; i++)
            {
                userElixirsList[i].renderer.enabled = true;
                userElixirsList[i].GetComponent<BoxCollider>().enabled = true;
            }
        }
    }

    public void DestroyFriendElixirs()
    {
        if (friendsElixirsList.Count > 0)
        {
            for (int i = 0; i < friendsElixirsList.Count; i++)
            {
                Destroy(friendsElixirsList[i]);
            }
        }
    }
    public void EnableFriendElixirs()
    {
        if (friendsElixirsList.Count > 0)
        {
            for (int i = 0; i < friendsElixirsList.Count; i++)
            {
                friendsElixirsList[i].renderer.enabled = true;
                friendsElixirsList[i].GetComponent<BoxCollider>().enabled = true;
            }
        }
    }
	
	/**
	 * Callback for data loading. (setRunnable method inside).
	 * */
    public void DataLoadingSuccess()
    {
        // Whatever cage was loaded, own or friend's, becomes userData.cageData, and the HTTP
        // client's owner and cage ids are set to it before initCage builds the scene from it.
        DataManager.GetInstanse().userData.cageData = cageSetRunnableCageData;
        HttpClientManager.getInstance().cageOwnerId = cageSetRunnableCageData.userId;
        HttpClientManager.getInstance().syncUserCageId = cageSetRunnableCageData.userCageId;
        initCage(true);
        DialogManager.GetInstance().HideLoadingBlackScreen();

        OptimalSpineManager.GetInstance().UpdateObjects();
        // In a friend's cage the shop button turns into a home button and breeding, bird list,
        // clan, offer and news buttons are hidden.
        if (Global.currentViewMode == Global.ViewMode.viewModeFriend)
        {
            friendNameObject.SetActive(true);
            friendName.text = cageSetRunnableFriendData.FirstName;
            // The click handlers are cleared before one is added, so repeated cage switches do not
            // stack several handlers on the shop button.
            shopBtn.onClick.Clear();
            shopBtn.normalSprite = "homeBtn";
            shopBtn.pressedSprite = "homeBtnPressed";

            EventDelegate.Add(shopBtn.onClick, delegate ()
            {
                HomeBtnPressed();
            });

            breedLabBtn.SetActive(false);
            birdButton.gameObject.SetActive(false);
            clanDialogBtn.SetActive(false);
            specialOfferBtn.gameObject.SetActive(false);
            if (newsBtn != null)
            {
                newsBtn.gameObject.SetActive(false);
            }
            DestroyFriendElixirs();
            DisableUserElixirs();
        }
        else
        {
            // In the user's own cage the shop button opens the shop again and the hidden buttons
            // come back; the offer button only if an offer still exists.
            BreedLabDialog.UpdateObjects();
            birdListDialog.UpdateObjects();
            friendNameObject.SetActive(false);
            shopBtn.onClick.Clear();
            shopBtn.normalSprite = "shopBtn";
            shopBtn.pressedSprite = "shopBtn";
            shopBtn.pressed = pressedButtonsColor;
            EventDelegate.Add(shopBtn.onClick, delegate ()
            {
                ShopDialogScript.Show();
            });

            breedLabBtn.SetActive(true);
            birdButton.gameObject.SetActive(true);
            clanDialogBtn.SetActive(true);
            if (newsBtn != null)
            {
                newsBtn.gameObject.SetActive(true);
            }
            if (SpecialOfferManager.GetInstance().OfferExists())
            {
                specialOfferBtn.gameObject.SetActive(true);
            }
            DestroyFriendElixirs();
        }
        RunOnMainThread(setCageName);

        BlockButtonsByLevel();

        int shopVersion = PreferenceManager.getInstance().GetShopItemsVersion();

        // The shop marker is hidden when the cached shop JSON exists and its version matches the
        // config; otherwise it is shown in the user's own cage from the featured level on.
        if (File.Exists(ShopDataManager.PATH_JSON_CACHE) && shopVersion == DataManager.GetInstanse().userData.configData.shopItemsVersion)
        {
            shopInfoSprite.gameObject.SetActive(false);
            ShopDialogScript.featuredIcon.gameObject.SetActive(false);
        }
        else if (Global.currentViewMode != Global.ViewMode.viewModeFriend && DataManager.GetInstanse().userData.level >= Constants.FEATURED_BUTTON_LEVEL)
        {
            shopInfoSprite.gameObject.SetActive(true);
            ShopDialogScript.featuredIcon.gameObject.SetActive(true);
        }

    }

	/**
	 * Button home pressed handler. Returns user from friend cage to own player cage.
	 * */
    public void HomeBtnPressed()
    {
        DialogManager.GetInstance().ShowLoadingBlackScreen();
        DataManager.GetInstanse().userData.curCage = 0;
        this.setCage(null, DataManager.GetInstanse().userData.cages[0].userCageId);
    }

    /// <summary>
    /// Rebuilds the scene for one of the user's own cages: clears the old one, switches to user
    /// view and to the chosen cage and theme, leaves item mode, then loads resources if needed
    /// before DataLoadingSuccess.
    /// </summary>
    public void userCageSetRunnable()
    {

        this.clearScene();
        Global.currentViewMode = Global.ViewMode.viewModeUser;

        DataManager.GetInstanse().userData.setCurCageByCageId(cageSetRunnableCageData.userCageId);
        DataManager.GetInstanse().userData.currentTheme = cageSetRunnableCageData.themeId;
        // Item mode is swapped for the hand tool so a new cage does not open in drag mode.
        if (itemToggle.value == true)
        {
            onHandChange();
        }

        // Cages whose resources are already loaded skip the loader and go straight to
        // DataLoadingSuccess.
        if (!cageSetRunnableCageData.isResLoaded)
        {
            DataLoader.getInstance().scene = this;
            DataLoader.getInstance().loadCageResourcesAsync(cageSetRunnableCageData, DataLoadingSuccess);
        }
        else
        {
            DataLoadingSuccess();
        }
    }

    /// <summary>
    /// Rebuilds the scene for a friend's cage; the resources are always loaded again, and bird or
    /// item mode falls back to the hand tool because both are refused in a friend's cage.
    /// </summary>
    public void friendCagesSetRunnable()
    {
        this.clearScene();
        Global.currentViewMode = Global.ViewMode.viewModeFriend;

        HttpClientManager.getInstance().syncUserCageId = cageSetRunnableCageData.userCageId;
        DataLoader.getInstance().scene = this;
        DataLoader.getInstance().loadCageResourcesAsync(cageSetRunnableCageData, DataLoadingSuccess);
        if (itemToggle.value == true || birdToggle.value == true)
        {
            onHandChange();
        }
    }

    /// <summary>
    /// Fills the requested own cage with the server's answer, then queues registering its claim
    /// timer and rebuilding the scene on the main thread, in that order.
    /// </summary>
    public void getCageInfoSuccess(object jsonObject)
    {
        cageSetRunnableCageData = DataManager.GetInstanse().userData.getCageDataByUserCageId(cageSetUserCageId);
        cageSetRunnableCageData.init((IDictionary)jsonObject);

        RunOnMainThread(delegate()
        {
            AddUpdateable(cageSetRunnableCageData.claimTimer);
        });
        RunOnMainThread(userCageSetRunnable);
    }

    /// <summary>
    /// Runs on the main thread after a switch so the labels show the cage that was just loaded.
    /// </summary>
    public void setCageName()
    {
        cageNameLabel.text = cageSetRunnableCageData.name;
        birdCountLabel.text = (cageSetRunnableCageData.birdDataList).Count.ToString();
    }

    /// <summary>
    /// Entry point for switching cages. Any pending sync goes out first; then the target is the
    /// current own cage, another own cage fetched from the server, or a friend's cage, fetched from
    /// the server when its data is missing. Each path ends in userCageSetRunnable or
    /// friendCagesSetRunnable.
    /// </summary>
    public void setCage(FriendData friendData, string userCageId)
    {
        this.cageSetRunnableFriendData = friendData;
        this.userCageId = userCageId;

        if (!fillingCageFirstTime)
        {
            callSyncCage();
        }

        // A null friend or the user's own id means one of the user's cages; a null cage id then
        // means the current cage.
        if (friendData == null || friendData.Id.Equals(DataManager.GetInstanse().userData.id))
        {
            if (userCageId == null || userCageId.Equals(DataManager.GetInstanse().GetUserCurCage()))
            {
                cageSetRunnableCageData = DataManager.GetInstanse().GetUserCurCage();
                RunOnMainThread(userCageSetRunnable);
            }
            else
            {
                // Another own cage is fetched by id; getCageInfoSuccess continues the switch when
                // the data arrives.
                CageData userCage = DataManager.GetInstanse().userData.getCageDataByUserCageId(userCageId);
                DialogManager.GetInstance().ShowLoadingBlackScreen();
                cageSetUserCageId = userCageId;
                HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject();
                requestObject.onSuccess += getCageInfoSuccess;
                HttpClientManager.getInstance().syncUserCageId = userCageId;
                HttpClientManager.getInstance().getCageInfo(requestObject);
            }
        }
        else
        {
            DataManager.GetInstanse().userData.currentFriend = friendData;
            // A friend without cage data needs their cages fetched first;
            // getFriendCageInfoSuccess1 then chooses the cage.
            if (friendData.Cages == null)
            { //no data for friends cages
                DialogManager.GetInstance().ShowLoadingBlackScreen();
                HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject();
                requestObject.onSuccess += getFriendCageInfoSuccess1;
                HttpClientManager.getInstance().cageOwnerId = friendData.Id;
                HttpClientManager.getInstance().syncUserCageId = userCageId;
                HttpClientManager.getInstance().getCageInfo(requestObject);
            }
            else
            {

                cageSetRunnableCageData = friendData.GetCageDataByUserCageId(userCageId);
                // A friend cage that is already loaded switches at once; one that is not is
                // fetched and filled by getFriendCageInfoSuccess2.
                if (cageSetRunnableCageData.isLoaded)
                {
                    DialogManager.GetInstance().ShowLoadingBlackScreen();
                    HttpClientManager.getInstance().cageOwnerId = friendData.Id;
                    HttpClientManager.getInstance().syncUserCageId = userCageId;

                    RunOnMainThread(this.friendCagesSetRunnable);
                    cageNameLabel.text = cageSetRunnableCageData.name;
                    birdCountLabel.text = (cageSetRunnableCageData.birdDataList).Count.ToString();
                }
                else
                {//has no data for selected cage
                    DialogManager.GetInstance().ShowLoadingBlackScreen();
                    HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject();
                    requestObject.onSuccess += getFriendCageInfoSuccess2;
                    HttpClientManager.getInstance().cageOwnerId = friendData.Id;
                    HttpClientManager.getInstance().syncUserCageId = userCageId;
                    HttpClientManager.getInstance().getCageInfo(requestObject);
                }
            }
        }
    }

    public void getFriendCageInfoSuccess1(object jsonObject)
    {
        // Stores all of the friend's cages, then picks the requested one, or the friend's first
        // cage when no id was given.
        cageSetRunnableFriendData.SetCages((IDictionary)jsonObject);
        //fill data for all friendcages and call parent callback
        if (userCageId == null)
        {
            cageSetRunnableCageData = cageSetRunnableFriendData.GetCageDataByUserCageId(cageSetRunnableFriendData.Cages[0].userCageId);
        }
        else
        {
            cageSetRunnableCageData = cageSetRunnableFriendData.GetCageDataByUserCageId(userCageId);
        }

        RunOnMainThread(this.friendCagesSetRunnable);
    }

    public void getFriendCageInfoSuccess2(object jsonObject)
    {
        // Fills the chosen friend cage with the fetched data and rebuilds the scene on the main
        // thread.
        cageSetRunnableCageData.init((IDictionary)jsonObject);
        RunOnMainThread(this.friendCagesSetRunnable);
    }

    /// <summary>
    /// Linear search by userItemId; returns null if no item matches.
    /// </summary>
    public ItemController GetItemById(string userItemId)
    {
        ItemController itemController = null;
        for (int i = 0; i < DataManager.GetInstanse().itemObjects.Count; i++)
        {
            itemController = DataManager.GetInstanse().itemObjects[i].GetComponent<ItemController>();
            if (itemController.itemData.userItemId.Equals(userItemId))
            {
                return itemController;
            }
        }
        return null;
    }

    public int GetStandableItemCount()
    {
        int count = 0;
        ItemController itemController = null;
        for (int i = 0; i < DataManager.GetInstanse().itemObjects.Count; i++)
        {
            itemController = DataManager.GetInstanse().itemObjects[i].GetComponent<ItemController>();
            if (itemController.itemData.isStandable)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Asks the server to set the theme; on success the background path and id are set and the
    /// files are downloaded, and BgDownloadComplete shows the new background. A failed request
    /// shows the quit or restart alert.
    /// </summary>
    public void SetCurentTheme(ShopItemData itmData)
    {

        HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject();
        requestObject.onSuccess += delegate (object response)
        {

            // Folder creation, downloads and background changes go through the main thread; the
            // theme id, cage theme and goal update after this block run in the callback itself.
            RunOnMainThread(delegate ()
            {
                DataManager.GetInstanse().backgroundPath = UnityEngine.Application.persistentDataPath + "/backgrounds/" + itmData.ItemId;

                if (!Directory.Exists(DataManager.GetInstanse().backgroundPath))
                {
                    Directory.CreateDirectory(DataManager.GetInstanse().backgroundPath);
                }
                if (!DataManager.GetInstanse().userData.userThemeIdsDic.ContainsKey(itmData.ItemId))
                {
                    DataManager.GetInstanse().userData.userThemeIdsDic.Add(itmData.ItemId, itmData.isSpine);
                }

                DataManager.GetInstanse().backGroundId = itmData.ItemId;

                // For a Spine theme the server names the zip folder and its images; backGroundId
                // and the path switch to that name, overriding the shop item id set just before.
                if (itmData.isSpine)
                {
                    IDictionary responseData = (IDictionary)response;
                    IDictionary bResources = (IDictionary)responseData["background_resources"];

                    String url = bResources["url"].ToString();
                    util.Global.themeURL = url;
                    IDictionary background = (IDictionary)bResources["back"];

                    string zipName = background["name"].ToString();
                    DataManager.GetInstanse().backGroundId = zipName;

                    DataManager.GetInstanse().backgroundPath = UnityEngine.Application.persistentDataPath + "/backgrounds/" + zipName;
                    string downloadTo = DataManager.GetInstanse().backgroundPath;

                    if (!Directory.Exists(downloadTo))
                    {
                        Directory.CreateDirectory(downloadTo);
                    }

                    List<object> imagesList = (List<object>)background["images"];
                    string imgName;

                    // All images download into the same folder; only the last download gets a
                    // completion callback, so BgDownloadComplete runs once, when that last file is
                    // in.
                    for (int i = 0; i < imagesList.Count; i++)
                    {
                        imgName = url + imagesList[i].ToString();
                        DataLoader.getInstance().downloadDataURL.Add(imgName);
                        if (i != imagesList.Count - 1)
                        {
                            HttpClientManager.getInstance().Download(imgName, downloadTo, true);
                        }
                        else
                        {
                            HttpClientManager.getInstance().Download(imgName, downloadTo, true, delegate (string id)
                            {
                                BgDownloadComplete(itmData.ItemId);
                            });
                        }
                    }
                }
                else
                {
                    // A flat theme is one PNG named after the item id, under the themes URL stored
                    // from an earlier Spine response.
                    String bgUrl = util.Global.themeURL + "backgrounds/" + itmData.ItemId + "/" + itmData.ItemId + ".png";

                    HttpClientManager.getInstance().Download(bgUrl, DataManager.GetInstanse().backgroundPath, true, delegate (string id)
                    {
                        BgDownloadComplete(itmData.ItemId);
                    });

                    DataLoader.getInstance().downloadDataURL.Add(bgUrl);
                }

                DataLoader.getInstance().downloadDataPath.Add(DataManager.GetInstanse().backgroundPath);
            });

            DataManager.GetInstanse().userData.currentTheme = itmData.ItemId;
            DataManager.GetInstanse().GetUserCurCage().themeId = DataManager.GetInstanse().userData.currentTheme;

            GoalManager.getInstance().HandleGoal((int)GoalManager.TASK_TYPES.BUY_ANY, itmData.SalePrice);

        };
        requestObject.onError += delegate (String errorMessage)
        {
            Debug.Log("ERRRRROR THEME: " + errorMessage);
            RunOnMainThread(delegate ()
            {
                DialogManager.GetInstance().ShowAlertDialog(null, StringsConstants.JSON_ERROR, StringsConstants.quit, StringsConstants.restart,
                    false, () => QuitApplication(), () => RestartGame(), null, false);
            });
        };
        HttpClientManager.getInstance().SetTheme(itmData.ItemId, requestObject);
    }

    /// <summary>
    /// Closes the loading screen and any open shop dialogs, then shows the downloaded background.
    /// </summary>
    public void BgDownloadComplete(string backgroundId)
    {
        DialogManager.GetInstance().HideLoadingScreen();

        if (itemBuyDialogScript.IsOpen)
        {
            itemBuyDialogScript.Hide();
        }
        if (ShopDialogScript.IsOpen)
        {
            ShopDialogScript.Hide();
        }

        setBackground(backgroundId);
    }

    /// <summary>
    /// Removes the first bird with this id from the breed lab, the scene and the bird list, then
    /// refreshes the list's gender count and empty label.
    /// </summary>
    public void RemoveBirdById(object userBirdId)
    {
        DialogManager.GetInstance().HideLoadingScreen();
        BirdController birdController = null;
        for (int i = 0; i < DataManager.GetInstanse().birdObjects.Count; i++)
        {
            birdController = DataManager.GetInstanse().birdObjects[i];
            if (birdController.birdData.userBirdId.Equals(userBirdId))
            {
                breedLabScript.RemoveItem(birdController);
                RemoveBird(DataManager.GetInstanse().birdObjects[i]);
                if (birdListDialog != null)
                {
                    birdListDialog.SetGenderCount();
                    birdListDialog.SetNoBirdsLabel();
                }
                break;
            }
        }
    }

    public void removeItemById(object userItemId)
    {
        ItemController itemController = null;
        for (int i = 0; i < DataManager.GetInstanse().itemObjects.Count; i++)
        {
            itemController = DataManager.GetInstanse().itemObjects[i].GetComponent<ItemController>();
            if (itemController.itemData.userItemId.Equals(userItemId))
            {
                RemoveItem(DataManager.GetInstanse().itemObjects[i]);
            }
        }
    }

    public GameObject getBirdById(string userBirdId)
    {
        for (int i = 0; i < DataManager.GetInstanse().birdObjects.Count; i++)
        {
            BirdController birdController = DataManager.GetInstanse().birdObjects[i];
            if (birdController.birdData.userBirdId.Equals(userBirdId))
            {
                return DataManager.GetInstanse().birdObjects[i].getGameObject();
            }
        }
        return null;
    }

    ///[intenal] game scene frocibly remove item
    public void RemoveItem(GameObject pItemActor)
    {
        ItemData itemData = pItemActor.GetComponent<ItemController>().itemData;
        DataManager.GetInstanse().itemObjects.Remove(pItemActor);
        allObjects.Remove(pItemActor.GetComponent<AnimationController>());
        allItemsCheckY.Remove(pItemActor.GetComponent<AnimationController>());
        Destroy(pItemActor);

        if (itemData.isFeed)
        {//deleting item from list in CageData
            IList<ItemData> cageItemDataList = DataManager.GetInstanse().userData.cageData.itemDataList;
            for (int i = 0; i < cageItemDataList.Count; i++)
            {
                ItemData curItemData = cageItemDataList[i];
                if (curItemData.userItemId.Equals(itemData.userItemId))
                {
                    DataManager.GetInstanse().userData.cageData.itemDataList.Remove(curItemData);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Removes the bird from every list it may be in, including the cage's bird data, and destroys
    /// it; trying all three sort lists covers both eggs and hatched birds.
    /// </summary>
    public void RemoveBird(BirdController birdObject)
    {
        birdListDialog.RemoveBirdListItem(birdObject);
        DataManager.GetInstanse().birdObjects.Remove(birdObject);
        allObjects.Remove(birdObject.getGameObject().GetComponent<BaseAnimation>());
        allBirdsCheckY.Remove(birdObject.getGameObject().GetComponent<BaseAnimation>());
        allItemsCheckY.Remove(birdObject.getGameObject().GetComponent<BaseAnimation>());
        DataManager.GetInstanse().GetUserCurCage().birdDataList.Remove(birdObject.birdData);

        Destroy(birdObject.getGameObject());
        UpdateBirdCount();
    }

    /// <summary>
    /// Drops the first bird data with this id from the current cage without touching scene objects.
    /// </summary>
    public void RemoveBirdFromListById(string userBirdId)
    {
        CageData curCageData = DataManager.GetInstanse().GetUserCurCage();
        //deleting item from list in CageData
        for (int i = curCageData.birdDataList.Count, j = 0; j < i; j++)
        {
            if (curCageData.birdDataList[j].userBirdId.Equals(userBirdId))
            {
                curCageData.birdDataList.RemoveAt(j);
                break;
            }
        }
    }

    /// <summary>
    /// Shakes the goal button for 0.7 seconds, queued on the main thread so it can be called from a
    /// callback.
    /// </summary>
    public void ShowGoalProgress()
    {
        RunOnMainThread(delegate ()
        {
            iTween.ShakePosition(goalButton, new Vector3(0.03f, 0.03f), 0.7f);
        });
    }
    public void UpdateBirdCount()
    {
        birdCountLabel.text = string.Empty + DataManager.GetInstanse().birdObjects.Count;
    }

    /// <summary>
    /// Adds one bird at run time, always as a SpineBird; hatched birds get their AI, a breed lab
    /// entry and, unless just out of an egg, a new position.
    /// </summary>
    public void AddBirdByData(object data)
    {
        BirdData birdData = (BirdData)data;
        GameObject bird = null;
        BirdController curBirdController;
        BirdXmlLoader xmlLoader = new BirdXmlLoader();
        IList<BirdData> birdDataList = DataManager.GetInstanse().userData.cageData.birdDataList;
        TextureAtlas atlas = null;
        IList<AtlasRegion> curSpriteRegions = null;
        bird = new GameObject("BirdObject" + birdData.birdId);

        curBirdController = bird.AddComponent<SpineBird>();
        curBirdController.birdData = birdData;


        String elementPath = DataManager.GetInstanse().birdPackPath + "/" + birdData.specie;

        if (curBirdController.birdData.age != BirdData.egg)
        {
            (curBirdController as SpineBird).Init(elementPath);
            // Broken Spine files stop the add before the bird is registered, after deleting its
            // folder and showing the quit or restart alert.
            if ((curBirdController as SpineBird).containsErrorsInFiles)
            {
                if (Directory.Exists(elementPath))
                {
                    Directory.Delete(elementPath, true);
                }
                DialogManager.GetInstance().ShowAlertDialog(null, StringsConstants.JSON_ERROR, StringsConstants.quit, StringsConstants.restart,
                    false, () => QuitApplication(), () => RestartGame(), null, false);
                return;
            }
        }
        BirdFactory.GetInstance().AddTrueComponent(bird, curBirdController.birdData); //adding true component for specified specie

        DataManager.GetInstanse().birdObjects.Add(curBirdController);
        allObjects.Add(bird.GetComponent<BaseAnimation>());

        if (birdData.age != BirdData.egg)
        {
            allBirdsCheckY.Add(bird.GetComponent<BaseAnimation>());
            curBirdController.initSettings();
            curBirdController.birdObject.GetComponent<FishAI>().InitAI();
            // A bird just hatched keeps its spot here; EggHatched places it and then moves it.
            if (!birdData.fromEgg)
            {
                curBirdController.birdObject.GetComponent<FishAI>().ChangePosition();
            }
            breedLabScript.AddItem(curBirdController);
        }
        else
        {
            allItemsCheckY.Add(bird.GetComponent<BaseAnimation>());
        }
        birdListDialog.CreateBirdListItem(curBirdController);
        AddBird(birdData);
    }

    /// <summary>
    /// The count label is updated from the scene's bird objects, then the data is added to the
    /// current cage.
    /// </summary>
    public void AddBird(BirdData birdData)
    {
        UpdateBirdCount();
        DataManager.GetInstanse().GetUserCurCage().birdDataList.Add(birdData);
    }

    /// <summary>
    /// Creates one item and registers it in the object and sort lists; the caller gets the new
    /// object.
    /// </summary>
    public GameObject AddItem(ItemData itemData)
    {
        GameObject item = ItemFactory.getInstance().Create(itemData);
        DataManager.GetInstanse().itemObjects.Add(item);
        allObjects.Add(item.GetComponent<AnimationController>());
        allItemsCheckY.Add(item.GetComponent<AnimationController>());
        return item;
    }

    /// <summary>
    /// Repeating stats tick: brings all age timers up to date and closes an open bird dialog, since
    /// its numbers may now be stale.
    /// </summary>
    public void UpdateStats()
    {
        CountAgeChangeTimeSeconds();
        if ((birdDialogScript != null && birdDialogScript.IsOpen) || (friendsBirdDialogScript != null && friendsBirdDialogScript.IsOpen))
        {
            DialogManager.GetInstance().HideBirdDialog();
        }
    }

    /// <summary>
    /// Takes the time passed since each bird's last update off its age timer and moves eggs to
    /// teenage and teenage birds to adult when it runs out; adults are not counted down.
    /// </summary>
    private void CountAgeChangeTimeSeconds()
    {
        long currentTime = Util.GetUnixTimestamp(DateTime.Now);
        for (int i = 0; i < DataManager.GetInstanse().birdObjects.Count; i++)
        {
            BirdController birdController = DataManager.GetInstanse().birdObjects[i];
            // The elapsed stamp difference is divided by 1000 before it comes off the seconds
            // counter. Example: 5000 since the last update takes 5 seconds off.
            long timePast = currentTime - birdController.birdData.updatedAtMillis;
            if (birdController.birdData.age != BirdData.adult)
            {
                birdController.birdData.ageChangeTimeSeconds -= (int)(timePast / 1000);
                if (birdController.birdData.ageChangeTimeSeconds <= 0)
                {
                    // ChangeBirdAge decides the new age; the bird's data is then read back from
                    // the bird object found by its id.
                    bool ageChanged = ChangeBirdAge(birdController, birdController.birdData.age == BirdData.egg ? BirdData.teenage : BirdData.adult);
                    if (ageChanged)
                    {
                        BirdController changedBird = getBirdById(birdController.birdData.userBirdId).GetComponent<AnimatedBird>();
                        if (changedBird == null)
                        {
                            changedBird = getBirdById(birdController.birdData.userBirdId).GetComponent<SpineBird>();
                        }
                        birdController.birdData = changedBird.birdData;
                    }
                    else
                    {
                        birdController.birdData.ageChangeTimeSeconds = birdController.birdData.teenPeriod / 1000;
                    }
                }
            }
            // Every bird, adult or not, gets the new stamp so the next tick counts only the time
            // after it.
            birdController.birdData.updatedAtMillis = currentTime;
        }
    }

    /// <summary>
    /// Per tick, takes the time passed off the breed cool-down of each adult that cannot breed yet
    /// and flags it as able once the cool-down reaches zero. Outside the breed lab it also looks
    /// for a male and a female that both pass CheckCanShow, shows the breed marker and ends the
    /// whole tick.
    /// </summary>
    private void breedPeriodTimerCompliate()
    {
        BirdController birdController;
        long currentTime = Util.GetUnixTimestamp(DateTime.Now);
        for (int i = 0; i < DataManager.GetInstanse().birdObjects.Count; i++)
        {
            birdController = DataManager.GetInstanse().birdObjects[i];
            long timePast = currentTime - birdController.birdData.breedTimerUpdatedAtMillis;
            if (!birdController.birdData.canBreed && birdController.birdData.age == BirdData.adult)
            {
                birdController.birdData.updateBreedTimeMillis -= timePast;
                if (!breedLabScript.IsOpen)
                {
                    for (int j = 0; j < DataManager.GetInstanse().birdObjects.Count; j++)
                    {
                        BirdController partner = DataManager.GetInstanse().birdObjects[j];
                        if (partner.birdData.gender == BirdData.male && CheckCanShow(partner.birdData))
                        {
                            if (birdController.birdData.gender == BirdData.female && CheckCanShow(birdController.birdData))
                            {
                                ShowBreedNotification(birdController.birdData, partner.birdData);
                                return;
                            }
                        }
                        else if (partner.birdData.gender == BirdData.female && CheckCanShow(partner.birdData)
                            && birdController.birdData.gender == BirdData.male && CheckCanShow(birdController.birdData))
                        {
                            ShowBreedNotification(birdController.birdData, partner.birdData);
                            return;
                        }
                    }
                }
                if (birdController.birdData.updateBreedTimeMillis <= 0)
                {
                    birdController.birdData.canBreed = true;
                }
            }
            // The stamp is updated for each bird reached, so the next tick measures only new time.
            birdController.birdData.breedTimerUpdatedAtMillis = currentTime;
        }

        // Only the first open dialog, in the order breed lab, bird dialog, bird list, gets its
        // timers refreshed.
        if (breedLabScript.IsOpen)
        {
            breedLabScript.UpdateTimers();
        }
        else if (birdDialogScript.IsOpen)
        {
            birdDialogScript.UpdateTimer();
        }
        else if (birdListDialog.IsOpen)
        {
            birdListDialog.UpdateBirdListTimer();
        }
    }

    /// <summary>
    /// A bird qualifies for the breed marker when time is left, finishing it instantly would cost
    /// zero feathers, and its notification has not been shown yet.
    /// </summary>
    private bool CheckCanShow(BirdData curData)
    {
        if (curData.updateBreedTimeMillis > 0 && Util.CalculateInstantGrowFeather(curData.updateBreedTimeMillis, false) == 0 && !curData.canShowNotification)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shows the breed marker and flags both birds so CheckCanShow does not pick them again.
    /// </summary>
    private void ShowBreedNotification(BirdData curData, BirdData newData)
    {
        breedInfoSprite.gameObject.SetActive(true);
        curData.canShowNotification = true;
        newData.canShowNotification = true;
    }

    /// <summary>
    /// Each tick brings age timers up to date and refreshes the grow or egg timers of the first
    /// open dialog only.
    /// </summary>
    private void eggTimerComplete()
    {
        CountAgeChangeTimeSeconds();
        if (eggDialogScript.IsOpen)
        {
            eggDialogScript.UpdateTimer();
        }
        else if (birdDialogScript.IsOpen)
        {
            birdDialogScript.UpdateGrow();
        }
        else if (birdListDialog.IsOpen)
        {
            birdListDialog.UpdateGrow();
        }
    }

    /// <summary>
    /// Replaces an egg with a hatched bird: plays the hatch particles, removes the egg, adds a
    /// clone of its data marked fromEgg, places it at the egg's x with a y from its AI, then sends
    /// it on.
    /// </summary>
    public void EggHatched(BirdController birdController)
    {
        Instantiate(Resources.Load("Prefabs/EggParticleSystem") as GameObject, birdController.birdTransform.position, birdController.birdTransform.rotation);
        if (birdDialogScript != null)
        {
            birdDialogScript.Hide();
        }
        BirdData hatchedBirdData = birdController.birdData.clone();
        hatchedBirdData.fromEgg = true;
        RemoveBird(birdController);
        AddBirdByData(hatchedBirdData);
        // The timer to the next age is set after AddBirdByData, on the same data object the cage
        // list now holds. A teen period under 1000 would give 0 seconds, so it is raised to 1.
        hatchedBirdData.ageChangeTimeSeconds = hatchedBirdData.teenPeriod / 1000;
        if (hatchedBirdData.ageChangeTimeSeconds <= 0)
        {
            hatchedBirdData.ageChangeTimeSeconds = 1;
        }

        GameObject hatchedBird = getBirdById(hatchedBirdData.userBirdId);
        FishAI fishAI = hatchedBird.GetComponent<FishAI>();
        Vector3 hatchPosition = birdController.birdObject.transform.position;
        hatchPosition.y = fishAI.GetYForHatch();
        hatchedBird.transform.position = hatchPosition;
        fishAI.ChangePosition();

        BreedManager.GetInstanse().CheckColoursGoals(int.Parse(hatchedBirdData.specie));
        if (eggDialogScript.IsOpen)
        {
            eggDialogScript.Hide();
        }
    }

    /// <summary>
    /// Moves a bird one stage on; an egg only shakes here and hatches when the shake completes,
    /// while a teenager becomes an adult at once.
    /// </summary>
    public bool ChangeBirdAge(BirdController birdController, int newAge)
    {
        if (birdController.birdData.age == BirdData.egg && newAge != BirdData.egg)
        {
            birdController.birdData.age = newAge;
            // iTween calls "EggHatch" on the egg's object once the 0.7 second shake ends.
            iTween.ShakePosition(birdController.getGameObject(), iTween.Hash("x", 0.03f, "y", 0.03f, "time", 0.7f, "oncomplete", "EggHatch"));
        }
        else if (birdController.birdData.age == BirdData.teenage && newAge != BirdData.teenage)
        {
            birdController.birdData.age = newAge;
            birdController.birdData.canBreed = true;
            SpineBird spineBird = birdController.getGameObject().GetComponent<SpineBird>();
            spineBird.SetBonesToDefaultScale();
            // The teen size is undone by dividing by BABY_SCALE; if that were 0.5, a scale of 0.5
            // would become 1. The open bird dialog, the breed lab, the bird list and the fish AI
            // all take in the new age.
            birdController.birdTransform.localScale = new Vector2(birdController.birdTransform.localScale.x / BirdData.BABY_SCALE,
                birdController.birdTransform.localScale.y / BirdData.BABY_SCALE);
            if (birdDialogScript != null && birdDialogScript.IsOpen)
            {
                birdDialogScript.UpdateData(birdController);
            }
            breedLabScript.ChangeItemAge(birdController);
            birdListDialog.ChangeItemAge(birdController);
            FishAI fishAI = birdController.getGameObject().GetComponent<FishAI>();
            if (fishAI != null)
            {
                fishAI.ChangeFishAge();
            }
        }
        return true;
    }

    /// <summary>
    /// Covers the cage with one large dirt made from the last texture in the "dirt" folder and 40
    /// small ones at random spots. Small dirts use texture 0 one time in four and texture 4
    /// otherwise, so the folder needs at least five textures.
    /// </summary>
    public void AddDirts()
    {
        Texture2D[] dirtTextures = Resources.LoadAll<Texture2D>("dirt");
        GameObject bigDirtObject = new GameObject();
        DirtItem bigDirt = bigDirtObject.AddComponent("DirtItem") as DirtItem;
        bigDirt.InitDirt(dirtTextures[dirtTextures.Length - 1]);
        // The large dirt sits one texture width in from the left edge, one and a half texture
        // heights below the top of the screen.
        Vector2 dirtPosition = new Vector2(bigDirt.texture.width, Screen.height - bigDirt.texture.height - bigDirt.texture.height / 2);
        dirtPosition = Util.GetWorldPositionOnPlane(dirtPosition, 0);
        bigDirt.gameObject.transform.position = dirtPosition;
        DataManager.GetInstanse().dirts.Add(bigDirtObject);

        int dirtCount = 40;
        for (int i = 0; i < dirtCount; i++)
        {
            GameObject dirtObject = new GameObject();
            DirtItem dirt = dirtObject.AddComponent("DirtItem") as DirtItem;
            dirt.InitDirt(UnityEngine.Random.Range(0, 4) == 0 ? dirtTextures[0] : dirtTextures[4]);
            dirt.transform.position = new Vector2(UnityEngine.Random.Range(-3.3f, 3.3f), UnityEngine.Random.Range(-2f, 2f));
            DataManager.GetInstanse().dirts.Add(dirtObject);
        }

        // Outside clean mode the new dirt must not take touches, so its colliders go off (and item
        // colliders on).
        if (gameMode != GameMode.game_mode_clean_cage)
        {
            SetDirtsEnability(false);
        }
    }

    /// <summary>
    /// Removes one wiped dirt; once five or fewer remain, the rest are cleared at once, the cage is
    /// flagged clean locally and on the server, and the all-clean dialog opens.
    /// </summary>
    public void RemoveDirt(GameObject dirt)
    {
        DataManager.GetInstanse().dirts.Remove(dirt);
        DestroyImmediate(dirt);
        if (DataManager.GetInstanse().dirts.Count <= 5)
        {
            RemoveDirts();
            ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_CAGE_CLEAN, null, true);
            DataManager.GetInstanse().dirts.Clear();
            DataManager.GetInstanse().userData.cageData.isDirty = false;
            HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject();
            HttpClientManager.getInstance().cleanCage(DataManager.GetInstanse().userData.cageData.userCageId, requestObject);
            allCleanDialogScript.Show();
        }
    }

    /// <summary>
    /// Destroys the dirt objects but leaves the list to the caller; RemoveDirt clears it right
    /// after.
    /// </summary>
    public void RemoveDirts()
    {
        if (DataManager.GetInstanse().dirts.Count == 0)
        {
            return;
        }
        for (int i = 0; i < DataManager.GetInstanse().dirts.Count; i++)
        {
            Destroy(DataManager.GetInstanse().dirts[i]);
        }
    }

    /// <summary>
    /// Moves the goal button to x -4; a button already left of its stored position is left alone.
    /// </summary>
    public void HideGoalBtn()
    {
        if (goalButton == null || goalButton.transform.position.x < goalBtnPos.x)
        {
            return;
        }
        goalButton.transform.position = new Vector2(-4f, goalButton.transform.position.y);
    }

    public void ShowGoalBtn()
    {
        if (goalButton == null || goalButton.transform.position.x > 0)
        {
            return;
        }
    }

    /// <summary>
    /// Pops the goal button out at the centre from zero scale up to 1.75 times its size in 0.2
    /// seconds; iTween then calls "OnFirstTweenComplete" on the button.
    /// </summary>
    public void AnimateGoalBtn()
    {
        goalButton.SetActive(true);
        goalButton.GetComponent<UIButton>().enabled = false;
        goalButton.transform.position = Vector2.zero;
        goalBtnScale = goalButton.transform.localScale;
        goalButton.transform.localScale = Vector2.zero;
        iTween.ScaleTo(goalButton, iTween.Hash("scale", goalBtnScale * 1.75f, "time", 0.2f, "oncomplete", "OnFirstTweenComplete"));
    }

    /// <summary>
    /// Second step: the button shrinks back to its stored scale and moves to its target within one
    /// second.
    /// </summary>
    public void GoalBtnTweenComplete()
    {
        iTween.ScaleTo(goalButton, iTween.Hash("scale", goalBtnScale, "time", 1f, "oncomplete", "OnSecondTweenComplete"));
        iTween.MoveTo(goalButton, goalButtonPosition.transform.position, 1f);
    }

    /// <summary>
    /// Shakes the goal button sideways by 2 local units for one second.
    /// </summary>
    public void showGoalProgress()
    {
        Hashtable shakeParams = new Hashtable();
        shakeParams.Add("amount", new Vector3(2f, 0f, 0f));
        shakeParams.Add("islocal", true);
        shakeParams.Add("time", 1f);
        iTween.ShakePosition(goalButton, shakeParams);
    }

    /// <summary>
    /// User data is saved before the base class quits.
    /// </summary>
    public override void QuitApplication()
    {
        PreferenceManager.getInstance().saveUserData(true, true, true);
        base.QuitApplication();
    }

    /**
     * method that will be invoked when birds running timer is over
     * */
    public void itemPositionUpdate()
    {
        // Nothing is sent from a friend's cage, so positions there are never written back.
        if (Global.currentViewMode == Global.ViewMode.viewModeFriend)
        {
            return;
        }
        IList itemsDataList = new ArrayList();
        IList<GameObject> itemObjects = DataManager.GetInstanse().itemObjects;
        for (int i = 0; i < itemObjects.Count; i++)
        {
            try
            {
                ItemController item = itemObjects[i].GetComponent<ItemController>();
                if (item.isPositionChanged)
                { //send it ti server
                    // The flag is cleared before sending, so each move is sent once; a later move
                    // sets it again.
                    item.isPositionChanged = false;
                    IDictionary valuesDictionary = new Hashtable();
                    Vector2 screenVec = new Vector2(item.itemData.x, item.itemData.y);
                    // Item x and y are rescaled from the current screen to an 800 by 480 grid.
                    // Example: x 540 on a 1080-wide screen becomes 400.
                    int curScreenX = (int)((screenVec.x) / Screen.width * 800);
                    int curScreenY = (int)((screenVec.y) / Screen.height * 480);
                    valuesDictionary.Add("position", new StringBuilder("dir:")
                        .Append(item.isFlipped ? 1 : 0).Append(",x:").Append(curScreenX).Append(",y:").Append(curScreenY).Append(",flip:").Append(item.itemData.isFlipped)
                        .Append(",zoom:").Append(item.itemData.zoomValue));
                    valuesDictionary.Add("user_item_id", item.itemData.userItemId);
                    valuesDictionary.Add("user_cage_id", item.itemData.userCageId);
                    itemsDataList.Add(valuesDictionary);
                }
            }
            catch (NullReferenceException ex)
            {
                Debug.LogError(ex.Message);
            }
        }
        if (itemsDataList.Count != 0)
        {
            // All changed items go in one request; with no changes nothing is sent.
            HttpClientManager.getInstance().setItmesPosition(MiniJSON.Json.Serialize(itemsDataList), new HttpClientManager.RequestObject());
        }
    }

    /// <summary>
    /// A sync is on its way; a call meanwhile is sent once its answer is in, so the pending
    /// counters are never sent twice.
    /// </summary>
    private bool syncInFlight, syncAgain;

    /// <summary>
    /// Called on the main thread when a sync answers either way; a call that came in meanwhile runs
    /// now.
    /// </summary>
    private void SyncAnswered()
    {
        syncInFlight = false;
        if (syncAgain)
        {
            syncAgain = false;
            callSyncCage();
        }
    }

    /// <summary>
    /// Sends item positions first, then one sync with feeder fullness, bird stats, expired gifts,
    /// unsynced claimed goals and ActionManager's pending counters, but only when at least one of
    /// these has something in it.
    /// </summary>
    public void callSyncCage()
    {

        itemPositionUpdate();

        int itemObjectsCount = DataManager.GetInstanse().itemObjects.Count;
        try
        {
            IList feedDataList = null;
            IList<GameObject> itemList = DataManager.GetInstanse().itemObjects;
            for (int i = 0; i < itemObjectsCount; i++)
            {
                ItemController item = itemList[i].GetComponent<ItemController>();
                ItemData itemData = item.itemData;
                IDictionary valueDictionary = new Hashtable();
                // Only feeders are listed, each with its current fullness.
                if (itemData.isFeed)
                {
                    valueDictionary.Add("user_item_id", itemData.userItemId);
                    valueDictionary.Add("value", itemData.currentFullness);
                    if (feedDataList == null)
                    {
                        feedDataList = new ArrayList();
                    }
                    feedDataList.Add(valueDictionary);
                }
            }

            IList birdDataList = null;
            int birdObjectsCount = DataManager.GetInstanse().birdObjects.Count;
            IList<BirdController> birdList = DataManager.GetInstanse().birdObjects;
            // Every bird's happiness, hunger, stage and breeding flag is sent, so any cage with
            // birds always has something to sync.
            for (int i = 0; i < birdObjectsCount; i++)
            {
                BirdController birdController = birdList[i];
                IDictionary valueDictionary = new Hashtable();
                BirdData birdData = birdController.birdData;
                valueDictionary.Add("user_parrot_id", birdData.userBirdId);
                valueDictionary.Add("happiness", birdData.happy);
                valueDictionary.Add("hunger", birdData.hunger);
                valueDictionary.Add("stage", birdData.getAgeAsString());
                valueDictionary.Add("can_breed", birdData.canBreed ? 1 : 0);
                if (birdDataList == null)
                {
                    birdDataList = new ArrayList();
                }
                birdDataList.Add(valueDictionary);
            }

            IList removedGiftsDataList = null;

            if (DataManager.GetInstanse().userData.giftsList != null)
            {

                Dictionary<int, IList<GiftData>> gitffISandAge = DataManager.GetInstanse().userData.giftsList;
                int[] keys = new int[gitffISandAge.Keys.Count];
                gitffISandAge.Keys.CopyTo(keys, 0);

                for (int i = 0; i < keys.Length; i++)
                {
                    IList<GiftData> giftData = gitffISandAge[keys[i]];
                    for (int j = 0; j < giftData.Count; j++)
                    {
                        // Gifts whose ExpireTime is 0 are reported as removed.
                        if (giftData[j].ExpireTime == 0)
                        {
                            if (removedGiftsDataList == null)
                            {
                                removedGiftsDataList = new ArrayList();
                            }
                            removedGiftsDataList.Add(giftData[j].Id);
                        }
                    }
                }
            }

            // Goals claimed locally but not yet synced; they are marked synced only if the server
            // answer confirms them.
            List<GoalData> claimedNotSynchedGoals = DbAdapter.GetInstance().getNotSynchedClaimedGoals();
            IList claimedGoalsArr = null;
            if (claimedNotSynchedGoals != null)
            {
                if (claimedNotSynchedGoals.Count > 0)
                {
                    claimedGoalsArr = new ArrayList();
                    for (int i = 0; i < claimedNotSynchedGoals.Count; i++)
                    {
                        claimedGoalsArr.Add(claimedNotSynchedGoals[i].Id);
                    }
                }
            }

            if (feedDataList != null || birdDataList != null
            || ActionManager.getInstanse().sendingMoney != 0 || ActionManager.getInstanse().sendingFeather != 0
            || ActionManager.getInstanse().sendingExp != 0 || removedGiftsDataList != null || claimedGoalsArr != null)
            {
                // A second call while a sync is running only sets syncAgain; SyncAnswered sends it
                // after the answer.
                if (syncInFlight)
                {
                    syncAgain = true;
                    return;
                }
                syncInFlight = true;
                ActionManager am = ActionManager.getInstanse();
                // The counters are copied at send time and only these copies come off the counters
                // on success. Example: 50 money sent and 20 more earned before the answer leave
                // 70, and success takes 50 off, so 20 goes with the next sync; on error nothing is
                // subtracted and all 70 go next time.
                int spin = am.rouletteSpin, money = am.sendingMoney, feather = am.sendingFeather, exp = am.sendingExp,
                    grow = am.instantGrowFeather, speedUp = am.breedSpeedUpFeather, hatch = am.eggHatchFeather;
                //make request
                HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject();
                // The sent amounts leave the pending counters only after the server accepts the
                // sync; what was added meanwhile stays for the next one. The change runs on the
                // main thread because this callback may arrive on another thread.
                requestObject.onError += (string error) => RunOnMainThread(new Runnable(SyncAnswered));
                requestObject.onSuccess += (object jsonObject) =>
                {
                    RunOnMainThread(new Runnable(delegate ()
                    {
                        am.rouletteSpin -= spin;
                        am.sendingMoney -= money;
                        am.sendingFeather -= feather;
                        am.sendingExp -= exp;
                        am.instantGrowFeather -= grow;
                        am.breedSpeedUpFeather -= speedUp;
                        am.eggHatchFeather -= hatch;
                        PreferenceManager.getInstance().saveUserData(true, true, true);
                        SyncAnswered();
                    }));

                    // claimed_goals equal to 1 in the answer marks every listed goal as synced in
                    // the local database.
                    bool claimedGoalsSaved = false;
                    if (claimedNotSynchedGoals != null)
                    {
                        if (claimedNotSynchedGoals.Count > 0)
                        {
                            claimedGoalsSaved = ((int)Util.OptInt((IDictionary)jsonObject, "claimed_goals", 0) == 1) ? true : false;
                            if (claimedGoalsSaved)
                            {
                                for (int i = 0; i < claimedNotSynchedGoals.Count; i++)
                                {
                                    GoalData currentGoalData = claimedNotSynchedGoals[i];
                                    currentGoalData.Synced = 1;
                                    DbAdapter.GetInstance().CreateOrUpdateGoal(currentGoalData);
                                }
                            }
                        }
                    }
                };

                logger.Logger.GetInstance().DebugLog("sending money = " + ActionManager.getInstanse().sendingMoney);
                logger.Logger.GetInstance().DebugLog("sending feather = " + ActionManager.getInstanse().sendingFeather);
                // The values sent here are read right after the copies above, so what is sent
                // matches what success subtracts.
                HttpClientManager.getInstance().syncCage(
                    ActionManager.getInstanse().instantGrowFeather, ActionManager.getInstanse().breedSpeedUpFeather, ActionManager.getInstanse().eggHatchFeather,
                    ActionManager.getInstanse().rouletteSpin,
                    ActionManager.getInstanse().sendingMoney, ActionManager.getInstanse().sendingExp, ActionManager.getInstanse().sendingFeather,
                    feedDataList, birdDataList, removedGiftsDataList, claimedGoalsArr, requestObject);
            }
        }
        catch (Exception ex)
        {
            HttpClientManager.getInstance().SendLog(ex);
            Debug.Log(ex.Message + " " + ex.StackTrace);
        }
    }

    /// <summary>
    /// Both shop button methods do nothing once the tutorial has cleared enableShopBtn; disabling
    /// also waits until shop data has loaded.
    /// </summary>
    public void EnableShopBtn()
    {
        if (enableShopBtn)
        {
            shopBtn.enabled = true;
        }
    }
    public void DisableShopBtn()
    {
        if (enableShopBtn && !ShopDataManager.IsInitialized)
        {
            shopBtn.enabled = false;
        }
    }

    /// <summary>
    /// Renaming is only offered for the user's own cages.
    /// </summary>
    public void RenameCage()
    {
        if (Global.currentViewMode == Global.ViewMode.viewModeFriend)
        {
            return;
        }
        DialogManager.GetInstance().ShowCageRenameDialog();
    }

    /// <summary>
    /// Renders this component's camera into a screen-sized render texture, reads it back into a
    /// texture, writes it as PNG and shows it in the screenshot dialog.
    /// </summary>
    public void ScreenShot()
    {
        if (!Directory.Exists(Constants.SCREENSHOT_PATH))
        {
            Directory.CreateDirectory(Constants.SCREENSHOT_PATH);
        }

        SoundManager.getInstance().playSound("chktz", clickSoundSource);
		
        // The camera target and the active render texture are set back to null after reading, so
        // normal rendering goes on to the screen.
        RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
        this.camera.targetTexture = rt;
        Texture2D screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        this.camera.Render();
        RenderTexture.active = rt;
        screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenShot.Apply();
        this.camera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);
        byte[] bytes = screenShot.EncodeToPNG();
        // The file name is fixed, so each screenshot overwrites the previous one.
        string path = string.Format(@"{0}/screenshot.png", Constants.SCREENSHOT_PATH);
        FileStream stream = File.Create(path);
        stream.Write(bytes, 0, bytes.Length);
        stream.Close();

        screenShotDialogScript.setSprite(screenShot);
        screenShotDialogScript.Show();
    }

    public void InitCageCells()
    {//show cages dialog
        // In a friend's cage the switch panel lists the friend's cages; otherwise the cages dialog
        // shows the user's own cages with their level and cage limits.
        if (Global.currentViewMode == Global.ViewMode.viewModeFriend)
        {
            cagesSwitchDialogScript.Show();
            cagesSwitchDialogScript.InitSwitchCageView(DataManager.GetInstanse().userData.currentFriend.Cages,
            DataManager.GetInstanse().userData.cageData.index, null, DataManager.GetInstanse().userData.currentFriend.Cages.Count, false, true);
        }
        else
        {
            cagesDialogScript.Show();
            cagesDialogScript.InitView(DataManager.GetInstanse().userData.cages, true, DataManager.GetInstanse().userData.level,
            DataManager.GetInstanse().userData.curCage, DataManager.GetInstanse().userData.configData.cagesConfig.Count);
        }
    }

    public void InitFriendsDialog()
    {//set up friend dialog
        // A user with no name set is asked to choose one before the friends dialog opens.
        if (PreferenceManager.getInstance().HasName())
        {
            friendsDialogScript.Show();
            friendsDialogScript.FriendTabSelected();
        }
        else
        {
            renameUserScript.Show();
        }
    }

    public void initClanDialog(string clanName = null)
    {
        // Below the chat level only a toast is shown; otherwise the clan dialog opens on the join
        // tab for a user without a clan or on their clan's room, with a non-empty clanName passed
        // on.
        if (DataManager.GetInstanse().userData.level >= Constants.CHAT_BUTTON_LEVEL)
        {
            clanDialog.Show();
			clubInfoSprite.gameObject.SetActive(false);
            if (DataManager.GetInstanse().userData.clanData == null)
            {
                clanDialog.JoinTabSelected(clanName != null && !clanName.Equals(string.Empty), clanName);
            }
            else
            {
                clanDialog.InitMyRoomView(clanName != null && !clanName.Equals(string.Empty), clanName);
            }
        }
        else
        {
            Util.ShowToastMassage(String.Format(StringsConstants.UNLOCKS_AT_LEVEL, Constants.CHAT_BUTTON_LEVEL), Color.white, Constants.TOAST_TIME);
        }
    }

    /// <summary>
    /// Toggles chat; settings and news buttons are disabled while it is open and enabled again when
    /// it closes.
    /// </summary>
    public void initChat()
    {
        if (chatScript.isOpen)
        {
            chatScript.Close();
			settingsBtn.enabled = true;
			newsBtn.enabled = true;
        }
        else
        {
            chatScript.Open();
            chatScript.InitChat();
			settingsBtn.enabled = false;
			newsBtn.enabled = false;
        }
    }

    /// <summary>
    /// True while the selector is open or sliding open; CloseRightSelector and OpenRightSelector
    /// set it as soon as the slide starts.
    /// </summary>
    public bool isSelectorOpen;
    public void initRightSelector()
    {
        ClickSound();
        ReleaseBirdsFromFishHouse();
        if (isSelectorOpen)
        {
            CloseRightSelector();
        }
        else
        {
            OpenRightSelector();
        }
    }

    /// <summary>
    /// Does nothing if already closed or while a slide runs; allowSelectorTouch stays false until
    /// iTween calls OnComplete on this object.
    /// </summary>
    public void CloseRightSelector()
    {
        if (!isSelectorOpen || !allowSelectorTouch)
        {
            return;
        }
        allowSelectorTouch = false;
        iTween.MoveTo(rightSelectorBg.gameObject, iTween.Hash("x", rightSelectorBgPositionsX.y, "time", selectorAnimSpeed, "oncomplete", "OnComplete",
            "onCompleteTarget", gameObject, "onstarttarget", gameObject));
        isSelectorOpen = false;
    }

    public void OpenRightSelector()
    {
        if (isSelectorOpen || !allowSelectorTouch)
        {
            return;
        }
        allowSelectorTouch = false;
        iTween.MoveTo(rightSelectorBg.gameObject, iTween.Hash("x", rightSelectorBgPositionsX.x, "time", selectorAnimSpeed, "oncomplete", "OnComplete",
            "onCompleteTarget", gameObject, "onstarttarget", gameObject));
        isSelectorOpen = true;
    }

    public UISprite newsInfoBg;

    public void OnComplete()
    {
        allowSelectorTouch = true;
    }

    public void InitBreedLab()
    {//init breed lab
        breedLabScript.Show();
    }

    public UIButton specialOfferBtn;
    public UILabel specialOfferTimeLbl;
    public UIButton rightSelectorBtn;

    public UIButton birdButton;

    public UIButton getFreeSeastarBtn;

    public UISprite fishAnimIcon;

    public GameObject mainViewPanel;

    public UISprite rightSelectorBg;
    public UISprite selectedToolImage;

    /// <summary>
    /// World heights of the item area from Start and of the floor collider from SetBgSize;
    /// bgBottomCollider is the floor collider itself.
    /// </summary>
    public float bottomItemsY;
    public float topItemsY;

    public float bottomColliderMaxY;
    public float bottomColliderMinY;
    public Collider2D bgBottomCollider;

    public Color blueToastColor;

    public Color darkToastColor;

    public float fishZMin;
    public float fishZMax;
    public GameObject coinPrefab;

    /// <summary>
    /// Once the offer's EndDate goes below zero its timer is disposed and the button and open
    /// dialog are hidden; until then the label shows the time left.
    /// </summary>
    public void offerTimerComplete()
    {
        if (SpecialOfferManager.GetInstance().currOfferData.EndDate < 0)
        {
            SpecialOfferManager.GetInstance().offerTimer.Dispose(this);
            specialOfferBtn.gameObject.SetActive(false);
            if (specialOfferDialog.IsOpen)
            {
                specialOfferDialog.Hide();
            }
        }
        else
        {
            specialOfferTimeLbl.text = Util.convertTimeInSecondsToString(SpecialOfferManager.GetInstance().currOfferData.EndDate);
        }
    }

    /// <summary>
    /// After the offer is bought an analytics event is logged, errors there are only logged
    /// locally, and the offer timer and button are removed.
    /// </summary>
    public void offerBuyComplete()
    {
        try
        {
            googleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("offer")
                .SetEventAction(SpecialOfferManager.GetInstance().currOfferData.Name)
                .SetEventLabel("get"));
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message + "\n" + ex.StackTrace);
        }
        SpecialOfferManager.GetInstance().offerTimer.Dispose(this);
        specialOfferBtn.gameObject.SetActive(false);

    }

    private float secondsPast;
    private Vector2 linePosition;
    public Vector2[] bgBottomColliderPoints;

    /// <summary>
    /// Scratch lists reused by each GetXByYInCollider call: crossing x values kept sorted, and
    /// single touch points.
    /// </summary>
    private IList<float> intersectionPoints = new List<float>();
    private IList<float> intersectionRanges = new List<float>();

    /// <summary>
    /// Returns a random x on the floor outline at height y, or 0 if the outline has fewer than
    /// three points or the line misses it. Each edge a to b is checked, with c the point after b to
    /// sort out lines passing exactly through a corner.
    /// </summary>
    public float GetXByYInCollider(float y)
    {
        if (bgBottomColliderPoints == null || bgBottomColliderPoints.Length < 3)
        {
            return 0;
        }
        intersectionPoints.Clear();
        intersectionRanges.Clear();
        Vector2 a;
        Vector2 b;
        Vector2 c;
        float x;
        for (int i = 0; i < bgBottomColliderPoints.Length; i++)
        {
            a = bgBottomColliderPoints[i];
            b = bgBottomColliderPoints[(i + 1) % bgBottomColliderPoints.Length];
            c = bgBottomColliderPoints[(i + 2) % bgBottomColliderPoints.Length];
            // A horizontal edge lying on the line adds both ends as crossings; any other
            // horizontal edge is skipped. An edge starting on the line is skipped because the edge
            // before it already handled that corner.
            if (a.y == b.y)
            {
                if (a.y == y)
                {
                    InsertValueInList(intersectionRanges, a.x);
                    InsertValueInList(intersectionRanges, b.x);
                }
                continue;
            }
            if (a.y == y)
            {
                continue;
            }
            if (b.y == y)
            {
                if (c.y == y)
                {
                    continue;
                }
                // When the outline turns back at b, with a and c on the same side of the line, b
                // is only a touch point; if it passes through, b is a crossing.
                if (((c.y - b.y) * (b.y - a.y)) < 0)
                {
                    intersectionPoints.Add(b.x);
                }
                else
                {
                    InsertValueInList(intersectionRanges, b.x);
                }
                continue;
            }
            // x where the line through a and b meets height y, kept only if it lies between a.x
            // and b.x. Example: on the box from -3 to 3 and y -2 to -1, y -1.5 meets the left side
            // at -3 and the right side at 3.
            x = ((b.x - a.x) * y + (a.x * b.y - b.x * a.y)) / (b.y - a.y);
            if ((b.x - x) * (x - a.x) < 0)
            {
                continue;
            }
            InsertValueInList(intersectionRanges, x);
        }
        // Crossings must pair up; an odd count is treated as a miss.
        if (intersectionRanges.Count == 0 && intersectionPoints.Count == 0 || intersectionRanges.Count % 2 == 1)
        {
            return 0;
        }
        // Chooses uniformly among the crossing pairs and touch points; a pair gives a random x
        // between its two ends. With the box example, one pair gives a random x from -3 to 3.
        x = UnityEngine.Random.Range(0, intersectionRanges.Count / 2 + intersectionPoints.Count);
        return x < intersectionRanges.Count / 2 ? UnityEngine.Random.Range(intersectionRanges[(int)(2 * x)], intersectionRanges[(int)(2 * x + 1)]) :
            intersectionPoints[(int)(x - intersectionRanges.Count / 2)];
    }

    /// <summary>
    /// Inserts so the list stays ascending; a value equal to one already there goes after it.
    /// Example: inserting 2 into [1, 3] gives [1, 2, 3].
    /// </summary>
    public void InsertValueInList(IList<float> list, float value)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (value < list[i])
            {
                list.Insert(i, value);
                return;
            }
        }
        list.Add(value);
    }

    private Vector3 sceneBubblePos;
    private Vector2 sceneBubbleMinMaxXPosition;
    private Vector2 sceneBubbleMinMaxYPosition;
    private Vector2 sceneBubbleMinMaxZPosition;
    private Vector2 rightSelectorBgPositionsX;
    private float nextBubblePosChangeTime;

    /// <summary>
    /// Moves the bubble emitter to a random spot, its z taken from height, its y set just above
    /// bottomItemsY, then schedules itself again after one to two seconds.
    /// </summary>
    private void ChangeSceneBubblesPosition()
    {
        sceneBubblePos = new Vector2(UnityEngine.Random.Range(sceneBubbleMinMaxXPosition.x, sceneBubbleMinMaxXPosition.y), 
            UnityEngine.Random.Range(sceneBubbleMinMaxYPosition.x, sceneBubbleMinMaxYPosition.y));
        float bubbleZ = GetBubbleZByY(sceneBubblePos.y, sceneBubbleMinMaxZPosition.y, sceneBubbleMinMaxZPosition.x);
        sceneBubblePos = Camera.main.WorldToScreenPoint(sceneBubblePos);
        sceneBubblePos = Util.GetWorldPositionOnPlane(sceneBubblePos, bubbleZ);
        sceneBubblePos.z = bubbleZ;
        sceneBubblePos.y = bottomItemsY + 0.15f;
        sceneBubbleParticles.transform.position = sceneBubblePos;
        nextBubblePosChangeTime = UnityEngine.Random.Range(1f, 2f);
        Invoke("ChangeSceneBubblesPosition", nextBubblePosChangeTime);
    }

    /// <summary>
    /// Depth grows with height above bottomItemsY + 0.15, scaled by the camera's distance and
    /// divided by |y|, then clamped to the limits. Example: camera z -10, bottomItemsY -2 and y -1
    /// give 10 × 0.85 / 1 = 8.5.
    /// </summary>
    public float GetBubbleZByY(float y, float maxLimit, float minLimit)
    {
        float z = Mathf.Abs(Camera.main.transform.position.z) * (y - (bottomItemsY + 0.15f)) / Mathf.Abs(y);
        return z > maxLimit ? maxLimit : (z < minLimit ? minLimit : z);
    }

    /// <summary>
    /// One touch particle system is created on the first touch and then moved and replayed for each
    /// later touch.
    /// </summary>
    public void ShowTouchScreenParticles(Vector2 touchPosition)
    {
        Vector2 touchPos = Util.GetWorldPositionOnPlane(touchPosition);

        if (currentScreenTouchParticles == null)
        {
            currentScreenTouchParticles = (Instantiate(screenTouchParticles.gameObject, touchPos, screenTouchParticles.transform.rotation) as GameObject).GetComponent<ParticleSystem>();
            if (currentScreenTouchParticles == null)
            {
                return;
            }
            currentScreenTouchParticles.loop = false;
            currentScreenTouchParticles.playOnAwake = false;
            currentScreenTouchParticles.Play();
            currentScreenTouchParticles.playbackSpeed = 2f;
        }
        else
        {
            currentScreenTouchParticles.transform.localPosition = touchPos;
            currentScreenTouchParticles.Play();
        }
    }

    /// <summary>
    /// One clean particle system is reused the same way; the sponge appears at the touch as well.
    /// </summary>
    public void CreateCleanParticles(Vector2 touchPosition)
    {
        Vector3 cleanPos = Util.GetWorldPositionOnPlane(touchPosition);
        cleanPos = new Vector3(cleanPos.x, cleanPos.y, 0); // z = 0, because camera can be rotated

        if (currentCleanParticle == null)
        {
            currentCleanParticle = (Instantiate(cleanParticles.gameObject, cleanPos, cleanParticles.transform.rotation) as GameObject).GetComponent<ParticleSystem>();

        }
        else
        {
            currentCleanParticle.transform.localPosition = cleanPos;
            currentCleanParticle.Play();
        }
        ShowSponge(touchPosition);
    }

    /// <summary>
    /// Moves the clean particles, if created, and the sponge along with the finger.
    /// </summary>
    public void UpdateCleanParticles(Vector2 touchPosition)
    {
        if (currentCleanParticle != null)
        {
            Vector3 cleanPos = Util.GetWorldPositionOnPlane(touchPosition);
            cleanPos = new Vector3(cleanPos.x, cleanPos.y, 0); // z = 0, because camera can be rotated
            currentCleanParticle.transform.localPosition = cleanPos;
        }
        UpdateSpongePosition(touchPosition);
    }

    /// <summary>
    /// Stops the clean particles and hides the sponge; every tool change except clean calls this.
    /// </summary>
    public void RemoveCleanParticles()
    {
        if (currentCleanParticle != null)
        {
            currentCleanParticle.Stop();
        }
        HideSponge();
    }
    /// <summary>
    /// Several names are aliases with the same value as game_mode_interaction, so comparing
    /// gameMode with any of them matches interaction mode; game_mode_feeding has the value 5.
    /// </summary>
    public enum GameMode {game_mode_interaction, game_mode_edit_bird, game_mode_edit_item, game_mode_clean_cage, game_mode_invalid_state,
game_mode_feeding, game_mode_cafe = game_mode_interaction, game_mode_use_item = game_mode_interaction,
game_mode_regular = game_mode_interaction, game_mode_normal = game_mode_interaction };
    public const GameMode GAME_MODE_PLAY = GameMode.game_mode_interaction;

    /// <summary>
    /// Static, so other classes read and set the current tool mode without a scene reference.
    /// </summary>
    public static GameMode gameMode = GameMode.game_mode_interaction;

    public void btnCancelInit()
    {

    }

    private string backgroundName;
    private ParticleSystem cleanParticles;

    private ParticleSystem currentCleanParticle;
    private ParticleSystem sceneBubbleParticles;
    private GameObject sceneBubbleObj;
    private ParticleSystem screenTouchParticles;

    private ParticleSystem currentScreenTouchParticles;
    private ParticleSystem bgParticles;

    public Color disabledButtonsColor;
    public Color pressedButtonsColor;

    private Vector3 breedBtnPosition;
    private Vector3 friendBtnPosition;
    private Vector3 cageBtnPosition;
    private Vector3 chatBtnPosition;

    /// <summary>
    /// Finds the camera's AudioSource again if the stored one is null.
    /// </summary>
    public void ClickSound()
    {
        if (clickSoundSource == null)
        {
            clickSoundSource = Camera.main.audio;
        }
        SoundManager.getInstance().playSound("Click", clickSoundSource);
    }

    /// <summary>
    /// Only the chat buttons are set by level here; the cage and friend button methods are
    /// separate.
    /// </summary>
    public void BlockButtonsByLevel()
    {
        SetChatButtonMode();
    }

    public void SetCageButtonMode()
    {
        // The cages button shows as enabled from its unlock level, and always in a friend's cage
        // so the user can switch between the friend's cages.
        if (DataManager.GetInstanse().userData.level >= util.Constants.CAGES_BUTTON_LEVEL || Global.currentViewMode == Global.ViewMode.viewModeFriend)
        {
            EnableCagesButton();
        }
        else
        {
            DisableCagesButton();
        }
    }

    public void SetFriendButtonMode()
    {
        if (DataManager.GetInstanse().userData.level >= util.Constants.FRIENDS_BUTTON_LEVEL)
        {
            EnableFriendButton();
        }
        else
        {
            DisableFriendButton();
        }
    }

    public void SetChatButtonMode()
    {
        // Chat needs both the unlock level and the user's own cage; otherwise DisableChatButton
        // closes an open chat and hides both chat buttons.
        if (DataManager.GetInstanse().userData.level >= util.Constants.CHAT_BUTTON_LEVEL && Global.currentViewMode == Global.ViewMode.viewModeUser)
        {
            EnableChatButton();
        }
        else
        {
            DisableChatButton();
        }
    }

    public void DisableFriendButton()
    {
        friendsBtn.gameObject.SetActive(false);
    }

    public void EnableFriendButton()
    {
        friendsBtn.defaultColor = Color.white;
        friendsBtn.hover = Color.white;
        friendsBtn.pressed = pressedButtonsColor;
        friendsBtn.disabledColor = Color.white;
        friendsBtn.gameObject.SetActive(true);
    }

    /// <summary>
    /// The cages button stays active and only takes the disabled colour in every state.
    /// </summary>
    public void DisableCagesButton()
    {
        cagesBtn.defaultColor = disabledButtonsColor;
        cagesBtn.hover = disabledButtonsColor;
        cagesBtn.pressed = disabledButtonsColor;
        cagesBtn.disabledColor = disabledButtonsColor;
    }

    public void EnableCagesButton()
    {
        cagesBtn.defaultColor = Color.white;
        cagesBtn.hover = Color.white;
        cagesBtn.pressed = pressedButtonsColor;
        cagesBtn.disabledColor = Color.white;
    }

    public void DisableChatButton()
    {
        if (chatScript.isOpen)
        {
            chatScript.Close();
			settingsBtn.enabled = true;
			newsBtn.enabled = true;
        }
        chatButton.gameObject.SetActive(false);
        chatRoomButton.gameObject.SetActive(false);
    }

    public void EnableChatButton()
    {
        chatRoomButton.defaultColor = Color.white;
        chatRoomButton.hover = Color.white;
        chatRoomButton.pressed = pressedButtonsColor;
        chatRoomButton.disabledColor = Color.white;
        if (Global.currentViewMode != Global.ViewMode.viewModeFriend)
        {
            chatRoomButton.gameObject.SetActive(true);
        }
        chatButton.gameObject.SetActive(true);
    }

    public void EnableShopButton()
    {
        shopBtn.defaultColor = Color.white;
        shopBtn.hover = Color.white;
        shopBtn.pressed = pressedButtonsColor;
        shopBtn.disabledColor = Color.white;
    }

    public void EnableShopInfoButton()
    {
        shopInfoSprite.gameObject.SetActive(true);
    }
    public void DisableShopInfoButton()
    {
        shopInfoSprite.gameObject.SetActive(false);
    }

    private void CalculateTopBottomBounds()
    {
        // Fixed bar sizes, public for other classes.
        bottomBarWH = new Vector2(6.4f, 0.3f);
        topBarWH = new Vector2(5.9f, 0.5f);
    }

    public Vector2 topBarWH;
    public Vector2 bottomBarWH;
}
