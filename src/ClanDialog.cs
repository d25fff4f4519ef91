/*
 * Drives the clan dialog. Its tabs (my room, join, inbox, create, search) each turn one content
 * panel on and the others off, then reposition the NGUI tab and control-button grids. The join
 * list is requested through HttpClientManager and built on the main thread from a JSON dictionary,
 * and search results are built from the same "clans" shape in InitSearchList. Clicking any clan
 * row fills the one shared ClanInfo panel, and the update flag decides when my room and the join
 * list must be rebuilt afterwards. Create and edit share one panel, and a flag picker feeds
 * clanFlagId back into it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using data;
using manager;

public class ClanDialog : Dialog {

	private UserData userData;
	private GameScene gameScene;
	
	public Camera uiCamera;
	public UIButton closeBtn;
	
	//create
	public UIButton flagsBackBtn;
	
	public UIButton createClanBtn;
	public UIButton saveClanBtn;
	public UIButton browseFlagBtn;
	public UIButton openTypeClubBtn; 
	public UIButton closedTypeClubBtn; 
	
	public ClanToggles joinToggle;
	public ClanToggles inboxToggle;
	public ClanToggles createToggle;
	public ClanToggles myRoomToggle;
	public ClanToggles searchToggle;
	/// <summary>
	/// Tab currently shown as selected. It is null until SelectToggle first runs, and SelectToggle
	/// deselects it before selecting another.
	/// </summary>
	private ClanToggles currentToggle;
	
	public UISprite blackPixel;
	public UILabel roomNameLabel;
	public UILabel clanNameHintLabel;
	public UILabel clanDescHintLabel;
	
	public UILabel searchHintLabel;
	
	//join
	private ClanItem clanItem;
	private ClanItem searchClanItem;
	private InboxItem inboxClanItem;
	private UIGrid joinListGrid;
	private UIGrid searchListGrid;
	private UIGrid inboxGrid;
	public GameObject joinListgridView;
	public GameObject searchListgridView;
	public GameObject inboxgridView;
	public GameObject clanItemPrefab;
	public GameObject inboxItemPrefab;
	public GameObject joinPanel;
	public GameObject createPanel;
	public GameObject searchPanel;
	public GameObject flagsPanel;
	public UILabel createClanBtnLabel;
	public UISprite roomSymbol;
	/// <summary>
	/// Rows of the join list, kept so CreateJoinItems can destroy exactly the rows it made before
	/// building new ones.
	/// </summary>
	private IList<GameObject> clanItemList = new List<GameObject>();
	private IList<GameObject> searchClanItemList = new List<GameObject>();
	private IList<GameObject> inboxItemList = new List<GameObject>();
	/// <summary>
	/// Id of the flag chosen in the flag picker. It is sent to createClan and editClan and exposed
	/// through ClanFlagId.
	/// </summary>
	private string clanFlagId = "1";
	/// <summary>
	/// Sprite put on roomSymbol whenever the create tab opens. InitFlagView updates it so the
	/// chosen flag is still shown after returning to the create panel.
	/// </summary>
	private string defaultClanImage = "flag-1";

	//flags
	private UIGrid flagsGrid;
	public GameObject flagPrefab;
	public GameObject flagsUIGridView;
	private FlagItem flagItem;
	/// <summary>
	/// InitFlagView counts from 1 while below this value, so 21 yields flags 1 to 20.
	/// </summary>
	private int flagsCount = 21;
	private IList<ClanData> clansData = new List<ClanData>(); 
	
	//create
	public static int createClanPrice = 0;
	public UILabel nameRequired;
	public UILabel descRequired;
	public UILabel levelRequired;
	public UIInput clanName;
	public UIInput clanDesc;
	public UIInput clanRequired;
	public UIInput searchInput;
	/// <summary>
	/// Club type sent on create or save: 1 for open, 2 for closed, set by the type buttons wired in
	/// CreateClanTabSelected.
	/// </summary>
	private int clanTypeValue = 1;
	public GameObject clanInfoPanel;
	public GameObject clanBoostView;
	public GameObject inboxPanelView;
	public GameObject messageDescPanelView;
	public GameObject tabsTable;
	
	private IList<GameObject> flagsList = new List<GameObject>();
	
	public ClanInfo clanInfo;
	/// <summary>
	/// Set in Start to the dialog that started most recently.
	/// </summary>
	public static ClanDialog instance;
	
	public bool falseValue = false;
	public bool trueValue = true;
	public UIButton createBackFromEditButton;
	public GameObject controlButtonsTableObject;
	public UISprite clanNameInputBg;
	/// <summary>
	/// When true, the next ShowMyRoom rebuilds ClanInfo from the user's own clan and the next
	/// ActivateJoinView reloads the join list; each sets it back to false. It starts true so the
	/// first visit loads, and a search-result click sets it again because that click fills the
	/// shared ClanInfo panel with another clan.
	/// </summary>
	public bool update = true;
	
	void Start () {
		userData = DataManager.GetInstanse().userData;
		gameScene = Camera.main.GetComponent<GameScene>();
		
		// Close calls the Hide override below, so this path re-enables the chat button
		// collider.
		EventDelegate.Add(closeBtn.onClick, Hide);
		instance = this;
		createClanPrice = DataManager.GetInstanse().userData.configData.createClanCoins;
		createClanBtnLabel.text = createClanPrice.ToString();
		
		// A user without a clan gets no my room tab, and the tabs grid is repositioned so the
		// remaining tabs close the gap.
		if(DataManager.GetInstanse().userData.clanData == null)
		{
			myRoomToggle.gameObject.SetActive(false);
			tabsTable.GetComponent<UIGrid>().Reposition();
		}
		
		//flags
		flagsGrid = flagsUIGridView.GetComponent<UIGrid>();
		
		// Leaving edit mode returns to the my room view.
		EventDelegate.Add(createBackFromEditButton.onClick,() => {
			InitMyRoomView();
		});
	}

	/// <summary>
	/// Resets the member panel and shows the my room tabs. With searchUser true it instead opens
	/// the search tab filled with searchUserName and runs the search; otherwise it shows the user's
	/// clan.
	/// </summary>
	public void InitMyRoomView(bool searchUser = false, string searchUserName = null)
	{	
		ClanMemberItem.ResetCurrentPanel();
		SelectMyRoomButton();
		RepositionControlButtons();
		createBackFromEditButton.gameObject.SetActive(false);
		tabsTable.GetComponent<UIGrid>().Reposition();
		if(searchUser)
		{
			SelectSearchTab(searchUserName);
			InitSearchView();
		}
		else
		{
			ShowMyRoom();
		}
	}
	
	public void RepositionControlButtons()
	{
		controlButtonsTableObject.GetComponent<UIGrid>().Reposition();
	}

	/// <summary>
	/// Disabling the chat button's collider stops it from receiving clicks while the dialog is
	/// open, and Hide turns it back on. The create form is cleared on every show.
	/// </summary>
	public override void Show () {
		base.Show();
		Camera.main.GetComponent<GameScene>().chatButton.GetComponent<BoxCollider>().enabled = false;
		ResetCreateView();
	}
	
	public void ResetCreateView()
	{
		clanName.value = string.Empty;
		clanNameHintLabel.text = StringsConstants.CLAN_NAME_HINT;
		clanDesc.value = string.Empty;
		clanDescHintLabel.text = StringsConstants.CLAN_NAME_HINT;
		nameRequired.gameObject.SetActive(false);
		descRequired.gameObject.SetActive(false);
	}

	public override void Hide () {
		base.Hide();
		gameScene.chatButton.GetComponent<BoxCollider>().enabled = true;
	}


	/// <summary>
	/// Only the clan info panel stays active. ClanInfo is rebuilt from userData.clanData only when
	/// update is set and the user has a clan; otherwise the panel keeps its last content, and only
	/// its scroll position and member grid are reset.
	/// </summary>
	public void ShowMyRoom () 
	{
		joinPanel.SetActive(false);
		inboxPanelView.SetActive(false);
		createPanel.SetActive(false);
		searchPanel.SetActive(false);
		clanInfoPanel.SetActive(true);
		clanBoostView.SetActive(false);
		
		if(update && DataManager.GetInstanse().userData.clanData != null)
		{
			clanInfo.InitClanInfo(DataManager.GetInstanse().userData.clanData, false, true);
			update = false;
		}
		
		clanInfo.membersListPanel.GetComponent<UIScrollView>().ResetPosition();
		clanInfo.membersListGrid.Reposition();
		
		tabsTable.GetComponent<UIGrid>().Reposition();
		RepositionControlButtons();
	}
	
	/// <summary>
	/// Shows the join panel and a loading screen, then requests the clan list. JoinListSuccess
	/// receives the response, and SetJoinListItems hides the loading screen once the rows are
	/// built.
	/// </summary>
	public void InitJoinList() 
	{
		clanInfoPanel.SetActive(false);
		createPanel.SetActive(false);
		joinPanel.SetActive(true);
		inboxPanelView.SetActive(false);
		clanBoostView.SetActive(false);
	
		joinListGrid = joinListgridView.GetComponent<UIGrid>();
		DialogManager.GetInstance().ShowLoadingScreen();
		HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
		requestObject.onSuccess += JoinListSuccess;
		HttpClientManager.getInstance().GetClandataAsync(requestObject);
	}
	
	/// <summary>
	/// Rebuilds the inbox from scratch. Old rows are destroyed, one InboxItem row is added per
	/// message held by MessageLogManager in the same order, and the grid is repositioned.
	/// </summary>
	public void InitInboxView()
	{
		inboxGrid = inboxgridView.GetComponent<UIGrid>();
		
		// NGUITools.Destroy unparents the child before destroying it, so childCount drops on each
		// pass and the loop ends.
		while (inboxgridView.transform.childCount > 0)
		{
			NGUITools.Destroy(inboxgridView.transform.GetChild(0).gameObject);  
		} 
		
		inboxItemList.Clear();
		List <MessageLogData> inboxMessages = MessageLogManager.GetInstance().inboxMessages as List <MessageLogData>;

		
		for (int i = 0; i < inboxMessages.Count; i++)
		{
			inboxItemList.Add(NGUITools.AddChild(inboxgridView, inboxItemPrefab));
			inboxClanItem = inboxItemList[i].GetComponent<InboxItem>();

			try
			{
				inboxClanItem.InitInboxItem(inboxMessages[i]);
			}
			catch (System.Exception e)
			{
				throw e;
			}
		}

		inboxGrid.Reposition();
	}
	
	/// <summary>
	/// Builds search rows from a JSON dictionary whose "clans" entry is a list of clan
	/// dictionaries. All rows are created first and then each is initialised; an empty list leaves
	/// the grid empty.
	/// </summary>
	public void InitSearchList(object jsonObject)
	{
		ClearSearchView();
		
		searchListGrid = searchListgridView.GetComponent<UIGrid>();
		IDictionary json = (IDictionary) jsonObject;
		IList <object> clanDataList = (List<object>) json["clans"];
		
		for (int i = 0; i < clanDataList.Count; i++)
		{
			searchClanItemList.Add(NGUITools.AddChild(searchListgridView, clanItemPrefab));
		}
		
		for (int i = 0; i < clanDataList.Count; i++)
		{
			searchClanItem = searchClanItemList[i].GetComponent<ClanItem>();
			ClanData curClanData = new ClanData((IDictionary)clanDataList[i]);

			try
			{
				searchClanItem.InitClanItem(curClanData);
				
				 // curClanData is declared inside the loop, so each button's handler keeps its own
				 // clan. The click opens ClanInfo with the second argument true, unlike join rows,
				 // and sets update so my room is rebuilt later.
				 EventDelegate.Add(searchClanItem.GetComponent<UIButton>().onClick, () => {
					this.searchPanel.SetActive(false);
					this.joinPanel.SetActive(false);
					this.inboxPanelView.SetActive(false);
					this.clanInfoPanel.SetActive(true);
					this.clanInfo.InitClanInfo(curClanData, true, true);
					this.update = true;
				});	
			}
			catch (System.Exception e)
			{
				Debug.Log(e.Message);
				Debug.Log(e.StackTrace);
				throw e;
			}
		}
		
		searchListGrid.Reposition();
	}
	
	/// <summary>
	/// Handed to GameScene.RunOnMainThread so the rows are built there rather than on the thread
	/// that invokes the HTTP success callback.
	/// </summary>
	public void JoinListSuccess (object jsonObject) 
	{
		gameScene.RunOnMainThread(delegate() { JoinResult (jsonObject); });
	}

	public void JoinResult (object jsonObject) 
	{
		SetJoinListItems(jsonObject);
	}
	
	/// <summary>
	/// Replaces the join rows with one per clan in the response, records each ClanData in clansData
	/// and wires each row's click to open ClanInfo for that clan. The loading screen from
	/// InitJoinList is hidden only after every row is initialised.
	/// </summary>
	public void  SetJoinListItems (object jsonObject)
	{
		IDictionary json = (IDictionary) jsonObject;
		IList <object> clanDataList = (List<object>) json["clans"];
		CreateJoinItems (clanDataList.Count);
		joinListGrid.Reposition ();

		for (int i = 0; i < clanDataList.Count; i++)
		{
			clanItem = clanItemList[i].GetComponent<ClanItem>();
			ClanData curClanData = new ClanData((IDictionary)clanDataList[i]);
			clansData.Add(curClanData);

			try
			{
				clanItem.InitClanItem(curClanData);
				
				 EventDelegate.Add(clanItem.GetComponent<UIButton>().onClick, () => {
					this.joinPanel.SetActive(false);
					this.inboxPanelView.SetActive(false);
					this.clanInfoPanel.SetActive(true);
					this.clanInfo.InitClanInfo(curClanData, false, true);
					RepositionControlButtons();
				});	
			}
			catch (System.Exception e)
			{
				Debug.Log (e.Message);
				Debug.Log (e.StackTrace);
				throw e;
			}
		}
		DialogManager.GetInstance().HideLoadingScreen();
	}
	
	/// <summary>
	/// Destroys only the rows tracked in clanItemList, unlike ClearJoinView, which removes every
	/// child of the grid. It then adds JoinItemsCount fresh rows, so a count of 0 leaves the list
	/// empty.
	/// </summary>
	public void CreateJoinItems (int JoinItemsCount) 
	{
		for (int i = 0; i < clanItemList.Count; i++) 
		{
			NGUITools.Destroy (clanItemList [i]);
		} 
		clanItemList.Clear();
		for (int i = 0; i < JoinItemsCount; i++) 
		{
			clanItemList.Add(NGUITools.AddChild(joinListgridView, clanItemPrefab));
		} 
	}
	
	/// <summary>
	/// isLeave forces a reload even when update is false: with update false and isLeave true,
	/// InitJoinList still runs.
	/// </summary>
	public void ActivateJoinView(bool isLeave) 
	{
		joinPanel.SetActive(true);
		inboxPanelView.SetActive(false);
		createPanel.SetActive(false);
		clanInfoPanel.SetActive(false);
		flagsPanel.SetActive(false);
		searchPanel.SetActive(false);
		clanBoostView.SetActive(false);

		
		SelectJoinButton();
		
		if(isLeave || update)
		{
			InitJoinList();
			update = false;
		}
		RepositionControlButtons();
		tabsTable.GetComponent<UIGrid>().Reposition();
	}
	
	public void ActivateInboxView() 
	{
		inboxPanelView.SetActive(true);
		joinPanel.SetActive(false);
		createPanel.SetActive(false);
		clanInfoPanel.SetActive(false);
		flagsPanel.SetActive(false);
		searchPanel.SetActive(false);
		clanBoostView.SetActive(false);
		
		SelectInboxButton();
		// Opening the inbox hides the tab's Notification child before the rows are rebuilt.
		inboxToggle.transform.FindChild("Notification").gameObject.SetActive(false);
		InitInboxView();
		RepositionControlButtons();
		tabsTable.GetComponent<UIGrid>().Reposition();
	}
	
	public void ActivateSearchView() 
	{
		joinPanel.SetActive(false);
		inboxPanelView.SetActive(false);
		createPanel.SetActive(false);
		clanInfoPanel.SetActive(false);
		flagsPanel.SetActive(false);
		searchPanel.SetActive(true);
		clanBoostView.SetActive(false);
	}
	
	public void SetSearchHint(int count) 
	{
		// A count of zero or below shows the no-result text, and a positive count clears the hint.
		if(count <= 0)
		{
			searchHintLabel.text = StringsConstants.NO_CHAT_ROOM_RESULT;
		}
		else
		{
			searchHintLabel.text = string.Empty;
		}
	}
	
	//SELECT INITS
	
	public void JoinTabSelected(bool searchUser = false, string searchUserName = null){
		// Unlike ActivateJoinView, this path reloads the join list on every call unless a user
		// search was requested.
		SelectJoinButton();
		if(searchUser)
		{
			SelectSearchTab(searchUserName);
			InitSearchView();
		}
		else
		{
			InitJoinList();
			update = false;
		}
	}
	
	//SELECTS

	public void SelectJoinButton(){
		// Tab set for the join view: create, join, search and inbox are shown and my room is
		// hidden.
		createToggle.gameObject.SetActive(true);
		joinToggle.gameObject.SetActive(true);
		searchToggle.gameObject.SetActive(true);
		myRoomToggle.gameObject.SetActive(false);
		inboxToggle.gameObject.SetActive(true);
		
		clanInfoPanel.SetActive(false);
		searchPanel.SetActive(false);
		flagsPanel.SetActive(false);
		clanBoostView.SetActive(false);

		SelectToggle(joinToggle);
		tabsTable.GetComponent<UIGrid>().Reposition();
		RepositionControlButtons();
	}
	
	public void SelectInboxButton()
	{
		inboxPanelView.SetActive(true);
		searchPanel.SetActive(false);
		createPanel.SetActive(false);
		joinPanel.SetActive(false);
		clanInfoPanel.SetActive(false);
		flagsPanel.SetActive(false);
		clanBoostView.SetActive(false);

		SelectToggle(inboxToggle);
		tabsTable.GetComponent<UIGrid>().Reposition();
		RepositionControlButtons();
	}
	
	public void SelectCreateClanButton(bool isEditMode){
		// Edit mode locks the name input and swaps the create button for save. The selected tab
		// changes only outside edit mode.
		if(isEditMode)
		{
			clanName.enabled = false;
			clanNameInputBg.gameObject.SetActive(false);
			clanName.hideInput = true;
			clanName.collider.enabled = false;
			clanNameHintLabel.text = string.Empty;
			saveClanBtn.gameObject.SetActive(true);
			createClanBtn.gameObject.SetActive(false);
		}
		else
		{
			SelectToggle(createToggle);
			clanName.enabled = true;
			clanNameInputBg.gameObject.SetActive(true);
			clanName.hideInput = false;
			clanName.collider.enabled = true;
			saveClanBtn.gameObject.SetActive(false);
			createClanBtn.gameObject.SetActive(true);
		}
	}
	
	public void SelectSearchButton(){
		searchPanel.SetActive(true);
		createPanel.SetActive(false);
		joinPanel.SetActive(false);
		inboxPanelView.SetActive(false);
		clanInfoPanel.SetActive(false);
		flagsPanel.SetActive(false);
		clanBoostView.SetActive(false);


		SelectToggle(searchToggle);
	}
	
	public void SelectMyRoomButton(){
		// Shows the my room and inbox tabs and hides join and create; the search tab keeps
		// whatever state it had.
		myRoomToggle.gameObject.SetActive(true);
		joinToggle.gameObject.SetActive(false);
		createToggle.gameObject.SetActive(false);
		inboxToggle.gameObject.SetActive(true);

		SelectToggle(myRoomToggle);
	}
	
	public void SelectToggle(ClanToggles toggle)
	{
		// Reselecting the current toggle does nothing. Otherwise the previous toggle, if any, is
		// deselected first.
		if(currentToggle == toggle)
		{
			return;
		}
		if(currentToggle != null)
		{
			currentToggle.Deselect();
		}
		
		toggle.Select();
		currentToggle = toggle;
	}
	
	public void SelectSearchTab(string clubName = "")
	{
		// Clears old results and fills the search box; the search itself runs in InitSearchView.
		createBackFromEditButton.gameObject.SetActive(false);
		ClearSearchView();
		searchInput.value = clubName;
		SelectSearchButton();
	}
	
	public void InitSearchView(){
		// An empty search box sends no request and shows no loading screen.
		if(searchInput.value != string.Empty)
		{
			DialogManager.GetInstance().ShowLoadingScreen();
			ClanManager.GetInstance().searchClansByName(searchInput.value);
		}
	}
	
	//CREATE
	
	public void CreateClanTabSelected(bool isEdit){
		// roomSymbol shows the last chosen flag, or flag-1 before any choice.
		roomSymbol.spriteName = defaultClanImage;
		this.joinPanel.SetActive(false);
		this.inboxPanelView.SetActive(false);
		this.clanInfoPanel.SetActive(false);
		this.searchPanel.SetActive(false);
		this.createPanel.SetActive(true);
		this.flagsPanel.SetActive(false);
		this.clanBoostView.SetActive(false);
		SelectCreateClanButton(isEdit);
		
		// Cleared first so only one browse handler exists, and it carries the current isEdit into
		// InitFlagView.
		browseFlagBtn.onClick.Clear();
		EventDelegate.Add(browseFlagBtn.onClick,() => {
			InitFlagView(isEdit);
		});
		
		EventDelegate.Add(openTypeClubBtn.onClick, () => {
			clanTypeValue = 1;
		});
		
		EventDelegate.Add(closedTypeClubBtn.onClick, () => {
			clanTypeValue = 2;
		});
		
		// In edit mode the hint labels show the clan's current name and description taken from
		// ClanInfo; SaveClan later sends the description hint text.
		if(isEdit)
		{
			createBackFromEditButton.gameObject.SetActive(true);
			clanName.enabled = false;
			clanNameInputBg.gameObject.SetActive(false);
			clanName.collider.enabled = false;
			clanName.hideInput = true;
			clanNameHintLabel.text = clanInfo.clanNameLABEL.text;
			clanDescHintLabel.text = clanInfo.clanDescription.text;
		}
		else
		{
			clanName.collider.enabled = true;
			clanName.enabled = true;
			clanNameInputBg.gameObject.SetActive(true);
			clanName.hideInput = false;
		}
	}
	
	/// <summary>
	/// Replaces the flag grid with flags 1 to flagsCount - 1. Picking one stores its imageId, shows
	/// it on roomSymbol and returns to the create panel in the same mode, and the back button also
	/// returns in that mode.
	/// </summary>
	public void InitFlagView(bool isEditMode){
		ClearFlagView();
		createPanel.SetActive(false);
		createBackFromEditButton.gameObject.SetActive(false);
		flagsPanel.SetActive(true);
		
		for (int  i = 1; i < flagsCount; i++)
		{
			GameObject flabItemObject = NGUITools.AddChild(flagsUIGridView, flagPrefab);
			FlagItem flagItem = flabItemObject.GetComponent<FlagItem>();
			flagItem.Init(i);
			
			 // flagItem is local to the loop body, so each handler reads its own flag's imageId.
			 EventDelegate.Add(flagItem.GetComponent<UIButton>().onClick, () => {
				this.clanFlagId = flagItem.imageId;
				roomSymbol.spriteName = ClanData.FLAG + this.clanFlagId;
				defaultClanImage = ClanData.FLAG + this.clanFlagId;
				CreateClanTabSelected(isEditMode);
			});	
		}
		
		flagsGrid.Reposition();
		
		flagsBackBtn.onClick.Clear();
		EventDelegate.Add(flagsBackBtn.onClick, () => {
			
			if(!isEditMode)
			{
				CreateClanTabSelected(false);
			}
			else
			{
				CreateClanTabSelected(true);
			}
		});
	}
	
	//ACTIONS
	public void CreateClan () 
	{
		// Validation runs first. A user with fewer coins than createClanPrice then gets the
		// buy-coins dialog, and no request is sent.
		bool isValidate = validateInputData(false);
		int requiteLevel = 0;
		if(isValidate) 
		{
			if(userData.coin < createClanPrice)
			{
				gameScene.buyCoinsDialogScript.Show();
			}
			else
			{
				DialogManager.GetInstance().ShowLoadingScreen();
				
				// An empty level box means no level requirement, so "" is sent as "0" and "5" as
				// "5". int.Parse runs only after validateInputData has checked the value with
				// Util.isInteger.
				if(clanRequired.value.Equals(string.Empty))
				{
					requiteLevel = 0;
				}
				else
				{
					requiteLevel = int.Parse(clanRequired.value);
				}			
	
				ClanManager.GetInstance().createClan(clanName.value, clanFlagId, clanDesc.value, clanTypeValue.ToString(), requiteLevel.ToString());
			}
		}
	}
	
	public void SaveClan () 
	{
		// Same level handling as CreateClan but with no coin check. The description sent is the
		// text of clanDescHintLabel, and the type is passed as an int.
		bool isValidate = validateInputData(true);
		int requiteLevel = 0;
		if(isValidate) 
		{
			if(clanRequired.value.Equals(string.Empty))
			{
				requiteLevel = 0;
			}
			else
			{
				requiteLevel = int.Parse(clanRequired.value);
			}			
	
			DialogManager.GetInstance().ShowLoadingScreen();
			ClanManager.GetInstance().editClan(clanFlagId, clanDescHintLabel.text, clanTypeValue, requiteLevel.ToString());
		}
	}
	
	private bool validateInputData(bool editMode){
		// Returns true only when both the name and the level pass. The name is checked only
		// outside edit mode, where the name input is unlocked, and an empty name shows both
		// required labels. A non-null level that Util.isInteger rejects fails validation.
		bool nameIsValid = true;
		bool descIsValid = true;
		bool levelIsValid = true;
		
		if(!editMode && clanName.value.Length <= 0)
		{
			nameRequired.gameObject.SetActive(true);
			descRequired.gameObject.SetActive(true);
			nameIsValid = false;
		}
		
		if(clanRequired.value != null && !util.Util.isInteger(clanRequired.value))
		{
			levelIsValid = false;
		}
				
		if(nameIsValid && descIsValid && levelIsValid)
		{
			return true;
		}
		return false;
	}
	
	public void ClearFlagView()
	{
		while (flagsUIGridView.transform.childCount > 0)
		{
			NGUITools.Destroy(flagsUIGridView.transform.GetChild(0).gameObject);  
		} 
	}
	
	public void ClearJoinView()
	{
		while (joinListgridView.transform.childCount > 0)
		{
			NGUITools.Destroy(joinListgridView.transform.GetChild(0).gameObject);  
		} 
	}
	
	public void ClearSearchView()
	{
		while (searchListgridView.transform.childCount > 0)
		{
			NGUITools.Destroy(searchListgridView.transform.GetChild(0).gameObject);  
		} 
		// Also empties searchClanItemList so InitSearchList's indexes start at 0 with the new
		// rows.
		if(searchClanItemList.Count > 0)
			searchClanItemList.Clear();
	}
	
	public void OpenClanInfo(ClanData clanData){
		// Shows another clan in ClanInfo with both flags false and leaves update untouched.
		joinPanel.SetActive(false);
		inboxPanelView.SetActive(false);
		clanInfoPanel.SetActive(true);
		clanInfo.InitClanInfo(clanData, false, false);
		tabsTable.GetComponent<UIGrid>().Reposition();
	}
	
	//GETTERS SETTERS
	public string ClanFlagId 
	{ 
		// Read-only access to the chosen flag id, which starts as "1".
		get {return clanFlagId;} 
	}
}
