/*
 * Shows one club invitation from a MessageLogData and answers it. Accept refuses with a long toast
 * when the user already has clanData; otherwise it confirms and passes the message to
 * AcceptInvitation. Reject confirms and removes the message. Cancelling either dialog only hides
 * the alert.
 */
using data;
using manager;
using UnityEngine;

public class InboxItem : MonoBehaviour {

	public UISprite clanIcon;
	public UILabel ownerName;
	public UILabel message;
	public UILabel clubName;
	public UIButton acceptBtn, rejectBtn;
	public MessageLogData logData;
	GameScene gameScene;

	void Start () {
		gameScene = Camera.main.GetComponent<GameScene> ();
	}

	public void InitInboxItem(MessageLogData curData){
		logData = curData;
		ownerName.text = curData.senderName;
		// The club's icon sprite name and display name come from the message's extra data, not
		// from the user's own club.
		clanIcon.spriteName = curData.extra.clanIcon;
		clubName.text = curData.extra.clanName;
        message.text = curData.message;
	}

	public void Accept(){

        // A user in a club never reaches the confirmation dialog.
        if (DataManager.GetInstanse().userData.clanData != null)
        {
            util.Util.ShowToastMassage(StringsConstants.ALREADY_MEMBER, Color.white, util.Constants.TOAST_TIME_LONG);
        }
        else
        {
            DialogManager.GetInstance().ShowAlertDialog(null, StringsConstants.SURE_TO_CONFIRM, StringsConstants.ok, StringsConstants.cancel, false, delegate
                   {                        
                       MessageLogManager.GetInstance().AcceptInvitation(logData);
                   }, delegate
                   {
                       Cancel();
                   }, null, false);
        }
        
	}

	public void Cancel(){
		DialogManager.GetInstance().HideAlertDialog();
	}

	public void Reject(){
        DialogManager.GetInstance().ShowAlertDialog(null, StringsConstants.SURE_TO_REJECT, StringsConstants.ok, StringsConstants.cancel, false, delegate
               {
                   MessageLogManager.GetInstance().RemoveMessage(logData);
               }, delegate
               {
                   Cancel();
               }, null, false);
    }
}
