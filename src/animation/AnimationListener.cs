/*
 * Signature matched by the bird controller's CurFrameComplete and onStartAnimation methods.
 */
using UnityEngine;
using constants;
using util;
using data;
using texturePacker;
using item;

namespace animation
{	
	public delegate void AnimationListener(AnimationController pActor, AnimationController.KeyFrame pFrame);
}
