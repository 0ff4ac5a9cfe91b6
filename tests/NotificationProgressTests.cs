using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>Local notifications (definitions, scheduling, the kept list) and progress across trackers.</summary>
public class NotificationProgressTests : Harness, IDisposable
{
	/// <summary>
	/// Schedules log id plus seconds, cancels log "-" plus id, with only "-" when the definition is
	/// null.
	/// </summary>
	private readonly List<string> m_seen = new List<string>();

	public NotificationProgressTests()
	{
		EventManager.System.LocalNotificationScheduled += Scheduled;
		EventManager.System.LocalNotificationCanceled += Canceled;
		EventManager.System.LocalNotificationAllCanceled += All;
		EventManager.System.LocalNotificationRequest += Request;
	}

	/// <summary>
	/// Unsubscribes so this instance's handlers do not stay on the shared events.
	/// </summary>
	void IDisposable.Dispose()
	{
		EventManager.System.LocalNotificationScheduled -= Scheduled;
		EventManager.System.LocalNotificationCanceled -= Canceled;
		EventManager.System.LocalNotificationAllCanceled -= All;
		EventManager.System.LocalNotificationRequest -= Request;
		Dispose();
	}

	private void Scheduled(LocalNotificationDefinition def, long seconds) { m_seen.Add(def.id + seconds); }
	private void Canceled(LocalNotificationDefinition def) { m_seen.Add("-" + def?.id); }
	private void All() { m_seen.Add("all"); }
	private void Request() { m_seen.Add("request"); }

	private static List<LocalNotificationSave> Saved()
	{
		// The kept list is stored as JSON under the "notifications" key.
		return JsonConvert.DeserializeObject<List<LocalNotificationSave>>(PlayerPrefs.GetString("notifications", ""));
	}

	private static void Add(string id, string title, long seconds, bool auto = false, bool replace = false)
	{
		LocalNotificationController.AddNotificationDefinition(new LocalNotificationDefinition(title, "", "") { id = id, inSeconds = seconds, autoTrigger = auto }, replace);
	}

	[Fact]
	public void NotificationsAddSkipOrReplaceDefinitionsScheduleByIdOrDefinitionAndCancel()
	{
		StartGame();
		m_seen.Clear();
		// Adding an id that exists keeps the first definition unless replace is true.
		Add("a", "A", 60);
		Add("a", "B", 1);
		Assert.Equal("A", LocalNotificationController.GetDef("a").title);
		Add("a", "B", 60, false, true);
		Assert.Equal("B", LocalNotificationController.GetDef("a").title);
		// An unknown id schedules nothing. An explicit delay overrides inSeconds, and a definition
		// passed directly need not be added first.
		LocalNotificationController.ScheduleNotification("x");
		LocalNotificationController.ScheduleNotification("a");
		LocalNotificationController.ScheduleNotification("a", 5);
		LocalNotificationController.ScheduleNotification(new LocalNotificationDefinition { id = "b", inSeconds = 9 });
		Assert.Equal(new[] { 60, 5, 9 }, Saved().ConvertAll(n => (int)Math.Round((n.triggerAt - DateTime.UtcNow).TotalSeconds)));
		// Cancelling "a" removes both of its kept entries.
		LocalNotificationController.CancelNotification("a");
		Assert.Equal("b", Assert.Single(Saved()).id);
		LocalNotificationController.CancelAllNotifications();
		Assert.Empty(Saved());
		Assert.Equal(new[] { "a60", "a5", "b9", "-a", "-a", "-", "all" }, m_seen);
	}

	[Fact]
	public void NotificationsOnPauseScheduleAutoTriggersKeptUntilTheGameLoadsOrResumes()
	{
		StartGame();
		Add("r", "R", 60, true);
		Add("n", "N", 60);
		m_seen.Clear();
		Host.Pause(true);
		Assert.Equal("r", Assert.Single(Saved()).id);
		Host.Pause(false);
		Assert.Empty(Saved());
		Host.Pause(true);
		Host.Quit();
		// A fresh controller resumed after quit still holds the kept entry. Starting the game
		// clears it.
		new GameObject("LocalNotifications", typeof(LocalNotificationController));
		Host.Pause(false);
		Assert.Single(Saved());
		StartGame();
		Assert.Empty(Saved());
		Assert.Equal(new[] { "r60", "request", "-r", "all", "r60", "request", "-", "all" }, m_seen);
	}

	[Fact]
	public void ProgressAveragesActiveTrackersListsTheirLocalizedJobsAndResets()
	{
		StartGame();
		// a and c are started and b is not, yet b's job is still listed. Jobs show their localized
		// text.
		MultiProgressTracker a = new MultiProgressTracker(), b = new MultiProgressTracker(), c = new MultiProgressTracker();
		a.Start();
		c.Start();
		a.SetupNewQueries(4);
		a.StartQuery(2);
		a.FinishQuery();
		a.CurrentJob = "Loading_Login";
		b.SetupNewQueries(2);
		b.StartQuery();
		b.CurrentJob = "Saving";
		c.SetupNewQueries(1);
		c.StartQuery();
		Assert.Equal((true, 0.375f, "Signing in\nSaving"), (ProgressTracking.IsActive(), ProgressTracking.GetProgress(), ProgressTracking.GetCurrentJob()));
		// After more queries are added, b finishes all, and c is destroyed, overall progress reads
		// 0.
		a.FinishQuery(3);
		a.SetupNewQueries(2);
		b.FinishAllQuery();
		c.OnDestroy();
		Assert.Equal(0f, ProgressTracking.GetProgress());
		// Once every query is finished the tracking goes inactive. GetProgress returns 0, but
		// GetProgress(true) returns 1.
		a.FinishQuery(2);
		Assert.Equal((false, 0f, 1f, ""), (ProgressTracking.IsActive(), ProgressTracking.GetProgress(), ProgressTracking.GetProgress(true), ProgressTracking.GetCurrentJob()));
		Log.Clear();
		EventManager.Cloud.OnCloudScriptRequest("GetTime", null);
		Assert.True(Logged("Progress Completed") && !ProgressTracking.IsActive());
		a.SetupNewQueries(1);
		// Reset drops the query that a set up.
		Host.Reset();
		Assert.Equal((false, 0f, 1f, ""), (ProgressTracking.IsActive(), ProgressTracking.GetProgress(), ProgressTracking.GetProgress(true), ProgressTracking.GetCurrentJob()));
	}
}
