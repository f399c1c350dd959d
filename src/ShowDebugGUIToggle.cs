/*
 * Adds a Settings-tab checkbox for SettingsModel.ShowDebugGUI; the value is written and
 * DebugPanelMediator is told only on the pass where a click changed it.
 */
using UnityEngine;


public class ShowDebugGUIToggle : DebugPanelElement
{
    public override DebugPanel.DebugPanelTabs GetTab()
    {
        return DebugPanel.DebugPanelTabs.Settings;
    }
    
    public override void DisplayGUI()
    {
        bool showDebugGUI = GUILayout.Toggle(SaveData.Instance.SettingsModel.ShowDebugGUI, "Show debug GUI");
        if (showDebugGUI != SaveData.Instance.SettingsModel.ShowDebugGUI)
        {
            SaveData.Instance.SettingsModel.ShowDebugGUI = showDebugGUI;
            DebugPanelMediator.Instance.HandleDebugSettingsChanged();
        }
    }
}
