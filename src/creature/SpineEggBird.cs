/*
 * Builds and places a Spine egg. InitSpineEgg loads the atlas and skeleton for the egg type from
 * Resources, attaches a SkeletonAnimation looping "animation", adds a box collider, links an
 * AnimatedBird or SpineBird on the same object and, for coloured eggs, spreads the given colours
 * over the color slots. Unless the scene's setBgSize is set, InitEggPosition then derives the
 * egg's z range from the scene's bottom collider and calls RepositionItem. RepositionItem snaps a
 * screen point onto the scene collider and sets y to eggY and z from Get_Z_By_Y.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using manager;
using texturePacker;
using util;
using animation;
using Spine;
using data;
using item;
using loader;


namespace creature
{
    public class SpineEggBird:SpineAnimationController {
	    private GameScene scene;
		/// <summary>
		/// Only COLOURED_EGG_TYPE is tested; it turns on slot colouring in InitSpineEgg.
		/// </summary>
		private readonly int ORDINARY_EGG_TYPE = 1;
		private readonly int COLOURED_EGG_TYPE = 2;
		
		public Vector3 v;

		public float eggY;
		public float zMax;
		public float zMin;

		/// <summary>
		/// False until RepositionItem has picked the first random spot; after that the egg keeps
		/// its current screen position.
		/// </summary>
		public bool wasInited;
		
		public BirdController birdController { get; set; }

	    /// <summary>
	    /// Empty override, so setup happens only through InitSpineEgg.
	    /// </summary>
	    public override void Start()
	    {
	    }

		public void InitSpineEgg(int eggType, IList colors)
		{
			scene = Camera.main.GetComponent<GameScene>();
			string atlasPath = "Eggs/"+eggType;
			atlasData = ScriptableObject.CreateInstance<AtlasAsset>();
			playerData = ScriptableObject.CreateInstance<SkeletonDataAsset>();
			atlasData.atlasFile = new MyTextAsset(Resources.Load<TextAsset>(atlasPath+"/skeleton.atlas"));
			atlasData.materials = loader.DataLoader.getInstance().GetMaterialByTexturePath(atlasPath + "/skeleton", true);
			playerData.atlasAssets = new AtlasAsset[] {atlasData};
			playerData.skeletonJSON = new MyTextAsset(Resources.Load<TextAsset>(atlasPath+"/skeleton"));
			playerData.scale = 0.0023f;
			playerAnim = (SkeletonAnimation)gameObject.AddComponent("SkeletonAnimation");
			playerAnim.skeletonDataAsset = playerData;
			playerAnim.skeletonDataAsset.atlasAssets[0].Reset();
			playerAnim.skeletonDataAsset.Reset();
			playerAnim.state = new Spine.AnimationState(playerAnim.skeletonDataAsset.GetAnimationStateData());
			playerAnim.calculateNormals = true;
			playerAnim.AnimationName = "animation";
			playerAnim.loop = true;
			playerAnim.Reset();
			BoxCollider2D box = gameObject.AddComponent<BoxCollider2D>();
			box.center = new Vector2(0, 0.2f);
			box.size = new Vector2(playerAnim.skeleton.Data.Width, playerAnim.skeleton.Data.Height) * playerData.scale;
			
			// Whichever controller is found gets initSettings; with neither, birdController stays
			// null.
			if (gameObject.GetComponent<AnimatedBird>() != null)
			{
				birdController = gameObject.GetComponent<AnimatedBird>() as AnimatedBird;
				birdController.initSettings();
			}
			else if (gameObject.GetComponent<SpineBird>() != null)
			{
				birdController = gameObject.GetComponent<SpineBird>() as SpineBird;
				birdController.initSettings();
			}
			
			if (eggType == COLOURED_EGG_TYPE)
			{
				if (colors != null && colors.Count > 0)
				{
					List<SlotData> dataList = new List<SlotData>();
					foreach (Slot slot in playerAnim.skeleton.Slots)
					{
						if (slot.Data.Name.Contains("color"))
						{
							dataList.Add(slot.data);
						}
					}
					List<Color32> colorsList = new List<Color32>(dataList.Count);
					// Spreads the colours over the color slots in blocks, the first
					// slots-mod-colours colours getting one extra slot; e.g. 7 slots and 3 colours
					// give 3, 2, 2. An empty colour list is skipped above.
					int mainCount = dataList.Count / colors.Count;
					int remainCount = dataList.Count % colors.Count;
					for (int i = 0; i < colors.Count; i++)
					{
						for (int j = 0; j < mainCount; j++)
						{
							colorsList.Add(Util.HexToColor(colors[i].ToString()));
						}
						if (remainCount > 0)
						{
							colorsList.Add(Util.HexToColor(colors[i].ToString()));
							remainCount--;
						}
					}
					for (int i = 0; i < dataList.Count; i++)
					{
						SlotData data = dataList[i];
						Color32 col = colorsList[i];
						data.R = col.r / 255f;
						data.G = col.g / 255f;
						data.B = col.b / 255f;
						data.A = col.a / 255f;
					}
				}
				playerAnim.skeleton.SetSlotsToSetupPose(false);
			}
			
			if (!scene.setBgSize)
			{
				InitEggPosition();
			}
		}

	    public void InitEggPosition()
	    {
		    this.eggY = scene.bottomItemsY;
		    this.zMax = Get_Z_By_Y(scene.bottomColliderMaxY,GameScene.zMaxLimit,GameScene.zMinLimit);
		    this.zMin = Get_Z_By_Y(scene.bottomColliderMinY, GameScene.zMaxLimit, GameScene.zMinLimit);
			RepositionItem();
	    }

		public void RepositionItem()
		{
			if(wasInited)
			{
				v = Camera.main.WorldToScreenPoint(transform.position);
			}
			else
			{
				// A random point in an 800x480 reference space scaled to the screen; e.g. x of
				// 400..692 on a 1600-px-wide screen gives 800..1384 px.
				v = new Vector3(UnityEngine.Random.Range(eggRandPositionMin.x, eggRandPositionMax.x)/800f*UnityEngine.Screen.width, UnityEngine.Random.Range(eggRandPositionMin.y, eggRandPositionMax.y)/480f*UnityEngine.Screen.height);
				wasInited = true;
			}
			v = Util.GetWorldPositionOnPlane(v,0);

			bool flipped = false;

			v = ItemController.MoveToCollider(v,this.scene,ref flipped);
			SetPositionFromScreenByY(v);
		}
		
	    private void SetPositionFromScreenByY(Vector3 vec)
	    {
		    float _z = Get_Z_By_Y(vec.y,zMax,zMin);
		    vec = Camera.main.WorldToScreenPoint(vec);

		    vec = Util.GetWorldPositionOnPlane(vec, _z);
		    vec.y = eggY;
		    vec.z = _z;
		    transform.position = vec;
	    }
	    
	    /// <summary>
	    /// Scales the camera distance by (y - eggY)/|y| and clamps the result to [minLimit,
	    /// maxLimit]; e.g. camera z -10, eggY -2 and y -4 give 10*(-2)/4 = -5 before clamping.
	    /// </summary>
	    public float Get_Z_By_Y(float y,float maxLimit, float minLimit)
	    {
		    float _z = Mathf.Abs(Camera.main.transform.position.z) * (y - eggY) / Mathf.Abs(y);
		    return _z > maxLimit ? maxLimit : _z < minLimit ? minLimit : _z;
	    }

		public void ShowEggDialog()
		{
			// Does nothing while cleaning the cage or editing items.
			if (GameScene.gameMode == GameScene.GameMode.game_mode_clean_cage || GameScene.gameMode == GameScene.GameMode.game_mode_edit_item)
			{
				return;
			}
			// An open egg or friend dialog is hidden before the egg dialog is shown.
			if (this.scene.eggDialogScript.IsOpen || this.scene.friendsBirdDialogScript.IsOpen)
			{
				DialogManager.GetInstance().HideEggDialog();
			}
			DialogManager.GetInstance().ShowSpineEggDialog(this);
		}

	    private static readonly Vector2 eggRandPositionMin = new Vector2(400, 8);
	    private static readonly Vector2 eggRandPositionMax = new Vector2(692, 20);
    }
}
