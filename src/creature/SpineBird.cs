/*
 * Drives one Spine-animated bird. Init builds on the base loader, scales the object by
 * birdData.scale, and tints colour slots from birdData.colours, or with random hues for glow eggs.
 * It also counts random and finger animations, enlarges baby bones for teenagers, and adds a mesh
 * collider from a bounding-box attachment or a box collider otherwise. For glow birds Update calls
 * GlowBird every frame to shift each GlowData hue by its step, while Invoke alternates GlowFaster
 * and GlowSlower to change that step. gotoAndPlay picks animations and, for random and finger
 * ones, hooks a one-shot Complete handler that returns the bird to swimming.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using UnityEngine;
using Spine;
using loader;
using animation;
using util;
using texturePacker;
using item;
using data;
using manager;


namespace creature
{
	public class SpineBird : SpineAnimationController, BirdController
	{
		/// <summary>
		/// Slot name searched in Init for bounding-box attachments whose vertices become the mesh
		/// collider.
		/// </summary>
		public static readonly string boundingBoxSlotName = "bounds";

		public static readonly int TYPE_AIR = 1;
		/// <summary>
		/// Evaluates to 2.
		/// </summary>
		public static readonly int TYPE_FLOOR = TYPE_AIR + 1;
		public static readonly int TYPE_GLOW = 3;

		public static readonly Color zColor = new Color(0.011764706f, 0.3764706f, 0.8235294f); //03 60 D2
		/// <summary>
		/// Percent values UpdateColor uses to scale the normalised depth before lerping towards
		/// zColor.
		/// </summary>
		public static readonly int zMaxPercent = 60;
		public static readonly int zStartPercent = 10;
		
		/// <summary>
		/// Glow birds spend a random 10 to 20 s at the slow hue step (minGlowDif) and 4 to 8 s at
		/// the fast one (maxGlowDif), alternating via Invoke.
		/// </summary>
		public static readonly float minSlowGlowTime = 10.0f;
		public static readonly float maxSlowGlowTime = 20.0f;
		public static readonly float minFastGlowTime = 4.0f;
		public static readonly float maxFastGlowTime = 8.0f;

		/// <summary>
		/// Hue added per frame in GlowData.AddHue; hue runs 0..1, so 0.005 takes 200 frames for a
		/// full cycle and 0.05 takes 20.
		/// </summary>
		public static readonly float minGlowDif = 0.005f;
		public static readonly float maxGlowDif = 0.05f;

		public static float WALK_SPEED = 0.2f;
		public static float FLY_SPEED_LARGE_SCREEN = 0.4f;
		public static float FLY_SPEED_NORMAL_SCREEN = 0.2f;
		
		/// <summary>
		/// Set by Init to the number of skeleton animations whose name contains the random marker;
		/// gotoAndPlay(int) uses random animations only when it is nonzero.
		/// </summary>
		public int randomAnimCount;
		public bool haveFingerAction;
		public event Action OnFingerAnimationCompleteEvent;

		bool updateCol;

		/// <summary>
		/// Set in Init only for glow-type eggs; it gates the per-frame hue cycling in Update and
		/// makes Init pick random hues.
		/// </summary>
		public bool startGlow;
		/// <summary>
		/// Each entry pairs a slot with its base colour, the start point of UpdateColor's depth
		/// tint.
		/// </summary>
		public IList<FishColorData> slotsList = new List<FishColorData>();
		/// <summary>
		/// One entry per tinted slot, built in Init; entries are structs, so every change must be
		/// written back by index.
		/// </summary>
		public IList<GlowData> glowDataList = new List<GlowData>();

		private float zCoef;
		
		private GameScene gameScene;
		public Collider birdCollider;
	
		public BirdData birdData { get; set; }

		public ItemController interactingItem { get; set; }
		public bool containsErrorsInFiles { get; set; }
		
		/// <summary>
		/// Starts at the large-screen fly speed.
		/// </summary>
		public SpineBird() : base()
		{
			this.swimSpeed = FLY_SPEED_LARGE_SCREEN;
		}

		public override void Init (string path)
		{
			// If the base load throws, the bird is flagged and returned without scaling, colours
			// or collider; containsErrorsInFiles tells callers. birdData must already be set,
			// since it is read right after the load.
			try
			{
				base.Init(path);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				containsErrorsInFiles = true;
				return;
			}
			gameObject.transform.localScale = new Vector3(birdData.scale,birdData.scale,birdData.scale);
			
			playerAnim.AnimationName = "swim";
			// Glow birds start the slow/fast alternation after a random 10 to 20 s delay.
			if (birdData.eggType == TYPE_GLOW)
			{
				startGlow = true;
				Invoke("GlowFaster",UnityEngine.Random.Range(minSlowGlowTime, maxSlowGlowTime));
			}
			List<SlotData> dataList = new List<SlotData>();
			if (birdData.colours != null)
			{
				// Colour i (zero-based) goes to every slot whose name contains color(i+1), e.g.
				// colours[0] to slots containing color1.
				for (int i = 0; i < birdData.colours.Count; i++)
				{
					Color32 col;
					// Glow birds get a fully saturated, fully bright random hue, and the stored
					// hex is not parsed.
					if (startGlow)
					{
						col = new HSBColor(UnityEngine.Random.Range(0, 1f), 1, 1, 1).ToColor();
					}
					else
					{
						col = Util.HexToColor(birdData.colours[i].ToString());
					}

					foreach (Slot slot in playerAnim.skeleton.Slots)
					{
						if (slot.Data.Name.Contains("color" + (i + 1)))
						{
							dataList.Add(slot.Data);
						}
					}
					// Writing SlotData changes the setup colour; the live slots pick it up at
					// SetSlotsToSetupPose at the end of Init.
					for (int j = 0; j < dataList.Count; j++)
					{
						SlotData data = dataList[j];
						data.R = col.r / 255f;
						data.G = col.g / 255f;
						data.B = col.b / 255f;
						data.A = col.a / 255f;
						// Every tinted slot gets a GlowData starting at its colour with the slow
						// step, but GlowBird only runs when startGlow is set.
						glowDataList.Add(new GlowData(data,new HSBColor(col),minGlowDif));
					}
					// Cleared so the next colour tints only its own slots.
					dataList.Clear();
				}
			}

			foreach (Spine.Animation anim in playerAnim.skeleton.data.Animations)
			{
				if (anim.name.Contains(BaseAnimation.ANIM_NAME_RANDOM))
				{
					randomAnimCount++;
				}
				else if (anim.name.Contains(BaseAnimation.ANIM_NAME_FINGER))
				{
					haveFingerAction = true;
				}
			}

			// Teenagers show baby bones at 1.3x; SetBonesToDefaultScale sets them back to 1.
			if (birdData.age == BirdData.teenage)
			{
				foreach (Bone bone in playerAnim.skeleton.Bones)
				{
					if (bone.Data.Name.Contains("baby"))
					{
						bone.ScaleX = 1.3f;
						bone.ScaleY = 1.3f;
					}
				}
			}

			Vector2[] polygonsPoints = null;
			int boundingBoxSlotIndex = playerAnim.skeleton.FindSlotIndex(boundingBoxSlotName);
			int index;
			List<string> nameList = new List<string>();
			birdCollider = null;
			// Every bounding-box attachment in the bounds slot across all skins is converted, and
			// each overwrites polygonsPoints, so the last one found is used.
			foreach (Skin skin in playerAnim.skeleton.data.skins)
			{
				nameList.Clear();
				skin.FindNamesForSlot(boundingBoxSlotIndex, nameList);

				for (index = 0; index < nameList.Count; index++)
				{
					string name = nameList[index];
					Attachment attachment = skin.GetAttachment(boundingBoxSlotIndex, name);
					if (attachment is BoundingBoxAttachment)
					{
						BoundingBoxAttachment boundingBoxAttachment = (BoundingBoxAttachment)attachment;
						if (boundingBoxAttachment != null)
						{
							// Spine stores vertices flat as x0,y0,x1,y1,...; e.g. 8 floats become
							// 4 Vector2 points.
							var points = boundingBoxAttachment.Vertices;
							var count = points.Length;
							var shortCount = count / 2;
							polygonsPoints = new Vector2[shortCount];
							int index2 = 0;
							for (var i = 0; i < count; i += 2)
							{
								polygonsPoints[index2].x = points[i];
								polygonsPoints[index2].y = points[i + 1];
								index2++;
							}
	
						}
					}
				}
			}
			if (polygonsPoints != null)
			{
				Vector2[] points = polygonsPoints;
				// The polygon is triangulated into a flat mesh at z 0 so it can back a
				// MeshCollider.
				Triangulator tr = new Triangulator(points);
				int[] triangles = tr.Triangulate();
				Vector3[] vertices = new Vector3[points.Length];
				for (int i = 0; i < vertices.Length; i++)
				{
					vertices[i] = new Vector3(points[i].x, points[i].y, 0);
				}
				Mesh mesh = new Mesh();
				mesh.vertices = vertices;
				mesh.triangles = triangles;
				mesh.RecalculateNormals();
				mesh.RecalculateBounds();
				MeshCollider meshCollider = gameObject.AddComponent<MeshCollider>();
				meshCollider.sharedMesh = mesh;
				birdCollider = meshCollider;
			}
			else
			{
				// Without a bounding box the collider falls back to the skeleton's width and
				// height, scaled like the skeleton data and centred on the object.
				BoxCollider box = gameObject.AddComponent<BoxCollider>();
				box.size = new Vector2(playerAnim.skeleton.Data.Width, playerAnim.skeleton.Data.Height) * playerData.scale;
				box.center = new Vector2(0, 0);
				birdCollider = box;
			}
			
			// Pushes the slot colours written above onto the live slots.
			playerAnim.skeleton.SetSlotsToSetupPose(false);
		}
		
		/// <summary>
		/// Reports the hatch to the GameScene component on the main camera.
		/// </summary>
		public void EggHatch()
		{
			Camera.main.GetComponent<GameScene>().EggHatched(this);
		}

		public void SetBonesToDefaultScale()
		{
			foreach(Bone bone in playerAnim.skeleton.Bones)
			{
				if (bone.Data.Name.Contains("baby"))
				{
					bone.ScaleX = 1;
					bone.ScaleY = 1;
				}
			}
		}

		#region birdController

		public void setName (string name)
		{
			birdData.name = name;
		}

		/// <summary>
		/// Gives eggs sortingOrder 3 and others 2, so eggs render above birds in the same sorting
		/// layer, and caches GameScene for UpdateColor. Exceptions are logged remotely and locally
		/// instead of propagating.
		/// </summary>
		private void Start ()
		{
			try
			{
				base.Start ();
			
				if(this.birdSpriteRenderer != null)
				{
					if(this.birdData != null && this.birdData.age == BirdData.egg)
					{
						this.birdSpriteRenderer.sortingOrder = 3;
					}
					else
					{
						this.birdSpriteRenderer.sortingOrder = 2;
					}
				}

				gameScene = Camera.main.GetComponent<GameScene>();
			}
			catch (Exception e)
			{
				HttpClientManager.getInstance().SendLog(e);
				Debug.LogException(e);
			}
		}

		#endregion
		
		/// <summary>
		/// Hue cycling runs before the base update each frame; only the first exception is sent
		/// remotely, tracked by isLogSent, while every one is logged locally.
		/// </summary>
		void Update()
		{
			try
			{
				if (startGlow)
				{
					GlowBird();
				}

				base.Update();
			}
			catch (Exception e)
			{
				if (!this.isLogSent)
				{
					HttpClientManager.getInstance().SendLog(e);
					this.isLogSent = true;
				}
				Debug.LogException(e);
			}
		}

		/// <summary>
		/// Advances each hue by its step, writes the struct back because GlowData is a value type,
		/// and copies the new RGBA into the slot's setup colour. It then applies setup colours to
		/// the live slots.
		/// </summary>
		public void GlowBird()
		{
			for (int i = 0; i < glowDataList.Count; i++)
			{
				GlowData glowData = glowDataList[i];
				SlotData data = glowData.data;
				glowData.AddHue();
				Color32 newCol = glowData.color.ToColor();
				glowDataList[i] = glowData;
				data.R = newCol.r / 255f;
				data.G = newCol.g / 255f;
				data.B = newCol.b / 255f;
				data.A = newCol.a / 255f;
			}
			playerAnim.skeleton.SetSlotsToSetupPose(true);
		}

		/// <summary>
		/// GlowFaster and GlowSlower schedule each other, so once started the cycle keeps running;
		/// each only changes the per-entry step.
		/// </summary>
		public void GlowFaster()
		{
			for (int i = 0; i < glowDataList.Count; i++)
			{
				GlowData glowData = glowDataList[i];
				glowData.dif = maxGlowDif;
				glowDataList[i] = glowData;
			}
			Invoke("GlowSlower",UnityEngine.Random.Range(minFastGlowTime,maxFastGlowTime));
		}
		
		public void GlowSlower()
		{
			for (int i = 0; i < glowDataList.Count; i++)
			{
				GlowData glowData = glowDataList[i];
				glowData.dif = minGlowDif;
				glowDataList[i] = glowData;
			}
			Invoke("GlowFaster",UnityEngine.Random.Range(minSlowGlowTime,maxSlowGlowTime));
		}

		#region zColor
		public void UpdateColor()
		{
			// Returns early when there is no animation or the depth range is empty, which would
			// divide by zero below.
			if (playerAnim == null || gameScene.fishZMax == gameScene.fishZMin)
			{
				return;
			}
			zCoef = birdTransform.position.z;
			// Clamps z into [fishZMin, fishZMax] and normalises it to 0..1; e.g. min 0, max 10 and
			// z 12 clamp to 10 and give 1.
			zCoef = zCoef > gameScene.fishZMax ? gameScene.fishZMax : zCoef < gameScene.fishZMin ? gameScene.fishZMin : zCoef;
			zCoef = (zCoef - gameScene.fishZMin) / (gameScene.fishZMax - gameScene.fishZMin);
			zCoef = zCoef * (zMaxPercent + zStartPercent) / 100f - zStartPercent / 100;

			for (int i = 0; i < slotsList.Count; i++)
			{
				FishColorData data = slotsList[i];
				SlotData slotData = data.slotData;
				Color col = Color.Lerp(data.col, zColor, zCoef);
			}
			playerAnim.skeleton.SetSlotsToSetupPose(true);
		}
		#endregion

		#region BirdController

		#region getter/setter

		public GlobalData GetData()
		{
			return this.birdData;
		}

		#endregion

		#region parsing

		public AnimationController.KeyFrame walkKeyFrameStart { get; set; }
		public AnimationController.KeyFrame walkKeyFrameLoop { get; set; }
		public AnimationController.KeyFrame walkKeyFrameEnd { get; set; }
		public AnimationController.KeyFrame fingerKeyFrameStart { get; set; }
		public AnimationController.KeyFrame fingerKeyFrameLoop { get; set; }
		public AnimationController.KeyFrame fingerKeyFrameEnd { get; set; }
		public AnimationController.KeyFrame flyKeyFrameStart { get; set; }
		public AnimationController.KeyFrame flyKeyFrameLoop { get; set; }
		public AnimationController.KeyFrame flyKeyFrameEnd { get; set; }
		public AnimationController.KeyFrame standKeyFrameStart { get; set; }
		public AnimationController.KeyFrame standKeyFrameLoop { get; set; }
		public AnimationController.KeyFrame standKeyFrameEnd { get; set; }
		public AnimationController.KeyFrame eatKeyFrameStart { get; set; }
		public AnimationController.KeyFrame eatKeyFrameLoop { get; set; }
		public AnimationController.KeyFrame eatKeyFrameEnd { get; set; }
		public Vector2 footOffset { get; set; }

		public void setOffset(XmlAttributeCollection xmlAttributes)
		{
		}

		public void addKeyframe(XmlNodeList keyFrameTag)
		{
		}

		#endregion parsing



		#region KeyFrameController

		public void CurFrameComplete(AnimationController pActor, AnimationController.KeyFrame pFrame)
		{
		}


		public void addBasicKeyframe(XmlAttributeCollection attributes, AnimationController.KeyFrame startKeyframe, AnimationController.KeyFrame endKeyframe, AnimationController.KeyFrame loopKeyframe, string name)
		{
		}

		public void onStartAnimation(AnimationController pActor, AnimationController.KeyFrame listenerKeyFrame)
		{
		}

		#endregion KeyFrameController

		#region animation

		public Vector2 packedSize
		{
			get
			{
				return Vector2.zero;
			}
		}
		public IList<AtlasRegion> spriteRegions { get; set; }
		/// <summary>
		/// The base renderer; Start sets its sortingOrder.
		/// </summary>
		public Renderer birdSpriteRenderer
		{
			get
			{
				return base.renderer;
			}
		}
		public IList<AnimationController.KeyFrame> randomKeyFrames{ get; set; }

		public void AnimateWalk()
		{
		}
		
		public void AnimateStand()
		{
		}

		public void AnimateFinger()
		{
		}

		public void OnCompletedFirstMove()
		{
		}

		public void OnCompletedSecondMove()
		{
		}

		#endregion animation
		#region AnimationController

		public float getX()
		{
			return birdTransform.position.x;
		}

		public float getY()
		{
			return birdTransform.position.y;
		}

		public GameObject getGameObject()
		{
			return this.birdObject;
		}

		#endregion
		#region AnimationParser

		public void play()
		{
		}

		public void stop()
		{
		}

		public void flip(bool isFlip)
		{
			base.Flip(isFlip);
		}
		
		public void flipY(bool isFlipY)
		{
			base.flipY(isFlipY);
		}
		
		public void gotoAndPlay(int frameIndex)
		{
			// Both comparisons need flyKeyFrameStart and eatKeyFrameStart to be set; other
			// indices fall through to the random/swim choice below.
			if(frameIndex == this.flyKeyFrameStart.mIndex)
			{
				gotoAndPlay(BaseAnimation.ANIM_NAME_SWIM);
			}
			else if(frameIndex == this.eatKeyFrameStart.mIndex)
			{
				gotoAndPlay(BaseAnimation.ANIM_NAME_EAT);
			}
			else if (randomAnimCount != 0)
			{
				gotoAndPlay(BaseAnimation.ANIM_NAME_RANDOM + UnityEngine.Random.Range(1, randomAnimCount));
			}
			else
			{
				gotoAndPlay(BaseAnimation.ANIM_NAME_SWIM);
			}
		}
		
		/// <summary>
		/// A random or finger animation adds a Complete handler that removes itself the next time
		/// it fires.
		/// </summary>
		public void gotoAndPlay(string animName)
		{
			base.gotoAndPlay(animName);
			if (animName.Contains(BaseAnimation.ANIM_NAME_RANDOM))
			{
				playerAnim.state.Complete += OnRandomAnimComplete;
			}
			else if (animName.Equals(BaseAnimation.ANIM_NAME_FINGER))
			{
				playerAnim.state.Complete += OnFingerActionComplete;
			}
		}
		public void gotoAndPlay(string anim, float delay)
		{
			base.gotoAndPlay(anim, delay);
		}

		/// <summary>
		/// Returns to swim only when the current animation still contains the random marker, then
		/// unsubscribes so the handler fires once.
		/// </summary>
		private void OnRandomAnimComplete(Spine.AnimationState state, int trackIndex, int loopCount)
		{
			if (playerAnim.AnimationName.Contains(BaseAnimation.ANIM_NAME_RANDOM))
			{
				gotoAndPlay(BaseAnimation.ANIM_NAME_SWIM);
			}
			playerAnim.state.Complete -= OnRandomAnimComplete;
		}
		
		/// <summary>
		/// Needs a FishAI component on the same object: re-enables its actions and returns to swim,
		/// then raises OnFingerAnimationCompleteEvent and unsubscribes.
		/// </summary>
		private void OnFingerActionComplete(Spine.AnimationState state, int trackIndex, int loopCount)
		{
			if (playerAnim.AnimationName.Equals(BaseAnimation.ANIM_NAME_FINGER))
			{
				gameObject.GetComponent<FishAI>().canDoAction = true;
				gameObject.GetComponent<FishAI>().spineBird.gotoAndPlay(BaseAnimation.ANIM_NAME_SWIM);
			}
			if (OnFingerAnimationCompleteEvent != null)
			{
				OnFingerAnimationCompleteEvent();
			}
			playerAnim.state.Complete -= OnFingerActionComplete;
		}
		#endregion AnimationParse
		
		public float getDeltaY()
		{
			return 0;
		}
		
		public void initSettings ()
		{

		}

		public float swimSpeed { get; set; }

		public GameObject birdObject
		{
			get
			{
				return this.gameObject;
			}
		}

		public Transform birdTransform
		{
			get
			{
				return this.transform;
			}
		}

		/// <summary>
		/// Explicit interface implementation that forwards to the base isFlipped.
		/// </summary>
		bool BirdController.isFlipped
		{
			get
			{
				return this.isFlipped;
			}
			set
			{
				this.isFlipped = value;
			}
		}

		#endregion BirdController

		/// <summary>
		/// Captures a slot together with its colour at construction, the start colour of
		/// UpdateColor's lerp.
		/// </summary>
		public struct FishColorData
		{
			public SlotData slotData;
			public Color col;
			public FishColorData(SlotData data)
			{
				slotData = data;
				col = new Color(slotData.r,slotData.g,slotData.b);
			}
		}
		public struct GlowData
		{
			public SlotData data;
			public HSBColor color;
			public float dif;

			public GlowData(SlotData glowData, HSBColor glowColor, float glowDif)
			{
				data = glowData;
				color = glowColor;
				dif = glowDif;
			}

			public void SetColor(HSBColor col)
			{
				color = col;
			}

			/// <summary>
			/// Wraps the hue back into range; e.g. h 0.98 with dif 0.05 becomes 1.03, then 0.03.
			/// </summary>
			public void AddHue()
			{
				color.h += dif;
				if (color.h > 1)
				{
					color.h--;
				}
			}
		}
	}
}
