/*
 * Debug-panel Settings toggle that shows the saved AlwaysShowTutorials flag. Only when the user
 * flips it does it write the new value and ask the mediator to notify listeners and save.
 */
using UnityEngine;

public class AlwaysShowTutorialsToggle : DebugPanelElement
{
    public override DebugPanel.DebugPanelTabs GetTab()
    {
        return DebugPanel.DebugPanelTabs.Settings;
    }

    public override void DisplayGUI()
    {
        bool val = GUILayout.Toggle(ZalviZo.Singleton<SaveData>.Instance.SettingsModel.AlwaysShowTutorials, "Always show tutorials");

        if (val != ZalviZo.Singleton<SaveData>.Instance.SettingsModel.AlwaysShowTutorials)
        {
            ZalviZo.Singleton<SaveData>.Instance.SettingsModel.AlwaysShowTutorials = val;
            ZalviZo.Singleton<DebugPanelMediator>.Instance.HandleDebugSettingsChanged();
        }
    }
}
