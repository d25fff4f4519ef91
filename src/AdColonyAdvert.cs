/// <summary>
/// Adapts the AdColony SDK to the Advert base for one rewarded-video zone. Init runs once per
/// instance: it routes the SDK's video-start, reward-result and availability callbacks to the base
/// Fire events (completion only on a successful reward), then configures the SDK; IsReady and Show
/// query and play that zone.
/// </summary>
public class AdColonyAdvert : Advert
{
	private readonly string APP_ID = "YOUR_ADCOLONY_APP_ID";
	private readonly string ZONE_ID = "YOUR_ADCOLONY_ZONE_ID";

	public AdColonyAdvert (VideoAdData data, int count)
	{
		this.adData = data;
		this.curCount = count;
	}

	public override void Init ()
	{
		if (initStarted) {
			return;
		}
		initStarted = true;
		AdColony.OnVideoStarted = (FireStartedEvent);
		AdColony.OnV4VCResult = ((bool success, string name, int amount) => {
			if (success) {
				FireCompleteEvent();
			}
		});
		AdColony.OnAdAvailabilityChange = (bool available, string zoneID) => {
			if (available) {
				FireCachedEvent (true);
			} else {
				FireCachedEvent (false);
			}
		};

		AdColony.Configure ("version:1.0,store:google", APP_ID, new string[] { ZONE_ID });
	}

	public override bool IsReady ()
	{
		return AdColony.IsV4VCAvailable (ZONE_ID);
	}
		
	public override void Show ()
	{
		AdColony.ShowV4VC (false, ZONE_ID);
	}
	
}
