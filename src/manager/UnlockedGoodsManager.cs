using System.Collections.Generic;
using data;

namespace manager
{
	/// <summary>
	/// Keeps the shop goods the player unlocked early with feathers. The TYPE_ values are the
	/// good types sent with UnlockGood and stored in UserUnlockedGoodData.Type.
	/// </summary>
	public class UnlockedGoodsManager
	{
		public static readonly string TYPE_THEME = "theme";
		public static readonly string TYPE_ITEM = "item";
		public static readonly string TYPE_FISH = "fish";

		private static UnlockedGoodsManager instance;

		public IList<UserUnlockedGoodData> unlockedGoods = new List<UserUnlockedGoodData>();

		private UnlockedGoodsManager()
		{
		}

		public static UnlockedGoodsManager GetInstance()
		{
			if (instance == null)
			{
				instance = new UnlockedGoodsManager();
			}
			return instance;
		}

		public static void ClearInstance()
		{
			instance = null;
		}
	}
}
