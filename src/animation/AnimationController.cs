/*
 * Frame-by-frame sprite animation over a list of atlas regions. initSettings must run once
 * spriteRegions is set: it selects frame 0, adds a BoxCollider sized to that sprite and creates
 * the child SpriteRenderer that Update draws into. While playing, Update steps curFrameIndex once
 * per framesPerSecond seconds, honors pauseSeconds and wraps at the end, and key frames registered
 * by index fire their start callback when reached. Every Update also shifts the child so each
 * frame's trimmed content lines up with frame 0.
 */
using UnityEngine;
using System.Collections.Generic;
using data;
using animation;

namespace animation {
	public class AnimationController : BaseAnimation
	{
		public IList<texturePacker.AtlasRegion> spriteRegions { get; set; }

		protected GameObject childObject;
		protected texturePacker.AtlasRegion prevRegion;
		private float timee;

		public int curFrameIndex { get; set; }

		public bool isAnimPlay { get; set; }

		public bool isFlipped { get; set; }

		// pause an animation sequence for the given amount of seconds
		public float pauseSeconds { get; set; }

		// to control the speed of the animation sequence
		protected float framesPerSecond = 0.04f;
		/// <summary>
		/// Time accumulated since the last step; it is reset to zero rather than reduced, so at 60
		/// fps a 0.04 interval advances every third update, about every 0.05 s.
		/// </summary>
		protected float frameTimeCounter;

		protected SpriteRenderer sRenderer;
		
		protected bool isLogSent;		
		
		/// <summary>
		/// Key frames keyed by frame index, at most one per index.
		/// </summary>
		private IDictionary<int, KeyFrame> keyFramesList = new Dictionary<int, KeyFrame>();

		public SpriteRenderer spriteRenderer {
			get {
				return sRenderer;
			}
		}

		public class FrameSettings
		{
			public KeyFrame loopKeyFrame;
			public float delayValue;
		}

		public class KeyFrame
		{
			public int mIndex;
			
			public string mFrameName;
			
			public FrameSettings frameSettings;
			
			public event AnimationListener startAnimation;
			public event AnimationListener completeAnimation;

			public KeyFrame(int pIndex, string pFrameName, AnimationListener pOnStartAnimation, AnimationListener pOnCompleteAnimation)
			{
				mIndex = pIndex;
				mFrameName = pFrameName;
				startAnimation = pOnStartAnimation;
				completeAnimation = pOnCompleteAnimation;
			}

			public void onStartAnimation(AnimationController pActor, KeyFrame pFrame)
			{
				if (startAnimation != null) {
					startAnimation(pActor, pFrame);
				}
			}

			public void onCompleteAnimation(AnimationController pActor, KeyFrame pFrame)
			{
				if (completeAnimation != null) {
					completeAnimation(pActor, pFrame);
				}
			}
		}

		public bool IsTouchDown { get; set; }

		public virtual bool OnMouseDown() {
			// When InputController refuses world touch, the handlers return false and leave
			// IsTouchDown unchanged; only drag passes true.
			if (!InputController.GetInstance ().AllowWorldTouch (false)) {
				return false;
			}
			IsTouchDown = true;
			return true;
		}

		public virtual bool OnMouseDrag() {
			if (!InputController.GetInstance ().AllowWorldTouch (true)) {
				return false;
			}
			return true;
		}

		public virtual bool OnMouseUp() {
			if (!InputController.GetInstance ().AllowWorldTouch (false)) {
				return false;
			}
			IsTouchDown = false;
			return true;
		}

		public void initSettings() {
			// With no regions nothing is set up, so sRenderer and childObject stay unset.
			if (spriteRegions.Count == 0) {
				return;
			}
			isFlipped = false;
			curFrameIndex = 0;
			curRegion = spriteRegions[curFrameIndex];

			BoxCollider boxCollider = gameObject.AddComponent ("BoxCollider") as BoxCollider;

			// The collider is added but disabled while the game is in clean-cage mode.
			if (GameScene.gameMode == GameScene.GameMode.game_mode_clean_cage) {
				boxCollider.enabled = false;
			}
			boxCollider.size = curRegion.sprite.bounds.size;

			childObject = new GameObject();
			childObject.transform.position = gameObject.transform.position;
			
			childObject.transform.parent = gameObject.transform;
			
			sRenderer = childObject.AddComponent("SpriteRenderer") as SpriteRenderer;
		}

		public virtual float getX() {
			// Left edge: position minus half the packed width; getY gives the bottom the same way.
			return transform.position.x - curRegion.packedWH.x / 2;
		}

		public virtual float getY() {
			return transform.position.y - curRegion.packedWH.y / 2;
		}

		public float getDeltaY() {
			// Vertical trim of the current frame scaled by local y, e.g. original height 100,
			// offset 10 and packed height 80 give 10 times the scale.
			return (spriteRegions[curFrameIndex].originalWH.y - spriteRegions[curFrameIndex].offset.y - spriteRegions[curFrameIndex].packedWH.y) * transform.localScale.y;
		}

		public float getDelataX() {
			return spriteRegions [curFrameIndex].offset.x * transform.localScale.y;
		}

		public float getDeltaY(texturePacker.AtlasRegion region) {
			return (region.originalWH.y - region.offset.y - region.packedWH.y) * transform.localScale.y;
		}

		public float getWidth() {
			return curRegion.packedWH.x;
		}
		
		public float getHeight() {
			return curRegion.packedWH.y;
		}

		public virtual void Start ()
		{

		}
		
		public virtual void Update ()
		{
			if (isAnimPlay) {
				// A pause counts down first and is set to exactly 0 when over, which the key-frame
				// check below relies on.
				if (pauseSeconds > 0) {
					pauseSeconds -= Time.deltaTime;
				} else {
					pauseSeconds = 0;
					frameTimeCounter += Time.deltaTime;
					if (frameTimeCounter > framesPerSecond) {	
						frameTimeCounter = 0f;
						
						if (keyFramesList.ContainsKey(curFrameIndex)) {						
							int preframeIndex = curFrameIndex;
							
							KeyFrame keyFrame = keyFramesList[curFrameIndex];
							
							// The start callback may jump, stop or pause; the frame advances only
							// if it did none of these.
							keyFrame.onStartAnimation(this, keyFrame);
							if (curFrameIndex == preframeIndex && isAnimPlay && pauseSeconds == 0) {
								// Steps once and wraps, e.g. with 5 regions index 4 becomes 0.
								curFrameIndex = ++curFrameIndex;
								curFrameIndex %= spriteRegions.Count;
								curRegion = spriteRegions[curFrameIndex];
							}					
						} else if (spriteRegions.Count > 0) {
							curFrameIndex = ++curFrameIndex;
							curFrameIndex %= spriteRegions.Count;
							curRegion = spriteRegions[curFrameIndex];
						}			
					}
				}			
				
			}
			// Drawing runs even while stopped: the child is reset to zero, moved by the current
			// region's half size plus offset, then moved back by frame 0's, e.g. packed width 30
			// and x offset 8 against frame 0's 40 and 0 shift x by 23 - 20 = 3.
			if (curRegion != null) {
				timee += Time.deltaTime;
				sRenderer.sprite = curRegion.sprite;
				childObject.transform.localPosition = new Vector3 (0f, 0f, childObject.transform.localPosition.z);
				childObject.transform.Translate(new Vector3(curRegion.packedWH.x / 2 + curRegion.offset.x, curRegion.packedWH.y / 2 + getDeltaY(curRegion)));
				childObject.transform.Translate(new Vector3(-spriteRegions[0].packedWH.x / 2 - spriteRegions[0].offset.x, -(spriteRegions[0].packedWH.y / 2 + getDeltaY(spriteRegions[0]))));
				prevRegion = curRegion;
			}
		}

		protected virtual bool CheckForAdjust()
		{
			// True when the region drawn in the last Update differs from the current one; false
			// before anything was drawn.
			return prevRegion != null && !prevRegion.Equals (curRegion);
		}
		
		public void setCurRegion() {
			// Clamps the index into range, e.g. 7 with 5 regions becomes 4.
			if (curFrameIndex < 0) {
				curFrameIndex = 0;
			}
			if (curFrameIndex > spriteRegions.Count - 1) {
				curFrameIndex = spriteRegions.Count - 1;
			}
			curRegion = spriteRegions[curFrameIndex];
		}
		
		public virtual void flip(bool isFlip) {
			// Flipping to the state already held does nothing; otherwise every region is flipped
			// horizontally and the x scale negated.
			if (isFlip == isFlipped) {
				return;
			}
			isFlipped = isFlip;
			for (int i = 0; i < spriteRegions.Count; i++) {
				spriteRegions[i].flip(true, false);
			}
			
			Vector3 localScale = transform.localScale;
			localScale.x *= -1;
			transform.localScale = localScale;
		}
		
		public void flipY(bool isFlip) {
			for (int i = 0; i < spriteRegions.Count; i++) {
				spriteRegions[i].flip(false, isFlip);
			}
		}
	
		public void removeKeyFrame(KeyFrame keyFrame)
		{
			keyFramesList.Remove(keyFrame.mIndex);
		}

		public void addKeyFrame(KeyFrame keyFrame)
		{
			try {
				// Adding an index that already has a key frame replaces it.
				if (!keyFramesList.ContainsKey(keyFrame.mIndex)) {
					keyFramesList.Add(keyFrame.mIndex, keyFrame);
				} else {
					keyFramesList.Remove(keyFrame.mIndex);
					keyFramesList.Add(keyFrame.mIndex, keyFrame);
				}
			} catch (System.Exception ex) {
				Debug.Log("addkeyframe exception = " + ex.Message);
			}
		}
		
		public void addKeyFrames(IList<KeyFrame> keyFrames)
		{
			for (int i = 0; i < keyFrames.Count; i++) {
				// Unlike addKeyFrame, a duplicate index here throws from Dictionary.Add.
				keyFramesList.Add(keyFrames[i].mIndex, keyFrames[i]);
			}
		}
		
		public void gotoAndStop(int frameIndex)
		{
			// No range check: the index must be within spriteRegions.
			curFrameIndex = frameIndex;
			curRegion = spriteRegions[curFrameIndex];
			isAnimPlay = false;
		}
		
		public void gotoAndPlay(int frameIndex)
		{
			curFrameIndex = frameIndex;
			curRegion = spriteRegions[curFrameIndex];
			isAnimPlay = true;
		}
		
		public void nextFrame()
		{
			curFrameIndex = ++curFrameIndex;
			curFrameIndex %= spriteRegions.Count;
			curRegion = spriteRegions[curFrameIndex];
		}
		
		public void prevFrame()
		{
			// Steps back, wrapping from 0 to the last frame.
			if (curFrameIndex == 0) {
				curFrameIndex = spriteRegions.Count - 1;
			}
			else {
				--curFrameIndex;
			}	
			curRegion = spriteRegions[curFrameIndex];
		}
		
		public void play()
		{
			isAnimPlay = true;
		}
		
		public void stop()
		{
			isAnimPlay = false;
		}
		
		public void pause(float seconsds)
		{
			// Update counts this down only while the animation plays.
			pauseSeconds = seconsds;
		}			
		
		public void SetAnimationRateInSeconds(float animationRateInSeconds)
		{
			framesPerSecond = animationRateInSeconds;
		}
	}
}
