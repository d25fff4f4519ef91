/*
 * Lists the player's gifts as rows in a grid and sizes the background to show at most three rows.
 * The first InitGiftDialog call measures the default layout and builds the rows once; later calls
 * only record the basket. RemoveGift drops one row and can step the basket's sprite back one
 * frame.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using DG.Tweening;
using manager;
using data;
using item;
using loader;
using util;

public class GiftDialog : Dialog {
  public UIPanel giftDragablePanel;
  public UIWidget background;

  private Vector2 backDefaultSize;
  private float gridDefaultPos;

  public UILabel noGifts;
  public GameObject gridView;
  public GameObject giftItemPrefab;
  public GiftData curGiftData;

  private UIGrid uiGrid;
  private UISprite gridSprite;
  private GiftItem giftItem;
  private IList<GiftItem> giftItemList = new List<GiftItem> ();
  private IList<GiftData> giftsList = new List<GiftData> ();
  private ItemController userBasket;
  private int currentGiftsCount;

  /// <summary>
  /// Part of the background height not taken by rows: the default height minus three item heights.
  /// </summary>
  private int difY;
  private int itemHeight;
  private bool isFirstTime = true;
  private float itemWorldHeight;
  private bool emptyGiftBox;

  const int maxCount = 3;


  private GameScene gameScene;

  public void CreateGiftItem (GiftData data, int index) {
    try {
      GameObject giftItemObj = NGUITools.AddChild (gridView, giftItemPrefab);
      GiftItem giftItemScript = giftItemObj.GetComponent <GiftItem> ();
      giftItemScript.InitGiftItem (data, index);

      giftItemList.Add (giftItemScript);
    } catch (Exception e) {
      Debug.Log (e.Message);
      Debug.Log (e.StackTrace);
      throw e;
    }


    uiGrid.Reposition ();
  }

  public void InitGiftDialog (IList<GiftData> listData, ItemController userBasket) {
    if (isFirstTime) {
      gameScene = Camera.main.GetComponent <GameScene>();
      uiGrid = gridView.GetComponent <UIGrid> ();
      backDefaultSize = new Vector2 (background.width, background.height);
      gridDefaultPos = uiGrid.gameObject.transform.localPosition.y;
      itemHeight = giftItemPrefab.GetComponent <GiftItem> ().background.height;
      // Example: a default height of 400 and an item height of 100 give difY 100.
      difY = (int) backDefaultSize.y - maxCount * itemHeight;

      giftsList = listData;
      CreateGifsList ();
      isFirstTime = false;
    }

    if (giftsList == null || giftsList.Count == 0) {
      NoGifts ();
      return;
    }
    noGifts.gameObject.SetActive (false);

    this.userBasket = userBasket;


    uiGrid.Reposition ();
  }

  public void CreateGifsList () {
    currentGiftsCount = giftsList.Count;
    for (int i = 0; i < giftsList.Count; i++) {
      CreateGiftItem (giftsList [i], i);
    }

    if (currentGiftsCount < maxCount) {
      // With fewer than three gifts, the grid moves down by half the height of the empty rows.
      // Example: one gift with item height 100 moves it down (3 - 1) * 100 / 2 = 100.
      gridView.transform.localPosition = new Vector2 (0, gridDefaultPos - ((maxCount - currentGiftsCount) * itemHeight / 2));
    }
    ChnangePanelSize (currentGiftsCount);
  }

  public void RemoveGift (GiftData giftData) {
    foreach (var item in giftItemList) {
      // Gifts are matched by Id rather than by reference. The loop breaks right after removing,
      // because the list it walks has just changed.
      if (item.curGiftData.Id == giftData.Id) {
        if (giftsList.Contains (item.curGiftData)) {
          giftsList.Remove (item.curGiftData);
        }

        // Example: a basket with 4 frames steps back once fewer than 3 gifts remain.
        if (giftsList.Count < (userBasket.spriteRegions.Count - 1)) {
          userBasket.prevFrame ();
        }

        giftItemList.Remove (item);
        item.RemoveItem ();

        uiGrid.Reposition ();
        break;
      }

    }
  }
  public void NoGifts () {
    // Runs only once; the background becomes difY plus the label height.
    if (emptyGiftBox) {
      return;
    }
    emptyGiftBox = true;
    noGifts.text = StringsConstants.haveNoGifts;
    noGifts.gameObject.SetActive (true);
    background.height = difY + noGifts.height;
  }

  public void ChnangePanelSize (int count) {
    if (count < maxCount) {
      // Example: two gifts, item height 100 and difY 100 give a height of 300; three or more gifts
      // restore the default height.
      background.height = count * itemHeight + difY;
    } else {
      background.height = (int) backDefaultSize.y;
    }
  }
}
