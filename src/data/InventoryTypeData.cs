/*
 * Per-inventory-type capacity limits and the feather price for expansion, read from JSON;
 * birds_limit is given a fallback of 10 and the other fields 0.
 */
using System;
using System.Collections;
using texturePacker;

namespace data
{
	[Serializable()]
	public class InventoryTypeData
	{
		public int id;
		public int maxBirds;
		public int maxItems;
		public int expandPrice;
		
		public InventoryTypeData(IDictionary json)
		{
			id = util.Util.OptInt(json, "id", 0);
			maxBirds = util.Util.OptInt(json, "birds_limit", 10);
			maxItems = util.Util.OptInt(json, "items_limit", 0);
			expandPrice = util.Util.OptInt(json, "expand_feather", 0);
		}
	}
}
