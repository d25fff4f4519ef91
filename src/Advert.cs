/// <summary>
/// One rewarded-video network. Subclasses wire the network's callbacks to the Fire methods,
/// which report to AdvertManager.
/// </summary>
public abstract class Advert
{
	public VideoAdData adData;

	/// <summary>
	/// Views of this ad in the current limit period.
	/// </summary>
	public int curCount;

	/// <summary>
	/// Set by Init so the network's callbacks are hooked only once.
	/// </summary>
	protected bool initStarted;

	public abstract void Init();

	public abstract bool IsReady();

	public abstract void Show();

	/// <summary>
	/// The network has (or no longer has) a video ready; AdvertManager asks every network again
	/// through IsReady, so the flag itself is not kept.
	/// </summary>
	public void FireCachedEvent(bool available)
	{
		AdvertManager.GetInstance().OnAdAvailabilityChanged();
	}

	public void FireStartedEvent()
	{
		AdvertManager.GetInstance().OnAdStarted(this);
	}

	/// <summary>
	/// The video was watched to the end: the reward is due.
	/// </summary>
	public void FireCompleteEvent()
	{
		AdvertManager.GetInstance().OnAdCompleted(this);
	}
}
