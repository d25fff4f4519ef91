/*
 * One reward entry. Init shows coin or feather rewards as a sprite with the amount, and creature
 * or theme rewards as a downloaded texture with the reward's name. For those two types, the image
 * url and local folder are kept in fields. LoadImage uses them to fetch the file, and
 * ImgDownloadComplete uses them to check that a finished download belongs to this entry before
 * taking the cached texture. Types outside these four only store the data and type.
 */
using UnityEngine;
using data;
using util;
using System.IO;
using System;
using manager;
using loader;

public class SpecialRewardIIem : MonoBehaviour {
    public UISprite rewardImage; 
    public UISprite plusImage; 
    public UITexture rewardTexture; 
    public UILabel name; 
    public RewardData rewardData; 
    private static readonly string COIN = "coin"; 
    private static readonly string FEATHER = "feather";
    private string url;
    private string path;
    public RewardData.RewardType rewardType;    


    public void Init(RewardData rewardData, RewardData.RewardType type) { 
                this.rewardData = rewardData; 
                rewardType = type; 
                if (type == RewardData.RewardType.type_coin) {
                    rewardImage.gameObject.SetActive(true); 
                    rewardTexture.gameObject.SetActive(false); 
                    rewardImage.spriteName = COIN; 
                    name.text = string.Format("{0}", rewardData.CoinAmount);
                }
                else if (type == RewardData.RewardType.type_feather) { 
                    rewardImage.gameObject.SetActive(true); 
                    rewardTexture.gameObject.SetActive(false); 
                    rewardImage.spriteName = FEATHER; 
                    name.text = string.Format("{0}", rewardData.FeatherAmount);
                }     
                else if (type == RewardData.RewardType.type_creature) { 
                    rewardImage.gameObject.SetActive(false); 
                    rewardTexture.gameObject.SetActive(true); 
                    // The creature image is the creature id plus ".png" under the shop birds URL;
                    // themes below use ".jpg" under the backgrounds URL.
                    url = Constants.SHOP_BIRDS_URL + rewardData.CreatureId + ".png"; 
                    path = Constants.SHOP_BIRD_PATH;
                    LoadImage();
                    name.text = rewardData.CreatureName;
                }
                else if (type == RewardData.RewardType.type_theme) {
                    rewardImage.gameObject.SetActive(false); 
                    rewardTexture.gameObject.SetActive(true); 
                    url = Constants.SHOP_BACKGROUNDS_URL + rewardData.ThemeId + ".jpg"; 
                    path = Constants.SHOP_BACKGROUND_PATH; 
                    LoadImage();
                    name.text = rewardData.ThemeName;
                }
    }

    public void HidePlus() { 
                plusImage.gameObject.SetActive(false); 
    }

    public void LoadImage(){
        try {
            // Failures in creating the folder or starting the download are logged and swallowed.
            if (!Directory.Exists(path)) {
                Directory.CreateDirectory(path);
            }
            HttpClientManager.getInstance().Download(url, path, false, new HttpClientManager.DownloadCompleted(ImgDownloadComplete));
        } catch (Exception e) {
            Debug.Log(e.Message + "\n" + e.StackTrace);
        }
    }
    public void ImgDownloadComplete(string ImagePath){
        string curUrl = null; 
        string curPath = null; 
        if (url != null && ImagePath != null) {
            // Compares the last path segment including its slash: url .../42.png and path
            // .../42.png both give "/42.png"; a mismatch or a null leaves the texture unchanged.
            curUrl = url.Substring(url.LastIndexOf("/")); 
            curPath = ImagePath.Substring(ImagePath.LastIndexOf("/")); 
        } 
        if (curUrl == null || curPath == null || !curUrl.Equals(curPath)) {
            return; 
        }
        // The texture comes from the DataLoader cache, keyed by the returned path.
        rewardTexture.mainTexture = DataLoader.getInstance().textures[ImagePath]; 
    }
}
