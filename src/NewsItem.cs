/*
 * One news row. InitNewsItem fills the title and description, starts the image downloads, and
 * wires the tutorial button to close the news dialog and open the dynamic tutorial with this
 * entry. LoadImages fetches the header image, whose callback sets the texture, plus numbered
 * tutorial cards into a per-news folder.
 */
using UnityEngine;
using System.IO;
using System;
using data;
using manager;
using util;

public class NewsItem : MonoBehaviour {

	public UITexture texture;
	public UILabel title;
	public UILabel desc;
	public UIButton tutorialBtn;
	private GameScene gameScene;
	private NewsData newsData;


	public void InitNewsItem(NewsData curData){
				// newsData must be set before LoadImages, because its card loop reads this field
				// rather than its argument.
				newsData = curData; 
				gameScene = Camera.main.GetComponent<GameScene>(); 
				title.text = newsData.title; 
				desc.text = newsData.descrpition; 
				LoadImages(newsData);
		if (curData.tutorialCards == 0) { 
						tutorialBtn.gameObject.SetActive(false); 
		} else {
			EventDelegate.Add( tutorialBtn.onClick, delegate(){  
							gameScene.newsDialog.Hide(); 
							gameScene.tutorialDialogDynamic.Show(false); 
							gameScene.tutorialDialogDynamic.InitDynamicTutorialDialog(newsData); 
							} ); 
		}
		// The button ends up visible only for a positive card count.
		if (newsData.tutorialCards > 0) { 
						tutorialBtn.gameObject.SetActive(true); 
		} else {
						tutorialBtn.gameObject.SetActive(false); 
		}
	}

	private void LoadImages(NewsData curData){
				string destinationDirectory = Constants.NEWS_PATH; 
				try {
						if (!Directory.Exists(destinationDirectory)) {
								Directory.CreateDirectory(destinationDirectory); 
						}

						HttpClientManager.getInstance().Download(curData.imgUrl, destinationDirectory, false, new HttpClientManager.DownloadCompleted(ImgDownloadComplete));
		if (curData.tutorialCards != 0) { 
			destinationDirectory += "/" + curData.id; 
			if (!Directory.Exists(destinationDirectory)) {
				Directory.CreateDirectory(destinationDirectory);
			}
			for (int i = 0; i<newsData.tutorialCards; i++) {
				// Cards are numbered from 1: id 7 with 3 cards fetches 7/1.png, 7/2.png and
				// 7/3.png from NEWS_URL into NEWS_PATH/7.
				string curUrl = Constants.NEWS_URL + newsData.id + "/" + (i+1) + ".png";
				HttpClientManager.getInstance().Download(curUrl, destinationDirectory, false, null);
			}
		}
				} catch (Exception e) {
						Debug.Log(e.Message + "\n" + e.StackTrace); 
				}
	}

	public void ImgDownloadComplete(string path){
		// Falls back to a UITexture on this object; without one, the download result is dropped.
		if (texture == null) {
			texture = GetComponent<UITexture>();
			if (texture == null) {
				return; 
			}
		}
		texture.mainTexture = loader.DataLoader.getInstance().textures[path]; 
	}
}
