/*
 * Builds one configuration object from an already-decoded JSON dictionary. The constructor reads
 * required keys by direct indexing with Int32 or float parsing, and optional keys through
 * util.Util helpers with explicit defaults. It fills arrays, lists and id-keyed dictionaries for
 * leveling, species, cages, HSV ranges, elixirs, payment packages, seasonal gifts, inventory types
 * and breed categories. All parsing runs in one try block, so the first missing key, bad cast,
 * unparsable number or duplicate dictionary key stops every later read: fields set before it keep
 * their parsed values and later fields keep their initializers. After construction,
 * getLowestPriceCage combines the parsed cage list with the current user's level and cage count
 * from DataManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace data
{
	/**
	 * The ConfigData class, data container for configuration data.
	 */
	public class ConfigData
	{
		/// <summary>
		/// Level thresholds, one int per element of the JSON "leveling" list, in the same order; an
		/// empty list gives an empty array.
		/// </summary>
		public int[] leveling;

		public int chestMoney;
		
		public int chestExp;
		
		public int chestFeather;
		
		public int friendChestMoney;
		
		public int friendChestExp;
		
		public int happyMoney;
		
		public int happyExp;
		
		public int happyMoneyFriend;
		
		public int happyExpFriend;
		
		public int hungerMoney;
		
		public int hungerExp;
		
		/// <summary>
		/// feederMoney and feederMoneyFriend are parsed as float rather than int, so fractional
		/// JSON values are kept for these two money fields.
		/// </summary>
		public float feederMoney;
		
		public int feederExp;
		
		public float feederMoneyFriend;
		
		public int feederExpFriend;
		
		public int cleanCageMoney;
		
		public int cleanCageExp;
		
		public int cleanFriendCageMoney;
		
		public int cleanFriendCageExp;
		
		public int breedExp;
		
		public int buyBirdExp;
		
		public int buyItemExp;

		public bool sendNotifications = true;

		public bool allowSharing = true;

		/// <summary>
		/// Besides this initializer, the constructor also falls back to 5 when the JSON gives 0.
		/// </summary>
		public int goalLimit = 5;
		
		public int inviteBonus;
		
		public int instantGrowPrice;
		
		/// <summary>
		/// Filled in JSON order, one CageLevelData per "cage_level" entry.
		/// </summary>
		public IList<CageLevelData> cageLevelsList = new List<CageLevelData>();
		
		public int showUpdateDialog;
		
		public int updateVersion;
		
		public string updateDialogText;
		
		public string updateDialogUrl;
		
		/// <summary>
		/// This list and originalElixirDataList receive the same ElixirData instances in the same
		/// order (ElixirData is a reference type, since it is assigned null). Changing an element's
		/// fields through one list shows through the other; only adding, removing or replacing
		/// entries keeps the two lists apart.
		/// </summary>
		public IList<ElixirData> elixirDataList = new List<ElixirData>();

		public IList<ElixirData> originalElixirDataList = new List<ElixirData>();
		
		public string fishAdventureMarketUri = string.Empty;
		
		public string shopTabName;
		
		public bool showFishDialog;
		
		public bool showPromo;
		
		public bool showAds;
		
		public float happySpeed;
		
		public float hungerSpeed;
		
		public bool showGoals;
		
		public bool showAdPackage;
		
		public int videoAdsLimit;
		
		public int videoAdsLimitDelayMin;
		
		public int goalVersion;
		
		public int adRewardFeathers;
		
		public bool showAchievemens;
		
		public int achievementVersion;
		
		public bool showCollections;
		
		public int collectionVersion;
		
		public int shopItemsVersion;
		
		public int breedHappyMin;
		
		public bool showRoulette;
		
		public int rouletteDailyFreeSpinsCount;
		
		public int rouletteSpinFeather;
		
		public bool isShowTutorial = true;

		public bool sendHandledErrors = true;
		
		public int wpMaxBirdCount;
		
		public int wpMaxBirdColorCount;
		
		public bool enableGifts;
		
		/// <summary>
		/// easterBirds, easterItems, giftCoins and giftFeathers have no initializer and stay null
		/// unless "easter_gifts" contains the matching key.
		/// </summary>
		public int[] easterBirds;
		
		public int[] easterItems;
		
		public int[] giftsProbability;
		
		public int[] giftCoins;
		
		public int[] giftFeathers;
		
		public int enableCrossBreeding;
	
		public int itemsDataVersion;
		
		public int freeSpeedupTime;
		
		public IList<CagesConfig> cagesConfig = new List<CagesConfig>();

		public int showEditCageLevel;

		/// <summary>
		/// Always 12 slots. The constructor writes "roulette_staff" values by position and leaves
		/// slots past the JSON count at zero; a list longer than 12 throws and ends parsing.
		/// </summary>
		public int[] rouletteStaffIds = new int[12];

		public bool showDiscountOnFeatherPackages;

		public bool showDiscountOnCoinPackages;

		public bool showDiscountBadge;

		public int discountBadgeValue;

		/// <summary>
		/// Each row holds three floats: slot 0 is the JSON row's second element, slot 1 its first,
		/// and slot 2 its third. The field stays null when "payment_packages" has no "feather" key.
		/// </summary>
		public float[][] paymentPackagesFeathers;

		public float[][] paymentPackagesCoins;

		/// <summary>
		/// Keyed by the int parsed from each key of the JSON "specie" object.
		/// </summary>
		public Dictionary<int, SpecieData> specie = new Dictionary<int, SpecieData>();

		public IList<string> walkingBirdSpecie = new List<string>();

		public IList<string> swimmingBirdSpecie = new List<string>();

		public IList<string> maleFemaleBirdSpecie = new List<string>();

		public bool showBanner = true;

		public int easterGiftDelayForFriend = 1;

		public int easterClaimFeather;

		public int oysterClaimFeather;
		
		public int oysterProduceTime;

		public int apiKey = 1;
		
		public bool showNewgamePlaybutton;

		/// <summary>
		/// Default SKUs, kept unless "payment_packages" contains "coin_skus"; feather_skus follows
		/// the same rule with "feather_skus".
		/// </summary>
		public string[] coin_skus = {
										"birdnew_coin_opt_2", 
										"birdnew_coin_opt_3", 
										"birdnew_coin_opt_4", 
										"birdnew_coin_opt_5"
									};
		
		
		public string[] feather_skus = {"birdnew_feather_opt_2", "birdnew_feather_opt_3", "birdnew_feather_op_4", "birdnew_feather_opt_5"};
		
		public string newgamePlaybuttonAction = string.Empty;
		
		public string newgameTitle = string.Empty;
		
		public bool showPetgamePlaybutton;
		
		public string petgamePlaybuttonAction = string.Empty;
		
		public string petgameTitle = string.Empty;
		
		public string petgamePackage = string.Empty;
		
		public int fishUnlockFeather;
		
		public int itemUnlockFeather;
		
		public int themeUnlockFeather;

		public bool clearLocalCache;
	
		public bool showNewGameAnimatedPlayButton;
		public string newGameAnimatedPlayButtonAction = string.Empty;
		
		public string newGameAnimatedPlayButtonPack = string.Empty;
		
		public string newGameAnimatedPlayButtonIcon = string.Empty;
		
		public string newGameAnimatedPlayButtonPackage = string.Empty;
		
		public bool setNotificationAlarm = true;
		
		public int alarmRepeateInterval = 14400;

		public bool enableHalloween;

		public int halloweenCandyDelayForFriend = 1;

		public int[] halloweenCandiesProbabilites = { 10, 20, 30, 40, 50 };

		public bool enableChristmas;

		public int christmasToyDelayrFriend = 1;

		public int[] christmasToysProbabilites = { 10, 20, 30, 40, 50 };

		public string packageStuffBackground = string.Empty;

		public bool showGiftBoxMessage;

		public int maxTypeCount;
		
		public int newEasterGiftDelayForFriend = 1;
		
		public bool enableEaster;
		
		public int[] easterChickens;

		public int pullingSeconds = 3;

		public int createClanCoins;
		
		public int maxMembersInClan;

		public float clubExpCoefficient;

		public bool canShowClubExp;

		/// <summary>
		/// Holds the JSON value multiplied by 3600 (see the constructor), stored as long.
		/// </summary>
		public long removeFriendDelay;

		public int removeFriendLimit;

		/// <summary>
		/// Static, so each constructed ConfigData overwrites the single shared value, and the last
		/// one built wins.
		/// </summary>
		public static bool enablePackageDialog = false;

		public int friendChestElixirProb;

		public int elixirUnlockLevel;

		/// <summary>
		/// Keyed by each InventoryTypeData's id; a duplicate id throws during parsing.
		/// </summary>
		public IDictionary<int, InventoryTypeData> inventoryList = new Dictionary<int, InventoryTypeData>(); 

		public bool disablePayment;

		public int minPeriodToSetNotification;

		/// <summary>
		/// breedProbabilities, breedSpinPrices and respinExpandPercents all use the "id" of a
		/// "breed_categories" entry as their key.
		/// </summary>
		public Dictionary<int, BreedProbability> breedProbabilities = new Dictionary<int, BreedProbability>();

		public Dictionary<int, int[]> breedSpinPrices = new Dictionary<int, int[]>();

		public Dictionary<int, int[]> respinExpandPercents = new Dictionary<int, int[]>();

		public int goalSkipFeather;

		/// <summary>
		/// Keyed by the name each HsvRangeData takes from its JSON entry.
		/// </summary>
		public IDictionary<string, HsvRangeData> hsvRangeTable = new Dictionary<string, HsvRangeData>();

		/**
		 * Create a data object containing our ConfigData properties.
		 */
		public ConfigData (IDictionary configJson)
		{
			// Field initializers matter only for fields this block never reaches or never assigns;
			// every later read overwrites them.
			try {
				var levelSystemDta = (IList<object>)configJson ["leveling"];
				this.leveling = new int[levelSystemDta.Count];
				for (int i = 0; i < levelSystemDta.Count; i++) {
					this.leveling [i] = Int32.Parse (levelSystemDta [i].ToString ());
				}
					
				// Only an exact 1 counts as true, so 0, 2 or any other number gives false. Most of
				// the Opt-read flags below use the same == 1 test.
				this.sendNotifications = util.Util.OptInt (configJson, "send_notifications", 0) == 1;

				// Keys read by direct indexing are required: a missing key or a value that doesn't
				// parse throws, and control jumps to the catch block.
				this.chestMoney = Int32.Parse (configJson ["chest_money"].ToString ());
				this.chestExp = Int32.Parse (configJson ["chest_exp"].ToString ());
				this.chestFeather = Int32.Parse (configJson ["chest_feather"].ToString ());
				this.friendChestMoney = Int32.Parse (configJson ["friend_chest_money"].ToString ());
				this.friendChestExp = Int32.Parse (configJson ["friend_chest_exp"].ToString ());

				this.happyMoney = Int32.Parse (configJson ["happy_money"].ToString ());
				this.happyExp = Int32.Parse (configJson ["happy_exp"].ToString ());
				this.happyMoneyFriend = Int32.Parse (configJson ["friend_happy_money"].ToString ());
				this.happyExpFriend = Int32.Parse (configJson ["friend_happy_exp"].ToString ());

				this.breedHappyMin = Int32.Parse (configJson ["breed_happy_min"].ToString ());
					
				this.hungerMoney = Int32.Parse (configJson ["hunger_money"].ToString ());
				this.hungerExp = Int32.Parse (configJson ["hunger_exp"].ToString ());
						
				this.feederMoney = float.Parse (configJson ["feeder_money"].ToString ());
				this.feederExp = Int32.Parse (configJson ["feeder_fill_exp"].ToString ());
				this.feederMoneyFriend = float.Parse (configJson ["friend_feeder_money"].ToString ());
				this.feederExpFriend = Int32.Parse (configJson ["friend_feeder_fill_exp"].ToString ());
					
				this.cleanCageMoney = Int32.Parse (configJson ["clean_cage_money"].ToString ());
				this.cleanCageExp = Int32.Parse (configJson ["clean_cage_exp"].ToString ());
				this.cleanFriendCageMoney = Int32.Parse (configJson ["clean_cage_money"].ToString ());
				this.cleanFriendCageExp = Int32.Parse (configJson ["clean_cage_exp"].ToString ());
					
				this.breedExp = Int32.Parse (configJson ["breeding_exp"].ToString ());

				this.maxTypeCount = Int32.Parse (configJson ["max_type_count"].ToString ());
					
				this.showEditCageLevel = Int32.Parse (configJson ["show_edit_cages_level"].ToString ());
					
				this.enableCrossBreeding = Int32.Parse (configJson ["enable_cross_breeding"].ToString ());
				
				this.freeSpeedupTime = Int32.Parse (configJson ["free_speedup_minutes"].ToString ());
				
				this.buyBirdExp = Int32.Parse (configJson ["buy_parrot_exp"].ToString ());
				
				this.buyItemExp = Int32.Parse (configJson ["buy_item_exp"].ToString ());

				this.friendChestElixirProb = Int32.Parse (configJson["friend_chest_elixir_prob"].ToString ());

				this.elixirUnlockLevel = Int32.Parse (configJson["elixir_unlock_level"].ToString ());

				// Species arrive as a JSON object with numeric string keys. The keys are copied
				// into a string array so the loop can index them, and each key is parsed to an
				// int. A non-numeric key, or two keys that parse to the same int such as "7" and
				// "07", throws on Add.
				IDictionary specieJson = (IDictionary)configJson["specie"];
				string[] keys = new string[specieJson.Keys.Count];
				specieJson.Keys.CopyTo(keys,0);
				for(int j=0; j<specieJson.Count; j++){
					var data = new SpecieData();
					var content = (IDictionary)specieJson[keys[j]];
					data.name = util.Util.OptString (content, "name", string.Empty);
					// "speed" is optional; without it, the SpecieData keeps the speed it was
					// constructed with.
					if(content.Contains("speed"))data.speed = float.Parse(content["speed"].ToString());
					specie.Add(Int32.Parse(keys[j]), data);
				}

				var cageLevelListJson = (IList<object>)configJson ["cage_level"];
				CageLevelData cageData = null;
				for (int i = 0; i < cageLevelListJson.Count; i++) {
					cageData = new CageLevelData ();
					IDictionary cageLevelData = (IDictionary)cageLevelListJson [i];
						
					cageData.id = Int32.Parse (cageLevelData ["id"].ToString ());
					cageData.level = Int32.Parse (cageLevelData ["level"].ToString ());
					cageData.exp = Int32.Parse (cageLevelData ["exp"].ToString ());
					cageData.nestCount = Int32.Parse (cageLevelData ["nest_count"].ToString ());
						
					cageLevelsList.Add (cageData);
				}
					
				// Entries are stored through ToString, so numeric species ids become their text
				// form, such as 12 becoming "12".
				var walkingSpecies = (IList<object>)configJson ["walk_birds_species"];
				for (int j = 0; j < walkingSpecies.Count; j++) {
					walkingBirdSpecie.Add (walkingSpecies [j].ToString ());
				}
					
				var swimmingSpecies = (IList<object>)configJson ["swimming_birds_species"];
				for (int j = 0; j < swimmingSpecies.Count; j++) {
					swimmingBirdSpecie.Add (swimmingSpecies [j].ToString ());
				}
					
				var maleFemaleSpecies = (IList<object>)configJson ["male_female_birds_species"];
				for (int j = 0; j < maleFemaleSpecies.Count; j++) {
					maleFemaleBirdSpecie.Add (maleFemaleSpecies [j].ToString ());
				}
					
				this.happySpeed = float.Parse (configJson ["happy_speed"].ToString ());
				this.hungerSpeed = float.Parse (configJson ["hunger_speed"].ToString ());
					
				this.inviteBonus = Int32.Parse (configJson ["invite_bonus"].ToString ());
					
				// index records each entry's position in the JSON list. That is also its position
				// in cagesConfig, which getLowestPriceCage compares against the user's cage count.
				var cagesListJson = (IList<object>)configJson ["cages"];
				for (int i = 0; i < cagesListJson.Count; i++) {
					IDictionary cageList = (IDictionary)cagesListJson [i];
					var cagesConf = new CagesConfig (cageList);
					cagesConf.index = i;
					cagesConfig.Add (cagesConf);
				}

				// HsvRangeData reads its own fields from each entry; two entries with the same
				// name throw on Add.
				var hsvRangeTableJson = (IList<object>)configJson["hsv_range"];
				for (int i = 0; i < hsvRangeTableJson.Count; i++)
				{
					IDictionary hsvRangeJson = (IDictionary)hsvRangeTableJson[i];
					var hsvData = new HsvRangeData(hsvRangeJson);
					hsvRangeTable.Add(hsvData.name, hsvData);
				}

				var elixirListJson = (IList<object>)configJson ["elixirs"];
				ElixirData elxr = null;
				ElixirData.CountProbability cntPrb = null;
				IList<object> countProbabilityListJson = null;

				for (int i = 0; i < elixirListJson.Count; i++) 
				{
					elxr = new ElixirData ();
					IDictionary elixirJson = (IDictionary)elixirListJson [i];

					elxr.id = Int32.Parse (elixirJson ["id"].ToString ());
					elxr.name = elixirJson ["name"].ToString ();
					elxr.hue = Int32.Parse (elixirJson ["hue"].ToString ());
					elxr.priceCurrency = elixirJson ["price_currency"].ToString ();
					elxr.price = Int32.Parse (elixirJson ["price"].ToString ());
					elxr.chestProbability = Int32.Parse (elixirJson ["chest_probability"].ToString ());
					// Every elixir must have "count_probability"; each row needs both
					// "probability" and "count" and is appended to that elixir's own list.
					countProbabilityListJson = (IList<object>)elixirJson ["count_probability"];

					for (int j = 0; j < countProbabilityListJson.Count; j++)
					{
						IDictionary countProbabilityData = (IDictionary)countProbabilityListJson [j];
						cntPrb = new ElixirData.CountProbability ();

						cntPrb.countProbability = Int32.Parse (countProbabilityData ["probability"].ToString ());
						cntPrb.count = Int32.Parse (countProbabilityData ["count"].ToString ());

						elxr.countProbability.Add (cntPrb);
					}

					elixirDataList.Add (elxr);
					originalElixirDataList.Add (elxr);
				}

				// These three flags test != 0 rather than == 1, so any nonzero value, such as 2,
				// turns them on.
				this.showDiscountOnFeatherPackages = (util.Util.OptInt (configJson, "show_discount_on_feather_package", 0)==0)?false:true;
				this.showDiscountOnCoinPackages = (util.Util.OptInt (configJson, "show_discount_on_coin_package", 0)==0)?false:true;
				this.showDiscountBadge = (util.Util.OptInt (configJson, "show_discount_badge", 0)==0)?false:true;
				this.discountBadgeValue = util.Util.OptInt (configJson, "discount_badge_value", 0);
				
				// "payment_packages" itself is required, but each of its four sub-keys is
				// optional.
				IDictionary payPackagesJson = (IDictionary)configJson ["payment_packages"];
				
				if (payPackagesJson.Contains ("feather")) {
					IList<object> payPackFeathersJson = (IList<object>)payPackagesJson ["feather"];
					
					this.paymentPackagesFeathers = new float[payPackFeathersJson.Count][];
				
					IList<object> paymentPackListJson;
					for (int i = 0; i < payPackFeathersJson.Count; i++) {
						this.paymentPackagesFeathers [i] = new float[3];
						paymentPackListJson = (IList<object>)payPackFeathersJson [i];
						
						// Positions 0 and 1 trade places: a JSON row [0.99, 100, 10] is stored as
						// {100, 0.99, 10}. Only the first three elements are read, so a shorter
						// row throws.
						this.paymentPackagesFeathers [i] [0] = float.Parse (paymentPackListJson [1].ToString ());
						this.paymentPackagesFeathers [i] [1] = float.Parse (paymentPackListJson [0].ToString ());
						this.paymentPackagesFeathers [i] [2]	= float.Parse (paymentPackListJson [2].ToString ());
					}
				}

				if (payPackagesJson.Contains ("coin")) {
					IList<object> payPackCoinsJson = (IList<object>)payPackagesJson ["coin"];
					
					this.paymentPackagesCoins = new float[payPackCoinsJson.Count][];
					
					IList<object> paymentPackListJson;
					for (int i = 0; i < payPackCoinsJson.Count; i++) {
						this.paymentPackagesCoins [i] = new float[3];
						paymentPackListJson = (IList<object>)payPackCoinsJson [i];
						
						this.paymentPackagesCoins [i] [0] = float.Parse (paymentPackListJson [1].ToString ());
						this.paymentPackagesCoins [i] [1] = float.Parse (paymentPackListJson [0].ToString ());
						this.paymentPackagesCoins [i] [2]	= float.Parse (paymentPackListJson [2].ToString ());
					}
				}
				
				if (payPackagesJson.Contains ("coin_skus")) {
					IList<object> coinSkuListJson = (IList<object>)payPackagesJson ["coin_skus"];
					
					// A fresh 4-slot array replaces the defaults even if the JSON list is shorter,
					// so two SKUs leave slots 2 and 3 null; more than four throws.
					this.coin_skus = new string[4];
					for (int i = 0; i < coinSkuListJson.Count; i++) {
						this.coin_skus [i] = (String)coinSkuListJson [i];
					}
				}
				
				if (payPackagesJson.Contains ("feather_skus")) {
					IList<object> featherSkuListJson = (IList<object>)payPackagesJson ["feather_skus"];
					
					this.feather_skus = new string[4];
					for (int i = 0; i < featherSkuListJson.Count; i++) {
						this.feather_skus [i] = (String)featherSkuListJson [i];
					}
				}
				
				// "easter_gifts" is required; each sub-list is optional.
				IDictionary easterGifts = (IDictionary)configJson ["easter_gifts"];

				if (easterGifts.Contains ("birds")) {
					IList<object> BirdsTypeListJson = (IList<object>)easterGifts ["birds"];
					
					this.easterBirds = new int[BirdsTypeListJson.Count];
					for (int i = 0; i < BirdsTypeListJson.Count; i++) {
						this.easterBirds [i] = Int32.Parse (BirdsTypeListJson [i].ToString ());					
					}
				}
				
				if (easterGifts.Contains ("items")) {
					IList<object> ItemsTypeListJson = (IList<object>)easterGifts ["items"];
					
					this.easterItems = new int[ItemsTypeListJson.Count];
					for (int i = 0; i < ItemsTypeListJson.Count; i++) {
						this.easterItems [i] = Int32.Parse (ItemsTypeListJson [i].ToString ());
					}
				}
				if (easterGifts.Contains ("coin")) {
					IList<object> ItemsTypeListJson = (IList<object>)easterGifts ["coin"];
					
					this.giftCoins = new int[ItemsTypeListJson.Count];
					for (int i = 0; i < ItemsTypeListJson.Count; i++) {
						this.giftCoins [i] = Int32.Parse (ItemsTypeListJson [i].ToString ());
					}
				}
				if (easterGifts.Contains ("feather")) {
					IList<object> ItemsTypeListJson = (IList<object>)easterGifts ["feather"];
					
					this.giftFeathers = new int[ItemsTypeListJson.Count];
					for (int i = 0; i < ItemsTypeListJson.Count; i++) {
						this.giftFeathers [i] = Int32.Parse (ItemsTypeListJson [i].ToString ());
					}
				}
				// Read with Int32.Parse, so unlike the Opt-read flags this key is required, and
				// only 1 enables it.
				this.enableEaster = (Int32.Parse (configJson ["enable_easter"].ToString ()) == 1) ? true : false;

				var easterChickensJson = (IList<object>)configJson ["easter_chickens"];
				this.easterChickens = new int[easterChickensJson.Count];
				for (int i = 0; i < easterChickensJson.Count; i++) {
					this.easterChickens [i] = Int32.Parse (easterChickensJson [i].ToString ());	
				}

				var inventoryTypeListJson = (IList<object>)configJson ["inventory_types"];

				for (int i = 0; i < inventoryTypeListJson.Count; i++) {
					IDictionary inventData = (IDictionary)inventoryTypeListJson [i];
					InventoryTypeData inventType = new InventoryTypeData (inventData);
					this.inventoryList.Add(inventType.id, inventType);
				}

				IDictionary giftsProb = (IDictionary)configJson["gifts_probability"];
				// The array is sized by how many keys the object has, with at least five slots,
				// and each value is written to a fixed slot from 0 to 4. With six or more keys,
				// the extra slots stay zero.
				this.giftsProbability = new int[Math.Max(5, giftsProb.Count)];
				// Slots are fixed: birds to 0, items to 1, coin to 2, feather to 3, elixir to 4. A
				// missing key leaves its slot at zero.
				if(giftsProb.Contains("birds")){
					this.giftsProbability[0] = Int32.Parse(giftsProb["birds"].ToString ());
				}
				if(giftsProb.Contains("items")){
					this.giftsProbability[1] = Int32.Parse(giftsProb["items"].ToString ());
				}
				if(giftsProb.Contains("coin")){
					this.giftsProbability[2] = Int32.Parse(giftsProb["coin"].ToString ());
				}
				if(giftsProb.Contains("feather")){
					this.giftsProbability[3] = Int32.Parse(giftsProb["feather"].ToString ());
				}
				if(giftsProb.Contains("elixir")){
					this.giftsProbability[4] = Int32.Parse(giftsProb["elixir"].ToString ());
				}

				IList<object>rouletteStaffIdsJson = (IList<object>)configJson["roulette_staff"];
				for(int i=0; i<rouletteStaffIdsJson.Count; i++){
					rouletteStaffIds[i] = Int32.Parse(rouletteStaffIdsJson[i].ToString());
				}

				this.allowSharing = util.Util.OptInt (configJson, "allow_sharing", 0) == 1;
				
				this.shopItemsVersion = util.Util.OptInt (configJson, "shop_items_version", 0);
			    
				// A result of 0 becomes 5, matching the initializer; any nonzero value is fetched
				// with a second OptInt call and used as-is.
				this.goalLimit = (util.Util.OptInt (configJson, "goal_limit", 0) == 0) ? 5 : util.Util.OptInt (configJson, "goal_limit", 0);
				
				this.goalVersion = util.Util.OptInt (configJson, "goal_list_version", 0);
				
				this.showGoals = util.Util.OptInt (configJson, "show_goals", 0) == 1;
				
				this.showAdPackage = util.Util.OptInt (configJson, "show_ad_package", 0) == 1;

				this.videoAdsLimit = util.Util.OptInt(configJson, "video_ads_limit", 10);

				this.videoAdsLimitDelayMin = util.Util.OptInt(configJson, "video_ads_limit_delay", 1440);

				this.goalSkipFeather = util.Util.OptInt(configJson, "goal_skip_feather", 10);

				this.adRewardFeathers = util.Util.OptInt (configJson, "ad_reward_feathers", 0);
				
				this.achievementVersion = util.Util.OptInt (configJson, "achievemen_list_version", 0);
				
				this.showAchievemens = util.Util.OptInt (configJson, "show_achievemens", 0) == 1;
				
				this.collectionVersion = util.Util.OptInt (configJson, "collections_version", 0);
				
				this.showCollections = util.Util.OptInt (configJson, "show_collections", 0) == 1;
				
				this.showRoulette = util.Util.OptInt (configJson, "show_roulette", 0) == 1;
				
				this.rouletteDailyFreeSpinsCount = util.Util.OptInt (configJson, "roulette_free_spins", 0);
				
				this.rouletteSpinFeather = util.Util.OptInt (configJson, "roulette_spin_feather", 0);
				
				this.showFishDialog = util.Util.OptInt (configJson, "show_fish_dialog", 0) == 1;
				
				this.fishAdventureMarketUri = util.Util.OptString (configJson, "fish_url", string.Empty);
				
				this.showPromo = util.Util.OptInt (configJson, "show_promo", 0) == 1;
				
				this.showAds = util.Util.OptInt (configJson, "show_ads", 0) == 1;
				
				this.isShowTutorial = util.Util.OptInt (configJson, "tutorial_flag", 1) == 1;
			
				this.sendHandledErrors = util.Util.OptInt (configJson, "send_handled_errors", 0) == 1;
				
				this.wpMaxBirdCount = util.Util.OptInt (configJson, "wp_max_bird_count", 0);
				
				this.wpMaxBirdColorCount = util.Util.OptInt (configJson, "wp_max_bird_color_count", 0);
				
				this.showBanner = util.Util.OptInt (configJson, "show_banner", 1) == 1;

				this.clearLocalCache = util.Util.OptInt (configJson, "clear_local_cache", 1) == 1;

				this.enableGifts = util.Util.OptInt (configJson, "enable_gifts", 0) == 1;
				
				this.easterGiftDelayForFriend = util.Util.OptInt (configJson, "easter_gift_delay_for_friend", 1);
				
				this.newEasterGiftDelayForFriend = util.Util.OptInt (configJson, "new_easter_gift_delay_for_friend", 1);

				this.createClanCoins = util.Util.OptInt (configJson, "create_clan_coins", 1);

				this.pullingSeconds = util.Util.OptInt (configJson, "pulling_seconds", 1);

				this.maxMembersInClan = util.Util.OptInt (configJson, "max_members_in_clan", 1);

				// Read by direct indexing among the Opt calls, so "club_exp_coefficient" is
				// required.
				this.clubExpCoefficient = float.Parse(configJson["club_exp_coefficient"].ToString());
				
				this.canShowClubExp = util.Util.OptInt (configJson, "show_clubexp_view", 0) == 1;
				
				this.itemsDataVersion = util.Util.OptInt (configJson, "items_data_version", 0);
				
				this.showUpdateDialog = util.Util.OptInt (configJson, "show_update_dialog", 0);
				
				this.updateVersion = util.Util.OptInt (configJson, "update_version", 0);
				
				this.updateDialogText = util.Util.OptString (configJson, "update_dialog_text", string.Empty);
				
				this.updateDialogUrl = util.Util.OptString (configJson, "update_dialog_url", string.Empty);

				this.instantGrowPrice = util.Util.OptInt (configJson, "instant_grow_feather", 1);

				this.removeFriendDelay = util.Util.OptLong (configJson, "remove_friend_delay", 1);
				// Scaled after reading: a JSON value of 2 becomes 7200. The field is long, so the
				// product is computed in long arithmetic.
				this.removeFriendDelay *= 3600;
				this.removeFriendLimit = util.Util.OptInt (configJson, "remove_friend_limit", 4);
				
				this.apiKey = util.Util.OptInt (configJson, "paypal_api_key", 1);
				
				this.oysterClaimFeather = util.Util.OptInt (configJson, "oyster_claim_feather", 0);

				this.oysterProduceTime = util.Util.OptInt (configJson, "oyster_produce_time", 0);

				this.fishUnlockFeather = util.Util.OptInt (configJson, "fish_unlock_feather", 0);
					
				this.itemUnlockFeather = util.Util.OptInt (configJson, "item_unlock_feather", 0);
					
				this.themeUnlockFeather = util.Util.OptInt (configJson, "theme_unlock_feather", 0);
				
				// setNotificationAlarm and alarmRepeateInterval are passed a default of 0 here,
				// unlike their initializers of true and 14400.
				setNotificationAlarm = util.Util.OptInt (configJson, "set_notification_alarm", 0) == 1 ? true : false;
				
				alarmRepeateInterval = util.Util.OptInt (configJson, "alarm_repeate_interval", 0);
				
				shopTabName = util.Util.OptString (configJson, "new_items_tab_name", string.Empty);
				
				this.easterClaimFeather = util.Util.OptInt (configJson, "easter_claim_feather", 0);
					
				this.showNewgamePlaybutton = (util.Util.OptInt (configJson, "show_newgame_playbutton", 0) == 1);
					
				this.newgamePlaybuttonAction = util.Util.OptString (configJson, "newgame_playbutton_action", string.Empty);
					
				this.newgameTitle = util.Util.OptString (configJson, "newgame_title", string.Empty);
					
				this.showPetgamePlaybutton = (util.Util.OptInt (configJson, "show_petgame_playbutton", 0) == 1);
					
				this.petgamePlaybuttonAction = util.Util.OptString (configJson, "petgame_playbutton_action", string.Empty);
					
				this.petgameTitle = util.Util.OptString (configJson, "petgame_title", string.Empty);
					
				this.petgamePackage = util.Util.OptString (configJson, "petgame_package", string.Empty);
				
				this.showNewGameAnimatedPlayButton = util.Util.OptInt (configJson, "show_newgame_animatedplaybutton", 0) == 1;
				
				this.newGameAnimatedPlayButtonAction = util.Util.OptString (configJson, "newgame_animatedplaybutton_action", string.Empty);
				
				this.newGameAnimatedPlayButtonPack = util.Util.OptString (configJson, "newgame_animatedplaybutton_pack", string.Empty);

				this.newGameAnimatedPlayButtonIcon = util.Util.OptString (configJson, "newgame_animatedplaybutton_icon", string.Empty);
				
				this.newGameAnimatedPlayButtonPackage = util.Util.OptString (configJson, "newgame_animatedplaybutton_package", string.Empty);

				this.enableHalloween = util.Util.OptInt (configJson, "enable_halloween", 0) == 1;

				this.halloweenCandyDelayForFriend = util.Util.OptInt (configJson, "hallowen_candy_delay", 1);

				this.enableChristmas = util.Util.OptInt (configJson, "enable_christmas1", 0) == 1;

				this.christmasToyDelayrFriend = util.Util.OptInt (configJson, "christmas_toy_delay", 1);
				
				this.showGiftBoxMessage = util.Util.OptInt (configJson, "show_gift_message_box", 0) == 1;
				
				// Replaces the five-element initializer with an array sized to the JSON list; this
				// key and "christmas_toys_probabilites" are both required.
				var halloweenCandiesProbabilitiesJson = (IList<object>)configJson ["halloween_candies_probabilites"];
				this.halloweenCandiesProbabilites = new int[halloweenCandiesProbabilitiesJson.Count];
				for (int i = 0; i < halloweenCandiesProbabilitiesJson.Count; i++) {
					this.halloweenCandiesProbabilites [i] = Int32.Parse (halloweenCandiesProbabilitiesJson [i].ToString ());	
				}
				
				var christmasToysProbabilitiesJson = (IList<object>)configJson ["christmas_toys_probabilites"];
				this.christmasToysProbabilites = new int[christmasToysProbabilitiesJson.Count];
				for (int i = 0; i < christmasToysProbabilitiesJson.Count; i++) {
					this.christmasToysProbabilites [i] = Int32.Parse (christmasToysProbabilitiesJson [i].ToString ());	
				}

				IDictionary package_stuff = (IDictionary)configJson ["package_stuff"];
				if (package_stuff.Contains ("background")) {
					// Cast with (string), so a non-string "background" value throws.
					this.packageStuffBackground = (string)package_stuff ["background"];
				}
					
				enablePackageDialog = util.Util.OptInt (configJson, "enable_package_dialog", 0) == 1;

				disablePayment = util.Util.OptInt (configJson, "disable_payment", 0) == 1;
				minPeriodToSetNotification = util.Util.OptInt (configJson, "min_period_toset_notification", 1);

				// The whole "breed_categories" block is optional; without it, the three breed
				// dictionaries stay empty.
				if (configJson.Contains ("breed_categories")) {					
					IList breedCatJson = (IList)configJson ["breed_categories"];

					BreedProbability probability = null;
					for (int i = 0; i < breedCatJson.Count; i++) {
						IDictionary breedData = (IDictionary)breedCatJson [i];

						probability = new BreedProbability ();
						probability.name = breedData["name"].ToString ();

						// "egg_probability" holds JSON text rather than a nested object, so
						// MiniJSON decodes it a second time. Inside it, only "parents" is
						// required; the three colour keys are set only when present.
						string tempString = breedData ["egg_probability"].ToString ();
						IDictionary eggProbDict = (IDictionary)MiniJSON.Json.Deserialize (tempString);
						if (eggProbDict.Contains ("randomly_mixed_colors")) {
							probability.eggColoredProb1 = float.Parse (eggProbDict ["randomly_mixed_colors"].ToString ());
						}

						if (eggProbDict.Contains ("nice_colors")) {
							probability.eggColoredProb2 = float.Parse (eggProbDict ["nice_colors"].ToString ());
						}

						if (eggProbDict.Contains ("priority_mother_father")) {
							probability.eggColoredProb3 = float.Parse (eggProbDict ["priority_mother_father"].ToString ());
						}

						probability.eggParentProb = float.Parse (eggProbDict ["parents"].ToString ());

						int id = int.Parse (breedData ["id"].ToString());

						// The probability is added before the spin data is parsed. If
						// "spin_in_feathers" or "respin_expand_percents" then fails, this id stays
						// in breedProbabilities with no entries in the other two dictionaries.
						breedProbabilities.Add (id, probability);

						// Also JSON text: an object whose "f" key holds the price list. For
						// example, {"f":[5,10,20]} gives the array {5, 10, 20}.
						IDictionary spinInFeatherJson = (IDictionary)MiniJSON.Json.Deserialize(breedData["spin_in_feathers"].ToString());
						IList<object> spinInFeatherArrayJson = (IList<object>)spinInFeatherJson["f"];
						breedSpinPrices.Add(id, new int[(spinInFeatherArrayJson.Count)]);
						for(int k=0; k<spinInFeatherArrayJson.Count; k++){
							breedSpinPrices[id][k] = int.Parse(spinInFeatherArrayJson[k].ToString());
						}

						// Unlike "spin_in_feathers", this text decodes straight to a list, for
						// example [10,25] gives {10, 25}.
						IList respinExpandPercentsJson = (IList)MiniJSON.Json.Deserialize(breedData["respin_expand_percents"].ToString());
						respinExpandPercents.Add(id, new int[respinExpandPercentsJson.Count]);
						for(int k=0; k<respinExpandPercentsJson.Count; k++){
							respinExpandPercents[id][k] = int.Parse(respinExpandPercentsJson[k].ToString());
						}
					}									
				}
			} catch(Exception e) {
				// Nothing is rethrown, so the constructor still returns an object holding whatever
				// was parsed before the failure. The exception is logged to Unity and also passed
				// to HttpClientManager.SendLog.
				UnityEngine.Debug.Log(e.Message);
				UnityEngine.Debug.Log(e.StackTrace);

				manager.HttpClientManager.getInstance().SendLog(e);

				// A LoadingScene on the main camera is tried first, then a GameScene. The quit
				// callback uses whichever scene was found, while restart calls the static
				// GlobalScene.RestartGame.
				GlobalScene scene = UnityEngine.Camera.main.GetComponent<LoadingScene>();
				if(scene == null){
					scene = UnityEngine.Camera.main.GetComponent<GameScene>();
				}
				manager.DialogManager.GetInstance ().ShowAlertDialog (null, StringsConstants.JSON_ERROR,
					StringsConstants.quit, StringsConstants.restart, false,
					new EventDelegate.Callback (() => {
						scene.QuitApplication();
				}), new EventDelegate.Callback (GlobalScene.RestartGame));
			}
		}

		/// <summary>
		/// Returns the first entry in cagesConfig order, from index 1 on, whose level is at or
		/// below the user's level and whose index is at least the user's current cage count. For
		/// example, with user level 5, 2 owned cages and config levels [1, 1, 3, 8], index 1 fails
		/// the index test and index 2 (level 3) is returned. If no entry qualifies, it returns
		/// null.
		/// </summary>
		public CagesConfig getLowestPriceCage()
		{
			// The level is read once, but the cage count is read from DataManager again on each
			// pass of the loop.
			int level = DataManager.GetInstanse ().userData.level;

			// Starting at 1 means entry 0 is never returned.
			for (int i = 1; i < cagesConfig.Count; i++) 
			{
				CagesConfig cageConfig = cagesConfig [i];
				
				if(cageConfig.level <= level  && i > DataManager.GetInstanse().userData.cages.Count - 1)
				{
					return cageConfig;
				}
			}
			
			return null;
		}
	}
}
