/*
 * Settings-tab toggle for the saved LevelsCannotBeFailed flag.
 */
using UnityEngine;

public class LevelsCannotBeFailedToggle : DebugPanelElement
{
    public override DebugPanel.DebugPanelTabs GetTab()
    {
        return DebugPanel.DebugPanelTabs.Settings;
    }

    public override void DisplayGUI()
    {
        bool oldVal = ZalviZo.Singleton<SaveData>.Instance.SettingsModel.LevelsCannotBeFailed;
        // The toggle result is written back every frame even when unchanged; only a difference
        // from the value read before drawing triggers the notify and save.
        ZalviZo.Singleton<SaveData>.Instance.SettingsModel.LevelsCannotBeFailed =
            GUILayout.Toggle(oldVal, "Levels cannot be failed");

        if (oldVal != ZalviZo.Singleton<SaveData>.Instance.SettingsModel.LevelsCannotBeFailed)
        {
            ZalviZo.Singleton<DebugPanelMediator>.Instance.HandleDebugSettingsChanged();
        }
    }
}
