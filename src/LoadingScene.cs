/*
 * Loading scene that identifies the player, fetches their profile and resource manifest, downloads
 * the listed asset files one after another, then switches to GameScene. A stored user id goes
 * straight to GetUserInfo. Otherwise Google sign-in or a server check decides between creating a
 * new user and restoring an existing one, and the restore choice is offered in a dialog shown from
 * Update. Server callbacks hand work to the main-thread queue, and the resource handlers fill two
 * parallel lists of URLs and target folders that DownloadCompleted walks using the current index.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using manager;
using util;
using data;
using System.IO;


public class LoadingScene : GlobalScene   {
	
	string userId;
	/// <summary>
	/// isInitilized is set once every download finishes and makes Update load GameScene; restoring
	/// is set by CheckForNewUserSuccess and read by Update to show the restore dialog.
	/// </summary>
	bool isInitilized  = false, restoring;
	/// <summary>
	/// Index of the file now downloading in the two download lists; it starts at 0 and advances
	/// only in DownloadCompleted.
	/// </summary>
	int current;
	IDictionary getResourcesJson;
	/// <summary>
	/// Parallel lists: entry i of downloadDataURL is saved into folder entry i of downloadDataPath,
	/// so every Add to one is paired with an Add to the other.
	/// </summary>
	List<string> downloadDataURL, downloadDataPath;
    public Sprite loadingBg = null;


    public Camera cm;

	public UISlider progressBarSlider = null;
	ProgressBar progressBar;

    public AlertDialog alertDialogScript { get; set; }
	
	public override void Start(){

        try
        {
            // Cleared so this scene starts with fresh instances of these two managers.
            ShopDataManager.ClearInstance();
            GoalManager.ClearInstance();

            alertDialogScript = LayoutManager.GetInstance().GetLayoutByName<AlertDialog>(manager.LayoutManager.ALERT_DIALOG);
            setBackground();
            // base.Start creates the runnable queues, so the RunOnMainThread calls below are valid
            // only after this line.
            base.Start();
            
            util.Global.deviceModel = SystemInfo.deviceModel;
            util.Global.osVersion = SystemInfo.operatingSystem;
            util.Global.playStartTime = util.Util.GetUnixTimestamp(System.DateTime.Now);
            PreferenceManager.getInstance().SetPlayStartTime(Global.playStartTime);
            util.Util.ComputeSize();

            downloadDataURL = new List<string>();
            downloadDataPath = new List<string>();
            progressBar = progressBarSlider.GetComponent<ProgressBar>();

            // Returning player: the progress step is queued and the profile is fetched with the
            // stored id, skipping the Google and new-user checks.
            if (manager.PreferenceManager.CheckUserId())
            {
                RunOnMainThread(delegate ()
                {
                    progressBar.changeStep();
                });


                userId = manager.PreferenceManager.GetUserID();
                GetUserInfo();
            }
            else
            {
                if (util.Constants.CONFIG_VERSION.Equals(util.Constants.GOOGLE_CONFIG_VERSION))
                {
                    Debug.Log("Google auth -- calling GoogleAuthenticateFirstTime()");
                    GoogleAuthenticateFirstTime();
                }
                else
                {
                    CheckForNewUser();
                }
            }

        }
        catch (Exception ex)
        {
            // Startup failures are sent to the server and written to the console.
            HttpClientManager.getInstance().SendLog(ex);
            Debug.LogException(ex);
        }
		
        
    }
	
	public void CheckForNewUser() {
		HttpClientManager.RequestObject requestObj = new HttpClientManager.RequestObject ();
		requestObj.onSuccess += CheckForNewUserSuccess;
		HttpClientManager.getInstance().checkForNewUser(requestObj);
	}
	public void HideAlertDialog(){
		alertDialogScript.Hide();
	}
	
    void setBackground()
    {
        GameObject bgObject = new GameObject("background");
        SpriteRenderer bgSprite = bgObject.AddComponent("SpriteRenderer") as SpriteRenderer;
        // Order -1 draws it behind sprites left at the default order 0.
        bgSprite.sortingOrder = -1;
        bgSprite.sprite = loadingBg;

		float initialX = bgSprite.sprite.bounds.size.x;
		float initialY = bgSprite.sprite.bounds.size.y;

		// An orthographic camera shows 2 × orthographicSize world units vertically, so the
		// background is 12.5% taller than the view, and its width follows the screen aspect ratio.
		// Example: size 5 on a 1920×1080 screen gives 11.25 by 20 units, and a 10 × 5 unit sprite
		// gets scale (2, 2.25).
		float correctSize = cm.orthographicSize * 2.25f;
		float correctWidth = (correctSize/Screen.height) * Screen.width;

		bgSprite.transform.localScale = new Vector2( correctWidth/initialX, correctSize/initialY );
    }
    
    public void CheckForNewUserSuccess (object jsonObject)
	{
		IDictionary obj = (IDictionary)jsonObject;
		// Status 0 means no existing account, so a new user is created. Otherwise the returned id
		// is kept, and restoring makes the next Update ask whether to restore it or start a new
		// game.
		if(int.Parse(obj["status"].ToString())==0){
			progressBar.changeStep();
			RunOnMainThread(newUser);
		}
		else
		{
			userId = obj["user_id"].ToString();
			restoring = true;
		}
	}

	/// <summary>
	/// Dialog callback for the new-game choice; it steps the progress bar here because newUser
	/// itself does not.
	/// </summary>
	public void CreateNewUser() {
		progressBar.changeStep();
		newUser();
	}
	/// <summary>
	/// Resets local preferences for a fresh account and requests a profile without a user id; the
	/// response takes the same GetUserInfoSuccess path as a returning player.
	/// </summary>
	public void newUser() {
		HideAlertDialog();
		PreferenceManager.getInstance().SetHasName(false);
		PreferenceManager.getInstance().SetMusic(1);
		PreferenceManager.getInstance().SetSound(1);
		int[] parrotSize = {800, 480};
		HttpClientManager.RequestObject requestObj = new HttpClientManager.RequestObject ();
		requestObj.onSuccess += GetUserInfoSuccess;
		HttpClientManager.getInstance().getUserInfo (null, "-1", null, -1, -1, -1, parrotSize, null, "en", true, requestObj);
	}

	public void GetUserInfo() {
		int[] parrotSize = {800, 480};
		HttpClientManager.RequestObject requestObj = new HttpClientManager.RequestObject ();
		requestObj.onSuccess += GetUserInfoSuccess;
		// Sends the locally stored coins, feathers and experience. Experience is stored as a
		// string, and long.Parse throws if it is not numeric.
		HttpClientManager.getInstance().getUserInfo(userId, null, null, PreferenceManager.getInstance().getCoins(), PreferenceManager.getInstance().getFeather(), long.Parse(PreferenceManager.getInstance().getExperience()), parrotSize, null, "en", false, requestObj);
	}
	public void GetUserInfoSuccess (object jsonObject)
	{
		// The whole handler runs from the main-thread queue, so the RunOnMainThread calls inside
		// it are staged during the batch and run on the following frame.
		RunOnMainThread(delegate() {
			DataManager.GetInstanse().userData = new UserData ((IDictionary)jsonObject);
			// A server updateVersion above the app version (for example 12 against 11) stops
			// loading here: only the update dialog is queued, and nothing is saved or fetched.
			if (DataManager.GetInstanse().userData.configData.updateVersion > System.Int32.Parse(Constants.APP_VERSION)) {
				RunOnMainThread (CheckForceUpdate);
			} else {
				PreferenceManager.getInstance().saveUserData(true, true, true);
				// Timers registered as Updateables are ticked by GlobalScene.Update each frame.
				AddUpdateable (DataManager.GetInstanse().userData.claimTimer);

                if (SpecialOfferManager.GetInstance().OfferExists())
                {
                    AddUpdateable(SpecialOfferManager.GetInstance().offerTimer);
                }

				RunOnMainThread (DataManager.GetInstanse().userData.GetClaimedGoasIds);
				HttpClientManager.getInstance().syncUserCageId = DataManager.GetInstanse().userData.cageData.userCageId;
				HttpClientManager.getInstance().cageOwnerId = DataManager.GetInstanse().userData.cageData.userId;

				// Continues the chain: resources, then inventory, then the file downloads.
				GetResources();
                NewsManager.GetInstance().Init();
			}
		});
	}

	public void CheckForceUpdate(){
		// The dialog's button opens the configured update URL.
		DialogManager.GetInstance().ShowOkDialog(null, DataManager.GetInstanse().userData.configData.updateDialogText, StringsConstants.update, 
			                                         delegate(){
			OpenUpdateUrl();
		}, null);
	}

	public void OpenUpdateUrl(){
		Application.OpenURL(DataManager.GetInstanse().userData.configData.updateDialogUrl);
	}

	public void GetResources() {
		// Stores the id returned with the profile, both locally and on the HTTP client, before
		// requesting resources.
		PreferenceManager.SetUserId (DataManager.GetInstanse().userData.id);
		HttpClientManager.getInstance().userId = DataManager.GetInstanse().userData.id;
		HttpClientManager.RequestObject requestObj = new HttpClientManager.RequestObject ();
		requestObj.onSuccess += GetResourcesSuccess;
		HttpClientManager.getInstance().getResources (Global.sizeString, "high", requestObj);
	}
	
	public void GetResourcesSuccess (object jsonObject)
	{
		getResourcesJson = (IDictionary)jsonObject;
		// A null response queues nothing, so loading does not move past this step.
		if(getResourcesJson != null){
			RunOnMainThread(processResources);
		}
	}
	
	public void GetInventoryItems() {
		HttpClientManager.RequestObject requestObj = new HttpClientManager.RequestObject ();
		requestObj.onSuccess += GetInventorySuccess;
		HttpClientManager.getInstance().GetInventoryItems(requestObj);
	}
	
	public void GetInventorySuccess (object jsonObject)
	{
		RunOnMainThread(delegate() {
			IDictionary temp = (IDictionary)jsonObject;
			// Each parrot becomes a BirdData added to the inventory; the casts expect the parsed
			// JSON to hold List<object> and IDictionary values.
			IList<object> parrots = (List<object>)temp["parrots"];
			for (int i = 0; i < parrots.Count; i++) {
				BirdData currentparrot = new BirdData((IDictionary)parrots[i]);
				InventoryManager.GetInstance().setCreaturesList(currentparrot);
			}
			IDictionary resources = (IDictionary)temp["resources"];
			// Inventory resources are appended after the entries processResources added, so they
			// are downloaded later in the same chain.
			if(resources != null){
				processBirdResources((IDictionary)temp["resources"]);
				processItemResources((IDictionary)temp["resources"]);
			}
			
			// Starts the download chain at index current (0 here), and DownloadCompleted then
			// fetches each later entry. The lists need at least one entry, or the indexer throws
			// and GlobalScene.Update logs the exception.
			HttpClientManager.getInstance().Download(downloadDataURL[current], downloadDataPath[current], true, DownloadCompleted);
			
			// Items are added to the inventory after the first download has been requested.
			IList<object> items = (List<object>)temp["items"];
            for (int i = 0; i < items.Count; i++)
			{
				ItemData currentitem = new ItemData((IDictionary)items[i]);
				InventoryManager.GetInstance().setItemsList(currentitem);
			}
		});
	}

	/// <summary>
	/// Restores an account found on the server: it saves the id, marks tutorial and naming as done
	/// and clears cached user data. ClearUserData runs before GetUserInfo, so the coins, feathers
	/// and experience sent are read after the clear.
	/// </summary>
	public void RestoreUser() {
		HideAlertDialog();
		progressBar.changeStep();
		PreferenceManager.SetUserId (userId);
		PreferenceManager.getInstance().SetTutorialPassed(true);
		PreferenceManager.getInstance().SetHasName(true);
		PreferenceManager.getInstance().SetMusic(1);
		PreferenceManager.getInstance().SetSound(1);
		PreferenceManager.getInstance().SetJustConnected(true);
		
		PreferenceManager.getInstance().ClearUserData();
		GetUserInfo();
	}
	
	public override void Update () {
		try{
			// Runs queued callbacks first, so flags they set this frame are seen below.
			base.Update();
			
			if (restoring){
				// The two choices lead to RestoreUser or CreateNewUser.
				DialogManager.GetInstance().ShowAlertDialog(StringsConstants.restoringMessage ,
				                                            StringsConstants.restoreDesc,
				                                            StringsConstants.restore,
				                                            StringsConstants.newGame,
				                                            false,
				                                            RestoreUser,
				                                            CreateNewUser, null, true);
				// Cleared at once so the dialog appears a single time per restore request.
				restoring = false;
			}
			
			if(isInitilized){
				// The flag stays true, so LoadLevel is called every frame until the scene
				// switches.
				Application.LoadLevel("GameScene");
			}

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape does nothing while the alert dialog is open; otherwise it asks to quit,
                // and cancel hides the dialog.
                if (alertDialogScript.IsOpen)
                {
                    
                }
                else
                {
                    DialogManager.GetInstance().ShowAlertDialog(null, StringsConstants.exitGameMessage, StringsConstants.quit, StringsConstants.cancel, false,
                  delegate ()
                  {
                                      QuitApplication();
                     
                  }, delegate ()
                  {
                      HideAlertDialog();
                  }, null, true);
                }
            }
        }
		catch (Exception ex) {
			// Only the first exception per instance goes to the server; every exception is written
			// to the console.
			if (!isLogSent) {
				HttpClientManager.getInstance().SendLog (ex);
				isLogSent = true;
			}
			
			Debug.LogException (ex);
		}
		
	}
	
	void DownloadCompleted(string url){
		// Called after each file. With 30 entries, the completions for indices 0 to 28 each start
		// the next file, and the completion of index 29 makes current 30 and finishes loading.
		current++;
		
		if(current < downloadDataURL.Count){
            HttpClientManager.getInstance().Download(downloadDataURL[current], downloadDataPath[current], true, DownloadCompleted);
        }
		else {
			isInitilized = true;
			progressBar.changeStep();
		}
	}
	
	void processResources() {
		IDictionary temp = getResourcesJson;
		processBirdResources(temp);
		processItemResources(temp);
		processBackResources(temp);
		
		// The second entry of stepTimes is multiplied by the number of files queued so far, for
		// example 2 × 30 = 60; files added later in GetInventorySuccess are not counted.
		progressBar.stepTimes[1] *= downloadDataURL.Count;
		progressBar.changeStep();
		GetInventoryItems();
	}

	void processBirdResources(IDictionary jsonObject){
		// Bird images go into one folder per species under persistentDataPath/birds, and the bird
		// XML files into birds/birds_xmls; each URL is the manifest's base url plus the listed
		// relative path.
		string baseUrl = jsonObject["url"].ToString();
		DataManager.GetInstanse().birdPackPath = Application.persistentDataPath + "/birds";
		DataManager.GetInstanse().birdXmlPath = Application.persistentDataPath + "/birds/birds_xmls";
		
		
		List<object> parrots = (List<object>)jsonObject["birds"];
		List<object> parrots_xmls = (List<object>)jsonObject["birds_xmls"];
		
		
		for (int i = 0; i < parrots.Count; i++) {
			IDictionary temp = (IDictionary)parrots[i];
			string specieSymbol = temp["specie"].ToString();
			string specieSubpath = DataManager.GetInstanse().birdPackPath + "/" + specieSymbol;
			if(!Directory.Exists(specieSubpath)){
				Directory.CreateDirectory(specieSubpath);
			}
			
			List<object> images = (List<object>)temp["images"];
			for (int j = 0; j < images.Count; j++) {
				string imageURL = baseUrl + images[j].ToString();
				downloadDataURL.Add(imageURL);
				downloadDataPath.Add(specieSubpath);
			}
		}

		for (int i = 0; i < parrots_xmls.Count; i++) {
			string imageURL = baseUrl +  parrots_xmls[i].ToString();
			// The XML folder is created only when at least one XML entry is listed.
			if(!Directory.Exists(DataManager.GetInstanse().birdXmlPath)){
				Directory.CreateDirectory(DataManager.GetInstanse().birdXmlPath);
			}
			downloadDataURL.Add(imageURL);
			downloadDataPath.Add(DataManager.GetInstanse().birdXmlPath);
		}
	}
	
	void processBackResources(IDictionary jsonObject){
		string baseUrl = jsonObject["url"].ToString();
        Global.themeURL = baseUrl;

        IDictionary back = (IDictionary)jsonObject["back"];
        string backID = back["name"].ToString();
        // The spine flag is true when the back's spine value is 1, with 1 passed as the default
        // argument.
        bool spine = Util.OptInt(back, "spine", 1) == 1;
        DataManager.GetInstanse().backGroundId = backID;
		DataManager.GetInstanse().backgroundPath = Application.persistentDataPath + "/backgrounds/" + backID;

        // Dictionary.Add throws on an existing key, so the theme is added only when missing. This
        // needs userData, which GetUserInfoSuccess sets before the resource chain starts.
        if (!DataManager.GetInstanse().userData.userThemeIdsDic.ContainsKey(backID))
        {
            DataManager.GetInstanse().userData.userThemeIdsDic.Add(backID, spine);
        }

        string backSubPath = DataManager.GetInstanse().backgroundPath;
		if (!Directory.Exists(backSubPath)) {
			Directory.CreateDirectory(backSubPath);
		}
		
		List<object> images = (List<object>)back["images"];
		for(int i = 0 ; i < images.Count ; i++){
			string imageURL = images[i].ToString();
			imageURL = baseUrl + imageURL;
			downloadDataURL.Add(imageURL);
			downloadDataPath.Add(backSubPath);
		}
	}
	
	void processItemResources(IDictionary jsonObject){
		string baseUrl = jsonObject["url"].ToString();
		DataManager.GetInstanse().itemPackPath = Application.persistentDataPath + "/items";
		DataManager.GetInstanse().itemXmlPath = Application.persistentDataPath + "/items/items_xmls";
		
		//Download Item XMLs			
		if (jsonObject.Contains ("items_xmls")) {
			string itemsXML = baseUrl + jsonObject["items_xmls"].ToString();
			if(!Directory.Exists(DataManager.GetInstanse().itemXmlPath)){
				Directory.CreateDirectory(DataManager.GetInstanse().itemXmlPath);
			}
			downloadDataURL.Add(itemsXML);
			downloadDataPath.Add(DataManager.GetInstanse().itemXmlPath);
		}
		
		//Download Item Images
		List<object> items = (List<object>)jsonObject["items"];
		for(int i = 0 ; i < items.Count ; i++){
			IDictionary temp = (IDictionary)items[i];
			string imageOwner = temp["name"].ToString();
			string imageOwnerSubPath = DataManager.GetInstanse().itemPackPath + "/" + imageOwner;
			if(!Directory.Exists(imageOwnerSubPath)){
				Directory.CreateDirectory(imageOwnerSubPath);
			}
			
			List<object> images = (List<object>)temp["images"];
			for(int j = 0 ; j < images.Count ; j++){
				string imageURL = baseUrl + images[j].ToString();
				downloadDataURL.Add(imageURL);
				downloadDataPath.Add(imageOwnerSubPath);
			}
		}		
	}
    /// <summary>
    /// First-run sign-in. On success the Google player id is checked against the server for a
    /// linked account; on failure the plain new-user check runs instead.
    /// </summary>
    public void GoogleAuthenticateFirstTime()
    {
        try
        {
            Social.localUser.Authenticate((bool success) =>
            {

                if (success)
                {
                    PreferenceManager.getInstance().SetGooglePlusConnectDialogViewed(true);

                    Debug.Log("Google auth -- GoogleAuthenticateFirstTime() success: Social.Active.localUser.id = " + Social.Active.localUser.id);
                    Debug.Log("Google auth -- GoogleAuthenticateFirstTime() success: Social.localUser.id = " + Social.localUser.id);

                    // Calling CheckForGoogleConnectedAccount
                    HttpClientManager.RequestObject requestObj = new HttpClientManager.RequestObject();
                    requestObj.onSuccess += CheckForGoogleConnectedAccountSuccess;
                    HttpClientManager.getInstance().checkForGoogleConnectedAccount((string)Social.Active.localUser.id, requestObj);
                }
                else
                {

                    Debug.Log("Google auth --  GoogleAuthenticateFirstTime() NO success");

                    CheckForNewUser();

                }


            });
        }
        catch (Exception ex)
        {

            Debug.Log(ex.Message + "\n" + ex.StackTrace);
            // An exception while starting sign-in is logged and the loading screen hidden; no
            // fallback to CheckForNewUser is made here.
            DialogManager.GetInstance().HideLoadingScreen();
        }

    }

    public void CheckForGoogleConnectedAccountSuccess(object jsonObject)
    {

        Debug.Log("Google auth -- CheckForGoogleConnectedAccountSuccess");

        IDictionary data = (IDictionary)jsonObject;
        // Unlike CheckForNewUserSuccess, a linked account is restored directly without asking the
        // player.
        if (int.Parse(data["status"].ToString()) == 0)
        {

            progressBar.changeStep();

            Debug.Log("Google auth -- no connected account - create new one");


            RunOnMainThread(newUser);
        }
        else
        {

            userId = data["user_id"].ToString();

            Debug.Log("Google auth -- Restore the existing account " + userId);


            RunOnMainThread(RestoreUser);
        }
    }


}
