/*
 * Shows a dirt sprite that fades out when the pointer passes over it in cage-cleaning mode.
 * InitDirt has to run before hovering can work, because it adds the renderer and the box collider
 * that OnMouseOver needs. After the half-second fade, the object is passed to the GameScene on the
 * main camera through RemoveDirt.
 */
using UnityEngine;

public class DirtItem : MonoBehaviour {

	public Texture2D texture { get; set; }
	
	private SpriteRenderer sRenderer;
	private GameScene gameScene;
	private void Start () {
		gameScene = (GameScene)Camera.main.GetComponent<GameScene>();
	}
	
	void OnMouseOver(){
		if(GameScene.gameMode == GameScene.GameMode.game_mode_clean_cage){
			RemoveFromScreen();
		}
	}
	
	
	public void RemoveFromScreen(){
		if(GameScene.gameMode == GameScene.GameMode.game_mode_clean_cage){
			iTween.FadeTo(gameObject,iTween.Hash("alpha",0f,"oncomplete","onActionCompleted","time",0.5f));
		}
	}
	

	/// <summary>
	/// iTween calls this by name when the fade ends, so Start must already have set gameScene.
	/// </summary>
	void onActionCompleted(){
		gameScene.RemoveDirt(gameObject);
	}
	
	public void InitDirt (Texture2D texture)
	{
		sRenderer = (SpriteRenderer) gameObject.AddComponent("SpriteRenderer");
		BoxCollider boxCollider = (BoxCollider) gameObject.AddComponent("BoxCollider");
		
		// Integer math scales the texture by one and a half: a 101-pixel width gives 151.
		Vector2 size = new Vector2(texture.width*3/2, texture.height*3/2);
		Vector2 maxSize;
		Vector2 minSize;
		
		maxSize = new Vector2();
		
		// Both the origin and the scaled corner go through the same plane mapping, and their
		// difference makes the collider size an extent, not a position.
		minSize = util.Util.GetWorldPositionOnPlane(maxSize, 0);
		size = util.Util.GetWorldPositionOnPlane(size, 0);
		
		size.Set(size.x-minSize.x, size.y-minSize.y);
		boxCollider.size = size;
		sRenderer.sortingOrder=10;
		this.texture = texture;
		
		sRenderer.sprite = Sprite.Create(texture, new Rect (0,0,texture.width,texture.height), new Vector2(0.5f,0.5f),100);
		
	}
	
}
