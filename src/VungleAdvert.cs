/*
 * Reads one video ad entry and plays rewarded ads through the Vungle SDK. VideoAdData takes its
 * fields from a dictionary and falls back to defaults for missing keys. VungleAdvert starts the
 * SDK once and forwards its started, cached and finished events to the Advert fire methods. It
 * plays ads with the incentivized option.
 */
using System.Collections;
using System.Collections.Generic;
using util;

public class VideoAdData
{
	public string adID;
	public string adName;
	public int adProbability;
	public string rewardType;
	public int rewardValue;
	public int viewCount;

	public VideoAdData(IDictionary data)
	{
		adID = util.Util.OptString(data, "ad_id", string.Empty);
		adName = util.Util.OptString(data, "name", string.Empty);
		// Missing keys give a probability of 1, a reward of 1 feather and a view count of 5.
		adProbability = util.Util.OptInt(data, "probability", 1);
		rewardType = util.Util.OptString(data, "reward_type", "feather");
		rewardValue = util.Util.OptInt(data, "reward_value", 1);
		viewCount = util.Util.OptInt(data, "view_conut", 5);
	}
}

public class VungleAdvert : Advert
{
	private readonly string APP_ID = "YOUR_VUNGLE_APP_ID";

	private Dictionary<string, object> adParams = new Dictionary<string, object>();

	public VungleAdvert(VideoAdData data, int count)
	{
		adData = data;
		curCount = count;
	}

	public override void Init()
	{
		// The guard stops a second Init from adding "incentivized" again, which Dictionary.Add
		// would reject with an exception. It also stops the handlers from being subscribed twice.
		if (!initStarted)
		{
			initStarted = true;
			Vungle.init(APP_ID, string.Empty, string.Empty);
			adParams.Add("incentivized", "YES");
			Vungle.onAdStartedEvent += FireStartedEvent;
			Vungle.onCachedAdAvailableEvent += delegate
			{
				FireCachedEvent(true);
			};
			Vungle.onAdFinishedEvent += delegate(AdFinishedEventArgs args)
			{
				// Only completed views fire the complete event; a view cut short fires nothing.
				if (args.IsCompletedView)
				{
					FireCompleteEvent();
				}
			};
		}
	}

	public override bool IsReady()
	{
		return Vungle.isAdvertAvailable();
	}

	public override void Show()
	{
		Vungle.playAdWithOptions(adParams);
	}
}
