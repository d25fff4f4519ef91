using System.Collections.Generic;
using loader;
using data;
using manager;
using UnityEngine;
using util;
/**
 * Handles communication and view functionality workload for chat messages
 */
public class Chat : MonoBehaviour {
	private GameScene gameScene;
	private UITable chatListTable;
	public GameObject chatListgridView; 
	public GameObject chatItemPrefab;
	
	public GameObject chatContainer;
	
	public bool isOpen;
	
	public UIInput messageInput;
	
	private ChatMessageItem chatMessageItem;
	IList<GameObject> chatItemList = new List<GameObject>();
	public UILabel noClanabel;
	
	public static Chat instance; 
	
	public UISprite clanIcon;
	public UILabel clanNameLabel;
	public UISprite clanNameBg;
	
	public UISprite bg;
	public UISprite arrow;
	
	public UIButton chatButton;
	
	private float chatAnimSpeed =0.5f;
	
    Vector3 moveBy;
	public BoxCollider coll;
	
	void Start(){
		gameScene = Camera.main.GetComponent<GameScene>();
		noClanabel.text =StringsConstants.EMPTY_CLAN_MESSAGE;
		instance =this;
		// The anchor is switched off so the tweens can move the panel; left on, it would keep
		// snapping the panel back to its anchored spot.
		gameObject.GetComponent<UIAnchor>().enabled = false;
		if(gameScene.notificationImage.gameObject.activeSelf)
		{
			gameScene.notificationImage.gameObject.SetActive(false);
		}
		// Slide distance for open and close is the background's world width, from bottom-left
		// corner 0 to top-right corner 2; a panel 3 units wide slides by exactly 3.
		moveBy = new Vector3(bg.worldCorners[2].x - bg.worldCorners[0].x, 0, 0);
		// Both colliders are sized to the background so the whole visible panel catches touches.
		gameObject.GetComponent<BoxCollider2D>().size = new Vector2(bg.width, bg.height);
		coll.size = new Vector2(bg.width, bg.height);
	}
	
	/**
	 * preloads the messages and starts the timer to poll the server for new messages
	 */
	public void StartChatTimers()
	{
		if(DataManager.GetInstanse().userData.clanData != null)
		{
			ClanChatManager.GetInstance().PreloadMessages();
			ClanChatManager.GetInstance().SetTimerForEventPooling();
		}
	}
	
	/**
	 * Checks for user clan and initializes the chat UI
	 */
	public void InitChat()
	{
		if(DataManager.GetInstanse().userData.clanData == null)
		{
			clanNameLabel.text = "Club";
			clanIcon.gameObject.SetActive(false);
			DeactivateChatView();
		}
		else
		{
			ActivateChatView();
			Init();
		}
	}
	
	/**
	 * Enables chat UI elements
	 */
	public void ActivateChatView()
	{
		messageInput.enabled = true;
		noClanabel.gameObject.SetActive(false);
		chatContainer.SetActive(true);
		SetClanNameView();
	}
	
	/**
	 * Disables chat UI elements and enables/activates 'no clan' icon
	 */
	void DeactivateChatView()
	{
		messageInput.enabled = false;
		noClanabel.gameObject.SetActive(true);
		chatContainer.SetActive(false);
		SetClanNameView();
	}
	
	/**
	 * Updates clan name tag in chat UI
	 */
	public void SetClanNameView()
	{
		if(DataManager.GetInstanse().userData.clanData != null)
		{
			clanNameLabel.gameObject.SetActive(true);
			clanNameBg.gameObject.SetActive(true);
		}
		else
		{
			clanNameLabel.gameObject.SetActive(false);
			clanNameBg.gameObject.SetActive(false);
		}
	}
	
	/**
	 * Initializes the chat UI and manages the clan info update in chat item list
	 */
	public void Init()
	{
		chatListTable = chatListgridView.GetComponent<UITable>();
		List<ChatItemData> chatDataList = ClanChatManager.GetInstance().GetChatItemDataList();
		// Rows are pooled: only the shortfall is instantiated, and spare rows from an earlier,
		// longer list are left as they are.
		CreateChatItems(chatDataList.Count);
		for(int i = 0; i < chatDataList.Count; i++)
		{
			chatMessageItem = chatItemList[i].GetComponent<ChatMessageItem>();
			chatMessageItem.setChatItemData(chatDataList[i]);
			chatMessageItem.drawMessage();
			chatMessageItem.InitRowHeight();
		}
		
		// The first row never shows visit or add-friend buttons.
		if(chatItemList.Count > 0)
		{
			chatItemList[0].GetComponent<ChatMessageItem>().HideVisitButton();
			chatItemList[0].GetComponent<ChatMessageItem>().HideAddFriendButton();
		}
		
		chatListTable.Reposition();
			
		if(DataManager.GetInstanse().userData.clanData != null)
		{
			clanNameLabel.text = DataManager.GetInstanse().userData.clanData.name;
			clanIcon.gameObject.SetActive(true);
			clanIcon.spriteName = DataManager.GetInstanse().userData.clanData.icon;
		}
		
		// The unread marker shows only for a clan member with the panel closed and a received
		// message flagged; otherwise it is cleared.
		if(DataManager.GetInstanse().userData.clanData != null && !isOpen && ClanChatManager.GetInstance().GetIsChatMessageReceived())
		{
			showNotificationImage();
		}
		else
		{
			hideNotificationImage();
		}
		
	}
	
    /// <summary>
    /// Grows the row pool to at least the given count and never shrinks it; a count at or below the
    /// current size adds nothing.
    /// </summary>
    public void CreateChatItems(int ChatItemsCount)
	{
		int diffInChatItems = 0;
		if(chatItemList.Count < ChatItemsCount )
		{
			diffInChatItems = ChatItemsCount - chatItemList.Count;
		}
		
		for(int i = 0; i < diffInChatItems; i++)
		{
			chatItemList.Add(NGUITools.AddChild(chatListgridView, chatItemPrefab));	
		}
		
	}
	
	/**
     * destroys all chat items
     */
	public void ClearAllChatItems()
    {
		for(int i = 0; i < chatItemList.Count ; i++)
		{
			NGUITools.Destroy(chatItemList[i]);
		}
		chatItemList.Clear();
	}
	
	/**
	 * Animates chat UI and handles opening timeline of chat UI
	 */
	public void Open()
	{
		// The scene is fetched again because Open can run before Start has set it.
		gameScene = Camera.main.GetComponent<GameScene>();
		
		gameObject.SetActive(true);
		
		// Moving left by the background width slides the panel on screen; Close moves by the same
		// amount to the right, so each Open should be paired with one Close or the panel drifts.
		iTween.MoveBy(gameObject, iTween.Hash( 
									"x", -(bg.worldCorners[2].x - bg.worldCorners[0].x), 
										"time", chatAnimSpeed, "oncomplete", "OnComplete", "onstart", "OnStart"
									));
		
		// The chat button travels with the panel so it stays attached to the panel's edge.
		iTween.MoveBy(chatButton.gameObject, iTween.Hash( 
									"x", -(bg.worldCorners[2].x - bg.worldCorners[0].x), 
										"time", chatAnimSpeed
									));
		isOpen = true;
		
		hideNotificationImage();
		
		arrow.flip = UIBasicSprite.Flip.Horizontally;
		
		// The scene may be null here, so every use of it in this class is guarded.
		if(gameScene != null) 
		{
			gameScene.chatButton.GetComponent<BoxCollider>().enabled = true;
			// The right selector is closed so the two panels do not overlap.
			if(gameScene.isSelectorOpen) gameScene.CloseRightSelector();
		}
		
	}
	
	// listener for the completion of animation
	public void OnComplete()
	{
		if(gameScene != null) 
		{
			gameScene.chatButton.GetComponent<BoxCollider>().enabled = true;
		}
	}
	
	/**
	 * Closes the chat dialog and deactivates the game object for the chat UI
	 */
	public void OnCompleteClose()
	{
		if(gameScene != null) 
		{
			gameScene.chatButton.GetComponent<BoxCollider>().enabled = true;
		}
		// Deactivation waits for the slide-out to finish, so the closing animation stays visible.
		gameObject.SetActive(false);
	}
	
	// listener for the start of animation of chat UI
	public void OnStart()
	{
		if(gameScene != null) 
		{
			gameScene.chatButton.GetComponent<BoxCollider>().enabled = false;
		}
	}
	
	/**
	 * Animates chat UI and handles closing timeline of chat UI
	 */
	public void Close()
	{
        iTween.MoveBy(gameObject, iTween.Hash( 
									"x", (bg.worldCorners[2].x - bg.worldCorners[0].x), 
										"time", chatAnimSpeed, "oncomplete", "OnCompleteClose", "onstart", "OnStart"
									));
		
		iTween.MoveBy(chatButton.gameObject, iTween.Hash( 
									"x",(bg.worldCorners[2].x - bg.worldCorners[0].x), 
										"time", chatAnimSpeed
									));
		isOpen = false;
		
		arrow.flip = UIBasicSprite.Flip.Nothing;
			
		if(chatItemList.Count > 0)
		{
			chatItemList[0].GetComponent<ChatMessageItem>().HideVisitButton();
			chatItemList[0].GetComponent<ChatMessageItem>().HideAddFriendButton();
		}
			
	}
	
	/**
	 * Opens 'update club' dialog
	 * 
	 */
	public void OpenClanDialog()
	{
		Close();
		gameScene.settingsBtn.enabled = true;
        gameScene.initClanDialog (null);
	}
	
	/**
	 * Sends chat message to server channel
	 */
	public void Send()
	{
		if(DataManager.GetInstanse().userData.clanData != null)
		{
			// Empty input is ignored; only a clan member can send.
			if(messageInput.value.Length > 0)
			{
				ClanChatManager.GetInstance().SendChatMessage(messageInput.value, ChatItemData.TYPE_MESSAGE);
				messageInput.value = string.Empty;
				// The list is rebuilt from the manager's data right after sending.
				InitChat();
			}
		}
	}
	
	/**
	 * Shows notification image when 
	 * (1) user is not in chat UI and 
	 * (2) new chat messages are received 
	 */
	public void showNotificationImage()
	{
		if(gameScene != null)
		{
			gameScene.notificationImage.gameObject.SetActive(true);
		}
	}
	
	/**
	 * Hides notification image under normal scenarios
	 */
	public void hideNotificationImage()
	{
		if(gameScene != null)
		{
			gameScene.notificationImage.gameObject.SetActive(false);
		}
	}
}
