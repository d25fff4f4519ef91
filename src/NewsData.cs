using System.Collections;
using System.Collections.Generic;
using util;

/// <summary>
/// One news entry: a headline image and text, and optionally a tutorial of tutorialCards cards
/// whose images are NEWS_URL + id + "/1.png"… and whose texts are in texts.
/// </summary>
public class NewsData
{
	public string id;
	public string title;
	public string descrpition;
	public string imgUrl;
	public int tutorialCards;
	public long dateReleased;
	public IList<string> texts = new List<string> ();

	public NewsData (IDictionary json)
	{
		id = json ["id"].ToString ();
		title = Util.OptString (json, "title", string.Empty);
		descrpition = Util.OptString (json, "description", string.Empty);
		imgUrl = Util.OptString (json, "img_url", string.Empty);
		tutorialCards = Util.OptInt (json, "tutorial_cards", 0);
		dateReleased = Util.OptLong (json, "date_released", 0);
		if (json.Contains ("texts")) {
			foreach (object text in (IList)json ["texts"]) {
				texts.Add (text.ToString ());
			}
		}
	}
}
