using System.Collections;
using util;

/// <summary>
/// What a special offer gives and costs. Amounts and ids are strings, "0" when the offer does
/// not contain that reward. The prices are in feathers when isFeatherCurrency, otherwise in
/// money through the store item Sku.
/// </summary>
public class RewardData
{
	public enum RewardType
	{
		type_coin,
		type_feather,
		type_theme,
		type_creature
	}

	public string CoinAmount { get; set; }

	public string FeatherAmount { get; set; }

	public string ThemeId { get; set; }

	public string ThemeName { get; set; }

	public string CreatureId { get; set; }

	public string CreatureName { get; set; }

	public string Price { get; set; }

	public string DiscountPrice { get; set; }

	public bool isFeatherCurrency { get; set; }

	public string Sku { get; set; }

	public RewardData (IDictionary json)
	{
		CoinAmount = Util.OptString (json, "coins", "0");
		FeatherAmount = Util.OptString (json, "feathers", "0");
		ThemeId = Util.OptString (json, "theme_id", "0");
		ThemeName = Util.OptString (json, "theme_name", string.Empty);
		CreatureId = Util.OptString (json, "creature_id", "0");
		CreatureName = Util.OptString (json, "creature_name", string.Empty);
		Price = Util.OptString (json, "price", "0");
		DiscountPrice = Util.OptString (json, "discount_price", "0");
		isFeatherCurrency = Util.OptString (json, "currency", string.Empty).Equals ("feather");
		Sku = Util.OptString (json, "sku", string.Empty);
	}
}
