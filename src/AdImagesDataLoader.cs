/*
 * Downloads an ad's icon through APIManager and, in the completion callback, turns the cached
 * texture into the icon's sprite, sizes and places it, stores it on the AdData and sets the icon
 * ready so AdIconScript can schedule the dialog. The textures lookup by path finds only files
 * ending in jpg, jpeg or png.
 */
using System;
using UnityEngine;
using util;

public class AdImagesDataLoader
{
	public delegate void DownloadCompleted(String path);
	private static AdImagesDataLoader instance;
	private AdImagesDataLoader ()
	{
		
	}
	public static AdImagesDataLoader GetInstance ()
	{
		if (instance == null) {
			instance = new AdImagesDataLoader ();
		}
		return instance;
	}

	public void getAdIconsAndImages(AdData adData, bool isDynamic){
		if (Debug.isDebugBuild) {
			Debug.Log("getadiconsandimages");
		}
		APIManager.GetInstance().DownLoadAdIcon(adData.iconUrl, delegate(string path) {
			if (Debug.isDebugBuild) {
				Debug.Log("download ad icon complete");
			}
			AdIconScript adIcon = AdManager.GetInstance().adIcon;
			adIcon.adTexture = APIManager.GetInstance().textures[path] as Texture2D;
			adIcon.GetComponent<SpriteRenderer>().sprite = Sprite.Create(adIcon.adTexture, new Rect(0,0, adIcon.adTexture.width, adIcon.adTexture.height), new Vector2(0.5f, 0.5f));
            BoxCollider collider = adIcon.gameObject.GetComponent<BoxCollider>();
		    // The icon is 0.64 units across at orthographic size 3 and grows with the camera; at
		    // size 3 pixelSize is 64, so a 128-pixel texture gets scale 0.5.
		    Vector3 size = new Vector2(0.64f, 0.64f) * Camera.main.orthographicSize/AdIconScript.DEFAULT_CAMERA_SIZE;

		    Vector2 pixelSize = size * AdConstants.PIXEL_TO_UNIT;
            
            adIcon.gameObject.transform.localScale = new Vector3(pixelSize.x / adIcon.adTexture.width, pixelSize.y / adIcon.adTexture.height, 1);
            Vector2 srcPos = Camera.main.WorldToScreenPoint(size) - Camera.main.WorldToScreenPoint(Vector2.zero);
            
		    // Screen x is three fifths of the icon's on-screen width, and y is the icon's height
		    // above mid-screen.
		    adIcon.transform.position = Util.GetWorldPositionOnPlane(new Vector3(srcPos.x * 3/5, Screen.height / 2 + srcPos.y), 0);
		    adIcon.transform.position = new Vector3(adIcon.transform.position.x, adIcon.transform.position.y, 0);
		    // Collider size is the sprite's unscaled size at 100 pixels per unit, so the transform
		    // scale fits it to the drawn icon.
		    collider.size = new Vector2((float)adIcon.adTexture.width / AdConstants.PIXEL_TO_UNIT, (float)adIcon.adTexture.height / AdConstants.PIXEL_TO_UNIT);
			adData.setIcon(AdManager.GetInstance().adIcon.adTexture);
			adIcon.ready = true;
		});	
	}	
}
