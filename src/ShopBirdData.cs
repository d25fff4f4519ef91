using System.Collections;
using data;
using util;

/// <summary>
/// One fish of the shop catalogue from the "parrots" list of the shop reply; Url and Path are set
/// by ShopDataManager.
/// </summary>
public class ShopBirdData : FlingerItemData
{
	public string BirdId { get; set; }

	public string Title { get; set; }

	public int Level { get; set; }

	public int Price { get; set; }

	public int BuyPriceFeather { get; set; }

	public int SalePercent { get; set; }

	public int SellPriceCoins { get; set; }

	public int BuyExp { get; set; }

	public int Capacity { get; set; }

	public bool IsNew { get; set; }

	public bool IsSpecial { get; set; }

	public string Url { get; set; }

	public string Path { get; set; }

	public ShopBirdData (IDictionary json)
	{
		BirdId = json ["parrot_id"].ToString ();
		Title = Util.OptString (json, "name", string.Empty);
		Level = Util.OptInt (json, "level", 0);
		Price = Util.OptInt (json, "price", 0);
		BuyPriceFeather = Util.OptInt (json, "buy_price_feather", 0);
		SalePercent = Util.OptInt (json, "sale", 0);
		SellPriceCoins = Util.OptInt (json, "sell_price_coins", 0);
		BuyExp = Util.OptInt (json, "buy_exp", 0);
		Capacity = Util.OptInt (json, "capacity", 1);
		IsNew = Util.OptInt (json, "is_new", 0) == 1;
		IsSpecial = Util.OptInt (json, "is_special", 0) == 1;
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
