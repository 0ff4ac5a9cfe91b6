/*
 * Tracks the progress of background queries and combines it for display. Each MultiProgressTracker
 * counts the queries set up, started and finished, and registers itself with the ProgressTracking
 * object, which keeps a list of trackers. GetProgress, IsActive and GetCurrentJob read only the
 * trackers that currently have queries. When the ProgressTracking object is gone, they return
 * default values.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseProgressTracker {
    public abstract float Progress { get; }
    public abstract bool Active { get; }
    public abstract string CurrentJob { get; set; }
    protected abstract void OnAwake();
    protected abstract void OnDestroyed();
}

/// <summary>
/// Not a MonoBehaviour, so Start and OnDestroy run only when the owner calls them.
/// </summary>
public class MultiProgressTracker : BaseProgressTracker {
    private int totalQueries;
    private int finishedQueries;
    private int startedQueries;
    private string currentJob = string.Empty;

    public void Start() {
        DebugTool.Log(" ADD ME TO PROGRESS TRACKER ");
        ProgressTracking.AddQuery(this);
        OnAwake();
    }

    public void OnDestroy() {
        ProgressTracking.RemoveQuery(this);
        OnDestroyed();
    }

    protected override void OnAwake() {
    }

    protected override void OnDestroyed() {
    }

    public override string CurrentJob {
        get { return currentJob; }
        set { currentJob = value; }
    }

    public override float Progress {
        get {
            if (totalQueries == 0) {
                return 0;
            }
            // Starting and finishing each count as half a query: with 4 set up, 4 started and 2
            // finished, progress is (4 + 2) * 0.5 / 4 = 0.75.
            return (startedQueries + finishedQueries) * 0.5f / totalQueries;
        }
    }

    public override bool Active {
        get {
            return totalQueries > 0;
        }
    }

    public void SetupNewQueries(int count) {
        // Registering again here adds a tracker that could not be added before ProgressTracking
        // existed; AddQuery skips duplicates.
        ProgressTracking.AddQuery(this);
        DebugTool.Log("<color=#20807F" + "FF" + ">Progress Setup: " + count + "</color>");
        // Counts add up, so batches set up before the last one completes share one total.
        totalQueries += count;
    }

    public void StartQuery(int count = 1) {
        startedQueries += count;
        DebugTool.Log("<color=#20807F" + "FF" + ">Progress Started: " + count + "</color>");
    }

    public void FinishQuery(int count = 1) {
        // We need the check in place incase some lonely query finishes prematurely (like when a server times out and 
        // our server callbacks get canceled midstream)
        if (totalQueries > 0) {
            DebugTool.Log("<color=#20807F" + "FF" + ">Progress Finished: " + count + "</color>");
            finishedQueries += count;
            // Set back to 0 and let UI go away.
            if (finishedQueries >= totalQueries) {
                DebugTool.Log("<color=#20807F" + "FF" + ">Progress Completed</color>");
                totalQueries = 0;
                finishedQueries = 0;
                startedQueries = 0;
            }
        }
    }

    /// <summary>
    /// Resets no matter how many queries are still pending.
    /// </summary>
    public void FinishAllQuery() {
        DebugTool.Log("<color=#20807F" + "FF" + ">Progress Completed</color>");
        totalQueries = 0;
        finishedQueries = 0;
        startedQueries = 0;
    }
}

public class ProgressTracking : MonoBehaviour {
    private static ProgressTracking s_instance = null;
    private List<BaseProgressTracker> queryBases = new List<BaseProgressTracker>();

    public static bool Exists() {
        return s_instance != null;
    }

    private void Awake() {
        s_instance = this;
        DontDestroyOnLoad(gameObject);
        DebugTool.Log("STARTED PROGRESS TRACKING");
    }

    private void OnDestroy() {
        s_instance = null;
    }

    public static void AddQuery(BaseProgressTracker query) {
        // Without a ProgressTracking object the tracker is not stored anywhere; it counts only
        // once it is added again later.
        if (!s_instance || s_instance.queryBases.Contains(query)) {
            return;
        }
        s_instance.queryBases.Add(query);
        DebugTool.Log("Added tracker " + s_instance.queryBases.Count);
    }

    public static void RemoveQuery(BaseProgressTracker query) {
        if (!s_instance || !s_instance.queryBases.Contains(query)) {
            return;
        }
        s_instance.queryBases.Remove(query);
    }

    public static float GetProgress(bool default_completed = false) {
        if (!s_instance) {
            // If we no longer exists, default to 100% 
            // so we can collapse any spinner window that is attatched to us.
            return default_completed ? 1f : 0f;
        }
        int numTrackers = 0;
        float totalProgress = 0f;
        // Averages over active trackers only: one at 0.5 and one at 1.0 give 0.75, and an idle
        // tracker does not pull the value down.
        for (int i = 0; i < s_instance.queryBases.Count; ++i) {
            BaseProgressTracker tracker = s_instance.queryBases[i];
            if (!tracker.Active) {
                continue;
            }
            ++numTrackers;
            totalProgress += tracker.Progress;
        }
        if (numTrackers == 0) {
            // If no trackers active, default to 100% 
            // so we can collapse any spinner window that is attatched to us.
            return default_completed ? 1f : 0f;
        }
        return totalProgress / numTrackers;
    }

    public static bool IsActive() {
        if (!s_instance) {
            return false;
        }
        for (int i = 0; i < s_instance.queryBases.Count; ++i) {
            if (s_instance.queryBases[i].Active) {
                return true;
            }
        }
        return false;
    }

    public static string GetCurrentJob() {
        if (!s_instance) {
            // If we no longer exist, nobody else has a job.
            return string.Empty;
        }
        string retVal = string.Empty;
        string local = string.Empty;
        for (int i = 0; i < s_instance.queryBases.Count; ++i) {
            if (s_instance.queryBases[i].Active) {
                // Jobs whose localized text is empty are skipped; the rest are joined one per
                // line.
                local = Utils.Localize(s_instance.queryBases[i].CurrentJob);
                if (!string.IsNullOrEmpty(local)) {
                    if (!string.IsNullOrEmpty(retVal)) {
                        retVal += "\n";
                    }
                    retVal += (Utils.Localize(s_instance.queryBases[i].CurrentJob));
                }
            }
        }
        return retVal;
    }
}
