using System.Collections;
using util;

/// <summary>
/// The few fields of a bird (a "parrot" reply) needed to preview it without adding it to a tank:
/// its specie and colours for the preview, and what it sells for.
/// </summary>
public class OptimalData
{
	public string specie;
	public IList colours;
	public int sellPriceCoins;

	public OptimalData (IDictionary json)
	{
		specie = json ["specie"].ToString ();
		sellPriceCoins = Util.OptInt (json, "sell_price_coins", 0);
		if (json.Contains ("properties")) {
			colours = (IList)((IDictionary)json ["properties"]) ["colours"];
		}
	}
}
