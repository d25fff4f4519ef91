/*
 * Parses a named list of integer hue ranges from a JSON dictionary. The flat "range" array is read
 * as consecutive min,max pairs and kept both raw in rangeList and as RangeData objects in range.
 */
using System.Collections;
using System.Collections.Generic;

public class HsvRangeData
{
	public string name;
	public IList<RangeData> range = new List<RangeData>();
	public int[] rangeList;

	public HsvRangeData (IDictionary json)
	{
		name = util.Util.OptString (json, "name", null);
		IList<object> rangeStrJson = (List<object>) json ["range"];
		rangeList = new int[rangeStrJson.Count];
		RangeData rangeData = null;
		// Steps by two, so the array needs an even length; for example [0,30,200,255] yields the
		// ranges 0–30 and 200–255.
		for (int i = 0; i < rangeStrJson.Count; i+=2)
		{
			rangeList[i] = int.Parse (rangeStrJson[i].ToString());
			rangeList[i+1] = int.Parse (rangeStrJson[i+1].ToString ());
			rangeData = new RangeData();
			rangeData.min = rangeList[i];
			rangeData.max = rangeList[i + 1];
			range.Add(rangeData);
		}
	}
	
	public class RangeData
	{
		public int min;
		public int max;
	}
}
