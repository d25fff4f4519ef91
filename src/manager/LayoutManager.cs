/*
 * Finds a named dialog or panel in the scene and returns a component from its "Small", "Medium" or
 * "Large" child, picked by the device's screen diagonal. The string constants are the scene object
 * names that callers pass in. The singleton also caches the camera's GameScene.
 */
using UnityEngine;
using util;

namespace manager
{
	public class LayoutManager
	{
		/// <summary>
		/// Each value must match a GameObject's name exactly, because GetLayoutByName looks objects
		/// up with GameObject.Find.
		/// </summary>
		public static readonly string BIRD_DIALOG = "Bird Dialog";
		public static readonly string FRIENDS_BIRD_DIALOG = "Friend Bird Dialog";
		public static readonly string CAGES_DIALOG = "Cages Dialog";
		public static readonly string GOALS_DIALOG = "Goals Dialog";
		public static readonly string CAGES_SWITCH_PANEL = "Cages Switch Panel";
		public static readonly string ITEM_PROPERTIES = "Item Properties";
		public static readonly string RENAME_CONTAINER = "RenameContainer";
		public static readonly string CAGE_RENAME_CONTAINER = "CageRenameContainer";
		public static readonly string PROFILE_RENAME_CONTAINER = "ProfileRenameContainer";
		public static readonly string ALL_CLEAN_DIALOG = "AllClean Dialog";
		public static readonly string BREED_COMPLETED_DIALOG = "BreedCompleted Dialog";
		public static readonly string SHOP_DIALOG = "Shop Dialog";
		public static readonly string GOAL_COMPLETE = "Reward Dialog";
		public static readonly string SCREEN_SHOT = "ScreenShot Dialog";
		public static readonly string ALERT_DIALOG = "Alert Dialog";
		public static readonly string LEVEL_UP_DIALOG = "LevelUp Dialog";
		public static readonly string TUTORIAL_DIALOG = "Tutorial Dialog";
		public static readonly string TUTORIAL_DIALOG_DYNAMIC = "Tutorial Dialog Dynamic";
		public static readonly string FRIENDS_DIALOG = "Friends Dialog";
		public static readonly string BIRD_BUY_DIALOG = "Bird Buy Dialog";
		public static readonly string ITEM_BUY_DIALOG = "Item Buy Dialog";
		public static readonly string GIFTS_LIST_DIALOG = "Gifts List Dialog";
		public static readonly string GIFT_DIALOG = "Gift Dialog";
		public static readonly string CLAIMED_GIFT_DIALOG = "Claimed Gift Dialog";
		public static readonly string GIFT_CONTENT_DIALOG = "Gift Content Dialog";
		public static readonly string EGG_DIALOG = "Egg Dialog";
		public static readonly string BUY_COINS_DIALOG = "Coin Buy Dialog";
		public static readonly string BUY_FEATHERS_DIALOG = "Feather Buy Dialog";
		public static readonly string PRODUCER_ITEM_DIALOG = "Producer Item Dialog";
		public static readonly string SETTINGS_DIALOG = "Settings Dialog";
		public static readonly string HELP_DIALOG = "Help Dialog";
		public static readonly string BREED_LAB_DIALOG = "Breed Lab Dialog";
		public static readonly string ELIXIR_DIALOG = "Elixir Dialog";
		public static readonly string CLAN_DIALOG = "Clan Dialog";
		public static readonly string CHAT_DIALOG = "Chat Dialog";
		public static readonly string GIFT_CLAIM_DIALOG = "Gift Claim Dialog";
		public static readonly string EGG_TYPES_DIALOG = "Egg Types Dialog";
		public static readonly string ROULETTE_EGG_DIALOG = "Roulette Egg Dialog";
		public static readonly string BOOST_INFO_DIALOG = "Boost Info Dialog";
		public static readonly string SPECIAL_OFFER_DIALOG = "Special Offer Dialog";
		public static readonly string BIRD_LIST_DIALOG = "Bird List Dialog";
		public static readonly string NEWS_DIALOG = "News Dialog";
		
		private static LayoutManager instance;
		/// <summary>
		/// Kept once found. While it is still null, every GetInstance call repeats the lookup.
		/// </summary>
		private static GameScene gameScene;
		
		private LayoutManager()
		{	
		}
		
		/// <summary>
		/// While no GameScene is found, every call replaces the instance with a new one.
		/// GetLayoutByName uses no instance state, so callers see the same behaviour either way.
		/// </summary>
		public static LayoutManager GetInstance()
		{
			if (gameScene == null)
			{
				gameScene = Camera.main.GetComponent<GameScene>();
			}

			if (instance == null || gameScene == null)
			{
				instance = new LayoutManager();
			}		
			return instance;
		}
		
		public static void ClearInstance()
		{
			instance = null;
		}

		/// <summary>
		/// Returns null when GameObject.Find finds no active object with that name. The branches
		/// below compare the diagonal with TABLET_DIAGONAL and MINI_TABLET_DIAGONAL using strict
		/// inequalities.
		/// </summary>
		public T GetLayoutByName<T>(string layoutName) where T : Component
		{
			GameObject mainLayout = GameObject.Find (layoutName);

			if(mainLayout == null)
				return null as T;
			if(Global.SCREEN_DIAGONAL > Constants.TABLET_DIAGONAL)
			{
				// On large screens Medium is chosen only when a Small sibling also exists.
				// Otherwise Large is used if present, and Small as the last choice.
				if(mainLayout.transform.FindChild ("Medium") != null && mainLayout.transform.FindChild ("Small") != null)
					return mainLayout.transform.FindChild ("Medium").gameObject.GetComponent<T>();
				else if(mainLayout.transform.FindChild ("Large") != null)
					return mainLayout.transform.FindChild ("Large").gameObject.GetComponent<T>();
				else
					return mainLayout.transform.FindChild ("Small").gameObject.GetComponent<T>();
			}else if(Global.SCREEN_DIAGONAL > Constants.MINI_TABLET_DIAGONAL && Global.SCREEN_DIAGONAL < Constants.TABLET_DIAGONAL)
			{
				// On mid-size screens Medium comes first. Large is chosen only when Small also
				// exists, and otherwise Small is used.
				if(mainLayout.transform.FindChild ("Medium") != null)
					return mainLayout.transform.FindChild ("Medium").gameObject.GetComponent<T>();
				else if(mainLayout.transform.FindChild ("Large") != null && mainLayout.transform.FindChild ("Small") != null)
					return mainLayout.transform.FindChild ("Large").gameObject.GetComponent<T>();
				else
					return mainLayout.transform.FindChild ("Small").gameObject.GetComponent<T>();
			}else
			{
				// Screens at or below the mini-tablet bound, and a diagonal exactly equal to
				// TABLET_DIAGONAL, always get the Small child.
				return mainLayout.transform.FindChild ("Small").gameObject.GetComponent<T>();
			}
		}
	}
}
