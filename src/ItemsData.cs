using System.Collections.Generic;
using System.Globalization;
using System.Xml;

/// <summary>
/// Item parameters from items_data.xml: one "item" element per item id with its standing points
/// (point1_x, point1_y… in pixels; absent points stay float.MinValue) and its "keyframe"
/// children.
/// </summary>
public class ItemsData
{
	private Dictionary<string, ItemParams> items = new Dictionary<string, ItemParams> ();
	private ItemParams lastItem;

	public class ItemParams
	{
		public string id;
		public float point1X = float.MinValue;
		public float point1Y = float.MinValue;
		public float point2X = float.MinValue;
		public float point2Y = float.MinValue;
		public float point3X = float.MinValue;
		public float point3Y = float.MinValue;

		/// <summary>
		/// Keyframe indexes by keyframe name plus attribute, e.g. "openstart", "openend", "openloop".
		/// </summary>
		public Dictionary<string, int> keyFrames = new Dictionary<string, int> ();
	}

	/// <summary>
	/// Adds the item of an "item" element; an item with an id seen before replaces it.
	/// </summary>
	public void AddItem (XmlAttributeCollection attributes)
	{
		lastItem = new ItemParams ();
		lastItem.id = attributes ["id"].Value;
		lastItem.point1X = ReadPoint (attributes, "point1_x");
		lastItem.point1Y = ReadPoint (attributes, "point1_y");
		lastItem.point2X = ReadPoint (attributes, "point2_x");
		lastItem.point2Y = ReadPoint (attributes, "point2_y");
		lastItem.point3X = ReadPoint (attributes, "point3_x");
		lastItem.point3Y = ReadPoint (attributes, "point3_y");
		items [lastItem.id] = lastItem;
	}

	private static float ReadPoint (XmlAttributeCollection attributes, string name)
	{
		XmlAttribute attribute = attributes [name];
		return attribute == null ? float.MinValue : float.Parse (attribute.Value, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Adds a keyframe element ("name" plus numeric attributes) to the item added last; nodes
	/// without attributes (text, comments) are skipped.
	/// </summary>
	public void AddFrame (XmlAttributeCollection attributes)
	{
		if (attributes == null || attributes ["name"] == null) {
			return;
		}
		string name = attributes ["name"].Value;
		foreach (XmlAttribute attribute in attributes) {
			if (attribute.Name != "name") {
				lastItem.keyFrames [name + attribute.Name] = int.Parse (attribute.Value);
			}
		}
	}

	/// <summary>
	/// Null when the file has no entry for the item, or the item has no id (the chest).
	/// </summary>
	public ItemParams GetItemParamsById (string itemId)
	{
		ItemParams itemParams = null;
		if (itemId != null)
			items.TryGetValue (itemId, out itemParams);
		return itemParams;
	}
}
