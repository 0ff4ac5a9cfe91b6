/// <summary>
/// A collection of collectibles; finishing it awards its totem.
/// </summary>
public class CollectibleCollectionDefinition
{
	public string id;
	public string totem;
}
