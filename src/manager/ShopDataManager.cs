/*
 * Holds the shop catalogue, split into per-category lists of birds and items, along with the
 * browsing position in each category. On construction it reads the cached catalogue JSON if the
 * stored version matches the config's shopItemsVersion. Otherwise it requests the catalogue from
 * the server, caches the raw response and saves the version after success. Both paths end in Init,
 * which on the main thread rebuilds every list, sorts birds, accessories and decorations by level,
 * sets IsInitialized and raises onShopDataLoadComplete. The lookup methods read those lists, so
 * they depend on Init having run.
 */
using MiniJSON;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using data;
using util;

namespace manager
{
    public class ShopDataManager
    {
        private static ShopDataManager instance;

        /// <summary>
        /// Holds birds and items flagged as new; GetList returns it for the "new" category.
        /// </summary>
        public List<FlingerItemData> tempItems;
        /// <summary>
        /// Holds only items flagged as new; new birds go to tempItems alone.
        /// </summary>
        public List<FlingerItemData> newItems;
        public List<FlingerItemData> birds;
        /// <summary>
        /// Holds items of the food, interaction, birdhouse, producer, bubbler and grammophon
        /// categories together in one list.
        /// </summary>
        public List<FlingerItemData> accessories;
        public List<FlingerItemData> decorations;
        public List<FlingerItemData> themes;
        /// <summary>
        /// Created empty by Init and refilled by each GetList call for its inventory category.
        /// </summary>
        public List<FlingerItemData> inventoryBirds;
        public List<FlingerItemData> inventoryItems;

        /// <summary>
        /// Remembered position per category: slot 0 accessories, 1 new, 2 decorative, 3 theme, 4
        /// birds.
        /// </summary>
        public int[] currentItemIndex = new int[5];

        public static readonly string CATEGORY_FOOD = "food";
        public static readonly string CATEGORY_BIRDS = "category.birds";        
        public static readonly string CATEGORY_INTERRACTION = "interraction";
        public static readonly string CATEGORY_DECORATIVE = "decorative";
        public static readonly string CATEGORY_BIRDHOUSE = "birdhouse";
        public static readonly string CATEGORY_PRODUCER = "producer";
        public static readonly string CATEGORY_BUBBLER = "bubbler";
        public static readonly string CATEGORY_GRAMMOPHON = "grammophon";
        public static readonly string CATEGORY_THEME = "background";
        public static readonly string CATEGORY_NEW = "category.new";
        public static readonly string CATEGORY_TEMP = "halloween";
        public static readonly string CATEGORY_INVENTORY = "category.inventory";
        public static readonly string INVENTORY_BIRDS = "category.inventory.birds";
        public static readonly string INVENTORY_ITEMS = "category.inventory.items";

        public delegate void ShopDataLoadComplete();
        public event ShopDataLoadComplete onShopDataLoadComplete;

        /// <summary>
        /// Static, so ClearInstance does not reset it.
        /// </summary>
        public static bool IsInitialized { get; set; }

        /// <summary>
        /// Set by GetList. It is true only when the last call asked for the inventory birds.
        /// </summary>
        public static bool IsInventorySelected { get; set; }

        private BirdComparator birdComparator = new BirdComparator();
        private ItemComparator itemComparator = new ItemComparator();

        public static readonly string PATH_JSON_CACHE_DIR = Application.persistentDataPath + "/fishgame_new/";
        public static readonly string PATH_JSON_CACHE = PATH_JSON_CACHE_DIR + "shopdata.txt";

        /// <summary>
        /// Must be set before GetInstance whenever the catalogue is downloaded or Init runs, since
        /// both paths dereference it.
        /// </summary>
        public static GameScene scene { get; set; }

        private ShopDataManager()
        {
            int version = PreferenceManager.getInstance().GetShopItemsVersion();

            // The cache is used only when the file exists and the version saved after the last
            // download equals the current config version. ClearCache forces a mismatch here.
            if (File.Exists(PATH_JSON_CACHE) && version == DataManager.GetInstanse().userData.configData.shopItemsVersion)
            {
                FileStream fs = File.OpenRead(ShopDataManager.PATH_JSON_CACHE);
                StreamReader reader = new StreamReader(fs);
                string jsonString = reader.ReadToEnd();
                reader.Close();
                // The cached JSON is parsed here and handed to Init, which queues the list
                // building on the main thread.
                Init(Json.Deserialize(jsonString));

                // When the catalogue comes from cache, the featured indicators are hidden, outside
                // friend view only.
                if (scene != null && Global.currentViewMode != Global.ViewMode.viewModeFriend)
                {
                    scene.shopInfoSprite.gameObject.SetActive(false);
                    scene.ShopDialogScript.featuredIcon.gameObject.SetActive(false);
                }
            }
            else
            {
                HttpClientManager.RequestObject req = new HttpClientManager.RequestObject();

                // Init builds the lists. The second handler then stores the config version on the
                // main thread so that a later construction can use the cache.
                req.onSuccess += Init;
                req.onSuccess += (jsonObject) =>
                {
                    scene.RunOnMainThread(new GlobalScene.Runnable(() =>
                        {
                            PreferenceManager.getInstance().SetShopItemsVersion(DataManager.GetInstanse().userData.configData.shopItemsVersion);
                        }));
                };
                // GetStringResponse writes the raw response text to the cache file.
                req.onGetStringResponse += GetStringResponse;

                HttpClientManager.getInstance().getShopItems(req);

                // A download shows the featured indicators, but only outside friend view and once
                // the user has reached FEATURED_BUTTON_LEVEL.
                if (scene != null && Global.currentViewMode != Global.ViewMode.viewModeFriend && DataManager.GetInstanse().userData.level >= util.Constants.FEATURED_BUTTON_LEVEL)
                {
                    scene.shopInfoSprite.gameObject.SetActive(true);
                    scene.ShopDialogScript.featuredIcon.gameObject.SetActive(true);
                }
            }
        }

        public static ShopDataManager GetInstance()
        {
            if (instance == null)
            {
                instance = new ShopDataManager();
            }

            return instance;
        }

        public static void ClearInstance()
        {
            instance = null;
        }

        /// <summary>
        /// Creates the cache directory if needed and overwrites the cache file with the server's
        /// response text.
        /// </summary>
        void GetStringResponse(string response)
        {
            if (!Directory.Exists(PATH_JSON_CACHE_DIR))
            {
                Directory.CreateDirectory(PATH_JSON_CACHE_DIR);
            }

            FileStream fs = File.Create(ShopDataManager.PATH_JSON_CACHE);
            StreamWriter writer = new StreamWriter(fs);
            writer.Write(response);
            writer.Close();
        }

        /// <summary>
        /// Holds the last parsed catalogue; every Init replaces it.
        /// </summary>
        IDictionary jsonData;

        /// <summary>
        /// Init the specified jsonObject.
        /// </summary>
        /// <param name="jsonObject">Json object.</param>
        private void Init(System.Object jsonObject)
        {
            scene.RunOnMainThread(new GlobalScene.Runnable(() =>
                {
                    jsonData = jsonObject as IDictionary;
				
                    birds = new List<FlingerItemData>();
                    accessories = new List<FlingerItemData>();
                    decorations = new List<FlingerItemData>();
                    themes = new List<FlingerItemData>();
                    newItems = new List<FlingerItemData>();
                    tempItems = new List<FlingerItemData>();
                    inventoryBirds = new List<FlingerItemData>();
                    inventoryItems = new List<FlingerItemData>();
                    //set birds list
                    IList<System.Object> birdsStats = jsonData["parrots"] as List<System.Object>;	
                    for (int i = 0; i < birdsStats.Count; i++)
                    {
                        IDictionary bird_data = birdsStats[i] as IDictionary;
                        ShopBirdData bird = new ShopBirdData(bird_data);
                        // Bird images are PNG files named by bird id under SHOP_BIRDS_URL.
                        bird.Url = Constants.SHOP_BIRDS_URL + bird.BirdId + ".png";
                        bird.Path = Constants.SHOP_BIRD_PATH;
                        birds.Add(bird);

                        if (bird.IsNew)
                        {
                            tempItems.Add(bird);
                        }
                    }
                
                    IList<System.Object> items_data = jsonData["items"] as List<System.Object>;
                    for (int i = 0; i < items_data.Count; i++)
                    {
                        IDictionary item_data = items_data[i] as IDictionary;
                        ShopItemData item = new ShopItemData(item_data);
                        if (item.IsNew)
                        {
                            newItems.Add(item);
                            tempItems.Add(item);
                        }

                        // An item whose category matches none of the checks here still gets a URL
                        // below, but it lands only in the new lists if flagged new, and otherwise
                        // in no list.
                        if (item.Category.Equals(CATEGORY_FOOD) ||
                            item.Category.Equals(CATEGORY_INTERRACTION) ||
                            item.Category.Equals(CATEGORY_BIRDHOUSE) ||
                            item.Category.Equals(CATEGORY_PRODUCER) ||
                            item.Category.Equals(CATEGORY_BUBBLER) ||
                            item.Category.Equals(CATEGORY_GRAMMOPHON))
                        {
                            accessories.Add(item);
                        }
                    
                        if (item.Category.Equals(CATEGORY_DECORATIVE))
                            decorations.Add(item);

                        // Themes use JPG images from the backgrounds URL. A theme is marked owned
                        // when its id appears in the user's theme ids.
                        if (item.Category.Equals(CATEGORY_THEME))
                        {
                            item.Url = Constants.SHOP_BACKGROUNDS_URL + item.ItemId + ".jpg";
                            item.Path = Constants.SHOP_BACKGROUND_PATH;                        
                        
                            themes.Add(item);

                            if (DataManager.GetInstanse().userData.userThemeIds != null)
                            {
                                for (int j = 0; j < DataManager.GetInstanse().userData.userThemeIds.Length; j++)
                                {
                                    if (DataManager.GetInstanse().userData.userThemeIds[j].Equals(item.ItemId))
                                    {
                                        item.HasItem = true;
                                    }
                                }
                            }
                        
                        }
                        else
                        {
                            item.Url = Constants.SHOP_ITEMS_URL + item.ItemId + ".png";
                            item.Path = Constants.SHOP_ITEM_PATH;
                        }
                    }
                    
                    // Listeners are called before the sort below, so during the callback the lists
                    // are still in feed order.
                    IsInitialized = true;
                    if (onShopDataLoadComplete != null)
                    {
                        onShopDataLoadComplete();
                    }
                    
                    //sort items by level    

                    birds.Sort(birdComparator);
                    // Accessories and decorations are sorted by level only. Themes and the new
                    // lists keep feed order.
                    accessories.Sort(itemComparator);
                    decorations.Sort(itemComparator);
                }));
        }

        public void ClearCache()
        {
            // Sets the stored version to -1 so the next manager constructed sees a mismatch and
            // downloads again. The current instance and the cache file are left unchanged.
            PreferenceManager.getInstance().SetShopItemsVersion(-1);
        }

        /// <summary>
        /// Returns the live list for a category, not a copy. Food and interaction both map to the
        /// combined accessories list. Returns null for other categories, including birdhouse,
        /// producer, bubbler and grammophon, and for any inventory category other than the two
        /// known ones.
        /// </summary>
        public List<FlingerItemData> GetList(string category)
        {
            IsInventorySelected = false;
            if (category.Equals(CATEGORY_FOOD) ||
                category.Equals(CATEGORY_INTERRACTION))

                return accessories;
        
            if (category.Equals(CATEGORY_NEW))
                return tempItems;
        
            if (category.Equals(CATEGORY_DECORATIVE))
                return decorations;

            if (category.Equals(CATEGORY_THEME))
                return themes;
        
            if (category.Equals(CATEGORY_BIRDS))
                return birds;

            // Both inventory category names contain the inventory prefix, so this branch catches
            // both of them.
            if (category.Contains(CATEGORY_INVENTORY))
            {
                if (category.Equals(INVENTORY_BIRDS))
                {
                    IsInventorySelected = true;
                    List<BirdData> birdsList = InventoryManager.GetInstance().GetInventoryCreatureList();                

                    // Refilled from InventoryManager on every call, and cleared first so repeated
                    // calls do not duplicate entries.
                    inventoryBirds.Clear();

                    for (int i = 0; i < birdsList.Count; i++)
                    {
                        inventoryBirds.Add(birdsList[i]);
                    }
                    
                    return inventoryBirds;
                }

                if (category.Equals(INVENTORY_ITEMS))
                {
                    List<ItemData> itemsList = InventoryManager.GetInstance().GetInventoryItemsList();                

                    inventoryItems.Clear();

                    // Rebuilds the shared InventoryManager map, where each itemId maps to all
                    // owned copies, while inventoryItems keeps only the first copy of each id. For
                    // example, owned items with ids A, A, B give the map A to [a1, a2] and B to
                    // [b1], and the list [a1, b1].
                    var idToItemListMap = InventoryManager.GetInstance().itemId_userItemId_map;
                    idToItemListMap.Clear();
                    for (int i = 0; i < itemsList.Count; i++)
                    {
                        if( idToItemListMap.ContainsKey(itemsList [i].itemId) )
                        {
                            idToItemListMap [itemsList [i].itemId].Add (itemsList [i]);
                        }
                        else
                        {
                            var itemList = new List<ItemData>();
                            itemList.Add (itemsList [i]);
                            idToItemListMap.Add (itemsList [i].itemId, itemList);
                            inventoryItems.Add(itemsList[i]);
                        }
                    }
                    
                    return inventoryItems;
                }
        }

            return null;

        }

        /// <summary>
        /// Categories other than these five leave the indices unchanged. Food and interaction share
        /// slot 0.
        /// </summary>
        public void SetCurCategoryIndex(int index, string category)
        {
            if (category.Equals(CATEGORY_FOOD) || category.Equals(CATEGORY_INTERRACTION))
            {
                currentItemIndex[0] = index;
            }
            else if (category.Equals(CATEGORY_NEW))
            {
                currentItemIndex[1] = index;
            }
        
            else if (category.Equals(CATEGORY_DECORATIVE))
            {
                currentItemIndex[2] = index;
            }
        
            else if (category.Equals(CATEGORY_THEME))
            {
                currentItemIndex[3] = index;
            }
        
            else if (category.Equals(CATEGORY_BIRDS))
            {
                currentItemIndex[4] = index;
            }                        
        }

        /// <summary>
        /// Returns 0 for any category without a slot, including the inventory categories.
        /// </summary>
        public int GetCurCagegoryIndex(string category)
        {
            if (category.Equals(CATEGORY_FOOD) || category.Equals(CATEGORY_INTERRACTION))
            {
                return currentItemIndex[0];

            }
            else if (category.Equals(CATEGORY_NEW))
            {
                return currentItemIndex[1];
            }
        
            else if (category.Equals(CATEGORY_DECORATIVE))
            {
                return currentItemIndex[2];
            }
        
            else if (category.Equals(CATEGORY_THEME))
            {
                return currentItemIndex[3];
            }
        
            else if (category.Equals(CATEGORY_BIRDS))
            {
                return currentItemIndex[4];
            }

            return 0;
        }

        /// <summary>
        /// Searches accessories, then decorations, then themes, and returns the first item with
        /// that id, or null. Birds, and items from categories kept in no list, are never found.
        /// Returns null until Init has completed.
        /// </summary>
        public ShopItemData GetItemById(string itmId)
        {
            if (!IsInitialized)
            {
                return null;
            }

            for (int i = 0; i < accessories.Count; i++)
            {
                ShopItemData item = (ShopItemData)accessories[i];

                if (item.ItemId.Equals(itmId))
                {
                    return item;
                }
            }
		
            for (int i = 0; i < decorations.Count; i++)
            {
                ShopItemData item = (ShopItemData)decorations[i];
			
                if (item.ItemId.Equals(itmId))
                {
                    return item;
                }
            }
		
            for (int i = 0; i < themes.Count; i++)
            {
                ShopItemData item = (ShopItemData)themes[i];
			
                if (item.ItemId.Equals(itmId))
                {
                    return item;
                }
            }

            return null;		
        }

        /// <summary>
        /// Any id found among the accessories reports the interaction category, even a food or
        /// birdhouse item; this matches how GetList maps interaction to accessories. Theme ids are
        /// not searched, so they return null.
        /// </summary>
        public string GetCategoryById(string itmId, bool isItem)
        {
            if (!IsInitialized)
            {
                return null;
            }

            if (isItem)
            {
                for (int i = 0; i < accessories.Count; i++)
                {
                    ShopItemData item = (ShopItemData)accessories[i];

                    if (item.ItemId.Equals(itmId))
                    {
                        return CATEGORY_INTERRACTION;
                    }
                }

                for (int i = 0; i < decorations.Count; i++)
                {
                    ShopItemData item = (ShopItemData)decorations[i];

                    if (item.ItemId.Equals(itmId))
                    {
                        return CATEGORY_DECORATIVE;
                    }
                }
            }
            else
            {
                for (int i = 0; i < birds.Count; i++)
                {
                    ShopBirdData item = (ShopBirdData)birds[i];

                    if (item.BirdId.Equals(itmId))
                    {
                        return CATEGORY_BIRDS;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike the other lookups, this one has no IsInitialized check, and birds is null until
        /// Init has run.
        /// </summary>
        public ShopBirdData GetBirdById(string birdId)
        {
            for (int i = 0; i < birds.Count; i++)
            {
                ShopBirdData bird = (ShopBirdData)birds[i];

                if (bird.BirdId.Equals(birdId))
                {
                    return bird;
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the object, which must be a string, over the cache file. Unlike
        /// GetStringResponse, it does not create the directory first.
        /// </summary>
        public void SaveCacheJson(object json)
        {		
            FileStream fs = File.Create(ShopDataManager.PATH_JSON_CACHE);
            StreamWriter writer = new StreamWriter(fs);
            writer.Write((string)json);
            writer.Close();
        }

        /// <summary>
        /// Orders birds by level ascending, then by numeric bird id. For example, two level-3 birds
        /// with ids "7" and "12" sort as 7 before 12, whereas a string comparison would put "12"
        /// first. Both arguments must be ShopBirdData with integer ids, or the cast or the parse
        /// throws.
        /// </summary>
        public class BirdComparator : IComparer<FlingerItemData>
        {
            public BirdComparator()
            {
            }

            public int Compare(FlingerItemData object1, FlingerItemData object2)
            {
                ShopBirdData birdData1 = (ShopBirdData)object1;
                ShopBirdData birdData2 = (ShopBirdData)object2;

                if (birdData1.Level < birdData2.Level)
                    return -1;
                if (birdData1.Level > birdData2.Level)
                    return 1;

                if (int.Parse(birdData1.BirdId) < int.Parse(birdData2.BirdId))
                    return -1;
                if (int.Parse(birdData1.BirdId) > int.Parse(birdData2.BirdId))
                    return 1;

                return 0;
            }
        }

        /// <summary>
        /// Orders items by level only. List.Sort is not stable, so items of equal level may end up
        /// in any order.
        /// </summary>
        public class ItemComparator : IComparer<FlingerItemData>
        {
            public ItemComparator()
            {
            }

            public int Compare(FlingerItemData object1, FlingerItemData object2)
            {
                ShopItemData birdData1 = (ShopItemData)object1;
                ShopItemData birdData2 = (ShopItemData)object2;

                if (birdData1.Level < birdData2.Level)
                    return -1;
                if (birdData1.Level > birdData2.Level)
                    return 1;

                return 0;
            }
        }
    }
}
