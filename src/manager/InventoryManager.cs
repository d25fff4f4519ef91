/*
 * Keeps the player's stored birds and items and moves them between storage and the current cage
 * through the server. Each move or sale builds an HttpClientManager.RequestObject, attaches an
 * onSuccess handler and only then sends the request. The handler switches to the main thread
 * through the shared GameScene, checks the reply's status where it does, and only then updates the
 * local lists, the scene and ShopDataManager's copies. Lists handed out by the getters are the
 * live lists, and setInventoryContent swaps them out by reference. A separate map groups stored
 * items by itemId so they can be counted and looked up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using data;
using util;

namespace manager
{
	public class InventoryManager
	{
		private static InventoryManager instance;

		private List<BirdData> creaturesList = new List<BirdData>();
		private List<ItemData> itemsList = new List<ItemData>();
		/// <summary>
		/// Groups stored ItemData by itemId, so each list's Count is how many user items of that
		/// kind the player holds. This class only reads and shrinks it and never adds entries.
		/// </summary>
		public IDictionary<string, List<ItemData>> itemId_userItemId_map = new Dictionary<string, List<ItemData>>();
		private readonly string NO_USER_ITEM_ID = "0";
		public static readonly string TYPE_BIRD = "creature";
		public static readonly string TYPE_ITEM = "item";
		/// <summary>
		/// SetInventoryFlag gets PUT (1) when an object goes into storage and SUBTRACT (0) when it
		/// comes back out to the cage.
		/// </summary>
		public static readonly int FLAG_VALUE_PUT = 1;
		public static readonly int FLAG_VALUE_SUBTRACT = 0;

		/// <summary>
		/// Static and reassigned by the constructor and by every GetInstance call. Success handlers
		/// read it when they run, not when their request was sent.
		/// </summary>
		public static GameScene scene;

		private InventoryManager()
		{
			scene = Camera.main.GetComponent <GameScene> ();
		}

		/// <summary>
		/// The scene is refreshed from Camera.main even when the instance already exists, so a
		/// newly loaded GameScene is picked up without calling ClearInstance.
		/// </summary>
		public static InventoryManager GetInstance()
		{
			scene = Camera.main.GetComponent<GameScene> ();
			if (instance == null)
			{
				instance = new InventoryManager();
			}

			return instance;
		}

		/// <summary>
		/// The next GetInstance builds a fresh manager whose lists and map start empty.
		/// </summary>
		public static void ClearInstance()
		{
			instance = null;
		}

		/// <summary>
		/// Sends PUT together with the current cage id. Local data changes and the bird leaves the
		/// scene only when the reply's status is "ok". A null bird sends nothing, and any other
		/// status leaves every list as it was.
		/// </summary>
		public void addCreatureToInventory(BirdData birdData)
		{
			if (birdData != null)
			{
				HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
				requestObject.onSuccess += delegate (object jsonObject) {
					scene.RunOnMainThread (delegate {
						DialogManager.GetInstance().HideLoadingScreen ();
						IDictionary response = (IDictionary)jsonObject;
						if (response["status"].ToString ().Equals ("ok"))
						{
							addCreatureDataToInventory (birdData);
							scene.RemoveBirdById (birdData.userBirdId);
							Util.ShowToastMassage (StringsConstants.SUCCESSFULLY_MOVED_TO, Color.white, Constants.TOAST_TIME);
						}
					});
				};
				HttpClientManager.getInstance ().SetInventoryFlag (InventoryManager.TYPE_BIRD, birdData.userBirdId, InventoryManager.FLAG_VALUE_PUT, DataManager.GetInstanse()
				                                                   												.GetUserCurCage ().userCageId, requestObject);
			}
		}

		/// <summary>
		/// Does only local bookkeeping, with no server call. It adds the bird to this list and to
		/// the shop's inventory list, then drops it from the current cage's bird list.
		/// addCreatureToInventory calls it after the server agrees.
		/// </summary>
		public void addCreatureDataToInventory(BirdData birdData)
		{
			creaturesList.Add (birdData);
			ShopDataManager.GetInstance ().inventoryBirds.Add (birdData);
			DataManager.GetInstanse ().GetUserCurCage ().birdDataList.Remove (birdData);
		}

		/// <summary>
		/// Does the same local bookkeeping as addCreatureDataToInventory, but for items and the
		/// cage's item list.
		/// </summary>
		public void addItemDataToInventory(ItemData itmData)
		{
			itemsList.Add (itmData);
			ShopDataManager.GetInstance ().inventoryItems.Add (itmData);
			DataManager.GetInstanse ().GetUserCurCage ().itemDataList.Remove (itmData);
		}

		/// <summary>
		/// Sends SUBTRACT with the current cage id. On "ok" the bird is placed back in the scene, a
		/// toast is shown, and the bird leaves creaturesList and the shop dialog. This happens in
		/// that order, either at once or after its resources are downloaded.
		/// </summary>
		public void RemoveCreatureFromInventory(BirdData birdData)
		{
			if (birdData != null)
			{
				DialogManager.GetInstance ().ShowLoadingScreen ();
				HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
				requestObject.onSuccess += delegate (object jsonObject) {
					scene.RunOnMainThread (delegate {
						DialogManager.GetInstance ().HideLoadingScreen ();
						IDictionary response = (IDictionary)jsonObject;
						if (response["status"].ToString ().Equals ("ok"))
						{
							// Placement goes ahead at once when a texture for this birdId is
							// already loaded or the bird is marked fromEmbed. Otherwise the
							// resources listed under the reply's "resources" key are downloaded
							// first.
							if (DataManager.GetInstanse ().birdsTextureList.ContainsKey (birdData.birdId) || birdData.fromEmbed)
							{
								scene.AddBirdByData (birdData);
								DialogManager.GetInstance ().HideLoadingScreen ();
								Util.ShowToastMassage (StringsConstants.SUCCESSFULLY_MOVED, Color.white, Constants.TOAST_TIME);
								creaturesList.Remove (birdData);
								scene.ShopDialogScript.RemoveBird ();
							}else
							{
								try
								{
									// The download callback repeats the immediate branch step for
									// step, so both paths leave the same state.
									loader.DataLoader.getInstance().DownloadBirdResources((IDictionary)response["resources"],
										delegate
										{
											scene.AddBirdByData(birdData);
											DialogManager.GetInstance().HideLoadingScreen();
											Util.ShowToastMassage(StringsConstants.SUCCESSFULLY_MOVED, Color.white, Constants.TOAST_TIME);
											creaturesList.Remove(birdData);
											scene.ShopDialogScript.RemoveBird();
										}
									);
								}
								catch (Exception e)
								{
									// A failure here is only logged. The bird stays in
									// creaturesList and no alert is shown.
									Debug.LogError(e);
								}
							}
						}
					});
				};
				HttpClientManager.getInstance ().SetInventoryFlag (InventoryManager.TYPE_BIRD, birdData.userBirdId, InventoryManager.FLAG_VALUE_SUBTRACT, DataManager.GetInstanse()
				                                                   												.GetUserCurCage ().userCageId, requestObject);
			}
		}

		/// <summary>
		/// Teenage birds are turned away locally with a toast, and no request is sent. For every
		/// other age the success handler does not read the reply's status. It applies the sell
		/// action, shows a toast, and removes the bird from this list and the shop dialog.
		/// </summary>
		public void SellCreatureFromInventory(BirdData birdData)
		{
			if (birdData != null)
			{
				if(birdData.age == BirdData.teenage)
					Util.ShowToastMassage(StringsConstants.CANT_SELL_TEEN, Color.white, Constants.TOAST_TIME);
				else{
					DialogManager.GetInstance ().ShowLoadingScreen ();
					HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
					requestObject.onSuccess += delegate (object jsonObject) {
						scene.RunOnMainThread (delegate {
							DialogManager.GetInstance().HideLoadingScreen ();
							ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_SELL_BIRD, birdData, false);
							Util.ShowToastMassage(StringsConstants.SUCCESSFULLY_SOLD, Color.white, Constants.TOAST_TIME);
							creaturesList.Remove (birdData);
							scene.ShopDialogScript.RemoveBird();
						});
					};
					HttpClientManager.getInstance ().SellBird (birdData.userBirdId, requestObject, true);
				}
			}
		}

		/// <summary>
		/// Follows the same flow as selling a bird, keyed by userItemId and with no age rule.
		/// </summary>
		public void SellItemFromInventory(ItemData itemData)
		{
			if (itemData != null)
			{
				DialogManager.GetInstance ().ShowLoadingScreen ();
				HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();

				requestObject.onSuccess += delegate (object jsonObject) {
					scene.RunOnMainThread (delegate {
						DialogManager.GetInstance().HideLoadingScreen ();
						ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_SELL_ITEM, itemData, false);
						Util.ShowToastMassage(StringsConstants.SUCCESSFULLY_SOLD, Color.white, Constants.TOAST_TIME);
						itemsList.Remove (itemData);
						scene.ShopDialogScript.RemoveItem();
					});
				};
				HttpClientManager.getInstance ().SellItem (itemData.userItemId, requestObject, true);
			}
		}

		/// <summary>
		/// Mirrors addCreatureToInventory for items. On "ok" the item is moved to storage locally
		/// and removed from the scene by userItemId.
		/// </summary>
		public void addItemToInventory(ItemData itemData)
		{
			if (itemData != null)
			{
				HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
				requestObject.onSuccess += delegate (object jsonObject) {
					scene.RunOnMainThread (delegate {
						DialogManager.GetInstance().HideLoadingScreen ();
						IDictionary response = (IDictionary)jsonObject;
						if (response["status"].ToString ().Equals ("ok"))
						{
							addItemDataToInventory (itemData);
							scene.removeItemById (itemData.userItemId);
							DataManager.GetInstanse ().GetUserCurCage ().itemDataList.Remove (itemData);
							Util.ShowToastMassage (StringsConstants.SUCCESSFULLY_MOVED_TO, Color.white, Constants.TOAST_TIME);
						}
					});
				};
				HttpClientManager.getInstance ().SetInventoryFlag (InventoryManager.TYPE_ITEM, itemData.userItemId, InventoryManager.FLAG_VALUE_PUT, DataManager.GetInstanse()
				                                                   											.GetUserCurCage ().userCageId, requestObject);
			}
		}

		/// <summary>
		/// Mirrors RemoveCreatureFromInventory for items. The resource check is keyed by the item's
		/// packId in itemsTextureList, not by its itemId.
		/// </summary>
		public void removeItemFromInventory(ItemData itemData)
		{
			if (itemData != null)
			{
				DialogManager.GetInstance ().ShowLoadingScreen ();

				HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
				requestObject.onSuccess += delegate (object jsonObject) {
					scene.RunOnMainThread (delegate {
						DialogManager.GetInstance().HideLoadingScreen ();
						IDictionary response = (IDictionary)jsonObject;
						if (response ["status"].ToString ().Equals ("ok"))
						{
							if (DataManager.GetInstanse ().itemsTextureList.ContainsKey (itemData.packId))
							{
								scene.AddItem (itemData);
								DialogManager.GetInstance().HideLoadingScreen ();
								Util.ShowToastMassage (StringsConstants.SUCCESSFULLY_MOVED, Color.white, Constants.TOAST_TIME);
								itemsList.Remove (itemData);
								scene.ShopDialogScript.RemoveItem();
							}else
							{
								try
								{
									loader.DataLoader.getInstance ().DownloadItemsResources ((IDictionary)response ["resources"], delegate {
										scene.AddItem (itemData);
										DialogManager.GetInstance().HideLoadingScreen ();
										Util.ShowToastMassage (StringsConstants.SUCCESSFULLY_MOVED, Color.white, Constants.TOAST_TIME);
										itemsList.Remove (itemData);
										scene.ShopDialogScript.RemoveItem();
									});
								}catch(Exception e)
								{
									// On the item path, a resource failure is logged, sent to the
									// server through SendLog, and shown as an alert whose buttons
									// either quit the application or restart the game.
									Debug.Log (e.Message);
									Debug.Log (e.StackTrace);
									HttpClientManager.getInstance ().SendLog (e);
									DialogManager.GetInstance().ShowAlertDialog(null, StringsConstants.JSON_ERROR, StringsConstants.quit, StringsConstants.restart, false, delegate {
										scene.QuitApplication();
									}, GlobalScene.RestartGame, null, false);	
								}
							}
						}
					});
				};
				HttpClientManager.getInstance().SetInventoryFlag(InventoryManager.TYPE_ITEM, itemData.userItemId, InventoryManager.FLAG_VALUE_SUBTRACT,  DataManager.GetInstanse()
					                                                 .GetUserCurCage().userCageId, requestObject);
			}
		}

		public void clearCreatures()
		{
			if (creaturesList.Count != 0)
			{
				creaturesList.Clear();
			}
		}

		public void clearItems()
		{
			if (itemsList.Count != 0)
			{
				itemsList.Clear();
			}
		}

		/// <summary>
		/// Empties both lists in place, so lists handed out earlier by the getters see the change.
		/// </summary>
		public void clearIvnetory()
		{
			clearCreatures();
			clearItems();
		}

		public List<BirdData> GetInventoryCreatureList()
		{
			return creaturesList;
		}

		public List<ItemData> GetInventoryItemsList()
		{
			return itemsList;
		}

		/// <summary>
		/// Stores the caller's lists by reference. After this call, changes made through this
		/// manager and through the caller's lists affect the same objects.
		/// </summary>
		public void setInventoryContent(List<BirdData> creatures, List<ItemData> items)
		{
			creaturesList = creatures;
			itemsList = items;
		}

		/// <summary>
		/// Local-only: removes the bird from this list and from the shop's copy, without touching
		/// the cage or the server.
		/// </summary>
		public void removeCreatureData(BirdData birdData)
		{
			creaturesList.Remove (birdData);
			ShopDataManager.GetInstance ().inventoryBirds.Remove (birdData);
		}

		/// <summary>
		/// Appends one bird to the list. A null argument is ignored.
		/// </summary>
		public void setCreaturesList(BirdData curData)
		{
			if (curData != null)
			{
				creaturesList.Add (curData);
			}
		}

		public void setItemsList(ItemData itmData)
		{
			if (itmData != null)
			{
				itemsList.Add (itmData);
			}
		}

		/// <summary>
		/// Returns 0 for an itemId that is not in the map. For example, three user items stored
		/// under one itemId give 3.
		/// </summary>
		public int getItemsCountByItemId(string itemId)
		{
			int count = 0;
			if (itemId_userItemId_map.ContainsKey (itemId)) {
				count = itemId_userItemId_map [itemId].Count;
			}
			return count;
		}

		/// <summary>
		/// No list of one is ever shortened to empty. When only one entry is left, the whole key is
		/// dropped instead. For example, a key holding two items keeps one after the first call,
		/// and the second call deletes the key.
		/// </summary>
		public void RemoveItemFromMap(ItemData data)
		{
			if (itemId_userItemId_map.ContainsKey (data.itemId)) {
				if (itemId_userItemId_map [data.itemId].Count > 1) {
					itemId_userItemId_map [data.itemId].Remove (data);
				} else {
					itemId_userItemId_map.Remove (data.itemId);
				}
			}
		}

		/// <summary>
		/// Returns the first stored item for that itemId, or null when the key is absent.
		/// </summary>
		public ItemData GetFirstItemDataByItemId(string itemId)
		{
			if (itemId_userItemId_map.ContainsKey (itemId)) {
				return itemId_userItemId_map [itemId] [0];
			}
			return null;
		}

		public void moveCreatureFromShopToInventory(BirdData birdData)
		{
			// Range(0, 100) on ints yields 0 to 99, so the parity split is even. An odd value
			// picks a male name and an even one picks a female name.
			int sex = UnityEngine.Random.Range(0, 100) % 2;
			string genderName = string.Empty;

			if (sex > 0)
			{
				genderName = Util.GetRandomMaleName();
			}
			else
			{
				genderName = Util.GetRandomFemaleName();
			}

			DialogManager.GetInstance().ShowLoadingScreen();
		}
	}
}
