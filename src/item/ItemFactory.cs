/*
 * Builds item GameObjects from ItemData. The factory picks an item component from the data's flags
 * and attaches sprite regions from a texture atlas, which is loaded once per pack and cached in
 * DataManager. It then calls initItemSettings. A separate path builds the chest item from loose
 * textures in Resources, at a position scaled to the screen. getInstance creates the one shared
 * factory lazily.
 */
using UnityEngine;
using System.Collections;
using data;
using texturePacker;
using System.Collections.Generic;
using System.IO;

namespace item
{
	public class ItemFactory {
		
		public static ItemFactory instance;

		private ItemFactory(){}

		private readonly static Vector2 chestPos = new Vector2 (650f, 130f);
		
		public static ItemFactory getInstance()
		{
			if(instance == null)
			{
				instance = new ItemFactory();
				
			}
			return instance;
		}
		
		public GameObject Create(ItemData itemData)
		{
			GameObject go = new GameObject("ItemObject" + itemData.itemId);
			ItemController item;
			
			// Flags are checked in this order, so the first true one wins: an item that is both
			// standable and a collection item gets a StickerItem, and one with no flag set gets a
			// plain ItemController.
			if(itemData.isFeed == true){
				item = go.AddComponent("FeederItem") as FeederItem;
			}else if(itemData.isStandable){
				item = go.AddComponent("StickerItem") as StickerItem;
			}else if(itemData.isTypeCollect){
				item = go.AddComponent("CollectionItem") as CollectionItem;
			}else if(itemData.isTypeProducer){
				item = go.AddComponent("ProducerItem") as ProducerItem;
			}else if(itemData.isBirdHouse == true){
				item = go.AddComponent("BirdHouseItem") as BirdHouseItem;
			}else{
				item = go.AddComponent("ItemController") as ItemController;
			}
			
			item.itemData = itemData;
			TextureAtlas textureAtlas;
			
			// Atlases are cached per packId, so the pack file under itemPackPath/packId/pack is
			// read only for the first item of that pack.
			if(DataManager.GetInstanse().itemsTextureList.ContainsKey(itemData.packId) == false)
			{
				textureAtlas = new TextureAtlas(DataManager.GetInstanse().itemPackPath+"/"+itemData.packId+"/pack");
				DataManager.GetInstanse().itemsTextureList.Add(itemData.packId, textureAtlas);
			}else{
				textureAtlas = DataManager.GetInstanse().itemsTextureList[itemData.packId];
			}
			
			IList<AtlasRegion> regions = textureAtlas.findRegions(itemData.itemId);
			item.spriteRegions = regions;
			item.initItemSettings();
			
			return go;
		}	

		public GameObject CreateChestItem(bool isChestEmpty) {
			ItemData itemData = new ItemData();
			itemData.userItemId = "-1";
			itemData.userCageId = string.Empty;
			itemData.itemType = ItemData.TYPE_BOTTOM;
			itemData.isFlipped = 1;
			
			// The position is given on an 800x480 reference layout and scaled to the screen: on
			// 1600x960, x = 650/800*1600 = 1300 and y = 130/480*960 = 260.
			itemData.x = (chestPos.x/800) * Screen.width;
			itemData.y = (chestPos.y/480) * Screen.height;

			GameObject go = new GameObject("ItemObjectChest");

			ChestItem item = go.AddComponent("ChestItem") as ChestItem;
			item.isEmpty = isChestEmpty;
			item.itemData = itemData;
			item.itemData.itemTypeString = "chest";

			Texture2D[] images = Resources.LoadAll<Texture2D>("items/chest");
			IList<AtlasRegion> regions = new List<AtlasRegion>();
			AtlasRegion region = null;

			// Each chest texture becomes one region covering the whole image, with a centered
			// pivot and 100 pixels per unit.
			for(int i=0; i < images.Length; i++) {
				region = new AtlasRegion(images[i], 0, 0, images[i].width, images[i].height);
				region.sprite = Sprite.Create(images[i], new Rect(0, 0, images[i].width, images[i].height), new Vector2(0.5f,0.5f), 100.0f);
				regions.Add(region);
			}

			item.spriteRegions = regions;
			item.initItemSettings();

			return go;
		}
	}
}
