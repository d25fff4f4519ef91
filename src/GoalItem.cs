/*
 * Fills one goal row from a GoalData. InitGoalItem sets the texts, the reward layouts and the
 * Claim or Skip buttons by status. SetGoalItemImage chooses a sprite, a downloaded shop image or a
 * spine bird preview. A download is deferred: InitImageLoad only stores the goal and raises a
 * flag, and the next Update runs LoadImage, which also arms the go-to-shop button for the goal's
 * Value. Skipping or claiming sets the goal to STATUS_CLAIMED, runs the matching action, saves it
 * with DbAdapter, and then UpdateView refreshes GoalManager and the goals dialog.
 */
using data;
using manager;
using System.Collections;
using UnityEngine;
using Table = util.Table;
using Util = util.Util;
using DG.Tweening;
using Ease = util.TweenEase;
using System;
using System.IO;
using util;
using System.Collections.Generic;

public class GoalItem : MonoBehaviour
{ 
	private GoalData curGoalData;
	public UISprite GoalItemimage;
	public UITexture IconTexture;
	public UILabel Title,Desc,Value,Hint,CoinLabel,ExpLabel,FeatherLabel,ItemLabel,BirdUnlockLabel,ItemUnlockLabel,skipPriceLbl;
	public UIButton ClaimBtn,SkipBtn,GoToItemBtn;
	public GameObject CoinLayout, ExpLayout, FeatherLayout, ItemLayout, BirdUnlockLayout,ItemUnlockLayout;
    public GameScene gameScene;
    public GameObject rewardsTable;
    public string goToCategory { get; set; }
    public int goToShopId { get; set; }
    public int SkipPrice { get; set; }
    
	void Start()
    {
        // gameScene is public and can be assigned from outside, but this lookup overwrites it on
        // Start. GoToShop, SkipGoal and UpdateView all depend on it.
        gameScene = Camera.main.GetComponent<GameScene>();
    }
    private bool isItem;
    void Update()
    {
        // The flag is cleared after LoadImage so each InitImageLoad triggers exactly one download.
        if (downloadImage)
        {
            LoadImage();
            downloadImage = false;
        }
    }


    private bool downloadImage = false;
    GoalData goalData;
    private void LoadImage()
    {
        string imgUrl = string.Empty;
        // Only the two item goal types count as items. Every other type sent here, including
        // TYPE_HAVE_X_BIRD_Y_ID_Z_CAGE, looks up a bird.
        if (goalData.Type == GoalData.TYPE_GET_X_OF_Y_ITEM || goalData.Type == GoalData.TYPE_HAVE_X_ITEM_Y_ID_Z_CAGE)
        {
            isItem = true;
            if (ShopDataManager.GetInstance().GetItemById(goalData.Value.ToString()) != null)
            {
                imgUrl = ShopDataManager.GetInstance().GetItemById(goalData.Value.ToString()).Url;
            }
            // The target folder is created before Download writes into it.
            if(!Directory.Exists (Constants.SHOP_ITEM_PATH))
                Directory.CreateDirectory (Constants.SHOP_ITEM_PATH);
            HttpClientManager.getInstance().Download(imgUrl, Constants.SHOP_ITEM_PATH,false,ImgDownloadComplete);
        }
        else
        {
            isItem = false;
            if (ShopDataManager.GetInstance().GetBirdById(goalData.Value.ToString()) != null)
            {
                imgUrl = ShopDataManager.GetInstance().GetBirdById(goalData.Value.ToString()).Url;
            }
            if (!Directory.Exists (Constants.SHOP_BIRD_PATH))
				Directory.CreateDirectory (Constants.SHOP_BIRD_PATH);
            HttpClientManager.getInstance().Download(imgUrl, Constants.SHOP_BIRD_PATH, false, ImgDownloadComplete); 
        }

        // in case of item or bird, set btn goto
        SetGoToShopBtn(isItem);       
    }
    
    private void SetGoToShopBtn(bool isItem)
    {
        GoToItemBtn.gameObject.SetActive(true);
        // The goal's Value is both the shop id to open and the key for the category lookup.
        goToShopId = goalData.Value;
        goToCategory = ShopDataManager.GetInstance().GetCategoryById(goToShopId.ToString(), isItem);
    }
    
    public void GoToShop()
    {
        // The shop opens only in the user's own view mode; anywhere else, a warning toast appears.
        if (util.Global.currentViewMode == Global.ViewMode.viewModeUser)
        {
            gameScene.goalsDialogScript.Hide();
            gameScene.ShopDialogScript.Show();
            gameScene.ShopDialogScript.ShowShopView(this.goToCategory, this.goToShopId.ToString());
        }
        else
        {
            Util.ShowToastMassage(StringsConstants.friendsCageWarning, Color.white, Constants.TOAST_TIME);
        }
    }

    public void InitImageLoad(GoalData goalData)
    {
        this.downloadImage = true;
        this.goalData = goalData;
    }

	/// <summary>
	/// Falls back to a UITexture on this object and quietly does nothing if there is none. The path
	/// must already be a key in DataLoader's textures.
	/// </summary>
	public void ImgDownloadComplete (string path)
	{
		if(IconTexture==null){
			IconTexture = this.GetComponent<UITexture>();
			if(IconTexture==null)
				return;
		}
		IconTexture.mainTexture = loader.DataLoader.getInstance ().textures [path];
	}

    public void SetGoalItemImage(GoalData goalData)
    {
        int goalType=goalData.Type;

        // Id-based goals get a downloaded icon and the colour goal gets a spine preview. Every
        // other goal uses the sprite "goal_" plus its type, so type 4 uses goal_4.
        if (goalData.Type == GoalData.TYPE_GET_X_OF_Y_ITEM || goalData.Type == GoalData.TYPE_HAVE_X_BIRD_Y_ID_Z_CAGE || goalData.Type == GoalData.TYPE_HAVE_X_ITEM_Y_ID_Z_CAGE)
        {
            InitImageLoad(goalData);
            this.IconTexture.gameObject.SetActive(true);
            this.GoalItemimage.gameObject.SetActive(false);
        }
        else if (goalData.Type == GoalData.TYPE_HAVE_X_OF_Y_BIRDS_WITH_W_EXACT_COLORS_IN_Z_CAGE)
        {
            this.IconTexture.gameObject.SetActive(true);
            this.GoalItemimage.gameObject.SetActive(false);
            LoadGaolSpine(goalData);
        }
        else
        {
            this.IconTexture.gameObject.SetActive(false);
            this.GoalItemimage.gameObject.SetActive(true);
            this.GoalItemimage.spriteName = "goal_" + goalType;
        }
    }

	public void InitGoalItem (GoalData goalData)
	{
		this.curGoalData = goalData;
		Title.text = goalData.Title;
        // GOALS_DESCRIPTION is indexed by Type - 1, so goal types start at 1.
        Desc.text = goalData.GetSmallDescription(Constants.GOALS_DESCRIPTION[goalData.Type - 1]);
        Desc.text = goalData.Description;

        SetGoalItemImage(goalData);
        
        // The progress text is shown only for counted goals; a Count of 0 leaves Value untouched
        // here.
        if(goalData.Count!=0)
        {
            Value.enabled = true;
            Value.text=goalData.CurCount + " / " + goalData.Count;
        }
		
		// Each reward layout is shown only for a positive amount or a non-empty id.
		if (goalData.GoalReward.coin > 0) {
			CoinLayout.SetActive (true);
			CoinLabel.text = string.Empty + goalData.GoalReward.coin;
		} else
			CoinLayout.SetActive (false);

		if (goalData.GoalReward.exp > 0) {
			ExpLayout.SetActive (true);
			ExpLabel.text = string.Empty + goalData.GoalReward.exp;
		} else
			ExpLayout.SetActive (false);

        if(goalData.GoalReward.feather>0)
        {
            FeatherLayout.SetActive(true);
			FeatherLabel.text = string.Empty + goalData.GoalReward.feather;
        }
        else
            FeatherLayout.SetActive(false);

		if (!String.IsNullOrEmpty (goalData.GoalReward.item)) {
			ItemLayout.SetActive (true);
			// Item and unlock rewards store a numeric string that indexes configData.specie, and
			// that entry's name is shown.
			ItemLabel.text = DataManager.GetInstanse ().userData.configData.specie[int.Parse (goalData.GoalReward.item)].name;
		} else
			ItemLayout.SetActive (false);
        if (!String.IsNullOrEmpty(goalData.GoalReward.unlockItem))
        {
            ItemUnlockLayout.SetActive(true);
            ItemUnlockLabel.text =DataManager.GetInstanse ().userData.configData.specie[int.Parse (goalData.GoalReward.unlockItem)].name;
        }
        else
            ItemUnlockLayout.SetActive(false);
        if (!String.IsNullOrEmpty(goalData.GoalReward.unlockBird))
        {
            BirdUnlockLayout.SetActive(true);
			BirdUnlockLabel.text = DataManager.GetInstanse ().userData.configData.specie[int.Parse (goalData.GoalReward.unlockBird)].name;
        }
        else
            BirdUnlockLayout.SetActive(false);
        // An open counted goal shows Skip and its progress. A completed goal shows Claim. An open
        // goal with Count 0 shows Skip without progress.
        if (goalData.Status != GoalData.STATUS_COMPLETED && goalData.Count != 0)
        {
            ClaimBtn.gameObject.SetActive(false);
            SkipBtn.gameObject.SetActive(true);
            Value.gameObject.SetActive(true);
            Value.text = string.Empty + goalData.CurCount + " / " + goalData.Count;
        }
        else
        {
            if (goalData.Status == GoalData.STATUS_COMPLETED)
            {
                ClaimBtn.gameObject.SetActive(true);
                SkipBtn.gameObject.SetActive(false);
                Value.gameObject.SetActive(false);
            }
            else
            {
                ClaimBtn.gameObject.SetActive(false);
                SkipBtn.gameObject.SetActive(true);
                Value.gameObject.SetActive(false);
            }
        }
        if (!String.IsNullOrEmpty(goalData.Hint))
        {
            Hint.enabled = true;
            Hint.text = StringsConstants.hint + goalData.Hint;
        }
        else
        {
            Hint.enabled = false;
        }
        // Reposition lays out the table again after its reward children were switched on or off.
        rewardsTable.GetComponent<UITable>().Reposition();
        // The skip price comes from config on every init, and SkipGoal's confirm handler reads
        // that same value.
        SkipPrice = DataManager.GetInstanse().userData.configData.goalSkipFeather;
        skipPriceLbl.text = SkipPrice.ToString();
        EventDelegate.Add(GoToItemBtn.GetComponent<UIButton>().onClick, GoToShop);
        EventDelegate.Add(SkipBtn.onClick, SkipGoal);

	}

    public void SkipGoal()
    {
        
		// Asks for confirmation with the price. If feathers are short, the buy dialog opens;
		// otherwise the goal is marked claimed, charged through ACTION_SKIP_GOAL, saved and the
		// view refreshed.
		DialogManager.GetInstance().ShowAlertDialog(null, String.Format(StringsConstants.skipGoalMessage, SkipPrice), StringsConstants.ok, StringsConstants.cancel, false, delegate
		{
            if (DataManager.GetInstanse().userData.feather < SkipPrice)
            {
                gameScene.buyFeathersDialog.Show();
            }
            else
            {
                GoalData tempGoal = curGoalData;
                tempGoal.Status = GoalData.STATUS_CLAIMED;
                ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_SKIP_GOAL, SkipPrice, false);
                DbAdapter.GetInstance().CreateOrUpdateGoal(tempGoal);
                UpdateView();
                DialogManager.GetInstance().HideAlertDialog();
                // Logs the skip as an analytics event with the goal id and the user's level.
                gameScene.googleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("Skip Goal")
                .SetEventAction("Goal Id: " + curGoalData.Id.ToString())
                .SetEventLabel("User level: " + DataManager.GetInstanse().userData.level.ToString()));
            }
        }, DialogManager.GetInstance().HideAlertDialog, null, false);
    }

    public void UpdateView()
    {
        // The current goals are recomputed before the dialog redraws, so the claimed goal drops
        // out of the list that is passed in.
        GoalManager.getInstance().UpdateCurrentGoals();
        if (gameScene.goalsDialogScript != null)
        {
            gameScene.goalsDialogScript.UpdateGoalView(GoalManager.getInstance().GetCurrentGoals(true));
        }
    }

	/// <summary>
	/// Runs ACTION_CLAIM_GOAL with the goal itself, whose status is already STATUS_CLAIMED, and
	/// then persists it.
	/// </summary>
	public void InitClaim ()
	{
		GoalData tempGoal = curGoalData;
		tempGoal.Status = GoalData.STATUS_CLAIMED;
		ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_CLAIM_GOAL, tempGoal, false);
		DbAdapter.GetInstance().CreateOrUpdateGoal(tempGoal);
        UpdateView();
	}

    public void LoadGaolSpine(GoalData goalData)
    {

        // Shuffles the goal's colours and clears the old texture and any earlier preview children,
        // then loads a spine bird for goalData.Value into IconTexture.
        IList birdColors = Util.ShuffleBirdColors(goalData.goalParams.colours);
        IconTexture.mainTexture = null;
        while (IconTexture.transform.childCount>0)
        {
            NGUITools.Destroy(IconTexture.transform.GetChild(0).gameObject);
        }
        OptimalSpineManager.GetInstance().LoadOptimal("" + goalData.Value, new BirdProperties(birdColors, 0), IconTexture, false, 1.0f);
    }
}
