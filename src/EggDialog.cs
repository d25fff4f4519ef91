using System;
using UnityEngine;
using creature;
using data;
using manager;
using util;

/// <summary>
/// Dialog of an egg in the player's tank: the egg, the time left until it hatches and a button
/// that hatches it at once for feathers (free when little time is left), like the bird dialog's
/// instant grow.
/// </summary>
public class EggDialog : Dialog
{
	public UILabel birdName;
	public UILabel timerLabel;
	public UITexture image;
	public UIButton hatchBtn;
	public UILabel instantGrowLabel;
	public UILabel instantGrowFreeLabel;
	public UILabel instantGrowPriceLabel;

	private BirdController birdController;
	private GameScene gameScene;

	public void Show (EggBirdAI egg)
	{
		Show (egg.birdController);
	}

	public void Show (SpineEggBird egg)
	{
		Show (egg.birdController);
	}

	private void Show (BirdController birdController)
	{
		base.Show ();
		this.birdController = birdController;
		gameScene = Camera.main.GetComponent<GameScene> ();
		birdName.text = birdController.birdData.name;
		image.mainTexture = null;
		while (image.transform.childCount > 0) {
			NGUITools.Destroy (image.transform.GetChild (0).gameObject);
		}
		OptimalSpineManager.GetInstance ().LoadRouletteEgg (birdController.birdData.eggType, birdController.birdData.colours, image);
		UpdateTimer ();
		hatchBtn.onClick.Clear ();
		EventDelegate.Add (hatchBtn.onClick, InstantHatch);
	}

	/// <summary>
	/// Shows the time left and the hatch price, which falls as the time runs out.
	/// </summary>
	public void UpdateTimer ()
	{
		timerLabel.text = string.Format (StringsConstants.GROWS_DIALOG_TEXT, Util.convertTimeInSecondsToString (birdController.birdData.ageChangeTimeSeconds));
		int price = Util.CalculateInstantGrowFeather (birdController.birdData.ageChangeTimeSeconds, true);
		bool free = price <= 0;
		instantGrowPriceLabel.text = string.Empty + price;
		hatchBtn.normalSprite = free ? "egg_speedup_green" : "egg_speedup_blue";
		hatchBtn.pressedSprite = free ? "egg_speedup_green_pressed" : "egg_speedup_blue_pressed";
		instantGrowFreeLabel.gameObject.SetActive (free);
		instantGrowLabel.gameObject.SetActive (!free);
	}

	/// <summary>
	/// Without enough feathers the feather shop opens, or a toast when payment is disabled.
	/// </summary>
	public void InstantHatch ()
	{
		int price = Util.CalculateInstantGrowFeather (birdController.birdData.ageChangeTimeSeconds, true);
		if (DataManager.GetInstanse ().userData.feather >= price) {
			Hatch (price);
		} else if (DataManager.GetInstanse ().userData.configData.disablePayment) {
			Util.ShowToastMassage (StringsConstants.HAVE_NOT_MONEY, Color.white, Constants.TOAST_TIME);
		} else {
			gameScene.buyFeathersDialog.Show ();
			gameScene.GetComponent<InputController> ().EnableUITouches ();
		}
	}

	/// <summary>
	/// The egg becomes a teenager (its shake ends in the hatch); the feathers go to the egg hatch
	/// counter that the next cage sync sends.
	/// </summary>
	private void Hatch (int price)
	{
		Hide ();
		try {
			gameScene.instantGrowCount++;
			gameScene.ChangeBirdAge (birdController, BirdData.teenage);
			ActionManager.getInstanse ().eggHatchFeather += price;
			ActionManager.getInstanse ().DoAction (ActionManager.Actions.ACTION_INSTANT_GROW, price, false);
			Util.ShowToastMassage (StringsConstants.HATCH_SUCCESSFUL, Color.white, Constants.TOAST_TIME);
			gameScene.callSyncCage ();
			Util.SendSpeedupEvent (gameScene, "Hatch", price);
		} catch (Exception e) {
			HttpClientManager.getInstance ().SendLog (e);
		}
	}
}
