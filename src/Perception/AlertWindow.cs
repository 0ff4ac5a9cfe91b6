/*
 * A floating alert window that shows a title, a message in one of three text layouts, and up to as
 * many buttons as the prefab provides, then reports which button was pressed. The ShowYesNo,
 * ShowConfirmCancel, ShowAlert, ShowBlocker and Show overloads only build button labels and
 * colors. When no size is given, they use 240 by 128. All of them end in the private show, which
 * lays out the window and stores the close callback. ButtonTap hides the window and passes the
 * button number to that callback, and SetMessage rewrites the text in whichever layout the last
 * show chose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Perception {
    public class AlertWindow : FloatingWindow {
        [SerializeField]
        private List<RectTransform> m_buttonList = null;
        [SerializeField]
        private Text m_textFreeScroll = null;
        [SerializeField]
        private Text m_textVert = null;
        [SerializeField]
        private Text m_textCentered = null;
        /// <summary>
        /// Label for each slot in m_buttonList, matched by index, so it needs an entry for every
        /// button shown.
        /// </summary>
        [SerializeField]
        private List<Text> m_buttonTexts = null;
        [SerializeField]
        private RectTransform m_window = null;
        [SerializeField]
        private GameObject m_holderVertScroll = null;
        [SerializeField]
        private GameObject m_holderFreeScroll = null;
        [SerializeField]
        private GameObject m_holderCentered = null;

        /// <summary>
        /// Set by each show call and replaced by the next, so only the latest alert's callback can
        /// run.
        /// </summary>
        private Action<int> m_onCloseAction;
        /// <summary>
        /// Remembers the layout from the last show so SetMessage writes to the text that is
        /// visible.
        /// </summary>
        private AlertType m_type;

        public void ShowYesNo(string title, string message, bool blocker = false, Action<int> onClose = null,
                              AlertType type = AlertType.NoScroll) {
            ShowYesNo(title, message, new Vector2(240f, 128f), blocker, onClose, type);
        }

        public void ShowYesNo(string title, string message, Vector2 size, bool blocker = false, Action<int> onClose = null,
                              AlertType type = AlertType.NoScroll) {
            // Yes goes to the first slot and No to the second.
            string[] buttons = new string[] {
                "Yes", "No"};
            Color[] color_buttons = new Color[] { Color.green, Color.red };
            show(title, message, buttons, color_buttons, onClose,type, blocker, size);
        }

        public void ShowConfirmCancel(string title, string message, bool blocker = false, Action<int> onClose = null,
                                      AlertType type = AlertType.NoScroll) {
            ShowConfirmCancel(title, message, new Vector2(240f, 128f), blocker, onClose, type);
        }

        public void ShowConfirmCancel(string title, string message, Vector2 size, bool blocker = false, Action<int> onClose = null,
                                      AlertType type = AlertType.NoScroll) {
            string[] buttons = new string[] {
                "Confirm", "Cancel"};
            Color[] color_buttons = new Color[] { Color.green, Color.red };
            show(title, message, buttons, color_buttons, onClose, type, blocker, size);
        }

        public void ShowAlert(string title, string message, bool blocker = false, Action<int> onClose = null,
                              AlertType type = AlertType.NoScroll) {
            ShowAlert(title, message, new Vector2(240f, 128f), blocker, onClose, type);
        }

        public void ShowAlert(string title, string message, Vector2 size, bool blocker = false, Action<int> onClose = null,
                              AlertType type = AlertType.NoScroll) {
            string[] buttons = new string[] {
                "Okay"
            };
            Color[] color_buttons = new Color[] { Color.green };
            show(title, message, buttons, color_buttons, onClose, type, blocker, size);
        }

        public void ShowBlocker(string title, string message, bool blocker = false, Action<int> onClose = null,
                                AlertType type = AlertType.NoScroll) {
            ShowBlocker(title, message, new Vector2(240f, 128f), blocker, onClose, type);
        }

        public void ShowBlocker(string title, string message, Vector2 size, bool blocker = false, Action<int> onClose = null,
                                AlertType type = AlertType.NoScroll) {
            // With no labels every button slot is hidden, so no button of this alert is shown; its
            // text can still be changed with SetMessage.
            string[] buttons = new string[] { };
            Color[] color_buttons = new Color[] { };
            show(title, message, buttons, color_buttons, onClose, type, blocker, size);
        }
        public void Show(string title, string message, bool blocker = false, string[] buttons = null, Action<int> onClose = null, AlertType type = AlertType.NoScroll) {
            Show(title, message, new Vector2(240f, 128f), blocker, buttons, onClose, type);
        }
        public void Show(string title, string message, Vector2 size, bool blocker = false, string[] buttons = null, Action<int> onClose = null, AlertType type = AlertType.NoScroll) {
            // A null label list means no buttons, the same as ShowBlocker.
            if (buttons == null) {
                buttons = new string[] { };
            }
            // Every button gets white as its color.
            Color[] colors = new Color[buttons.Length];
            for (int b = 0; b < colors.Length; ++b) {
                colors[b] = Color.white;
            }
            show(title, message, buttons, colors, onClose, type, blocker, size);
        }
        public void Show(string title, string message, bool blocker = false, string[] buttons = null, Color[] buttonsColor = null, Action<int> onClose = null, AlertType type = AlertType.NoScroll) {
            Show(title, message, new Vector2(240f, 128f), blocker, buttons, buttonsColor, onClose, type);
        }
        public void Show(string title, string message, Vector2 size, bool blocker = false, string[] buttons = null, Color[] buttonsColor = null, Action<int> onClose = null, AlertType type = AlertType.NoScroll) {
            if (buttons == null) {
                buttons = new string[] { };
            }
            // buttonsColor is passed on as given, null included.
            show(title, message, buttons, buttonsColor, onClose, type, blocker, size);
        }

        private void show(string title, string message, string[] buttons, Color[] buttonsColor, Action<int> onClose, AlertType type, bool blocker, Vector2 size) {
            // The check runs before anything changes, so an alert with too many labels leaves the
            // window as it was, and its callback is never called.
            if (m_buttonList.Count < buttons.Length) {
                DebugTool.LogError("Trying to display more buttons than we've designed!\nAdd more to the alert pop prefab.");
                return;
            }
            Title = title;
            Vector2 sizeDelta = m_window.sizeDelta;
            // Each side is capped at 768, so a requested 1000 by 128 becomes 768 by 128; smaller
            // sizes are used as given.
            sizeDelta.y = Mathf.Min(768f, size.y);
            sizeDelta.x = Mathf.Min(768f, size.x);
            m_window.sizeDelta = sizeDelta;
            // Only the holder matching type stays active, and the message goes to that holder's
            // text.
            m_holderFreeScroll.SetActive(type == AlertType.FreeScroll);
            m_holderVertScroll.SetActive(type == AlertType.VerticalScroll);
            m_holderCentered.SetActive(type == AlertType.NoScroll);
            m_type = type;
            switch (type) {
                case AlertType.FreeScroll:
                    m_textFreeScroll.text = message;
                    break;
                case AlertType.NoScroll:
                    m_textCentered.text = message;
                    break;
                case AlertType.VerticalScroll:
                    m_textVert.text = message;
                    break;
            }

            // The previous alert's callback is dropped without being called.
            m_onCloseAction = onClose;
            for (int i = 0; i < m_buttonList.Count; ++i) {
                if (i < buttons.Length) {
                    m_buttonList[i].gameObject.SetActive(true);
                    m_buttonTexts[i].text = buttons[i];
                } else {
                    m_buttonList[i].gameObject.SetActive(false);
                }
            }
            // Showing must be true here, since ButtonTapped ignores taps while it is false.
            Showing = true;
            CenterWindow();
            BringToFocus();
            if (blocker) {
                ForceAttention(true);
            }
        }

        public void SetMessage(string message) {
            switch (m_type) {
                case AlertType.FreeScroll:
                    m_textFreeScroll.text = message;
                    break;
                case AlertType.NoScroll:
                    m_textCentered.text = message;
                    break;
                case AlertType.VerticalScroll:
                    m_textVert.text = message;
                    break;
            }
        }

        /// <summary>
        /// Public entry for UI events; the number given is what the close callback receives.
        /// </summary>
        public void ButtonTap(int button) {
            ButtonTapped(button);
        }

        private void ButtonTapped(int button) {
            if (!Showing) {
                return;
            }
            // Showing is cleared before the callback runs. A callback that opens another alert on
            // this window therefore keeps the new state, and a second tap on the old alert is
            // ignored by the check above.
            Showing = false;
            if (m_onCloseAction != null) {
                m_onCloseAction(button);
            }
        }
    }
}
