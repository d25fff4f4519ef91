/*
 * Gives one place to show and hide the game's dialogs and loading overlays. Each call forwards to
 * a dialog component held by the GameScene found on the main camera; alert dialogs fall back to
 * the LoadingScene's alert when no GameScene exists. Show methods clear a button's earlier click
 * handlers before adding the new callback, so a dialog carries only the callbacks of its latest
 * showing. Bird and egg dialogs open or close only in home view mode.
 */
using creature;
using data;
using UnityEngine; 
using util;
using item; 

namespace manager
{
	public class DialogManager
	{
		private static DialogManager instance;
		private static GameObject dialogPrefab; 
		private static GameObject levelUpPrefab; 
		private static GameObject screenShotPrefab ; 
		/// <summary>
		/// Public and static; GetInstance fills it from Camera.main whenever it is null.
		/// </summary>
		public static GameScene gameScene ;
		private static LoadingScene loadingScene;
		public AlertDialog alertDialog;
		 
		private DialogManager ()
		{
		}

		/// <summary>
		/// Looks up the GameScene and LoadingScene on the main camera whenever either cached
		/// reference is null. A new object is made when none exists or no GameScene is found, so in
		/// a scene without a GameScene each call returns a fresh object with alertDialog unset.
		/// </summary>
		public static DialogManager GetInstance ()
		{
			if (gameScene == null) {
				gameScene = ((Camera)Camera.main).GetComponent<GameScene> ();
			}

			if (loadingScene == null) {
				loadingScene = ((Camera)Camera.main).GetComponent<LoadingScene> ();
			}

			if (instance == null || gameScene == null) {
				instance = new DialogManager ();
			}

			return instance;
		}

		public static void ClearInstance ()
		{
			instance = null;
		}

		/// <summary>
		/// Uses the GameScene's alert when there is one, else the LoadingScene's. Reset runs before
		/// wiring; onDialogClose is added to onHide rather than replacing it. A null cancelLblText
		/// hides the cancel button and centres the ok button at x 0, keeping its y. The close
		/// button, when enabled, calls HideAlertDialog. Green cancel styling is applied after Show.
		/// </summary>
		public void ShowAlertDialog (string title, string description, string okLblText, string cancelLblText, bool isCloseBtnExists, EventDelegate.Callback okBtnClick, EventDelegate.Callback cancelBtnClick, Dialog.DialogAction onDialogClose = null, bool greenCancel = false)
		{
			if (gameScene != null) {
				alertDialog = gameScene.alertDialogScript;  
			} else {
				alertDialog = loadingScene.alertDialogScript;
			}

			alertDialog.Reset ();

			if (onDialogClose != null) {
				alertDialog.onHide += onDialogClose;
			}

			alertDialog.setTitle (title);
			alertDialog.setDescription (description);
			alertDialog.setOkLabelText (okLblText);
			alertDialog.okButton.onClick.Clear ();

			alertDialog.cancelButton.onClick.Clear ();
			alertDialog.closeButton.onClick.Clear ();

			EventDelegate.Add (alertDialog.okButton.onClick, okBtnClick);
			if (cancelLblText != null) {
				alertDialog.setCancelLabelText (cancelLblText);
				EventDelegate.Add (alertDialog.cancelButton.onClick, cancelBtnClick);
			} else {
				alertDialog.cancelButton.gameObject.SetActive (false);
				alertDialog.okButton.transform.localPosition = (Vector2) new Vector2 (0, alertDialog.okButton.transform.localPosition.y);
			}

			if (isCloseBtnExists) {
				alertDialog.closeButton.gameObject.SetActive (true);
				EventDelegate.Add (alertDialog.closeButton.onClick, HideAlertDialog);
			} else {
				alertDialog.closeButton.gameObject.SetActive (false);
			}

			alertDialog.Show ();
			if (greenCancel) {
				alertDialog.ChangeToGreenCancel ();
			}
		}

		/// <summary>
		/// Needs a GameScene. The sell price shows birdData.sellPriceCoins as text; onDialogClose
		/// is added to onHide without a Reset first.
		/// </summary>
		public void ShowGiftClaimDialog (OptimalData birdData, string title, string description, EventDelegate.Callback okBtnClick, EventDelegate.Callback cancelBtnClick, Dialog.DialogAction onDialogClose = null)
		{
			GiftClaimDialog giftClaimDialog = gameScene.giftClaimDialog; 

			if (onDialogClose != null) {
				giftClaimDialog.onHide += onDialogClose;
			}

			giftClaimDialog.setTitle (title);
			giftClaimDialog.setDescription (description);
			giftClaimDialog.SetImage(birdData);
			giftClaimDialog.buyBtn.onClick.Clear ();
			giftClaimDialog.cancelBtn.onClick.Clear ();
			giftClaimDialog.setSellPrice (birdData.sellPriceCoins.ToString ());

			EventDelegate.Add (giftClaimDialog.buyBtn.onClick, okBtnClick);
			EventDelegate.Add (giftClaimDialog.cancelBtn.onClick, cancelBtnClick);

			giftClaimDialog.Show ();
		}

		public void HideGiftClaimDialog ()
		{
			gameScene.giftClaimDialog.Hide ();
		}

		/// <summary>
		/// Opens the alert only when it isn't already modal, then marks it modal, so later
		/// ShowOkDialog calls don't replace the open message until modalDialog is cleared.
		/// </summary>
		public void ShowOkDialog (string title, string description, string okLblText, EventDelegate.Callback okBtnClick, Dialog.DialogAction onHide = null)
		{
			if (gameScene != null) {
				alertDialog = gameScene.alertDialogScript;  
			} else {
				alertDialog = loadingScene.alertDialogScript;
			}			
			if (!alertDialog.modalDialog) {
				ShowAlertDialog (title, description, okLblText, null, false, okBtnClick, null, onHide);
			}

			alertDialog.modalDialog = true;
		}

		/// <summary>
		/// Hides whichever alert ShowAlertDialog would have picked.
		/// </summary>
		public void HideAlertDialog ()
		{
			if (gameScene != null) {
				gameScene.alertDialogScript.Hide ();
			} else {
				loadingScene.alertDialogScript.Hide ();
			}
		}
		 
		public void ShowLevelUpDialog (string title, string description, string level, string okLblText, EventDelegate.Callback okBtnClick)
		{
			LevelUpDialog levelUpDialog = gameScene.levelUpDialogScript;

			levelUpDialog.setTitle (title);
			levelUpDialog.setDescription (description);
			levelUpDialog.setLevel (level);
			levelUpDialog.setOkLabelText (okLblText);
			levelUpDialog.okButton.onClick.Clear ();
			EventDelegate.Add (levelUpDialog.okButton.onClick, okBtnClick);

			levelUpDialog.Show ();
		}

		/// <summary>
		/// In any view mode other than home, the call does nothing.
		/// </summary>
		public void ShowBirdDialog (FishAI fishAI)
		{
			if (Global.currentViewMode == Global.ViewMode.ViewModeHome) {
				gameScene.birdDialogScript.Show (fishAI);
			}
		}

		public void HideBirdDialog ()
		{
			if (Global.currentViewMode == Global.ViewMode.ViewModeHome) {
				gameScene.birdDialogScript.Hide ();
			}
		}

		public void ShowEggDialog (EggBirdAI eggBirdAI)
		{
			if (Global.currentViewMode == Global.ViewMode.ViewModeHome) {
				gameScene.eggDialogScript.Show (eggBirdAI);
			}
		}

        public void ShowSpineEggDialog(SpineEggBird eggBirdAI)
        {
            if (Global.currentViewMode == Global.ViewMode.ViewModeHome)
            {
                gameScene.eggDialogScript.Show(eggBirdAI);
            }
        }

        public void HideEggDialog ()
		{
			if (Global.currentViewMode == Global.ViewMode.ViewModeHome) {
				gameScene.eggDialogScript.Hide ();
			}
		}

		public void HideLevelUp ()
		{
			gameScene.levelUpDialogScript.Hide ();
		}

		/// <summary>
		/// Shows the overlay, sets isOpen and blocks UI touches; calls aren't counted, so one
		/// HideLoadingScreen undoes any number of shows.
		/// </summary>
		public void ShowLoadingScreen ()
		{ 
			gameScene.loadingDialog.gameObject.SetActive (true);
			gameScene.loadingDialog.isOpen = true;
			gameScene.GetComponent<InputController> ().DisableUITouches ();
		}

		/// <summary>
		/// Reverses ShowLoadingScreen, then calls onLoadingHide after touches are enabled again.
		/// </summary>
		public void HideLoadingScreen ()
		{
			gameScene.loadingDialog.gameObject.SetActive (false);
			gameScene.loadingDialog.isOpen = false;
			gameScene.GetComponent<InputController> ().EnableUITouches ();
			gameScene.loadingDialog.onLoadingHide ();
		}

		/// <summary>
		/// Same pattern as ShowLoadingScreen, on the black overlay; HideLoadingBlackScreen reverses
		/// it and calls onLoadingBlackHide.
		/// </summary>
		public void ShowLoadingBlackScreen ()
		{
			gameScene.loadingBlackDialog.gameObject.SetActive (true);
			gameScene.loadingBlackDialog.isOpen = true;
			gameScene.GetComponent<InputController> ().DisableUITouches ();
		}

		public void HideLoadingBlackScreen ()
		{
			gameScene.loadingBlackDialog.gameObject.SetActive (false);
			gameScene.loadingBlackDialog.isOpen = false;
			gameScene.GetComponent<InputController> ().EnableUITouches ();
			gameScene.loadingBlackDialog.onLoadingBlackHide ();
		}

		public void ShowItemPropertiesDialog(ItemController itemController)
		{
			gameScene.itemPropertiesDialogScript.Show(itemController, gameScene);
		}

		public void HideItemPropertiesDialog ()
		{
			gameScene.itemPropertiesDialogScript.Hide();
		}

		/// <summary>
		/// The dialog is set up with the bird before it is shown.
		/// </summary>
		public void ShowBirdRenameDialog(GameObject birdObject)
		{
			gameScene.renameBirdScript.InitDialog(birdObject);
			gameScene.renameBirdScript.Show ();
		}

		public void ShowCageRenameDialog()
		{
            gameScene.renameCageScript.Show();
		}

        public void ShowUserRenameDialog()
        {
            gameScene.renameUserScript.Show();
        }

        /// <summary>
        /// Shown first and initialised with the basket afterwards; ShowGiftDialog and
        /// ShowClaimedGiftDialog keep the same order.
        /// </summary>
        public void ShowGiftsListDialog(ItemController userBasket)
        {
            gameScene.giftsListDialogScript.Show();
            gameScene.giftsListDialogScript.InitGiftsListDialog(userBasket);
        }

        public void HideGiftsListDialog()
        {
            gameScene.giftsListDialogScript.Hide();
        }     
        
        public void ShowGiftDialog(System.Collections.Generic.IList<GiftData> listData, ItemController userBasket)
        {
            gameScene.giftDialogScript.Show();
            gameScene.giftDialogScript.InitGiftDialog(listData, userBasket);
        }

        public void HideGiftDialog()
        {
            gameScene.giftDialogScript.Hide();
        }

        public void ShowClaimedGiftDialog(GiftData giftData, ItemData itemData, BirdData birdData, bool addToInventory)
        {
            gameScene.claimedGiftDialogScript.Show();
            gameScene.claimedGiftDialogScript.InitClaimedGiftDialog(giftData, itemData, birdData, addToInventory);
        }

        public void HideClaimedGiftDialog()
        {
            gameScene.claimedGiftDialogScript.Hide();
        }

        public void ShowProducerItemDialog(ProducerItem item)
        {
            gameScene.producerItemDialog.Show(item);
        }

        public void HideProducerItemDialog()
        {
            gameScene.producerItemDialog.Hide();
        }
    }
}
