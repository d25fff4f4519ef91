using data;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using util;

namespace manager
{
	/// <summary>
	/// Lazy singleton. The constructor reads config and preferences, then either loads achievements
	/// from the server or starts from the local store.
	/// </summary>
	public class AchievementManager
	{
		private static AchievementManager instance = null;

		public delegate void LoadCompleteListener ();

		public event LoadCompleteListener  loadCompleteListener;

		private GameScene gameScene;
	
		private IDictionary<long, List<AchievementData>> allAchievements;	/* Dictionary of all active achievements */
	
		private IDictionary<long, List<AchievementData>> curAchievements = new Dictionary<long, List<AchievementData>>();	/* Dictionary of all achievements that are either current or completed, but not claimed */
	
		private IDictionary<long, List<AchievementData>> completeAchievements = new Dictionary<long, List<AchievementData>>();	/* Dictionary of all complete achievements */

		private bool isJustConnected;

		public bool isInitialized {get;set;}

		public bool isDisabled { get; set;}

		/// <summary>
		/// Needs Camera.main to carry a GameScene and DataManager user data to be loaded already.
		/// When goals are off in config, isInitialized stays false and UpdateCurAchievements
		/// returns early.
		/// </summary>
		private AchievementManager ()
		{
			gameScene = Camera.main.GetComponent<GameScene> ();
			isJustConnected = PreferenceManager.getInstance ().IsJustConnected ();
			isDisabled = !DataManager.GetInstanse ().userData.configData.showGoals;

			if (isDisabled) {
				isInitialized = false;
				return;
			}

			int oldAchievementVersion 	= PreferenceManager.getInstance().GetAchievementVersion();
			int curAchievementVersion 	= DataManager.GetInstanse().userData.configData.achievementVersion;
		
			AchievementDbAdapter.GetInstance ();
			allAchievements = AchievementDbAdapter.GetInstance ().GetAllActiveAchievements ();	/* Get all active achievements from the database */
		
			// Fetches from the server when the stored version differs from the config version or
			// the local store is empty. The result arrives through AchievementAPIOnSuccess, and
			// isInitialized stays false until then.
			if (oldAchievementVersion != curAchievementVersion || allAchievements == null || allAchievements.Count == 0) {
				/* If the achievements are not loaded or the version is different, have to load from the server */
			
				HttpClientManager.RequestObject query = new HttpClientManager.RequestObject ();
				query.onSuccess += AchievementAPIOnSuccess;
			
				HttpClientManager.getInstance ().GetAchievements (query);
			} else {
				Init ();
			}
		}

		public static AchievementManager GetInstance ()
		{
			if (instance == null) {
				instance = new AchievementManager ();
			}
			return instance;
		}

		/// <summary>
		/// An empty current set counts as disabled. The config-derived isDisabled, which stops
		/// UpdateCurAchievements, is left as it is.
		/// </summary>
		public bool GetIsDisabled()
		{
			return curAchievements == null || curAchievements.Count == 0;
		}

		/// <summary>
		/// The next GetInstance builds a new instance, which rereads config and preferences.
		/// </summary>
		public static void ClearInstance ()
		{
			instance = null;
		}

		/// <summary>
		/// Marks the manager ready and notifies subscribers. Listeners added after this call are
		/// not notified of this load.
		/// </summary>
		private void Init ()
		{
			isInitialized = true;
			
			OnLoadCompleteListener ();
		}

		//call events of achievements manager load

		public void OnLoadCompleteListener ()
		{
			if (loadCompleteListener != null) {
				loadCompleteListener (); 
			}
		}

		/* Load achievements from the server response */
		private void Init (object achievementDataJson)
		{
			allAchievements	 = new Dictionary<long, List<AchievementData>> ();	/* Even if the achievements are updated, it will automatically have and override the previous dictionary with this one */

			
			// The response must be a List<object> of IDictionary entries, or the casts throw.
			IList<object> achievementDataList = (List<object>)achievementDataJson;
			int curLevel = DataManager.GetInstanse ().userData.level;

			IDictionary<long, List<AchievementData>> allDBAchievements = AchievementDbAdapter.GetInstance ().GetAllAchievements ();
			List<AchievementData> dbAchievements = null;

			for (int i = 0; i < achievementDataList.Count; i++) {
				AchievementData achievement			= new AchievementData ((IDictionary)achievementDataList [i]);	/* The achievement which holds only the data pulled from cloud */
				bool achievementAlreadyExistsLocally	= false;	/* a flag to indicate if the achievement already exists locally */
			
				if (allDBAchievements != null && allDBAchievements.Count > 0) {
					IEnumerator<long> allDBAchievementIdEnumerator = allDBAchievements.Keys.GetEnumerator ();
					while (allDBAchievementIdEnumerator.MoveNext ()) {
						dbAchievements	= allDBAchievements [allDBAchievementIdEnumerator.Current];
					
						AchievementData dbAchievement = dbAchievements [0];
					
						if (dbAchievement.id == achievement.id	) {
							dbAchievement.Update (achievement);	/* Update to retain the state of the existing achievement */
						
							AchievementDbAdapter.GetInstance ().CreateOrUpdateAchievement (dbAchievement);

							// Claimed achievements stay in the store but are left out of
							// allAchievements. Both branches need an unclaimed status; they differ
							// only in which just-connected flag they read.
							if (dbAchievement.status != AchievementData.STATUS_CLAIMED && ! PreferenceManager.getInstance().IsJustConnected()) {	//if the data pulled from the server but is fetched from the database, has status claimed, don't display to user, it was previously claimed
							
								// Dictionary.Add throws if this id is already present.
								allAchievements.Add (dbAchievement.id, dbAchievements);	//here we add the data pulled from database, because we need to retain states of already current or complete, but not claimed achievements
								
							} else if (isJustConnected && dbAchievement.status != AchievementData.STATUS_CLAIMED) {
								allAchievements.Add (dbAchievement.id, dbAchievements);	//here we add the data pulled from database, because we need to retain states of already current or complete, but not claimed achievements
							}

							achievementAlreadyExistsLocally = true;
						
							break;
						}
					}
				}
				
					if (!achievementAlreadyExistsLocally) {
						AchievementDbAdapter.GetInstance ().CreateOrUpdateAchievement (achievement);
					
						if (allAchievements.ContainsKey (achievement.id)) {
							allAchievements [achievement.id].Add (achievement);
						} else {
							dbAchievements = new List<AchievementData> ();
							dbAchievements.Add (achievement);
						
							allAchievements.Add (achievement.id, dbAchievements);
						}
					}

			}

			// Clears the just-connected flag once a response has been processed. Init()
			// runs after the loop, so load listeners fire once per response.
			if (isJustConnected) {
				PreferenceManager.getInstance ().SetJustConnected (false);
			}
			Init ();
		}

		/// <summary>
		/// Rebuilds curAchievements from groups that have at least one unclaimed entry and whose
		/// level requirement is met. The first entry of a group decides minLevel and status.
		/// </summary>
		public void UpdateCurAchievements (CageData cageData)
		{

			if(isDisabled)	//disabled in Config
				return;

			if (!isInitialized) {
				return;
			}

			int curLevel = DataManager.GetInstanse ().userData.level;
		
			// Cleared before anything else, so an empty or null allAchievements leaves no current
			// achievements.
			curAchievements.Clear ();
		
			if (allAchievements != null && allAchievements.Count > 0) {
			
				IEnumerator<long> allAchievementIdEnumerator = allAchievements.Keys.GetEnumerator ();
				List<AchievementData> achievementGroup = null;
			
				/* Individual achievements */
				while (allAchievementIdEnumerator.MoveNext ()) {
				
					achievementGroup = allAchievements [allAchievementIdEnumerator.Current];
					AchievementData achievement = achievementGroup [0];	/* Any achievement will do here */
				
					bool isCompleteAchievement = true;	//set to true by default
					
					for (int i = 0; i < achievementGroup.Count; i++) {
						if (achievementGroup [i].status != AchievementData.STATUS_CLAIMED) {
							isCompleteAchievement = false;
							break;
						}
					}
				
					if (curLevel >= achievement.minLevel && !isCompleteAchievement) {
					
						// An undetermined achievement becomes current once the player's level
						// reaches minLevel.
						if (achievement.status == AchievementData.STATUS_UNDETERMINED) {	//might be achievement for up new level
							achievement.status = AchievementData.STATUS_CURRENT;
						}
						
						curAchievements.Add (achievement.id, achievementGroup);
					}
				}
			}
		
			//update current cage related achievements
			if (cageData != null) {
				UpdateCurrentCageAchievements (cageData);
			} else if (DataManager.GetInstanse () != null && DataManager.GetInstanse ().GetUserCurCage () != null) {
				UpdateCurrentCageAchievements (DataManager.GetInstanse ().GetUserCurCage ());
			} else {
				UpdateCurrentCageAchievements(null);
			}
		}

		private void UpdateCurrentCageAchievements (CageData cageData)
		{
		}

		public void HandleAchievement (int achievementType)
		{
		}

		private void ShowAchievementCompleteDialog (AchievementData achievement)
		{
		}
	
		public void ClaimAchievement ()
		{
		}
	
		/// <summary>
		/// Rebuilds the set lazily when it is empty or when isUpdate is true.
		/// </summary>
		public IDictionary<long, List<AchievementData>> GetCurrentAchievements (bool isUpdate)
		{
			if (curAchievements.Count == 0 || isUpdate) {
				UpdateCurAchievements (null);
			}
		
			return curAchievements;
		}
		
		/// <summary>
		/// The HTTP callback is marshalled onto the main thread. The version is saved only after
		/// Init returns, so if parsing throws, the next start fetches again.
		/// </summary>
		public void AchievementAPIOnSuccess (object response)
		{
			gameScene.RunOnMainThread (new GlobalScene.Runnable(() => {
				Init (response);
				PreferenceManager.getInstance().SetAchievementVersion(DataManager.GetInstanse().userData.configData.achievementVersion);
			}));
		}
	}	/* End of class AchievementManager */
}
