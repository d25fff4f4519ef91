/*
 * Sends a random gift to the current friend. PutGift hides the dialog, picks a gift type with
 * GetRandomGiftType and an id from the matching config list, then shows the loading screen. It
 * posts the gift with the basket's user item id and the typed message. The server answer is handed
 * to the main thread, where AddGiftForFriendSuccess reports the goal, hides the loading screen,
 * advances the basket's sprite and stores the send time for that friend.
 */
using System;
using UnityEngine;
using DG.Tweening;
using manager;
using data;
using item;
using util;
using Random = UnityEngine.Random;

public class GiftsListDialog : Dialog {

  /// <summary>
  /// These values are both positions in giftsProbability and the cases PutGift switches on.
  /// </summary>
  const int GIFT_INDEX_BIRD = 0;
  const int GIFT_INDEX_ITEM = 1;
  const int GIFT_INDEX_COIN = 2;
  const int GIFT_INDEX_FEATHER = 3;
  const int GIFT_INDEX_ELIXIR = 4;

  private GameScene gameScene;
  private Vector2 textFieldWH;
  private Vector2 textFieldXY;
  private ItemController userBasket;
  public UIInput input;

  static readonly string GIFT_TYPE_BIRD = "bird";
  static readonly string GIFT_TYPE_ITEM = "item";
  static readonly string GIFT_TYPE_COIN = "coin";
  static readonly string GIFT_TYPE_FEATHER = "feather";
  static readonly string GIFT_TYPE_ELIXIR = "elixir";

  private bool isFirstTime = true;

  private void Start () {
    gameScene = Camera.main.GetComponent <GameScene> ();

  }

  public override void Show () {
    base.Show ();
  }

  public void InitGiftsListDialog (ItemController userBasket) {
    this.userBasket = userBasket;
    // The message field is emptied each time the dialog is prepared for a basket.
    input.value = string.Empty;
  }

  public void PutGift () {
    Hide ();
    int giftType = GetRandomGiftType ();
    int itemTypeId = 0;
    string itemType = GIFT_TYPE_BIRD;
    switch (giftType) {
    case GIFT_INDEX_BIRD:
      // Integer Random.Range excludes its upper bound, so the index spans the whole array;
      // GetRandomGiftType checks pool lengths before it returns a type.
      itemTypeId = DataManager.GetInstanse ().userData.configData.easterBirds [Random.Range (0, DataManager.GetInstanse ().userData.configData.easterBirds.Length)];
      itemType = GIFT_TYPE_BIRD;
      break;
    case GIFT_INDEX_ITEM:
      itemTypeId = DataManager.GetInstanse ().userData.configData.easterItems [Random.Range (0,DataManager.GetInstanse ().userData.configData.easterItems.Length)];
      itemType = GIFT_TYPE_ITEM;
      break;
    case GIFT_INDEX_COIN:
      itemTypeId = DataManager.GetInstanse ().userData.configData.giftCoins [Random.Range (0, DataManager.GetInstanse ().userData.configData.giftCoins.Length)];
      itemType = GIFT_TYPE_COIN;
      break;
    case GIFT_INDEX_FEATHER:
      
      itemTypeId = DataManager.GetInstanse ().userData.configData.giftFeathers [Random.Range (0, DataManager.GetInstanse ().userData.configData.giftFeathers.Length) ];
      itemType = GIFT_TYPE_FEATHER;
      break;
    case GIFT_INDEX_ELIXIR:
      // Elixir ids come from the scene rather than from a config array.
      itemTypeId = gameScene.GetRandomElixir ();
      itemType = GIFT_TYPE_ELIXIR;
      break;
    }


    DialogManager.GetInstance().ShowLoadingScreen();

    HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
    requestObject.onSuccess += OnSuccess;

    HttpClientManager.getInstance ().AddGiftForFriend (itemTypeId, itemType, DataManager.GetInstanse().userData.currentFriend.Id,
      userBasket.itemData.userItemId, input.value, requestObject);
  }

  public void OnSuccess (object jsonObject) {
    gameScene.RunOnMainThread (delegate {
      AddGiftForFriendSuccess (jsonObject);
    });
  }

  public void AddGiftForFriendSuccess (object jsonObject) {
    GoalManager.getInstance ().HandleGoal (GoalData.TYPE_PUT_GIFT);
    DialogManager.GetInstance().HideLoadingScreen();

    // Advances one frame per gift sent and stops at the last frame; GiftDialog.RemoveGift steps it
    // back.
    if (userBasket.curFrameIndex < userBasket.spriteRegions.Count - 1)
      userBasket.nextFrame ();

    // Milliseconds since the Unix epoch, divided by 1000 so the stored time is in seconds.
    long nowTime = (long)((DateTime.UtcNow - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds);
    PreferenceManager.getInstance().SetSentGifByReceiver(DataManager.GetInstanse ().userData.currentFriend.Id, (nowTime/1000));
  }

  /// <summary>
  /// Weighted pick. Example: weights 5,3,2 give a sum of 10; a roll of 6 walks 5 then 8 and returns
  /// index 1. Rolls run from 1 to the sum so that index 0 is reachable through the loop.
  /// </summary>
  public int GetRandomGiftType () {
    int probabilitySumm = 0;
    int[] prob = DataManager.GetInstanse ().userData.configData.giftsProbability;
    int randomIndex = 0;
    try {
      for (int i = 0; i < prob.Length; i++) {
        probabilitySumm += prob[i];
      }

      int random = Random.Range (1, probabilitySumm + 1);
      int count = 0;

      while (count < random) {
        count += prob[randomIndex++];
      }

      // The loop ends with randomIndex one past the bucket that reached the roll, hence the
      // decrement.
      randomIndex--;
    } catch (Exception e) {
      Debug.Log (e.Message + " " + e.StackTrace);
    }
    // A rolled type is kept only if its pool has entries; otherwise control drops to the fixed
    // fallback order below.
    switch (randomIndex) {
      case GIFT_INDEX_COIN: {
        if (DataManager.GetInstanse().userData.configData.giftCoins.Length > 0) {
          return randomIndex;
        }

        break;
      }

      case GIFT_INDEX_FEATHER: {
        if (DataManager.GetInstanse().userData.configData.giftFeathers.Length > 0) {
          return randomIndex;
        }

        break;
      }

      case GIFT_INDEX_BIRD: {
        if (DataManager.GetInstanse().userData.configData.easterBirds.Length > 0) {
          return randomIndex;
        }

        break;
      }

      case GIFT_INDEX_ITEM:
        {
          if (DataManager.GetInstanse().userData.configData.easterItems.Length > 0)
          {
            return randomIndex;
          }

          break;
        }

      case GIFT_INDEX_ELIXIR: {
        if (DataManager.GetInstanse().userData.configData.elixirDataList.Count > 0) {
          return randomIndex;
        }

        break;
      }
    }

    // Fallback takes the first non-empty pool in the order bird, item, coin, feather, elixir; if
    // every pool is empty, the rolled index is returned unchanged.
    if (DataManager.GetInstanse().userData.configData.easterBirds.Length > 0) {
      randomIndex = GIFT_INDEX_BIRD;
    } else if (DataManager.GetInstanse ().userData.configData.easterItems.Length > 0)
    {
      randomIndex = GIFT_INDEX_ITEM;
    }else if (DataManager.GetInstanse().userData.configData.giftCoins.Length > 0) {
      randomIndex = GIFT_INDEX_COIN;
    } else if (DataManager.GetInstanse().userData.configData.giftFeathers.Length > 0) {
      randomIndex = GIFT_INDEX_FEATHER;
    }else if (DataManager.GetInstanse().userData.configData.elixirDataList.Count > 0) {
      randomIndex = GIFT_INDEX_ELIXIR;
    }

    return randomIndex;
  }
}
