/*
 * Bird rename dialog. InitDialog picks the bird's AnimatedBird or SpineBird controller and its
 * BirdAI, Show prefills the current name, and Rename sends the new name to the server. On success,
 * run on the main thread, the name is stored, the bird resumes playing and swimming, and the bird
 * list is updated. Cancel resumes the bird without renaming.
 */
using UnityEngine;
using creature;
using manager;
using util;
using static FishAI;

using util;

public class RenameBird : Dialog
{
	public UIInput input;
	//new bird name
	private string birdname;
	//our game scene
	private GameScene gameScene;

	public BirdController birdController { get; set; }
	public BirdAI birdAI { get; set; }

	void Start ()
	{
		gameScene = Camera.main.GetComponent<GameScene>();
	}

	/// <summary>
	/// Must run before Show or Rename, which both read birdController.
	/// </summary>
	public void InitDialog(GameObject birdObject)
	{
		if(birdObject.GetComponent<AnimatedBird>())
		{
			birdController = birdObject.GetComponent<AnimatedBird>();
		}
		else
		{
			birdController = birdObject.GetComponent<SpineBird>();
		}
		birdAI = birdObject.GetComponent<BirdAI>();
	}
	
	public override void Show()
	{
		base.Show();
		input.value = birdController.birdData.name;
	}
	
	//pressed "OK" button to change the name of our bird
	public void Rename()
	{
		birdname = input.value;
		HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject();
		requestObject.onSuccess += HandleSetBirdName;

		HttpClientManager.getInstance().SetBirdName(birdController.birdData.userBirdId, birdname, requestObject);
	}

    private void HandleSetBirdName(object jsonObject) { 
                gameScene.RunOnMainThread(SetBirdNameSuccess); 
    }
	
	//on Bird Naming Success
	public void SetBirdNameSuccess()
	{	
		// Stores the name captured when Rename was pressed, not the server reply.
		birdController.birdData.name = birdname;
		//start playing animation
		birdController.play();
		birdAI.ai.DoAction(AI.Action.ACTION_SWIM);

		gameScene.birdListDialog.BirdRename(birdController);
		Hide ();
	}
	
	//cancel renaming
    public void Cancel() 
    {
		birdController.play();
		birdAI.ai.DoAction(AI.Action.ACTION_SWIM);
		Hide();
    }
}
