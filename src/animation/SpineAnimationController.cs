/*
 * Drives a Spine skeleton loaded at runtime from a folder: Init builds atlas and skeleton assets
 * from skeleton.atlas.txt, skeleton.json and skeleton.png, attaches a SkeletonAnimation and sets a
 * crossfade between every pair of animations. The play, stop, pause and gotoAnd methods toggle
 * isAnimPlay and set the animation, and Update spends pauseSeconds before advancing a frame
 * counter. Flip and flipY mirror the object by negating its scale.
 */
namespace animation
{
	using System.IO;
	using creature;
	using data;
	using loader;
	using manager;
	using Spine;
	using texturePacker;
	using UnityEngine;

	public class SpineAnimationController : BaseAnimation
	{
		public static readonly int BACKGROUND_WIDTH = 1920;

		public static readonly int BACKGROUND_HEIGHT = 1080;

		public static float FRAMES_PER_SECOND = 0.01f;

		public AtlasAsset atlasData;

		public SkeletonDataAsset playerData;

		public SkeletonAnimation playerAnim;

		protected float framesPerSecond = 0.04f;

		protected float frameTimeCounter;

		protected bool isLogSent;

		public BirdData birdData;

		private float timee;

		public bool isAnimPlay
		{
			get;
			set;
		}

		public bool isFlipped
		{
			get;
			set;
		}

		public float pauseSeconds
		{
			get;
			set;
		}

		public bool IsTouchDown
		{
			get;
			set;
		}

		public virtual void OnTouchDown()
		{
			this.IsTouchDown = true;
		}

		public virtual void OnTouchDrag()
		{
		}

		public virtual void OnTouchUp()
		{
			this.IsTouchDown = false;
		}

		public void initSettings()
		{
			this.isFlipped = false;
			// Adds a zero-sized 2D collider, so it reports no hit area until a size is set
			// elsewhere.
			BoxCollider2D boxCollider2D = (BoxCollider2D)base.gameObject.AddComponent("BoxCollider2D");
			boxCollider2D.size = Vector2.zero;
		}

		public override GlobalData GetData()
		{
			if (this.birdData == null)
			{
				// Cached from the sibling SpineBird on first call; later calls reuse the stored
				// value.
				this.birdData = base.gameObject.GetComponent<SpineBird>().birdData;
			}
			return this.birdData;
		}

		public virtual float getX()
		{
			return base.transform.position.x;
		}

		public virtual float getY()
		{
			return base.transform.position.y;
		}

		public float getDeltaY(AtlasRegion region)
		{
			// Original height minus offset and packed height, scaled by the object. Example: 100 -
			// 10 - 80 = 10, times scale 0.5 gives 5.
			return (region.originalWH.y - region.offset.y - region.packedWH.y) * base.transform.localScale.y;
		}

		public virtual void Start()
		{
		}

		public virtual void Update()
		{
			if (!this.isAnimPlay)
			{
				return;
			}
			// A pending pause is counted down first, with no frame work until it runs out;
			// framesPerSecond is used as a seconds interval, so with 0.04 the counter wraps to
			// zero after just over 0.04 s.
			if (this.pauseSeconds > 0f)
			{
				this.pauseSeconds -= Time.deltaTime;
				return;
			}
			this.pauseSeconds = 0f;
			this.frameTimeCounter += Time.deltaTime;
			if (this.frameTimeCounter > this.framesPerSecond)
			{
				this.frameTimeCounter = 0f;
			}
		}

		public virtual void Flip(bool isFlip)
		{
			if (isFlip == this.isFlipped)
			{
				return;
			}
			this.isFlipped = isFlip;
			Vector3 localScale = base.transform.localScale;
			// Negating x only when the requested state differs keeps repeated calls from undoing
			// each other.
			localScale.x *= -1f;
			base.transform.localScale = localScale;
		}

		/// <summary>
		/// Negates the y scale on every call whatever isFlip is, so two calls restore the original
		/// orientation.
		/// </summary>
		public void flipY(bool isFlip)
		{
			Vector3 localScale = base.transform.localScale;
			localScale.y *= -1f;
			base.transform.localScale = localScale;
		}

		public void gotoAndStop()
		{
			this.playerAnim.AnimationName = "random";
			this.isAnimPlay = false;
		}

		public void gotoAndPlay(string animName)
		{
			this.playerAnim.AnimationName = animName;
			this.isAnimPlay = true;
		}

		public void gotoAndPlay(string animName, float delay)
		{
			Spine.AnimationState state = this.playerAnim.state;
			// The delay argument becomes the track's time scale, so 2 plays the looping animation
			// at double speed.
			state.SetAnimation(0, animName, true).timeScale = delay;
			this.isAnimPlay = true;
		}

		public void play()
		{
			this.isAnimPlay = true;
		}

		public void stop()
		{
			this.isAnimPlay = false;
		}

		public void pause(float seconsds)
		{
			this.pauseSeconds = seconsds;
		}

		public void SetAnimationRateInSeconds(float animationRateInSeconds)
		{
			this.framesPerSecond = animationRateInSeconds;
		}

		public virtual void Init(string path)
		{
			this.atlasData = ScriptableObject.CreateInstance<AtlasAsset>();
			this.playerData = ScriptableObject.CreateInstance<SkeletonDataAsset>();
			this.atlasData.atlasFile = new MyTextAsset();
			this.atlasData.atlasFile.text = File.ReadAllText(path + "/skeleton.atlas.txt");
			this.atlasData.atlasFile.bytes = File.ReadAllBytes(path + "/skeleton.atlas.txt");
			this.atlasData.atlasFile.name = "skeleton.atlas";
			this.atlasData.materials = DataLoader.getInstance().GetMaterialByTexturePath(path + "/skeleton.png", false);
			this.playerData.atlasAssets = new AtlasAsset[1];
			this.playerData.atlasAssets[0] = this.atlasData;
			this.playerData.skeletonJSON = new MyTextAsset();
			this.playerData.skeletonJSON.text = File.ReadAllText(path + "/skeleton.json");
			this.playerData.skeletonJSON.bytes = File.ReadAllBytes(path + "/skeleton.json");
			this.playerData.skeletonJSON.name = "skeleton";
			this.playerAnim = (SkeletonAnimation)base.gameObject.AddComponent("SkeletonAnimation");
			this.playerAnim.skeletonDataAsset = this.playerData;
			// Both assets are reset after their text is replaced, so the state data read on the
			// next line comes from the newly loaded files.
			this.playerAnim.skeletonDataAsset.atlasAssets[0].Reset();
			this.playerAnim.skeletonDataAsset.Reset();
			this.playerAnim.state = new Spine.AnimationState(this.playerAnim.skeletonDataAsset.GetAnimationStateData());
			this.playerAnim.calculateNormals = true;
			this.playerAnim.loop = true;
			this.playerAnim.Reset();
			this.SetMix();
		}

		private void SetMix()
		{
			ExposedList<Spine.Animation> animations = this.playerAnim.skeleton.data.Animations;
			float mixDuration = 0.3f;
			// Sets a 0.3 s mix in both directions for every pair, giving n(n - 1) entries; 3
			// animations yield 6.
			for (int i = 0; i < animations.Items.Length - 1; i++)
			{
				Spine.Animation anim = animations.Items[i];
				for (int j = i + 1; j < animations.Items.Length; j++)
				{
					Spine.Animation anim2 = animations.Items[j];
					this.playerAnim.skeletonDataAsset.GetAnimationStateData().SetMix(anim.Name, anim2.Name, mixDuration);
					this.playerAnim.skeletonDataAsset.GetAnimationStateData().SetMix(anim2.Name, anim.Name, mixDuration);
				}
			}
		}
	}
}
