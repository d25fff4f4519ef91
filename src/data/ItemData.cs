/*
 * Represents an item with its cage placement, parsed from a server JSON dictionary. The
 * constructor copies ids, prices and text and decodes the comma-separated "position" string into
 * coordinates, flip and zoom. It then scales the coordinates from an 800x480 layout to the current
 * screen and derives the placement type and type flags from string fields. clone makes a separate
 * copy, and getSalePrice and underSale apply salePercent.
 */
using System;
using System.Collections;
using System.Globalization;
using logger;
using manager;
using texturePacker;
using UnityEngine;
using util;

namespace data
{
	[Serializable()]
	public class ItemData : GlobalData, FlingerItemData
	{
		/// <summary>
		/// Placement codes stored in itemType from position_type; an unrecognized value leaves
		/// itemType at 0.
		/// </summary>
		public static readonly int TYPE_BOTTOM = 1;
		public static readonly int TYPE_TOP = 2;
		public static readonly int TYPE_BACKWALL = 3;
		public static readonly int TYPE_SIDES = 4;

		public string userItemId;
		public string userCageId;
		public string itemId;
		public int itemType;
		public string itemTypeString;
		public string name = "Untitled";
		public string description;
		public int level;
		public int price;
		public int maxFullness;
		public float currentFullness;
		public int dragingMode;
		public int sellPriceCoins;
		public int buyPriceFeather;
		public int sellPriceFeather;
		public int salePercent;
		public int buyExp;
		public int sellExp;
		public string positionType;
		public int claimTime;
		public int expireTime;
		public float x;
		public float y;
		public bool flip;
		public bool onOff;
		public bool canOnOff;
		public bool isFeed;
		public bool isStandable;
		public bool isAnimate;
		public bool isBirdHouse;
		public bool isTypeProducer;
		public bool isTypeCollect;
		public bool isTypeEasterCollect;
		public bool isTypeBubbler;
		public bool isTypeGrammophon;
		public TextureAtlas atlas;
		/// <summary>
		/// Flip factor from the "flip" key, forced to 1 or -1 when that key is present.
		/// </summary>
		public float isFlipped;
		/// <summary>
		/// Zoom from the "zoom" key, reset to 0 when outside the ItemPropertiesDialog limits.
		/// </summary>
		public float zoomValue;
		public string packId;

		public string Url { get; set; }

		public string Path { get; set; }
		

		public ItemData()
		{
		}

		public ItemData(IDictionary jsonObject)
		{
			try
			{
				// These keys are read through the indexer and ToString without a fallback, so a
				// missing one ends parsing here through the outer catch and leaves the later
				// fields at their defaults.
				userItemId = jsonObject ["user_item_id"].ToString();
				itemId = jsonObject ["item_id"].ToString();
				userCageId = jsonObject ["user_cage_id"].ToString();
				currentFullness = float.Parse(jsonObject ["current_value"].ToString());
				maxFullness = util.Util.OptInt(jsonObject, "max_value" , 0);
				packId = jsonObject ["pack_id"].ToString();

				level = util.Util.OptInt(jsonObject, "level" ,0);
				price = util.Util.OptInt(jsonObject, "price" ,0);
				sellPriceCoins = util.Util.OptInt(jsonObject, "sell_price_coins" ,0);
				buyPriceFeather = util.Util.OptInt(jsonObject, "buy_price_feather" ,0);
				sellPriceFeather = util.Util.OptInt(jsonObject, "sell_price_feather" ,0);
				salePercent = util.Util.OptInt(jsonObject, "sale" ,0);
				buyExp = util.Util.OptInt(jsonObject, "buy_exp" ,0);
				
				itemTypeString = util.Util.OptString(jsonObject, "type" ,string.Empty);
				name = jsonObject ["name"].ToString();
				description = util.Util.OptString(jsonObject, "description" ,string.Empty);
				claimTime = util.Util.OptInt(jsonObject, "claim_time" ,0);
				expireTime = util.Util.OptInt(jsonObject, "expire_time" ,0);
				
				
				string positionArray = jsonObject["position"].ToString();
				// Position is a list of key:value pairs such as "x:400,y:240,dir:1"; values are
				// parsed with the invariant culture, so decimals need a dot.
				string[] positionBuildingSplited = positionArray.Split(","[0]);
				try{
					for(int i = 0; i < positionBuildingSplited.Length; i++){
						
						string[] keyValue = positionBuildingSplited[i].Split(":"[0]);
						string key = keyValue[0];
						string value = keyValue[1];
						
						if (key.Equals("dir")){
							// A dir of "1" means unflipped; any other value sets flip.
							flip = !value.Equals("1");
						} else if (key.Equals("x")){
							x = Convert.ToSingle(value, CultureInfo.InvariantCulture.NumberFormat);
						} else if (key.Equals("y")){
							y = Convert.ToSingle(value, CultureInfo.InvariantCulture.NumberFormat);
						} else if (key.Equals("onOff")){
							bool onOffValue = Convert.ToBoolean(value);
						} else if(key.Equals("flip")){
							isFlipped = Convert.ToSingle(value, CultureInfo.InvariantCulture.NumberFormat);
							if(isFlipped != 1 && isFlipped != -1){
								isFlipped =1;
							}
						} else if(key.Equals("zoom")){
							zoomValue = Convert.ToSingle(value, CultureInfo.InvariantCulture.NumberFormat);
							if(zoomValue > ItemPropertiesDialog.ZOOM_MAX_VALUE || zoomValue < ItemPropertiesDialog.ZOOM_MIN_VALUE){
								zoomValue = 0;
							}
						}
					}
				} catch (Exception){
					// A malformed pair stops the remaining pairs, but the coordinates read so far
					// are still scaled below.
					logger.Logger.GetInstance().DebugLog("warning - no positionArray issue for itemId = "+itemId);
				}
				// Coordinates are stored for an 800x480 layout; for example, x 400 on a
				// 1600-pixel-wide screen becomes 800.
				x = x / 800 * Screen.width;
				y = y / 480 * Screen.height;
				
				isFeed = ( itemTypeString.Equals("food") );
				if (isFeed) {
					// positionType is kept only for food items; position_type is read again below
					// for every item.
					positionType = (string)jsonObject["position_type"];
				}
			
				string posType = (string)jsonObject["position_type"];
				if (posType.Equals("bottom")) {
					itemType = TYPE_BOTTOM;
				} else if (posType.Equals("top")) { 
					itemType = TYPE_TOP;
				} else if (posType.Equals("side")) { 
					itemType = TYPE_SIDES;
				} else if (posType.Equals("backwall")) {
					itemType = TYPE_BACKWALL;
				}
				
				// -1 marks an item that cannot be switched. Otherwise the item can be switched and
				// starts on only for 1, so a missing key (fallback 0) gives a switchable item that
				// is off.
				if (Util.OptInt(jsonObject, "on_off", 0) != -1) {
					canOnOff = true;
					onOff = (Util.OptInt(jsonObject, "on_off", 0) == 1);
				} else {
					canOnOff = false;
				}

				// Any value other than the string "0" counts as true.
				isStandable = ( ! jsonObject["standable"].ToString().Equals("0") );
				isAnimate = ( ! jsonObject["is_animate"].ToString().Equals("0") );
				isBirdHouse = itemTypeString.Equals ("birdhouse");
				isTypeProducer = itemTypeString.Equals ("producer");
				isTypeBubbler = itemTypeString.Equals ("bubbler");
				isTypeGrammophon = itemTypeString.Equals ("grammophon");
				isTypeCollect = itemTypeString.Equals ("collect");
				isTypeEasterCollect = itemTypeString.Equals ("easter_collect");

				// Backgrounds load as .jpg from the background URL and path; every other type
				// loads as .png from the item ones.
				if(itemTypeString.Equals ("background"))
				{
					Url = Constants.SHOP_BACKGROUNDS_URL + itemId + ".jpg"   ;
					Path = Constants.SHOP_BACKGROUND_PATH;
					
				}
				else
				{
					Url = Constants.SHOP_ITEMS_URL + itemId + ".png"   ;
					Path = Constants.SHOP_ITEM_PATH;
				}				
			} 
			catch (Exception ex) 
			{
				Debug.LogError ("error in parsing cage json :" + ex.ToString ());
			}
		}

		/// <summary>
		/// Copies fields into a new instance; salePercent, positionType, atlas, Url and Path are
		/// not copied and stay at their defaults.
		/// </summary>
		public ItemData clone()
		{
			return new ItemData
			{
				userItemId = userItemId,
				userCageId = userCageId,
				itemId = itemId,
				itemType = itemType,
				itemTypeString = itemTypeString,
				name = name,
				description = description,
				level = level,
				price = price,
				maxFullness = maxFullness,
				currentFullness = currentFullness,
				dragingMode = dragingMode,
				sellPriceCoins = sellPriceCoins,
				buyPriceFeather = buyPriceFeather,
				sellPriceFeather = sellPriceFeather,
				buyExp = buyExp,
				sellExp = sellExp,
				claimTime = claimTime,
				expireTime = expireTime,
				x = x,
				y = y,
				flip = flip,
				onOff = onOff,
				canOnOff = canOnOff,
				zoomValue = zoomValue,
				isFlipped = isFlipped,
				isFeed = isFeed,
				isStandable = isStandable,
				isAnimate = isAnimate,
				isBirdHouse = isBirdHouse,
				isTypeProducer = isTypeProducer,
				isTypeBubbler = isTypeBubbler,
				isTypeGrammophon = isTypeGrammophon,
				isTypeCollect = isTypeCollect,
				isTypeEasterCollect = isTypeEasterCollect,
				packId = packId
			};
		}

		public override string GetUserItemId()
		{
			return this.userItemId;
		}

		/// <summary>
		/// Uses the coin price when it is positive, otherwise the feather price, reduced by
		/// salePercent and truncated: price 99 with 15 percent gives 99 - 14.85 = 84.15, returned
		/// as 84.
		/// </summary>
		public int getSalePrice(){
			if(price>0){
				return (int) (price - (price * (salePercent/100.0)));
			}else{
				return (int) (buyPriceFeather - (buyPriceFeather * (salePercent/100.0)));
			}
		}

		/// <summary>
		/// True only for a positive salePercent.
		/// </summary>
		public bool underSale(){
			if(salePercent>0){
				return true;
			}else{
				return false;
			}
		}
	}
}
