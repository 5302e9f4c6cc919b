// Stand-in for the device's native dialog (Mobile Native Pop-ups: MobileGame.UI.MNPopup): printed, pressed by label.
using System.Collections.Generic;

using UnityEngine;

namespace MobileGame.UI
{
    /// <summary>
    /// A native dialog. Show prints its title, message and buttons and keeps it open until the
    /// host presses one of its buttons with Press(label), which closes it and runs that button's
    /// action, or dismisses it with Dismiss(). Open dialogs stack; the last shown is Current.
    /// </summary>
    public class MNPopup
    {
        public delegate void MNPopupAction();

        private static readonly List<MNPopup> open = new List<MNPopup>();

        public readonly string title;
        public readonly string message;

        private readonly List<KeyValuePair<string, MNPopupAction>> actions = new List<KeyValuePair<string, MNPopupAction>>();
        private MNPopupAction dismissListener;

        public MNPopup(string title, string message)
        {
            this.title = title;
            this.message = message;
        }

        /// <summary>
        /// The dialog on top, or null when none is open.
        /// </summary>
        public static MNPopup Current
        {
            get { return open.Count > 0 ? open[open.Count - 1] : null; }
        }

        /// <summary>
        /// The button labels in order.
        /// </summary>
        public string[] Buttons
        {
            get
            {
                string[] labels = new string[actions.Count];
                for (int i = 0; i < labels.Length; i++) { labels[i] = actions[i].Key; }
                return labels;
            }
        }

        /// <summary>
        /// Presses the button with this label on the dialog on top: closes the dialog and runs the
        /// button's action. False when no open dialog has such a button.
        /// </summary>
        public static bool Press(string label)
        {
            MNPopup popup = Current;
            if (popup == null)
            {
                Debug.Log("Popup: no dialog is open");
                return false;
            }

            foreach (KeyValuePair<string, MNPopupAction> action in popup.actions)
            {
                if (action.Key == label)
                {
                    open.Remove(popup);
                    Debug.Log("Popup: pressed [" + label + "]");
                    if (action.Value != null) { action.Value(); }
                    return true;
                }
            }

            Debug.Log("Popup: no button [" + label + "] on \"" + popup.title + "\"");
            return false;
        }

        /// <summary>
        /// Dismisses the dialog on top without pressing a button (the device's back key): closes
        /// it and runs its dismiss listeners. False when no dialog is open.
        /// </summary>
        public static bool Dismiss()
        {
            MNPopup popup = Current;
            if (popup == null) { return false; }

            open.Remove(popup);
            Debug.Log("Popup: dismissed \"" + popup.title + "\"");
            if (popup.dismissListener != null) { popup.dismissListener(); }
            return true;
        }

        public void AddAction(string title, MNPopupAction callback)
        {
            actions.Add(new KeyValuePair<string, MNPopupAction>(title, callback));
        }

        /// <summary>
        /// Called when the dialog is dismissed without a button.
        /// </summary>
        public void AddDismissListener(MNPopupAction callback)
        {
            dismissListener += callback;
        }

        public virtual void Show()
        {
            open.Add(this);
            Debug.Log("Popup: \"" + title + "\" \"" + message + "\" [" + string.Join("] [", Buttons) + "]");
        }
    }
}
