/*
 * Rewrites touch wording in the English column of the first localization source into mouse
 * wording, refreshes every Localize component in the scene, then makes sure one of each global
 * manager object exists and destroys its own GameObject. Start does the text pass and then calls
 * Initialize. HandleButtonClicked also reaches Initialize when the accept button is pressed, after
 * writing acceptedTerms to PlayerPrefs. Initialize raises the global-creator-initialized event
 * only after every manager it checks exists.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GlobalCreator : MonoBehaviour {
    [SerializeField]
    private GameObject m_gasPrefab = null;
    [SerializeField]
    private GameObject m_swrveComponentPrefab = null;

    private void HandleButtonCancelled() {
        DebugTool.LogError("gdpr USER ESCAPED");
        ShowTermsPrompt();
    }

    /// <summary>
    /// Button names are compared with the localized texts of gdprButton2 and gdprButton1, so the
    /// match depends on the current language; a name matching neither does nothing.
    /// </summary>
    private void HandleButtonClicked(string buttonName) {
        if (buttonName == Utils.Localize("gdprButton2")) {
            PlayerPrefs.SetInt("acceptedTerms", 1);
            // Saving at once writes the accepted flag to storage now rather than leaving it to be
            // written later.
            PlayerPrefs.Save();
            DebugTool.LogError("gdpr USER ACCEPTED TERMS");
            // Accepting runs the same setup that Start ends with.
            Initialize();
        } else if (buttonName == Utils.Localize("gdprButton1")) {
			Application.OpenURL("http://www.studio.example/privacy_legal.php");
            DebugTool.LogError("gdpr USER TERMS PROMPT");
            ShowTermsPrompt();
        }
    }

    private void ShowTermsPrompt() {
    }

    private void Start() {
        LocalizationManager.UpdateSources();
        // Only the first loaded source and only its English column are edited; other languages
        // keep their text.
        LanguageSource source = LocalizationManager.Sources[0];
        List<string> terms = source.GetTermsList();
        int index = source.GetLanguageIndex("English");
        for (int i = 0; i < terms.Count; ++i) {
            TermData term = source.GetTermData(terms[i]);
            // The lowercase test is only a filter. The scan below is case-sensitive, so a term
            // containing "Finger" or "TAPPING" passes the filter but is left unchanged, because
            // only the exact forms checked below are replaced.
            if (term.Languages[index].ToLower().Contains("tap") || term.Languages[index].ToLower().Contains("finger")) {
                string to_replace = term.Languages[index];
                // Scans right to left so that a replacement, which changes the length, never
                // shifts positions still to be checked. The scan starts at Length-3, the last place
                // a word can start, so strings shorter than three characters are never changed.
                for (int lower = to_replace.Length - 3; lower >= 0; --lower) {
                    // A match must begin a word: a letter just before this position means it sits
                    // inside a word such as "untap", so it is skipped.
                    if (lower > 0 && char.IsLetter(to_replace[lower - 1])) {
                        continue;
                    } else if (lower < (to_replace.Length - 5)
                    && to_replace[lower + 0] == 'f'
                    && to_replace[lower + 1] == 'i'
                    && to_replace[lower + 2] == 'n'
                    && to_replace[lower + 3] == 'g'
                    && to_replace[lower + 4] == 'e'
                    && to_replace[lower + 5] == 'r') {
                        // Replaced only when "finger" ends the word; "fingers" falls through to
                        // the tap check, which also skips it because a letter follows its third
                        // character.
                        if (lower >= (to_replace.Length - 6) || !char.IsLetter(to_replace[lower + 6])) {
                            to_replace = to_replace.Remove(lower, 6);
                            // For example, "Use one finger" has "finger" at 8 with nothing after
                            // it, so it becomes "Use one mouse and click".
                            to_replace = to_replace.Insert(lower, "mouse and click");
                            DebugTool.Log("LOCALIZATION Changed " + term.Term + " from:\n" + term.Languages[index] + "\nto:\n" + to_replace);
                            term.Languages[index] = to_replace;
                            continue;
                        }
                    } else if (lower < (to_replace.Length - 6)
                    && to_replace[lower + 0] == 't'
                    && to_replace[lower + 1] == 'a'
                    && to_replace[lower + 2] == 'p'
                    && to_replace[lower + 3] == 'p'
                    && to_replace[lower + 4] == 'i'
                    && to_replace[lower + 5] == 'n'
                    && to_replace[lower + 6] == 'g') {
                        // Same word-end rule for "tapping": "tappings" is not replaced here and is
                        // then skipped by the tap check.
                        if (lower >= (to_replace.Length - 7) || !char.IsLetter(to_replace[lower + 7])) {
                            to_replace = to_replace.Remove(lower, 7);
                            to_replace = to_replace.Insert(lower, "clicking");
                            DebugTool.Log("LOCALIZATION Changed " + term.Term + " from:\n" + term.Languages[index] + "\nto:\n" + to_replace);
                            term.Languages[index] = to_replace;
                            continue;
                        }
                    }
                    // Plain "tap" must also end a word. "taps" and "tape" are skipped, and a "tap"
                    // that ends the term has nothing after it to check.
                    if (lower < to_replace.Length - 3 && char.IsLetter(to_replace[lower + 3])) {
                        continue;
                    }
                    // Only the forms TAP, Tap and tap are handled, and the case is kept. For "Tap
                    // to play", lower 0 has a space at 3, so it becomes "Click to play". A lone
                    // "TAP" has nothing after it and becomes "CLICK".
                    if (to_replace[lower] == 'T' && to_replace[lower + 1] == 'A' && to_replace[lower + 2] == 'P') {
                        to_replace = to_replace.Remove(lower, 3);
                        to_replace = to_replace.Insert(lower, "CLICK");
                        DebugTool.Log("LOCALIZATION Changed " + term.Term + " from:\n" + term.Languages[index] + "\nto:\n" + to_replace);
                        term.Languages[index] = to_replace;
                    } else if (to_replace[lower] == 'T' && to_replace[lower + 1] == 'a' && to_replace[lower + 2] == 'p') {
                        to_replace = to_replace.Remove(lower, 3);
                        to_replace = to_replace.Insert(lower, "Click");
                        DebugTool.Log("LOCALIZATION Changed " + term.Term + " from:\n" + term.Languages[index] + "\nto:\n" + to_replace);
                        term.Languages[index] = to_replace;
                    } else if (to_replace[lower] == 't' && to_replace[lower + 1] == 'a' && to_replace[lower + 2] == 'p') {
                        to_replace = to_replace.Remove(lower, 3);
                        to_replace = to_replace.Insert(lower, "click");
                        DebugTool.Log("LOCALIZATION Changed " + term.Term + " from:\n" + term.Languages[index] + "\nto:\n" + to_replace);
                        term.Languages[index] = to_replace;
                    }
                }
            }
        }
        // Rebuilds the source's lookup from the edited term data so the new text is used.
        source.UpdateDictionary(true);

        // Components already in the scene were localized before the edit; forcing OnLocalize on
        // each makes them pick up the replaced text.
        Localize[] locals = FindObjectsOfType<Localize>();
        for (int i = 0; i < locals.Length; ++i) {
            locals[i].OnLocalize(true);
        }
        Initialize();
    }

    /// <summary>
    /// Each manager is created only when its Exists check is false, so running this again does not
    /// add a second copy of one that is still present.
    /// </summary>
    private void Initialize() {
        if (!ProgressTracking.Exists()) {
            // The component is attached when the GameObject is built, so the managers are set up
            // in the order listed here.
            new GameObject("QueryWatch", typeof(ProgressTracking));
        }
        if (!BackButtonController.Exists()) {
            new GameObject("BackButtonController", typeof(BackButtonController));
        }
        if (!AnalyticSystem.Exists()) {
            new GameObject("AnalyticSystem", typeof(AnalyticSystem));
        }
        if (!DataStorage.Exists()) {
            new GameObject("Definitions", typeof(DataStorage));
        }
        if(!SaveUpgradeController.Exists()){
            new GameObject("SaveUpgradeController", typeof(SaveUpgradeController));
        }
        if (!SoundController.Exists()) {
            new GameObject("SoundController", typeof(SoundController));
        }
        if (!SaveController.Exists()) {
            new GameObject("SaveController", typeof(SaveController));
        }
        if (!GameSave.Exists()) {
            new GameObject("GameSave", typeof(GameSave));
        }
        if (!LocalNotificationController.Exists()) {
            new GameObject("LocalNotifications", typeof(LocalNotificationController));
        }
        if (!LocalClientPlugin.Exists()) {
            new GameObject("LocalClientPlugin", typeof(LocalClientPlugin));
        }
        EventManager.Load.OnGlobalCreatorInitialized();

        // The creator removes itself once setup is done; the managers it made live on their own
        // objects.
        Destroy(gameObject);
    }
}
