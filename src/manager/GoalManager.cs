using data;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using util;

namespace manager
{
	/// <summary>
	/// Lazy singleton holding the player's current goals. The goal list comes from the server
	/// when the stored list version differs from config (or nothing is stored yet), and is kept
	/// in the local goals file through DbAdapter. Actions reported through HandleGoal move the
	/// current goals on; a goal that reaches its target is completed and announced, and is
	/// claimed later from the goals dialog.
	/// </summary>
	public class GoalManager
	{
		private static GoalManager instance = null;

		/// <summary>
		/// Task codes named by callers; the value is the goal type (GOALS_DESCRIPTION index + 1).
		/// </summary>
		public enum TASK_TYPES
		{
			BUY_ANY = GoalData.TYPE_BUY_THEME
		}

		private GameScene gameScene;

		private List<GoalData> activeGoals = new List<GoalData> ();	/* released goals of the player's level, not claimed */

		private List<GoalData> curGoals = new List<GoalData> ();	/* goals shown to the player, at most config goal_limit */

		private bool isInitialized;

		public bool isDisabled { get; set; }

		/// <summary>
		/// Needs Camera.main to carry a GameScene and the user data to be loaded. Getting the
		/// DbAdapter instance here also starts its save timer.
		/// </summary>
		private GoalManager ()
		{
			gameScene = Camera.main.GetComponent<GameScene> ();
			isDisabled = !DataManager.GetInstanse ().userData.configData.showGoals;
			if (isDisabled) {
				return;
			}

			List<GoalData> storedGoals = DbAdapter.GetInstance ().GetAllGoals ();
			if (PreferenceManager.getInstance ().GetGoalVersion () != DataManager.GetInstanse ().userData.configData.goalVersion
				|| storedGoals == null || storedGoals.Count == 0) {
				HttpClientManager.RequestObject query = new HttpClientManager.RequestObject ();
				query.onSuccess += GoalsAPIOnSuccess;
				HttpClientManager.getInstance ().GetGoals (query);
			} else {
				MarkServerClaimed (storedGoals);
				isInitialized = true;
				UpdateGoalsFromDb ();
			}
		}

		public static GoalManager getInstance ()
		{
			if (instance == null) {
				instance = new GoalManager ();
			}
			return instance;
		}

		public static void ClearInstance ()
		{
			instance = null;
		}

		/// <summary>
		/// The reply is a list of goal objects. It runs on the main thread; the version is saved
		/// only after the list is stored, so a failed parse fetches again on the next start.
		/// </summary>
		private void GoalsAPIOnSuccess (object response)
		{
			gameScene.RunOnMainThread (new GlobalScene.Runnable (() => {
				StoreServerGoals ((IList)response);
				PreferenceManager.getInstance ().SetGoalVersion (DataManager.GetInstanse ().userData.configData.goalVersion);
				isInitialized = true;
				UpdateGoalsFromDb ();
			}));
		}

		/// <summary>
		/// Known goals take the new definition and keep their progress; new goals are added;
		/// goals the server no longer lists are dropped from the store.
		/// </summary>
		private void StoreServerGoals (IList goalsJson)
		{
			Dictionary<long, GoalData> stored = new Dictionary<long, GoalData> ();
			List<GoalData> storedGoals = DbAdapter.GetInstance ().GetAllGoals ();
			if (storedGoals != null) {
				foreach (GoalData goal in storedGoals) {
					stored [goal.Id] = goal;
				}
			}

			List<GoalData> received = new List<GoalData> ();
			for (int i = 0; i < goalsJson.Count; i++) {
				GoalData goal = new GoalData ((IDictionary)goalsJson [i]);
				GoalData old;
				if (stored.TryGetValue (goal.Id, out old)) {
					old.Update (goal);
					goal = old;
					stored.Remove (goal.Id);
				}
				received.Add (goal);
				DbAdapter.GetInstance ().CreateOrUpdateGoal (goal);
			}
			foreach (long id in stored.Keys) {
				DbAdapter.GetInstance ().DeleteGoal (id);
			}
			MarkServerClaimed (received);
		}

		/// <summary>
		/// Goals the server reports as completed ("completed_goals") are claimed and synced.
		/// </summary>
		private void MarkServerClaimed (List<GoalData> goals)
		{
			long[] claimedIds = DataManager.GetInstanse ().userData.claimedGoalsIds;
			if (claimedIds == null) {
				return;
			}
			foreach (GoalData goal in goals) {
				if (goal.Status != GoalData.STATUS_CLAIMED && System.Array.IndexOf (claimedIds, goal.Id) >= 0) {
					goal.Status = GoalData.STATUS_CLAIMED;
					goal.Synced = 1;
					DbAdapter.GetInstance ().CreateOrUpdateGoal (goal);
				}
			}
		}

		/// <summary>
		/// Rereads the goals open at the player's level (after a level-up) and picks the current ones.
		/// </summary>
		public void UpdateGoalsFromDb ()
		{
			if (isDisabled || !isInitialized) {
				return;
			}
			int level = DataManager.GetInstanse ().userData.level;
			activeGoals = new List<GoalData> ();
			List<GoalData> dbGoals = DbAdapter.GetInstance ().getAllActiveGoals ();
			if (dbGoals != null) {
				foreach (GoalData goal in dbGoals) {
					if (goal.Released && (goal.MaxLevel == 0 || goal.MaxLevel >= level)) {
						activeGoals.Add (goal);
					}
				}
			}
			activeGoals.Sort ((a, b) => a.Position != b.Position ? a.Position.CompareTo (b.Position) : a.Id.CompareTo (b.Id));
			UpdateCurrentGoals ();
		}

		/// <summary>
		/// Takes the first unclaimed goals (by position, at most goal_limit) as current; a goal
		/// seen for the first time becomes current. Then the tank-related progress is counted.
		/// </summary>
		public void UpdateCurrentGoals ()
		{
			if (isDisabled || !isInitialized) {
				return;
			}
			int limit = DataManager.GetInstanse ().userData.configData.goalLimit;
			curGoals = new List<GoalData> ();
			foreach (GoalData goal in activeGoals) {
				if (curGoals.Count >= limit) {
					break;
				}
				if (goal.Status == GoalData.STATUS_CLAIMED) {
					continue;
				}
				if (goal.Status == GoalData.STATUS_UNDETERMINED) {
					goal.Status = GoalData.STATUS_CURRENT;
					DbAdapter.GetInstance ().CreateOrUpdateGoal (goal);
				}
				curGoals.Add (goal);
			}
			UpdateCurrentCageGoals (DataManager.GetInstanse ().GetUserCurCage ());
		}

		/// <summary>
		/// Recounts the goals that depend on what the player has: birds and items in the tank,
		/// tanks, level, friends and colour goals.
		/// </summary>
		public void UpdateCurrentCageGoals (CageData cageData)
		{
			if (isDisabled) {
				return;
			}
			foreach (GoalData goal in curGoals.ToArray ()) {
				if (goal.Status == GoalData.STATUS_CURRENT && IsCountedType (goal.Type)) {
					int count = CountOwned (goal, cageData);
					if (count >= 0) {
						SetProgress (goal, count, false);
					}
				}
			}
		}

		/// <summary>
		/// Reports an action of the given goal type. coins is the money involved (counted by the
		/// coin spender goal); value is the bird, specie or item id the action was about.
		/// </summary>
		public void HandleGoal (int type, int coins = 0, int value = 0)
		{
			if (isDisabled || !isInitialized) {
				return;
			}
			bool changed = false;
			CageData cageData = DataManager.GetInstanse ().GetUserCurCage ();
			foreach (GoalData goal in curGoals.ToArray ()) {
				if (goal.Status != GoalData.STATUS_CURRENT || goal.Type != type) {
					continue;
				}
				if (IsStateType (type)) {
					int count = CountOwned (goal, cageData);
					changed |= count >= 0 && SetProgress (goal, count, true);
					continue;
				}
				if ((goal.Value != 0 && goal.Value != value) || !IsGoalCage (goal, cageData)) {
					continue;
				}
				int increment = type == GoalData.TYPE_COIN_SPENDER ? coins : 1;
				if (increment > 0) {
					changed |= SetProgress (goal, goal.CurCount + increment, true);
				}
			}
			if (changed && gameScene != null && gameScene.goalsDialogScript != null) {
				gameScene.goalsDialogScript.UpdateGoalView (curGoals);
			}
		}

		public void SpendCoin (int coins)
		{
			HandleGoal (GoalData.TYPE_COIN_SPENDER, coins);
		}

		/// <summary>
		/// Rebuilds the current goals lazily when there are none or when isUpdate is true.
		/// </summary>
		public List<GoalData> GetCurrentGoals (bool isUpdate)
		{
			if (curGoals.Count == 0 || isUpdate) {
				UpdateGoalsFromDb ();
			}
			return curGoals;
		}

		/// <summary>
		/// Forgets the stored goals and their version, so the next start loads them again.
		/// </summary>
		public void ClearCache ()
		{
			List<GoalData> goals = DbAdapter.GetInstance ().GetAllGoals ();
			if (goals != null) {
				foreach (GoalData goal in goals) {
					DbAdapter.GetInstance ().DeleteGoal (goal.Id);
				}
			}
			PreferenceManager.getInstance ().SetGoalVersion (-1);
			activeGoals.Clear ();
			curGoals.Clear ();
		}

		/// <summary>
		/// Stores the new count; at the target the goal is completed, the reward dialog shown and the
		/// goal button shaken, otherwise the button shakes when asked to. Returns whether anything
		/// changed.
		/// </summary>
		private bool SetProgress (GoalData goal, int count, bool showProgress)
		{
			int target = goal.Type == GoalData.TYPE_PASS_LEVEL ? goal.Value : Mathf.Max (goal.Count, 1);
			count = Mathf.Min (count, target);
			if (count == goal.CurCount && count < target) {
				return false;
			}
			goal.CurCount = count;
			if (count >= target) {
				goal.Status = GoalData.STATUS_COMPLETED;
			}
			DbAdapter.GetInstance ().CreateOrUpdateGoal (goal);
			if (gameScene == null) {
				return true;
			}
			if (goal.Status == GoalData.STATUS_COMPLETED) {
				// The reward dialog shows shop pictures, so before the shop list has loaded the
				// completed goal only waits in the goals dialog.
				if (ShopDataManager.IsInitialized) {
					gameScene.goalCompleteDialogScript.Show (goal);
				}
				gameScene.ShowGoalProgress ();
			} else if (showProgress) {
				gameScene.ShowGoalProgress ();
			}
			return true;
		}

		/// <summary>
		/// Goal types whose progress is what the player has, not how often something was done.
		/// </summary>
		private static bool IsCountedType (int type)
		{
			return IsStateType (type) || type == GoalData.TYPE_HAVE_X_BIRD_Y_ID_Z_CAGE || type == GoalData.TYPE_HAVE_X_ITEM_Y_ID_Z_CAGE
				|| type == GoalData.TYPE_HAVE_X_BIRD_Y_SPECIE_Z_CAGE || type == GoalData.TYPE_HAVE_X_ITEM_Y_CAGE || type == 11;
		}

		/// <summary>
		/// Counted types whose reported action has already changed what is counted, so they are
		/// recounted instead of incremented.
		/// </summary>
		private static bool IsStateType (int type)
		{
			return type == GoalData.TYPE_HAVE_CAGE || type == GoalData.TYPE_PASS_LEVEL || type == GoalData.TYPE_HAVE_X_FRIEND
				|| type == GoalData.TYPE_HAVE_X_OF_Y_BIRDS_WITH_W_AMOUNT_OF_COLORS_IN_Z_CAGE
				|| type == GoalData.TYPE_HAVE_X_OF_Y_BIRDS_WITH_W_EXACT_COLORS_IN_Z_CAGE;
		}

		/// <summary>
		/// A goal's cage is the tank number (1 = first tank); 0 means any tank.
		/// </summary>
		private static bool IsGoalCage (GoalData goal, CageData cageData)
		{
			return goal.Cage == 0 || (cageData != null && DataManager.GetInstanse ().userData.cages.IndexOf (cageData) + 1 == goal.Cage);
		}

		/// <summary>
		/// Counts what the goal asks the player to have; -1 when it cannot be counted in this tank.
		/// </summary>
		private static int CountOwned (GoalData goal, CageData cageData)
		{
			UserData userData = DataManager.GetInstanse ().userData;
			switch (goal.Type) {
			case GoalData.TYPE_HAVE_CAGE:
				return userData.cages.Count;
			case GoalData.TYPE_PASS_LEVEL:
				return userData.level;
			case GoalData.TYPE_HAVE_X_FRIEND:
				// The player is in their own friends list.
				return userData.friendsDataList.Count - 1;
			}
			if (!IsGoalCage (goal, cageData) || cageData == null || cageData.birdDataList == null || cageData.itemDataList == null) {
				return -1;
			}
			int count = 0;
			if (goal.Type == GoalData.TYPE_HAVE_X_ITEM_Y_ID_Z_CAGE || goal.Type == GoalData.TYPE_HAVE_X_ITEM_Y_CAGE) {
				foreach (ItemData item in cageData.itemDataList) {
					if (goal.Value == 0 || item.itemId == goal.Value.ToString ()) {
						count++;
					}
				}
				return count;
			}
			foreach (BirdData bird in cageData.birdDataList) {
				if (BirdMatches (goal, bird)) {
					count++;
				}
			}
			return count;
		}

		private static bool BirdMatches (GoalData goal, BirdData bird)
		{
			string value = goal.Value.ToString ();
			switch (goal.Type) {
			case GoalData.TYPE_HAVE_X_BIRD_Y_ID_Z_CAGE:
				return goal.Value == 0 || bird.birdId == value;
			case GoalData.TYPE_HAVE_X_BIRD_Y_SPECIE_Z_CAGE:
				return goal.Value == 0 || bird.specie == value;
			case GoalData.TYPE_HAVE_X_OF_Y_BIRDS_WITH_W_AMOUNT_OF_COLORS_IN_Z_CAGE:
				return (goal.Value == 0 || bird.specie == value) && bird.colours != null && goal.goalParams != null
					&& bird.colours.Count == goal.goalParams.coloursCount;
			case GoalData.TYPE_HAVE_X_OF_Y_BIRDS_WITH_W_EXACT_COLORS_IN_Z_CAGE:
				return (goal.Value == 0 || bird.specie == value) && HasExactColours (bird.colours, goal.goalParams);
			}
			return true;
		}

		/// <summary>
		/// The bird's colours and the goal's colours are the same set (hex, any case or order).
		/// </summary>
		private static bool HasExactColours (IList colours, GoalData.GoalParams goalParams)
		{
			if (colours == null || goalParams == null || goalParams.colours == null || colours.Count != goalParams.colours.Count) {
				return false;
			}
			List<string> own = new List<string> ();
			foreach (object colour in colours) {
				own.Add (colour.ToString ().ToLowerInvariant ());
			}
			foreach (object colour in goalParams.colours) {
				if (!own.Remove (colour.ToString ().ToLowerInvariant ())) {
					return false;
				}
			}
			return true;
		}
	}
}
