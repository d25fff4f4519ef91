using System.Collections;
using util;

namespace data
{
	/// <summary>
	/// One item of the shop catalogue (decoration, accessory or theme) from the "items" list of
	/// the shop reply. Category is the item type ("food", "decorative", "background"…); Url and
	/// Path are set by ShopDataManager from the category.
	/// </summary>
	public class ShopItemData : FlingerItemData
	{
		public string ItemId { get; set; }

		public string Category { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public int Level { get; set; }

		public int Price { get; set; }

		public int BuyPriceFeather { get; set; }

		public int SalePercent { get; set; }

		public int SellPriceCoins { get; set; }

		public int BuyExp { get; set; }

		public bool IsNew { get; set; }

		public bool IsSpecial { get; set; }

		public bool IsAnimated { get; set; }

		public bool isSpine { get; set; }

		/// <summary>
		/// Set for themes the player owns.
		/// </summary>
		public bool HasItem { get; set; }

		public string Url { get; set; }

		public string Path { get; set; }

		public ShopItemData (IDictionary json)
		{
			ItemId = json ["item_id"].ToString ();
			Category = Util.OptString (json, "type", string.Empty);
			Name = Util.OptString (json, "name", string.Empty);
			Description = Util.OptString (json, "description", string.Empty);
			Level = Util.OptInt (json, "level", 0);
			Price = Util.OptInt (json, "price", 0);
			BuyPriceFeather = Util.OptInt (json, "buy_price_feather", 0);
			SalePercent = Util.OptInt (json, "sale", 0);
			SellPriceCoins = Util.OptInt (json, "sell_price_coins", 0);
			BuyExp = Util.OptInt (json, "buy_exp", 0);
			IsNew = Util.OptInt (json, "is_new", 0) == 1;
			IsSpecial = Util.OptInt (json, "is_special", 0) == 1;
			IsAnimated = Util.OptInt (json, "is_animate", 0) == 1;
			isSpine = Util.OptInt (json, "spine", 0) == 1;
		}

		public bool UnderSale {
			get { return SalePercent > 0; }
		}

		/// <summary>
		/// The coin price with the sale taken off, or the feather price when there is no coin price.
		/// </summary>
		public int SalePrice {
			get {
				int fullPrice = Price > 0 ? Price : BuyPriceFeather;
				return (int)(fullPrice - fullPrice * (SalePercent / 100.0));
			}
		}
	}
}
