/*
 * Adds a Settings-tab checkbox for SettingsModel.UnlockAllBoostsAndCombos. On the pass where a
 * click changes it, the checkbox stores the new value and then calls HandleDebugSettingsChanged.
 */
using UnityEngine;


public class UnlockAllBoostsAndCombosToggle : DebugPanelElement
{
    public override DebugPanel.DebugPanelTabs GetTab()
    {
        return DebugPanel.DebugPanelTabs.Settings;
    }
    
    public override void DisplayGUI()
    {
        bool unlockAllBoostsAndCombos = GUILayout.Toggle(SaveData.Instance.SettingsModel.UnlockAllBoostsAndCombos, "Unlock all boosts and combos");
        if (unlockAllBoostsAndCombos != SaveData.Instance.SettingsModel.UnlockAllBoostsAndCombos)
        {
            SaveData.Instance.SettingsModel.UnlockAllBoostsAndCombos = unlockAllBoostsAndCombos;
            DebugPanelMediator.Instance.HandleDebugSettingsChanged();
        }
    }
}
