/*
 * Progress-tab button that asks SaveData to delete local data. In the completion callback, not
 * straight away, it notifies, saves and hides the panel.
 */
using UnityEngine;

public class DeleteLocalDataButton : DebugPanelElement
{
    public override DebugPanel.DebugPanelTabs GetTab()
    {
        return DebugPanel.DebugPanelTabs.Progress;
    }

    public override void DisplayGUI()
    {
        if (GUILayout.Button("Delete Local Data"))
        {
            ZalviZo.Singleton<SaveData>.Instance.DeleteLocalData(() =>
            {
                ZalviZo.Singleton<DebugPanelMediator>.Instance.HandleDebugSettingsChanged();
                ZalviZo.Singleton<DebugPanelMediator>.Instance.HideDebugPanel();
            });
        }
    }
}
