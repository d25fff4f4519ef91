/*
 * Keeps achievement records in a dictionary keyed by id and writes them to a data file from a
 * background timer. The cache is filled from the file, one record per line, by whichever Get
 * method runs first. Create, update and delete calls change the dictionary and set a dirty flag
 * under a shared lock. Every three seconds SaveFile copies the records to strings under that lock
 * and writes the file outside it. The Get methods return per-id groupings, filtered by the user's
 * level and claim status, or the records still to be synced.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using data;
using util;
using UnityEngine;

public class AchievementDbAdapter {
    /// <summary>
    /// Used as both the first delay and the repeat period of the save timer, in milliseconds.
    /// </summary>
    private static readonly long SAVE_FILE_TIME_MILLISECONDS = 3000; 
    /// <summary>
    /// Separator passed to AchievementData when it joins fields into one file line and when it
    /// splits that line back.
    /// </summary>
    private static readonly string ACHIEVEMENT_DATA_SEPARATOR = "@@@";

	private static AchievementDbAdapter instance;
    private System.Threading.Timer timer;
    /// <summary>
    /// Null until a Get method or ClearAchievments fills it, so create and delete calls must come
    /// after one of those.
    /// </summary>
    private IDictionary<long, AchievementData> achievmentsToWrite;
    private bool dataChanged = false;
    private bool isSaving = false;
    private readonly object dataLock = new object();

    /// <summary>
    /// Start runs at construction, so the directory and the save timer exist as soon as the first
    /// GetInstance call returns.
    /// </summary>
    private AchievementDbAdapter() {
        Start();
    }

	public static AchievementDbAdapter GetInstance() {
		if (instance == null) {
			instance = new AchievementDbAdapter();
		}
		return instance;
	}

    public void Start() {
        if( !Directory.Exists(Constants.ACHIEVEMENT_DATA_PATH) )
        {
            Directory.CreateDirectory(Constants.ACHIEVEMENT_DATA_PATH);
        }
        // Passes the long overload its first delay and repeat period, so SaveFile runs on a
        // thread-pool thread about every 3000 ms.
        timer = new System.Threading.Timer(SaveFile, null, SAVE_FILE_TIME_MILLISECONDS, SAVE_FILE_TIME_MILLISECONDS);
    }
    
    /// <summary>
    /// Timer callback: snapshots the records under the lock, then does the slow file write outside
    /// it so other callers are not blocked during I/O.
    /// </summary>
    private void SaveFile(object state) {
        IList<string> achievementsListStrings = new List<string>();
        lock (dataLock) {
            // Skips a tick when nothing has changed, or when an earlier tick is still writing and
            // its callbacks overlap.
            if (!dataChanged || isSaving) {
                return;
            }
            isSaving = true;

            IEnumerator<long> keys = achievmentsToWrite.Keys.GetEnumerator();
            while (keys.MoveNext()) {
                long key = keys.Current;
                AchievementData s = achievmentsToWrite[key];
                achievementsListStrings.Add(s.ConvertDataToString(ACHIEVEMENT_DATA_SEPARATOR));
            }

            // Cleared before the write, so a change made during the write sets it again and is
            // saved on the next tick.
            dataChanged = false;
        }
        try {
            Util.WriteLinesToFile(Constants.ACHIEVEMENT_DATA_FILE_PATH, achievementsListStrings);
        }
        catch (Exception e) {
            lock (dataLock) {
                // Marks the data dirty again so the next tick retries the whole write.
                dataChanged = true;
            }
            Debug.LogException(e);
        }
        finally {
            lock (dataLock) {
                isSaving = false;
            }
        }
    }

    /// <summary>
    /// Replaces any record with the same id, or adds a new one, then marks the data for the next
    /// save; the return value is just the id passed in.
    /// </summary>
    public long CreateOrUpdateAchievement(AchievementData data) {
        lock (dataLock) {
		if (achievmentsToWrite.ContainsKey(data.id)) {
			achievmentsToWrite[data.id] = data;
        }
        else {
            achievmentsToWrite.Add(data.id, data);
        }
        dataChanged = true;
        }
        return data.id;
    }

    public bool DeleteGoal(long id) {
        // When we are deleting goal we need to update achievment data, since user might currently have progress in this achievments
        lock (dataLock) {
		achievmentsToWrite.Remove(id);

        dataChanged = true;
        }

        return true;
    }

    /// <summary>
    /// Groups records by id, keeping only those whose minLevel is at or below the user's level and
    /// whose status is not claimed. On the first call it also loads the file into the cache. It
    /// returns null, not an empty dictionary, when there are no records at all.
    /// </summary>
    public IDictionary<long, List<AchievementData>> GetAllActiveAchievements() {
		IDictionary<long, List<AchievementData>> achievements = null;
		List<AchievementData> previousAchivementsList = null;
		if (achievmentsToWrite == null) {
            achievmentsToWrite = new Dictionary<long, AchievementData>();
            IList<string> achievementDataStringsList = Util.ReadLinesFromFile(Constants.ACHIEVEMENT_DATA_FILE_PATH);

            for (int i = 0; i < achievementDataStringsList.Count; i++) {
                int userLevel = DataManager.GetInstanse().userData.level;
                if (achievements == null) {
                    achievements = new Dictionary<long, List<AchievementData>>();
                }
                AchievementData data = new AchievementData(achievementDataStringsList[i], ACHIEVEMENT_DATA_SEPARATOR );
                // Every list holds one record, because a repeated id in the file makes
                // achievmentsToWrite.Add throw before a second record could join a list.
                if(!achievements.ContainsKey(data.id) && data.minLevel <= userLevel) {
                    if( !data.status.Equals(AchievementData.STATUS_CLAIMED)) {
                        previousAchivementsList = new List<AchievementData>();
                        achievements.Add(data.id, previousAchivementsList);
                    }
                }
                achievmentsToWrite.Add(data.id, data);
                if (data.minLevel <= userLevel) {
                    if( !data.status.Equals(AchievementData.STATUS_CLAIMED)) {
                        previousAchivementsList.Add(data);
                    }
                }
            }
        }
        else {
            // Cache already loaded: the same filter runs over the cached records, whose keys are
            // unique, so each list again holds one record.
            IEnumerator<long> keys = achievmentsToWrite.Keys.GetEnumerator();
            while (keys.MoveNext()) {
				if (achievements == null) {
                    achievements = new Dictionary<long, List<AchievementData>>();
                }
                AchievementData data = achievmentsToWrite[keys.Current];
                int userLevel = DataManager.GetInstanse().userData.level;
                if(!achievements.ContainsKey(data.id) && data.minLevel <= userLevel) {
                    if( !data.status.Equals(AchievementData.STATUS_CLAIMED)) {
                        previousAchivementsList = new List<AchievementData>();
                        achievements.Add(data.id, previousAchivementsList);
                    }
                }
                if (data.minLevel <= userLevel) {
                    if( !data.status.Equals(AchievementData.STATUS_CLAIMED)) {
                        previousAchivementsList.Add(data);
                    }
                }
            }
        }
        return achievements;
    }

    /// <summary>
    /// Same grouping as GetAllActiveAchievements but with no level or status filter, loading the
    /// file on the first call and returning null when there are no records.
    /// </summary>
    public IDictionary<long, List<AchievementData>> GetAllAchievements() {
        IDictionary<long, List<AchievementData>> achievements = null;
        List<AchievementData> previousAchivementsList = null;
        if (achievmentsToWrite == null) {
            achievmentsToWrite = new Dictionary<long, AchievementData>();
            IList<string> pendingAchievementDataStringsList = Util.ReadLinesFromFile(Constants.ACHIEVEMENT_DATA_FILE_PATH);

            for (int i = 0; i < pendingAchievementDataStringsList.Count; i++) {
                if (achievements == null) {
                    achievements = new Dictionary<long, List<AchievementData>>();
                }
                AchievementData pendingdata = new AchievementData( pendingAchievementDataStringsList[i], ACHIEVEMENT_DATA_SEPARATOR );
                if(!achievements.ContainsKey(pendingdata.id)) {
                    previousAchivementsList = new List<AchievementData>();
                    achievements.Add(pendingdata.id, previousAchivementsList);
                }
                achievmentsToWrite.Add(pendingdata.id, pendingdata);
                previousAchivementsList.Add(pendingdata);
            }
        }
        else {
            IEnumerator<long> keys = achievmentsToWrite.Keys.GetEnumerator();
            while (keys.MoveNext()) {
				if (achievements == null) {
                    achievements = new Dictionary<long, List<AchievementData>>();
                }
                AchievementData data = achievmentsToWrite[keys.Current];
                if(!achievements.ContainsKey(data.id)) {
                    previousAchivementsList = new List<AchievementData>();
                    achievements.Add(data.id, previousAchivementsList);
                }
                previousAchivementsList.Add(data);
            }
        }
        return achievements;
    }

    /// <summary>
    /// Collects claimed records whose synced flag is 0. It returns null when there are no records,
    /// and otherwise a list that may be empty.
    /// </summary>
    public List<AchievementData> getNotSynchedClaimedAchievements() {
        List<AchievementData> notSyched = null;
        if (achievmentsToWrite == null) {
            achievmentsToWrite = new Dictionary<long, AchievementData>();
            IList<string> pendingAchievementDataStringsList = Util.ReadLinesFromFile(Constants.ACHIEVEMENT_DATA_FILE_PATH);
            for (int i = 0; i < pendingAchievementDataStringsList.Count; i++) {
                if (notSyched == null) {
                    notSyched = new List<AchievementData>();
                }
                AchievementData pendingdata = new AchievementData( pendingAchievementDataStringsList[i], ACHIEVEMENT_DATA_SEPARATOR );
                achievmentsToWrite.Add(pendingdata.id, pendingdata);
                if(pendingdata.status.Equals(AchievementData.STATUS_CLAIMED) && pendingdata.synced == 0) {
                    notSyched.Add(pendingdata);
                }
            }
        }
        else {
            IEnumerator<long> keys = achievmentsToWrite.Keys.GetEnumerator();
            while (keys.MoveNext()) {
                if (notSyched == null) {
                    notSyched = new List<AchievementData>();
                }
                AchievementData data = achievmentsToWrite[keys.Current];
                if(data.status.Equals(AchievementData.STATUS_CLAIMED) && data.synced == 0) {
                    notSyched.Add(data);
                }
            }
        }
        return notSyched;
    }

	public void ClearAchievments() {
        // Deletes the directory with the data file, recreates it empty and clears the in-memory cache.
        lock (dataLock) {
            Directory.Delete(Constants.ACHIEVEMENT_DATA_PATH, true);
            Directory.CreateDirectory(Constants.ACHIEVEMENT_DATA_PATH);
            achievmentsToWrite = new Dictionary<long, AchievementData>();
            dataChanged = false;
        }
	}
}
