using System.Collections.Generic;

/// <summary>
/// An item of the store: what it costs and what it rewards.
/// </summary>
public class StoreItemDefinition
{
	public string id;
	public string currency;
	public int cost;
	public float usdAmount;
	public string sale = string.Empty;
	public Dictionary<string, int> rewards;
	public List<string> itemRewards = new List<string>();
}
