/*
 * A house that birds can enter, holding at most three. When full, a new bird pushes the oldest one
 * out. Birds inside are shown only as blinking eye sprites, one per occupied slot, created as
 * children in Start from textures in Resources/Eyes. Every change to the birds inside calls
 * ShowEyes, and a tap in play mode releases every bird.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

namespace item{
	public class BirdHouseItem : ItemController {
		public List<GameObject> birdsInside = new List<GameObject>();
		public List<GameObject> birdHouseEyes = new List<GameObject>();
		/// <summary>
		/// Start needs at least this many textures in Resources/Eyes, and ShowEyes and HideEyes
		/// index birdHouseEyes up to this count.
		/// </summary>
		private int birdsMaxCount = 3;
		public BirdHouseItem() {
		}
		public override void AcceptBird(GameObject birdGameObject){
			// With three birds inside, a fourth evicts birdsInside[0] through FlyFromItem before
			// it is added, so birds leave first in, first out.
			if (birdsInside.Count == birdsMaxCount){
				GameObject bird = birdsInside[0];
				gameScene.FlyFromItem(this, bird);
				birdsInside.Remove(bird);
			}
						
			birdsInside.Add(birdGameObject);
			ShowEyes();
		}
		public override void ReleaseBird(GameObject birdGameObject){
			// The check is only that the list is not empty; if this bird is not inside,
			// List.Remove does nothing.
			if (birdsInside.Count > 0){
				// Kills the bird's tweens without completing them, so it stays where it is when
				// shown again.
				DOTween.Kill(birdGameObject.transform, false);
				birdGameObject.GetComponent<FishAI>().inFishHouse = false;
				birdGameObject.GetComponent<FishAI>().SetInteractingItem(null);
				birdGameObject.SetActive(true);
				
				birdsInside.Remove(birdGameObject);
				
				ShowEyes();
			}
		}
		
		public void ReleaseBirds(){
			for(int i=0; i<birdsInside.Count; i++){
				DOTween.Kill(birdsInside[i].transform, false);
				gameScene.FlyFromItem(this, birdsInside[i]);
				birdsInside[i].GetComponent<FishAI>().inFishHouse = false;
				
				// The eyes are paused and hidden on every pass; with no birds inside, this body
				// never runs.
				for (int j=0; j<birdHouseEyes.Count; j++){
					birdHouseEyes[j].GetComponent<BirdHouseItemEyes>().timer.pause();
					birdHouseEyes[j].GetComponent<BirdHouseItemEyes>().inHouse = false;
					birdHouseEyes[j].SetActive(false);
				}
				
				birdsInside[i].GetComponent<FishAI>().SetInteractingItem(null);
				birdsInside[i].SetActive(true);
				birdsInside[i].GetComponent<FishAI>().ai.DoAction(FishAI.AI.Action.ACTION_SWIM);
			}
			
			// The list is cleared after the loop, since removing during the indexed loop would
			// skip birds.
			birdsInside.Clear();
		}
		
		public void ShowEyes(){
			UpdateEyesPosition();
			int i=0;
			// Slots below the bird count are shown. Eyes already marked inHouse keep their running
			// timer, so their blink is not restarted. Example: two birds show slots 0 and 1, and
			// slot 2 is hidden with its timer paused.
			for (i=0; i<birdsInside.Count; i++){
				if (!birdHouseEyes[i].GetComponent<BirdHouseItemEyes>().inHouse){
					birdHouseEyes[i].SetActive(true);
					birdHouseEyes[i].GetComponent<BirdHouseItemEyes>().inHouse = true;
					birdHouseEyes[i].GetComponent<BirdHouseItemEyes>().timer.reset();
					birdHouseEyes[i].GetComponent<BirdHouseItemEyes>().timer.start();
				}
			}
			
			for (; i<birdsMaxCount; i++){
				birdHouseEyes[i].SetActive(false);
				birdHouseEyes[i].GetComponent<BirdHouseItemEyes>().inHouse = false;
				birdHouseEyes[i].GetComponent<BirdHouseItemEyes>().timer.pause();
			}
		}
		
		public void HideEyes(){
			for (int i=0; i<birdsMaxCount; i++){
				birdHouseEyes[i].SetActive(false);
				birdHouseEyes[i].GetComponent<BirdHouseItemEyes>().inHouse = false;
				birdHouseEyes[i].GetComponent<BirdHouseItemEyes>().timer.pause();
			}					
		}
		
		public override bool OnMouseDown() {
			b = false;
			
			cursorPosition = util.Util.GetWorldPositionOnPlane(Input.mousePosition, 0);
				
				// The base handler decides whether the tap counts. Birds are released only in play
				// mode, and a true return arms the long-touch timer.
				if (!base.OnMouseDown ()) {
					return false;
				}
				
				if (GameScene.gameMode == GameScene.GAME_MODE_PLAY) {
					ReleaseBirds ();
				} else {
					return false;
				}
				
				longTouchTimer = 0;
				isTouchStarted = true;
				return true;
		}
		
		public override void Start() {
			base.Start();
			Texture2D[] eyesTextures = Resources.LoadAll<Texture2D>("Eyes");
			GameObject eye = null;
			BirdHouseItemEyes birdHouseEye = null;
			for (int i=0; i<birdsMaxCount; i++){
				eye = new GameObject();
				birdHouseEye = eye.AddComponent<BirdHouseItemEyes>();
				birdHouseEye.InitEyes(eyesTextures[i], gameScene);
				birdHouseEye.transform.parent = gameObject.transform;
				birdHouseEye.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
				// Eyes take the house sprite's sorting order.
				birdHouseEye.GetComponent<BirdHouseItemEyes>().sRenderer.sortingOrder = spriteRenderer.sortingOrder;
				birdHouseEyes.Add(eye);
				// Eyes start hidden; ShowEyes turns them on.
				eye.SetActive(false);
			}
			UpdateEyesPosition();
		}
		
		public void UpdateEyesPosition(){
			BirdHouseItemEyes bird = null;
			for (int i=0; i<birdHouseEyes.Count; i++){
				bird = birdHouseEyes[i].GetComponent<BirdHouseItemEyes>();
				// The offset starts at the sprite's bottom-left corner, found as half the packed
				// size times the house scale. Adding fishHousePoint plus half the eye size puts
				// the eye's centre at that point. Example: packed 200×100, scale 0.01, eye 0.4×0.2
				// and point (0.5, 0.3) give x = -1 + 0.7 = -0.3 and y = -0.5 + 0.4 = -0.1.
				float width = bird.width / 2 + fishHousePoint.x;
				float height = bird.height / 2 + fishHousePoint.y;
				birdHouseEyes[i].transform.localPosition = new Vector3	(-spriteRegions[0].packedWH.x / 2 * gameObject.transform.localScale.x + width, -spriteRegions[0].packedWH.y / 2 * gameObject.transform.localScale.y + height,
				                                                    -0.2f);
				
			}
		}

		public override void Update() {
			base.Update();
		}
	}
}
