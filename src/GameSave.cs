/*
 * Keeps the player's save in one private Data object and a currency map on a single live instance,
 * which every static member reaches through Current and Currencies. At login the backend calls
 * LoadSave to replace both, and it calls GetSaveData and GetCurrencyData to copy them out, with
 * one JSON text per Data field keyed by the field's name. Between those calls, game code reads and
 * changes the live values through the statics. ResetVillage swaps in a fresh Data that keeps the
 * player's identity and lifetime counts.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The player's save. The backend hands it in and takes it out as save values, one per field of
/// the save, and currency values. The statics read the live instance and return defaults without
/// one.
/// </summary>
public class GameSave : MonoBehaviour
{
	/// <summary>
	/// Every public field here becomes one save entry under its own name. Renaming a field leaves
	/// the old entry unread, so after the next load that field starts at its initial value.
	/// </summary>
	private class Data
	{
		public string uuid = string.Empty;
		public List<ServerInventoryItem> inventory = new List<ServerInventoryItem>();
		public List<string> iaps = new List<string>();
		public List<string> iapsLifetime = new List<string>();
		public float usdSpent;
		public List<string> triggers = new List<string>();
		public int sessions;
		public int sessionsLifetime;
		public int gameLaunch;
		public int daysActive;
		public int daysActiveLifetime;
		public int resetCount;
		public DateTime launchDate;
		/// <summary>
		/// Starts at DateTime.MinValue, so the first CheckLastDayPlayed call counts the first day
		/// active.
		/// </summary>
		public DateTime lastDayPlayed;
		public SkillSet research = new SkillSet();
		public Dictionary<string, int> puzzleSteps = new Dictionary<string, int>();
		public bool tester;
		public bool poi;
	}

	private static GameSave s_instance = null;

	private Data m_data = new Data();
	private Dictionary<string, int> m_currencies = new Dictionary<string, int>();

	public static bool Exists()
	{
		return s_instance != null;
	}

	private void Awake()
	{
		s_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private static Data Current
	{
		// Without an instance, each read builds a fresh Data, so reads give defaults and anything
		// written through it is lost.
		get { return s_instance != null ? s_instance.m_data : new Data(); }
	}

	private static Dictionary<string, int> Currencies
	{
		get { return s_instance != null ? s_instance.m_currencies : new Dictionary<string, int>(); }
	}

	//-----------------------------------------------------
	// Handing the save to and from the backend
	//-----------------------------------------------------
	public static Dictionary<string, SaveValue> GetSaveData()
	{
		Dictionary<string, SaveValue> save = new Dictionary<string, SaveValue>();
		Data data = Current;
		// GetFields with no flags lists only the public instance fields, which is the same set
		// LoadSave walks.
		foreach (FieldInfo field in typeof(Data).GetFields())
		{
			save[field.Name] = new SaveValue(JsonConvert.SerializeObject(field.GetValue(data)));
		}
		return save;
	}

	public static Dictionary<string, CurrencyValue> GetCurrencyData()
	{
		Dictionary<string, CurrencyValue> currencies = new Dictionary<string, CurrencyValue>();
		foreach (KeyValuePair<string, int> pair in Currencies)
		{
			currencies[pair.Key] = new CurrencyValue(pair.Value);
		}
		return currencies;
	}

	/// <summary>
	/// Replaces the save with the given values; a field missing from them starts fresh.
	/// </summary>
	public static void LoadSave(Dictionary<string, SaveValue> save, Dictionary<string, CurrencyValue> currencies)
	{
		if (s_instance == null)
		{
			return;
		}
		// Building a new Data rather than writing into the old one means no value from before the
		// load survives.
		Data data = new Data();
		foreach (FieldInfo field in typeof(Data).GetFields())
		{
			SaveValue value;
			if (save.TryGetValue(field.Name, out value))
			{
				field.SetValue(data, JsonConvert.DeserializeObject(value.value, field.FieldType));
			}
		}
		s_instance.m_data = data;
		// Balances are replaced, not merged: a currency absent from the given map reads as 0
		// afterwards.
		s_instance.m_currencies.Clear();
		foreach (KeyValuePair<string, CurrencyValue> pair in currencies)
		{
			s_instance.m_currencies[pair.Key] = pair.Value.balance;
		}
	}

	/// <summary>
	/// Starts a fresh village. Who the player is, the lifetime figures and the reset count carry
	/// over.
	/// </summary>
	public static void ResetVillage()
	{
		if (s_instance == null)
		{
			return;
		}
		Data old = s_instance.m_data;
		Data data = new Data();
		data.uuid = old.uuid;
		data.tester = old.tester;
		data.poi = old.poi;
		// The lifetime list is carried over as the same object, so later SetIAP calls keep adding
		// to it.
		data.iapsLifetime = old.iapsLifetime;
		data.sessionsLifetime = old.sessionsLifetime;
		data.daysActiveLifetime = old.daysActiveLifetime;
		// A village reset twice before has resetCount 2 and comes out with 3. Sessions, days
		// active, triggers, research, puzzle steps, inventory and currencies all start again from
		// zero or empty.
		data.resetCount = old.resetCount + 1;
		s_instance.m_data = data;
		s_instance.m_currencies.Clear();
	}

	//-----------------------------------------------------
	// Currencies and inventory
	//-----------------------------------------------------
	public static int GetCurrency(string currency)
	{
		int balance;
		Currencies.TryGetValue(currency, out balance);
		return balance;
	}

	public static void SetCurrency(string currency, int balance)
	{
		Currencies[currency] = balance;
	}

	public static void GainCurrency(string currency, int amount, string reason)
	{
		SetCurrency(currency, GetCurrency(currency) + amount);
	}

	/// <summary>
	/// Spends only when the balance covers the amount.
	/// </summary>
	public static bool UseCurrency(string currency, int amount, string reason)
	{
		int balance = GetCurrency(currency);
		// With a balance of 10, spending 15 returns false and changes nothing. Spending 4 fires
		// the pre-spent event while the balance still reads 10, then leaves 6.
		if (balance < amount)
		{
			return false;
		}
		EventManager.System.OnCurrencyPreSpent(currency, amount, reason);
		SetCurrency(currency, balance - amount);
		return true;
	}

	public static List<ServerInventoryItem> Inventory
	{
		get { return Current.inventory; }
	}

	public static int GetServerInventoryItemCount(string itemId)
	{
		int count = 0;
		List<ServerInventoryItem> inventory = Inventory;
		// Counts matching entries, so an item granted three times counts 3 even though each entry
		// is a separate instance.
		for (int i = 0; i < inventory.Count; ++i)
		{
			if (inventory[i].ItemId == itemId)
			{
				++count;
			}
		}
		return count;
	}

	//-----------------------------------------------------
	// Purchases, once-triggers and progress
	//-----------------------------------------------------
	public static void SetIAP(string id)
	{
		// Both lists take the id on every call, so a repeated purchase appears once per call.
		Current.iaps.Add(id);
		Current.iapsLifetime.Add(id);
	}

	public static List<string> IAPs
	{
		get { return Current.iaps; }
	}

	public static List<string> IAPsLifetime
	{
		get { return Current.iapsLifetime; }
	}

	public static float USDSpent
	{
		get { return Current.usdSpent; }
		set { Current.usdSpent = value; }
	}

	public static bool HasTriggeredOnce(string id)
	{
		return Current.triggers.Contains(id);
	}

	public static void TriggerOnce(string id)
	{
		// The check keeps each id in the list at most once.
		if (!HasTriggeredOnce(id))
		{
			Current.triggers.Add(id);
		}
	}

	public static SkillSet GetResearchState()
	{
		return Current.research;
	}

	public static int GetPuzzleStep(string id)
	{
		int step;
		Current.puzzleSteps.TryGetValue(id, out step);
		return step;
	}

	//-----------------------------------------------------
	// Sessions and the player
	//-----------------------------------------------------
	public static void IncreaseSession()
	{
		Current.sessions++;
		Current.sessionsLifetime++;
	}

	/// <summary>
	/// Counts another day active when the game date differs from the last day played.
	/// </summary>
	public static void CheckLastDayPlayed()
	{
		// Only the calendar date of the game clock counts, so several launches on one day add a
		// single day active.
		DateTime today = GameSystem.GetGameDateTime().Date;
		if (Current.lastDayPlayed.Date != today)
		{
			Current.lastDayPlayed = today;
			Current.daysActive++;
			Current.daysActiveLifetime++;
		}
	}

	public static int Sessions
	{
		get { return Current.sessions; }
	}

	public static int SessionsLifetime
	{
		get { return Current.sessionsLifetime; }
	}

	public static int GameLaunch
	{
		get { return Current.gameLaunch; }
		set { Current.gameLaunch = value; }
	}

	public static DateTime LaunchDate
	{
		get { return Current.launchDate; }
		set { Current.launchDate = value; }
	}

	public static int DaysActive
	{
		get { return Current.daysActive; }
	}

	public static int DaysActiveLifetime
	{
		get { return Current.daysActiveLifetime; }
	}

	public static int ResetCount
	{
		get { return Current.resetCount; }
	}

	public static string UUID
	{
		get { return Current.uuid; }
		set { Current.uuid = value; }
	}

	public static bool UserIsTester
	{
		get { return Current.tester; }
	}

	public static bool UserIsPOI
	{
		get { return Current.poi; }
	}

	/// <summary>
	/// True while the village catches up on the time it was away; nothing here runs that catch-up.
	/// </summary>
	public static bool IsSimulating
	{
		get { return false; }
	}
}
