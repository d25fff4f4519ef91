using System.Collections;
using UnityEngine;
using manager;
using util;

/// <summary>
/// The game's own ad server. Its get_all_ads answer is {"ads": [AdData…], "video_ads":
/// [VideoAdData…]}: one cross-promotion ad is chosen by probability and shown as a tappable icon
/// (opening AdDialogScript), and the video ads go to AdvertManager.
/// </summary>
public class AdManager
{
	/// <summary>
	/// PlayerPrefs key holding the id of the ad whose app the player went to get; that ad is
	/// not offered again.
	/// </summary>
	public static readonly string AD_APP_ID = "ad.app.id";

	/// <summary>
	/// Seconds of play after following an ad until its reward is given.
	/// </summary>
	private static readonly float REWARD_DELAY = 10f;

	private static readonly string REWARD_POSITION = "icon";

	private static AdManager instance;

	public AdIconScript adIcon;

	/// <summary>
	/// The cross-promotion ad on show, or null.
	/// </summary>
	public AdData adData;

	private GameScene gameScene;
	private bool showAds;
	private bool showVideoAds;

	public static AdManager GetInstance()
	{
		if (instance == null)
		{
			instance = new AdManager();
		}
		return instance;
	}

	public static void ClearInstance()
	{
		instance = null;
	}

	/// <summary>
	/// Asks the ad server for its ads when either kind is switched on by the config; runs on the
	/// game scene, which also drains APIManager's download queue for the ad images.
	/// </summary>
	public void InitData(bool showAds, bool showVideoAds)
	{
		this.showAds = showAds;
		this.showVideoAds = showVideoAds;
		if (!showAds && !showVideoAds)
		{
			return;
		}
		gameScene = Camera.main.GetComponent<GameScene>();
		gameScene.StartCoroutine(APIManager.GetInstance().Download());
		APIManager.GetInstance().getAllAds();
	}

	/// <summary>
	/// Called with the ad server's answer on a request thread; the work moves to the main
	/// thread.
	/// </summary>
	public void onSuccess(object jsonObject)
	{
		IDictionary answer = (IDictionary)jsonObject;
		IList ads = answer["ads"] as IList;
		IList videoAds = answer["video_ads"] as IList;
		gameScene.RunOnMainThread(delegate {
			if (showVideoAds && videoAds != null)
			{
				AdvertManager.GetInstance().InitAdverts(videoAds);
			}
			if (showAds && ads != null)
			{
				adData = ChooseAd(ads);
				if (adData != null)
				{
					adData.setActionUrl();
					adIcon = (Object.Instantiate(Resources.Load("Prefabs/AdIcon")) as GameObject).GetComponent<AdIconScript>();
					AdImagesDataLoader.GetInstance().getAdIconsAndImages(adData, false);
				}
			}
		});
	}

	/// <summary>
	/// Picks an ad by probability, leaving out the one the player already followed; null when
	/// none is left.
	/// </summary>
	private AdData ChooseAd(IList ads)
	{
		string followedId = PlayerPrefs.GetString(AD_APP_ID, string.Empty);
		IList candidates = new ArrayList();
		int total = 0;
		for (int i = 0; i < ads.Count; i++)
		{
			AdData ad = new AdData(ads[i]);
			if (!ad.id.ToString().Equals(followedId) && ad.probability > 0)
			{
				candidates.Add(ad);
				total += ad.probability;
			}
		}
		int roll = Random.Range(0, total);
		for (int i = 0; i < candidates.Count; i++)
		{
			AdData ad = (AdData)candidates[i];
			roll -= ad.probability;
			if (roll < 0)
			{
				return ad;
			}
		}
		return null;
	}

	/// <summary>
	/// Called when the player follows the ad to its store page. After REWARD_DELAY seconds of
	/// play the server is told the reward was received; a feather reward is then added here and
	/// reaches the server with the next cage sync, like every other balance change.
	/// </summary>
	public void SetRewardTimer()
	{
		AdData rewardedAd = adData;
		if (rewardedAd.rewardType.Equals(AdData.REWARD_TYPE_NONE))
		{
			return;
		}
		Timer timer = new Timer(REWARD_DELAY, false, true);
		timer.completeTimerHandler += delegate {
			timer.Dispose(gameScene);
			var requestObject = new APIManager.RequestObject();
			requestObject.onSuccess += delegate(object response) {
				gameScene.RunOnMainThread(delegate {
					if (rewardedAd.rewardType.Equals(AdData.REWARD_TYPE_FEATHER))
					{
						ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_ADD_FEATHER, rewardedAd.rewardValue, false);
						Util.AnimateMoney(rewardedAd.rewardValue.ToString(), gameScene);
					}
				});
			};
			APIManager.GetInstance().setAdRewardRecieved(rewardedAd.id, rewardedAd.rewardType, rewardedAd.rewardValue, REWARD_POSITION, requestObject);
		};
		gameScene.AddUpdateable(timer);
	}

	public void DestroyAdIcon()
	{
		if (adIcon != null)
		{
			Object.Destroy(adIcon.gameObject);
			adIcon = null;
		}
	}
}
