/*
 * Shows a completed goal with its icon and reward rows, but first waits for any open dialog to
 * close. Show either displays at once or chains itself to the open dialog's hide event and tries
 * again then. InitGoalCompleteDialog fills the labels and picks how the icon is drawn: a
 * downloaded shop image, a rendered bird, or a sprite named after the goal type.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using data;
using manager;
using util;
using loader;

public class GoalCompleteDialog : Dialog {

  public UISprite GoalItemimage;
  public UILabel rewardNote;
  public UILabel CoinLabel;
  public UILabel FeatherLabel;
  public UILabel ExpLabel;
  public UILabel BirdLabel;
  public UILabel ItemLabel;
  public UILabel BirdUnlockLabel;
  public UILabel ItemUnlockLabel;

  public UIButton ClaimBtn;

  public GameObject CoinLayout;
  public GameObject FeatherLayout;
  public GameObject ExpLayout;
  public GameObject BirdLayout;
  public GameObject ItemLayout;
  public GameObject BirdUnlockLayout;
  public GameObject ItemUnlockLayout;

  public UITexture IconTexture;

  private GameScene gameScene;
  /// <summary>
  /// The dialog this one is waiting on; while it is set, InitGoalCompleteDialog does nothing.
  /// </summary>
  public Dialog openDialog;


  void Start () {
  }

  public void Show (GoalData goal) {
    // Only the first open dialog in the list is used. If that dialog already has another dialog
    // queued, this one attaches to the queued dialog instead, so it shows after both.
    foreach (Dialog dl in InputController.GetInstance().dialogList)
    {
      if (dl.IsOpen)
      {
        if (dl.dialogToShow == null)
        {
          openDialog = dl;
        }
        else
        {
          openDialog = dl.dialogToShow;
        }
        openDialog.dialogToShow = this;
        break;
      }
    }
    if (openDialog != null)
    {
      // action is declared before it is assigned so the lambda can unsubscribe itself. attachedTo
      // is captured so the removal hits the same dialog even if openDialog changes. Clearing
      // openDialog before calling Show lets the retry scan the list afresh.
      Dialog.DialogAction action = null;
      Dialog attachedTo = openDialog;
      action = () => {
        attachedTo.onHide -= action;
        attachedTo.dialogToShow = null;
        openDialog = null;
        Show(goal);
      };
      openDialog.onHide += action;
    }
    else
    {
      InitGoalCompleteDialog(goal);
      base.Show();
    }
    
  }
  public void InitImageLoad (GoalData goalData) {
    gameScene = Camera.main.GetComponent<GameScene>();
    string goalItemUrl;

    // Item goals use the shop item's image, and every other type reaching here uses the shop
    // bird's; an id missing from the shop leaves the icon empty.
    if (goalData.Type == GoalData.TYPE_GET_X_OF_Y_ITEM || goalData.Type == GoalData.TYPE_HAVE_X_ITEM_Y_ID_Z_CAGE)
    {
      var shopItem = ShopDataManager.GetInstance().GetItemById(goalData.Value.ToString());
      if (shopItem == null)
        return;
      goalItemUrl = shopItem.Url;
      // The target folder is created before the download so the file has somewhere to be saved.
      if (!Directory.Exists(Constants.SHOP_ITEM_PATH))
        Directory.CreateDirectory(Constants.SHOP_ITEM_PATH);
      HttpClientManager.getInstance().Download(goalItemUrl, Constants.SHOP_ITEM_PATH, false,
        new HttpClientManager.DownloadCompleted(ImgDownloadComplete));
    }
    else
    {
      var shopBird = ShopDataManager.GetInstance().GetBirdById(goalData.Value.ToString());
      if (shopBird == null)
        return;
      goalItemUrl = shopBird.Url;
      if (!Directory.Exists(Constants.SHOP_BIRD_PATH))
        Directory.CreateDirectory(Constants.SHOP_BIRD_PATH);
      HttpClientManager.getInstance().Download(goalItemUrl, Constants.SHOP_BIRD_PATH, false,
        new HttpClientManager.DownloadCompleted(ImgDownloadComplete));
    }

  }

  public void ImgDownloadComplete (string path) {
    if (IconTexture == null) {
      return;
    }
    // The finished file's path is the key into the loader's texture cache.
    IconTexture.mainTexture = DataLoader.getInstance().textures[path];
  }

  public void SetGoalItemImage (GoalData goalData) {
    int type = goalData.Type;

    // Only these three types load a downloaded image, and the exact-colour bird goal renders a
    // bird. Every other type shows the sprite "goal_" + type; for example, type 5 gives "goal_5".
    if (goalData.Type == GoalData.TYPE_GET_X_OF_Y_ITEM || goalData.Type == GoalData.TYPE_HAVE_X_BIRD_Y_ID_Z_CAGE || goalData.Type == GoalData.TYPE_HAVE_X_ITEM_Y_ID_Z_CAGE)
    {
      InitImageLoad(goalData);
      GoalItemimage.gameObject.SetActive(false);
      IconTexture.gameObject.SetActive(true);
    }
    else if (goalData.Type == GoalData.TYPE_HAVE_X_OF_Y_BIRDS_WITH_W_EXACT_COLORS_IN_Z_CAGE)
    {
      IconTexture.gameObject.SetActive(true);
      GoalItemimage.gameObject.SetActive(false);
      LoadGaolSpine(goalData);
    }
    else
    {
      IconTexture.gameObject.SetActive(false);
      GoalItemimage.gameObject.SetActive(true);
      GoalItemimage.spriteName = "goal_" + type;
    }
  }

  public void InitGoalCompleteDialog (GoalData goalData) {
    if (openDialog != null)
    {
      return;
    }
    rewardNote.text = string.Format (StringsConstants.rewardNote, goalData.Title);

    // The old texture and render children are cleared first so a previous goal's icon never shows
    // under the new one.
    IconTexture.mainTexture = null;
    while (IconTexture.transform.childCount > 0) {
      NGUITools.Destroy (IconTexture.transform.GetChild (0).gameObject);
    }
    SetGoalItemImage (goalData);

    // Coins show for any nonzero amount, while experience and feathers show only when above zero.
    if (goalData.GoalReward.coin != 0) {
      CoinLayout.SetActive (true);
      CoinLabel.text = "" + goalData.GoalReward.coin;
    } else {
      CoinLayout.SetActive (false);
    }

    if (goalData.GoalReward.exp > 0) {
      ExpLayout.SetActive (true);
      ExpLabel.text = "" + goalData.GoalReward.exp;
    } else {
      ExpLayout.SetActive (false);
    }

    if (goalData.GoalReward.feather > 0) {
      FeatherLayout.SetActive (true);
      FeatherLabel.text = "" + goalData.GoalReward.feather;
    } else {
      FeatherLayout.SetActive (false);
    }

    // The id strings are parsed as integers to index the config's specie table for display names;
    // non-numeric text makes int.Parse throw.
    if (!string.IsNullOrEmpty (goalData.GoalReward.bird)) {
      BirdLayout.SetActive (true);
      BirdLabel.text = DataManager.GetInstanse ().userData.configData.specie [int.Parse (goalData.GoalReward.bird)].name;
    } else {
      BirdLayout.SetActive (false);
    }

    if (!string.IsNullOrEmpty (goalData.GoalReward.item)) {
      ItemLayout.SetActive (true);
      ItemLabel.text = DataManager.GetInstanse ().userData.configData.specie [int.Parse (goalData.GoalReward.item)].name;
    } else {
      ItemLayout.SetActive (false);
    }


    if (!string.IsNullOrEmpty(goalData.GoalReward.unlockItem))
    {
      ItemUnlockLayout.SetActive(true);
      ItemUnlockLabel.text = DataManager.GetInstanse().userData.configData.specie[int.Parse(goalData.GoalReward.unlockItem)].name;
    }
    else
    {
      ItemUnlockLayout.SetActive(false);
    }

    if (!string.IsNullOrEmpty(goalData.GoalReward.unlockBird))
    {
      BirdUnlockLayout.SetActive(true);
      BirdUnlockLabel.text = DataManager.GetInstanse().userData.configData.specie[int.Parse(goalData.GoalReward.unlockBird)].name;
    }
    else
    {
      BirdUnlockLayout.SetActive(false);
    }
  }

  public void ClaimCompletedGoal () {
  }

  private void LoadGaolSpine(GoalData goalData)
  {
    // Colours are shuffled before rendering, so their order can differ between showings.
    IList goalBirdOptimalColors = Util.ShuffleBirdColors(goalData.goalParams.colours);

    OptimalSpineManager.GetInstance().LoadOptimal(goalData.Value.ToString(),
      new BirdProperties(goalBirdOptimalColors, 0), IconTexture, false, 1f);
  }
}
