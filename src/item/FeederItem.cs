/*
 * Shows a feeder whose sprite frame follows its fullness. setFullness clamps the value between 0
 * and maxFullness and picks a frame in proportion. ChangeState lowers fullness by
 * FishAI.EAT_VALUE. Interact refills the feeder only when the player's coins cover the price and
 * then fires ACTION_FEED.
 */
using data;
using util;
using UnityEngine;

namespace item
{
	public class FeederItem : ItemController {
		public static readonly float FEEDER_CHANGE_VALUE = 1.000f;
		public  FeederItem ():base(){
		}

		public override void initItemSettings ()
		{
			
			base.initItemSettings ();
			
			// A value of float.MinValue marks the standing point as unset. It then defaults to the
			// horizontal centre of the first region.
			if(standingPoint1.x == float.MinValue){
				standingPoint1 = new Vector2(spriteRegions[0].offset.x + curRegion.sprite.bounds.size.x / 2,getDeltaY() + curRegion.packedWH.y / 2);
			}
			setFullness(itemData.currentFullness);
		}

		public override void flip (bool isFlip)
		{
			if(isFlip == isFlipped)
				return;
			// The standing point's x is recomputed from the current region before the base flip
			// runs.
			standingPoint1 = new Vector2( curRegion.offset.x + curRegion.sprite.bounds.size.x / 2, standingPoint1.y);
			base.flip (isFlip);
		}

		public override void Start ()
		{
			base.Start ();
		}

		public override void Update ()
		{
			base.Update ();
		}
		public int interactionExp;
		public int interactionMoney;
		public override void Interact ()
		{
			UserData userData = DataManager.GetInstanse().userData;
			// A feeder that is already full ignores interaction.
			if(itemData.currentFullness < itemData.maxFullness){
				if(Global.currentViewMode == Global.ViewMode.viewModeMine){
					// The price is charged per missing unit. With a rate of 2, a max of 10 and a
					// current fullness of 3.5, it comes to 13 coins. Friend view uses the friend
					// rate.
					interactionMoney = Mathf.CeilToInt(userData.configData.feederMoney * (itemData.maxFullness - itemData.currentFullness));	
				}else{
					interactionMoney = Mathf.CeilToInt(userData.configData.feederMoneyFriend * (itemData.maxFullness - itemData.currentFullness));	
				}
				
				if(interactionMoney <= userData.coin){
					float curFullness = itemData.currentFullness;
					// Experience scales with the empty fraction: 1 - 3.5/10 = 0.65, so a feederExp
					// of 20 gives 13.
					float deltaFullness = 1f - curFullness / itemData.maxFullness;
					if(Global.currentViewMode == Global.ViewMode.viewModeMine){
						interactionExp = (int) (deltaFullness * DataManager.GetInstanse().userData.configData.feederExp);
					}else{
						interactionExp = (int) (deltaFullness * DataManager.GetInstanse().userData.configData.feederExpFriend);
					}
					setFullness(itemData.maxFullness);
					ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_FEED,gameObject,true);
				}else{
					util.Util.ShowToastMassage(StringsConstants.HAVE_NOT_MONEY_FEEDER, Color.white, Constants.TOAST_TIME);
				}
			}
		}
		
		public override void ChangeState ()
		{
			setFullness(itemData.currentFullness - FishAI.EAT_VALUE);
		}
		
		public void setFullness(float value){
			float lastFullness = itemData.currentFullness;
			if(value > itemData.maxFullness){
				itemData.currentFullness = itemData.maxFullness;
			}else if(value < 0){
				itemData.currentFullness = 0;
			}else{
				itemData.currentFullness = value;
			}
			// With 5 regions and a fullness of 3.5 out of 10, ceil(4 × 0.35) gives frame 2. Empty
			// maps to frame 0 and full to the last frame. With no regions, the frame change is
			// skipped.
			int frame = Mathf.CeilToInt((spriteRegions.Count - 1) * (itemData.currentFullness / itemData.maxFullness));
			if(spriteRegions.Count > 0){
				gotoAndStop((int)frame);
			}
			
		}
	}
}
