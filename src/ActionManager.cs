/*
 * Applies a game action to the user's coin, feather and experience totals, then checks for a
 * level-up and shows the result. Start registers the singleton and finds the GameScene on the main
 * camera, so DoAction depends on Start having run. DoAction first uses a switch to work out three
 * signed deltas. Some branches also add to the sending* counters, call callSyncCage or report to
 * GoalManager. The deltas are then added to userData and the level threshold is checked. Last, the
 * code either spawns floating popups through AnimateMoney, or refreshes the HUD and saves the user
 * data.
 */
using UnityEngine;
using creature;
using System;
using util;
using manager;
using item;
using data;

public class ActionManager : MonoBehaviour
{

    /// <summary>
    /// Selects the branch in DoAction. ACTION_INVALID, ACTION_BREED, ACTION_BUY_BIRD,
    /// ACTION_BUY_ITEM and ACTION_BUY_ROULETTE_SPIN have no case there, so they change no balance,
    /// but they still go through the level check and display steps.
    /// </summary>
    public enum Actions
    {
        ACTION_INVALID,
        ACTION_FEED,
        ACTION_LOVE,
        ACTION_BREED,
        ACTION_BUY_BIRD,
        ACTION_BUY_ITEM,
        ACTION_SELL_ITEM,       
        ACTION_SELL_BIRD,
        ACTION_CHEST,
        ACTION_CAGE_CLEAN,
        ACTION_BUY_THEME,
        ACTION_CLAIM_GOAL,
        ACTION_SKIP_GOAL,
        ACTION_INSTANT_GROW,
        ACTION_CLAIM_PEARL,
        ACTION_GET_GIFT_COINS,
        ACTION_GET_GIFT_FEATHERS,
        ACTION_BUY_ROULETTE_SPIN,
        ACTION_GET_PURCHASED_COIN,
        ACTION_GET_PURCHASAED_FEATHER,
        ACTION_GET_PURCHASED_OFFER_COIN,
        ACTION_GET_PURCHASED_OFFER_FEATHER,
        ACTION_GET_REWARDED_FEATHER,
		ACTION_CREATE_CLAN,
        ACTION_ADD_FEATHER,
        ACTION_ADD_COIN,
        ACTION_BUY_OFFER
    }


    /// <summary>
    /// Set in Start; getInstanse returns null until Start has run.
    /// </summary>
    private static ActionManager instanse;

    public GameObject toastPrefab;
    public GameObject coinPrefab;
    private GameScene gameScene;
    /// <summary>
    /// AnimateMoney adds 0.4 seconds to this delay for each popup once isAnimating is true, which
    /// staggers popups. Nothing in this file resets either field.
    /// </summary>
    public float tweenDelay = 0f;
    public bool isAnimating = false;

    /// <summary>
    /// The sending* counters are running totals of deltas that some DoAction branches add (LOVE,
    /// CLAIM_GOAL, ADD_COIN and others). Branches such as SELL_ITEM and BUY_THEME do not add to
    /// them, and this file never resets them.
    /// </summary>
    public int sendingExp { get; set; }
    public int sendingMoney { get; set; }

    public int rouletteSpin { get; set; }

    public int sendingFeather { get; set; }

    public int instantGrowFeather { get; set; }

    public int breedSpeedUpFeather { get; set; }

    public int eggHatchFeather { get; set; }

    // Use this for initialization
    void Start()
    {
        instanse = this;
        // DoAction and AnimateMoney's callers dereference gameScene, so the main camera must carry
        // a GameScene before any action runs.
        gameScene = Camera.main.GetComponent<GameScene>();
    }

    public static ActionManager getInstanse()
    {
        return instanse;
    }

    /// <summary>
    /// actionObject depends on the action. It is a GameObject for LOVE, a package index for the
    /// purchased-package actions, and a boxed int amount for SKIP_GOAL, INSTANT_GROW, BUY_OFFER,
    /// REWARDED_FEATHER and the ADD_* actions. It is a GoalData for CLAIM_GOAL, a ShopItemData for
    /// BUY_THEME, and either a GameObject or a data object for the sell actions. Spending is
    /// expressed as a negative delta.
    /// </summary>
    public void DoAction(Actions action, object actionObject, bool showPopupMessage = false)
    {
        UserData userData = DataManager.GetInstanse().userData;
        ConfigData configData = DataManager.GetInstanse().userData.configData;

        int expIncrement = 0;
        int moneyIncrement = 0;
        int featherIncrement = 0;

        string offerArg = string.Empty;

        // Non-null only when actionObject is a GameObject; this later selects the popup path over
        // the toast path.
        GameObject gObj = actionObject is GameObject ? (actionObject as GameObject) : null;

        BirdController birdController = null;

        switch (action)
        {
            case Actions.ACTION_GET_PURCHASED_COIN:
                // The object's string form is parsed as a package index, and column 0 of that
                // package row is the coin amount. For example, "2" reads
                // paymentPackagesCoins[2][0]. A non-numeric string throws FormatException.
                offerArg = (string)actionObject.ToString();
                moneyIncrement = (int)(DataManager.GetInstanse().userData.configData.paymentPackagesCoins[int.Parse(offerArg)][0]);
                gameScene.callSyncCage();
                break;
            case Actions.ACTION_GET_PURCHASED_OFFER_COIN:
                // The offer amount is stored as text and parsed here; non-numeric text throws
                // FormatException.
                moneyIncrement = int.Parse(manager.SpecialOfferManager.GetInstance().currOfferData.rewardData.CoinAmount);
                gameScene.callSyncCage();
                break;
            case Actions.ACTION_GET_PURCHASAED_FEATHER:
                offerArg = (string)actionObject.ToString();
                featherIncrement = (int)(DataManager.GetInstanse().userData.configData.paymentPackagesFeathers[int.Parse(offerArg)][0]);
                gameScene.callSyncCage();
                break;
            case Actions.ACTION_GET_PURCHASED_OFFER_FEATHER:
                featherIncrement = int.Parse(manager.SpecialOfferManager.GetInstance().currOfferData.rewardData.FeatherAmount);
                gameScene.callSyncCage();
                break;
            case Actions.ACTION_GET_GIFT_COINS:
                break;
		case ActionManager.Actions.ACTION_CREATE_CLAN:
                // Clan creation costs the configured coin amount, so the delta is negated.
                moneyIncrement = -DataManager.GetInstanse().userData.configData.createClanCoins;
                sendingMoney += moneyIncrement;
                break;
            case Actions.ACTION_GET_GIFT_FEATHERS:
                break;
            case Actions.ACTION_FEED:
                // Feeding pays only while the hunger bar is below 0.9. Otherwise no money or exp
                // is granted, and moneyIncrement is still 0 when it is passed to the goal.
                if (gameScene.hungerProgressBar.value < 0.9f)
                {
                    moneyIncrement = configData.hungerMoney;
                    expIncrement = configData.hungerExp;
                    sendingMoney += moneyIncrement;
                    sendingExp += expIncrement;
                }
                else
                {
                    manager.GoalManager.getInstance().HandleGoal(GoalData.TYPE_COIN_SPENDER, -moneyIncrement);
                }
                break;
            case Actions.ACTION_LOVE:
                // Needs a GameObject. The SpineBird component is preferred and AnimatedBird is the
                // fallback; a null gObj throws here.
                birdController = gObj.GetComponent<SpineBird>();
                if (birdController == null)
                {
                    birdController = gObj.GetComponent<AnimatedBird>();
                }
                BirdData birdData = birdController.birdData;
                if (Global.currentViewMode == Global.ViewMode.viewModeOwn)
                {
                    // Exp scales with the share of happiness still missing. For example, happyExp
                    // 10, maxValue 100 and happy 40 give ceil(10*60/100) = 6. Friend mode uses the
                    // *Friend config values instead.
                    expIncrement = (int)System.Math.Ceiling(configData.happyExp * (birdData.maxValue - birdData.happy) / birdData.maxValue);
                    moneyIncrement = configData.happyMoney;
                }
                else
                {
                    expIncrement = (int)System.Math.Ceiling(configData.happyExpFriend * (birdData.maxValue - birdData.happy) / birdData.maxValue);
                    moneyIncrement = configData.happyMoneyFriend;
                }
                // The love goal is credited with the coin reward, not with the exp.
                manager.GoalManager.getInstance().HandleGoal(GoalData.TYPE_LOVE_BIRD, moneyIncrement);
                sendingExp += expIncrement;
                sendingMoney += moneyIncrement;
                break;
            // Takes either a bird GameObject or a BirdData. A non-zero feather price takes
            // precedence, so a sale pays feathers or coins, never both. Only sendingExp is
            // updated.
            case Actions.ACTION_SELL_BIRD:
                if (gObj != null)
                {
                    birdController = gObj.GetComponent<SpineBird>();
                    if (birdController == null)
                    {
                        birdController = gObj.GetComponent<AnimatedBird>();
                    }
                    birdData = birdController.birdData;
                }
                else
                    birdData = actionObject as BirdData;

                expIncrement = birdData.sellExp;

                if (birdData.sellPriceFeather == 0)
                {
                    moneyIncrement = birdData.sellPriceCoins;
                }
                else
                {
                    featherIncrement = birdData.sellPriceFeather;
                }

                sendingExp += expIncrement;
                manager.GoalManager.getInstance().HandleGoal(GoalData.TYPE_SELL_X_BIRD);
                break;
            case Actions.ACTION_SELL_ITEM:
                // Same source and price rules as a bird sale. No goal is reported and no sending
                // counter changes.
                ItemData item;
                if (gObj != null)
                {
                    item = gObj.GetComponent<ItemController>().itemData;
                }
                else
                    item = actionObject as ItemData;
                expIncrement = item.sellExp;
                if (item.sellPriceFeather == 0)
                {
                    moneyIncrement = item.sellPriceCoins;
                }
                else
                {
                    featherIncrement = item.sellPriceFeather;
                }
                break;
            case Actions.ACTION_CLAIM_GOAL:
                // Grants all three rewards from the goal and adds each one to its sending counter.
                GoalData goalData = (GoalData)actionObject;
                moneyIncrement = goalData.GoalReward.coin;
                expIncrement = goalData.GoalReward.exp;
                featherIncrement = goalData.GoalReward.feather;
                sendingMoney += moneyIncrement;
                sendingExp += expIncrement;
                sendingFeather += featherIncrement;
                gameScene.callSyncCage();
                break;
            case Actions.ACTION_SKIP_GOAL:
                // actionObject must be a boxed int holding the feather cost; unboxing any other
                // type throws InvalidCastException.
                featherIncrement = -(int)actionObject;
                sendingFeather += featherIncrement;
                gameScene.callSyncCage();
                break;
            case Actions.ACTION_CLAIM_PEARL:
                featherIncrement = DataManager.GetInstanse().userData.configData.oysterClaimFeather;
                sendingFeather += featherIncrement;
                break;
            case Actions.ACTION_INSTANT_GROW:
                featherIncrement = -(int)actionObject;
                sendingFeather += featherIncrement;
                break;
            case Actions.ACTION_CHEST:
                // A friend's chest gives exp and coins only and leaves chest state alone. The
                // user's own chest also gives feathers and marks the chest empty.
                if (Global.currentViewMode == Global.ViewMode.viewModeFriend)
                {
                    expIncrement = configData.friendChestExp;
                    moneyIncrement = configData.friendChestMoney;
                }
                else
                {
                    expIncrement = configData.chestExp;
                    moneyIncrement = configData.chestMoney;
                    featherIncrement = configData.chestFeather;
                    sendingFeather += featherIncrement;
                    DataManager.GetInstanse().userData.isChestEmpty = true;
                }
                manager.GoalManager.getInstance().HandleGoal(GoalData.TYPE_EMPTY_CHEST, moneyIncrement);
                break;
            case Actions.ACTION_CAGE_CLEAN:
                // Friend and own cages differ only in which config rewards apply.
                if (Global.currentViewMode == Global.ViewMode.viewModeFriend)
                {
                    expIncrement = configData.cleanFriendCageExp;
                    moneyIncrement = configData.cleanFriendCageMoney;
                }
                else
                {
                    expIncrement = configData.cleanCageExp;
                    moneyIncrement = configData.cleanCageMoney;
                }
                manager.GoalManager.getInstance().HandleGoal(GoalData.TYPE_CLEAN_CAGE, moneyIncrement);
                break;
            case Actions.ACTION_BUY_THEME:
                // A non-zero feather price means the theme is charged in feathers; otherwise its
                // coin Price is charged.
                ShopItemData curTheme = (ShopItemData)actionObject;
                expIncrement = 0;
                if (curTheme.BuyPriceFeather == 0)
                {
                    moneyIncrement = -curTheme.Price;
                }
                else
                {
                    featherIncrement = -curTheme.BuyPriceFeather;
                }
                break;
            case Actions.ACTION_BUY_OFFER:
                featherIncrement = -(int)actionObject;
                sendingFeather += featherIncrement;
                gameScene.callSyncCage();
                break;
            case Actions.ACTION_GET_REWARDED_FEATHER:
                // featherIncrement is 0 before this line, so += acts as assignment. The reward is
                // not added to sendingFeather.
                featherIncrement += (int)actionObject;
                gameScene.callSyncCage();
                break;
            case Actions.ACTION_ADD_FEATHER:
                featherIncrement = (int)actionObject;
                sendingFeather += featherIncrement;
                gameScene.callSyncCage();
                break;
            case Actions.ACTION_ADD_COIN:
                moneyIncrement = (int)actionObject;
                sendingMoney += moneyIncrement;
                gameScene.callSyncCage();
                break;
            default:
                break;
        }

        // Deltas are applied in the same step for every action, including the ones with no case,
        // which add zero.
        userData.coin += moneyIncrement;
        userData.feather += featherIncrement;
        userData.experience += expIncrement;

        /* Check for levelup */
        if (userData.experience >= configData.leveling[userData.level])
        {
            userData.LevelUp();
            manager.DialogManager.GetInstance().ShowLevelUpDialog(StringsConstants.levelUpTitle, StringsConstants.levelUpDesc, userData.level.ToString(), StringsConstants.ok, new EventDelegate.Callback(CloseLevelUpDialog));
            manager.GoalManager.getInstance().UpdateGoalsFromDb();
            if (gameScene.goalsDialogScript != (null))
            {
                gameScene.goalsDialogScript.UpdateGoalView(manager.GoalManager.getInstance().GetCurrentGoals(true));
            }
        }
        // These are read after any LevelUp so the progress bar uses the new level's bounds. level
        // must be at least 1 and less than leveling's length for these indexes.
        int newLevel = userData.level;
        int nextLvlExp = configData.leveling[userData.level];
        int prevLvlExp = configData.leveling[userData.level - 1];

        /* Animations for coin and exp */
        if (showPopupMessage)
        {
            // With a source object, one popup is spawned per non-zero delta (type 3 exp, 1 coin, 2
            // feather). This path neither updates the HUD labels nor saves.
            if (gObj != null)
            {
                GameObject gObject;
                Vector2 gPosition = (Vector2)gObj.transform.position;

                Vector2 convertedGPosition = (Vector2)Camera.main.WorldToViewportPoint(gPosition);
                Vector2 gameObjectPosition = (Vector2)InputController.GetInstance().uiCamera.ViewportToWorldPoint(convertedGPosition);

                if (expIncrement != 0)
                {
                    /* Incrementing Exp */
                    AnimateMoney(gObj, expIncrement, 3);
                }
                /* Rearranging Exp and Coin, as exp is appended to the gameobject animation */
                if (moneyIncrement != 0)
                {
                    /* Incrementing Money */
                    gameObjectPosition = new Vector2(gameObjectPosition.x, gameObjectPosition.y - 0.15f);
                    Color color = new Color(255f / 255f, 189f / 255f, 66f / 255f);

                    string money = moneyIncrement + " COIN";

					if (moneyIncrement > 0) {
						money	= "+ " + moneyIncrement + " COIN";
					}

					AnimateMoney(gObj, moneyIncrement, 1);
                }

                if (featherIncrement != 0)
                {
                    if (moneyIncrement > 0)
                        gameObjectPosition = new Vector2(gameObjectPosition.x, gameObjectPosition.y - ((float)0.30));
                    else
                        gameObjectPosition = new Vector2(gameObjectPosition.x, gameObjectPosition.y - ((float)0.15));

                    Color color = new Color(255f / 255f, 0f / 255f, 00f / 255f);
					//showing feathers
                    AnimateMoney(gObj, featherIncrement, 2);
                }
            }
            else
            {
                Color color = new Color(0f / 255f, 143f / 255f, 179f / 255f);
                Util.ShowToastMassage("+ " + expIncrement + " EXP", color, 0f);
                color = new Color(255f / 255f, 189f / 255f, 66f / 255f);

                string money = moneyIncrement + " COIN";

                if (moneyIncrement > 0) {
					money	= "+ " + moneyIncrement + " COIN";
				}

				Util.ShowToastMassage(money, color, 0f);
                gameScene.coinsLabel.text = userData.coin.ToString();

                /* Setting values in progress bar */
                gameScene.setExp(userData.experience, nextLvlExp, prevLvlExp, newLevel);

                //showing feathers
                gameScene.SetFeathers(userData.feather);
                PreferenceManager.getInstance().saveUserData(true, true, true);
            }
        }
        else
        {
            // Without popups, the HUD is refreshed directly from the updated totals and all three
            // user data parts are saved.
            gameScene.coinsLabel.text = userData.coin.ToString();
            gameScene.setExp(userData.experience, nextLvlExp, prevLvlExp, newLevel);

            //showing feathers
            gameScene.SetFeathers(userData.feather);
            PreferenceManager.getInstance().saveUserData(true, true, true);
        }
    }

    /// <summary>
    /// Maps the object's world position to a screen point through the main camera, then to a world
    /// point through the UI camera. It spawns coinPrefab there as a child of the UI camera and
    /// tweens it up 0.33 over TOAST_TIME. iTween finds the named start and complete handlers by
    /// method name.
    /// </summary>
    public void AnimateMoney(GameObject actionGameObject, int coinCount, int type)
    {
        GameObject coinObject;
        /* instantiating toast on camera */
        Vector2 position = (Vector2)Camera.main.WorldToScreenPoint(actionGameObject.transform.position);
        position = (Vector2)InputController.GetInstance().uiCamera.ScreenToWorldPoint(position);
        coinObject = NGUITools.AddChild(InputController.GetInstance().uiCamera.gameObject, coinPrefab);

        /* Setting Toast Position */
        coinObject.transform.position = new Vector3(position.x, position.y);

        /* Setting Toast value */
        CoinPrefab currentToast = coinObject.GetComponent<CoinPrefab>();
        currentToast.text.text = "+" + coinCount;
        currentToast.SetType(type);  // 1 is for coin, 2 is for feather, 3 is for exp
        coinObject.GetComponent<CoinPrefab>().SetValues();
        // The first popup uses the current delay, and each later one adds 0.4. Starting from 0,
        // the exp, coin and feather popups of one action get delays 0, 0.4 and 0.8.
        if (isAnimating)
        {
            tweenDelay += 0.4f;
        }
        // The sprite and text are hidden at spawn; nothing in this method turns them back on.
        currentToast.sprite.gameObject.SetActive(false);
        currentToast.text.gameObject.SetActive(false);
        /* Toast animation */
        iTween.MoveBy(coinObject, iTween.Hash("y", 0.33f,
                                              "easetype", iTween.EaseType.easeOutSine,
                                              "onstart", "OnActionTweenStart",
                                              "oncomplete", "OnCoinComplete",
                                              "time", Constants.TOAST_TIME, "delay", tweenDelay));

        isAnimating = true;
    }
    /* After levelup */
    public void CloseLevelUpDialog()
    {
        manager.DialogManager.GetInstance().HideLevelUp();
        gameScene.BlockButtonsByLevel();
    }

    /// <summary>
    /// Shorthand with no object and no popups. It suits only actions that never read actionObject,
    /// such as FEED, CHEST, CAGE_CLEAN, CLAIM_PEARL and CREATE_CLAN.
    /// </summary>
    public void DoAction(Actions action)
    {
        DoAction(action, null, false);
    }
}
