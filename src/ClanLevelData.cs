using System.Collections;
using System.Collections.Generic;
using util;

/// <summary>
/// One clan level from "clan_levels": the club exp range of the level and its boosts.
/// </summary>
public class ClanLevelData
{
	public int Level { get; set; }

	public int MinExp { get; set; }

	public int MaxExp { get; set; }

	public IList<ClubBoostData> ClanBoostsList { get; set; }

	public ClanLevelData (IDictionary json)
	{
		Level = Util.OptInt (json, "level", 0);
		MinExp = Util.OptInt (json, "min_exp", 0);
		MaxExp = Util.OptInt (json, "max_exp", 0);
		ClanBoostsList = new List<ClubBoostData> ();
		if (json.Contains ("boosts")) {
			foreach (object boost in (IList)json ["boosts"]) {
				ClanBoostsList.Add (new ClubBoostData ((IDictionary)boost));
			}
		}
	}

	/// <summary>
	/// The summed percent of this level's boosts of the given type; 0 when there is none.
	/// </summary>
	public int getBoostValueByType (string boostType)
	{
		int value = 0;
		foreach (ClubBoostData boost in ClanBoostsList) {
			if (boost.ClubBoostType.Equals (boostType)) {
				value += boost.ClubBoostValue;
			}
		}
		return value;
	}
}
