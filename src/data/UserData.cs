/*
 * Builds the logged-in user's state from the server's login JSON and keeps it for the rest of the
 * game. set reads "user_info" for profile, currency and flags, then builds cages, themes, elixirs,
 * config, clan, friends, clan levels, offers, rewarded ads and gifts. It ends by creating the gift
 * countdown timer. Other methods look up cages and friends, keep the friends list sorted by level,
 * count down gift claim times and tick the server time by one second. clear resets the profile
 * fields. UserUnlockedGoodData holds one unlocked good, built from values or from JSON.
 */
namespace data {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using MiniJSON;
	using util;
	using manager;

    public class UserData {
		/// <summary>
		/// Returned by getClanId when the user belongs to no clan.
		/// </summary>
		public static readonly string NO_CLAN_ID = "0";
        public string firstName;
		public string lastName;
		public string id;
		public string networkId;
		public string picUrl;
		public bool isFirstTime;
		public bool hasGiftBox;
		public bool hasHalloweenVase;
		public bool hasHalloweenTheme;
        public bool hasChristmasBag;
        public bool hasEasterBasket;
		public int level;
		public long experience;
		public int coin;		// current money count
		public int coinSynced;	// synced (from DB) money count
		public int feather;
		public bool isChestEmpty;
        public int userInventoryType;
		public int userInventoryBirdsLimit;
		public int userInventoryItemsLimit;
		public IList<MessageLogData> messageLogData;
		
		public IList<CageData> cages = new List<CageData>();
        public ConfigData configData;
        public string currentTheme;
		public int curCage;
		public int oldLastOnline;
		public IList<FriendData> friendsDataList = new List<FriendData>();
		public FriendData userFriendData;
        public FriendData currentFriend;
		public long[] claimedGoalsIds;
        public Dictionary<int, IList<GiftData>> giftsList = new Dictionary<int, IList<GiftData>>();
        public Timer claimTimer;
        public IList<BreedLogData> logDataList = new List<BreedLogData>();
        public string clanRole = string.Empty;
        public IList<ClanLevelData> clanLevelDataList = new List<ClanLevelData>();
        public IList<ElixirData> elixirDataList = new List<ElixirData>();
        public IList<ClubBoostData> ClubBoostDataList = new List<ClubBoostData>();
        public Dictionary<string, bool> userThemeIdsDic = new Dictionary<string, bool>();
        public string[] userThemeIds;
        public ClanData clanData;
        public CageData cageData {get; set;}
		public String fbId = string.Empty;
        public String googlePlusId = string.Empty;
		public long serverTime;
        private Timer serverTimeTimer;
        private IDictionary userJs;
        public List<int> rewardedAdIds;
        
        public UserData() { }
		
		public UserData(IDictionary userJson) {
            set(userJson);
        }
        
        /// <summary>
        /// Required keys are read with indexer, ToString and Parse, so a missing or non-numeric one
        /// throws, while keys read through Util.Opt* fall back to their defaults. cages,
        /// friendsDataList, elixirDataList and userThemeIdsDic are appended to, not reset, so a
        /// second call on one instance adds to them, and userThemeIdsDic.Add throws on a theme id
        /// already present.
        /// </summary>
        public void set(IDictionary userJson) {
			IDictionary jsonObject = (IDictionary) userJson["user_info"];
            // Kept so GetClaimedGoasIds can read "completed_goals" later without the full JSON.
            userJs = jsonObject;
			id = jsonObject["uid"].ToString();
			firstName = jsonObject["first_name"].ToString();
			lastName = jsonObject["last_name"].ToString();
			picUrl = jsonObject["pic_square"].ToString();
			hasGiftBox = int.Parse(jsonObject["has_gift_box"].ToString()) == 0 ? false : true;
            hasHalloweenVase = Util.OptInt (jsonObject, "has_halloween_vase", 0) == 0 ? false : true;
            hasHalloweenTheme = Util.OptInt (jsonObject, "has_halloween_theme", 0) == 0 ? false : true;
            fbId = Util.OptString(jsonObject, "fb_id", string.Empty);
            googlePlusId = Util.OptString(jsonObject, "google_plus_id", string.Empty);
			level = int.Parse(jsonObject["level"].ToString());
			experience = long.Parse(jsonObject["experience"].ToString());
			coinSynced = coin = int.Parse(jsonObject["money"].ToString());
			feather = int.Parse(jsonObject["feather"].ToString());
			isFirstTime = int.Parse(jsonObject["first_time"].ToString()) == 0 ? false : true;
            isChestEmpty = int.Parse(jsonObject["open_chest"].ToString()) == 0;
            hasEasterBasket = int.Parse(jsonObject["has_easter_basket"].ToString()) == 0 ? false : true;
            hasChristmasBag = Util.OptInt(jsonObject, "has_chrismtas_bag", 0) == 0 ? false : true;
            userInventoryType = Util.OptInt(jsonObject, "inventory", 1);
            oldLastOnline = Util.OptInt(jsonObject, "old_last_online", 0);

            IDictionary curCageJson = (IDictionary) userJson["current_cage"];
			currentTheme = curCageJson["current_theme"].ToString();
            
			// The current cage always takes position 0 in cages.
			cageData = new CageData(curCageJson, 0);
			cages.Add(cageData);
			
            userFriendData = new FriendData();
            userFriendData.Id = id;
            userFriendData.Level = level;
            userFriendData.FirstName = firstName;
            userFriendData.LastName = lastName;
            userFriendData.Experience = experience;
            userFriendData.ThumbUrl = picUrl;
            // Shares the cages list by reference, so cages added below are also seen through
            // userFriendData.
            userFriendData.Cages = cages;

            IList<object> cagesList = (List<object>) jsonObject["user_cages"];
			// Starts at index 1, so element 0 of user_cages is never read, and skips any entry
			// whose id matches the current cage to avoid listing it twice.
			for (int i = 1; i < cagesList.Count; i++) {	
				IDictionary cageJson = (IDictionary) cagesList[i];
				if(!cageJson["user_cage_id"].ToString().Equals(cageData.userCageId)) {
					CageData oldcageData = new CageData(cageJson, i);
					cages.Add(oldcageData);
				}
			}

            if (jsonObject["user_themes"] != null) {
				IList<object> themesList = (List<object>)jsonObject["user_themes"];
				userThemeIds = new string[themesList.Count];
                for (int i = 0; i < themesList.Count; i++)
                {
                    IDictionary theme = (IDictionary)themesList[i];
					// A theme with no "theme_id" is stored as "1", and a missing "spine" counts as
					// 1, that is true.
					string themeId = Util.OptString(theme, "theme_id", "1");
					userThemeIds [i] = themeId; 
					bool isSpine = Util.OptInt(theme, "spine", 1) == 1;
					userThemeIdsDic.Add(themeId, isSpine);
				}
			}

            IList<object> elixirList = (List<object>)jsonObject["elixirs"];
            ElixirData elixirData = null;
            for (int i = 0; i < elixirList.Count; i++)
            {
                elixirData = new ElixirData ();
                IDictionary elixirItem = (IDictionary) elixirList[i];
				elixirData.id = int.Parse(elixirItem["elixir_id"].ToString());
				elixirData.count = int.Parse(elixirItem["count"].ToString());
				elixirData.chestProbability = int.Parse(elixirItem["count"].ToString());
                elixirDataList.Add (elixirData);
            }

            configData = new ConfigData((IDictionary) userJson["config"]);

            if (jsonObject.Contains("clan")) {
                clanData = new ClanData((IDictionary) jsonObject["clan"]);
                // If several members match the user's id, the last one's role wins.
                for (int i = 0; i < clanData.getMembersDataList().Count; i++) {
					if (clanData.getMembersDataList()[i].userId.Equals(id)) {
                        clanRole = clanData.getMembersDataList()[i].role;
					}
				}
			}

            // Indexes configData.inventoryList by the inventory type, which defaults to 1, so the
            // config must have an entry at that index.
            userInventoryBirdsLimit = configData.inventoryList[userInventoryType].maxBirds;
            userInventoryItemsLimit = configData.inventoryList[userInventoryType].maxItems;

			serverTime = Util.OptLong(jsonObject, "server_time", 0);

            if (userJson.Contains("friends")) {
				IList<object> friendsList = (List<object>) userJson["friends"];
				for (int i = friendsList.Count, n = 0; n < i; n++) {
					FriendData friendData = new FriendData((IDictionary) friendsList[n]);
					friendsDataList.Add(friendData);
				}
                // The user is added to the friends list too, then Sort ranks everyone by level.
                friendsDataList.Add(userFriendData);
                Sort();
            } else {
                friendsDataList.Add(userFriendData);
            }
            if (userJson.Contains("clan_levels")) {
                IList<object> clanLevelsList = (List<object>)userJson["clan_levels"];
                for (int i = (int)clanLevelsList.Count, n = 0; n < i; n++)
                {
                    ClanLevelData clanLevelData = new ClanLevelData((IDictionary)clanLevelsList[n]);
                    clanLevelDataList.Add(clanLevelData);
                    // Overwritten on each pass, so it ends as the boost list of the last clan
                    // level in the JSON.
                    ClubBoostDataList = clanLevelData.ClanBoostsList;
                }
            }
            if (jsonObject.Contains("user_offers")) {
                SpecialOfferManager.GetInstance().Init(jsonObject["user_offers"]);
            }

            if (jsonObject.Contains("rewarded_ads")) {
                rewardedAdIds = new List<int>();
                IList ids = (List<object>)jsonObject["rewarded_ads"];
                for (int i = 0; i < ids.Count; i++)
                {
                    rewardedAdIds.Add(int.Parse(ids[i].ToString()));
                }
            }

            // Gift keys are category ids sent as strings and parsed to int. Any exception here is
            // ignored, so giftsList may stay empty or only partly filled.
            try
            {
                IDictionary giftList = (IDictionary)jsonObject["user_gifts"];
                ICollection giftKeys = giftList.Keys;
                string[] gifts = new string[giftKeys.Count];
                giftKeys.CopyTo(gifts, 0);
                if (gifts != null)
                {
                    for (int i = 0; i < gifts.Length; i++)
                    {
                        IList<GiftData> GiftDataList = new List<GiftData>();
                        IList<object> gl = (List<object>)giftList[gifts[i]];
                        for (int j = 0; j < gl.Count; j++)
                        {
                            IDictionary gift = (IDictionary)gl[j];
                            GiftData giftData = new GiftData(gift);
                            GiftDataList.Add(giftData);
                        }
                        giftsList.Add(int.Parse(gifts[i]), GiftDataList);
                    }
                }
            }
            catch (Exception) {
            }
            SetGiftsTimer();
        }
		
		/// <summary>
		/// Parses the comma-separated "completed_goals" kept by set, so it needs set to have run
		/// first. For example "3,7,12" gives {3, 7, 12}. An empty or missing value leaves
		/// claimedGoalsIds as it was.
		/// </summary>
		public void GetClaimedGoasIds() {
			String completedGoals = Util.OptString(userJs, "completed_goals", string.Empty);
			if(completedGoals != null && !completedGoals.Equals(string.Empty)) {
				char[] c = new char[] {','};
	            string[] arr = completedGoals.Split(c);
	            claimedGoalsIds = new long[arr.Length];
	            for(int i=0; i<arr.Length; i++) {
                    claimedGoalsIds[i] = int.Parse(arr[i]);
	            }
			}
		}
		
		public ClanLevelData GetClanLevelDataByLevel(int level) {
			for (int i =0; i < clanLevelDataList.Count; i++) {
				if(clanLevelDataList[i].Level == level) {
					return clanLevelDataList[i];
				}
			}
            return null;
		}

        /// <summary>
        /// Registers the timer with the GameScene on the main camera, which drives it. Each
        /// completion adds one to serverTime, so the value keeps counting in seconds after the
        /// login time.
        /// </summary>
        public void setServerTimeTimer() {
            serverTimeTimer = new Timer(1.0f, true, true);
            serverTimeTimer.completeTimerHandler += onServerTimerComplete;
            UnityEngine.Camera.main.GetComponent<GameScene>().AddUpdateable(serverTimeTimer);
        }
        public void onServerTimerComplete() {
            serverTime += 1;
        }
        
         /// <summary>
         /// Keeps the index of the last match and leaves curCage unchanged when no cage matches.
         /// </summary>
         public void setCurCageByCageId(string userCageId){
            for (int i = 0; i < cages.Count; i++){
                if(userCageId.Equals(cages[i].userCageId))
                    curCage = i;
            }
        }

        public void SetGiftsTimer() {
			claimTimer = new Timer(1.0f, true, true);
			claimTimer.completeTimerHandler += OnGiftTimerComplete;
		}

        /// <summary>
        /// Copies the keys into an array first, then lowers each gift's ClaimTime by one per tick,
        /// stopping at 0.
        /// </summary>
        public void OnGiftTimerComplete() {
            int[] keys = new int[giftsList.Keys.Count];
            giftsList.Keys.CopyTo(keys, 0);
			for (int n = 0; n < keys.Length; n++) {
				IList<GiftData> giftDataList = giftsList[keys[n]];
				for(int i = 0; i < giftDataList.Count; i++) 
				{
					if(giftDataList [i].ClaimTime > 0)
						giftDataList [i].ClaimTime--;
				}
			}
		}

        /// <summary>
        /// Returns the first cage with that id, or null.
        /// </summary>
        public CageData getCageDataByUserCageId(string userCageId){
            CageData curCageData = null;
            for (int i = 0; i < cages.Count; i++)
            {
                if (userCageId.Equals(cages[i].userCageId))
                {
                    curCageData = cages[i];
                    break;
                }
            }
            return curCageData;
        }

        /// <summary>
        /// Returns the last index whose entry Equals currentFriend, or -1 if none does.
        /// </summary>
        public int getCurrentFriendIndex(){
            int index = -1;
            for (int i = 0; i < friendsDataList.Count; i++)
            {
                if (friendsDataList[i].Equals(currentFriend)){
                    index = i;
                }
            }
            return index;
        }
        
        public FriendData getFriendById(string friendId){
            FriendData result = null;
            if (friendsDataList != null){
                for (int i = 0; i < friendsDataList.Count; i++)
                {
                    if (friendId.Equals(friendsDataList[i].Id)){
                        result = friendsDataList[i];
                        break;
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Sorts in place by Level, highest first, by swapping pairs. For levels [3,5,4]: i=0 swaps
        /// 3 and 5 to give [5,3,4], then i=1 swaps 3 and 4 to give [5,4,3]. Friends with equal
        /// levels may change order.
        /// </summary>
        public void Sort () {
            int n = friendsDataList.Count;
            FriendData temp;
            for (int i = 0; i < n - 1; i++) {
                for (int j = i + 1; j < n; j++) {
                    if (friendsDataList[i].Level < friendsDataList[j].Level) {
                        temp = friendsDataList[i];
                        friendsDataList[i] = friendsDataList[j];
                        friendsDataList[j] = temp;
                        
                    }
                }
            }
        }
        
        public int getUserFriendIndex() {
            for (int i = 0; i < friendsDataList.Count; i++) {
                if (friendsDataList[i].Id.Equals(id)) {
                    return i;
                }
            }
            // Returns 0 when no entry has the user's id, so LevelUp would then change the first
            // entry.
            return 0;
        }

        /// <summary>
        /// Re-sorts after raising the level because the user's rank among friends may change.
        /// </summary>
        public void LevelUp() {
            level++;
            userFriendData.Level = level;
            friendsDataList[getUserFriendIndex()].Level = level;
            Sort();
        }

        /// <summary>
        /// Resets only the profile, currency and cage fields. Friends, gifts, themes, clan data and
        /// timers are left as they were.
        /// </summary>
        public void clear() {
			firstName = null;
			lastName = null;
			id = null;
			picUrl = null;
			fbId = string.Empty;
			isFirstTime = false;
			level = -1;
			experience = -1;
			coinSynced = coin = -1;
			feather = -1;
			isChestEmpty = true;
			cages = new List<CageData>();
		}
		
		public string getClanId() {
			string clanId = NO_CLAN_ID;
			if (clanData != null) {
				clanId = clanData.clanId;
			}
			return clanId;
		}
	}
}
