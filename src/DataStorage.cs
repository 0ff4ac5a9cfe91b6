/*
 * Awake reads the Definitions text asset once into a single Definitions object held by the
 * instance, and the static properties and lookups read its lists. Lookups scan a list for the
 * first entry with a matching id. Before an instance exists, Current builds a new empty
 * Definitions on every read, so every list is empty then and anything added to it is lost.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's definitions (store items, puzzles, collectible collections), loaded from
/// Resources/Definitions.
/// </summary>
public class DataStorage : MonoBehaviour
{
	private class Definitions
	{
		public List<StoreItemDefinition> storeItems = new List<StoreItemDefinition>();
		public List<PuzzleLogicDefinition> puzzles = new List<PuzzleLogicDefinition>();
		public List<CollectibleCollectionDefinition> collections = new List<CollectibleCollectionDefinition>();
	}

	private static DataStorage s_instance = null;

	private Definitions m_definitions = new Definitions();

	public static bool Exists()
	{
		return s_instance != null;
	}

	private void Awake()
	{
		s_instance = this;
		DontDestroyOnLoad(gameObject);
		// Json.NET fills the lists by matching their field names to the keys in the JSON.
		m_definitions = JsonConvert.DeserializeObject<Definitions>(Resources.Load<TextAsset>("Definitions").text);
	}

	private static Definitions Current
	{
		get { return s_instance != null ? s_instance.m_definitions : new Definitions(); }
	}

	public static List<StoreItemDefinition> StoreItems
	{
		get { return Current.storeItems; }
	}

	public static List<CollectibleCollectionDefinition> CollectibleCollections
	{
		get { return Current.collections; }
	}

	public static List<PuzzleLogicDefinition> PuzzleSteps
	{
		get { return Current.puzzles; }
	}

	public static StoreItemDefinition GetStoreItem(string id)
	{
		// Returns null when no store item has the id, and GetItemSaleID then gives an empty
		// string.
		return StoreItems.Find(item => item.id == id);
	}

	/// <summary>
	/// The sale an item belongs to, empty when it is not a sale item.
	/// </summary>
	public static string GetItemSaleID(string id)
	{
		StoreItemDefinition item = GetStoreItem(id);
		return item != null ? item.sale : string.Empty;
	}

	public static PuzzleLogicDefinition GetPuzzleSteps(string id)
	{
		return PuzzleSteps.Find(puzzle => puzzle.id == id);
	}

	public static int GetPuzzleIndex(string id)
	{
		// Returns -1 when no puzzle has the id; otherwise it is the puzzle's position in the
		// definitions' order.
		return PuzzleSteps.FindIndex(puzzle => puzzle.id == id);
	}
}
