/*
 * Renders one clan chat row and its buttons. drawMessage fills the name, role, elapsed time and a
 * message whose text and color depend on the message type. InitRowHeight then resizes the
 * background and the collider to fit the text. InitListener and InitFriendButton toggle the visit
 * and add-friend buttons, and two static fields hold the row opened last so its buttons can be
 * hidden. AddUser sends a neighbor request, and on success AddUserFromChat adds the new friend to
 * the friends tab on the main thread.
 */
using System;
using System.Collections;
using data;
using UnityEngine;

using loader;
using util;
using manager;

public class ChatMessageItem: MonoBehaviour {

	private ChatItemData chatItemData;
	
	public UILabel name;
	public UILabel message;
	public UILabel grade;
	public UILabel time;
	public UISprite bg;
	public UIButton visitButton;
	public UIButton addFriendBtn;
	public BoxCollider boxCollider;
	
	public Color messageColor;
	public Color greenColor;
	public Color redColor;

	private int additionalHeight = -20;
	private int messageAdditionalHeight = 50;
	
	private float borderHeight;

	private Vector2 namePosition = new Vector2();

	/// <summary>
	/// Shared by all rows: these are the buttons of the row whose visit button was shown last, and
	/// they are hidden when another row opens.
	/// </summary>
	private static UIButton currentButton;	
	private static UIButton currentFriendButton;
		
	private FriendData friendData;
	private GameScene gameScene;

	public ChatMessageItem(ChatItemData chatItemData){
		this.chatItemData = chatItemData;
	}

	public void InitRowHeight()
	{

		// borderHeight is the gap between the top of the background and the top of the name label.
		// For example, a background height of 100, name y of 30 and name height of 20 give 50 - 30
		// - 10 = 10.
		borderHeight = bg.height / 2 - name.transform.localPosition.y - name.height / 2;

		// The new height holds the name and the message plus three such gaps. With a message
		// height of 40 this is 20 + 40 + 30 = 90, which also sets the collider height, and the
		// name moves to 45 - 10 - 10 = 25.
		bg.height = name.height + message.height + (int)(3f * borderHeight);

		namePosition.x = bg.width;
		namePosition.y = bg.height;

		boxCollider.size = namePosition;

		namePosition.x = name.transform.localPosition.x;
		namePosition.y = bg.height / 2 - borderHeight - name.height / 2; 

		name.transform.localPosition = namePosition;
	}
		
	public ChatItemData getChatItemData()
	{
		return chatItemData;
	}

	public void setChatItemData(ChatItemData chatItemData)
	{
		this.chatItemData = chatItemData;
	}

	public void drawMessage(){
		gameScene = Camera.main.GetComponent<GameScene>();
		name.text = chatItemData.userName;

		// The co-owner role code is replaced in the data itself by its display string, so later
		// reads of role get the display text.
		if (chatItemData.role.Equals(ClanMemberData.ROLE_CO_OWNER)) {
			chatItemData.role = StringsConstants.CO_OWNER;
		}

		grade.text = chatItemData.role;

		// The timestamp text is parsed as a double and truncated. For example, serverTime 1000 and
		// "940.5" give 60 seconds ago, while zero or a negative difference shows the JUST_NOW
		// text.
		long dif = DataManager.GetInstanse().userData.serverTime - (long)double.Parse(chatItemData.timestamp);

		if (dif <= 0) {
			time.text = StringsConstants.JUST_NOW;
		} else {
			time.text = Util.convertTimeInSecondsToString(dif) + StringsConstants.AGO;
		}
	
		// Only the plain message type shows the user's own text. Promotion and donation use the
		// green color; demotion, kick and ban use the red one; unknown types get an empty message.
		if (chatItemData.messageType.Equals(ChatItemData.TYPE_MESSAGE)) {
			message.color = messageColor;
			message.text = chatItemData.message;
		} else if (chatItemData.messageType.Equals(ChatItemData.TYPE_PROMOTE)) {
			message.color = greenColor;
			message.text = string.Format(StringsConstants.WAS_PROMOTED_BY, chatItemData.targetName);
		} else if (chatItemData.messageType.Equals(ChatItemData.TYPE_DEMOTE)) {
			message.color = redColor;
			message.text = string.Format(StringsConstants.WAS_DEMOTED_BY, chatItemData.targetName);
		} else if (chatItemData.messageType.Equals(ChatItemData.TYPE_KICK)) {
			message.color = redColor;
			message.text = string.Format(StringsConstants.WAS_KICKED_OUY_BY, chatItemData.targetName);
		} else if (chatItemData.messageType.Equals(ChatItemData.TYPE_BAN)) {
			message.color = redColor;
			message.text = string.Format(StringsConstants.WAS_BANNED_BY, chatItemData.targetName);
		} else if (chatItemData.messageType.Equals(ChatItemData.TYPE_DONATE_MONEY)) {
			message.color = greenColor;
			message.text = string.Format(StringsConstants.HAS_DONATED_CONS, chatItemData.userName);
		} else {
			message.color = messageColor;
			message.text = string.Empty;
		}

		EventDelegate.Add(addFriendBtn.onClick, new EventDelegate.Callback(AddUser));
	}
		
	public void InitListener(){
		HideAddFriendButton();
		if(!chatItemData.userId.Equals(DataManager.GetInstanse().userData.id))
		{
			// Clicking a row whose visit button is already visible hides it and returns, leaving
			// the add-friend button hidden as well.
			if(visitButton.gameObject.activeSelf){
				visitButton.gameObject.SetActive(false);
				return;
			}
			HideVisitButton();
			visitButton.gameObject.SetActive(true);
			currentButton = visitButton;
			currentFriendButton = addFriendBtn;
		}else{
			HideVisitButton();
		}
		HideAddFriendButton();
		InitFriendButton();
	}
		
	public void InitFriendButton(){
		for(int i = 0; i < DataManager.GetInstanse().userData.friendsDataList.Count; i++) 
		{
			// A match in the friends list hides the button and stops the loop. Each non-matching
			// entry shows it for users other than the player, so an empty friends list leaves the
			// button as it was.
			if(DataManager.GetInstanse().userData.friendsDataList[i].Id.Equals(chatItemData.userId))
			{
				addFriendBtn.gameObject.SetActive(false);
				HideAddFriendButton();
				return;
			}
			if(!chatItemData.userId.Equals(DataManager.GetInstanse().userData.id))
			{
				addFriendBtn.gameObject.SetActive(true);
			}
		} 
	}
		
	public void AddUser(){
		// Because one is subtracted, the request is blocked only once the list holds more than
		// FRIENDS_LIMIT entries.
		if(DataManager.GetInstanse().userData.friendsDataList.Count - 1 >= Constants.FRIENDS_LIMIT){
			Util.ShowToastMassage(string.Format(StringsConstants.friendsLimit), Color.white, Constants.TOAST_TIME);
		}else{
			DialogManager.GetInstance().ShowLoadingScreen();
				
			HttpClientManager.RequestObject handler = new HttpClientManager.RequestObject();
			handler.onSuccess += AddUserSuccess;

			HttpClientManager.getInstance().AddNeighbor(chatItemData.userId, handler);
		}
	}

	public void AddUserSuccess(object jsonObject){
		gameScene.RunOnMainThread(delegate(){
			AddUserFromChat(jsonObject);
		});
	}
		
	public void AddUserFromChat(object jsonObject){
		IDictionary outerJson = (IDictionary)jsonObject;
		// The response must carry a neighbor object. It becomes the FriendData added to the
		// friends tab, after which goals and touches are updated and the chat is closed.
		IDictionary innerJson = (IDictionary)outerJson["neighbor"];
		friendData = new FriendData(innerJson);
		gameScene.friendsDialogScript.friendsTabScript.AddFriend(friendData);

		GoalManager.getInstance().HandleGoal(GoalData.TYPE_HAVE_X_FRIEND);
		DialogManager.GetInstance().HideLoadingScreen();
		gameScene.friendsDialogScript.communityTabScript.EnableTouches();
		gameScene.chatScript.Close();
		InputController.GetInstance().EnableUITouches();
	}	
		
	public void Visit(){		
		currentButton.gameObject.SetActive(false);
		
		HttpClientManager.getInstance().cageOwnerId = chatItemData.userId;
		FriendData friendData = new FriendData();
		friendData.FirstName = this.chatItemData.userName;
		friendData.Id = this.chatItemData.userId;
		if (friendData.Cages == null) {
			Camera.main.GetComponent<GameScene>().setCage(friendData, null);
		} else {
			Camera.main.GetComponent<GameScene>().setCage(friendData, friendData.Cages[0].userCageId);
		}

		try {
			if (!friendData.Id.Equals(DataManager.GetInstanse().userData.id)) {
			}
		} catch (Exception ex) {
			Debug.Log(ex.Message);
			Debug.Log(ex.StackTrace);
			throw ex;
		}
	}
		
	public void HideVisitButton(){
		if(currentButton != null){
			currentButton.gameObject.SetActive(false);
		}
	}
		
	public void HideAddFriendButton(){
		if(currentFriendButton != null){
			currentFriendButton.gameObject.SetActive(false);
		}
	}
}
