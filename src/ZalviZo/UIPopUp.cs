using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZalviZo
{
    /// <summary>
    /// Base of every popup: the component on a popup prefab's root that UIPopupManager shows and
    /// dismisses. Scripts on the popup reach it to read the data it was shown with, to close it
    /// and to lock its buttons while they wait on something.
    /// </summary>
    public class UIPopUp : MonoBehaviour
    {
        /// <summary>
        /// Buttons that simply close the popup (a close cross, the background). They do nothing
        /// while the manager forbids dismissal, e.g. during a menu tutorial.
        /// </summary>
        [SerializeField]
        private tk2dUIItem[] m_dismissButtons;

        private UIPopupData m_data;

        /// <summary>The colliders LockInput switched off, so unlocking turns back on only those.</summary>
        private readonly List<Collider> m_lockedColliders = new List<Collider>();

        /// <summary>Raised when the popup has been on screen for a frame.</summary>
        public event Action<UIPopUp> OnPopupShown;

        /// <summary>Raised when the popup is dismissed, before its object is destroyed.</summary>
        public event Action<UIPopUp> OnPopupDismissed;

        /// <summary>The data the popup was shown with; never null once the manager has set it up.</summary>
        public UIPopupData Data
        {
            get { return m_data; }
        }

        /// <summary>
        /// Called once by the manager on the new, still inactive instance. Subclasses read their
        /// own data type here, after calling the base.
        /// </summary>
        public virtual void SetupPopup(UIPopupData data)
        {
            m_data = data;
            if (m_dismissButtons != null)
            {
                foreach (tk2dUIItem button in m_dismissButtons)
                {
                    button.OnClick += HandleDismissButtonClicked;
                }
            }
        }

        public void DismissPopup()
        {
            if (UIPopupManager.Instance != null)
            {
                UIPopupManager.Instance.DismissPopup(this);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Locking switches off every enabled collider under the popup, so none of its buttons can
        /// be pressed; unlocking switches the same colliders back on.
        /// </summary>
        public void LockInput(bool locked)
        {
            if (locked)
            {
                foreach (Collider c in GetComponentsInChildren<Collider>(true))
                {
                    if (c.enabled && !m_lockedColliders.Contains(c))
                    {
                        m_lockedColliders.Add(c);
                        SetColliderEnabled(c, false);
                    }
                }
            }
            else
            {
                foreach (Collider c in m_lockedColliders)
                {
                    if (c != null)
                    {
                        SetColliderEnabled(c, true);
                    }
                }
                m_lockedColliders.Clear();
            }
        }

        internal void RaisePopupShown()
        {
            if (OnPopupShown != null)
            {
                OnPopupShown(this);
            }
        }

        internal void RaisePopupDismissed()
        {
            if (OnPopupDismissed != null)
            {
                OnPopupDismissed(this);
            }
        }

        private void HandleDismissButtonClicked()
        {
            if (UIPopupManager.Instance == null || UIPopupManager.Instance.GetCanDismissPopup())
            {
                DismissPopup();
            }
        }

        private static void SetColliderEnabled(Collider c, bool colliderEnabled)
        {
            InputLayerInterface inputLayer = InputLayerInterface.Instance;
            if (inputLayer == null)
            {
                c.enabled = colliderEnabled;
            }
            else if (colliderEnabled)
            {
                inputLayer.EnableCollider(c);
            }
            else
            {
                inputLayer.DisableCollider(c);
            }
        }
    }
}
