namespace manager
{
	/// <summary>
	/// The good types sent with UnlockGood (UserUnlockedGoodData.Type).
	/// </summary>
	public class UnlockedGoodsManager
	{
		public static readonly string TYPE_THEME = "theme";
		public static readonly string TYPE_ITEM = "item";
		public static readonly string TYPE_FISH = "fish";

		/// <summary>Nothing is kept here, so there is nothing to clear.</summary>
		public static void ClearInstance()
		{
		}
	}
}
