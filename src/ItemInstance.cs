/// <summary>
/// Holds an item id, an instance id and an optional remaining-use count.
/// </summary>
public class ItemInstance
{
	public string ItemId;
	public string ItemInstanceId;
	public int? RemainingUses;
}
