using UnityEngine;

namespace manager
{
    /// <summary>
    /// Thin wrapper over PlayerPrefs. Each getter's default value decides what a fresh install
    /// reports, so changing a default changes behaviour for players who have never stored that key.
    /// </summary>
    public class PreferenceManager
    {
        /// <summary>
        /// The pref data.
        /// </summary>
        public static readonly string prefData = "data";
        public static readonly string ID = "userId";
        public static readonly string SHOW_TOO_MANY_BIRD_TYPES_BREED_DIALOG = "show.too.many.bird.types.breed.dialog";
        public static readonly string PREFERENCE_SHOP_ITEMS_VERSION = "preference.shop.items.version";
        public static readonly string PREFERENCE_GOAL_VERSION = "preference.goal.version";
        public static readonly string PREFERENCE_ACHIEVEMENT_VERSION = "preference.achievement.version";
        public static readonly string PREFERENCE_JAST_CONNECTED = "preference.just.connected";
        public static readonly string PREFERENCE_USER_ID = "preference.user.id";
        public static readonly string PREFERENCE_TUTORIAL_PASSED = "preference.tutorial.passed";
        /// <summary>
        /// The stored key string differs from the constant's name; renaming the string would orphan
        /// values already saved on devices.
        /// </summary>
        public static readonly string PREFERENCE_BIRDLAND_USER_ID = "preference.fishadventureseasons.user.id";
        public static readonly string PREFERENCE_HAS_NAME = "preference.has.name";
        public static readonly string PREFERENCE_SHOW_GOOGLE_PLUS_RESTORE_DIALOG = "preference.show.google.plus.restore.dialog";
        public static readonly string PREFERENCE_SHOW_GOOGLE_PLUS_CONNECT_DIALOG = "preference.show.google.plus.connect.dialog";
        public static readonly string PREFERENCE_UNLOCKED_GOODS_SYNCHED = "preference.unlocked.connected";
        public static readonly string PREFERENCE_MUSIC = "preference.music";
        public static readonly string PREFERENCE_SOUND = "preference.sound";
        public static readonly string PREFERENCE_LAST_PLAY_TIME = "preference.last.play.time";
        public static readonly string PREFERENCE_PLAY_START_TIME = "preference.play.start.time";
        public static readonly string PREFERENCE_INTERSTATIAL_AD_COUNT = "preference.interstatial.ad.count";
        public static readonly string PREFERENCE_INTERSTATIAL_AD_SERVED = "preference.interstatial.ad.served";
        public static readonly string PREFERENCE_COINS = "preference.coins";
        public static readonly string PREFERENCE_FEATHER = "preference.feather";
        public static readonly string PREFERENCE_EXPERIENCE = "preference.experience";
        public static readonly string PREFERENCE_FIRST_BREED_SPIN = "preference.first.spin";
        public static readonly string PREFERENCE_NOTIFICATION_ENABLED = "preference.notification.enabled";
        public static readonly string PREFERENCE_LAST_NEWS_DATE = "preference.last.news.date";
        public static readonly string PREFERENCE_VISITED_FRIEND = "preference.visited.friend";
        public static readonly string PREFERENCE_REMOVED_FRIENDS = "preference.removed.friend";
        public static readonly string PREFERENCE_LAST_REMOVED_TIME = "preference.removed.time";
        public static readonly string PREFERENCE_VIDEO_JSON = "preference.video.json";
        /// <summary>
        /// These fields keep the last value written by the toggle methods, as 1 for on and 0 for
        /// off.
        /// </summary>
        public int isPlaySound;
        public int isPlayMusic;

        /// <summary>
        /// The instance.
        /// </summary>

        private static PreferenceManager instance;

        #region singleton part

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <returns>The instance.</returns>
        public static PreferenceManager getInstance()
        {
            // Lazily creates the instance; ClearInstance resets it so the next call builds a fresh
            // one.
            if (instance == null)
            {
                instance = new PreferenceManager();
            }

            return instance;
        }

        public static void ClearInstance()
        {
            instance = null;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PreferenceManager()
        {
        }

        #endregion

        #region music and sound part

        /// <summary>
        /// Toggles the music.
        /// </summary>
        /// <param name="music">Music.</param>

        public void ToggleMusic(AudioSource music)
        {
            if (music == null)
            {
                return;
            }
            // This value is overwritten straight away by the toggle below, so the AudioSource's
            // playing state has no effect.
            isPlayMusic = (music.isPlaying == true) ? 1 : 0;
			
            // Inverts the stored setting. An unset key reads as 0, so the first toggle on a fresh
            // install turns music on.
            if (GetMusic() != 1)
            {
                isPlayMusic = 1;
            }
            else
            {
                isPlayMusic = 0;
            }

            // The SoundManager receives the new on/off value, and the mute state is then applied
            // from the value just saved.
            SoundManager.getInstance().muteMuisc = isPlayMusic;
            PlayerPrefs.SetInt(PREFERENCE_MUSIC, isPlayMusic);
            if (GetMusic() == 1)
            {
                music.mute = false;
            }
            else
            {
                music.mute = true;
            }
        }

        /// <summary>
        /// Toggles the sound.
        /// </summary>

        public void ToggleSound()
        {
            // Inverts the stored setting; an unset key reads as 0, so the first toggle turns sound
            // on.
            if (GetSound() != 1)
            {
                isPlaySound = 1;
            }
            else
            {
                isPlaySound = 0;
            }

            SoundManager.getInstance().muteSound = isPlaySound;
            PlayerPrefs.SetInt(PREFERENCE_SOUND, isPlaySound);

            // Reads back the value just written, so the mute or unmute call always matches what
            // was stored.
            if (GetSound() != 1)
            {
                SoundManager.getInstance().MuteSounds();
            }
            else
            {
                SoundManager.getInstance().UnMuteSounds();
            }
        }

        public int GetMusic()
        {
            // With no default given, an unset key reads as 0, which means off.
            return PlayerPrefs.GetInt(PREFERENCE_MUSIC);
        }

        public void SetMusic(int val)
        {
            PlayerPrefs.SetInt(PREFERENCE_MUSIC, val);
        }

        /// <summary>
        /// Gets the sound.
        /// </summary>
        /// <returns>The sound.</returns>

        public int GetSound()
        {
            return PlayerPrefs.GetInt(PREFERENCE_SOUND);
        }

        public void SetVisitedFriend(string id, string val)
        {
            // The friend id is appended straight onto the prefix with no separator, so each friend
            // gets its own key.
            PlayerPrefs.SetString(PREFERENCE_VISITED_FRIEND + id, val);
        }

        public string GetVisitedFriend(string id)
        {
            return PlayerPrefs.GetString(PREFERENCE_VISITED_FRIEND + id, string.Empty);
        }

        /// <summary>
        /// Sets the sound.
        /// </summary>
        /// <param name="val">Value.</param>

        public void SetSound(int val)
        {
            PlayerPrefs.SetInt(PREFERENCE_SOUND, val);
        }

        #endregion

        #region initial status dialog part

        public static void SetUserId(string userId)
        {
            PlayerPrefs.SetString(ID, userId);
        }

        public static string GetUserID()
        {
            return PlayerPrefs.GetString(ID);
        }

        public static bool CheckUserId()
        {
            // An empty stored id counts the same as no id.
            return PlayerPrefs.GetString(ID, string.Empty) != string.Empty;
        }

        public int IsShowTooManyTypeBirdBreedDialog()
        {
            // An unset key reads as 1, so the dialog is shown until something stores a different
            // value.
            return PlayerPrefs.GetInt(SHOW_TOO_MANY_BIRD_TYPES_BREED_DIALOG, 1);
        }

        public void SetShowTooManyTypeBirdBreedDialog(int val)
        {
            PlayerPrefs.SetInt(SHOW_TOO_MANY_BIRD_TYPES_BREED_DIALOG, val);
        }
        #endregion

        #region score part

        /// <summary>
        /// Sets the score.
        /// </summary>
        /// <param name="value">Value.</param>

        public void SetScore(int value)
        {
            PlayerPrefs.SetInt(prefData, value);
        }

        /// <summary>
        /// Gets the score.
        /// </summary>
        /// <returns>The score.</returns>

        public int GetScore()
        {
            return PlayerPrefs.GetInt(prefData);
        }

        #endregion

        #region data synchro part

        /// <summary>
        /// Deletes all data.
        /// </summary>

        public void DeleteAll()
        {
            PlayerPrefs.DeleteAll();
        }

        public bool isUnlockedGoodSynched()
        {
            // Always returns false, whatever PREFERENCE_UNLOCKED_GOODS_SYNCHED holds.
            return false;
        }

        public bool isRouletteGoodsSynched()
        {
            return false;
        }

        /// <summary>
        /// Gets the shop items version.
        /// </summary>
        /// <returns>The shop items version.</returns>

        public int GetShopItemsVersion()
        {
            // -1 means no version has been stored yet, and it is lower than any real version.
            return PlayerPrefs.GetInt(PREFERENCE_SHOP_ITEMS_VERSION, -1);
        }

        /// <summary>
        /// Sets the shop items version.
        /// </summary>
        /// <param name="value">Value.</param>

        public void SetShopItemsVersion(int value)
        {
            PlayerPrefs.SetInt(PREFERENCE_SHOP_ITEMS_VERSION, value);
        }

        /// <summary>
        /// Sets the belvorix user id.
        /// </summary>
        /// <param name="val">Value.</param>

        public void SetBelvorixUserId(string val)
        {
            PlayerPrefs.SetString(PREFERENCE_USER_ID, val);
        }

        /// <summary>
        /// Gets the belvorix user id.
        /// </summary>
        /// <returns>The belvorix user id.</returns>

        public string GetBelvorixUserId()
        {
            return PlayerPrefs.GetString(PREFERENCE_USER_ID, "-1");
        }


        /// <summary>
        /// Gets the goal version.
        /// </summary>
        /// <returns>The goal version.</returns>

        public int GetGoalVersion()
        {
            return PlayerPrefs.GetInt(PREFERENCE_GOAL_VERSION, -1);
        }

        /// <summary>
        /// Sets the goal version.
        /// </summary>
        /// <param name="value">Value.</param>

        public void SetGoalVersion(int value)
        {
            PlayerPrefs.SetInt(PREFERENCE_GOAL_VERSION, value);
        }

        /// <summary>
        /// Gets the removed friends count.
        /// </summary>
        /// <returns>The removed friends count.</returns>

        public int GetRemovedFriendsCount()
        {
            return PlayerPrefs.GetInt(PREFERENCE_REMOVED_FRIENDS, 0);
        }

        /// <summary>
        /// Sets the removed friends count.
        /// </summary>
        /// <param name="val">Value.</param>

        public void SetRemovedFriendsCount(int val)
        {
            PlayerPrefs.SetInt(PREFERENCE_REMOVED_FRIENDS, val);
        }


        /// <summary>
        /// Gets the last removed time.
        /// </summary>
        /// <returns>The last removed time.</returns>

        public long GetLastRemovedTime()
        {
            // Times are stored as strings because PlayerPrefs has no long type. long.Parse throws
            // if the stored text is not a number.
            return long.Parse(PlayerPrefs.GetString(PREFERENCE_LAST_REMOVED_TIME, "0"));
        }

        /// <summary>
        /// Sets the last removed time.
        /// </summary>
        /// <param name="val">Value.</param>

        public void SetLastRemovedTime(long val)
        {
            PlayerPrefs.SetString(PREFERENCE_LAST_REMOVED_TIME, val.ToString());
        }

        /// <summary>
        /// Gets the achievement version.
        /// </summary>
        /// <returns>The achievement version.</returns>

        public int GetAchievementVersion()
        {
            return PlayerPrefs.GetInt(PREFERENCE_ACHIEVEMENT_VERSION, -1);
        }

        /// <summary>
        /// Sets the achievement version.
        /// </summary>
        /// <param name="value">Value.</param>

        public void SetAchievementVersion(int value)
        {
            PlayerPrefs.SetInt(PREFERENCE_ACHIEVEMENT_VERSION, value);
        }

        /// <summary>
        /// Gets the free breed spin count.
        /// </summary>
        /// <returns>The free breed spin count.</returns>

        public int getFreeBreedSpinCount()
        {
            // An unset key reads as 1, so a fresh install starts with one free spin.
            return PlayerPrefs.GetInt(PREFERENCE_FIRST_BREED_SPIN, 1);
        }

        /// <summary>
        /// Sets the free breed spin count.
        /// </summary>

        public void SetFreetBreedSpeenCount(int value)
        {
            PlayerPrefs.SetInt(PREFERENCE_FIRST_BREED_SPIN, value);
        }

        /// <summary>
        /// Determines whether this instance is just connected.
        /// </summary>
        /// <returns><c>true</c> if this instance is just connected; otherwise, <c>false</c>.</returns>

        public bool IsJustConnected()
        {
            // The default is -1 and only values above 0 count as true, so an unset key reads as
            // not connected.
            return PlayerPrefs.GetInt(PREFERENCE_JAST_CONNECTED, -1) > 0;
        }

        /// <summary>
        /// Sets the just connected.
        /// </summary>
        /// <param name="value">If set to <c>true</c> value.</param>

        public void SetJustConnected(bool value)
        {
            int val = value == true ? 1 : 0;

            PlayerPrefs.SetInt(PREFERENCE_JAST_CONNECTED, val);
        }

        /// <summary>
        /// Determines whether this instance is tutorial passed.
        /// </summary>
        /// <returns><c>true</c> if this instance is tutorial passed; otherwise, <c>false</c>.</returns>

        public bool IsTutorialPassed()
        {
            return PlayerPrefs.GetInt(PREFERENCE_TUTORIAL_PASSED, 0) > 0;
        }

        /// <summary>
        /// Sets the tutorial passed.
        /// </summary>
        /// <param name="isPassed">If set to <c>true</c> is passed.</param>

        public void SetTutorialPassed(bool isPassed)
        {
            if (isPassed == true)
            {
                PlayerPrefs.SetInt(PREFERENCE_TUTORIAL_PASSED, 1);
            }
            else
            {
                PlayerPrefs.SetInt(PREFERENCE_TUTORIAL_PASSED, 0);
            }
        }

        public bool IsNotificationsEnabled()
        {
            // Notifications are treated as enabled until the player turns them off.
            return PlayerPrefs.GetInt(PREFERENCE_NOTIFICATION_ENABLED, 1) == 1;
        }

        public void SetNotificationsEnabled(bool enabled)
        {
            if (enabled == true)
            {
                PlayerPrefs.SetInt(PREFERENCE_NOTIFICATION_ENABLED, 1);
            }
            else
            {
                PlayerPrefs.SetInt(PREFERENCE_NOTIFICATION_ENABLED, 0);
            }
        }

        public void SetUnlockedGoodSynched(bool value)
        {
            if (value == true)
            {
                PlayerPrefs.SetInt(PREFERENCE_UNLOCKED_GOODS_SYNCHED, 1);
            }
            else
            {
                PlayerPrefs.SetInt(PREFERENCE_UNLOCKED_GOODS_SYNCHED, 0);
            }
        }

        public string GetBirdlandUserId()
        {
            // Returns null when the key is unset, so callers must handle null rather than an empty
            // string.
            return PlayerPrefs.GetString(PREFERENCE_BIRDLAND_USER_ID, null);
        }

        public void SetBirdlandUserId(string id)
        {
            PlayerPrefs.SetString(PREFERENCE_BIRDLAND_USER_ID, id);
        }

        /// <summary>
        /// Determines whether this instance has name.
        /// </summary>
        /// <returns><c>true</c> if this instance has name; otherwise, <c>false</c>.</returns>

        public bool HasName()
        {
            return PlayerPrefs.GetInt(PREFERENCE_HAS_NAME, 0) > 0;
        }

        /// <summary>
        /// Sets if has name.
        /// </summary>
        /// <param name="val">Value.</param>

        public void SetHasName(bool val)
        {
            if (val == true)
            {
                PlayerPrefs.SetInt(PREFERENCE_HAS_NAME, 1);
            }
            else
            {
                PlayerPrefs.SetInt(PREFERENCE_HAS_NAME, 0);
            }
        }

        public void SetSentGifByReceiver(string friendId, long date)
        {
            // The raw friend id is used as the whole key, with no prefix, so it shares the key
            // space with every other preference.
            PlayerPrefs.SetString(friendId, date.ToString());
        }

        public long GetSentGifByReceiver(string friendId)
        {
            // Returns -1 if nothing was ever sent to this friend.
            return long.Parse(PlayerPrefs.GetString(friendId, "-1"));
        }

        /// <summary>
        /// Determines whether this instance is google plus restore dialog viewed.
        /// </summary>
        /// <returns><c>true</c> if this instance is google plus restore dialog viewed; otherwise, <c>false</c>.</returns>

        public bool IsGooglePlusRestoreDialogViewed()
        {
            return PlayerPrefs.GetInt(PREFERENCE_SHOW_GOOGLE_PLUS_RESTORE_DIALOG, 0) > 0;
        }

        /// <summary>
        /// Sets the google plus restore dialog viewed.
        /// </summary>
        /// <param name="value">If set to <c>true</c> value.</param>

        public void SetGooglePlusRestoreDialogViewed(bool value)
        {
            int val = value == true ? 1 : 0;

            PlayerPrefs.SetInt(PREFERENCE_SHOW_GOOGLE_PLUS_RESTORE_DIALOG, val);
        }

        /// <summary>
        /// Determines whether this instance is google plus connect dialog viewed.
        /// </summary>
        /// <returns><c>true</c> if this instance is google plus connect dialog viewed; otherwise, <c>false</c>.</returns>

        public bool IsGooglePlusConnectDialogViewed()
        {
            return PlayerPrefs.GetInt(PREFERENCE_SHOW_GOOGLE_PLUS_CONNECT_DIALOG, 0) > 0;
        }

        /// <summary>
        /// Sets the google plus connect dialog viewed.
        /// </summary>
        /// <param name="value">If set to <c>true</c> value.</param>

        public void SetGooglePlusConnectDialogViewed(bool value)
        {
            int val = value == true ? 1 : 0;

            PlayerPrefs.SetInt(PREFERENCE_SHOW_GOOGLE_PLUS_CONNECT_DIALOG, val);
        }

        #endregion

        #region playtime and ads logic

        /// <summary>
        /// Gets the last session play time in miliseconds.
        /// </summary>
        /// <returns>The last play time.</returns>

        public long GetLastPlayTime()
        {
            return long.Parse(PlayerPrefs.GetString(PREFERENCE_LAST_PLAY_TIME, "0"));
        }

        /// <summary>
        /// Sets the last session play time in miliseconds.
        /// </summary>
        /// <param name="value">Value.</param>

        public void SetLastPlayTime(long value)
        {
            PlayerPrefs.SetString(PREFERENCE_LAST_PLAY_TIME, value.ToString());
        }

        /// <summary>
        /// Gets the play start time in miliseconds.
        /// </summary>
        /// <returns>The play start time.</returns>

        public long GetPlayStartTime()
        {
            return long.Parse(PlayerPrefs.GetString(PREFERENCE_PLAY_START_TIME, "0"));
        }

        /// <summary>
        /// Sets the play start time in miliseconds.
        /// </summary>
        /// <param name="value">Value.</param>

        public void SetPlayStartTime(long value)
        {
            PlayerPrefs.SetString(PREFERENCE_PLAY_START_TIME, value.ToString());
        }

        /// <summary>
        /// Gets the interstatial ad count.
        /// </summary>
        /// <returns>The interstatial ad count.</returns>
        /// <param name="adId">Ad identifier.</param>

        public int GetInterstatialAdCount(int adId)
        {
            // Each ad id gets its own key, for example ad 3 becomes
            // "preference.interstatial.ad.count.3".
            return PlayerPrefs.GetInt(PREFERENCE_INTERSTATIAL_AD_COUNT + "." + adId, 0);
        }

        /// <summary>
        /// Sets the interstatial ad count.
        /// </summary>
        /// <param name="adId">Ad identifier.</param>
        /// <param name="count">Count.</param>

        public void SetInterstatialAdCount(int adId, int count)
        {
            PlayerPrefs.SetInt(PREFERENCE_INTERSTATIAL_AD_COUNT + "." + adId, count);
        }

        /// <summary>
        /// Sets the interstatial ad served.
        /// </summary>
        /// <param name="adId">Ad identifier.</param>
        /// <param name="value">If set to <c>true</c> value.</param>

        public void SetInterstatialAdServed(int adId, bool value)
        {
            int val = value == true ? 1 : 0;

            PlayerPrefs.SetInt(PREFERENCE_INTERSTATIAL_AD_SERVED + "." + adId, val);
        }

        public int getCoins()
        {
            // -1 means nothing has been saved; ClearUserData writes this same value back.
            return PlayerPrefs.GetInt(PREFERENCE_COINS, -1);
        }

        public int getFeather()
        {
            return PlayerPrefs.GetInt(PREFERENCE_FEATHER, -1);
        }

        public string getExperience()
        {
            // Experience is stored as a string, and "-1" means nothing has been saved.
            return PlayerPrefs.GetString(PREFERENCE_EXPERIENCE, "-1");
        }

        /// <summary>
        /// Resets the three values to their "not saved" defaults instead of deleting the keys, so
        /// the getters return the same results as on a fresh install.
        /// </summary>
        public void ClearUserData()
        {
            PlayerPrefs.SetInt(PREFERENCE_COINS, -1);
            PlayerPrefs.SetInt(PREFERENCE_FEATHER, -1);
            PlayerPrefs.SetString(PREFERENCE_EXPERIENCE, "-1");
        }

        public void saveUserData(bool saveExp, bool saveMoney, bool saveFeather)
        {
            // If there is no DataManager, nothing is written, including the user id.
            if (DataManager.GetInstanse() == null)
            {
                return;
            }

            data.UserData userData = DataManager.GetInstanse().userData;

            if (saveMoney)
            {
                PlayerPrefs.SetInt(PREFERENCE_COINS, userData.coin);
            }

            if (saveFeather)
            {
                PlayerPrefs.SetInt(PREFERENCE_FEATHER, userData.feather);
            }

            if (saveExp)
            {
                PlayerPrefs.SetString(PREFERENCE_EXPERIENCE, userData.experience.ToString());
            }
            // The user id is saved every time, whichever flags are passed in.
            SetUserId(userData.id);
        }

        public void SetLastNewsReleasedDate(long value)
        {
            PlayerPrefs.SetString(PREFERENCE_LAST_NEWS_DATE, value.ToString());
        }
        public long GetPLastNewsReleaseedDate()
        {
            return long.Parse(PlayerPrefs.GetString(PREFERENCE_LAST_NEWS_DATE, "0"));
        }
        public void SetFirstVideoTimeAndCount(string json)
        {
            PlayerPrefs.SetString(PREFERENCE_VIDEO_JSON, json);
        }
        public string GetFirstVideoTimeAndCount()
        {
            // With no default given, an unset key returns an empty string.
            return PlayerPrefs.GetString(PREFERENCE_VIDEO_JSON);
        }
        public void SetAdCountByName(string adName, int count)
        {
            // The ad name is used as the whole key with no prefix, so it must not clash with any
            // other preference key.
            PlayerPrefs.SetInt(adName, count);
        }

        public int GetAdCountByName(string adName)
        {
            return PlayerPrefs.GetInt(adName, 0);
        }
        #endregion
    }
}
