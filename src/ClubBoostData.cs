using System.Collections;
using util;

/// <summary>
/// A bonus a clan level gives its members: ClubBoostValue percent of the boost type.
/// </summary>
public class ClubBoostData
{
	public static readonly string BOOST_TYPE_SPIN_UPGRADE = "spin_upgrade";

	public string ClubBoostType { get; set; }

	public int ClubBoostValue { get; set; }

	public string BoostName { get; set; }

	public ClubBoostData (IDictionary json)
	{
		ClubBoostType = Util.OptString (json, "type", string.Empty);
		ClubBoostValue = Util.OptInt (json, "value", 0);
		BoostName = Util.OptString (json, "name", string.Empty);
	}
}
