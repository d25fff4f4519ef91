/*
 * Reward icon that picks its sprite from a numeric reward type and refreshes the scene's coin,
 * experience and feather displays from user data. OnActionTweenStart reveals its sprite and label,
 * and OnCoinComplete clears ActionManager's animating state and destroys the icon.
 */
using UnityEngine;
using data;

public class CoinPrefab : MonoBehaviour {

	public UISprite sprite;
	public UILabel text;
	
	private GameScene gameScene;
	
	public static readonly string coin = "coin";
	public static readonly string feather = "feather";
	public static readonly string exp = "reward_exp_gift";
	public static readonly string elixir = "elixir1";
	
	/// <summary>
	/// Reward type codes checked by SetType; type 2 shows the feather sprite.
	/// </summary>
	public static readonly int coinType = 1;
	public static readonly int seastarType = 2;
	public static readonly int expType = 3;
	public static readonly int elixirType = 4;
	
	private Color coinColor = new Color(1f, 0.74f, 0.26f);
	
	private Color seastarColor = new Color(1f, 0f, 0f);
	
	void Start () {
		gameScene = Camera.main.GetComponent<GameScene>();
	}
	
	public void SetType(int type)
	{
		// Types outside 1 to 4 leave the sprite unchanged.
		if(type == coinType)
		{
			sprite.spriteName = coin;
		}
		else if(type == seastarType)
		{
			sprite.spriteName = feather;
		}
		else if(type == expType)
		{
			sprite.spriteName = exp;
		}
		else if(type == elixirType)
		{
			sprite.spriteName = elixir;
		}
	}
	
	public void SetType(int type, GiftData giftData)
	{
		if(type == coinType)
		{
			sprite.spriteName = coin;
		}
		else if(type == seastarType)
		{
			sprite.spriteName = feather;
		}
		else if(type == expType)
		{
			sprite.spriteName = exp;
		}
		else if(type == elixirType)
		{
			// Elixir rewards pick reward_elixir1 to reward_elixir6 by the gift's Good_id, and any
			// other id falls back to reward_elixir1.
			switch(giftData.Good_id)
			{
				case 1:
					sprite.spriteName = "reward_elixir1";
					break;
				case 2:
					sprite.spriteName = "reward_elixir2";
					break;
				case 3:
					sprite.spriteName = "reward_elixir3";
					break;
				case 4:
					sprite.spriteName = "reward_elixir4";
					break;
				case 5:
					sprite.spriteName = "reward_elixir5";
					break;
				case 6:
					sprite.spriteName = "reward_elixir6";
					break;
				default:
					sprite.spriteName = "reward_elixir1";
					break;
			}
		}
	}
	
	public void SetValues() 
	{
		gameScene = Camera.main.GetComponent<GameScene>();
		UserData userData = DataManager.GetInstanse().userData;
		int level = userData.level;
		// Reads the level thresholds at indexes level and level - 1. For example, level 3 uses
		// leveling[3] as the target and leveling[2] as the previous threshold, and both go to
		// setExp with the current experience.
		int requiredExp = userData.configData.leveling[userData.level];
		int prevRequiredExp = userData.configData.leveling[userData.level - 1];

		gameScene.coinsLabel.text = userData.coin.ToString();
		gameScene.setExp(userData.experience, requiredExp, prevRequiredExp, level);
		gameScene.SetFeathers(userData.feather);
	}
	
	public void OnCoinComplete() 
	{
		// Resets ActionManager's isAnimating and tweenDelay before this object is destroyed.
		ActionManager.getInstanse().isAnimating = false;
		ActionManager.getInstanse().tweenDelay = 0f;
		NGUITools.Destroy(this.gameObject);
	}
	
	public void OnActionTweenStart() 
	{
		this.sprite.gameObject.SetActive(true);
		this.text.gameObject.SetActive(true);
	}
}
