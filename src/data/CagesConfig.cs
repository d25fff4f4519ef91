/*
 * Holds a cage's level, price and purchase currency, either filled from a JSON dictionary or left
 * at defaults by the empty constructor.
 */
using System;
using System.Collections;

namespace data
{
	[Serializable()]
	public class CagesConfig
	{

		public int level;

		public int price;

		public int index; 

		private int cageBuyType = TYPE_COIN;
		
		public static int TYPE_COIN = 1;
		public static int TYPE_FEATHER = TYPE_COIN + 1;

		public CagesConfig (IDictionary json)
		{
			level = util.Util.OptInt (json, "level", 0);			
			price = util.Util.OptInt (json, "price", 0);

			setType (util.Util.OptString (json, "type", null));
		}
		public CagesConfig ()
		{
		}

		public void setType (string type)
		{
			// Only the exact string "coin" selects coins; any other value, null included, makes
			// the cage feather-priced (type 2).
			if ("coin".Equals (type)) {
				cageBuyType = TYPE_COIN;
			} else {
				cageBuyType = TYPE_FEATHER;
			}
		}

		public int getType ()
		{
			return cageBuyType;
		}
	}
}
