// Stand-in for the Google Analytics v4 plugin (GoogleAnalyticsV4, EventHitBuilder): nothing is
// sent anywhere; screens and events are only printed to the log.
using UnityEngine;

public class EventHitBuilder
{
	string category;
	string action;
	string label;
	long value;

	public EventHitBuilder SetEventCategory(string category)
	{
		this.category = category;
		return this;
	}

	public EventHitBuilder SetEventAction(string action)
	{
		this.action = action;
		return this;
	}

	public EventHitBuilder SetEventLabel(string label)
	{
		this.label = label;
		return this;
	}

	public EventHitBuilder SetEventValue(long value)
	{
		this.value = value;
		return this;
	}

	public override string ToString()
	{
		return category + " / " + action + " / " + label + " / " + value;
	}
}

[StandIn]
public class GoogleAnalyticsV4 : MonoBehaviour
{
	public string bundleVersion;

	public void LogScreen(string title)
	{
		Debug.Log("Analytics screen: " + title);
	}

	public void LogEvent(EventHitBuilder builder)
	{
		Debug.Log("Analytics event: " + builder);
	}
}
