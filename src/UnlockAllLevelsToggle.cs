/*
 * Adds a Progress-tab checkbox for SettingsModel.UnlockAllLevels, storing the new value and
 * notifying DebugPanelMediator only when a click has changed it.
 */
using UnityEngine;


public class UnlockAllLevelsToggle : DebugPanelElement
{
    public override DebugPanel.DebugPanelTabs GetTab()
    {
        return DebugPanel.DebugPanelTabs.Progress;
    }
    
    public override void DisplayGUI()
    {
        bool unlockAllLevels = GUILayout.Toggle(SaveData.Instance.SettingsModel.UnlockAllLevels, "Unlock all levels");
        if (unlockAllLevels != SaveData.Instance.SettingsModel.UnlockAllLevels)
        {
            SaveData.Instance.SettingsModel.UnlockAllLevels = unlockAllLevels;
            DebugPanelMediator.Instance.HandleDebugSettingsChanged();
        }
    }
}
