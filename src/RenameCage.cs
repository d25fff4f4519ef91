/*
 * Cage rename dialog. Show prefills the current cage's name, and Rename shows the loading screen
 * and sends the new name with the cage id. Success, run on the main thread, updates the cage data
 * and the scene label, then hides the dialog.
 */
using UnityEngine;
using data;
using manager;
using util;

public class RenameCage : Dialog
{
	//new cage name
	private string cageName;
	//reference to Game Scene
	private GameScene gameScene;
	public UIInput input;
	
	void Start()
	{
		gameScene = Camera.main.GetComponent<GameScene>();
	}

	public override void Show(){
		base.Show(); 
		input.value = DataManager.GetInstanse().GetUserCurCage().name;
	}

	//rename our cage
	public void Rename()
	{
		cageName = input.value;
		DialogManager.GetInstance().ShowLoadingScreen();
		HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject();
		requestObject.onSuccess += HandleSetCageName;
		// On error only the loading screen is hidden; the dialog stays open with the typed name.
		requestObject.onError += delegate(string errorMessage) { DialogManager.GetInstance().HideLoadingScreen(); };
		HttpClientManager.getInstance().SetCageName(DataManager.GetInstanse().GetUserCurCage().userCageId, cageName, requestObject);
	}

    private void HandleSetCageName(object jsonObject) { 
		gameScene.RunOnMainThread( () => SetCageNameSuccess(jsonObject)); 
    }
    //on Success callback
	public void SetCageNameSuccess(object obj)
	{	
		DialogManager.GetInstance().HideLoadingScreen();
		// Stores the locally typed name; the reply object is not read.
		DataManager.GetInstanse().GetUserCurCage().name = cageName;
		gameScene.cageNameLabel.text = cageName;
		Hide();
	}
    public void Cancel() {
		Hide();
	}
}
