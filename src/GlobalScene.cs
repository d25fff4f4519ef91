/*
 * Base scene behaviour. On Start it registers itself with the HTTP client, data manager and logger
 * singletons, activates Google Play Games and starts the HTTP manager's download coroutine. Each
 * frame it first ticks the registered Updateable objects and then runs the callbacks queued
 * through RunOnMainThread. Queued callbacks wait in a staging list and move to the run list only
 * when the callback phase begins, so anything queued while callbacks execute runs on the next
 * frame. Static helpers unhook billing events and clear the singleton managers so the game can
 * restart from scene 0.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GlobalScene : MonoBehaviour{

	IList<Runnable> RunnableList;
	IList<util.Updateable> UpdateableList;
	/// <summary>
	/// Staging buffer for RunOnMainThread, kept apart from RunnableList so that queuing never
	/// changes the list that Update is iterating.
	/// </summary>
	IList<Runnable> temporaryRunnable;
	/// <summary>
	/// Lets a subclass send at most one exception log to the server per instance.
	/// </summary>
	protected bool isLogSent = false;

	public delegate void Runnable();

	public virtual void Start() {
        manager.HttpClientManager.getInstance().globalScene = this;
        // The lists are created here, so RunOnMainThread and AddUpdateable throw a
        // NullReferenceException if called before this base Start has run.
        RunnableList = new List<Runnable>();
		UpdateableList = new List<util.Updateable>();
		temporaryRunnable = new List<Runnable>();
		DataManager.GetInstanse().scene = this;
		logger.Logger.GetInstance().globalScene = this;

        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;

        GooglePlayGames.PlayGamesPlatform.Activate();
        StartCoroutine(manager.HttpClientManager.getInstance().Download());
	}
	
	public virtual void Update () {
		if(UpdateableList != null){
			for (int i = 0; i < UpdateableList.Count; i++) {
				UpdateableList[i].Update();
			}
		}
		
		if(temporaryRunnable != null){
			for (int i = 0; i < temporaryRunnable.Count; i++) {
				RunnableList.Add(temporaryRunnable[i]);
			}
			temporaryRunnable.Clear();
		}
		
		if(RunnableList != null){
			for (int i = 0; i < RunnableList.Count; i++) {
                try
                {
                    // Each callback runs on its own: a failure is logged to the console and sent
                    // to the server, and the rest of the batch still runs.
                    RunnableList[i]();
                }
                catch (Exception ex)
                {
                    Debug.Log(ex.Message + "\n" + ex.StackTrace);
                    manager.HttpClientManager.getInstance().SendLog(ex.StackTrace);
                }
			}
			// Cleared after the batch, so each queued callback runs once.
			RunnableList.Clear();
		}	
	}
	
	public static void RestartGame(){
		// Unhooking must come before ClearManagers, because the handlers are read from the current
		// PurchaseManager instance and must match the ones that were subscribed.
		ResetUnibill();
		ClearManagers();
		
		Application.LoadLevel(0);
	}

	public static void ResetUnibill(){
		Unibiller.onBillerReady -= PurchaseManager.GetInstance().OnBillerReady;
		Unibiller.onPurchaseCompleteEvent -= PurchaseManager.GetInstance().AddUserPurchase;
	}
	
	public static void ClearManagers(){
		manager.AvailableFundsSpendingManager.ClearInstance();
		manager.BreedManager.ClearInstance();
		manager.ClanChatManager.ClearInstance();
        manager.ClanManager.ClearInstance();
		DataManager.ClearInstance();
		manager.DialogManager.ClearInstance();
		manager.FacebookManager.ClearInstance();
		manager.GoalManager.ClearInstance();
        manager.HttpClientManager.ClearInstance();
		manager.InventoryManager.ClearInstance();
		manager.LayoutManager.ClearInstance();
		manager.MessageLogManager.ClearInstance();
		manager.NewsManager.ClearInstance();
        manager.OptimalSpineManager.ClearInstance();
		manager.PreferenceManager.ClearInstance();
		PurchaseManager.ClearInstance();
		manager.ShopDataManager.ClearInstance();
		manager.SpecialOfferManager.ClearInstance();
		manager.SoundManager.ClearInstance();
		TutorialManager.ClearInstance();
		manager.UnlockedGoodsManager.ClearInstance();
        AdManager.ClearInstance();
        APIManager.ClearInstance();
		util.Global.currentViewMode = util.Global.ViewMode.viewModeUser;
	}
	
	public virtual void OnDestroy(){
		StopAllCoroutines();
	}
	
	public void RunOnMainThread (Runnable run){

		// A delegate equal to one already staged (same method and target) is ignored until the
		// next Update drains the buffer.
		if (!temporaryRunnable.Contains (run)) {
			temporaryRunnable.Add(run);
		}
	}
	
	public void AddUpdateable(util.Updateable updateable){
		UpdateableList.Add(updateable);
	}
	
	public void RemoveUpdateable(util.Updateable updateable){
		UpdateableList.Remove(updateable);
	}

    public virtual void QuitApplication()
    {
        NotificationManager.getInstance().SetNotificationsEnabled(manager.PreferenceManager.getInstance().IsNotificationsEnabled());
        Application.Quit();

    }
}
