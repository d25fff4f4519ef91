/*
 * Shows a gift's title, description, sell price and a bird picture rendered into a texture; Show
 * hooks the cancel button to Hide, and Hide then calls Reset.
 */
using UnityEngine;
using DG.Tweening;
using manager;
using data;
using util;
using item;

public class GiftClaimDialog : Dialog {
  public UILabel title;
  public UILabel desc;
  public UILabel sell;
  public UITexture itemImage;
  public UIButton cancelBtn;
  public UIButton buyBtn;

  private FlingerItemData flingerItemData;
  private GameScene gameScene;

  // Use this for initialization
  void Start () {
    gameScene = Camera.main.GetComponent <GameScene> ();
  }

  // Update is called once per frame
  void Update () {

  }

  public void setTitle (string text) {
    title.text = text;
  }

  public void setDescription (string text) {
    desc.text = text;
  }

  public void setSellPrice (string price) {
    sell.text = "Sell " + price;
  }

  public void SetImage (OptimalData birdData) {
    OptimalSpineManager.GetInstance ().LoadOptimal (birdData.specie, new BirdProperties (birdData.colours, 0), itemImage, false, 1f);
  }

  public override void Show () {
    EventDelegate.Add (cancelBtn.onClick, Hide);
    base.Show ();
  }

  /// <summary>
  /// Clears the texture and destroys any objects the renderer left under the image, so the next
  /// picture starts from an empty slot.
  /// </summary>
  public void Reset () {
    itemImage.mainTexture = null;
    while (itemImage.transform.childCount > 0) {
      NGUITools.Destroy (itemImage.transform.GetChild (0).gameObject);
    }
  }

  public override void Hide () {
    base.Hide ();
    Reset ();
  }
}
