/*
 * Routes the first touch and the Escape key each frame to open dialogs, to the game world through
 * ScreenController, or to elixir and egg objects under the tap. Start finds the scene objects,
 * collects dialogList and subscribes to the dialog open and close events, and every later method
 * depends on those references. One Collider2D buffer sized to the dialog count is reused for each
 * point hit test. Opening a dialog disables BoxColliders on the UI panel, chat and ad icon;
 * closing one restores them, or only those of a dialog still open.
 */
using System;
using UnityEngine;
using util;
using loader;
using manager;
using data;

public class InputController : MonoBehaviour{
	public Camera uiCamera;

	public GameObject uiPanel;

	public GameObject uiRoot;

	private GameScene gameScene;

	/// <summary>
	/// Reused hit buffer for Physics2D.OverlapPointNonAlloc; its length, kept equal to
	/// dialogList.Length, caps how many colliders one test can report, and it is reallocated when
	/// that length changes.
	/// </summary>
	private Collider2D[] touchedColliders;

	private ScreenController screenController;

	private bool dragging;

	private bool newTouch;

	private bool longPressDetected;

	private float touchTime;

	private Collider2D colliderTodrag;

	private CagesDialog dialogToDrag;

	public GameObject dialogContainer;

	public Dialog[] dialogList;

	private Dialog openDialog;

	public static bool gamePaused;

	public static InputController instance;

	private bool isLogSent;

	/// <summary>
	/// Left at the default 0, so the three constants read as zero, one and two open dialogs.
	/// </summary>
	private static readonly int NO_OPEN_DIALOG;

	private static readonly int SINGLE_OPEN_DIALOG = 1;

	private static readonly int DIALOG_OPEN_IN_DIALOG = 2;

	private static readonly float LONG_TOUCH_TIME = 1f;

	/// <summary>
	/// One shared instance passed by SendMessage to every touch receiver, so a flag a receiver sets
	/// is visible here afterwards.
	/// </summary>
	private InputController.InputData inputData = new InputController.InputData();

	public bool IsUIEnabled
	{
		get;
		set;
	}

	public static InputController GetInstance()
	{
		if (InputController.instance == null)
		{
			InputController.instance = new InputController();
		}
		return InputController.instance;
	}

	private void Awake()
	{
	}

	private void Start()
	{
		try
		{
			this.uiRoot = GameObject.Find("UI Root (2D)");
			this.uiCamera = GameObject.Find("Camera").camera;
			this.uiPanel = GameObject.Find("UI Panel");
			this.dialogContainer = GameObject.Find("Dialog Container");
			this.screenController = GameObject.Find("ScreenLayer").GetComponent<ScreenController>();
			InputController.instance = this;
			this.gameScene = Camera.main.GetComponent<GameScene>();
			this.IsUIEnabled = true;
			this.dialogList = this.dialogContainer.GetComponentsInChildren<Dialog>(true);
			// These are static events, so the subscription outlives this component; the this ==
			// null checks in both handlers cover that.
			Dialog.onDialogOpened += new Dialog.DialogAction(this.DisableUITouches);
			Dialog.onDialogClosed += new Dialog.DialogAction(this.EnableUITouches);
		}
		catch (Exception ex)
		{
			manager.HttpClientManager.getInstance().SendLog(ex);
			Debug.LogException(ex);
		}
	}

	private void Update()
	{
		try
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				// Counts open dialogs but stops at two; the break comes before the assignment, so
				// openDialog stays the first open dialog. Example: dialogs 3 and 7 open give count
				// 2 with openDialog = dialog 3.
				int openDialogCount = InputController.NO_OPEN_DIALOG;
				for (int i = 0; i < this.dialogList.Length; i++)
				{
					Dialog dialog = this.dialogList[i];
					if (dialog.IsOpen)
					{
						openDialogCount++;
						if (openDialogCount == InputController.DIALOG_OPEN_IN_DIALOG)
						{
							break;
						}
						this.openDialog = dialog;
					}
				}
				// With exactly one dialog open and the shop showing content, Escape steps back to
				// the shop menu instead of closing it.
				if (openDialogCount == InputController.SINGLE_OPEN_DIALOG && this.gameScene.ShopDialogScript.IsOpen && this.gameScene.ShopDialogScript.CurrentMode == ShopDialog.ShopMode.content)
				{
					this.gameScene.ShopDialogScript.BackToMenuPanel();
				}
				else if (openDialogCount != InputController.NO_OPEN_DIALOG)
				{
					// Escape hides the dialog unless it is the breed lab mid-spin, the UI root is
					// inactive or the dialog is modal; in those cases the breed lab button shakes,
					// whichever dialog is open.
					if ((!(this.openDialog is BreedLabDialog) || !(this.openDialog as BreedLabDialog).isSpinMode) && this.uiRoot.activeSelf && !this.openDialog.modalDialog)
					{
						this.openDialog.Hide();
					}
					else
					{
						this.gameScene.breedLabScript.ShakeButton();
					}
				}
				// The ad dialog sits outside dialogList, so it is counted here; raising the count
				// keeps the quit prompt below from showing on the same press.
				if (AdDialogScript.instance != null && AdDialogScript.instance.IsOpen)
				{
					openDialogCount++;
					AdDialogScript.instance.Hide();
				}
				if (openDialogCount == InputController.NO_OPEN_DIALOG)
				{
					if (this.gameScene.chatScript.isOpen)
					{
						this.gameScene.chatScript.Close();
					}
					else if (this.gameScene != null && (this.gameScene.loadingBlackDialog.isOpen && !manager.HttpClientManager.CheckForInternetConnection()))
					{
						DialogManager.GetInstance().ShowOkDialog(null, StringsConstants.NO_NETWORK, StringsConstants.quit, delegate
						{
							this.gameScene.QuitApplication();
						}, null);
						return;
					}
					else
					{
						this.gameScene.callSyncCage();
						DialogManager.GetInstance().ShowAlertDialog(null, StringsConstants.exitGameMessage, StringsConstants.quit, StringsConstants.cancel, false, delegate
						{
							this.gameScene.QuitApplication();
						}, delegate
						{
							DialogManager.GetInstance().HideAlertDialog();
						}, null, false);
					}
				}
			}
			if (Input.touchCount > 0)
			{
				if (this.gameScene.loadingDialog.isOpen)
				{
					return;
				}
				Touch touch = Input.touches[0];
				bool isDialogOpen = false;
				// Any phase but Stationary restarts the long-press timer, so Time.time - touchTime
				// measures how long the finger has been held still.
				if (touch.phase != TouchPhase.Stationary)
				{
					this.touchTime = Time.time;
					this.longPressDetected = false;
				}
				bool isTouchOnDialog = false;
				for (int i = 0; i < this.dialogList.Length; i++)
				{
					Dialog dialog = this.dialogList[i];
					if (dialog.IsOpen)
					{
						// Only the first open dialog in list order is checked; if it is tagged
						// Alert Dialog the touch counts as on a dialog whatever the hit test says,
						// so taps outside an alert never hide it.
						if (dialog.tag.Equals("Alert Dialog"))
						{
							isTouchOnDialog = true;
						}
						isDialogOpen = true;
						break;
					}
				}
				if (isDialogOpen)
				{
					if (GameScene.gameMode == GameScene.GameMode.game_mode_clean_cage)
					{
						this.gameScene.RemoveCleanParticles();
					}
					if (this.touchedColliders == null || this.touchedColliders.Length != this.dialogList.Length)
					{
						this.touchedColliders = new Collider2D[this.dialogList.Length];
					}
					Vector2 touchPoint = this.uiCamera.ScreenToWorldPoint(touch.position);
					int hitCount = Physics2D.OverlapPointNonAlloc(touchPoint, this.touchedColliders);
					for (int j = 0; j < hitCount; j++)
					{
						Collider2D collider2D = this.touchedColliders[j];
						if (collider2D.gameObject.GetComponent<Dialog>() != null)
						{
							// OnTouchDown goes only to the first hit collider carrying a Dialog,
							// on every phase except Began.
							if (touch.phase != TouchPhase.Began)
							{
								collider2D.SendMessage("OnTouchDown", this.inputData, SendMessageOptions.DontRequireReceiver);
							}
							isTouchOnDialog = true;
							break;
						}
					}
					if (!isTouchOnDialog)
					{
						// A tap beginning outside every dialog hides the first open dialog that is
						// ready, only while the UI root is active; later phases of that touch hide
						// nothing.
						if (touch.phase == TouchPhase.Began)
						{
							for (int k = 0; k < this.dialogList.Length; k++)
							{
								Dialog dialog = this.dialogList[k];
								if (dialog.IsOpen && dialog.IsReady && this.uiRoot.activeSelf)
								{
									dialog.Hide();
									break;
								}
							}
							Array.Clear(this.touchedColliders, 0, this.touchedColliders.Length);
						}
						if (touch.phase == TouchPhase.Ended)
						{
							isTouchOnDialog = false;
							Array.Clear(this.touchedColliders, 0, this.touchedColliders.Length);
						}
					}
					else if (this.gameScene.friendsDialogScript.IsOpen)
					{
						// Long press is tracked only while the friends dialog is open. Example:
						// held still since 10.0 s, at 11.2 s the gap 1.2 exceeds LONG_TOUCH_TIME
						// (1) and each hit collider gets OnLongTouch.
						for (int l = 0; l < hitCount; l++)
						{
							Collider2D collider2D = this.touchedColliders[l];
							if (touch.phase == TouchPhase.Stationary)
							{
								if (!this.longPressDetected && Time.time - this.touchTime > InputController.LONG_TOUCH_TIME)
								{
									collider2D.gameObject.SendMessage("OnLongTouch", this.inputData, SendMessageOptions.DontRequireReceiver);
									// A receiver that sets ForwardToDescedants leaves
									// longPressDetected false, so OnLongTouch repeats on later
									// stationary frames; otherwise it fires once per hold.
									if (!this.inputData.ForwardToDescedants)
									{
										this.longPressDetected = true;
									}
								}
							}
							else
							{
								this.longPressDetected = false;
								this.touchTime = Time.time;
							}
						}
					}
					Array.Clear(this.touchedColliders, 0, this.touchedColliders.Length);
				}
				else
				{
					bool isTouchOnUI = false;
					// This hit point comes from Input.mousePosition, not touch.position.
					Vector2 touchPoint = this.uiCamera.ScreenToWorldPoint(Input.mousePosition);
					if (this.touchedColliders == null || this.touchedColliders.Length != this.dialogList.Length)
					{
						this.touchedColliders = new Collider2D[this.dialogList.Length];
					}
					int hitCount = Physics2D.OverlapPointNonAlloc(touchPoint, this.touchedColliders);
					for (int m = 0; m < hitCount; m++)
					{
						Collider2D collider2D = this.touchedColliders[m];
						// Colliders tagged Chat Dialog or UI absorb the touch so it never reaches
						// the world.
						if (collider2D.gameObject.tag.Equals("Chat Dialog") || collider2D.gameObject.tag.Equals("UI"))
						{
							isTouchOnUI = true;
							break;
						}
					}
					if (!isTouchOnUI)
					{
						// Began sends touch-down plus the elixir or egg check; every other phase,
						// Ended included, goes to ScreenTouch.
						if (touch.phase == TouchPhase.Began)
						{
							this.screenController.ScreenTouchDown(touch.position);
							this.CheckElixirOrEgg(touch.position);
						}
						else
						{
							this.screenController.ScreenTouch(touch.position);
						}
					}
					// Touch-up is sent even when the touch ended over UI, so ScreenController
					// still ends cleaning.
					if (touch.phase == TouchPhase.Ended)
					{
						this.screenController.ScreenTouchUp(touch.position);
					}
				}
			}
		}
		catch (Exception ex)
		{
			// Only the first exception per instance goes to the remote log, so a failure repeating
			// each frame is reported once; each is still logged locally.
			if (!this.isLogSent)
			{
				manager.HttpClientManager.getInstance().SendLog(ex);
				this.isLogSent = true;
			}
			Debug.LogException(ex);
		}
	}

	/// <summary>
	/// False while loading, while any dialog is open, or when the pointer is over chat, or over UI
	/// unless allowTouchUnderUI. On the frame the mouse button goes down it runs CheckElixirOrEgg,
	/// which claims an elixir or opens an egg dialog as a side effect and then makes this return
	/// false.
	/// </summary>
	public bool AllowWorldTouch(bool allowTouchUnderUI = false)
	{
		if (this.gameScene.loadingDialog.isOpen)
		{
			return false;
		}
		for (int i = 0; i < this.dialogList.Length; i++)
		{
			Dialog dialog = this.dialogList[i];
			if (dialog.IsOpen)
			{
				return false;
			}
		}
		Vector2 touchPoint = this.uiCamera.ScreenToWorldPoint(Input.mousePosition);
		if (this.touchedColliders == null || this.touchedColliders.Length != this.dialogList.Length)
		{
			this.touchedColliders = new Collider2D[this.dialogList.Length];
		}
		int hitCount = Physics2D.OverlapPointNonAlloc(touchPoint, this.touchedColliders);
		for (int j = 0; j < hitCount; j++)
		{
			Collider2D collider2D = this.touchedColliders[j];
			if (collider2D.gameObject.tag.Equals("Chat Dialog") || (collider2D.gameObject.tag.Equals("UI") && !allowTouchUnderUI))
			{
				return false;
			}
		}
		return !Input.GetMouseButtonDown(0) || this.CheckElixirOrEgg(Input.mousePosition);
	}

	/// <summary>
	/// Raycasts through the main camera and gathers every 2D hit; all hits are searched for a ready
	/// elixir before any egg, whatever their order. Returns false once something was handled.
	/// Example: hits on an unready elixir and an egg open the egg dialog and return false.
	/// </summary>
	public bool CheckElixirOrEgg(Vector2 touchPosition)
	{
		Ray ray = Camera.main.ScreenPointToRay(touchPosition);
		RaycastHit2D[] rayIntersectionAll = Physics2D.GetRayIntersectionAll(ray);
		int hitCount = rayIntersectionAll.Length;
		for (int i = 0; i < hitCount; i++)
		{
			ElixirPopupPrefab elixir = rayIntersectionAll[i].transform.GetComponent<ElixirPopupPrefab>();
			if (elixir != null && elixir.isReady)
			{
				elixir.ClaimElixir();
				return false;
			}
		}
		for (int i = 0; i < hitCount; i++)
		{
			creature.SpineEggBird egg = rayIntersectionAll[i].transform.GetComponent<creature.SpineEggBird>();
			if (egg != null)
			{
				egg.ShowEggDialog();
				return false;
			}
		}
		return true;
	}

	public void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			InputController.gamePaused = true;
			PreferenceManager.getInstance().SetLastPlayTime(Util.GetUnixTimestamp(DateTime.Now));
			NotificationManager.getInstance().SetNotificationsEnabled(PreferenceManager.getInstance().IsNotificationsEnabled());
			return;
		}
		// On resume the difference is divided by 1000 before comparing with
		// PASSED_TIME_SECONDS_REALOAD, so the timestamps are treated as milliseconds; past that
		// threshold the current cage is reloaded and gamePaused is not cleared here.
		NotificationManager.getInstance().SetNotificationsEnabled(false);
		long unixTimestamp = Util.GetUnixTimestamp(DateTime.Now);
		long lastPlayTime = PreferenceManager.getInstance().GetLastPlayTime();
		if ((unixTimestamp - lastPlayTime) / 1000L >= Constants.PASSED_TIME_SECONDS_REALOAD)
		{
			this.gameScene.setCage(null, DataManager.GetInstanse().userData.cages[DataManager.GetInstanse().userData.curCage].userCageId);
		}
		else
		{
			InputController.gamePaused = false;
		}
	}

	public void EnableUITouches()
	{
		// Unity's overloaded equality makes this true once the component is destroyed, so a
		// handler left on the static events returns early.
		if (this == null)
		{
			return;
		}
		if (this.gameScene.loadingDialog.isOpen)
		{
			return;
		}
		// While a dialog is still open, only the first open one gets its colliders back and the
		// rest of the UI stays disabled.
		for (int i = 0; i < this.dialogList.Length; i++)
		{
			Dialog dialog = this.dialogList[i];
			if (dialog.IsOpen)
			{
				BoxCollider[] componentsInChildren = dialog.GetComponentsInChildren<BoxCollider>();
				for (int j = 0; j < componentsInChildren.Length; j++)
				{
					componentsInChildren[j].enabled = true;
				}
				return;
			}
		}
		// Restores colliders under the UI camera, whereas DisableUITouches turns off those under
		// uiPanel.
		BoxCollider[] uiColliders = this.uiCamera.GetComponentsInChildren<BoxCollider>();
		for (int k = 0; k < uiColliders.Length; k++)
		{
			uiColliders[k].enabled = true;
		}
		this.SetChatState(true);
		if (AdManager.GetInstance().adIcon != null)
		{
			AdManager.GetInstance().adIcon.GetComponent<BoxCollider>().enabled = true;
		}
		this.IsUIEnabled = true;
	}

	public void DisableUITouches()
	{
		if (this == null)
		{
			return;
		}
		if (this.uiPanel == null)
		{
			this.uiCamera = GameObject.Find("Camera").camera;
			this.uiPanel = GameObject.Find("UI Panel");
			this.dialogContainer = GameObject.Find("Dialog Container");
			this.screenController = GameObject.Find("ScreenLayer").GetComponent<ScreenController>();
		}
		BoxCollider[] componentsInChildren = this.uiPanel.GetComponentsInChildren<BoxCollider>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			componentsInChildren[i].enabled = false;
		}
		// Every open dialog is disabled as well, while EnableUITouches later restores only the
		// first open one.
		for (int j = 0; j < this.dialogList.Length; j++)
		{
			Dialog dialog = this.dialogList[j];
			if (dialog.IsOpen)
			{
				componentsInChildren = dialog.GetComponentsInChildren<BoxCollider>();
				for (int k = 0; k < componentsInChildren.Length; k++)
				{
					componentsInChildren[k].enabled = false;
				}
			}
		}
		this.SetChatState(false);
		if (AdManager.GetInstance().adIcon != null)
		{
			AdManager.GetInstance().adIcon.GetComponent<BoxCollider>().enabled = false;
		}
		this.IsUIEnabled = false;
	}

	public void SetChatState(bool enabled)
	{
		if (this.gameScene.chatScript.isOpen)
		{
			BoxCollider[] componentsInChildren = this.gameScene.chatScript.GetComponentsInChildren<BoxCollider>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				componentsInChildren[i].enabled = enabled;
			}
		}
	}

	/// <summary>
	/// Flag a long-touch receiver sets to have the long press keep being reported.
	/// </summary>
	public class InputData
	{
		public bool ForwardToDescedants
		{
			get;
			set;
		}
	}
}
