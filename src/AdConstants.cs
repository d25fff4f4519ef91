/*
 * Shared fixed values for the ad code: the ad server address, which ends in '?' so APIManager
 * appends "t=" straight after it, the app and market values sent with ad requests, the folder for
 * downloaded ad images, and store links.
 */
using System;
using UnityEngine;

public class AdConstants
{
    /**
     * AD_ROTATOR_SERVER_URL server url to get ad
     */
    public static readonly string AD_ROTATOR_SERVER_URL = "http://ads.example/appservice/api.php?";
    
	public static readonly string appName = "fishadventureseasons";
	/// <summary>
	/// Pixels per world unit; a 64-pixel texture edge spans 0.64 units.
	/// </summary>
	public static readonly int PIXEL_TO_UNIT = 100;
	public static readonly string CONFIG_VERSION = "2";
	public static readonly string SHOP_BACKGROUND_PATH = Application.persistentDataPath + "/backgrounds";
	
	public static readonly int GOOGLE_VERSION = 1;
	public static readonly int AMAZON_VERSION = 2;
	public static readonly int WINDOWS_VERSION = 3;
	public static readonly int IOS_VERSION = 4;
	
	public static readonly string WINDOWS_MARKET_URL = "http://store.example/windows/app/pet-game";
    public static readonly string IOS_APP_STORE_URL = "https://store.example/ios/app/pet-game";
	public static readonly string GOOGLE_PLAY_MARKET_URL = String.Empty;
	public static readonly string AMAZON_APP_STORE_URL = String.Empty;
}
