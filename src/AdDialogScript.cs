/*
 * Runs the full-screen ad dialog that covers the game while open. The first Show finds the UI root
 * and queues the ad image through APIManager; the download callback runs later, finds IsOpen
 * already true, fills the screen with the image and hides the UI root and colliders, which later
 * Shows do at once. Hide only raises a flag, and the next Update restores the recorded colliders,
 * hides the dialog and brings back the UI root.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdDialogScript : MonoBehaviour {

	public bool IsOpen {get;set;}

	public BoxCollider closeBtnCollider;
	private bool isReady;

	private Vector2 imageSize;
	public SpriteRenderer imageRenderer;
	private AdData data;

	private GameObject uiRoot;
	
	public static AdDialogScript instance;
	
	private AdIconScript adIcon;

	void Start(){
		adIcon = AdManager.GetInstance ().adIcon;
		// Places the close button at the top-right screen corner, pulled inward by half its
		// collider size times its x scale; a size-1 button at scale 0.5 sits 0.25 units in from
		// each edge.
		closeBtnCollider.gameObject.transform.position = Camera.main.ScreenToWorldPoint (new Vector2 (Screen.width, Screen.height)) - closeBtnCollider.size * closeBtnCollider.gameObject.transform.localScale.x / 2;
		closeBtnCollider.gameObject.transform.position = new Vector3 (closeBtnCollider.gameObject.transform.position.x, closeBtnCollider.gameObject.transform.position.y, 0);
	}
	
    private bool isFirstTime = true;
	public void Show(){
		if (IsOpen) {
			return;
		}

		if (isFirstTime) {
			uiRoot = GameObject.Find ("UI Root (2D)");
			Init (AdManager.GetInstance ().adData);
			isFirstTime = false;
		} else {
			uiRoot.SetActive (false);
			DisableColliders ();
			closeBtnCollider.enabled = true;
		}
		try {
			Camera.main.GetComponent<GameScene> ().googleAnalytics.LogEvent (new EventHitBuilder ()
					.SetEventCategory ("Full Screen AD")
					.SetEventAction ("show").
			                             SetEventValue (1));
		} catch (Exception ex) {
			if (Debug.isDebugBuild) {
				Debug.Log ("google analytics " + ex.Message);
			}
		}
		IsOpen = true;
		gameObject.SetActive (IsOpen);

	}

	/// <summary>
	/// Disables the colliders.
	/// </summary>
	private void DisableColliders(){
		// Only colliders that were enabled are recorded, so EnableColliders turns back on exactly
		// those; an object with a BoxCollider is never checked for a BoxCollider2D.
		GameObject[] gameObjects = GameObject.FindObjectsOfType<GameObject> ();
		foreach (var current in gameObjects) {
			var boxCollider = current.GetComponent<BoxCollider> ();
			if (boxCollider != null) {
				if (boxCollider.enabled) {
					objects.Add (current);
					boxCollider.enabled = false;
				}
			} else {
				var boxCollider2 = current.GetComponent<BoxCollider2D> ();
				if (boxCollider2 != null && boxCollider2.enabled) {
					objects.Add (current);
					boxCollider2.enabled = false;
				}
			}
		}
	}

	private IList<GameObject> objects = new List<GameObject> ();
	/// <summary>
	/// Enables the colliders.
	/// </summary>
	private void EnableColliders(){

		for (int i = 0; i < objects.Count; i++) {
			var obj = objects [i];
			// Objects destroyed while the dialog was open compare equal to null and are skipped.
			if (obj != null) {
				var boxCollider = obj.GetComponent<BoxCollider> ();
				if (boxCollider != null) {
					if (!boxCollider.enabled) {
						boxCollider.enabled = true;
					}
				} else {
					var boxCollider2 = obj.GetComponent<BoxCollider2D> ();
					if (boxCollider2 != null && !boxCollider2.enabled) {
						boxCollider2.enabled = true;
					}
				}
			}
		}
		objects.Clear ();
	}

	public void Hide(){
		if (!IsOpen) {
			return;
		}
		// Closing waits for the next Update; calling Hide again before then changes nothing.
		isReady = true;
	}
	#region Event Methods
	public void PlayNow(){
		AdManager.GetInstance ().SetRewardTimer ();
		if (Debug.isDebugBuild) {
			Debug.Log ("playnow = " + this.data.actionUrl);
		}

		// Keeps the ad id under AD_APP_ID before leaving the app for the action URL.
		PlayerPrefs.SetString (AdManager.AD_APP_ID, this.data.id.ToString());
		Application.OpenURL (this.data.actionUrl);
		AdManager.GetInstance ().DestroyAdIcon ();
		Hide ();
	}
	#endregion

	#region Public Methods
	public void Init(AdData adData){
		this.data = adData;
		LoadImage ();
	}	
	#endregion
	
	/// <summary>
	/// LoadIcon this instance.
	/// </summary>
	public void LoadImage(){
		APIManager.GetInstance().Download(this.data.imageUrl, AdConstants.SHOP_BACKGROUND_PATH , delegate(string path) {
			Texture2D adTexture = APIManager.GetInstance().textures[path] as Texture2D;
			data.setImage(adTexture);
			imageRenderer.sprite = Sprite.Create(adTexture, new Rect(0,0,adTexture.width, adTexture.height), new Vector2(0.5f, 0.5f));

			Vector2 screenSize = Camera.main.ScreenToWorldPoint (new Vector2 (Screen.width, Screen.height)) - Camera.main.ScreenToWorldPoint (Vector2.zero);
			// Sprite.Create defaults to 100 pixels per unit, so this scale stretches the image
			// over the visible area: a 1024×600 texture on a 12×6 unit view gets scale about 1.17
			// by 1.
			imageRenderer.gameObject.transform.localScale = new Vector3 (screenSize.x * AdConstants.PIXEL_TO_UNIT / adTexture.width, screenSize.y * AdConstants.PIXEL_TO_UNIT / adTexture.height, 1);
			if (IsOpen) {
				uiRoot.SetActive (false);
				DisableColliders ();
			}

			// The clickable area leaves a border the size of the close button on each side;
			// dividing by the scale turns that world size back into local units.
			imageRenderer.gameObject.AddComponent<BoxCollider> ().size = new Vector3 ((screenSize.x - closeBtnCollider.size.x * 2) / imageRenderer.gameObject.transform.localScale.x, (screenSize.y - closeBtnCollider.size.y * 2) / imageRenderer.gameObject.transform.localScale.y);

			closeBtnCollider.enabled = true;	
		});
	}

	public void Update(){
		if (isReady) {
			EnableColliders();
			IsOpen = false;
			gameObject.SetActive (false);
			uiRoot.SetActive (true);
			isReady = false;
		}
	}
}
