/*
 * Shows a chest with two frames, full (0) and empty (1). Interact and ChangeState both go through
 * SetFullness. On a real change, SetFullness marks the cage chest empty in user data, sends the
 * open-chest request, fires the chest action and syncs the cage. When the chest is emptied, it
 * also adds elixirs and flies one popup per gained elixir out of the chest with iTween.
 */
using UnityEngine;
using util;
using data;
using System.Collections.Generic;
using DG.Tweening;
using item;
using System.Collections;
using manager;

public class ChestItem : ItemController {
    public static readonly int FULL = 1;
    public static readonly int EMPTY = 2;

	/// <summary>
	/// Tracks the frame on show; initItemSettings sets it from isEmpty.
	/// </summary>
	private int curFullness = EMPTY;
	
	public bool isEmpty { get; set; }

    public override void initItemSettings()
	{
        base.initItemSettings ();
        if (isEmpty) {
            gotoAndStop(1);
            curFullness = EMPTY;
        } else {
            gotoAndStop(0);
            curFullness = FULL;
        }
    }

    public override void Interact() {
		SetFullness(EMPTY);
    }

    public override void ChangeState() {
		// The flag is set here even when SetFullness then returns early because the chest is
		// already empty.
		DataManager.GetInstanse().userData.cageData.isChestEmpty = true;
		SetFullness(EMPTY);
    }

    private void OnLongTouch() {

    }

    /// <summary>
    /// Only entries with addedElixirCount above zero get a popup. Its sprite is loaded by elixir
    /// id, and the popup is stored in the friend or the user list according to the view mode.
    /// </summary>
    public void AnimateElixirs(IList<ElixirData> elixirDataList)
    {
		GameObject elixir;
		Vector2 chestPosition = new Vector2	(transform.position.x, transform.position.y);
		Vector2 worldPosition = Camera.main.WorldToScreenPoint(chestPosition);
		Vector2 uiWorldPosition = InputController.GetInstance().uiCamera.WorldToScreenPoint(worldPosition);
        for (int i = 0; i < elixirDataList.Count; i++) {
			if (elixirDataList[i].addedElixirCount > 0){
				elixir = Instantiate(Resources.Load("Prefabs/ElixirPopup", typeof(GameObject)),
				                     transform.position, transform.rotation) as GameObject;
				elixir.GetComponent<SpriteRenderer>().sprite = Resources.Load ("Graphic/MainView/elixir" + elixirDataList[i].id, typeof(Sprite)) as Sprite;
				
				if (Global.currentViewMode == Global.ViewMode.viewModeFriend){
					gameScene.friendsElixirsList.Add(elixir);
				}else{
					gameScene.userElixirsList.Add(elixir);
				}
				
				Vector2 cordsWorld;
				// The popup starts at the chest's screen point projected back onto the z = 0
				// plane.
				cordsWorld = Camera.main.WorldToScreenPoint(transform.position);
				cordsWorld = Util.GetWorldPositionOnPlane(
					cordsWorld, 0
				);
				elixir.transform.position = cordsWorld;
				
				cordsWorld = InputController.GetInstance().uiCamera.WorldToScreenPoint(gameScene.breedLabBtn.gameObject.transform.position);
				cordsWorld = Util.GetWorldPositionOnPlane(
					cordsWorld, 0
				);
				
				float destX = transform.position.x;
				float destY = transform.position.y;
				float Xmid = destX / 2;
				float Ymid = destY / 2;
				float XmidB = destX / 1.5f;
				
				float breedLabLevelX = cordsWorld.x + 4;
				float breedLabLevelY = gameScene.breedLabBtn.gameObject.transform.position.x / 10;
				float breedLabLevelZ = gameScene.breedLabBtn.gameObject.transform.position.y;
				float breedLabLevelW = gameScene.breedLabBtn.gameObject.transform.position.z;
				
				Vector2 targetPosition = InputController.GetInstance().uiCamera.WorldToScreenPoint(new Vector3(breedLabLevelY, breedLabLevelZ, breedLabLevelW));
				targetPosition = Util.GetWorldPositionOnPlane(
					targetPosition, 0
				);
				
				ElixirPopupPrefab elixirPopupPrefab = elixir.GetComponent<ElixirPopupPrefab>();
				Hashtable args = new Hashtable();
				// These entries ask iTween to call OnElixirComplete with this elixir's data when
				// the move ends.
				args.Add("oncomplete", "OnElixirComplete");
				args.Add("easetype", iTween.EaseType.easeOutSine);
				args.Add("oncompleteparams", elixirDataList[i]);
				args.Add("onCompleteTarget", elixir);
				
				
				// In friend view, every popup flies for 1 second toward x = 4 units right of the
				// breed lab button's plane point. Otherwise each popup gets a random delay and
				// duration and ends at x = i * 0.6. Example: chest at (3, 2), user view: the path
				// passes near (1.5, 0.8 to 1.2), and entry i = 2 ends near (1.2, 2).
				if (Global.currentViewMode == Global.ViewMode.viewModeFriend){
					args.Add("time", 1);
					
					args.Add("path", new Vector3[]{
						new Vector3(XmidB, Random.Range(Ymid - 0.2f, Ymid + 0.2f),0f),
						new Vector3(breedLabLevelX, destY + Random.Range(-0.3f, 0.3f),0f)
					}
					         );
				}else{
					args.Add("delay", Random.Range(0.1f,0.6f));
					args.Add("time", Random.Range(0.8f, 1.5f));
					
					args.Add("path", new Vector3[]{
						new Vector3(Xmid, Random.Range(Ymid - 0.2f, Ymid + 0.2f),0f),
						new Vector3(0f + i * 0.6f, destY + Random.Range(-0.3f, 0.3f),0f)
					}
					         );
				}
				
				iTween.MoveTo(elixir,args);
			}
		
        }
    }
	
	public void SetFullness (int value)
	{
		// Returning early on an unchanged value keeps repeated taps from resending the request or
		// replaying the animation.
		if (curFullness == value){
			return;
		}
		
		// Every real change, including one to FULL, sets the cage chest flag to empty before the
		// server call.
		DataManager.GetInstanse().userData.cageData.isChestEmpty = true;
		curFullness = value;
		
		HttpClientManager.getInstance().setOpenChest (DataManager.GetInstanse().userData.cageData.userCageId, new HttpClientManager.RequestObject());
		
		ActionManager.getInstanse().DoAction (ActionManager.Actions.ACTION_CHEST, gameObject, true);
		
		gameScene.callSyncCage();
		
		// AddElixir is called first, then the popups are built from gameScene.addedElixirList.
		if (value == EMPTY){
			gotoAndStop(1);
			gameScene.AddElixir();
			AnimateElixirs(gameScene.addedElixirList);
		}else{
			gotoAndStop(0);
		}
	}
}
