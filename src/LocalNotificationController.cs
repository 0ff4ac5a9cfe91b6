/*
 * Keeps a registry of local notification definitions and a persisted list of scheduled entries.
 * Scheduling, cancelling and opening are reported through EventManager.System events. Definitions
 * live only in memory and can be added only once the controller's Awake has run. Scheduled entries
 * are saved as JSON in PlayerPrefs and reloaded on Awake. On pause, the auto-trigger definitions
 * are scheduled; after the game has loaded, resuming cancels everything again.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class LocalNotificationDefinition
{
	public string id = string.Empty;//id for grabing and scheduling the notification
	//the following might be tokenized before sending
	public string title = string.Empty;
	public string message = string.Empty;
	public string ticker = string.Empty;
	//the following should not be tokenized
	public string sound = string.Empty;//file to play as return sound
	public string icon = string.Empty;//file to show as the icon
	public string largeIcon = string.Empty;
	public long inSeconds = 0;//Default amount of seconds to trigger in
	/// <summary>
	/// When true, the definition is scheduled each time the app is paused.
	/// </summary>
	public bool autoTrigger = false;
	public LocalNotificationDefinition() { }
	public LocalNotificationDefinition(string title, string message, string ticker) { this.title = title; this.message = message; this.ticker = ticker; }
}

[System.Serializable]
public class LocalNotificationSave
{
	public string id = string.Empty;//id from definition
	public System.DateTime triggerAt = new System.DateTime(0);
	public LocalNotificationSave() { }
	public LocalNotificationSave(string id) { this.id = id; }
	/// <summary>
	/// Not serialized. It is rebuilt from id and triggerAt using the current culture's short date
	/// and long time formats, with spaces stripped. The text before the first ^ is the definition
	/// id, which HandleNotificationExtras relies on.
	/// </summary>
	[JsonIgnore]
	public string UniqueID { get { return (id + "^" + triggerAt.ToShortDateString() + "@" + triggerAt.ToLongTimeString()).Replace(" ", string.Empty); } }
	/// <summary>
	/// The trigger time counts from GameSystem.GetRealServerDateTime() rather than DateTime.Now.
	/// </summary>
	public void SetTime(long seconds)
	{
		triggerAt = GameSystem.GetRealServerDateTime().AddSeconds(seconds);
	}
}

public class LocalNotificationController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy. While it is null the static methods do nothing or
	/// return null; AddNotificationDefinition also logs an error.
	/// </summary>
	private static LocalNotificationController s_instance = null;
	public static bool Exists() { return s_instance != null; }
	/// <summary>
	/// Becomes true on GameLoaded. Until then, resuming from pause does not cancel notifications.
	/// </summary>
	private bool m_ready = false;
	private Coroutine m_waitToClear = null;
	private Coroutine m_clearThenSend = null;
	private List<LocalNotificationDefinition> m_definitions = new List<LocalNotificationDefinition>();
	private List<LocalNotificationSave> m_notifications = new List<LocalNotificationSave>();

	/// <summary>
	/// Holds the last opened payload, persisted under lastNotification, so the same opening is not
	/// reported twice, even across restarts.
	/// </summary>
	private string m_lastOpenedID = string.Empty;
	private void Awake()
	{
		s_instance = this;
		m_lastOpenedID = PlayerPrefs.GetString("lastNotification", string.Empty);
		string data = PlayerPrefs.GetString("notifications", "[]");
		DebugTool.Log("Loaded notifications: " + data);
		// Replaces the initial empty list with the saved one; with nothing saved, the default []
		// gives an empty list.
		m_notifications = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<LocalNotificationSave>>(data);
		DontDestroyOnLoad(gameObject);
		EventManager.Load.GameLoaded += HandleGameStarted;
	}
	private void OnEnable()
	{
	}
	private void OnDisable()
	{
	}
	private void OnDestroy()
	{
		EventManager.Load.GameLoaded -= HandleGameStarted;
		s_instance = null;
	}
	/// <summary>
	/// Drops entries left over from a previous session once the game has loaded.
	/// </summary>
	private void HandleGameStarted()
	{
		m_ready = true;
		CancelAllNotifications();
	}

	/// <summary>
	/// Definitions are keyed by id. A duplicate id is skipped, unless replace is true, in which
	/// case the stored definition is swapped in place.
	/// </summary>
	public static void AddNotificationDefinition(LocalNotificationDefinition def, bool replace = false)
	{
		if (def == null)
			return;
		
		if (s_instance == null)
		{
			DebugTool.LogError("Trying to add notification definition before our local notification controller exists.\nDefinition " + def.id + ": " + def.title + " will be discarded.");
			return;
		}
		else
		{
			for(int i = 0; i < s_instance.m_definitions.Count; ++i)
			{
				if(s_instance.m_definitions[i].id == def.id)
				{
					if (replace)
					{
						DebugTool.Log("<color=yellow>Local Notification</color> " + def.id + ": " + def.title + " already loaded, replacing");
						s_instance.m_definitions[i] = def;
						return;
					}
					else
					{
						DebugTool.Log("<color=red>Local Notification</color> " + def.id + ": " + def.title + " already loaded, skipping");
						return;
					}
				}
			}
			s_instance.m_definitions.Add(def);
			DebugTool.Log("<color=green>Local Notification</color> " + def.id + ": " + def.title + " added.");
		}
	}
	public static LocalNotificationDefinition GetDef(string id)
	{
		if (s_instance == null)
			return null;
		return s_instance.InternalGetDef(id);
	}
	/// <summary>
	/// Looks up the definition first, and logs and returns on an unknown id.
	/// </summary>
	public static void ScheduleNotification(string id, long seconds = 0)
	{
		if (s_instance == null)
			return;

		LocalNotificationDefinition def = s_instance.InternalGetDef(id);

		if(def == null)
		{
			DebugTool.Log("<color=red>Local Notification</color> " + id + " is an invalid id.");
			return;
		}
		ScheduleNotification(def, seconds);
	}
	/// <summary>
	/// Each call adds a new saved entry, even if the same definition is already scheduled, and the
	/// whole list is written to PlayerPrefs immediately.
	/// </summary>
	public static void ScheduleNotification(LocalNotificationDefinition def, long seconds = 0)
	{
		if (s_instance == null || def == null)
			return;

		LocalNotificationSave save = s_instance.InternalScheduleNotification(def, seconds);
		s_instance.m_notifications.Add(save);
		PlayerPrefs.SetString("notifications", Newtonsoft.Json.JsonConvert.SerializeObject(s_instance.m_notifications));
	}
    public static void CancelNotification(LocalNotificationDefinition def)
    {
        if (s_instance == null || def == null)
            return;
        CancelNotification(def.id);
    }
	public static void CancelNotification(string id)
	{
        if (s_instance == null )
            return;
        List<string> cancelRequest = new List<string>();
        // Walks backwards so RemoveAt does not skip the entry after a removed one. Every entry
        // with this id is removed, and a canceled event is raised for each, with a null definition
        // if the id is not registered.
        for (int i = s_instance.m_notifications.Count - 1; i >= 0; --i)
        {
            if (s_instance.m_notifications[i].id == id)
            {
                cancelRequest.Add(s_instance.m_notifications[i].UniqueID);
                EventManager.System.OnLocalNotificationCanceled(s_instance.InternalGetDef(id));
                s_instance.m_notifications.RemoveAt(i);
            }
        }
        PlayerPrefs.SetString("notifications", Newtonsoft.Json.JsonConvert.SerializeObject(s_instance.m_notifications));
	}
	public static void CancelAllNotifications()
	{
		if (s_instance == null)
			return;
        List<string> cancelRequest = new List<string>();
        // Raises one canceled event per entry, then the all-canceled event, then empties the list
        // and persists it.
        for (int i = s_instance.m_notifications.Count - 1; i >= 0; --i)
        {
            cancelRequest.Add(s_instance.m_notifications[i].UniqueID);
            EventManager.System.OnLocalNotificationCanceled(s_instance.InternalGetDef(s_instance.m_notifications[i].id));
        }
        EventManager.System.OnLocalNotificationAllCanceled();
        s_instance.m_notifications.Clear();
        PlayerPrefs.SetString("notifications", Newtonsoft.Json.JsonConvert.SerializeObject(s_instance.m_notifications));
	}

	private LocalNotificationDefinition InternalGetDef(string id)
	{
		for(int i = 0; i < m_definitions.Count; ++i)
		{
			if(m_definitions[i].id == id)
				return m_definitions[i];
		}
		return null;
	}

	/// <summary>
	/// A seconds value of zero or less falls back to the definition's inSeconds. Example: with
	/// inSeconds 3600, passing 0 triggers in an hour, while passing 60 triggers in a minute.
	/// </summary>
	private LocalNotificationSave InternalScheduleNotification(LocalNotificationDefinition def, long seconds = 0)
	{
		DebugTool.Log("<color=cyan>Local Notification</color> " + def.id + ": " + def.title + " is being scheduled. At: " + System.DateTime.Now.ToShortDateString() + "@" + System.DateTime.Now.ToShortTimeString() + " (" + ((seconds <= 0) ? def.inSeconds : seconds).ToString() + ")");
		LocalNotificationSave save = new LocalNotificationSave(def.id);
		
		if (seconds <= 0)
			save.SetTime(def.inSeconds);
		else
			save.SetTime(seconds);
        EventManager.System.OnLocalNotificationScheduled(def, (seconds <= 0) ? def.inSeconds : seconds);

        return save;
	}

	/// <summary>
	/// On pause, a pending waitToClear is replaced by clearThenSend, so clearing runs before
	/// rescheduling; otherwise the auto-trigger definitions are scheduled at once. On resume
	/// everything is cancelled, but only after the game has loaded.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			if (m_waitToClear != null)
			{
				StopCoroutine(m_waitToClear);
				m_waitToClear = null;
				m_clearThenSend = StartCoroutine(clearThenSend());
			}
			else
			{
				for (int i = 0; i < m_definitions.Count; ++i)
				{
					if (m_definitions[i].autoTrigger)
					{
						ScheduleNotification(m_definitions[i]);
					}
				}
				EventManager.System.OnLocalNotificationRequest();
			}
		}
		else
		{
			if(m_ready)
				CancelAllNotifications();
		}
	}
	private IEnumerator waitToClear()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(1.0f);
		CancelAllNotifications();
		m_waitToClear = null;
	}
	/// <summary>
	/// Clears first, then waits for the end of the frame plus one second before scheduling the
	/// auto-trigger definitions and raising the request event.
	/// </summary>
	private IEnumerator clearThenSend()
	{
		CancelAllNotifications();
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(1.0f);
		for (int i = 0; i < m_definitions.Count; ++i)
		{
			if (m_definitions[i].autoTrigger)
				ScheduleNotification(m_definitions[i]);
		}
		EventManager.System.OnLocalNotificationRequest();
		m_clearThenSend = null;
	}
	
	/// <summary>
	/// Handles the payload of an opened notification, which is expected to be a UniqueID, and
	/// ignores a repeat of the last payload. Whether or not a saved entry matches, the definition
	/// id is the text before the first ^ and an opened event is raised for it; the match only
	/// changes what is logged.
	/// </summary>
	private void HandleNotificationExtras(string extraData)
	{
		DebugTool.Log("Local Notification extra: " + extraData);
		if(extraData == m_lastOpenedID)
		{
			return;
		}
		m_lastOpenedID = extraData;
		PlayerPrefs.SetString("lastNotification", m_lastOpenedID);
		LocalNotificationSave save = null;
		for(int i = 0; i < m_notifications.Count; ++i)
		{
			if(m_notifications[i].UniqueID == extraData)
			{
				save = m_notifications[i];
				break;
			}
		}
		if(save == null)
		{
			DebugTool.Log("<color=red>Local Notification</color>'s source does not appear to have been saved! Cannot reward. extraData: " + extraData + "\nattempting to grab def id...");
			string[] tokens = extraData.Split('^');
			if(tokens != null && tokens.Length > 0)
			{
				string id = tokens[0];
                EventManager.System.OnLocalNotificationOpened(InternalGetDef(id));
            }
			return;
		}
		string[] tempTokens = extraData.Split('^');
		if (tempTokens != null && tempTokens.Length > 0)
		{
			string id = tempTokens[0];
            EventManager.System.OnLocalNotificationOpened(InternalGetDef(id));
        }
    }

	private void HandleNotificationExtrasIOS(System.Collections.IDictionary notification)
	{
		Debug.Log("****** HandleNotificationExtrasIOS");
		Prime31.Utils.logObject(notification);
	}
}
