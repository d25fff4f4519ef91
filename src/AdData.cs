/*
 * Holds one ad from the ad server: fields parsed from a deserialized JSON object, plus icon and
 * image textures that the download callbacks in AdImagesDataLoader and AdDialogScript attach
 * afterwards through the setters.
 */
using System;
using System.Collections;
using UnityEngine;
using util;

public class AdData {
	
	public static readonly string REWARD_TYPE_NONE = "none";
	public static readonly string REWARD_TYPE_FEATHER = "feather";
	public static readonly string REWARD_TYPE_CREATURE = "creature";
	public static readonly string REWARD_TYPE_ITEM = "item";

    private static readonly string INTERSTATIAL_REFERRER = "referrer=" + Util.UrlEncode("utm_source=fishadventureseasons&utm_medium=x&utm_content=interstatial");


    #region Private Properties
    private Texture2D icon;
	private Texture2D image;
	#endregion

	#region Public Properties
    /// <summary>
    /// PlayNow stores this in PlayerPrefs, and AdIconScript uses it as the key for the per-ad
    /// showing count.
    /// </summary>
    public int id;
    public int probability;
	public string iconUrl;
	public string imageUrl;
	public string actionUrl;
	public string title;
	public string description;
	public string packageName;
	public string rewardType;
	public int rewardValue;
	/// <summary>
	/// Cap on automatic full-screen showings, compared by AdIconScript against the stored count.
	/// </summary>
	public int fullscreenCount;
	#endregion
	
	public AdData ()
	{
	}

	/// <summary>
	/// Each value is read through ToString, so a JSON number such as 12 becomes "12" and int.Parse
	/// gives 12; a non-dictionary argument, an absent or null key, or a numeric field whose text is
	/// not an integer makes the constructor throw.
	/// </summary>
	public AdData (object data)
	{
		IDictionary dictionary = data as IDictionary;
		id = int.Parse (dictionary ["ad_id"].ToString ());
		probability = int.Parse (dictionary ["probability"].ToString ());
		iconUrl = dictionary ["icon_url"].ToString ();
		imageUrl = dictionary ["image_url"].ToString ();
		actionUrl = dictionary ["action_url"].ToString ();
		title = dictionary ["title"].ToString ();
		description = dictionary ["description"].ToString ();
		packageName = dictionary ["package_name"].ToString ();
		rewardType = dictionary ["reward_type"].ToString ();
		rewardValue = int.Parse (dictionary ["reward_value"].ToString ());
		fullscreenCount = int.Parse (dictionary ["fullscreen_count"].ToString ());
	}

	public void setImage (Texture2D image)
	{
		this.image = image;
	}

	public void setIcon (Texture2D icon)
	{
		this.icon = icon;
	}

	public Texture2D getImage ()
	{
		return image;
	}

	public Texture2D getIcon ()
	{
		return icon;
	}

	public void setActionUrl(){
		if(AdConstants.CONFIG_VERSION.Equals(AdConstants
		                                     .GOOGLE_VERSION)){
			actionUrl = AdConstants.GOOGLE_PLAY_MARKET_URL+packageName+"&"+INTERSTATIAL_REFERRER;
		}else if(AdConstants.CONFIG_VERSION.Equals(AdConstants.AMAZON_VERSION)){
			actionUrl = AdConstants.AMAZON_APP_STORE_URL+packageName+"&"+INTERSTATIAL_REFERRER;
		}
	}
	
}
