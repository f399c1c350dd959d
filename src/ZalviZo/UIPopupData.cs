using System;
using UnityEngine;

namespace ZalviZo
{
    /// <summary>
    /// What a popup is shown with: the prefab it was made from and the callbacks for the steps of
    /// its life. Callers subclass it to hand a popup its own settings (the popup reads them back
    /// through UIPopUp.Data).
    /// </summary>
    public class UIPopupData
    {
        /// <summary>
        /// The prefab the popup was instantiated from. The manager fills it in, so a popup can show
        /// itself again with UIPopupManager.DisplayPopup(Data.Prefab, Data).
        /// </summary>
        public GameObject Prefab;

        /// <summary>Called once the popup exists and is set up, before it becomes active.</summary>
        public Action<UIPopUp> PopupStartCallback;

        /// <summary>Called when the popup has been on screen for a frame (its Start has run).</summary>
        public Action<UIPopUp> PopupShownCallback;

        /// <summary>Called when the popup is dismissed, before its object is destroyed.</summary>
        public Action<UIPopUp> PopupDismissedCallback;
    }
}
