// Stand-in for the Vungle video-ad SDK (Vungle, AdFinishedEventArgs): no ad network here, so no ad is
// cached until a test calls MakeAdReady; playing a cached ad plays it at once (started, then finished
// as a completed view) and uses it up.
using System;
using System.Collections.Generic;

public class AdFinishedEventArgs
{
	public bool IsCompletedView { get; set; }
}

public static class Vungle
{
	static bool adReady;

	public static event Action onAdStartedEvent;
	public static event Action onCachedAdAvailableEvent;
	public static event Action<AdFinishedEventArgs> onAdFinishedEvent;

	public static void init(string androidAppId, string iosAppId, string windowsAppId)
	{
	}

	/// <summary>Test hook: caches one ad and reports it as available.</summary>
	public static void MakeAdReady()
	{
		adReady = true;
		if (onCachedAdAvailableEvent != null)
		{
			onCachedAdAvailableEvent();
		}
	}

	public static bool isAdvertAvailable()
	{
		return adReady;
	}

	public static void playAdWithOptions(Dictionary<string, object> options)
	{
		if (!adReady)
		{
			return;
		}
		adReady = false;
		if (onAdStartedEvent != null)
		{
			onAdStartedEvent();
		}
		if (onAdFinishedEvent != null)
		{
			onAdFinishedEvent(new AdFinishedEventArgs { IsCompletedView = true });
		}
	}
}
