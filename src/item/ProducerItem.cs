/*
 * Drives a producer item through three animation phases, open, produce and close, whose frame
 * ranges come from a fixed name-to-index table. initItemSettings builds the keyframes and picks
 * the starting state from expireTime and claimTime. In farm view, Interact either reports expiry,
 * shows the info dialog, or claims, which plays the produce phase and sends a ClaimPearl request.
 * Update switches back to the open phase once claimTime is 0 again, and IsOpen keeps that switch
 * from repeating every frame.
 */
using UnityEngine;
using System.Collections;
using data;
using util;
using manager;
using animation;
using System.Collections.Generic;

namespace item {
	public class ProducerItem : ItemController {
		private const float PASSIVE_BREATH_RATE = 1f/18f;

		protected AnimationController.KeyFrame produceKeyFrameStart;
		protected AnimationController.KeyFrame produceKeyFrameLoop;
		protected AnimationController.KeyFrame produceKeyFrameEnd;
		
		protected AnimationController.KeyFrame openKeyFrameStart;
		protected AnimationController.KeyFrame openKeyFrameLoop;
		protected AnimationController.KeyFrame openKeyFrameEnd;
		
		protected AnimationController.KeyFrame closeKeyFrameStart;
		protected AnimationController.KeyFrame closeKeyFrameLoop;
		protected AnimationController.KeyFrame closeKeyFrameEnd;
		
		/// <summary>
		/// Maps a phase name plus start, end or loop to a frame index; a loop of -1 means the phase
		/// has no loop.
		/// </summary>
		protected IDictionary<string, int> keyFramesAttributes = new Dictionary<string, int>();
		
		public static readonly string TAG_KEYFRAME_ATTRIBUTE_START = "start";
		public static readonly string TAG_KEYFRAME_ATTRIBUTE_END = "end";
		public static readonly string TAG_KEYFRAME_ATTRIBUTE_LOOP = "loop";

		private bool IsOpen {
			get;
			set;
		}

		public override void initItemSettings ()
		{
			base.initItemSettings ();
			
			
			
			// Keys are added, not set, so this table is filled once per instance; a second call on
			// the same object throws on the duplicate keys.
			keyFramesAttributes.Add("producestart", 	0);
			keyFramesAttributes.Add("produceend", 		19);
			keyFramesAttributes.Add("produceloop", 		0);
			
			keyFramesAttributes.Add("openstart", 	21);
			keyFramesAttributes.Add("openend", 		41);
			keyFramesAttributes.Add("openloop", 	29);
			
			keyFramesAttributes.Add("closestart", 	42);
			keyFramesAttributes.Add("closeend", 	50);
			keyFramesAttributes.Add("closeloop", 	-1);		//the closed mode has no loop, only a start and an end.
			
			
			
			
			produceKeyFrameStart = 		new AnimationController.KeyFrame(0, string.Empty, null, null);
			produceKeyFrameLoop = 		new AnimationController.KeyFrame(0, string.Empty, null, null);
			produceKeyFrameEnd = 		new AnimationController.KeyFrame(0, string.Empty, null, null);
			
			openKeyFrameStart = 	new AnimationController.KeyFrame(0, string.Empty, null, null);
			openKeyFrameLoop = 		new AnimationController.KeyFrame(0, string.Empty, null, null);
			openKeyFrameEnd = 		new AnimationController.KeyFrame(0, string.Empty, null, null);
			
			closeKeyFrameStart = 	new AnimationController.KeyFrame(0, string.Empty, null, null);
			closeKeyFrameEnd = 		new AnimationController.KeyFrame(0, string.Empty, null, null);;
			
			addBasicKeyframe(produceKeyFrameStart, produceKeyFrameEnd, produceKeyFrameLoop, "produce");
			addBasicKeyframe(openKeyFrameStart, openKeyFrameEnd, openKeyFrameLoop, "open");
			addBasicKeyframe(closeKeyFrameStart, closeKeyFrameEnd, null, "close");
			
			// Starting state: not expired with no pending claim (claimTime 0) plays the open
			// phase, and expireTime of 0 or below stops the animation. A pending claim leaves the
			// base settings as they are, and Update opens the item later.
			SetAnimationRateInSeconds(PASSIVE_BREATH_RATE);
			if(itemData.expireTime > 0)
			{
				if(itemData.claimTime == 0)
				{
					gotoAndPlay(openKeyFrameStart.mIndex);
					IsOpen = true;
				}
			}
			else
			{
				stop();	
			}
		}

		/// <summary>
		/// Names each keyframe as phase plus suffix and reads its index from the table, so the
		/// names and table keys must match. When the end frame starts, playback jumps to the loop
		/// index; for open that is frame 29, so playback cycles from 29 up to the end frame 41. The
		/// loop frame is registered only when its index differs from start: produce's loop 0 equals
		/// its start 0, so its end jumps back to the already registered start frame. A loop of -1,
		/// as for close, skips all of this, which is why close can pass a null loop keyframe.
		/// </summary>
		protected void addBasicKeyframe(AnimationController.KeyFrame startKeyframe, AnimationController.KeyFrame endKeyframe, AnimationController.KeyFrame loopKeyframe, string name){
			startKeyframe.mFrameName = name + TAG_KEYFRAME_ATTRIBUTE_START;
			startKeyframe.mIndex = keyFramesAttributes[startKeyframe.mFrameName];			
			
			endKeyframe.mFrameName = name + TAG_KEYFRAME_ATTRIBUTE_END;
			endKeyframe.mIndex = keyFramesAttributes[endKeyframe.mFrameName];
			
			addKeyFrame(startKeyframe);
			addKeyFrame(endKeyframe);
			
			
			if(keyFramesAttributes[name+TAG_KEYFRAME_ATTRIBUTE_LOOP] != -1)
			{
				loopKeyframe.mFrameName = name + TAG_KEYFRAME_ATTRIBUTE_LOOP;
				loopKeyframe.mIndex = keyFramesAttributes[loopKeyframe.mFrameName];
				
				if(!keyFramesAttributes[name+TAG_KEYFRAME_ATTRIBUTE_LOOP].Equals(keyFramesAttributes[name+TAG_KEYFRAME_ATTRIBUTE_START])){
					addKeyFrame(loopKeyframe);
				}
				endKeyframe.startAnimation += 
				delegate(AnimationController pActor, AnimationController.KeyFrame pFrame){
					gotoAndPlay(loopKeyframe.mIndex);
				};
			}
		}
		
		
		public override void Interact ()
		{			
			if(Global.currentViewMode == Global.ViewModes.FARM_VIEW)
			{
				//expired
				if(itemData.expireTime == 0){
					Util.ShowToastMassage("Your Magic Box has expired. Buy a new one!", Color.white, Constants.TOAST_TIME);
				}else{
					//just show info make a call to action
					if(itemData.claimTime > 0){
						DialogManager.GetInstance().ShowProducerItemDialog(this);
					}else{
						//action
						IsOpen = false;
						// Claiming clears IsOpen so that Update can reopen the item later. It
						// plays the produce phase and sets claimTime to the configured produce
						// time, so later taps show the dialog instead.
						ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_CLAIM_PEARL, gameObject, true);
						gotoAndPlay(produceKeyFrameStart.mIndex);
						itemData.claimTime = DataManager.GetInstanse().userData.configData.oysterProduceTime;
						HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject();
						HttpClientManager.getInstance().ClaimPearl(itemData.userItemId, requestObject);
					}
				}
			}
		}
		
		public override void Start ()
		{
			base.Start ();
		}
		
		public override void Update ()
		{
			base.Update ();

			//Aux if to call the anim open when the timer expires
			if(itemData.expireTime > 0  && !IsOpen && itemData.claimTime == 0){
				gotoAndPlay(openKeyFrameStart.mIndex);
				IsOpen = true;
				DialogManager.GetInstance().HideProducerItemDialog();
			}
		}
	}
}
