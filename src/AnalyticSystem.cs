/*
 * Turns game activity into analytics events and user properties. A single persistent
 * AnalyticSystem subscribes to the user-loaded event in Awake. When the user loads, it marks
 * itself initialized, hooks the purchase, currency, social, pause and puzzle events, and counts a
 * new launch and session. Handlers build parameter dictionaries and pass them to ReportEvent,
 * which adds shared context, converts every value to text and raises
 * EventManager.System.OnEventTriggered. User properties go through UpdateUserProperties, which
 * logs them only after initialization. Names queued with DelayedEvent are reported one per frame
 * from Update while the game sits idle in its normal state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using PlayFab;

[System.Serializable]
public class AppsFlyerConversionData
{
	public string af_status;
	public string af_message;
	public string media_source;
	public string campaign;
	public string clickid;
	public string af_siteid;
	public string af_sub1;
	public string af_sub2;
	public string af_sub3;
	public string af_sub4;
	public string af_sub5;
	public string click_time;
	public string install_time;
	public string agency;
	public bool is_fb;
	public string adgroup;
	public string adgroup_id;
	public string campaign_id;
	public string adset;
	public string adset_id;
	public string ad_id;
}

/// <summary>
/// Singleton component kept in s_instance, so the static reporting methods can reach the instance's
/// initialized flag and queue.
/// </summary>
public class AnalyticSystem : MonoBehaviour
{
	/// <summary>
	/// Copy of GameSave.GameLaunch taken after ConnectEvents increments it.
	/// </summary>
	private int launches;
	/// <summary>
	/// Set by FirstLaunch on the very first session and cleared when the GAME scene is first
	/// reached.
	/// </summary>
	private bool m_firstGameLoad = false;
	private float m_firstLaunch = 0;
	/// <summary>
	/// Stays false until ConnectEvents runs; HandlePause ignores every pause and resume before
	/// then.
	/// </summary>
	private bool m_connect = false;
	/// <summary>
	/// Realtime at which the current session started, reset on each connect and on each resume from
	/// pause.
	/// </summary>
	private float m_sessionStarted = 0;
	/// <summary>
	/// FIFO of event names waiting for a quiet moment; Update sends the front entry and removes it.
	/// </summary>
	List<string> delayedEvents = new List<string>();

	/// <summary>
	/// Set in Awake and cleared in OnDestroy; UpdateUserProperties reads m_bInitted through it, so
	/// it must be set before any property report.
	/// </summary>
	private static AnalyticSystem s_instance = null;
	/// <summary>
	/// Becomes true in InitializePlugin when the user loads, and gates both Update and
	/// UpdateUserProperties.
	/// </summary>
	private bool m_bInitted = false;

	//===================================================================
	//= initialize
	//===================================================================
	public static bool Exists()
	{
		return (s_instance != null);
	}
	private void Awake()
	{
		// Keeps the object across scene loads, so its subscriptions and delayed queue survive
		// scene changes.
		DontDestroyOnLoad(this.gameObject);
		s_instance = this;
		// Only the user-loaded event is hooked here; every other subscription waits in
		// HandleUserLoaded until the user exists.
		EventManager.Load.UserLoaded += HandleUserLoaded;
	}

	private void OnDestroy()
	{
		// Removes every handler HandleUserLoaded may have added; removing a delegate that was
		// never added leaves a multicast delegate unchanged, so this also works if the user never
		// loaded.
		EventManager.Load.UserLoaded -= HandleUserLoaded;
		EventManager.System.CurrencyPreSpent -= HandlePreSpent;
		EventManager.Facebook.FacebookAuthenticationResult -= HandleFacebookAuthenticationResult;
		EventManager.Facebook.FacebookUserShared -= HandleFacebookShared;
		EventManager.Facebook.FacebookUserNotShared -= HandleFacebookNotShared;
		EventManager.System.OnUnityPaused -= HandlePause;
		EventManager.Cloud.ItemsPurchased -= HandleItemPurchase;
		EventManager.InAppPurchase.PurchaseSuccessful -= HandleStorePurchaseCompleted;
		EventManager.Cloud.CurrenciesResponse -= HandleCurrenciesResponse;

		s_instance = null;
		DisconnectEvents();
	}

	/// <summary>
	/// Reports purchase events for each bought store item; ids with no store definition are logged
	/// and skipped without stopping the loop.
	/// </summary>
	void HandleItemPurchase(List<ServerInventoryItem> items)
	{
		if (items == null)
			return;
		StoreItemDefinition def = null;
		for(int i =0; i< items.Count; i++)
		{
			def = DataStorage.GetStoreItem(items[i].ItemId);
			if (def == null)
			{
				DebugTool.LogError("Bad item id trying to report? "+ items[i].ItemId);
				continue;
			}

			if(def.id == "com.alterel.vvo2.villagers1" || def.id == "com.alterel.vvo2.villagersElf1")
			{
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				parameters.Add ("isSale", DataStorage.GetItemSaleID(def.id));
				ReportEvent("VVO2.ECONOMY.BUY_VILLAGERS", parameters);
			}

			// The event suffix is the last dot-separated segment of the id, for example
			// "a.b.Pack5" gives "Pack5"; an id without dots keeps the whole id.
			string[] parms = def.id.Split (new char[]{ '.' }, System.StringSplitOptions.RemoveEmptyEntries);

			string eventCode = def.id;
			if(parms.Length> 0)
			{
				eventCode =  parms[parms.Length-1];
			}

			if(def.rewards != null)
			{
				// Keys are copied into a list before switching; only the "TP" and "FD" reward keys
				// produce an event, one each, and any other key is ignored.
				List<string> keys = new List<string> (def.rewards.Keys);
				for (int r = 0; r < keys.Count; r++) {
					switch (keys [r]) {
					case "TP": 
						{
							Dictionary<string, object> parameters = new Dictionary<string, object>();
							parameters.Add ("isSale", DataStorage.GetItemSaleID(def.id));
							ReportEvent ("VVO2.ECONOMY.BUY_TECHPOINTS_"+eventCode, parameters);
						break;
						}
					case "FD": 
						{
							Dictionary<string, object> parameters = new Dictionary<string, object>();
							parameters.Add ("isSale", DataStorage.GetItemSaleID(def.id));
							ReportEvent ("VVO2.ECONOMY.BUY_FOOD_"+eventCode, parameters);
						break;
						}
					}
				}
			}

			bool totemPurchase = false;
			for (int j = 0; j < def.itemRewards.Count; j++) 
			{
				// A totem reward must start with "Totem", while a flying squirrel match uses
				// Contains and so can appear anywhere in the reward name.
				if (def.itemRewards [j].StartsWith ("Totem")) 
				{
					totemPurchase = true;
					Dictionary<string, object> parameters = new Dictionary<string, object>();
					parameters.Add ("isSale", DataStorage.GetItemSaleID(def.id));
					// count is the player's current server inventory count for this store item id.
					parameters.Add ("count", GameSave.GetServerInventoryItemCount(def.id));
					ReportEvent ("VVO2.ECONOMY.BUY_TOTEM_"+eventCode, parameters);
				} 
				else if (def.itemRewards [j].Contains ("FlyingSquirrel")) 
				{
					Dictionary<string, object> parameters = new Dictionary<string, object>();
					parameters.Add ("isSale", DataStorage.GetItemSaleID(def.id));
					parameters.Add ("count", GameSave.GetServerInventoryItemCount(def.id));
					ReportEvent ("VVO2.ECONOMY.BUY_FLYINGSQUIRREL_"+eventCode, parameters);
				}
			}

			// Checks, at most once per player thanks to the "AllTotem" flag, whether every totem
			// store item has reached its cap.
			if (totemPurchase && !GameSave.HasTriggeredOnce("AllTotem")) 
			{
				// Becomes true as soon as one totem is below its cap, which ends the search; ids
				// starting with "Totem" but not listed below never change it.
				bool stillOpen = false;
				for(int j =0; j< DataStorage.StoreItems.Count;j++)
				{
					if (DataStorage.StoreItems [j].id.StartsWith ("Totem")) 
					{
						int val = GameSave.GetServerInventoryItemCount(DataStorage.StoreItems [j].id);
						switch (DataStorage.StoreItems [j].id) 
						{
						case "Totem1": 
							if (val < GameSettings.totem1Max)
								stillOpen = true;
							break;
						case "Totem2": 
							if (val < GameSettings.totem2Max)
								stillOpen = true;
							break;
						case "Totem3": 
							if (val < GameSettings.totem3Max)
								stillOpen = true;
							break;
						case "Totem4": 
							if (val < GameSettings.totem4Max)
								stillOpen = true;
							break;
						case "Totem5": 
						{
							// Totem5 copies granted by finished collections and by the daily
							// reward do not count toward its cap, for example 4 owned with two
							// Totem5 collections done and the daily flag set gives 4 - 3 = 1,
							// compared with totem5Max.
							int collCount = 0;
							foreach (CollectibleCollectionDefinition col in DataStorage.CollectibleCollections) 
							{
								if (col.totem == "Totem5" && GameSave.HasTriggeredOnce (col.id)) 
								{
									collCount++;
								}
							}
							if (GameSave.HasTriggeredOnce ("DailyRewardsTotem")) 
							{
								collCount++;
							}

							if (val - collCount < GameSettings.totem5Max)
								stillOpen = true;
							break;
						}
						}
						if(stillOpen)
							break;
					}
				}
				// The event fires only when no totem is still open, and the flag set next stops it
				// from firing again.
				if (!stillOpen) {
					ReportEvent ("VVO2.TOTEMS.ALL_TOTEMS_PURCHASED");
					GameSave.TriggerOnce ("AllTotem");
				}
			}
		}
	}

	/// <summary>
	/// Records a completed store purchase and its dollar amount; ids with no store definition are
	/// ignored entirely.
	/// </summary>
	void HandleStorePurchaseCompleted(string id, string data, string signature)
	{
		StoreItemDefinition res = DataStorage.GetStoreItem (id);
		if (res == null)
			return;

		GameSave.SetIAP (id);
		GameSave.USDSpent += res.usdAmount;

		// The first-purchase property requires the lifetime IAP list to hold at most one entry,
		// and the one-time flag keeps it from being sent twice.
		if (GameSave.IAPsLifetime.Count <= 1 && !GameSave.HasTriggeredOnce ("FirstPurchase")) 
		{
			GameSave.TriggerOnce ("FirstPurchase");

			ReportUserData ("firstpurchase", id);
		}


		// Each count goes out as its own single-pair property update.
		ReportUserData ("purchaseCount", GameSave.IAPs.Count.ToString ());
		ReportUserData ("purchaseCountLifetime", GameSave.IAPsLifetime.Count.ToString ());
	}

	/// <summary>
	/// Maps the "LS", "TP" and "FD" balances to property names and drops any other currency; an
	/// empty result is discarded by UpdateUserProperties.
	/// </summary>
	void HandleCurrenciesResponse (Dictionary<string, int> values)
	{
		Dictionary<string, string> currencyInfo = new Dictionary<string, string>();
		foreach (KeyValuePair<string, int> kvp in values) {
			if (kvp.Key == "LS") 
			{
				currencyInfo.Add ("lavastoneBalance", kvp.Value.ToString ());
			} 
			else if (kvp.Key == "TP") 
			{
				currencyInfo.Add ("techPointBalance", kvp.Value.ToString ());
			} 
			else if (kvp.Key == "FD") 
			{
				currencyInfo.Add ("foodBalance", kvp.Value.ToString ());
			} 
		}
		UpdateUserProperties (currencyInfo);
	}

	void HandleAdDismissed(string id, Dictionary<string, object> extras)
	{
	}

	void HandleFacebookAuthenticationResult(bool success, bool triggerLink)
	{
		if (success) {
			ReportEvent ("VVO2.SOCIAL.FACEBOOK_LOGIN");
		}
	}

	void HandleFacebookShared(string source) 
	{
	}

	void HandleFacebookNotShared(string source)
	{
	}

	void HandlePreSpent (string currency, int amount, string reason)
	{
	}

	/// <summary>
	/// InitializePlugin runs first so m_bInitted is true before the game-ready event and the
	/// session properties are reported.
	/// </summary>
	void HandleUserLoaded()
	{
		InitializePlugin ();

		EventManager.System.CurrencyPreSpent += HandlePreSpent;
		EventManager.Facebook.FacebookAuthenticationResult += HandleFacebookAuthenticationResult;
		EventManager.Facebook.FacebookUserShared += HandleFacebookShared;
		EventManager.Facebook.FacebookUserNotShared += HandleFacebookNotShared;
		HandleGameReady ();
		EventManager.System.OnUnityPaused += HandlePause;
		EventManager.InAppPurchase.PurchaseSuccessful += HandleStorePurchaseCompleted;
		EventManager.Cloud.ItemsPurchased += HandleItemPurchase;
		EventManager.Cloud.CurrenciesResponse += HandleCurrenciesResponse;

		ConnectEvents ();
	}

	void HandleGameReady()
	{

		ReportEvent ("VVO2.MAINMENU.GAME_READY");
	}


	//===================================================================
	//= events
	//===================================================================
	private void ConnectEvents()
	{
		// Enables HandlePause from here on.
		m_connect = true;
		// Zero sessions marks the first launch ever, so this is checked before IncreaseSession
		// changes the count.
		if (GameSave.Sessions == 0)
		{
			FirstLaunch ();

		}
		GameSave.GameLaunch++;
		launches = GameSave.GameLaunch;
		GameSave.IncreaseSession ();

		m_sessionStarted = Utils.realtimeSinceStartup;

		ConnectGameEvents ();
	}

	private void DisconnectEvents()
	{
		DisconnectGameEvents ();
	}

	/// <summary>
	/// On pause, sends a snapshot of player properties and flushes the simulation stat totals as
	/// currency reports; on resume, starts a new session.
	/// </summary>
	private void HandlePause(bool paused)
	{
		if (!m_connect)
			return;
		if (paused)
		{
			Dictionary<string, string> props = new Dictionary<string, string>();
			props.Add ("daysActive", GameSave.DaysActive.ToString());
			props.Add ("daysActiveLifetime", GameSave.DaysActiveLifetime.ToString());
			props.Add ("launch", GameSave.GameLaunch.ToString());
			props.Add ("sessions", GameSave.Sessions.ToString());
			props.Add ("sessionsLifetime", GameSave.SessionsLifetime.ToString());
			props.Add ("fbLoggedIn", FacebookController.LoggedIn.ToString());
			props.Add ("playfabId", GameSave.UUID);
			props.Add ("deviceID", SystemInfo.deviceUniqueIdentifier);
			// Each rate is the owned totem count times the bonus, through GetTotemBonus.
			props.Add ("learningRate", GetTotemBonus("Totem1", GameSettings.totem1Bonus).ToString() );
			props.Add ("scienceRate", GetTotemBonus("Totem2", GameSettings.totem2Bonus).ToString() );
			props.Add ("lifeRate", GetTotemBonus("Totem3", GameSettings.totem3Bonus).ToString() );
			props.Add ("nourishmentRate", GetTotemBonus("Totem4", GameSettings.totem4Bonus).ToString() );
			props.Add ("resetsCount", GameSave.ResetCount.ToString());
			props.Add ("isTester", GameSave.UserIsTester.ToString());
			props.Add ("isPoi", GameSave.UserIsPOI.ToString());
			// Village properties are added only while a VillagerManager instance exists.
			if (VillagerManager.instance != null) {
				props.Add ("populationSize", VillagerManager.instance.VillagersCount ().ToString ());
				props.Add ("preferredSkillsCount", VillagerManager.instance.GetVillageSkillDemos ().ToString ());
				props.Add ("buildingsRepaired", VillagerManager.instance.GetCountofRepairedBuildings ().ToString ());
				props.Add ("buildingsProgress", VillagerManager.instance.GetTotalBuildingsProgress ().ToString ());
			}
			UpdateUserProperties (props);


			if (GameController.GetSimStatValue ("food") > 0 || GameController.GetSimStatValue ("bonusfood") > 0) {
				// Each stat is cast to int separately before adding, so fractional parts are
				// dropped per stat, for example 2.7 food and 1.6 bonus food report 3.
				VirtualCurrencyGiven ("FD", (int)GameController.GetSimStatValue ("food") + (int)GameController.GetSimStatValue ("bonusfood"));
			}

			if (GameController.GetSimStatValue ("atefood") > 0) {
				VirtualCurrencyPurchase ("eatenFoodSim", "FD", (int)GameController.GetSimStatValue ("atefood"), 1);
			}

			if (GameController.GetSimStatValue ("tech") > 0 || GameController.GetSimStatValue ("bonustech") > 0) {
				VirtualCurrencyGiven ("TP", (int)GameController.GetSimStatValue ("tech") + (int)GameController.GetSimStatValue ("bonustech"));
			}

			// The totals are zeroed after reporting, so the next pause reports only what was
			// gained since this one.
			GameController.SetSimStat ("food", 0);
			GameController.SetSimStat ("bonusfood", 0);
			GameController.SetSimStat ("tech", 0);
			GameController.SetSimStat ("bonustech", 0);
			GameController.SetSimStat ("atefood", 0);


		}
		else
		{
			// Resuming counts as a new session and restarts the session clock.
			GameSave.IncreaseSession ();
			GameSave.CheckLastDayPlayed ();
			m_sessionStarted = Utils.realtimeSinceStartup;
		}
	}

	/// <summary>
	/// Clears the first-game-load flag the first time the GAME scene is reached after the first
	/// launch.
	/// </summary>
	private void HandleSceneFullyChanged(GameScenes new_scene, GameScenes old_scene)
	{
		if (m_firstGameLoad)
		{
			if (new_scene == GameScenes.GAME)
			{
				m_firstGameLoad = false;
			}
		}
	}

	private void FirstLaunch()
	{
		// The launch date is stored in UTC.
		GameSave.LaunchDate = DateTime.UtcNow;

		m_firstLaunch = Utils.realtimeSinceStartup;
		m_firstGameLoad = true;
	}

	//===================================================================
	//= plugin interface
	//===================================================================
	public static void VirtualCurrencyGiven(string currency, int amount)
	{
	}
	public static void VirtualCurrencyPurchase(string item, string currency, int cost, int quantity = 1)
	{
		// Testers and POI users are skipped with a warning.
		if (GameSave.UserIsPOI || GameSave.UserIsTester) {
			DebugTool.LogWarning ("ignore VirtualCurrencyPurchase events for testers or poi "+GameSave.UserIsTester+ " "+ GameSave.UserIsPOI+ " "+ item  );
			return;
		}
	}

	/// <summary>
	/// Returns without output before initialization or for a null or empty dictionary; otherwise
	/// the properties are serialized with the PlayFab JSON wrapper and logged.
	/// </summary>
	public static void UpdateUserProperties(Dictionary<string, string> props)
	{
		if (!s_instance.m_bInitted || props == null || props.Count == 0)
			return;


		DebugTool.Log("<color=#FF8F00FF>Sending UserData: </color>: " +PlayFab.Json.JsonWrapper.SerializeObject(props));
	}

	public static void ReportUserData(string param, string value)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add (param, value);
		UpdateUserProperties (parameters);
	}

	/// <summary>
	/// Names are queued only while an instance exists and are dropped otherwise; Update sends them
	/// later.
	/// </summary>
	public static void DelayedEvent (string event_name)
	{
		if(s_instance != null)
			s_instance.delayedEvents.Add (event_name);
	}

	public static void ReportEvent(string event_name)
	{
		// A fresh dictionary is needed because ReportEvent adds context keys to the one it
		// receives.
		ReportEvent (event_name, new Dictionary<string, object> ());
	}

	/// <summary>
	/// The bonus is truncated before multiplying, for example 3 totems with bonus 2.5 give 3 * 2 =
	/// 6; a count of zero or less gives 0.
	/// </summary>
	private static int GetTotemBonus(string totemID, float bonus)
	{
		int count = GameSave.GetServerInventoryItemCount (totemID);
		if (count <= 0)
			return 0;
		return count * (int)bonus;
	}

	public static void ReportEvent(string event_name, Dictionary<string,object> param)
	{
		// AppsFlyer is a breaker as they use Key Value pairs
		if (!event_name.StartsWith ("conversion_data"))
		{
			// These keys are added to the caller's own dictionary, so callers must not already use
			// them, because Dictionary.Add throws on a duplicate key; "sessions" carries the
			// launch count.
			param.Add ("lavastonesBalance", GameSave.GetCurrency("LS"));
			param.Add ("sessions", GameSave.GameLaunch);
			param.Add ("daysActive", GameSave.DaysActive);

			if (event_name.Contains (".RESEARCH.RESEARCH")) {
				// Packs balance and rate into one string, for example 120 TP with a Totem2 bonus
				// of 10 gives "120B10".
				param.Add ("techBalanceAndBonusRate",  ""+GameSave.GetCurrency("TP")+"B"+GetTotemBonus("Totem2", GameSettings.totem2Bonus) );
			}

			if (event_name.Contains (".FARMING.FARM")) {
				param.Add ("foodBalanceAndBonusRate",  GameSave.GetCurrency("FD")+"B"+GetTotemBonus("Totem4", GameSettings.totem4Bonus) );
			}

			if (event_name.Contains (".VILLAGE.") && VillagerManager.instance!= null) {
				param.Add ("populationSize", VillagerManager.instance.VillagersCount());
			}

			if (event_name.Contains (".ECONOMY.")) {
				SkillSet set = GameSave.GetResearchState ();
				// Research levels packed in a fixed order, for example construction 3, healing 1,
				// farming 2, research 0 and crafting 4 give "B3H1F2R0C4".
				param.Add ("techStatus", "B"+set.construction+"H"+set.healing+"F"+set.farming+"R"+set.research+"C"+set.crafting);
			}
		}

		DebugTool.Log("<color=#FF8F00FF>Sending Event: </color>: "+event_name +"\nParameters: \""+PlayFab.Json.JsonWrapper.SerializeObject(param));



		Dictionary<string, string> paramConvert = new Dictionary<string, string>();
		List<string> keys = new List<string> (param.Keys);
		// Every value is sent as text, and a null becomes "null".
		for (int i = 0; i < keys.Count; i++) {
			if (param [keys [i]] == null) {
				paramConvert.Add (keys [i], "null");
			} else {
				// Non-string values go through ToString, so the int 5 becomes "5".
				paramConvert.Add (keys [i], !(param [keys [i]] is string) ? param [keys [i]].ToString () : param [keys [i]] as string);
			}
		}

		// Listeners of this event receive the name and the text parameters; nothing here sends
		// them further.
		EventManager.System.OnEventTriggered (event_name, paramConvert);
	}

	/// <summary>
	/// This overload and the two below wrap one name and value pair in a new dictionary and pass it
	/// to the full ReportEvent.
	/// </summary>
	public static void ReportEvent(string event_name, string param_name, string value)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add (param_name, value);
		ReportEvent (event_name, parameters);
	}

	public static void ReportEvent(string event_name, string param_name, int value)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add (param_name, value);
		ReportEvent (event_name, parameters);
	}
	
	public static void ReportEvent(string event_name, string param_name, float value)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add (param_name, value);
		ReportEvent (event_name, parameters);
	}

	//===================================================================
	//= Monobehavior
	//===================================================================
	private void Update()
	{
		if (!m_bInitted)
			return;


		if (delayedEvents.Count > 0) 
		{
			// The front event waits while the game is not in its normal state, a menu is showing,
			// the simulation runs, or a transition or scene load is active.
			if(GameController.HasGameState(GameState.Normal) && !MenuController.IsShowing() && !GameSave.IsSimulating && !TransitionScreen.IsActive() && !SceneLoadControl.IsActive()) 
			{
				string eve = delayedEvents [0];
				ReportEvent (eve);
				// Remove deletes the first matching entry, which is the one just sent from index
				// 0.
				delayedEvents.Remove (eve);
			}
			return;
		}

	}

	//===================================================================
	//= implementation
	//===================================================================
	private void InitializePlugin ()
	{
		m_bInitted = true;
	}


	// These events should be pretty self-explanatory
	private void ConnectGameEvents()
	{
		EventManager.Game.PuzzleFinished += Handle_PuzzleCompleted;
		EventManager.Game.PuzzleUpdated += Handle_PuzzleStepUpdate;
		EventManager.Game.VillagersMaxUpdated += Handle_MaxVillagerCountUpdate;

	}
	private void DisconnectGameEvents()
	{
		EventManager.Game.PuzzleFinished -= Handle_PuzzleCompleted;
		EventManager.Game.PuzzleUpdated -= Handle_PuzzleStepUpdate;
		EventManager.Game.VillagersMaxUpdated -= Handle_MaxVillagerCountUpdate;
	}

	/// <summary>
	/// step indexes straight into the puzzle's step list, so it must be a valid index for that
	/// puzzle.
	/// </summary>
	void Handle_PuzzleStepUpdate (string id, int step)
	{
		PuzzleLogicDefinition def = DataStorage.GetPuzzleSteps(id);
		PuzzleStepLogic ps = def.steps [step];
		int index = DataStorage.GetPuzzleIndex (id);

		if (!string.IsNullOrEmpty (ps.completionEvent)) {
			ReportEvent ("VVO2.PUZZLE."+id.ToUpper() + "_STEP_" + ps.completionEvent);
		}

		if (!string.IsNullOrEmpty (ps.completionAchievement)) {
			GameServices.TriggerAchivement (ps.completionAchievement);
		}

		int total = 0;
		int completed = 0;
		for (int i = 0; i < DataStorage.PuzzleSteps.Count; i++) {
			def = DataStorage.PuzzleSteps [i];
			total += def.steps.Count;
			completed += def.GetSteps ();
		}
		// Progress is the truncated percentage of completed steps across all puzzles, for example
		// 1 of 3 steps gives 33.
		ReportUserData ("puzzlesProgress", ((int)(((float)completed / total)*100)).ToString());
	}


	void Handle_PuzzleCompleted (string id)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		PuzzleLogicDefinition def = DataStorage.GetPuzzleSteps(id);
		if(def.lavastones > 0)
		{
			// The reward is sent as text, for example 5 lavastones give "lavastone5".
			parameters.Add ("reward", "lavastone"+def.lavastones);
		}
		ReportEvent ("VVO2.PUZZLE."+id.ToUpper() + "_COMPLETE", parameters);


		int total = 0;
		int completed = 0;
		int completedCount = 0;
		Dictionary<int, int> chapComplete = new Dictionary<int, int> ();
		Dictionary<int, int> chapTotal = new Dictionary<int, int> ();
		int stepCount = 0;
		int compCount = 0;
		for (int i = 0; i < DataStorage.PuzzleSteps.Count; i++) {
			def = DataStorage.PuzzleSteps [i];
			stepCount = def.steps.Count;
			compCount = def.GetSteps ();
			if (chapTotal.ContainsKey (def.chapter)) {
				chapTotal [def.chapter]++;
			} else {
				chapTotal.Add (def.chapter, 1);
			}
			// A puzzle counts as complete once its completed steps reach its step count.
			if (compCount >= stepCount) {
				completedCount++;
				if (chapComplete.ContainsKey (def.chapter)) {
					chapComplete [def.chapter]++;
				} else {
					chapComplete.Add (def.chapter, 1);
				}
			}
			total += stepCount;
			completed +=compCount;
		}
			
		List<int> chapters = new List<int> (chapTotal.Keys);
		for (int i = 0; i < chapters.Count; i++) {
			// Chapters with no completed puzzle are skipped, since chapComplete has no entry for
			// them.
			if (!chapTotal.ContainsKey (chapters [i]) || !chapComplete.ContainsKey (chapters [i]))
				continue;

			// A chapter event fires once per chapter, tracked by the "pz_" flag, when all of its
			// puzzles are complete, for example chapter 2 with 3 of 3 done reports
			// PUZZLE_CHAPTER_2_COMPLETE.
			if (!GameSave.HasTriggeredOnce ("pz_" + chapters [i]) && chapComplete [chapters [i]]>= chapTotal [chapters [i]]) {
				ReportEvent ("VVO2.PUZZLE.PUZZLE_CHAPTER_" + chapters[i]+ "_COMPLETE");
				GameSave.TriggerOnce ("pz_" + chapters [i]);
			}
		}
		Dictionary<string, string> props = new Dictionary<string, string>();
		props.Add ("puzzlesProgress", ((int)(((float)completed / total)*100)).ToString());
		props.Add ("puzzlesCompleted", completedCount.ToString());
		UpdateUserProperties (props);
	}

	void Handle_MaxVillagerCountUpdate ()
	{
		// Reads the cap from VillagerManager.instance, which must exist when this event fires.
		ReportUserData("maxPopulationSize",VillagerManager.instance.MaxVillageSize().ToString());
	}
}
