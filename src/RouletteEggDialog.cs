/*
 * Label popup placed just above a roulette egg; it closes on any touch that doesn't land on a
 * CircleCollider2D.
 */
using UnityEngine;

public class RouletteEggDialog : Dialog
{
	public UILabel title;
	
	private GameScene gameScene;
	private Collider2D[] touchedColliders;
	// Use this for initialization
	void Start () 
	{
	}
	
	void Update ()
	{
		//for handling input exactly on roulette bird icon and close dialog if we press outside 
		if (Input.touchCount > 0)
		{
			// The buffer is resized to the scene's object count, which caps how many overlapping
			// colliders one touch can report.
			if(touchedColliders == null || touchedColliders.Length != gameScene.allObjects.Count)
			{
				touchedColliders = new Collider2D[ gameScene.allObjects.Count];
			}
			Touch touch = Input.touches[0];
			Vector2 worldPos = (Vector2)InputController.GetInstance().uiCamera.ScreenToWorldPoint(touch.position);

			int i = Physics2D.OverlapPointNonAlloc(worldPos, touchedColliders);

			bool isHit = false;
			for(int j = 0; j < i; j++)
			{
				if(touchedColliders[j] is CircleCollider2D)
				{
					isHit = true; 
					break;
				}
			}
			if(!isHit)
			{
				Hide();
			}
		}	
	}
		
	public void Show(string title, GameObject egg)
	{
		base.Show();
		// gameScene is assigned here and read by Update.
		gameScene = Camera.main.GetComponent<GameScene>();
		// Fixed offset of 0.02 right and 0.28 up from the egg, converted to the UI camera's
		// viewport and back to world space.
		Vector2 pos = new Vector2(egg.transform.position.x + 0.02f, egg.transform.position.y + 0.28f);	
		Vector2 uiToView = InputController.GetInstance().uiCamera.WorldToViewportPoint(pos);
		Vector2 viewToWord = InputController.GetInstance().uiCamera.ViewportToWorldPoint(uiToView);
		gameScene.rouletteEggDialogScript.transform.position = viewToWord;
		this.title.text = title;
	}
}
