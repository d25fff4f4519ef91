/*
 * Contract for a keyframe-animated bird, set up from XML through setName, setOffset and
 * addKeyframe, with start, loop and end keyframes kept separately for flying and eating. Besides
 * these keyframes it holds flip state, speed, atlas regions and the item it interacts with, and
 * exposes its GameObject, transform and renderer. It plays, stops, flips and jumps to animations.
 * CurFrameComplete and onStartAnimation share the AnimationListener signature, so either can be
 * passed as that delegate.
 */
using System.Xml;
using System.Collections.Generic;
using animation;
using data;
using manager;
using UnityEngine;
using item;
using texturePacker;

namespace creature
{
	public interface BirdController
	{
		AnimationController.KeyFrame flyKeyFrameStart { get;set; }
		AnimationController.KeyFrame flyKeyFrameLoop  { get;set; }
		AnimationController.KeyFrame flyKeyFrameEnd{ get;set; }

		AnimationController.KeyFrame eatKeyFrameStart { get;set; }
		AnimationController.KeyFrame eatKeyFrameLoop { get;set; }
		AnimationController.KeyFrame eatKeyFrameEnd{ get;set; }

		Vector2 footOffset { get;set; }
		bool isFlipped { get;set; }
		IList<AtlasRegion> spriteRegions { get;set; }
		float swimSpeed { get;set; }
		Renderer birdSpriteRenderer {get;}
		ItemController interactingItem { get;set; }
		IList<AnimationController.KeyFrame> randomKeyFrames { get;set; }
		BirdData birdData { get;set; }
		GameObject birdObject {get;}
		Transform birdTransform { get;}
		Vector2 packedSize { get; }
		void setName (string name);
		void setOffset (XmlAttributeCollection xmlAttributes);
		void addKeyframe (XmlNodeList keyFrameTag);
		void CurFrameComplete (AnimationController pActor, AnimationController.KeyFrame pFrame);
		/// <summary>
		/// Keyframes come in the order start, end, loop, unlike the start, loop, end order of the
		/// properties.
		/// </summary>
		void addBasicKeyframe (XmlAttributeCollection attributes, AnimationController.KeyFrame startKeyframe, AnimationController.KeyFrame endKeyframe, 
		                       AnimationController.KeyFrame loopKeyframe, string name);
		void onStartAnimation (AnimationController pActor, AnimationController.KeyFrame listenerKeyFrame);
		GlobalData GetData ();
		float getX ();
		float getY ();
		GameObject getGameObject ();
		void play ();
		void stop ();
		void Flip (bool isFlip);
		void flipY (bool isFlipY);
		/// <summary>
		/// One overload picks the target animation by name, the other by frame index.
		/// </summary>
		void gotoAndPlay (string animationName);
		void gotoAndPlay (int frameIndex);
		float getDeltaY ();
		void initSettings ();
	}
}
