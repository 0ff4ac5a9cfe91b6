/*
 * A single floating window for picking a file to load or a path to save under. The static Show
 * fills the window through the instance stored in OnAwake and lists the starting folder.
 * FileSelect and FolderSelect record a chosen entry, and DoAction either opens the selected folder
 * and relists it or hands the chosen path to the callback. The callback receives true and a path
 * when an action completes, or false and an empty string from HandleCloseEnd when the window
 * closes otherwise. Clearing the callback after use keeps it from being called twice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Permissions;
using UnityEngine;
using UnityEngine.UI;

namespace Perception {
    public class FileDialogueWindow : FloatingWindow {
        /// <summary>
        /// Set by OnAwake and cleared on destroy; while it is empty, Show does nothing and
        /// IsShowing returns false.
        /// </summary>
        private static FileDialogueWindow s_instance;

        public enum Type {
            LoadFile, SaveFile
        }

        [SerializeField]
        private Text m_actionText = null;
        [SerializeField]
        private Text m_path = null;
        /// <summary>
        /// Holds the chosen entry's name, which can also be typed; DoAction reads this text, not
        /// the entry itself.
        /// </summary>
        public InputField m_file = null;
        [SerializeField]
        private RectTransform m_listHolder = null;
        [SerializeField]
        private GameObject m_prefabEntry = null;

        private Type m_currentType;
        private Action<bool, string> m_currentAction;
        /// <summary>
        /// True after FolderSelect, which makes DoAction navigate instead of completing.
        /// </summary>
        private bool m_folderSelected;
        private List<FileEntry> m_files = new List<FileEntry>();
        private string m_currentPath = string.Empty;
        public string CurrentPath {
            get {
                return m_currentPath;
            }
        }

        protected override void OnAwake() {
            s_instance = this;
        }

        private void OnDestroy() {
            s_instance = null;
        }

        public static bool IsShowing() {
            if (!s_instance) {
                return false;
            }
            return s_instance.Showing;
        }

        public static void Show(Type type, string openAt, Action<bool, string> callback) {
            if (!s_instance) {
                return;
            }
            s_instance.Showing = true;
            // The window is pinned when it opens, if it is not pinned already.
            if (!s_instance.Pinned) {
                s_instance.TogglePinned(true);
            }
            s_instance.m_currentAction = callback;
            s_instance.m_currentType = type;
            if (type == Type.LoadFile) {
                s_instance.Title = "Load File";
            } else {
                s_instance.Title = "Save File";
            }
            s_instance.SetActionText();
            // The caller's path is taken as is; ListCurrentFolder swaps alternate separators for
            // the platform one before listing.
            s_instance.m_currentPath = openAt;
            s_instance.ListCurrentFolder();
            s_instance.ForceAttention(true);

        }

        private void SetActionText() {
            switch (m_currentType) {
                case Type.LoadFile:
                    m_actionText.text = "Load";
                    break;
                case Type.SaveFile:
                    m_actionText.text = "Save";
                    break;
            }
        }

        public void SetCurrent() {
            for (int i = 0; i < m_files.Count; ++i) {
                m_files[i].SetCurrent();
            }
        }

        public void DoAction() {
            if (m_folderSelected) {
                string previousPath = m_currentPath;
                if (m_file.text == "..") {
                    // Moving up happens only while the path has two or more separators.
                    // "C:\Games\Saves" becomes "C:\Games", while "C:\Games" stays, since its only
                    // separator is also its last.
                    if (m_currentPath.IndexOf(System.IO.Path.DirectorySeparatorChar) != m_currentPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar)) {
                        m_currentPath = m_currentPath.Substring(0, m_currentPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
                        try {
                            // If the demand for path discovery on the parent throws, the window
                            // stays in the current folder.
                            FileIOPermission accessPermission = new FileIOPermission(FileIOPermissionAccess.PathDiscovery, m_currentPath);
                            accessPermission.Demand();
                        } catch { 
                            m_currentPath = previousPath;
                        }
                    } else {
                        m_currentPath = previousPath;
                    }
                } else {
                    m_currentPath = System.IO.Path.Combine(m_currentPath, m_file.text);
                }
                // ".." always relists, even when the path could not move up, and the selection is
                // cleared so the button reads Load or Save again.
                if (System.IO.Directory.Exists(m_currentPath) || m_file.text == "..") {
                    m_file.text = string.Empty;
                    m_folderSelected = false;
                    ListCurrentFolder();
                    SetActionText();
                } else if (m_currentType == Type.SaveFile) {
                    if (m_currentAction != null) {
                        m_currentAction(true, m_currentPath);
                    }
                    // Cleared before ToggleClose so HandleCloseEnd does not also report a cancel.
                    m_currentAction = null;
                    ToggleClose();
                } else {
                    // In load mode such a name is rejected and the path is restored, leaving the
                    // window open.
                    m_currentPath = previousPath;
                }
                return;
            }
            // With no file chosen and no name typed, the window stays open.
            if (string.IsNullOrEmpty(m_file.text)) {
                return;
            }
            if (m_currentAction != null) {
                // The name is joined to the current folder: "Save1" in "C:\Games" gives
                // "C:\Games\Save1".
                m_currentAction(true, System.IO.Path.Combine(m_currentPath, m_file.text));
            }
            m_currentAction = null;
            ToggleClose();
        }

        public void DoCancel() {
            ToggleClose();
        }

        /// <summary>
        /// Runs when closing finishes: clears the list and, if no action used the callback, reports
        /// false with an empty path.
        /// </summary>
        protected override void HandleCloseEnd() {
            for (int i = m_listHolder.childCount - 1; i >= 0; --i) {
                Destroy(m_listHolder.GetChild(i).gameObject);
            }
            m_files.Clear();
            if (m_currentAction != null) {
                m_currentAction(false, string.Empty);
            }
            m_currentAction = null;
        }

        public void FileSelect(string file) {
            m_folderSelected = false;
            m_file.text = file;
            SetActionText();
            SetCurrent();
        }

        public void FolderSelect(string folder) {
            m_folderSelected = true;
            m_file.text = folder;
            m_actionText.text = "Open";
            SetCurrent();
        }

        private void ListCurrentFolder() {
            // Normalizing here lets the ".." logic in DoAction count only DirectorySeparatorChar.
            m_currentPath = m_currentPath.Replace(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar);
            m_path.text = m_currentPath;
            // Children are removed from last to first, and m_files is cleared too, so SetCurrent
            // does not reach the old entries.
            for (int i = m_listHolder.childCount - 1; i >= 0; --i) {
                Destroy(m_listHolder.GetChild(i).gameObject);
            }
            m_files.Clear();
            GameObject obj = null;
            FileEntry entry = null;
            // The ".." entry is created before and outside the try blocks, so it shows even when
            // the folder cannot be read, leaving a way back up.
            obj = Instantiate(m_prefabEntry);
            obj.gameObject.SetActive(true);
            obj.transform.SetParent(m_listHolder, true);
            obj.transform.name = "Up";
            entry = obj.GetComponent<FileEntry>();
            entry.Setup(false, "..", m_currentType, this);
            m_files.Add(entry);
            // Folders and files are read in separate try blocks, so a failure in one still lets
            // the other list; a failure only logs the path.
            try {
                string[] folders = System.IO.Directory.GetDirectories(m_currentPath);
                for (int i = 0; i < folders.Length; ++i) {
                    obj = Instantiate(m_prefabEntry);
                    obj.gameObject.SetActive(true);
                    obj.transform.SetParent(m_listHolder, true);
                    // The object is named with the full path, while the entry shows only the last
                    // part.
                    obj.transform.name = folders[i];
                    entry = obj.GetComponent<FileEntry>();
                    entry.Setup(false, System.IO.Path.GetFileName(folders[i]), m_currentType, this);
                    m_files.Add(entry);
                }
            } catch {
                Debug.LogError(m_currentPath);
            }
            try {
                string[] files = System.IO.Directory.GetFiles(m_currentPath);
                for (int i = 0; i < files.Length; ++i) {
                    obj = Instantiate(m_prefabEntry);
                    obj.gameObject.SetActive(true);
                    obj.transform.SetParent(m_listHolder, true);
                    obj.transform.name = files[i];
                    entry = obj.GetComponent<FileEntry>();
                    entry.Setup(true, System.IO.Path.GetFileName(files[i]), m_currentType, this);
                    m_files.Add(entry);
                }
            } catch {
                Debug.LogError(m_currentPath);
            }
            SetCurrent();
        }
    }
}
