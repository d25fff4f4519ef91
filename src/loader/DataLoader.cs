/*
 * Singleton that fills a download queue from the server's resource description and downloads the
 * files one at a time. loadCageResourcesAsync requests the description, and GetResourcesSuccess
 * hands it to the scene's main-thread runner. processResources appends bird, item and theme files
 * as URL and folder pairs, and DownloadCompleted starts each next download until onSuccess is
 * called. Single items and birds can be fetched on their own, birds through a separate queue. It
 * also caches textures and Spine materials by file path.
 */
using UnityEngine;
using System.Collections;
using item;
using manager;
using data;
using System.Collections.Generic;
using System.IO;
using util;

namespace loader {
	public class DataLoader {

		private static DataLoader instance = null;
		public GlobalScene scene {get; set;}
		private IDictionary getResourcesJson;
		/// <summary>
		/// Parallel to downloadDataPath: entry i is downloaded into the folder at the same index.
		/// </summary>
		public List<string> downloadDataURL = new List<string>();
		public List<string> downloadDataPath = new List<string>();
		private bool isInitilized;
		public delegate void OnDataLoadSuccess();
		public OnDataLoadSuccess onSuccess;
		/// <summary>
		/// Index of the download in progress; DownloadCompleted advances it.
		/// </summary>
		private int current = 0;

		/// <summary>
		/// Texture and material caches keyed by file path. Reset leaves them in place, and only the
		/// paused branch of loadCageResourcesAsync clears them.
		/// </summary>
		public Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
		public Dictionary<string, Material[]> allMaterials = new Dictionary<string, Material[]>();
		public List<string> downloadedPathList = new List<string>();
		public Texture2D noImage;

		private DataLoader(){
			noImage = Resources.Load<Texture2D>("Textures/NoImage");
		}

		public static DataLoader getInstance() {

			if (instance == null) {
				instance = new DataLoader();
			}
			// Called on every access, but AssignScene keeps the first scene it finds.
			AssignScene();

			return instance;
		}

		public static void ClearDir(string path){
			// Removes subfolders depth first, then the folder itself; Directory.Delete without the
			// recursive flag succeeds only once the folder holds no files.
			if(Directory.Exists(path)){
				string[] DirList = Directory.GetDirectories(path);
				for(int i=0; i<DirList.Length; i++){
					ClearDir(DirList[i]);
				}
			}
			Directory.Delete(path);
		}
		
		private static string PackFolder(string basePath, string name) {
			string path = basePath + "/" + name;
			// Both sides go through Path.GetFullPath, so a name like ../other that resolves
			// outside basePath is rejected with an IOException before any folder is created.
			string root = Path.GetFullPath(basePath + "/");
			if (!Path.GetFullPath(path).StartsWith(root, System.StringComparison.Ordinal)) {
				throw new IOException("Resource folder is outside of " + basePath + ": " + name);
			}
			return path;
		}
		
		private static void AssignScene() {
			if (instance.scene != null) return;

			// A GameScene on the main camera takes precedence over a LoadingScene; with neither,
			// scene stays null and is tried again on the next access.
			if (Camera.main.GetComponent<GameScene>() != null) {
				instance.scene = Camera.main.GetComponent<GameScene>();
			}else if (Camera.main.GetComponent<LoadingScene>() != null) {
				instance.scene = Camera.main.GetComponent<LoadingScene>();
			}
		}
		
		public void Reset() {
			getResourcesJson = null;
			downloadDataURL.Clear();
			downloadDataPath.Clear();
			isInitilized = false;
			onSuccess = null;
			current = 0;
			downloadedPathList.Clear();
		}

		public void loadCageResourcesAsync (CageData cageData, OnDataLoadSuccess onSuccess)
		{

			// A paused game resumes with the download queue kept but the cached textures and
			// materials dropped; otherwise the queue state is reset.
			if(InputController.gamePaused){
				//clean objects and items (Cage based objects)
				textures.Clear();
				allMaterials.Clear();
				//clean for shop view
				Camera.main.GetComponent<GameScene>().ShopDialogScript.UpdateObjects();

				InputController.gamePaused = false;
			}else{
				Reset ();
			}

			this.onSuccess = onSuccess;
			HttpClientManager.RequestObject request = new HttpClientManager.RequestObject();
			request.onSuccess +=new HttpClientManager.RequestOnSuccess(GetResourcesSuccess);
			// The response arrives in GetResourcesSuccess; the onSuccess stored above is called
			// only after the whole queue has downloaded.
			HttpClientManager.getInstance().getResources(Global.sizeString, "high", request);
		}
		
		public void GetResourcesSuccess (System.Object jsonObject)
		{
			getResourcesJson = (IDictionary) jsonObject;
			// A null response ends here with nothing queued. A non-null one is processed through
			// the scene's main-thread runner, so scene must already be assigned.
			if((object) getResourcesJson != null){
				scene.RunOnMainThread(processResources);
			}
			
		}
		
		private void processResources() {
			IDictionary jsonObject = getResourcesJson;
			
			try {
				// This order sets the download order: bird images, then the items XML and item
				// images, then theme images.
				processBirdResources(jsonObject); //bird
				processItemResources(jsonObject); //item
				processBackResources(jsonObject); //theme
				
			}catch(System.Exception e){
				Debug.Log(e.StackTrace);

				GlobalScene scene = Camera.main.GetComponent<LoadingScene>();
				if(scene == null) scene = Camera.main.GetComponent<GameScene>();

				// Any parse or folder error shows a quit-or-restart alert and sends the stack
				// trace.
				DialogManager.GetInstance().ShowAlertDialog(null,StringsConstants.JSON_ERROR,StringsConstants.quit,StringsConstants.restart, false,delegate() {
					scene.QuitApplication();
				},GlobalScene.RestartGame);
				HttpClientManager.getInstance().SendLog(e.StackTrace);
			}
			// Starts the chain; each completion calls DownloadCompleted, which fetches the next
			// entry.
			HttpClientManager.getInstance().Download(downloadDataURL[current], downloadDataPath[current], true, DownloadCompleted);
			
		}
		
		public void processBirdResources (IDictionary jsonObject)
		{
			string link = jsonObject["url"].ToString();
			DataManager.GetInstanse().birdPackPath = Application.persistentDataPath + "/birds";
			DataManager.GetInstanse().birdXmlPath = Application.persistentDataPath + "/birds/birds_xmls";
			List<object> birds = (List<object>) jsonObject["birds"];
			List<object> birdsXmls = (List<object>) jsonObject["birds_xmls"];
			// A missing birds list means nothing is queued for birds. Otherwise each species gets
			// its own folder, and each image URL is the base url plus the image name.
			if (birds == null) return;
			for (int i=0; i < birds.Count; i++) {
				
				IDictionary bird = (IDictionary) birds[i];
				
				string specie = bird["specie"].ToString();
				string birdPackPath = PackFolder(DataManager.GetInstanse().birdPackPath, specie);
				if(! Directory.Exists(birdPackPath)){
					Directory.CreateDirectory(birdPackPath);
				}
				List<object> birdAnimations = (List<object>) bird["images"];
				
				for(int j=0; j < birdAnimations.Count; j++) {
					string url= link + birdAnimations[j].ToString();
					downloadDataURL.Add(url);
					downloadDataPath.Add(birdPackPath);
				}
			}
			
		}
		
		private void processBackResources (IDictionary jsonObject)
		{
			string link = jsonObject ["url"].ToString ();
			Global.themeURL = link;
			IDictionary back = (IDictionary)jsonObject ["back"];
			
			
			string specie = back ["name"].ToString ();
			bool spine = Util.OptInt(back, "spine", 1) == 1;
			
			DataManager.GetInstanse ().backGroundId = specie;
			DataManager.GetInstanse ().backgroundPath = PackFolder(Application.persistentDataPath + "/backgrounds", specie);
			
			// An existing entry for this theme is not overwritten, so its stored spine flag is
			// kept.
			if(!DataManager.GetInstanse().userData.userThemeIdsDic.ContainsKey(specie)){
				DataManager.GetInstanse().userData.userThemeIdsDic.Add(specie, spine);
			}
			
			
			string backPackPath = DataManager.GetInstanse ().backgroundPath;
			if (!Directory.Exists (backPackPath)) {
				Directory.CreateDirectory (backPackPath);
			}
			
			List<object> backData = (List<object>)back ["images"];
			
			for (int i=0; i < backData.Count; i++) {
				string url = link + backData [i].ToString ();
				
				downloadDataURL.Add (url);
				downloadDataPath.Add (backPackPath);
			}
		}
		
		private void processItemResources (IDictionary jsonObject)
		{
			string link = jsonObject ["url"].ToString ();
			DataManager.GetInstanse ().itemPackPath = Application.persistentDataPath + "/items";
			DataManager.GetInstanse ().itemXmlPath = Application.persistentDataPath + "/items/items_xmls";
			string xmlLink = link + jsonObject ["items_xmls"].ToString ();
			
			if (!Directory.Exists (DataManager.GetInstanse ().itemXmlPath)) {
				Directory.CreateDirectory (DataManager.GetInstanse ().itemXmlPath);
			}
			
			
			// The items XML is queued before the item images and goes into items/items_xmls.
			downloadDataURL.Add (xmlLink);
			downloadDataPath.Add (DataManager.GetInstanse ().itemXmlPath);
			
			
			List<object> items = (List<object>)jsonObject ["items"];
			
			for (int i=0; i < items.Count; i++) {
				IDictionary item = (IDictionary)items [i];
				string specie = item ["name"].ToString ();
				string itemPackPath = PackFolder(DataManager.GetInstanse ().itemPackPath, specie);
				
				if (!Directory.Exists (itemPackPath)) {
					Directory.CreateDirectory (itemPackPath);
				}
				
				List<object> itemImages = (List<object>)item ["images"];
				
				for (int j=0; j < itemImages.Count; j++) {
					string url = link + itemImages [j].ToString ();
					downloadDataURL.Add (url);
					downloadDataPath.Add (itemPackPath);
				}
			}
		}
		
		public void DownloadBirdResources(IDictionary jsonObject, OnDataLoadSuccess onSuccess){
			string link = jsonObject["url"].ToString();
			DataManager.GetInstanse().birdPackPath = Application.persistentDataPath + "/birds";
			DataManager.GetInstanse().birdXmlPath = Application.persistentDataPath + "/birds/birds_xmls";
			IDictionary bird = (IDictionary) jsonObject["bird"];
			
			string specie = bird["specie"].ToString();
			string birdPackPath = PackFolder(DataManager.GetInstanse().birdPackPath, specie);
			
			if(! Directory.Exists(birdPackPath)){
				Directory.CreateDirectory(birdPackPath);
			}
			List<object> birdAnimations = (List<object>) bird["images"];
			
			// Uses its own queue object, so the loader's shared lists, current and onSuccess are
			// left untouched.
			DownloadBirdData downloadBirdData = new DownloadBirdData(onSuccess);
			
			for(int j=0; j < birdAnimations.Count; j++) {
				string url= link + birdAnimations[j].ToString();
				downloadBirdData.downloadDataURL.Add(url);
				downloadBirdData.downloadDataPath.Add(birdPackPath);
			}
			
			
			// Example: three images give three downloads. Each completion removes the head of the
			// queue and starts the next, and after the third onSuccess runs.
			HttpClientManager.getInstance().Download(downloadBirdData.downloadDataURL[0], downloadBirdData.downloadDataPath[0], true, downloadBirdData.DownloadCompleted);
		}
		
		private class DownloadBirdData{
			public List<string> downloadDataURL;
			public List<string> downloadDataPath;
			public OnDataLoadSuccess onSuccess;
			public DownloadBirdData(OnDataLoadSuccess success){
				downloadDataURL = new List<string>();
				downloadDataPath = new List<string>();
				onSuccess = success;
			}
			
			public void DownloadCompleted(string path){
				downloadDataURL.RemoveAt(0);
				downloadDataPath.RemoveAt(0);
				if(downloadDataURL.Count != 0){
					HttpClientManager.getInstance().Download(downloadDataURL[0],downloadDataPath[0],true,DownloadCompleted);
				}else{
					if(onSuccess != null){
						onSuccess();
					}
				}
			}
		}
		
		public void DownloadItemsResources(IDictionary jsonObject, OnDataLoadSuccess onSuccess){
			// Reset empties the shared queue and sets current to 0, so this replaces any queue
			// already in progress.
			Reset ();
			this.onSuccess = onSuccess;
			string link = jsonObject["url"].ToString();
			
			IDictionary item = (IDictionary) jsonObject["item"];
			
			List<object> itemImages = (List<object>) item["images"];
			string specie = item["name"].ToString();
			string itemPackPath = PackFolder(DataManager.GetInstanse().itemPackPath, specie);
			
			if(! Directory.Exists(itemPackPath)){
				Directory.CreateDirectory(itemPackPath);
			}
			
			for(int j=0; j < itemImages.Count; j++) {
				string url= link + itemImages[j].ToString();
				downloadDataURL.Add(url);
				downloadDataPath.Add(itemPackPath);
			}
			
			HttpClientManager.getInstance().Download(downloadDataURL[current], downloadDataPath[current], true, DownloadCompleted);
		}
		
		/// <summary>
		/// Example with three entries: completions take current to 1 and then 2, each starting the
		/// next download. The third makes it 3, which is not below 3, so the loader is marked
		/// initialized and onSuccess runs.
		/// </summary>
		public void DownloadCompleted(string url){
			downloadedPathList.Add(url);
			current++;
			if(current < downloadDataURL.Count){
				HttpClientManager.getInstance().Download(downloadDataURL[current], downloadDataPath[current], true, DownloadCompleted);
			}else{
				isInitilized = true;
				if(onSuccess != null){
					onSuccess();
				}
			}
		}
		
		public Texture2D LoadTexture(string path){
			WWW www = new WWW("file://" + path);
			while (!www.isDone) { }
			Texture2D text = www.textureNonReadable;
			// Add throws if the path is already cached; GetMaterialByTexturePath calls this only
			// after checking the cache.
			textures.Add(path, text);
			return text;
		}
		
		public Material[] GetMaterialByTexturePath(string path, bool loadFromResources = false){
			Material[] mats = null;
			
			// One material per path is kept, using the Spine/Skeleton shader; its texture is
			// looked up and assigned again on each call.
			if(allMaterials.ContainsKey(path)){
				mats = allMaterials[path];
			}else{
				mats = new Material[1];
				mats[0] = new Material(Shader.Find("Spine/Skeleton"));
				allMaterials.Add(path, mats);
			}
			Texture2D text;
			// With loadFromResources, path is treated as a Resources path and the texture cache is
			// skipped.
			if(loadFromResources){
				text = Resources.Load<Texture2D>(path);
			}else if(textures.ContainsKey(path)){
				text = textures[path];
			}else{
				text = LoadTexture(path);
			}
			mats[0].mainTexture = text;
			// Renames the texture object itself, which is the cached one when it came from
			// textures.
			mats[0].mainTexture.name = "skeleton";
			return mats;
		}	
	}
}
