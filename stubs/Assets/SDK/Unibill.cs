// Stand-in for the Unibill billing plugin (Unibiller, PurchasableItem, PurchaseEvent, UnibillState):
// there is no store here, so a purchase answers unpaid (onPurchaseFailed) and credits nothing,
// unless a test has set testPaysNext, which pays the next purchase once with that receipt.
using System;
using System.Collections.Generic;

public enum UnibillState
{
	SUCCESS
}

public class PurchasableItem
{
	public string Id { get; private set; }
	public string receipt;

	public PurchasableItem(string id)
	{
		Id = id;
	}
}

public class PurchaseEvent
{
	public PurchasableItem PurchasedItem { get; private set; }

	public PurchaseEvent(PurchasableItem item)
	{
		PurchasedItem = item;
	}
}

public static class Unibiller
{
	static readonly Dictionary<string, PurchasableItem> items = new Dictionary<string, PurchasableItem>();

	/// <summary>Test hook: when set, the next initiatePurchase pays with this receipt text, then it is cleared.</summary>
	public static string testPaysNext;

	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchasableItem> onPurchaseFailed;

	public static void Initialise()
	{
		if (onBillerReady != null)
		{
			onBillerReady(UnibillState.SUCCESS);
		}
	}

	public static PurchasableItem GetPurchasableItemById(string id)
	{
		PurchasableItem item;
		if (!items.TryGetValue(id, out item))
		{
			item = new PurchasableItem(id);
			items[id] = item;
		}
		return item;
	}

	public static void initiatePurchase(PurchasableItem item, string developerPayload)
	{
		string receipt = testPaysNext;
		testPaysNext = null;
		if (receipt == null)
		{
			if (onPurchaseFailed != null)
			{
				onPurchaseFailed(item);
			}
			return;
		}
		item.receipt = receipt;
		if (onPurchaseCompleteEvent != null)
		{
			onPurchaseCompleteEvent(new PurchaseEvent(item));
		}
	}
}
