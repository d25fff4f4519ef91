/*
 * Shows one breeding log entry. Init stores the log data and fills the elixir texture: it is
 * cleared for id 0, and otherwise downloaded and applied by the completion callback. Init then
 * builds the child view, either as a Spine egg or as a bird loaded through OptimalSpineManager.
 * Clicking the toggle's button runs Select, which reports this item to BreedLabDialog once, until
 * Deselect clears the flag.
 */
using UnityEngine;
using System;
using System.Collections;

using DG.Tweening;
using creature;
using manager;
using util;
using loader;
using animation;

public class BreedLogItem : MonoBehaviour {

	private bool isSelected;

	public UITexture child;
	public UITexture elixir;
	public UIToggle toggle;
	public SpineAnimationController spineBird;
	public SpineEggBird spineEgg;

	public BreedLogData logData;
	
	public bool isEgg;

	private Vector3 eggScale = new Vector3(1.5f, 1.5f, 1.5f);

	private BirdProperties curProp;

	// Use this for initialization
	void Start () {
		EventDelegate.Add(toggle.GetComponent<UIButton>().onClick, Select);
	}

	public void Init(BreedLogData data, bool isEgg)
	{
		this.logData = data;
		this.isEgg = isEgg;

		if (logData.elixirId == 0) {
			elixir.mainTexture = null;
		} else {
			LoadElixir();
		}
		
		LoadChild(isEgg);

	}
	
	public void Select()
	{
		// An item that is already selected returns early, so repeated clicks do not call
		// BreedLabDialog.LogItemSelected again.
		if(isSelected){ return; }
		
		isSelected = true;
		
		BreedLabDialog.instance.LogItemSelected(this);
	}
	
	public void Deselect()
	{
		isSelected = false;
	}
	
	private void LoadElixir(){
		try {
			if (!System.IO.Directory.Exists(Constants.ELIXIR_PATH)) {
				System.IO.Directory.CreateDirectory(Constants.ELIXIR_PATH);
			}
			
			// The directory is created for any id, but only a positive id starts a download, and
			// the callback receives the saved path.
			if (logData.elixirId > 0) {
				HttpClientManager.getInstance().Download(Constants.ELIXIR_RESOURCES_URL + logData.elixirId + ".png",
				                                          Constants.ELIXIR_PATH, false, ImgElixirDownloadComplete);
			}
		} catch (System.Exception ex) {
			Debug.Log(ex.StackTrace);
			throw ex;
		}
	}
	public void ImgElixirDownloadComplete(string path) {
		// Returns when the texture component was destroyed before the download finished. Otherwise
		// the texture is looked up in DataLoader's cache under the same path.
		if (elixir == null) {
			return;
		}
		
		elixir.mainTexture = (Texture2D)DataLoader.getInstance().textures[path];
	}
	
	public void LoadEgg(int eggType, UITexture texture) {
		try {
			spineEgg = new GameObject().AddComponent<SpineEggBird>();
			spineEgg.InitSpineEgg(logData.childProp.eggType,
			                      logData.childProp.colors as IList);
			
			spineEgg.gameObject.layer = LayerMask.NameToLayer("UI");
			spineEgg.playerAnim.AnimationName = string.Empty;
			spineEgg.gameObject.transform.parent = texture.transform;
			
			BoxCollider2D coll = spineEgg.GetComponent<BoxCollider2D>();
			// Scales the egg so its collider height fills 70% of the texture height. For example,
			// a 100-pixel texture and a collider 2 units tall give 100 / 2 * 0.7 = 35.
			float scale = texture.height / coll.size.y * 0.7f;
			spineEgg.transform.localScale = new Vector2(scale, scale);
			
			// Offsets the egg by its scaled collider center, so the collider sits centered on the
			// parent texture.
			spineEgg.gameObject.transform.localPosition = -new Vector3(coll.center.x, coll.center.y)
														  * Mathf.Abs(spineEgg.transform.localScale.x);
			spineEgg.gameObject.renderer.sortingOrder = 2;
		} catch (Exception ex) {
			Debug.Log(ex.Message + "\n" + ex.StackTrace);
			OptimalSpineManager.GetInstance().ShowNoImage(texture);
		}
	}
	
	private void LoadChild(bool isEgg) {
		try {
			// An egg left from an earlier Init is destroyed first, so reinitializing does not
			// leave two eggs under the texture.
			if (spineEgg != null) {
				Destroy(spineEgg.gameObject);
				spineEgg = null;
			}
			if (isEgg) {
				LoadEgg(logData.childProp.eggType, child);
			} else {
				OptimalSpineManager.GetInstance()
					.LoadOptimal(logData.birdsSpecie, logData.childProp, child, false, 1f);
			}
		} catch (Exception ex) {
			Debug.Log(ex.StackTrace);
			throw ex;
		}
	}
}
