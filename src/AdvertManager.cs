using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using manager;
using util;

/// <summary>
/// Rewarded videos. Holds one Advert per video network the ad server lists, limits the views to
/// config video_ads_limit per video_ads_limit_delay minutes (and each ad to its own view_conut
/// in that period), picks among the ready networks by their probability and runs the caller's
/// reward once the video was watched to the end.
/// </summary>
public class AdvertManager
{
	public static readonly string VUNGLE = "vungle";
	public static readonly string ADCOLONY = "adcolony";

	private static AdvertManager instance;

	private IList<Advert> adverts = new List<Advert>();

	/// <summary>
	/// Reward of the video on screen; cleared once it has run.
	/// </summary>
	private Action onAdCompleted;

	/// <summary>
	/// Name of the last video shown, for the analytics of its reward.
	/// </summary>
	public string curAdName;

	public static AdvertManager GetInstance()
	{
		if (instance == null)
		{
			instance = new AdvertManager();
		}
		return instance;
	}

	/// <summary>
	/// Builds and starts one Advert for each "video_ads" entry of the ad server whose name is a
	/// known network; entries of other networks are skipped. The networks' callbacks are static,
	/// so the adverts are built once a run; later answers only refresh the video button.
	/// </summary>
	public void InitAdverts(IList videoAdsJson)
	{
		if (adverts.Count > 0)
		{
			OnAdAvailabilityChanged();
			return;
		}
		bool periodRunning = CurrentPeriod() != null;
		for (int i = 0; i < videoAdsJson.Count; i++)
		{
			VideoAdData data = new VideoAdData((IDictionary)videoAdsJson[i]);
			// Counts kept from a period that has ended no longer apply.
			int count = periodRunning ? PreferenceManager.getInstance().GetAdCountByName(data.adName) : 0;
			Advert advert = null;
			if (data.adName.Equals(VUNGLE))
			{
				advert = new VungleAdvert(data, count);
			}
			else if (data.adName.Equals(ADCOLONY))
			{
				advert = new AdColonyAdvert(data, count);
			}
			if (advert != null)
			{
				adverts.Add(advert);
				advert.Init();
			}
		}
		OnAdAvailabilityChanged();
	}

	public bool AdExists()
	{
		return ViewsInPeriod() < DataManager.GetInstanse().userData.configData.videoAdsLimit && ReadyAdverts().Count > 0;
	}

	/// <summary>
	/// Plays a video of a ready network, chosen by probability; onComplete runs when it was
	/// watched to the end. Callers check AdExists first.
	/// </summary>
	public void ShowAd(Action onComplete)
	{
		IList<Advert> ready = ReadyAdverts();
		int total = 0;
		for (int i = 0; i < ready.Count; i++)
		{
			total += Math.Max(ready[i].adData.adProbability, 0);
		}
		int roll = UnityEngine.Random.Range(0, Math.Max(total, 1));
		Advert chosen = ready[0];
		for (int i = 0; i < ready.Count; i++)
		{
			roll -= Math.Max(ready[i].adData.adProbability, 0);
			if (roll < 0)
			{
				chosen = ready[i];
				break;
			}
		}
		curAdName = chosen.adData.adName;
		onAdCompleted = onComplete;
		chosen.Show();
	}

	/// <summary>
	/// A started video counts as a view, for its own network and for the period.
	/// </summary>
	public void OnAdStarted(Advert advert)
	{
		advert.curCount++;
		PreferenceManager.getInstance().SetAdCountByName(advert.adData.adName, advert.curCount);
		IDictionary period = CurrentPeriod();
		if (period == null)
		{
			period = new Dictionary<string, object>();
			period["time"] = Util.GetUnixTimestamp(DateTime.Now);
		}
		period["count"] = Util.OptInt(period, "count", 0) + 1;
		PreferenceManager.getInstance().SetFirstVideoTimeAndCount(Json.Serialize(period));
	}

	public void OnAdCompleted(Advert advert)
	{
		Action reward = onAdCompleted;
		onAdCompleted = null;
		if (reward != null)
		{
			reward();
		}
		OnAdAvailabilityChanged();
	}

	/// <summary>
	/// Shows the free-feathers video button of the game scene while a video can be played.
	/// </summary>
	public void OnAdAvailabilityChanged()
	{
		GameScene gameScene = Camera.main.GetComponent<GameScene>();
		if (gameScene == null)
		{
			return;
		}
		if (AdExists())
		{
			gameScene.ShowGetFreeSeastarBtn();
		}
		else
		{
			gameScene.HideGetFreeSeastarBtn();
		}
	}

	private IList<Advert> ReadyAdverts()
	{
		IList<Advert> ready = new List<Advert>();
		for (int i = 0; i < adverts.Count; i++)
		{
			if (adverts[i].curCount < adverts[i].adData.viewCount && adverts[i].IsReady())
			{
				ready.Add(adverts[i]);
			}
		}
		return ready;
	}

	private int ViewsInPeriod()
	{
		IDictionary period = CurrentPeriod();
		return period == null ? 0 : Util.OptInt(period, "count", 0);
	}

	/// <summary>
	/// The running limit period ("preference.video.json": time of its first video and the
	/// view count), or null when none runs. Once a period is over, every count starts again
	/// from zero.
	/// </summary>
	private IDictionary CurrentPeriod()
	{
		string json = PreferenceManager.getInstance().GetFirstVideoTimeAndCount();
		if (string.IsNullOrEmpty(json))
		{
			return null;
		}
		IDictionary period = (IDictionary)Json.Deserialize(json);
		long periodLength = DataManager.GetInstanse().userData.configData.videoAdsLimitDelayMin * 60000L;
		if (Util.GetUnixTimestamp(DateTime.Now) - Util.OptLong(period, "time", 0) < periodLength)
		{
			return period;
		}
		PreferenceManager.getInstance().SetFirstVideoTimeAndCount(string.Empty);
		for (int i = 0; i < adverts.Count; i++)
		{
			adverts[i].curCount = 0;
			PreferenceManager.getInstance().SetAdCountByName(adverts[i].adData.adName, 0);
		}
		return null;
	}
}
