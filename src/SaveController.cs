using UnityEngine;

/// <summary>
/// Asks the backend to save: everything when the application pauses or quits, the currencies when
/// a balance is updated with saving asked for.
/// </summary>
public class SaveController : MonoBehaviour
{
	private static SaveController s_instance = null;

	public static bool Exists()
	{
		return s_instance != null;
	}

	private void Awake()
	{
		s_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public static void UpdateCurrency(string currency, int balance, bool save)
	{
		GameSave.SetCurrency(currency, balance);
		if (save)
		{
			EventManager.Save.OnSaveCurrencyRequest(GameSave.GetCurrencyData());
		}
	}

	private void OnApplicationPause(bool pause)
	{
		EventManager.System.OnUnityPausedChanged(pause);
		if (pause)
		{
			SaveAll();
		}
	}

	private void OnApplicationQuit()
	{
		SaveAll();
	}

	/// <summary>
	/// Nothing is saved before the save has been loaded, so an early pause cannot overwrite it.
	/// </summary>
	private void SaveAll()
	{
		if (BaseClientPlugin.LoggedIn)
		{
			EventManager.Save.OnSaveAllRequest(GameSave.GetSaveData(), GameSave.GetCurrencyData());
		}
	}
}
