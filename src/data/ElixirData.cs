/*
 * Serializable record for an elixir's id, price, hue and chest odds, plus a list of
 * count/probability pairs; it has no parsing of its own, only an empty constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using util;

namespace data
{
	[Serializable()]
	public class ElixirData
	{
		public int id;
		public string name;
		public int count;
		public int price;
		public int hue;
		public string priceCurrency;
		public int chestProbability;
		public int addedElixirCount;
		public IList<CountProbability> countProbability = new List<CountProbability>();

		public class CountProbability
		{
			public int countProbability;
			public int count;
		}

		public ElixirData ()
		{
		}
	}
}
