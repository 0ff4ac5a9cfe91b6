using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The offline backend: the save lives in PlayerPrefs, the clock is this machine's, and
/// LocalCloudScript answers the cloud scripts.
/// </summary>
public class LocalClientPlugin : BaseClientPlugin
{
	private const string SaveKey = "save";
	private const string CurrencyKey = "currencies";

	private static LocalClientPlugin s_instance = null;

	public static bool Exists()
	{
		return s_instance != null;
	}

	protected override void PreInit()
	{
		s_instance = this;
	}

	protected override void Destroyed()
	{
	}

	/// <summary>
	/// Loads the save into GameSave, keeps the player's id in it and reports the user loaded. The
	/// cloud script joins here, after this plugin has subscribed, so each query is counted before
	/// its answer.
	/// </summary>
	protected override void DoLoginFlow()
	{
		progressTracker.SetupNewQueries(1);
		progressTracker.CurrentJob = "Loading_Login";
		progressTracker.StartQuery();
		gameObject.AddComponent<LocalCloudScript>();
		GameSave.LoadSave(Read<SaveValue>(SaveKey), Read<CurrencyValue>(CurrencyKey));
		if (string.IsNullOrEmpty(GameSave.UUID))
		{
			GameSave.UUID = Guid.NewGuid().ToString("N");
		}
		GameSave.CheckLastDayPlayed();
		UUID = GameSave.UUID;
		LoggedIn = true;
		progressTracker.FinishQuery();
		EventManager.Load.OnUserLoaded();
	}

	protected override DateTime InternalUTCTime()
	{
		return DateTime.UtcNow;
	}

	protected override void HandleSaveRequest(Dictionary<string, SaveValue> data)
	{
		Write(SaveKey, data);
	}

	protected override void HandleCurrencySaveRequest(Dictionary<string, CurrencyValue> data)
	{
		Write(CurrencyKey, data);
	}

	protected override void HandleSaveAllRequest(Dictionary<string, SaveValue> data, Dictionary<string, CurrencyValue> currencies)
	{
		Write(SaveKey, data);
		Write(CurrencyKey, currencies);
	}

	protected override void HandleCloudScriptRequest(string function, object arguments)
	{
		progressTracker.SetupNewQueries(1);
		progressTracker.StartQuery();
	}

	protected override void HandleCloudScriptResponse(string function, object arguments)
	{
		progressTracker.FinishQuery();
	}

	private static void Write<T>(string key, Dictionary<string, T> data)
	{
		PlayerPrefs.SetString(key, JsonConvert.SerializeObject(data));
		PlayerPrefs.Save();
	}

	private static Dictionary<string, T> Read<T>(string key)
	{
		return JsonConvert.DeserializeObject<Dictionary<string, T>>(PlayerPrefs.GetString(key, "{}"));
	}

	/// <summary>
	/// Starts a fresh village and saves it.
	/// </summary>
	public static void DeleteSave()
	{
		GameSave.ResetVillage();
		EventManager.Save.OnSaveAllRequest(GameSave.GetSaveData(), GameSave.GetCurrencyData());
	}

	public static ServerInventoryItem GrantItem(string itemId)
	{
		ServerInventoryItem item = new ServerInventoryItem();
		item.ItemId = itemId;
		item.ItemInstanceId = Guid.NewGuid().ToString("N");
		GameSave.Inventory.Add(item);
		EventManager.Cloud.OnServerInventoryUpdated();
		return item;
	}

	public static void GrantItem(string itemId, ref List<ServerInventoryItem> granted)
	{
		granted.Add(GrantItem(itemId));
	}

	public static void RevokeItem(string itemInstanceId)
	{
		GameSave.Inventory.RemoveAll(item => item.ItemInstanceId == itemInstanceId);
		EventManager.Cloud.OnServerInventoryUpdated();
	}
}
