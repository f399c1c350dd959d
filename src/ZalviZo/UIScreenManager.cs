using System;
using UnityEngine;

namespace ZalviZo
{
    /// <summary>
    /// Switches between the menu screens: the one shown is active and every other is inactive.
    /// Screens are found by the names of their objects.
    /// </summary>
    public class UIScreenManager : Singleton<UIScreenManager>
    {
        /// <summary>The screens to switch between; when none are set, those under this object.</summary>
        [SerializeField]
        private UIScreen[] m_screens;

        /// <summary>The screen shown when the manager wakes; when unset, the first screen that is active.</summary>
        [SerializeField]
        private string m_firstScreenName;

        private UIScreen m_activeScreen;
        private string m_previousScreen;

        /// <summary>Raised after a screen has been shown, with that screen.</summary>
        public event Action<UIScreen> OnScreenShown;

        /// <summary>The screen shown now, or null before any is.</summary>
        public UIScreen ActiveScreen
        {
            get { return m_activeScreen; }
        }

        /// <summary>The name of the screen shown before the active one, or null.</summary>
        public string PreviousScreen
        {
            get { return m_previousScreen; }
        }

        private void Awake()
        {
            if (m_screens == null || m_screens.Length == 0)
            {
                m_screens = GetComponentsInChildren<UIScreen>(true);
            }

            UIScreen firstScreen = FindScreen(m_firstScreenName);
            if (firstScreen == null)
            {
                foreach (UIScreen screen in m_screens)
                {
                    if (screen != null && screen.gameObject.activeSelf)
                    {
                        firstScreen = screen;
                        break;
                    }
                }
            }
            foreach (UIScreen screen in m_screens)
            {
                if (screen != null && screen != firstScreen)
                {
                    screen.gameObject.SetActive(false);
                }
            }
            if (firstScreen != null)
            {
                ShowScreen(firstScreen.name);
            }
        }

        /// <summary>
        /// Hides the active screen and shows the named one. Showing the screen that is already
        /// active shows it again (its HandleShown runs and OnScreenShown is raised) without
        /// changing PreviousScreen.
        /// </summary>
        public void ShowScreen(string screenName)
        {
            UIScreen screen = FindScreen(screenName);
            if (screen == null)
            {
                DebugLog.LogError("[UIScreenManager] There is no screen named " + screenName);
                return;
            }

            if (screen != m_activeScreen)
            {
                if (m_activeScreen != null)
                {
                    m_previousScreen = m_activeScreen.name;
                    m_activeScreen.gameObject.SetActive(false);
                }
                m_activeScreen = screen;
            }
            screen.gameObject.SetActive(true);

            screen.HandleShown();
            if (OnScreenShown != null)
            {
                OnScreenShown(screen);
            }
        }

        private UIScreen FindScreen(string screenName)
        {
            if (string.IsNullOrEmpty(screenName))
            {
                return null;
            }
            foreach (UIScreen screen in m_screens)
            {
                if (screen != null && screen.name == screenName)
                {
                    return screen;
                }
            }
            return null;
        }
    }
}
