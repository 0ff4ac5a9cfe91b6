/// <summary>
/// An item the player owns, as the backend keeps it.
/// </summary>
public class ServerInventoryItem : ItemInstance
{
}
