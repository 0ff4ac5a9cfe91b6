/// <summary>
/// Requests and answers of the store and deep-link cloud scripts.
/// </summary>
public static class Rewards
{
	/// <summary>
	/// Arguments of a purchase: the store item, together with the bonuses and discounts sent
	/// alongside it.
	/// </summary>
	public class PurchaseItemRequest
	{
		public StoreItemDefinition item;
		public Bonus[] bonuses;
		public Discount[] discounts;
	}

	/// <summary>
	/// Arguments of a consume request, naming the owned item instance.
	/// </summary>
	public class ConsumeItemRequest
	{
		public ServerInventoryItem item;
	}

	public class Bonus
	{
		public string sku;
		public string bonus;
		public string itemType;
		public string itemSkill;
		public string itemExtra1;
		public string itemExtra2;
		public string rewardItem;
		/// <summary>
		/// How much the bonus gives. Every other field is text.
		/// </summary>
		public int amount;
	}

	public class Discount
	{
		public string sku;
		public string discount;
		/// <summary>
		/// The discount size as a float; the shown code gives no scale.
		/// </summary>
		public float percentage;
	}

	public class UserProperty
	{
		public string property;
		public string value;
	}

	/// <summary>
	/// A deep link's answer. It reuses the Bonus and Discount types for bonus, discount and
	/// gameGifts.
	/// </summary>
	public class DeepLinkingResponse
	{
		public string deeplink;
		public Bonus[] bonus;
		public Discount[] discount;
		public bool itemgranted;
		public bool rategame;
		public bool fbsignin;
		public string fbbonus;
		public string openstore;
		public string url;
		public UserProperty[] userprop;
		public string eventTrigger;
		public string[] saleTriggers;
		public Bonus[] gameGifts;
		public string purchase;
	}
}
