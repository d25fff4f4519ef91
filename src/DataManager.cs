/*
 * Holds the game's shared runtime state in one lazily created object: the user's data, live bird
 * and item objects, asset paths, texture atlases and the current scene. Other code reaches it
 * through GetInstanse, which builds the object on first use and builds a fresh one after
 * ClearInstance. Server event payloads go through HandleEvents, which defers its work to the
 * scene's main thread, replaces coin and feather totals, notifies OnMoneyChanged listeners and
 * saves. SendSyncRequest collects claimed goals not yet synced from the local database, posts
 * them, and marks them synced once the server confirms.
 */
using System.Collections;
using System.Collections.Generic;
using creature;
using data;
using manager;
using UnityEngine;
using texturePacker;

public class DataManager
{
    /// <summary>
    /// The single shared object; null until the first GetInstanse call and again after
    /// ClearInstance.
    /// </summary>
    private static DataManager instanse;
    public UserData userData { get; set; }
    public IList<BirdController> birdObjects { get; set; }
    public IList<GameObject> itemObjects { get; set; }
    public IList<GameObject> dirts { get; set; }
    public IList<GameObject> gifts { get; set; }

    public string birdPackPath { get; set; }
    public string birdXmlPath { get; set; }
    public string itemPackPath { get; set; }
    public string itemXmlPath { get; set; }
    public string backgroundPath { get; set; }
    public string backGroundId { get; set; }
    public ItemsData itemsData { get; set; }

    public CageLevelData cageLevelData { get; set; }


    public GlobalScene scene { get; set; }

    public GameObject background;

    public delegate void MoneyChanged();

    /// <summary>
    /// Raised by HandleEvents after coins and feathers are replaced, and only when at least one
    /// handler is attached.
    /// </summary>
    public event MoneyChanged OnMoneyChanged;

    public Dictionary<string, TextureAtlas> birdsTextureList;
    public Dictionary<string, TextureAtlas> itemsTextureList;


    /// <summary>
    /// Private, so instances come only from GetInstanse; the object lists and both atlas
    /// dictionaries start empty.
    /// </summary>
    private DataManager()
    {
        itemsData = null;
        birdObjects = new List<BirdController>();
        itemObjects = new List<GameObject>();
        dirts = new List<GameObject>();
        birdsTextureList = new Dictionary<string, TextureAtlas>();
        itemsTextureList = new Dictionary<string, TextureAtlas>();
    }

    /// <summary>
    /// Creates the object on the first call and returns that same object until ClearInstance is
    /// called.
    /// </summary>
    public static DataManager GetInstanse()
    {
        if (instanse == null)
        {
            instanse = new DataManager();
        }
        return instanse;
    }

    /// <summary>
    /// The next GetInstanse call builds a new object with empty lists, while references already
    /// held elsewhere keep pointing at the old one.
    /// </summary>
    public static void ClearInstance()
    {
        instanse = null;
    }

    /// <summary>
    /// userData.curCage must be a valid index into userData.cages.
    /// </summary>
    public CageData GetUserCurCage()
    {
        return userData.cages[userData.curCage];
    }

    /// <summary>
    /// Adds breedExp to the current cage's exp for good, then scans the level list for the band
    /// holding the new total: entry i matches when its exp is at most the total and the next
    /// entry's exp is above it, and the last entry matches whenever the scan reaches it. Example:
    /// levels at 0, 100 and 250 with a total of 120 give the second entry; 300 gives the last. A
    /// total below the first level also falls through to the last entry. An empty list leaves
    /// cageLevelData as it was. Passing 0 looks up without changing exp.
    /// </summary>
    public CageLevelData GetCageLevelData(int breedExp)
    {
        GetInstanse().GetUserCurCage().exp += breedExp;
        IList<CageLevelData> tempList = GetInstanse().userData.configData.cageLevelsList;
        int index;
        for (index = 0; index < tempList.Count; index++)
        {
            // Checked first so that tempList[index + 1] below is never read past the end of the
            // list.
            if (index + 1 == tempList.Count)
            {
                cageLevelData = tempList[index];
                break;
            }
            if (tempList[index].exp <= GetUserCurCage().exp && tempList[index + 1].exp > GetUserCurCage().exp)
            {
                cageLevelData = tempList[index];
                break;
            }
        }
        return cageLevelData;
    }

    /// <summary>
    /// Returns at once; the body runs later on the main thread. All three keys, money, feather and
    /// experience, must be present or nothing changes.
    /// </summary>
    public void HandleEvents(IDictionary eventsJson)
    {
        scene.RunOnMainThread(new GlobalScene.Runnable(() => {
            if (!eventsJson.Contains("money") || !eventsJson.Contains("feather") || !eventsJson.Contains("experience"))
            {
                return;
            }

            // Server totals replace the local ones, with ActionManager's pending sendingMoney and
            // sendingFeather added on top; the current value is passed to OptInt as the fallback.
            userData.coin = util.Util.OptInt(eventsJson, "money", userData.coin) + ActionManager.getInstanse().sendingMoney;
            userData.feather = util.Util.OptInt(eventsJson, "feather", userData.feather) + ActionManager.getInstanse().sendingFeather;

            if (OnMoneyChanged != null)
            {
                OnMoneyChanged();
            }

            // Experience is raised only while the scene is a GameScene and only when the server
            // value is higher; a lower value is ignored.
            long expFromJson = util.Util.OptLong(eventsJson, "experience", userData.experience);
            if (scene is GameScene)
            {
                if (expFromJson > userData.experience)
                {
                    userData.experience = expFromJson;
                    ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_INVALID,null,false);
                }

                GameScene gameScene = (GameScene)scene;
                gameScene.SetCoins(userData.coin);
                gameScene.SetFeathers(userData.feather);
            }

            // Saves whichever scene is active, after every field above has been updated.
            PreferenceManager.getInstance().saveUserData(false, true, true);
        })); 
    }

    /// <summary>
    /// Sends nothing when no claimed goals await sync; data stays null unless there is something to
    /// send.
    /// </summary>
    public void SendSyncRequest()
    {
        List<GoalData> claimedNotSynchedGoals = DbAdapter.GetInstance().getNotSynchedClaimedGoals();
        Dictionary<string, object> data = null;
        if(claimedNotSynchedGoals != null && claimedNotSynchedGoals.Count > 0)
        {
            List<object> goalIds = new List<object>();
            for (int i = 0; i < claimedNotSynchedGoals.Count; i++)
            {
                goalIds.Add(claimedNotSynchedGoals[i].Id);                
            }
            if(data == null)
            {
                data = new Dictionary<string, object>();
            }
            data.Add("claimed_goals", goalIds);        
        }
        if (data != null)
        {
            HttpClientManager.RequestObject sync = new HttpClientManager.RequestObject();
            // Works on the list captured when the request was built. Goals are marked synced and
            // written back through CreateOrUpdateGoal only when the response's claimed_goals is 1;
            // any other value leaves them unsynced, so a later call sends them again.
            sync.onSuccess += delegate (object jsonObject)
            {
                bool claimedResult = false;
                if(claimedNotSynchedGoals != null && claimedNotSynchedGoals.Count > 0)
                {
                    claimedResult = util.Util.OptInt((IDictionary)jsonObject, "claimed_goals", 0) == 1 ? true : false;
                    if (claimedResult == true)
                    {
                        for(int i = 0; i < claimedNotSynchedGoals.Count; i++)
                        {
                            GoalData goalData = claimedNotSynchedGoals[i];
                            goalData.Synced = 1;
                            DbAdapter.GetInstance().CreateOrUpdateGoal(goalData);
                        }
                    }
                }
            };
            HttpClientManager.getInstance().sync(MiniJSON.Json.Serialize(data), sync);
        }
    }

    /// <summary>
    /// Clears the goal cache and stored user data; this object and its fields are left as they are.
    /// </summary>
    public void clearUserData()
    {
        GoalManager.getInstance().ClearCache();
        PreferenceManager.getInstance().ClearUserData();
    }
}
