using UnityEngine;
using UnityEngine.UI;

namespace Perception {
    /// <summary>
    /// One line of the file dialogue: a file or folder that a click selects in its window.
    /// </summary>
    public class FileEntry : MonoBehaviour {
        [SerializeField]
        private Text m_label = null;
        [SerializeField]
        private GameObject m_current = null;

        private bool m_isFile;
        private string m_name;
        private FileDialogueWindow m_owner;

        public void Setup(bool isFile, string name, FileDialogueWindow.Type type, FileDialogueWindow owner) {
            m_isFile = isFile;
            m_name = name;
            m_owner = owner;
            m_label.text = name;
        }

        public void Click() {
            if (m_isFile) {
                m_owner.FileSelect(m_name);
            } else {
                m_owner.FolderSelect(m_name);
            }
        }

        /// <summary>
        /// Marks this entry when it is the one named in the window's file field.
        /// </summary>
        public void SetCurrent() {
            m_current.SetActive(m_owner.m_file.text == m_name);
        }
    }
}
