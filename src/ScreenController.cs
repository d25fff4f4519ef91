/*
 * Turns world touches into game actions according to the static GameScene mode, called by
 * InputController with down, move and up calls.
 */
using UnityEngine;
using manager;
using util;

public class ScreenController : MonoBehaviour{
	private AudioSource cleanSound;

	private GameScene gameScene;

	private readonly float topY = 1.73f;

	private void Start()
	{
		this.gameScene = Camera.main.GetComponent<GameScene>();
		this.cleanSound = this.gameScene.cleanSoundSource;
	}

	public void ScreenTouchDown(Vector2 touchPosition)
	{
		if (GameScene.gameMode == GameScene.GameMode.game_mode_clean_cage)
		{
			this.gameScene.CreateCleanParticles(touchPosition);
			this.cleanSound.loop = false;
		}
		else if (GameScene.gameMode == GameScene.GameMode.game_mode_feeding)
		{
			this.gameScene.AddFood(touchPosition);
		}
		else if (GameScene.gameMode == GameScene.GameMode.game_mode_normal)
		{
			// Only touches whose point on the z = 0 plane lies below y 1.73 make creatures panic;
			// the touch particles show regardless.
			if (Util.GetWorldPositionOnPlane(touchPosition, 0f).y < this.topY)
			{
				this.gameScene.PanicSwim(touchPosition);
			}
			this.gameScene.ShowTouchScreenParticles(touchPosition);
		}
		if (this.gameScene.isSelectorOpen)
		{
			this.gameScene.CloseRightSelector();
		}
	}

	public void ScreenTouch(Vector2 touchPosition)
	{
		if (GameScene.gameMode == GameScene.GameMode.game_mode_clean_cage)
		{
			// Looping is switched on while dragging and off on touch down and up, so the clean
			// sound finishes its current play once the finger stops.
			this.cleanSound.loop = true;
			this.gameScene.UpdateCleanParticles(touchPosition);
			if (!this.cleanSound.isPlaying)
			{
				SoundManager.getInstance().playSound("clean", this.cleanSound);
			}
		}
	}

	public void ScreenTouchUp(Vector2 touchPosition)
	{
		if (GameScene.gameMode == GameScene.GameMode.game_mode_clean_cage)
		{
			this.cleanSound.loop = false;
			this.gameScene.RemoveCleanParticles();
		}
	}

	/// <summary>
	/// Setting the flag keeps InputController sending OnLongTouch on later stationary frames.
	/// </summary>
	private void OnLongTouch(InputController.InputData inputData)
	{
		inputData.ForwardToDescedants = true;
	}
}
