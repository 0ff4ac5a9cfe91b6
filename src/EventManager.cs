/*
 * Events are grouped by area in nested static classes. Each OnX method checks its event for null,
 * so raising one with no subscribers does nothing. Subscribers run at once, in the order they
 * subscribed, on the raising thread. An exception in one skips the rest and reaches the caller of
 * OnX.
 */
using System.Collections.Generic;
using UnityEngine;
using Action = System.Action;

/// <summary>
/// The game's event bus. Each event is raised through its paired OnX method, since only this class
/// can raise its events.
/// </summary>
public static class EventManager
{
	public static class Game
	{
		public static event Action LoadingControlStarted;
		public static event global::System.Action<string> PuzzleFinished;
		/// <summary>
		/// The int is the step the puzzle has reached, as OnPuzzleUpdated passes it.
		/// </summary>
		public static event global::System.Action<string, int> PuzzleUpdated;
		public static event Action VillagersMaxUpdated;
		/// <summary>
		/// World position comes first and screen position second.
		/// </summary>
		public static event global::System.Action<Vector3, Vector3> MapTapped;

		public static void OnLoadingControlStarted() { if (LoadingControlStarted != null) LoadingControlStarted(); }
		public static void OnPuzzleFinished(string id) { if (PuzzleFinished != null) PuzzleFinished(id); }
		public static void OnPuzzleUpdated(string id, int step) { if (PuzzleUpdated != null) PuzzleUpdated(id, step); }
		public static void OnVillagersMaxUpdated() { if (VillagersMaxUpdated != null) VillagersMaxUpdated(); }
		public static void OnMapTapped(Vector3 worldPos, Vector3 screenPos) { if (MapTapped != null) MapTapped(worldPos, screenPos); }
	}

	/// <summary>
	/// Only references to the dictionaries are passed, so listeners see the caller's own
	/// collections. SaveController raises SaveCurrencyRequest and SaveAllRequest, and
	/// LocalClientPlugin.DeleteSave raises SaveAllRequest after resetting the village.
	/// </summary>
	public static class Save
	{
		public static event global::System.Action<Dictionary<string, SaveValue>> SaveGameRequest;
		public static event global::System.Action<Dictionary<string, CurrencyValue>> SaveCurrencyRequest;
		public static event global::System.Action<Dictionary<string, SaveValue>, Dictionary<string, CurrencyValue>> SaveAllRequest;

		public static void OnSaveGameRequest(Dictionary<string, SaveValue> data) { if (SaveGameRequest != null) SaveGameRequest(data); }
		public static void OnSaveCurrencyRequest(Dictionary<string, CurrencyValue> data) { if (SaveCurrencyRequest != null) SaveCurrencyRequest(data); }
		public static void OnSaveAllRequest(Dictionary<string, SaveValue> data, Dictionary<string, CurrencyValue> currencies) { if (SaveAllRequest != null) SaveAllRequest(data, currencies); }
	}

	/// <summary>
	/// LocalClientPlugin's HandleCloudScriptRequest starts one progress query and its
	/// HandleCloudScriptResponse finishes it, so each response is expected after its request.
	/// </summary>
	public static class Cloud
	{
		public static event global::System.Action<string, object> CloudScriptRequest;
		public static event global::System.Action<string, object> CloudScriptResponse;
		public static event global::System.Action<List<ServerInventoryItem>> ItemsPurchased;
		public static event global::System.Action<Dictionary<string, int>> CurrenciesResponse;
		/// <summary>
		/// LocalClientPlugin.GrantItem and RevokeItem raise this after every change to
		/// GameSave.Inventory. Granting three items through the list overload raises it three
		/// times.
		/// </summary>
		public static event Action ServerInventoryUpdated;

		public static void OnCloudScriptRequest(string function, object arguments) { if (CloudScriptRequest != null) CloudScriptRequest(function, arguments); }
		public static void OnCloudScriptResponse(string function, object result) { if (CloudScriptResponse != null) CloudScriptResponse(function, result); }
		public static void OnItemsPurchased(List<ServerInventoryItem> items) { if (ItemsPurchased != null) ItemsPurchased(items); }
		public static void OnCurrenciesResponse(Dictionary<string, int> currencies) { if (CurrenciesResponse != null) CurrenciesResponse(currencies); }
		public static void OnServerInventoryUpdated() { if (ServerInventoryUpdated != null) ServerInventoryUpdated(); }
	}

	/// <summary>
	/// The shown code raises these in order: LoadingControl answers GlobalCreatorInitialized with
	/// LoadingControlStarted, LocalClientPlugin.DoLoginFlow raises UserLoaded after the save is
	/// loaded, and LoadingControl answers that with GameLoaded.
	/// </summary>
	public static class Load
	{
		public static event Action GlobalCreatorInitialized;
		public static event Action UserLoaded;
		public static event Action GameLoaded;

		public static void OnGlobalCreatorInitialized() { if (GlobalCreatorInitialized != null) GlobalCreatorInitialized(); }
		public static void OnUserLoaded() { if (UserLoaded != null) UserLoaded(); }
		public static void OnGameLoaded() { if (GameLoaded != null) GameLoaded(); }
	}

	public static class System
	{
		/// <summary>
		/// Arguments are the currency, the amount and the reason, in that order.
		/// </summary>
		public static event global::System.Action<string, int, string> CurrencyPreSpent;
		/// <summary>
		/// SaveController raises this with true on pause and false on resume, and only then saves
		/// on pause.
		/// </summary>
		public static event global::System.Action<bool> OnUnityPaused;
		public static event global::System.Action<string, Dictionary<string, string>> EventTriggered;
		/// <summary>
		/// The new scene comes first and the old one second, as in OnSceneChanged.
		/// </summary>
		public static event global::System.Action<GameScenes, GameScenes> SceneChanged;
		public static event global::System.Action<GameScenes, GameScenes> SceneFullyChanged;
		public static event global::System.Action<LocalNotificationDefinition> LocalNotificationCanceled;
		public static event Action LocalNotificationAllCanceled;
		/// <summary>
		/// The long is a count of seconds, as named in OnLocalNotificationScheduled.
		/// </summary>
		public static event global::System.Action<LocalNotificationDefinition, long> LocalNotificationScheduled;
		public static event Action LocalNotificationRequest;
		public static event global::System.Action<LocalNotificationDefinition> LocalNotificationOpened;

		public static void OnCurrencyPreSpent(string currency, int amount, string reason) { if (CurrencyPreSpent != null) CurrencyPreSpent(currency, amount, reason); }
		/// <summary>Raises OnUnityPaused, which is itself the event's name.</summary>
		public static void OnUnityPausedChanged(bool paused) { if (OnUnityPaused != null) OnUnityPaused(paused); }
		public static void OnEventTriggered(string eventName, Dictionary<string, string> parameters) { if (EventTriggered != null) EventTriggered(eventName, parameters); }
		public static void OnSceneChanged(GameScenes newScene, GameScenes oldScene) { if (SceneChanged != null) SceneChanged(newScene, oldScene); }
		public static void OnSceneFullyChanged(GameScenes newScene, GameScenes oldScene) { if (SceneFullyChanged != null) SceneFullyChanged(newScene, oldScene); }
		public static void OnLocalNotificationCanceled(LocalNotificationDefinition def) { if (LocalNotificationCanceled != null) LocalNotificationCanceled(def); }
		public static void OnLocalNotificationAllCanceled() { if (LocalNotificationAllCanceled != null) LocalNotificationAllCanceled(); }
		public static void OnLocalNotificationScheduled(LocalNotificationDefinition def, long seconds) { if (LocalNotificationScheduled != null) LocalNotificationScheduled(def, seconds); }
		public static void OnLocalNotificationRequest() { if (LocalNotificationRequest != null) LocalNotificationRequest(); }
		public static void OnLocalNotificationOpened(LocalNotificationDefinition def) { if (LocalNotificationOpened != null) LocalNotificationOpened(def); }
	}

	public static class Audio
	{
		public static event global::System.Action<float> MusicToggled;

		public static void OnMusicToggled(float value) { if (MusicToggled != null) MusicToggled(value); }
	}

	public static class Facebook
	{
		/// <summary>
		/// The first bool is success and the second is triggerLink.
		/// </summary>
		public static event global::System.Action<bool, bool> FacebookAuthenticationResult;
		/// <summary>
		/// The string is the share's source, as is the one in FacebookUserNotShared.
		/// </summary>
		public static event global::System.Action<string> FacebookUserShared;
		public static event global::System.Action<string> FacebookUserNotShared;

		public static void OnFacebookAuthenticationResult(bool success, bool triggerLink) { if (FacebookAuthenticationResult != null) FacebookAuthenticationResult(success, triggerLink); }
		public static void OnFacebookUserShared(string source) { if (FacebookUserShared != null) FacebookUserShared(source); }
		public static void OnFacebookUserNotShared(string source) { if (FacebookUserNotShared != null) FacebookUserNotShared(source); }
	}

	public static class InAppPurchase
	{
		/// <summary>
		/// Arguments are the purchase's id, data and signature, in that order.
		/// </summary>
		public static event global::System.Action<string, string, string> PurchaseSuccessful;

		public static void OnPurchaseSuccessful(string id, string data, string signature) { if (PurchaseSuccessful != null) PurchaseSuccessful(id, data, signature); }
	}
}
