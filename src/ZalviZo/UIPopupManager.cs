using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZalviZo
{
    /// <summary>
    /// Shows popups one at a time. Each request names a popup prefab; the manager queues it, and
    /// when no popup is showing it instantiates the next one under the popup root, sets it up with
    /// its data and activates it. Dismissing the popup destroys its instance, and the next queued
    /// popup is shown on the following update.
    /// </summary>
    public class UIPopupManager : Singleton<UIPopupManager>
    {
        private class PopupRequest
        {
            public GameObject Prefab;
            public UIPopupData Data;
        }

        /// <summary>Where popup instances are parented; this object when unset.</summary>
        [SerializeField]
        private Transform m_popupRoot;

        private readonly List<PopupRequest> m_queue = new List<PopupRequest>();
        private UIPopUp m_activePopup;
        private bool m_shownPending;
        private int m_activatedFrame;
        private bool m_canDismissPopup = true;

        /// <summary>Raised once a popup has been on screen for a frame.</summary>
        public event Action<UIPopUp> PopupWasShown;

        /// <summary>Raised when a popup is dismissed, before its object is destroyed.</summary>
        public event Action<UIPopUp> PopupWasDismissed;

        /// <summary>The popup on screen, or null.</summary>
        public UIPopUp ActivePopup
        {
            get { return m_activePopup; }
        }

        /// <summary>True while a popup is on screen or waiting in the queue to be shown.</summary>
        public bool IsCurrentlyShowingPopup
        {
            get { return m_activePopup != null || m_queue.Count > 0; }
        }

        /// <summary>Queues the popup behind any already waiting; it shows at once when none is showing.</summary>
        public void DisplayPopup(GameObject popupPrefab, UIPopupData data = null)
        {
            m_queue.Add(new PopupRequest { Prefab = popupPrefab, Data = data });
            TryShowNextPopup();
        }

        /// <summary>
        /// Queues the popup ahead of any already waiting, so it is the next one shown, on the next
        /// update: a caller that dismisses the current popup after this does not dismiss this one.
        /// </summary>
        public void AddPopupToFrontOfQueue(GameObject popupPrefab, UIPopupData data = null)
        {
            m_queue.Insert(0, new PopupRequest { Prefab = popupPrefab, Data = data });
        }

        public void DismissCurrentPopup()
        {
            if (m_activePopup != null)
            {
                DismissPopup(m_activePopup);
            }
        }

        /// <summary>
        /// Called by UIPopUp.DismissPopup. The popup on screen runs its dismissal callbacks and is
        /// destroyed; any other popup (already dismissed, or not shown by the manager) is only
        /// destroyed.
        /// </summary>
        public void DismissPopup(UIPopUp popup)
        {
            if (popup == null)
            {
                return;
            }
            if (popup != m_activePopup)
            {
                Destroy(popup.gameObject);
                return;
            }

            m_activePopup = null;
            m_shownPending = false;

            popup.RaisePopupDismissed();
            UIPopupData data = popup.Data;
            if (data != null && data.PopupDismissedCallback != null)
            {
                data.PopupDismissedCallback(popup);
            }
            if (PopupWasDismissed != null)
            {
                PopupWasDismissed(popup);
            }
            Destroy(popup.gameObject);
        }

        /// <summary>
        /// Allows or forbids the player closing popups with their dismiss buttons (a tutorial
        /// forbids it while it runs). Code can still dismiss popups.
        /// </summary>
        public void CanDismissPopup(bool canDismiss)
        {
            m_canDismissPopup = canDismiss;
        }

        public bool GetCanDismissPopup()
        {
            return m_canDismissPopup;
        }

        private void Update()
        {
            if (m_activePopup == null)
            {
                // Also covers a popup whose object was destroyed without being dismissed.
                m_activePopup = null;
                m_shownPending = false;
                TryShowNextPopup();
            }
            else if (m_shownPending && Time.frameCount > m_activatedFrame)
            {
                // A frame after activation the popup's Start has run, so listeners it added there
                // hear that it is shown.
                m_shownPending = false;
                UIPopUp popup = m_activePopup;
                popup.RaisePopupShown();
                UIPopupData data = popup.Data;
                if (data.PopupShownCallback != null)
                {
                    data.PopupShownCallback(popup);
                }
                if (PopupWasShown != null)
                {
                    PopupWasShown(popup);
                }
            }
        }

        private void TryShowNextPopup()
        {
            while (m_activePopup == null && m_queue.Count > 0)
            {
                PopupRequest request = m_queue[0];
                m_queue.RemoveAt(0);
                if (request.Prefab == null)
                {
                    DebugLog.LogError("[UIPopupManager] A popup was requested without a prefab; it is skipped.");
                    continue;
                }
                ShowPopup(request.Prefab, request.Data ?? new UIPopupData());
            }
        }

        private void ShowPopup(GameObject prefab, UIPopupData data)
        {
            // The instance is made inactive, so that the popup's Awake and OnEnable run only once
            // its data is in place.
            bool prefabWasActive = prefab.activeSelf;
            prefab.SetActive(false);
            GameObject instance = Instantiate(prefab);
            prefab.SetActive(prefabWasActive);

            instance.transform.SetParent(m_popupRoot != null ? m_popupRoot : transform, false);

            UIPopUp popup = instance.GetComponent<UIPopUp>();
            if (popup == null)
            {
                DebugLog.LogWarning("[UIPopupManager] Popup prefab " + prefab.name + " has no UIPopUp; one is added.");
                popup = instance.AddComponent<UIPopUp>();
            }

            data.Prefab = prefab;
            m_activePopup = popup;
            m_shownPending = true;
            m_activatedFrame = Time.frameCount;

            popup.SetupPopup(data);
            if (data.PopupStartCallback != null)
            {
                data.PopupStartCallback(popup);
            }
            // A start callback may already have dismissed the popup.
            if (popup != null && popup == m_activePopup)
            {
                instance.SetActive(true);
            }
        }
    }
}
