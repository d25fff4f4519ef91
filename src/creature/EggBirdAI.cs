/*
 * Runs an egg on its GameObject. On Start it builds a one-frame sprite from the "egg/Egg" texture
 * and passes it to the AnimatedBird, or else the SpineBird, through BirdController. It then tweens
 * the egg near the nest. A touch opens the egg dialog except in clean-cage or edit-item mode.
 */
using manager;
using UnityEngine;
using System.Collections;
using System;
using animation;
using System.Collections.Generic;
using DG.Tweening;
using texturePacker;
using util;

namespace creature
{
public class EggBirdAI : MonoBehaviour
{
    private GameScene gameScene;

    public BirdController birdController { get;set;}

    public EggBirdAI()
    {
        
    }

    public void InitEggBirdAI() {
        
        var birdTexture = Resources.Load<Texture2D>("egg/Egg");
		
		IList<AtlasRegion> keyFrames = new List<AtlasRegion>();
		AtlasRegion keyFrame = new AtlasRegion(birdTexture, 0, 0, birdTexture.width, birdTexture.height);
        // The pivot is at the centre, at 100 pixels per unit.
        keyFrame.sprite = Sprite.Create(birdTexture, new Rect(0, 0, birdTexture.width, birdTexture.height), new Vector2(0.5f, 0.5f), 100);
		keyFrames.Add(keyFrame);
		
        gameScene = Camera.main.GetComponent<GameScene>() as GameScene;

        // AnimatedBird is preferred; otherwise the SpineBird component is used, and if neither
        // exists the next lines throw.
        if (gameObject.GetComponent<AnimatedBird>() != null)
        {
            birdController = gameObject.GetComponent<AnimatedBird>();
        }
        else
        {
            birdController = gameObject.GetComponent<SpineBird>();
        }
        // The regions must be assigned before initSettings reads them.
        birdController.spriteRegions =keyFrames;
        birdController.initSettings();


    }
	
	// Use this for initialization
	void Start () {
	    InitEggBirdAI();
        // x lands up to 1.5 right of the nest. The integer Random.Range(0, 1) always returns 0, so
        // y is exactly NEST_Y.
        iTween.MoveTo(gameObject, iTween.Hash("x", Constants.NEST_X + UnityEngine.Random.Range(0f, 1.5f), "y", Constants.NEST_Y + UnityEngine.Random.Range(0, 1), "time", 0.2f));
    }

    // Update is called once per frame
	void Update () {
	}

    #region EggBirdAI

    public void ChangePosition()
    {

	}

    #endregion
    
    #region EggBirdAI

    public void OnTouchDown()
    {
        if (GameScene.gameMode != GameScene.GameMode.game_mode_clean_cage &&
            GameScene.gameMode != GameScene.GameMode.game_mode_edit_item)
        {
            // If either dialog is open, the egg dialog is hidden first, and then it is shown for
            // this egg.
            if (gameScene.eggDialogScript.IsOpen || gameScene.friendsBirdDialogScript.IsOpen)
            {
                DialogManager.GetInstance().HideEggDialog();
            }
            DialogManager.GetInstance().ShowEggDialog(this);
        }
    }

    #endregion
}
}
