/*
 * Makes a blinking eye sprite: InitEyes builds a sprite from the given texture and registers a
 * repeating timer with the scene. Each time the timer completes, the object is switched between
 * visible and hidden.
 */
using UnityEngine;
using util;

public class BirdHouseItemEyes : MonoBehaviour {
	private GameScene gameScene;
	public SpriteRenderer sRenderer{get;set;}
	public Texture2D texture{get;set;}
	public Timer timer{get;set;}
	public bool inHouse{get;set;}
	public float width{get;set;}
	public float height{get;set;}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Visible phases last a random 1.5 to 3 seconds and hidden phases 0.1 seconds, so the eyes
	/// mostly stay open and blink briefly.
	/// </summary>
	private void TimerCompleteHandler(){
		if (gameObject.activeSelf){
			gameObject.SetActive(false);
			timer.seconds = 0.1f;
		}else{
			timer.seconds = Random.Range(1.5f, 3.0f);
			gameObject.SetActive(true);
		}
	}
	
	public void InitEyes(Texture2D texture, GameScene gScene){
		gameScene = gScene;
		sRenderer = gameObject.AddComponent("SpriteRenderer") as SpriteRenderer;
		timer = new Timer (2.0f, true, false);
		timer.completeTimerHandler += TimerCompleteHandler;
		gameScene.AddUpdateable(timer);
				
		this.texture = texture;
		sRenderer.sprite = Sprite.Create(texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f), 100);
		
		// These are the sprite's world-space bounds at 100 pixels per unit; BirdHouseItem uses
		// them to centre each eye.
		width = sRenderer.sprite.bounds.size.x;
		height = sRenderer.sprite.bounds.size.y;
	}
}
