using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using manager;
using data;
using util;

/// <summary>
/// Opens a gift box by buying the gift-box item from the server.
/// </summary>
public class GiftContentDialog : Dialog {

  private GameScene gameScene;

  // Use this for initialization
  void Start () {
    gameScene = Camera.main.GetComponent <GameScene> ();
  }

  public void SetGiftBox () {
    Hide ();
    DialogManager.GetInstance ().ShowLoadingScreen ();

    HttpClientManager.RequestObject request = new HttpClientManager.RequestObject ();
    // The server answer comes off the main thread, so scene changes are posted back to it. The
    // item is added only after its resources finish downloading, and then the loading screen is
    // hidden. A failed purchase hides it too.
    request.onSuccess += delegate(object response) {
      gameScene.RunOnMainThread (delegate {
        IDictionary json = (IDictionary)response;
        loader.DataLoader.getInstance ().DownloadItemsResources ((IDictionary)json ["resources"], delegate {
          ItemData itemData = new ItemData ((IDictionary)json ["item"]);
          gameScene.AddItem (itemData);
          DialogManager.GetInstance ().HideLoadingScreen ();
        });
      });
    };
    request.onError += delegate(string errorMessage) { DialogManager.GetInstance ().HideLoadingScreen (); };
    HttpClientManager.getInstance ().BuyItem (
          Constants.GIFT_BOX_ID,
          "dir:1,x:-1,y:-1,flip:1,zoom:0",
          true,
          Global.sizeString,
          request);
  }
}
