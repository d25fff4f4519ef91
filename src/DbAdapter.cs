/*
 * Keeps goal records in memory, keyed by id, and persists them to a text file with one
 * separator-joined line per goal. The single instance starts a thread-pool timer that rewrites the
 * whole file every 3 seconds, but only when the data has changed. Whichever read method runs first
 * loads the file into the dictionary; later reads just filter that dictionary. Create, update and
 * delete touch only the dictionary and set a dirty flag, so a read method must have run before any
 * of them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Threading;
using System.IO;

using util;
using data;

/**
 * Class is copy of original DbAdapter
 * works with goals data only
 * uses file to store goals data
 * */
public class DbAdapter
{
	/// <summary>
	/// Column-name constants; several tables share the same strings, such as "_id" and "synched".
	/// </summary>
	public static readonly string KEY_THEME_ROW_ID = "_id";
	public static readonly string KEY_THEME_HAS_THEME = "has_theme";
	
	//rows of goals
	public static readonly string KEY_GOALS_ROW_ID = "_id";
	public static readonly string KEY_GOALS_TITLE = "title";
	public static readonly string KEY_GOALS_DESCRIPTION = "description";
	public static readonly string KEY_GOALS_VALUE = "value";
	public static readonly string KEY_GOALS_COUNT = "count";
	public static readonly string KEY_GOALS_TYPE = "type";
	public static readonly string KEY_GOALS_REWARD = "reward";
	public static readonly string KEY_GOALS_IMG_URL = "img_url";
	public static readonly string KEY_GOALS_MAX_LEVEL = "max_level";
	public static readonly string KEY_GOALS_POSITION = "position";
	public static readonly string KEY_GOALS_MIN_LEVEL = "min_level";
	public static readonly string KEY_GOALS_CAGE = "cage";
	public static readonly string KEY_GOALS_HINT = "hint";
	public static readonly string KEY_GOALS_RELEASED = "released";
	public static readonly string KEY_GOALS_STATISTICS = "statistics";
	public static readonly string KEY_GOALS_CUR_COUNT = "cur_count";
	public static readonly string KEY_GOALS_STATUS = "status";
	public static readonly string KEY_GOALS_SYNCED = "synched";
	
	public static readonly string KEY_WALLPAPER_FLAG_ISCHANGED = "ischanged";
	public static readonly string KEY_WALLPAPER_FLAG_ISWALLPAPERSET = "iswallpaperset";
	
	public static readonly string KEY_COLLECTIONS_ROW_ID = "_id";
	public static readonly string KEY_COLLECTIONS_NAME = "name";
	public static readonly string KEY_COLLECTIONS_PRICE = "price";
	public static readonly string KEY_COLLECTIONS_POSITION = "position";
	public static readonly string KEY_COLLECTIONS_MIN_LEVEL = "min_level";
	public static readonly string KEY_COLLECTIONS_MAX_LEVEL = "max_level";
	public static readonly string KEY_COLLECTIONS_REWARD = "reward";
	public static readonly string KEY_COLLECTIONS_IMG_URL = "img_url";
	public static readonly string KEY_COLLECTIONS_RELEASED = "released";
	public static readonly string KEY_COLLECTIONS_CLAIMED_COUNT = "claimed_count";
	public static readonly string KEY_COLLECTIONS_SYNCED = "synched";
	
	public static readonly string KEY_COLLECTION_ITEMS_ROW_ID = "_id";
	public static readonly string KEY_COLLECTION_ITEMS_NAME = "name";
	public static readonly string KEY_COLLECTION_ITEMS_PRICE = "price";
	public static readonly string KEY_COLLECTION_ITEMS_COLLECTION_ID = "collection_id";
	public static readonly string KEY_COLLECTION_ITEMS_IMG_URL = "img_url";
	public static readonly string KEY_COLLECTION_ITEMS_RELEASED = "released";
	public static readonly string KEY_COLLECTION_ITEMS_COUNT = "count";
	public static readonly string KEY_COLLECTION_ITEMS_MAX_COUNT = "max_count";
	public static readonly string KEY_COLLECTION_ITEMS_SYNCED = "synched";
	public static readonly string KEY_COLLECTION_ITEMS_POSITION = "position";
	public static readonly string KEY_COLLECTION_ITEMS_PROBABILITY = "probability";
	
	
	public static readonly string KEY_ROULETTE_GOODS_ROW_ID = "_id";
	public static readonly string KEY_ROULETTE_GOODS_GOOD_ID = "good_id";
	public static readonly string KEY_ROULETTE_GOODS_TYPE = "type";	
	public static readonly string KEY_ROULETTE_GOODS_COUNT = "count";
	public static readonly string KEY_ROULETTE_GOODS_PROBABILITY = "probability";
	public static readonly string KEY_ROULETTE_GOODS_SYNCED = "synched";
	
	public static readonly string KEY_UNLOCKED_GOODS_ROW_ID = "_id";
	public static readonly string KEY_UNLOCKED_GOODS_GOOD_ID = "good_id";
	public static readonly string KEY_UNLOCKED_GOODS_TYPE = "type";

	public static readonly string KEY_NOTIFICATIONS_ROWID = "_id";
	public static readonly string KEY_NOTIFICATIONS_NAME = "name";
	public static readonly string KEY_NOTIFICATIONS_MESSAGE = "message";

	public static readonly string KEY_TAKENCANDY_OWNER_ID = "vase_owner_id";
	public static readonly string KEY_TAKENCANDY_DATE_TAKEN = "date_taken";
	
	public static readonly string KEY_CHRISTMASTOY_OWNER_ID = "bag_owner_id";
	public static readonly string KEY_CHRISTMASTOY_DATE_TAKEN = "date_taken";

	public static readonly string KEY_SENTGIFTS_ROWID = "_id";
	public static readonly string KEY_SENTGIFTS_RECEIVER_ID = "receiver_id";
	public static readonly string KEY_SENTGIFTS_DATE_SENT = "date_sent";
	
	public static readonly string KEY_SENTEASTEREGGS_RECEIVER_ID = "receiver_id";
	public static readonly string KEY_SENTEASTEREGGS_DATE_SENT = "date_sent";
	
	
	/// <summary>
	/// Only the goals table script uses "if not exists".
	/// </summary>
	private static readonly string CREATE_GOALS = "create table if not exists goals (_id integer primary key, " +
		"title text, " +  
		"description text, " +  
		"value integer, " +
		"count integer not null, " +
		"type integer not null, " +  
		"reward text not null, " +  
		"img_url text, " +
		"max_level integer not null, " +  
		"position integer not null, " +  
		"min_level integer not null, " +  
		"cage integer, " +  
		"hint text, " +
		"released integer, " +
		"statistics text, " +
		"cur_count integer default 0, " +
		"status integer, " +
		"synched integer default 0);";
	
	private static readonly string CREATE_COLLECTIONS = "create table collection (" +
		"_id integer primary key, " +
		"name text, " +
		"price integer, " +
		"reward text not null, " +
		"img_url text," +
		"released integer, " +
		"claimed_count integer default 0, " +
		"position integer, " +
		"min_level integer not null, " +
		"max_level integer not null, " +
		"synched integer default 0);";
	
	private static readonly string CREATE_COLLECTION_ITEMS = "create table collection_item (" +
		"_id integer primary key, " +
		"name text, " +
		"price integer, " +
		"collection_id integer not null, " +
		"img_url text," +
		"released integer, " +
		"count integer default 0, " +
		"max_count integer, " +
		"position integer, " +
		"probability integer, " +
		"synched integer default 0);";
	
	private static readonly string CREATE_NOTIFICATIONS = "create table notification (" +
		"_id integer primary key, " +
		"name text, " +
		"message text);";

	private static readonly string CREATE_SENT_GIFTS = "create table sent_gift (" +
		"_id integer primary key, " +
		"receiver_id text, " +
		"date_sent integer);";
	
	private static readonly string CREATE_SENT_EASTER_EGGS = "create table sent_easter_eggs (" +
		"receiver_id text primary key, " +
		"date_sent integer);";
	
	private static readonly string CREATE_UNLOCKED_GOODS = "create table unlocked_good (" +
		"_id integer primary key, " +
		"good_id integer, " +
		"type text);";
	
	private static readonly string CREATE_ROULETTE_GOODS = "create table roulette_good (" +
		"_id integer primary key, " +
		"good_id integer, " +
		"type text, " +
		"probability integer, " +
		"count integer, " +
		"synched integer default 0);";

	private static readonly string CREATE_TAKEN_CANDY = "create table taken_candy (" +
		"vase_owner_id text primary key, " +
		"date_taken integer);";
	
	private static readonly string CREATE_CHRISTMAS_TOY = "create table christmas_toy (" +
		"bag_owner_id text primary key, " +
		"date_taken integer);";
	

	private static readonly string DATABASE_NAME = "data";
	
	private static readonly string TABLE_GOALS = "goals";
	private static readonly string TABLE_COLLECTIONS = "collection";
	private static readonly string TABLE_COLLECTION_ITEMS = "collection_item";
	private static readonly string TABLE_WALLPAPER = "wallpaper";
	private static readonly string TABLE_SENT_GIFTS = "sent_gift";
	private static readonly string TABLE_SENT_EASTER_EGGS = "sent_easter_eggs";
	private static readonly string TABLE_UNLOCKED_GOODS = "unlocked_good";
	private static readonly string TABLE_ROULETTE_GOOD = "roulette_good";
	private static readonly string TABLE_TAKEN_CANDY = "taken_candy";
	private static readonly string TABLE_TAKEN_TOY = "christmas_toy";
	
	private static readonly string TABLE_NOTIFICATIONS = "notification";

	/// <summary>
	/// Built from the wallpaper key constants, so those names and this script stay in step.
	/// </summary>
	private static readonly string CREATE_WALLPAPER = "create table " + TABLE_WALLPAPER + " (" +
		KEY_WALLPAPER_FLAG_ISCHANGED + " integer, " +    
		KEY_WALLPAPER_FLAG_ISWALLPAPERSET + " integer);";
	
	
	private static int DATABASE_VERSION = 15;
	
	private bool isInitialized = false;
	
	private string connection;
	
	private static DbAdapter instance;

	/// <summary>
	/// Stays null until the first read method loads the file; CreateOrUpdateGoal and DeleteGoal
	/// throw until then.
	/// </summary>
	private IDictionary<long, GoalData> goalsToWrite;

	/// <summary>
	/// Both the first delay and the period of the save timer.
	/// </summary>
	private static readonly long SAVE_FILE_TIME_MILLISECONDS = 3000L;
	
	/// <summary>
	/// Given to GoalData both when turning a goal into a line and when parsing it back.
	/// </summary>
	private static readonly string GOAL_DATA_SEPARATOR = "@@@";
	
	/// <summary>
	/// Set by every create, update or delete; cleared when a save starts or the goals are cleared.
	/// </summary>
	private bool dataChanged = false;
	
	/// <summary>
	/// Makes a tick skip while a previous save is still writing, since System.Threading.Timer
	/// callbacks can overlap on pool threads.
	/// </summary>
	private bool isSaving = false;
	
	private readonly object goalsLock = new object();
	
	/// <summary>
	/// Kept in a field because an unreferenced System.Threading.Timer can be garbage-collected and
	/// stop firing.
	/// </summary>
	private System.Threading.Timer timer;

	private DbAdapter ()
	{	
		Start();
	}

	/// <summary>
	/// Lazy singleton: the first call builds the adapter, which creates the folder and starts the
	/// save timer.
	/// </summary>
	public static DbAdapter GetInstance ()
	{
		if(instance == null){
			instance = new DbAdapter();
		}
		return instance;
	}
	
	/// <summary>
	/// Makes sure the goal folder exists before any save, then schedules SaveFile after 3000 ms and
	/// every 3000 ms after that.
	/// </summary>
	public void Start(){
		if (!Directory.Exists(Constants.GOAL_DATA_PATH)){
			Directory.CreateDirectory(Constants.GOAL_DATA_PATH);
		}
		
		timer = new System.Threading.Timer(SaveFile, null, SAVE_FILE_TIME_MILLISECONDS, SAVE_FILE_TIME_MILLISECONDS);
	}
	
	/*
	 * save data to file
	 * */
	private void SaveFile(object state){
		// Runs on a timer thread. The lines are built under goalsLock so the dictionary is not
		// enumerated mid-change, while the file write itself happens outside the lock.
		if (dataChanged && !isSaving){
			isSaving = true;
			
			IList<string> goalsDataLines = new List<string>();
			lock (goalsLock){
			// The flag is cleared before the lines are built, so a change made during the write
			// is saved on a later tick.
			dataChanged = false;
			foreach (long key in goalsToWrite.Keys){
				GoalData goals = goalsToWrite[key];
				goalsDataLines.Add(goals.ConvertDataToString(GOAL_DATA_SEPARATOR));
			}
			}
			
			// Rewrites the whole file, with lines in dictionary enumeration order.
			Util.WriteLinesToFile(Constants.GOAL_DATA_FILE_PATH, goalsDataLines);
			
			isSaving = false;
		}
	}

    public void CreateTables(){}

	private void OpenDB(){}

	/// <summary>
	/// Inserts or replaces the entry by data.Id, so two calls with id 7 leave a single entry. The
	/// caller's own id is returned.
	/// </summary>
	public long CreateOrUpdateGoal (GoalData data)
	{
		lock (goalsLock){
		if (goalsToWrite.ContainsKey(data.Id)){
			goalsToWrite[data.Id] = data;
			
		}else{
			goalsToWrite.Add(data.Id, data);
		}
		}
		
		dataChanged = true;
		
		return data.Id;
	}
	
	/// <summary>
	/// Always returns true. Dictionary.Remove does nothing for an absent id, but the data is still
	/// marked dirty and rewritten.
	/// </summary>
	public bool DeleteGoal (long id)
	{
		lock (goalsLock){
			goalsToWrite.Remove(id);
		}
		
		dataChanged = true;
		
		return true;
	}
	
	/*
	 * load all active goals from file
	 * */
	public List<GoalData> getAllActiveGoals ()
	{
		List<GoalData> mCursor = null;
		/*
		 * if this is first goal data request during this session then load saved data otherwise init
		 * */
		if (goalsToWrite == null){
			goalsToWrite = new Dictionary<long, GoalData>();
			
			IList<string> goalsDataLines = Util.ReadLinesFromFile(Constants.GOAL_DATA_FILE_PATH);
			for (int i=0; i<goalsDataLines.Count; i++){
				if (mCursor == null){
					mCursor = new List<GoalData>();
				}
				
				int userLevel = DataManager.GetInstanse().userData.level;
				GoalData goal = new GoalData(goalsDataLines[i], GOAL_DATA_SEPARATOR);
				goalsToWrite.Add(goal.Id, goal);
				
				if (goal.MinLevel <= userLevel && (!goal.Status.Equals(GoalData.STATUS_CLAIMED)))
					mCursor.Add(goal);
			}
			
		}else{
			foreach (long key in goalsToWrite.Keys){
				if (mCursor == null){
					mCursor = new List<GoalData>();
				}
				
				GoalData goal = goalsToWrite[key];
				
				int userLevel = DataManager.GetInstanse().userData.level;
				if (goal.MinLevel <= userLevel && (!goal.Status.Equals(GoalData.STATUS_CLAIMED))){
					mCursor.Add(goal);
				}
			}
		}
		
		return mCursor;
	}
	
	/*
	 * load not synched claimed goals from file
	 * */
	public List<GoalData> getNotSynchedClaimedGoals ()
	{
		List<GoalData> mCursor = null;
		/*
		 * if this is first goal data request during this session then load saved data otherwise init
		 * */
		if (goalsToWrite == null){
			goalsToWrite = new Dictionary<long, GoalData>();
			
			IList<string> goalsDataLines = Util.ReadLinesFromFile(Constants.GOAL_DATA_FILE_PATH);
			for (int i=0; i<goalsDataLines.Count; i++){
				if (mCursor == null){
					mCursor = new List<GoalData>();
				}
				GoalData goal = new GoalData(goalsDataLines[i], GOAL_DATA_SEPARATOR);
				goalsToWrite.Add(goal.Id, goal);
				
				if (goal.Status.Equals(GoalData.STATUS_CLAIMED) 
				    	&& goal.Synced == 0){
					mCursor.Add(goal);
				}
			}
			
		}else{
			foreach (long key in goalsToWrite.Keys){
				if (mCursor == null){
					mCursor = new List<GoalData>();
				}
				
				GoalData goal = goalsToWrite[key];
				if (goal.Status.Equals(GoalData.STATUS_CLAIMED) 
				    	&& goal.Synced == 0){
					mCursor.Add(goal);
				}
			}
		}
		
		return mCursor;
	}
	
	/*
	 * load all goals data from file
	 * */
	public List<GoalData> GetAllGoals ()
	{
		List<GoalData> mCursor = null;
		/*
		 * if this is first goal data request during this session then load saved data otherwise init
		 * */
		if (goalsToWrite == null){
			// The same loading branch appears in all three read methods; whichever runs first
			// fills the dictionary for the rest of the session.
			goalsToWrite = new Dictionary<long, GoalData>();
			
			IList<string> goalsDataLines = Util.ReadLinesFromFile(Constants.GOAL_DATA_FILE_PATH);
			for (int i=0; i<goalsDataLines.Count; i++){
				if (mCursor == null){
					mCursor = new List<GoalData>();
				}
				GoalData goal = new GoalData(goalsDataLines[i], GOAL_DATA_SEPARATOR);
				goalsToWrite.Add(goal.Id, goal);
				
				mCursor.Add(goal);
			}
			
		}else{
			foreach (long key in goalsToWrite.Keys){
				if (mCursor == null){
					mCursor = new List<GoalData>();
				}
				GoalData goal = goalsToWrite[key];
				mCursor.Add(goal);
			}
		}
		
		return mCursor;
	}

	/*
	 * delete goal data file
	 * */
	public void ClearGoals (){
		// This recursively deletes everything under GOAL_DATA_PATH, not just the goals file. The
		// in-memory goals are cleared too, and the empty folder is made again.
		lock (goalsLock){
			Directory.Delete(Constants.GOAL_DATA_PATH, true);
			if (goalsToWrite != null){
				goalsToWrite.Clear();
			}
			// Clearing the flag stops the next tick from writing the emptied dictionary back as an
			// empty file.
			dataChanged = false;
		}
		// Recreated so later saves have a folder to write into. Directory.Delete above throws if
		// the folder is already gone.
		Directory.CreateDirectory(Constants.GOAL_DATA_PATH);
	}
}
