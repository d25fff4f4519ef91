/*
 * Holds game-wide settings as static fields: server addresses, goal text templates, parrot name
 * pools, store build codes, storage paths, gameplay limits and timings. Global holds mutable
 * runtime state, such as the view mode, screen data and the pixels-per-unit scale that the atlas
 * code divides pixel sizes by. Static fields initialize in the order they are written, so a field
 * built from another must stay below it.
 */
using System;
using UnityEngine;

namespace util
{
    public class Constants
    {
        #region "Communication Server Links"

        public static readonly string AD_ROTATOR_SERVER_URL = "http://ng.adrotator.example/appservice/api.php?";

        #endregion

        #region "Host Links"
        public static readonly string HOST_URL = "http://contenthost.example/fishgame_new/";
        public static readonly string API_URL = "http://contenthost.example/fishgame_new/api.php?";
        public static readonly string API_STAGE_URL = "http://contenthost.example/fishgame_new_stage/api.php?";

        /// <summary>
        /// Holds the same string as API_URL, copied when the class initializes.
        /// </summary>
        public static readonly string SERVER_URL = API_URL;

        public static readonly string EXCEPTION_HANDLING_URL = "http://contenthost.example/exception_handler/exception.php";

        /// <summary>
        /// Separate from Global.pixelsToUnits, though both default to 100; changing one does not
        /// change the other.
        /// </summary>
        public static readonly int PIXEL_TO_UNIT = 100;

        /// <summary>
        /// Composite format strings for string.Format. A template needs one argument more than its
        /// highest placeholder, so "Have {0} of {1} Fish in tank {2}" needs three, fewer throw
        /// FormatException, and extras are ignored. There are 31 entries, indices 0 to 30.
        /// </summary>
        public static string[] GOALS_DESCRIPTION = new[]{
			"Have {0} of {1} Fish in tank {2}",
			"Have {0} of {1} Item in tank {2}",
			"Get {0} of {1} Fish",
			"Get {0} of {1} Item",
			"Have {0} Tank(s)",
			"Breed {0} Fish of {1} species",
			"Get {0} of {1} Theme",
			"Buy {0} Theme",
			"Become Level {0}",
			"Have {0} Fish of {1} species in tank {2}",
			"Have {0} of any Fish in tank {1}",
			"Have {0} of any Item in tank {1}",
			"Visit and help {0} friends",
			"Love {0} fish",
			"Fill in {0} feeders",
			"Clean {0} tanks",
			"Pass mini game {0} time(s)",
			"Spend {0} coins",
			"Adopt {0} fish",
			"Expand tank {0}",
			"Empty {0} chests",
			"Breed {0} fish",
		 	"Expand your {0} tank to level {1}",
			"Have any theme in tank {0}",
			"Have {0} friends",
			"Join Club",
			"Spin the wheel {0} times",
			"Put {0} Gifts",
			"description 29",
			"decription 30",
			"Sell {0} fish"
		};

        /// <summary>
        /// Name pools of different lengths; an index into one must stay below that array's own
        /// length.
        /// </summary>
        public static string[] MALE_PARROT_NAMES = {
                                                       "Addie","Aponi","Arturo","Ayo","Bangles","Banjo","Bingo","Bongo","Bowie","Bravo","Brodie","Brutus",
                                                       "Buzz","Caesar","Captain","Carlos","Chaos","Chi-Chi","Chico","Coco","Copernicus","Cowboy","Cracker",
                                                       "Crunch","Cubby","Dali","Dandy","Dante","Dinky","Disco","Ducky","Duke","Dusty","Einstein","Elan","Elmo",
                                                       "Elvis","Ewok","Fargo","Flapper","Flintstone","Flip","Flipper","Fluff","Fly","Gabriel","Ghost","Gizmo",
                                                       "Grumpy","Gusto","Hagar","Hamlet","Hammer","Harley","Hobbit","Hopper","Howdy","Hummer","Hurley","Indigo",
                                                       "Irwin","Pachua","Pip","Pitter","Pocco","Polo","Poppy","Puddin","Rambo","Ranger","Reebok","Rico","Rio",
                                                       "Rocket","Rocko","Rocky","Talky","Tickles","Tiki","Tippy","Tito","Tiva","Tomi","Tongo","Tonto",
                                                       "Topper","Trigger","Tugger","Twinkle","Twinkles","Twister","Yacko","Yapper","Zack","Zipper"
                                                   };
        public static string[] FEMALE_PARROT_NAMES = {
                                                         "Amara","Amina","Anaya","Bella","Bibi","Carma","Cha-Cha","Cherry","Chita","Daisy","Doli","Fala",
                                                         "Fana","Fanta","Foxy","Gia","Ginger","Gracie","Penny","Pepita"
                                                     };

    	public static readonly int GOOGLE_VERSION = 1;
		public static readonly int AMAZON_VERSION = 2;
        public static readonly int WINDOWS_VERSION = 3;
        public static readonly int IOS_VERSION = 4;

        #endregion

		#region "App Static Variables"

		/// <summary>
		/// Versions are strings, so an ordinal text comparison puts "13" before "2".
		/// </summary>
		public static readonly string GOOGLE_CONFIG_VERSION = "2";
		public static readonly string AMAZON_CONFIG_VERSION = "5";
		public static readonly string CONFIG_VERSION = "2";
		public static readonly string APP_VERSION = "13";
		public static readonly float NEST_X = -0.1f;
		public static readonly float NEST_Y = -2.2f;
        public static readonly float MINI_TABLET_DIAGONAL = 6.8f;
		public static readonly float TABLET_DIAGONAL = 8.9f;
		public static readonly float MOBILE_DIAGONAL = 4.2f;

        public static readonly string FB_APP_ID = "YOUR_FACEBOOK_APP_ID";

		#endregion

        #region "Shop Paths"

        /// <summary>
        /// Built from Application.persistentDataPath once, when the class initializes, with "/" as
        /// separator.
        /// </summary>
        public static readonly string SHOP_ITEM_PATH = Application.persistentDataPath + "/shop_items";
        public static readonly string SHOP_BIRD_PATH = Application.persistentDataPath + "/shop_birds";
		public static readonly string SHOP_BACKGROUND_PATH = Application.persistentDataPath + "/backgrounds";
        public static readonly string ELIXIR_PATH = Application.persistentDataPath + "/elixirs";
		public static readonly string NEWS_PATH = Application.persistentDataPath + "/news";

        /// <summary>
        /// Same string as SHOP_BIRDS_URL.
        /// </summary>
        public static readonly string BIRDS_URL = HOST_URL + "birds/";
        public static readonly string ELIXIR_RESOURCES_URL = HOST_URL + "resources/elixir/";
        public static readonly string SHOP_ITEMS_URL = HOST_URL + "items/";
        public static readonly string SHOP_BACKGROUNDS_URL = HOST_URL + "backgrounds/";
        public static readonly string SHOP_BIRDS_URL = HOST_URL + "birds/";

		#endregion

		public static readonly string SCREENSHOT_PATH = "C:\\Data\\Users\\Public\\Pictures";
        public static readonly string RESOURCES_PATH = "http://contenthost.example/fishgame_new/resources/res_320_480/";
        public static readonly string NEWS_URL = "http://newshost.example/apps/birdland/images/news_tutorial/";

        #region "Market URL's"

        public static readonly string WINDOWS_MARKET_URL = "http://www.windowsphone.com/en-us/store/app/birdland/7b3c5e1e-3f23-4a99-9f0c-3b21d165be1b";
        public static readonly string IOS_APP_STORE_URL = "https://itunes.apple.com/us/app/birdland-pet-game/id969934182?ls=1&mt=8";
        public static readonly string GOOGLE_PLAY_MARKET_URL = "market://details?id=com.velvevia.fishadventureseasons";
        public static readonly string AMAZON_APP_STORE_URL = "amzn://apps/android?p=com.velvevia.fishadventureseasons";

		#endregion

		public static readonly string GOAL_DATA_PATH = Application.persistentDataPath + "/goals";
		/// <summary>
		/// Must stay below GOAL_DATA_PATH; were it moved above, the null would concatenate as empty
		/// and give "/goals.txt".
		/// </summary>
		public static readonly string GOAL_DATA_FILE_PATH = GOAL_DATA_PATH + "/goals.txt";

        public static readonly string ACHIEVEMENT_DATA_PATH = Application.persistentDataPath + "/achievements";
        public static readonly string ACHIEVEMENT_DATA_FILE_PATH = GOAL_DATA_PATH + "/achievements.txt";

        /// <summary>
        /// Being static readonly rather than const, these values are read at run time instead of
        /// being copied into callers when they are compiled.
        /// </summary>
        public static readonly int BIRD_MAX_COUNT = 30;

        public static readonly int DEFAULT_DIFFERENT_BIRD_BY_CAGE_COUNT = 7;

        public static readonly int RENAME_CHARACTERS_MAX_COUNT = 20;

	    public static readonly string VALENTINE_THEME_ID = "28";
        public static readonly string GIFT_BOX_ID = "419";
        public static readonly float TOAST_TIME = 1f;
		public static readonly float TOAST_TIME_LONG = 1.5f;
        public static readonly float ELIXIR_TOAST_TIME = 0.7f;
		public static readonly float TOAST_TIME_SLOW = 2f;

        public static readonly int PASSED_TIME_SECONDS_REALOAD = 90;

	public static readonly int MAX_GOOD_SPIN_COUNT = 5;

	public static readonly int EGG_BUTTONS_LEVEL = 3;
	public static readonly int FRIENDS_BUTTON_LEVEL = 2;
	public static readonly int CAGES_BUTTON_LEVEL = 3;
	public static readonly int CHAT_BUTTON_LEVEL = 4;
	public static readonly int FEATURED_BUTTON_LEVEL = 4;

	public static readonly int FRIENDS_LIMIT = 50;
	
	public static readonly int CLUB_EXP_MAX_LEVEL = 50;
	public static readonly int CLUB_EXP_ADMIN = 10;
	public static readonly int BOOST_MAX_PERCENT = 5;

    public static readonly float DRAG_FISHES_RADIUS = 2f;

    public static readonly int HIDE_MAIN_VIEW_PANEL_TIME = 60;
    }

    public static class Global
    {
        /// <summary>
        /// Every member is 0, so the names are aliases and any comparison between them is true.
        /// ToString on 0 returns one of the names, with no guarantee which.
        /// </summary>
        public enum ViewMode { viewModeUser = 0, viewModeFriend = 1, viewModeOwn = viewModeUser, viewModeMine = viewModeUser, ViewModeHome = viewModeUser, BIRDS = viewModeUser };
        public static class view_mode { public const ViewMode view_mode_edit = ViewMode.viewModeUser; }
        public static class ViewModes { public const ViewMode FARM_VIEW = ViewMode.viewModeUser; }
        public static ViewMode currentViewMode = ViewMode.viewModeUser;
        /// <summary>
        /// Computed once, when Global first initializes; later screen changes do not update it.
        /// </summary>
        public static readonly float SCREEN_DIAGONAL = util.Util.GetScreenDiagonal();
        /// <summary>
        /// Readonly fixes only the array reference: both elements start at 0 and can be written.
        /// </summary>
        public static readonly Int32[] SIZE = new Int32[2];
        public static String sizeString = "medium";
        public static String animQualityString = "high";

	public static string deviceModel, osVersion;
	public static long playStartTime;
		/// <summary>
		/// The atlas code divides by this when it builds regions, so changing it later leaves
		/// earlier regions at the old scale. At 100, 64 pixels become 0.64 units.
		/// </summary>
		public static float pixelsToUnits = 100.0f;
		public static string themeURL;
    };
}
