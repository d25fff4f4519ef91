/*
 * Handles completion callbacks for the goal button's tweens and builds a dark full-screen sprite
 * layered over the scene.
 */
using UnityEngine;
using manager;


using util;

public class GoalBtnScript : MonoBehaviour {
	
	public Texture2D blackPixel;
	public GameObject blackPixelObj;

	void OnFirstTweenComplete()
	{
		// Waits one second after the first tween before telling GameScene and switching off the
		// button's TweenPosition.
		Invoke("Finish",1f);
	
	}

	void Finish()
	{
		Camera.main.GetComponent<GameScene>().GoalBtnTweenComplete();
		Camera.main.GetComponent<GameScene>().goalButton.GetComponent<TweenPosition>().enabled = false;
	}

	void OnSecondTweenComplete()
	{
		GetComponent<UIButton>().enabled = true;
		// Removes only this script component; the button, with UIButton re-enabled, stays.
		Destroy(this);
	}

	public void ShowBlackPixel()
	{
		blackPixel = Resources.Load("Graphic/Mainview/blackPixel") as Texture2D;
		blackPixelObj = new GameObject("BlackPixel");
		SpriteRenderer blackPixelSprite = blackPixelObj.AddComponent<SpriteRenderer>();
		blackPixelSprite.sprite = Sprite.Create(blackPixel, new Rect(0,0,Screen.width *2, Screen.height *2 ), new Vector2(0.5f, 0.5f));
		blackPixelSprite.color = Color.black;
		blackPixelSprite.color = new Color(blackPixelSprite.color.r, blackPixelSprite.color.g , blackPixelSprite.color.b , 0.8f );  
		blackPixelSprite.sortingOrder = 10;
		blackPixelObj.layer = LayerMask.NameToLayer("UI");
		// Alpha drops to 0 at once, then BlackPixelTweenComplete on this object fades it to full
		// alpha over 0.2 seconds, so the 0.8 alpha set above does not last.
		iTween.FadeTo(blackPixelObj, iTween.Hash("alpha" , 0 , "time",0, "oncompletetarget" ,gameObject, "onComplete","BlackPixelTweenComplete"));
	}

	public void BlackPixelTweenComplete()
	{
		iTween.FadeTo(blackPixelObj, 1 , 0.2f);
	}

}
