using System.Collections;
using util;

/// <summary>
/// A time-limited special offer of the player ("user_offers"). EndDate is the number of seconds
/// left; SpecialOfferManager counts it down once a second.
/// </summary>
public class OfferData
{
	public string OfferId { get; set; }

	public string UserOfferId { get; set; }

	public string Name { get; set; }

	public string Description { get; set; }

	public long EndDate { get; set; }

	public RewardData rewardData { get; set; }

	public OfferData (IDictionary json)
	{
		OfferId = json ["offer_id"].ToString ();
		UserOfferId = Util.OptString (json, "user_offer_id", string.Empty);
		Name = Util.OptString (json, "name", string.Empty);
		Description = Util.OptString (json, "description", string.Empty);
		EndDate = Util.OptLong (json, "time_left", 0);
		rewardData = new RewardData ((IDictionary)json ["reward"]);
	}
}
