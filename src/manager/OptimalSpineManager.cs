/*
 * Loads Spine bird animations per species into NGUI textures, keeping one inactive template per
 * species and cloning it for later requests of that species. When a species has no local pack,
 * requests are queued per species and a single resource download is started. Once it completes on
 * the main thread, the first queued request builds the template and the rest are cloned from it,
 * or every queued texture gets ShowNoImage. Instances are tracked in allSpineObjectsList so
 * UpdateObjects can drop the templates and rebuild them. The singleton reads GameScene from
 * Camera.main when first constructed.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using loader;
using creature;

namespace manager {

    public class OptimalSpineManager {
        /// <summary>
        /// Used only to run the download callback on the main thread.
        /// </summary>
        private GameScene gameScene;
		private SpineEggBird spineEgg;

        /// <summary>
        /// Species to inactive template, filled by SetOptimalSpine and emptied by
        /// ClearSpineObjects; LoadOptimal clones from here when the key exists.
        /// </summary>
        public IDictionary<string, GameObject> spineBirdObjects = new Dictionary<string, GameObject>();
        /// <summary>
        /// Instances created by SetOptimalSpine and CloneOptimalSpine; entries leave through
        /// UpdateObjects or OptimalSpineDestroyed.
        /// </summary>
        public IList<OptimalSpine> allSpineObjectsList = new List<OptimalSpine>();
        /// <summary>
        /// Requests waiting on a download, per species; a present key means a download for that
        /// species has already been started.
        /// </summary>
        private IDictionary<string, IList<DownloadOptimalData>> downloadDatas = new Dictionary<string, IList<DownloadOptimalData>>();

        /// <summary>
        /// Holds the most recent instance; each SetOptimalSpine or CloneOptimalSpine call
        /// overwrites it.
        /// </summary>
        public OptimalSpine optSpineBird { get; set; }

		private OptimalSpineManager() {
			gameScene = Camera.main.GetComponent<GameScene>();
		}
		
		#region Singleton

        private static OptimalSpineManager instance;

        public static OptimalSpineManager GetInstance() {
			if (instance == null) {
				instance = new OptimalSpineManager ();
			} return instance;
		}

        /// <summary>
        /// The next GetInstance builds a new manager with empty caches and reads Camera.main again.
        /// </summary>
        public static void ClearInstance()
        {
            instance = null;
        }

        #endregion

        /// <summary>
        /// Arguments of a request kept until its species finishes downloading; isFlipped carries
        /// the female flag.
        /// </summary>
        private struct DownloadOptimalData {
            public string specie;
            public BirdProperties birdProps;
            public UITexture birdTexture;
            public bool isFlipped;
            public float sizeCoef;

            public DownloadOptimalData(string sp, BirdProperties props, UITexture texture, bool female, float coef) {
                specie = sp;
                birdProps = props;
                birdTexture = texture;
                isFlipped = female;
                sizeCoef = coef;
            }
        }
		
		//Get Init Bird
		public void LoadOptimal(string specie, BirdProperties birdProps, UITexture birdTexture, bool female = false, float sizeCoef = 1) {
            if (spineBirdObjects.ContainsKey(specie)) {
                CloneOptimalSpine(spineBirdObjects[specie], birdProps, birdTexture, female, sizeCoef);
            } else LoadOptimalSpine(specie, birdProps, birdTexture, female, sizeCoef);
		}

        /// <summary>
        /// Instantiate copies the template, which is inactive, so the clone must be activated. On
        /// any exception the error is only logged and no instance is added to the list.
        /// </summary>
        private void CloneOptimalSpine(GameObject gameObj, BirdProperties birdProps, UITexture birdTexture, bool female, float sizeCoef) {
            try {
                GameObject optSpine = UnityEngine.Object.Instantiate (gameObj) as GameObject;
                optSpine.SetActive(true);
                optSpineBird = optSpine.GetComponent<OptimalSpine> ();
                optSpineBird.InitColor(birdProps);
                optSpineBird.transform.parent = birdTexture.transform;
                BoxCollider2D boxCollider = optSpineBird.GetComponent<BoxCollider2D>();
                // Fits the collider inside the texture scaled by sizeCoef, taking the smaller axis
                // ratio: a 200x100 texture, coef 1, 50x50 collider gives 4 and 2, so scale is 2.
                var scale = birdTexture.width * sizeCoef / boxCollider.size.x;
                var scaleH = birdTexture.height * sizeCoef / boxCollider.size.y;
                if (scaleH < scale) scale = scaleH;
                // A negative x scale mirrors the bird horizontally for females.
                optSpineBird.transform.localScale = new Vector2(female ? -scale : scale, scale);
                optSpineBird.transform.localPosition = Vector3.zero;
                optSpineBird.Specie = gameObj.GetComponent<OptimalSpine>().Specie;
                optSpineBird.isFlipped = female;
                optSpineBird.SizeCoef = sizeCoef;
                allSpineObjectsList.Add(optSpineBird);
            } catch (Exception e) {
                Debug.Log(e.Message + "\n" + e.StackTrace);
            }
        }
		
		private void LoadOptimalSpine(string specie, BirdProperties birdProps, UITexture birdTexture, bool female, float sizeCoef) {
			try {
                var packDir = DataManager.GetInstanse().birdPackPath + "/" + specie;
				// A pack directory that fails to load is deleted and the call repeats, which then
				// takes the download branch because the directory no longer exists.
				if (Directory.Exists(packDir)) {
					if(!SetOptimalSpine(specie, birdProps, birdTexture, female, sizeCoef)) {
						Directory.Delete(packDir, true);
                        LoadOptimalSpine(specie, birdProps, birdTexture, female, sizeCoef);
                    }
				} else {
                    var data = new DownloadOptimalData(specie, birdProps, birdTexture, female, sizeCoef);
                    // Only the first request for a species starts a download; later ones wait in
                    // its list.
                    if (!downloadDatas.ContainsKey(specie)) {
                        downloadDatas.Add(specie, new List<DownloadOptimalData>());
                        downloadDatas[specie].Add(data);
                        DownloadSpine(data);
                    } else {
                        downloadDatas[specie].Add(data);
                    }
				}
			} catch (Exception exc) {
				Debug.Log(exc.Message + "\n" + exc.StackTrace);
            }
		}

		public void LoadRouletteEgg(int eggType, IList colors, UITexture texture) {
            try {
                spineEgg = new GameObject().AddComponent<SpineEggBird>();
                spineEgg.InitSpineEgg(eggType, colors);
                spineEgg.gameObject.layer = LayerMask.NameToLayer("UI");
                // Loops the egg animation at a random speed between 0.3 and 2.
                spineEgg.playerAnim.state.SetAnimation(0, "animation2", true).timeScale = UnityEngine.Random.Range(.3f, 2);
                spineEgg.gameObject.transform.parent = texture.transform;
                BoxCollider2D boxCollider = spineEgg.GetComponent<BoxCollider2D>();
                // Scales the egg to 70% of the texture height: height 100 and collider height 50
                // give 1.4.
                var scale = texture.height / boxCollider.size.y * .7f;
                spineEgg.transform.localScale = new Vector2(scale, scale);
                // Shifts by the scaled collider center so the collider's center sits on the
                // texture's origin.
                spineEgg.gameObject.transform.localPosition = -(new Vector3(boxCollider.center.x, boxCollider.center.y))
                    * Mathf.Abs(spineEgg.transform.localScale.x);
                spineEgg.gameObject.renderer.sortingOrder = 2;
            } catch (Exception e) {
                Debug.Log(e.Message + "\n" + e.StackTrace);

                OptimalSpineManager.GetInstance().ShowNoImage(texture);
            }
        }
		
		/// <summary>
		/// The success handler hops to the main thread before touching Unity objects, then
		/// downloads the listed resources and settles every request queued for the species.
		/// </summary>
		private void DownloadSpine(DownloadOptimalData data) {
			HttpClientManager.RequestObject requestObj = new HttpClientManager.RequestObject ();
            requestObj.onSuccess += jsonObject => {
                gameScene.RunOnMainThread(new GlobalScene.Runnable(() => {
                    IDictionary resultDict = (IDictionary)jsonObject;
                    try {
                        DataLoader.getInstance().DownloadBirdResources((IDictionary)resultDict["resources"],
                            new DataLoader.OnDataLoadSuccess(() => {
                                // Entry 0 is the request that started the download; building it
                                // creates the template that entries 1 onward are cloned from.
                                DownloadOptimalData downLoadData = downloadDatas[data.specie][0];
                                if (SetOptimalSpine(downLoadData.specie, downLoadData.birdProps,
                                        downLoadData.birdTexture, downLoadData.isFlipped, downLoadData.sizeCoef)) {
                                    for (int i = 1; i < downloadDatas[data.specie].Count; i++) {
                                        downLoadData = downloadDatas[data.specie][i];
                                        CloneOptimalSpine(spineBirdObjects[data.specie], downLoadData.birdProps,
                                            downLoadData.birdTexture, downLoadData.isFlipped, downLoadData.sizeCoef);
                                    }
                                } else {
                                    for (int i = 0; i < downloadDatas[data.specie].Count; i++) {
                                        downLoadData = downloadDatas[data.specie][i];
                                        ShowNoImage(downLoadData.birdTexture);
                                    }
                                }
                                // Removing the key lets a later request start a new download if
                                // this one failed; after success, LoadOptimal finds the template
                                // instead.
                                downloadDatas.Remove(data.specie);
                            }));
                    } catch (Exception exc) {
                        Debug.Log(exc.Message + " " + exc.StackTrace);
                    }
                }));
            };
            HttpClientManager.getInstance ().getBirdResources("0", data.specie, requestObj);
		}
		
		/// <summary>
		/// Returns false only when Init throws; callers treat that as a bad pack.
		/// </summary>
		private bool SetOptimalSpine(string specie, BirdProperties birdProps, UITexture birdTexture, bool female, float sizeCoef) {
            optSpineBird = new GameObject().AddComponent<OptimalSpine>();
            try {
                optSpineBird.Init(DataManager.GetInstanse().birdPackPath + "/" + specie, birdProps);
            } catch (Exception exc) {
                Debug.Log(exc.Message + " " + exc.StackTrace);
                return false;
            }
            optSpineBird.gameObject.layer = LayerMask.NameToLayer("UI");
            optSpineBird.gameObject.transform.parent = birdTexture.transform;
            BoxCollider2D boxCollider = optSpineBird.GetComponent<BoxCollider2D>();
            var scale = birdTexture.width * sizeCoef / boxCollider.size.x;
            var scaleH = birdTexture.height * sizeCoef / boxCollider.size.y;
            if (scaleH < scale) scale = scaleH;
            optSpineBird.Specie = specie;
            optSpineBird.gameObject.transform.localPosition = Vector3.zero;
            optSpineBird.transform.localScale = Vector2.one;
            // The template is copied while scale is one and position is zero, before the fitted
            // and flipped scale is applied, so clones apply their own scale.
            GameObject prefObj = UnityEngine.Object.Instantiate(optSpineBird.gameObject) as GameObject;
            prefObj.GetComponent<OptimalSpine>().Specie = specie;
            prefObj.SetActive(false);
            // Dictionary.Add throws on a duplicate species key, so a template must not already be
            // cached for this species.
            spineBirdObjects.Add(specie, prefObj);
            optSpineBird.isFlipped = female;
            optSpineBird.SizeCoef = sizeCoef;
            optSpineBird.transform.localScale = new Vector2(female ? -scale : scale, scale);
            allSpineObjectsList.Add(optSpineBird);
            return true;
		}

        /// <summary>
        /// Rebuilds every tracked instance. Templates are destroyed first, so the first instance of
        /// each species reloads from disk and creates a new template while the rest clone it.
        /// </summary>
        public void UpdateObjects() {
            ClearSpineObjects();
            // The count is taken up front because LoadOptimal appends new instances to this same
            // list; taking index 0 each pass leaves only the new ones, e.g. 3 old entries give 3
            // passes.
            int iterator = allSpineObjectsList.Count;
            while (iterator != 0) {
                OptimalSpine spineObj = allSpineObjectsList[0];
                // The parent texture is read before the old object is destroyed below.
                LoadOptimal(spineObj.Specie, spineObj.Properties, spineObj.transform.parent.GetComponent<UITexture>(), spineObj.isFlipped, spineObj.SizeCoef);
                allSpineObjectsList.Remove(spineObj);
                NGUITools.Destroy(spineObj.gameObject);
                --iterator;
            }
        }

        private void ClearSpineObjects() {
            ICollection<string> keys = spineBirdObjects.Keys;
            string[] keysArr = new string[keys.Count];
            keys.CopyTo(keysArr, 0);
            for (int i = 0; i < keysArr.Length; i++) {
                UnityEngine.Object.Destroy(spineBirdObjects[keysArr[i]]);
            }
            spineBirdObjects.Clear();
        }
		
		public void ShowNoImage(UITexture texture) {
		}
		
		public void ResetTexture(UITexture texture) {
			// The loop ends only if each NGUITools.Destroy removes the child from the texture at
			// once, so childCount falls.
			while (texture.transform.childCount > 0) {
                NGUITools.Destroy(texture.transform.GetChild(0).gameObject);
			}
		}

        /// <summary>
        /// Keeps destroyed instances out of the list so UpdateObjects never reads a dead entry.
        /// </summary>
        public void OptimalSpineDestroyed(OptimalSpine optimalSpine) {
            if (allSpineObjectsList.Contains(optimalSpine)) {
                allSpineObjectsList.Remove(optimalSpine);
            }
        }
	}

}
