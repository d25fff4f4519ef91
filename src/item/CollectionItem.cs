/*
 * Shows an item whose frame reflects how many gifts it holds. When tapped in regular mode, it
 * opens gift dialogs. In the player's own view, Start takes the frame from the number of gifts
 * stored for this item. In friend view, the frame is a random 1 to 3. The frame drops to 0 when
 * config disables gifts (for the gift box id) or easter (for any other id). For a friend's item, a
 * tap opens the send list only after the configured delay since the last gift to that friend.
 * Otherwise a toast shows the time left.
 */
using UnityEngine;
using System.Collections;
using util;
using data;
using System.Collections.Generic;
using manager;

namespace item
{
	public class CollectionItem : ItemController {

		private int size = 0;

		public CollectionItem ():base(){

		}

		override public void Start () {
			base.Start();
			// This block runs only in friend view or when giftsList has this item's id. In any
			// other case, the frame from the base class stays unchanged.
			if(Global.currentViewMode == Global.ViewMode.viewModeFriend || DataManager.GetInstanse().userData.giftsList.ContainsKey(int.Parse(itemData.userItemId))){
				if(Global.currentViewMode == Global.ViewMode.viewModeMine){
					size = DataManager.GetInstanse().userData.giftsList[int.Parse(itemData.userItemId)].Count;
				}else if(Global.currentViewMode == Global.ViewMode.viewModeFriend){
					size = UnityEngine.Random.Range(1,4);
				}
				
				curFrameIndex = size;
				
				if (itemData.itemId.Equals(StringsConstants.GIFT_BOX_ID)){
					if(Global.currentViewMode == Global.ViewMode.viewModeFriend || Global.currentViewMode == Global.ViewMode.viewModeMine){
						if(!DataManager.GetInstanse().userData.configData.enableGifts){
							curFrameIndex = 0;
						}
					}
				}else{
					if(Global.currentViewMode == Global.ViewMode.viewModeFriend || Global.currentViewMode == Global.ViewMode.viewModeMine){
						if(!DataManager.GetInstanse().userData.configData.enableEaster){
							curFrameIndex = 0;
						}
					}
					
				}				
			}
			setCurRegion();	
								
		}
		
		
		override public void Update () {
			base.Update ();
			
		}
		
		override public bool OnMouseDown ()
		{
			if(!base.OnMouseDown()){
				return false;
			}
			
			if (GameScene.gameMode != GameScene.GameMode.game_mode_regular)
			{
				return false;
			}
			
			OpenGiftDialog();
			
			
			return true;
		}
		
		
		/// <summary>
		/// In friend view, the random range here is 0 to 3, unlike the 1 to 3 used in Start.
		/// </summary>
		public void	OpenGiftDialog()
		{
			if(Global.currentViewMode == Global.ViewMode.viewModeMine){
				if(DataManager.GetInstanse().userData.giftsList.ContainsKey(int.Parse(itemData.userItemId))){
					size = DataManager.GetInstanse().userData.giftsList[int.Parse(itemData.userItemId)].Count;
				}
			}else{
				size = UnityEngine.Random.Range(0,4);
			}
			
			SetGiftDialog();
		}
		
		
		
	
		
		public void SetGiftDialog(){
			// In own view, nothing is shown while editing, or when the item has no gift entry.
			if(Global.currentViewMode == Global.ViewMode.viewModeMine && GameScene.gameMode != GameScene.GameMode.game_mode_edit_item){
				IList<GiftData> list = new List<GiftData>();
				if(DataManager.GetInstanse().userData.giftsList.ContainsKey(int.Parse(itemData.userItemId))){
					list = DataManager.GetInstanse().userData.giftsList[int.Parse(itemData.userItemId)];
					manager.DialogManager.GetInstance().ShowGiftDialog(list,this);
				}
			}else if(Global.currentViewMode == Global.ViewMode.viewModeFriend && DataManager.GetInstanse().userData.configData.enableGifts){
				long lastSentTime = manager.PreferenceManager.getInstance().GetSentGifByReceiver(DataManager.GetInstanse().userData.currentFriend.Id);
				bool sendEnable = true;
				long diff = 0;
				// These are milliseconds since the Unix epoch. They are divided by 1000 below
				// because lastSentTime is compared in seconds.
				System.TimeSpan timeSpan = System.DateTime.UtcNow - new System.DateTime(1970,1,1,0,0,0,System.DateTimeKind.Utc);
				long currentTime = (long)timeSpan.TotalMilliseconds;
				// A stored value of -1 means no gift has been sent to this friend, so sending
				// stays enabled.
				if(lastSentTime != -1){
					long currentTimeSec = currentTime / 1000;
					diff = currentTimeSec - lastSentTime;
					// The delay is configured in minutes, so it is multiplied by 60 to get
					// seconds.
					sendEnable = diff >= DataManager.GetInstanse().userData.configData.easterGiftDelayForFriend * 60;
				}
				if(sendEnable){
					manager.DialogManager.GetInstance().ShowGiftsListDialog(this);
				}else{
					// For example, a 90-minute delay is 5400 seconds. With diff 1000, 4400 seconds
					// remain, giving 1 hour, 13 minutes and 20 seconds, or "1h 13m 20s ".
					long delayLeft = DataManager.GetInstanse().userData.configData.easterGiftDelayForFriend * 60 - diff;
					long hour = delayLeft /3600;
					long sec = delayLeft % 3600;
					long min = sec / 60;
					long remSec = sec % 60; 
					
					// Zero-valued parts are left out of the text.
					string delay = string.Empty;
					
					if(hour > 0){
						delay += hour + "h ";
					}
					if(min > 0){
						delay += min + "m ";
					}
					if(remSec > 0){
						delay += remSec + "s ";
					}
					util.Util.ShowToastMassage(StringsConstants.cantPutGift+delay, Color.white, Constants.TOAST_TIME);
				}
			}
		}
	}

}
