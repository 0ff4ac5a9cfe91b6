using UnityEngine;
using UnityEngine.UI;

namespace Perception {
    /// <summary>
    /// A window over the game: a title, a body shown or hidden, pinning, and a blocker behind it
    /// that forces attention. The prefab wires the parts.
    /// </summary>
    public class FloatingWindow : MonoBehaviour {
        [SerializeField]
        private Text m_title = null;
        [SerializeField]
        private GameObject m_body = null;
        [SerializeField]
        private GameObject m_blocker = null;

        private bool m_showing;
        private bool m_pinned;

        public string Title {
            get {
                return m_title.text;
            }
            set {
                m_title.text = value;
            }
        }

        /// <summary>
        /// Hiding also lets go of forced attention.
        /// </summary>
        public bool Showing {
            get {
                return m_showing;
            }
            set {
                m_showing = value;
                m_body.SetActive(value);
                if (!value) {
                    ForceAttention(false);
                }
            }
        }

        public bool Pinned {
            get {
                return m_pinned;
            }
        }

        private void Awake() {
            OnAwake();
        }

        protected virtual void OnAwake() {
        }

        public void TogglePinned(bool pinned) {
            m_pinned = pinned;
        }

        public void ForceAttention(bool force) {
            if (m_blocker != null) {
                m_blocker.SetActive(force);
            }
        }

        public void CenterWindow() {
            transform.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f);
        }

        public void BringToFocus() {
            transform.SetAsLastSibling();
        }

        /// <summary>
        /// Opens a closed window; closes an open one, ending in HandleCloseEnd.
        /// </summary>
        public void ToggleClose() {
            Showing = !Showing;
            if (!Showing) {
                HandleCloseEnd();
            }
        }

        protected virtual void HandleCloseEnd() {
        }
    }
}
