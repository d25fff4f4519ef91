// Stand-in for the AdColony video-ad SDK's static AdColony class: no ad network here, so no zone has
// an ad until a test calls MakeAdReady; showing a ready rewarded ad plays it at once (started, then
// a successful reward result) and uses it up.
using System;
using System.Collections.Generic;

public static class AdColony
{
	static readonly HashSet<string> readyZones = new HashSet<string>();

	public static Action OnVideoStarted;
	/// <summary>Arguments: success, reward name, reward amount.</summary>
	public static Action<bool, string, int> OnV4VCResult;
	public static Action<bool, string> OnAdAvailabilityChange;

	public static void Configure(string appVersion, string appId, string[] zoneIds)
	{
	}

	/// <summary>Test hook: gives the zone one ready ad and reports it as available.</summary>
	public static void MakeAdReady(string zoneId)
	{
		readyZones.Add(zoneId);
		if (OnAdAvailabilityChange != null)
		{
			OnAdAvailabilityChange(true, zoneId);
		}
	}

	public static bool IsV4VCAvailable(string zoneId)
	{
		return readyZones.Contains(zoneId);
	}

	public static void ShowV4VC(bool popup, string zoneId)
	{
		if (!readyZones.Remove(zoneId))
		{
			return;
		}
		if (OnVideoStarted != null)
		{
			OnVideoStarted();
		}
		if (OnV4VCResult != null)
		{
			OnV4VCResult(true, string.Empty, 0);
		}
		if (OnAdAvailabilityChange != null)
		{
			OnAdAvailabilityChange(false, zoneId);
		}
	}
}
