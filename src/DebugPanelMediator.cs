/*
 * Hub for the in-game debug panel. It decides whether debugging is available, draws a DEBUG button
 * while the panel is closed, and opens or closes the panel together with a tint and the tk2d UI
 * cameras. On Start it builds one callback list per tab and registers each element's DisplayGUI
 * under its tab, and GetDisplayCallbacks hands those lists out. Elements call
 * HandleDebugSettingsChanged after changing state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DebugPanelMediator : ZalviZo.Singleton<DebugPanelMediator>
{
    // inspector
    [SerializeField] private DebugPanel m_debugPanel;
    [SerializeField] private GameObject m_tint;

    [SerializeField]
    private Dictionary<DebugPanel.DebugPanelTabs, List<Action>> m_callbacksByTabs;

    [SerializeField]
    private List<DebugPanelElement> m_debugPanelElements;

    public Action OnDebugSettingsChanged;

    // internal
    private bool m_enabled;

    private bool m_isShowingPanel;

    [SerializeField] private ConsoleWindow m_consoleWindow;

    private Vector2 m_buttonSize = new Vector2(100, 50);

	private bool m_invisibleDebugButtons = false;
	private bool m_hasCheckedLogin;

	public bool InvisibleDebugButtons
	{
		get { return m_invisibleDebugButtons; }
		set { m_invisibleDebugButtons = value; }
	}

    private void Start()
    {
        // Availability starts from the build config; OnGUI can later switch it on for a listed
        // Facebook user, but nothing here switches it off.
        m_enabled = ZalviZo.Singleton<BuildConfig>.Instance.GetIsDebugEnabled();

        m_debugPanel.enabled = false;
        m_isShowingPanel = false;
        m_tint.SetActive(false);

        // One empty list per enum value exists before any Register call, so every tab lookup finds
        // a list; Register, DeRegister and GetDisplayCallbacks depend on Start having run.
        m_callbacksByTabs = new Dictionary<DebugPanel.DebugPanelTabs, List<Action>>();
        foreach (DebugPanel.DebugPanelTabs tab in Enum.GetValues(typeof(DebugPanel.DebugPanelTabs)))
        {
            m_callbacksByTabs.Add(tab, new List<Action>());
        }

        foreach (var displayElement in m_debugPanelElements)
        {
            Register(displayElement.DisplayGUI, displayElement.GetTab());
        }
    }

    private void OnGUI()
    {
	    // The Facebook check runs at most once: after the first frame with a logged-in user,
	    // m_hasCheckedLogin stays true whether or not the ID matched DebugData.SuperFacebookIds.
	    if (!m_enabled && Facebook.Unity.FB.IsLoggedIn && !m_hasCheckedLogin)
	    {
		    if (Array.Exists(DebugData.SuperFacebookIds,
		        identifier => identifier == Facebook.Unity.AccessToken.CurrentAccessToken.UserId))
		    {
			    m_enabled = true;
		    }

		    m_hasCheckedLogin = true;
	    }

        if (!m_isShowingPanel && m_enabled)
        {
            GUILayout.BeginArea(new Rect(Screen.width * 0.3f, Screen.height - m_buttonSize.y, m_buttonSize.x, m_buttonSize.y));

            // If we should display the debug buttons but they should be invisible, temporary change the GUIcolor to be transparent
            if (m_invisibleDebugButtons)
            {
                SetGUIColorTransparent(true);
            }

            // Debug button shows
            if (GUILayout.Button("DEBUG", GUILayout.Width(m_buttonSize.x), GUILayout.Height(m_buttonSize.y)))
            {
                ShowDebugPanel();
            }

            GUILayout.EndArea();

            // change back to default GUI colour
            if (m_invisibleDebugButtons)
            {
                SetGUIColorTransparent(false);
            }
        }
	}

    public void ShowDebugPanel()
    {
        // Every tk2dUICamera found is switched off while the panel is open; HideDebugPanel
        // switches every one found back on, including any that were off before.
        tk2dUICamera[] cameras = FindObjectsOfType<tk2dUICamera>();
        foreach (tk2dUICamera cam in cameras)
        {
            cam.enabled = false;
        }

        m_debugPanel.enabled = true;
        m_isShowingPanel = true;
        m_tint.SetActive(true);
    }

    public void HideDebugPanel()
    {
        tk2dUICamera[] cameras = FindObjectsOfType<tk2dUICamera>();
        foreach (tk2dUICamera cam in cameras)
        {
            cam.enabled = true;
        }

        m_debugPanel.enabled = false;
        m_isShowingPanel = false;
        m_tint.SetActive(false);
    }

    public void HandleDebugSettingsChanged()
    {
        // Listeners are told first, then the models are saved with a server sync, so each reported
        // change also triggers a save.
        if (OnDebugSettingsChanged != null)
        {
            OnDebugSettingsChanged();
        }

        ZalviZo.Singleton<SaveData>.Instance.SaveModels(SaveData.SaveType.SyncUpToServer, true, null);
    }

    public void Register(Action callback, DebugPanel.DebugPanelTabs tab)
    {
        // Duplicate delegates are skipped, so a callback registered twice for one tab appears once
        // in its list.
        if (!m_callbacksByTabs[tab].Contains(callback))
        {
            m_callbacksByTabs[tab].Add(callback);
        }
    }

    public void DeRegister(Action callback, DebugPanel.DebugPanelTabs tab)
    {
        if (m_callbacksByTabs[tab].Contains(callback))
        {
            m_callbacksByTabs[tab].Remove(callback);
        }
    }

    public List<Action> GetDisplayCallbacks(DebugPanel.DebugPanelTabs tab)
    {
        // Returns the stored list itself, so callers see later Register and DeRegister changes.
        return m_callbacksByTabs[tab];
    }

    // Setting the GUI colour to 100% transparent prevents any text/graphic effects from being applied
    // Since we still want the panels to function, we will set it back to the visible colour almost immediately after they are drawn
    private void SetGUIColorTransparent(bool transparent)
    {
        float alphaValue = 1;
        if (transparent)
        {
            alphaValue = 0;
        }

        // Only alpha changes, and turning transparency off sets it to 1 rather than to the alpha
        // held before.
        GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alphaValue);
    }

    public void SetDebugButtonsInvisible(bool invisible)
    {
        m_invisibleDebugButtons = invisible;
        m_consoleWindow.SetDebugButtonsInvisible(invisible);
    }
}
