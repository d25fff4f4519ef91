/*
 * Drives the clickable ad icon. Once AdImagesDataLoader marks it ready, Update checks the stored
 * showing count once and may schedule the full-screen dialog through a timer on GameScene; clicks
 * open the dialog directly. Update also runs, each frame, the delegates queued by RunOnMainThread.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class AdIconScript : MonoBehaviour
{
    public static readonly int DEFAULT_CAMERA_SIZE = 3;
	public delegate void Runnable ();
	
	public bool ready;

	public GameScene gameScene;
	private AdDialogScript adDialogScript;
	
	public Texture2D adTexture;

	
	private bool timerSeted;
	void Start ()
	{
		gameScene = Camera.main.GetComponent<GameScene> ();
	}

	public void ShowAdDialog(){
		if (adDialogScript == null) {
            adDialogScript = (Instantiate(Resources.Load("Prefabs/AdDialog")) as GameObject).GetComponent<AdDialogScript>();
            AdDialogScript.instance = adDialogScript;
		    // Scales the dialog with the camera: an orthographic size of 6 doubles it against the
		    // default of 3.
		    adDialogScript.gameObject.transform.localScale *= Camera.main.orthographicSize/DEFAULT_CAMERA_SIZE;
        }
        

		// While a loading dialog is open, Show is chained to its onHide instead of running now.
		if (gameScene.loadingDialog.isOpen) {
			gameScene.loadingDialog.onHide += adDialogScript.Show;
		} else if (gameScene.loadingBlackDialog.isOpen) {
			gameScene.loadingBlackDialog.onHide += adDialogScript.Show;
		} else {
			adDialogScript.Show ();
		}
	}

	public void OnMouseDown(){
		if (!ready) {
			return;
		}
		ShowAdDialog ();
	}

	private IList<Runnable> RunnableList = new List<Runnable> ();
	private IList<Runnable> temporaryRunnable = new List<Runnable> ();
	void Update(){
		if (ready && !timerSeted) {
			timerSeted = true;
			AdData ad = AdManager.GetInstance ().adData;
			int count = manager.PreferenceManager.getInstance ().GetInterstatialAdCount (ad.id);
			if (Debug.isDebugBuild) {
				Debug.Log ("count = " + count);
			}
			if (Debug.isDebugBuild) {
				Debug.Log ("PreferenceManager.getInstance().IsTutorialPassed() = " + manager.PreferenceManager.getInstance ().IsTutorialPassed ());
			}
			// With fullscreenCount 2 and a stored count of 0, scheduling happens on icon instances
			// that read 0, 1 and 2; the count is raised before the timer starts, and nothing is
			// scheduled while a tutorial or alert dialog is open.
			if (count <= ad.fullscreenCount) {
				if (Camera.main.GetComponent<GameScene> ().tutorialDialogScript == null || !Camera.main.GetComponent<GameScene> ().tutorialDialogScript.IsOpen) {
					if (Camera.main.GetComponent<GameScene> ().alertDialogScript == null || !Camera.main.GetComponent<GameScene> ().alertDialogScript.IsOpen) {
						manager.PreferenceManager.getInstance ().SetInterstatialAdCount (ad.id, ++count);
						util.Timer timer = new util.Timer (5f, false, true);
						// On completion the timer shows the dialog and takes itself off
						// GameScene's update list.
						timer.completeTimerHandler += (() => {								
							ShowAdDialog ();
							Camera.main.GetComponent<GameScene> ().RemoveUpdateable (timer);
						});
						Camera.main.GetComponent<GameScene> ().AddUpdateable (timer);
					}
				}
			}
		}
		// Queued delegates move to RunnableList before running, so any queued while these run wait
		// for the next frame.
		if (temporaryRunnable != null) {
			for (int i = 0; i < temporaryRunnable.Count; i++) {
				RunnableList.Add (temporaryRunnable [i]);	
			}
			temporaryRunnable.Clear ();
		}
		
		if (RunnableList != null) {
			for (int i = 0; i < RunnableList.Count; i++) {				
				RunnableList [i] ();
			}
			RunnableList.Clear ();						
		}
	}

	/// <summary>
	/// Runs the on main thread.
	/// </summary>
	/// <param name="run">Run.</param>
	public void RunOnMainThread (Runnable run)
	{
		// The same delegate queued twice before the next Update runs once.
		if (!temporaryRunnable.Contains (run)) {
			temporaryRunnable.Add (run);
		}
	}
}
