/*
 * Runs a frame-sequence bird on top of AnimationController. It reads a bird's XML attributes into
 * a foot offset and into keyframes for swim, eat and random idle animations, and each keyframe is
 * a frame index into spriteRegions. For swim and eat, addBasicKeyframe registers start and end
 * frames. When a loop attribute exists, it also hangs FrameSettings on the end frame, so
 * onStartAnimation pauses there and jumps back to the loop frame. A random animation ends by
 * jumping to the swim start. spriteRegions must be set before addKeyframe, because parsed indexes
 * are clamped to its count.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using System;
using animation;
using data;
using item;
using manager;
using texturePacker;
using util;

/**
 * @class   AnimatedBird
 * @description 动画指针控制器.控制管理指针动画的动画播放播放
 */
namespace creature
{
	public class AnimatedBird : animation.AnimationController, BirdController
	{
		public AnimatedBird()
		{
			// Starts at the large-screen fly speed; swimSpeed stays settable afterwards.
			swimSpeed = FLY_SPEED_LARGE_SCREEN;
		}

		/*======================static====================*/
		/**
		 * 脚的位置属性
		 */
		public static readonly string TAG_BIRD_ATTRIBUTE_FOOT_X = "footX";
		public static readonly string TAG_BIRD_ATTRIBUTE_FOOT_Y = "footY";
		public static readonly string TAG_BIRD_ATTRIBUTE_NAME = "name";

		/**
		 * 关键帧的属性名称 
		 */
		public static readonly string TAG_KEYFRAME_ATTRIBUTE_START = "start";
		public static readonly string TAG_KEYFRAME_ATTRIBUTE_END = "end";
		public static readonly string TAG_KEYFRAME_ATTRIBUTE_NAME = "name";
		public static readonly string TAG_KEYFRAME_ATTRIBUTE_INDEX = "index";

		/**
		 * 循环帧属性
		 */
		public static readonly string TAG_KEYFRAME_ATTRIBUTE_LOOP = "loop";
		public static readonly string TAG_KEYfRAME_ATTRIBUTE_DELAY = "delay";

		/**
		 * bird的类型:飞行或者行走
		 */
		public static readonly int TYPE_AIR = 1; //飞行
		/// <summary>
		/// Evaluates to 2.
		/// </summary>
		public static readonly int TYPE_FLOOR = TYPE_AIR + 1; //行走
		public static float WALK_SPEED = 0.2f;
		public static float FLY_SPEED_LARGE_SCREEN = 0.4f;
		public static float FLY_SPEED_NORMAL_SCREEN = 0.2f;

		/*======================property====================*/

		/**
		 * swim速度
		 */
		public float swimSpeed { get; set; }
		/**
         * swim动画开头
         */
		public AnimationController.KeyFrame flyKeyFrameStart { get; set; }
		/**
         * swim动画循环帧
         */
		public AnimationController.KeyFrame flyKeyFrameLoop { get; set; }
		/**
         * swim动画结束
         */
		public AnimationController.KeyFrame flyKeyFrameEnd { get; set; }
		/**
         * eat动画开头
         */
		public AnimationController.KeyFrame eatKeyFrameStart { get; set; }
		/**
		 * eat动画循环帧
		 */
		public AnimationController.KeyFrame eatKeyFrameLoop { get; set; }
		/**
         * eat动画结束
         */
		public AnimationController.KeyFrame eatKeyFrameEnd { get; set; }
		/**
		 * 根据脚的位置的偏移量
		 */
		public Vector2 footOffset { get; set; }
		/**
		 * 小鸟数据类
		 */
		public BirdData birdData { get; set; }
		/**
         * 动画纹理大小
         */
		public Vector2 packedSize
		{
			// Reads the first region, so it fails if spriteRegions is empty.
			get { return spriteRegions[0].packedWH; }
		}
		/**
		 * 正与其交互的道具
		 */
		public ItemController interactingItem { get; set; }
		/**
		 * gameObject属性
		 */
		public GameObject birdObject
		{
			get
			{
				return gameObject;
			}
		}

		/**
		 * transform属性
		 */
		public Transform birdTransform
		{
			get
			{
				return transform;
			}
		}

		/**
		 * spriteRenderer属性
		 */
		public Renderer birdSpriteRenderer
		{
			get { return spriteRenderer; }
		}

		/**
		 * 是否翻转属性
		 */
		public bool isFlipped
		{
			// Forwards to the base flag so the property can also be reached as a public member of
			// this type.
			get { return base.isFlipped; }
			set { base.isFlipped = value; }
		}

		/**
		 * 小鸟站立状态下的随机动画关键帧
		 */
		public IList<AnimationController.KeyFrame> randomKeyFrames { get; set; }

		/**
		 * 小鸟站立状态下的随机序列动画。
		 */
		public IList<string> randomAnimations { get; set; }

		/**
		 * 精灵纹理
		 */
		public new IList<AtlasRegion> spriteRegions
		{
			// Redeclared with new and forwarded to base, which keeps it publicly reachable;
			// EggBirdAI assigns it through BirdController.
			get { return base.spriteRegions; }

			set { base.spriteRegions = value; }
		}

		/*======================function====================*/

		/**
		 * 设置指针的名称值.此时对应的xml文件的名称
		 */
		public void setName(string name)
		{
			// birdData must already be assigned, or this throws.
			birdData.name = name;
		}

		/**
		 * 设置"脚"的位置
		 *
		 * @param xmlAttributes  解析文件获得的xml属性集合.
		 */
		public void setOffset(XmlAttributeCollection xmlAttributes)
		{
			Vector2 offset = new Vector2();
			// Both footX and footY must be present: a missing attribute makes the indexer return
			// null and reading Value then throws.
			offset.x = float.Parse(xmlAttributes[TAG_BIRD_ATTRIBUTE_FOOT_X].Value);
			offset.y = float.Parse(xmlAttributes[TAG_BIRD_ATTRIBUTE_FOOT_Y].Value);
			// Converts the offset from pixels to world units; for example, footX 50 with
			// pixelsToUnits 100 gives 0.5.
			offset.Set(offset.x / Global.pixelsToUnits, offset.y / Global.pixelsToUnits);
			this.footOffset = offset;
		}

		/**
		 * 添加指针动画
		 *
		 * @param keyFrameTag xml对象集.
		 */
		public void addKeyframe(XmlNodeList keyFrameTag)
		{
			string animName = string.Empty;
			for (int i = 0; i < keyFrameTag.Count; ++i)
			{
				XmlNode node = keyFrameTag[i];
				// The node's name attribute alone decides which branch handles it; any other name
				// is ignored.
				animName = node.Attributes[TAG_BIRD_ATTRIBUTE_NAME].Value;
				if (animName.Equals("swim"))
				{
					// A later swim node replaces these keyframe objects with fresh ones.
					flyKeyFrameStart = new AnimationController.KeyFrame(0, string.Empty, null, null);
					flyKeyFrameLoop = new AnimationController.KeyFrame(0, string.Empty, null, null);
					flyKeyFrameEnd = new AnimationController.KeyFrame(0, string.Empty, null, null);
					// Arguments go in the order start, end, loop, which matches the
					// addBasicKeyframe signature.
					addBasicKeyframe(node.Attributes, flyKeyFrameStart, flyKeyFrameEnd, flyKeyFrameLoop, "swim");
				}
				else if (animName.Equals("eat"))
				{
					eatKeyFrameStart = new AnimationController.KeyFrame(0, string.Empty, null, null);
					eatKeyFrameLoop = new AnimationController.KeyFrame(0, string.Empty, null, null);
					eatKeyFrameEnd = new AnimationController.KeyFrame(0, string.Empty, null, null);
					addBasicKeyframe(node.Attributes, eatKeyFrameStart, eatKeyFrameEnd, eatKeyFrameLoop, "eat");
				}
				else if (animName.Equals("random"))
				{
					// Created lazily on the first random node; the capacity of 3 is only an
					// initial size.
					if (null == randomKeyFrames)
					{
						randomKeyFrames = new List<AnimationController.KeyFrame>(3);
					}
					// Start and end frames share the name "rand" plus index (index 2 gives
					// "rand2"). Only the start frame goes into randomKeyFrames. The end frame
					// carries CurFrameComplete, so reaching it switches playback to swim.
					AnimationController.KeyFrame keyFrame = new AnimationController.KeyFrame(int.Parse(node.Attributes[TAG_KEYFRAME_ATTRIBUTE_START].Value), "rand" + int.Parse(node.Attributes[TAG_KEYFRAME_ATTRIBUTE_INDEX].Value), null, null);
					AnimationController.KeyFrame keyFrame1 = new AnimationController.KeyFrame(int.Parse(node.Attributes[TAG_KEYFRAME_ATTRIBUTE_END].Value), "rand" + int.Parse(node.Attributes[TAG_KEYFRAME_ATTRIBUTE_INDEX].Value), new animation.AnimationListener(CurFrameComplete), null);
					randomKeyFrames.Add(keyFrame);
					addKeyFrame(keyFrame);
					addKeyFrame(keyFrame1);
				}
			}
		}

		public void play()
		{
			base.play();
		}

		public void CurFrameComplete(AnimationController pActor, AnimationController.KeyFrame pFrame)
		{
			// Needs a parsed swim node; otherwise flyKeyFrameStart is null and this throws.
			gotoAndPlay(flyKeyFrameStart.mIndex);
		}

		public override void Start()
		{
			try
			{
				base.Start();
				// Draw order is set only after base.Start succeeds. Any exception is sent to the
				// server and logged instead of propagating.
				birdSpriteRenderer.sortingOrder = 2;
			}
			catch (Exception e)
			{
				HttpClientManager.getInstance().SendLog(e);
				Debug.LogException(e);
			}
		}

		public override void Update()
		{
			try
			{
				base.Update();
			}
			catch (Exception e)
			{
				// Only the first Update exception per instance is sent remotely; every one is
				// still logged locally.
				if (!isLogSent)
				{
					HttpClientManager.getInstance().SendLog(e);
					isLogSent = true;
				}
				Debug.LogException(e);
			}
		}

		public void addBasicKeyframe(XmlAttributeCollection attributes, AnimationController.KeyFrame startKeyframe, AnimationController.KeyFrame endKeyframe, AnimationController.KeyFrame loopKeyframe, string name)
		{
			startKeyframe.mIndex = int.Parse(attributes[TAG_KEYFRAME_ATTRIBUTE_START].Value);
			// Indexes above the region count are clamped to the count itself; for example, start
			// 40 with 32 regions becomes 32. Negative values are left as they are.
			if (startKeyframe.mIndex > spriteRegions.Count)
			{
				startKeyframe.mIndex = spriteRegions.Count;
			}
			// Names come out like "swimstart" and "swimend".
			startKeyframe.mFrameName = name + "start";

			endKeyframe.mIndex = int.Parse(attributes[TAG_KEYFRAME_ATTRIBUTE_END].Value);
			if (endKeyframe.mIndex > spriteRegions.Count)
			{
				endKeyframe.mIndex = spriteRegions.Count;
			}
			endKeyframe.mFrameName = name + "end";

			addKeyFrame(startKeyframe);
			addKeyFrame(endKeyframe);

			// The loop attribute is optional; without it the end frame gets no FrameSettings, and
			// onStartAnimation does nothing for it.
			if (null != attributes[TAG_KEYFRAME_ATTRIBUTE_LOOP])
			{
				loopKeyframe.mIndex = int.Parse(attributes[TAG_KEYFRAME_ATTRIBUTE_LOOP].Value);
				if (loopKeyframe.mIndex > spriteRegions.Count)
				{
					loopKeyframe.mIndex = spriteRegions.Count;
				}
				loopKeyframe.mFrameName = name + "loop";

				// The loop frame is registered only when its text differs from start's text. When
				// they match, the already-added start frame sits at that index. The comparison is
				// on strings, so "05" and "5" count as different.
				if (!attributes[TAG_KEYFRAME_ATTRIBUTE_LOOP].Value.Equals(attributes[TAG_KEYFRAME_ATTRIBUTE_START].Value))
				{
					addKeyFrame(loopKeyframe);
				}

				loopKeyframe.mIndex = int.Parse(attributes[TAG_KEYFRAME_ATTRIBUTE_LOOP].Value);
				if (loopKeyframe.mIndex > spriteRegions.Count)
				{
					loopKeyframe.mIndex = spriteRegions.Count;
				}
				loopKeyframe.mFrameName = name + "loop";
				// The end frame stores the loop target and the optional delay that
				// onStartAnimation reads when playback reaches it.
				endKeyframe.frameSettings = new AnimationController.FrameSettings();
				endKeyframe.frameSettings.loopKeyFrame = loopKeyframe;
				if (attributes[TAG_KEYfRAME_ATTRIBUTE_DELAY] != null)
				{
					endKeyframe.frameSettings.delayValue = float.Parse(attributes[TAG_KEYfRAME_ATTRIBUTE_DELAY].Value);
				}
				endKeyframe.startAnimation += onStartAnimation;
			}
		}

		public void onStartAnimation(AnimationController pActor, AnimationController.KeyFrame listenerKeyFrame)
		{
			// Reacts only to end frames that carry settings. Example: swim start 0, loop 4, end 12
			// and delay 1.5 pause at frame 12 for 1.5, then resume at frame 4.
			if (null != listenerKeyFrame.frameSettings)
			{
				pause(listenerKeyFrame.frameSettings.delayValue);
				gotoAndPlay(listenerKeyFrame.frameSettings.loopKeyFrame.mIndex);
			}
		}

		/*======================interface====================*/
		public override float getX()
		{
			// Left edge of the sprite plus the foot offset, scaled by localScale.x, so a negative
			// scale mirrors the offset. Example: x 1, width 2, footX 0.6 and scale 1 give 1 + (0.6
			// - 1) = 0.6.
			return transform.position.x + (footOffset.x - spriteRenderer.bounds.size.x / 2) * transform.localScale.x;

		}

		public override float getY()
		{
			// Bottom of the sprite bounds plus footY, without scaling. Example: y 0, height 1.2
			// and footY 0.1 give -0.5.
			return transform.position.y - spriteRenderer.bounds.size.y / 2 + footOffset.y;
		}

		public override GlobalData GetData()
		{
			return birdData;
		}

		public GameObject getGameObject()
		{
			return this.birdObject;
		}

		public new void stop()
		{
			base.stop();
		}

		public void Flip(bool isFlip)
		{
			flip(isFlip);
		}

		public void flipY(bool isFlipY)
		{
			base.flipY(isFlipY);
		}

		public void gotoAndPlay(string animName)
		{
			int index = 0;
			// Swim and eat map to their start frames; any other name plays frame 0.
			if (animName.Equals(BaseAnimation.ANIM_NAME_SWIM))
			{
				index = flyKeyFrameStart.mIndex;
			}
			else if (animName.Equals(BaseAnimation.ANIM_NAME_EAT))
			{
				index = eatKeyFrameStart.mIndex;
			}

			base.gotoAndPlay(index);
		}

		/// <summary>
		/// Hides the base method with new and forwards to it.
		/// </summary>
		public new void gotoAndPlay(int frameIndex)
		{
			base.gotoAndPlay(frameIndex);
		}

		public float getDeltaY()
		{
			return base.getDeltaY();
		}
		public new void initSettings()
		{
			base.initSettings();
		}
	}
}
