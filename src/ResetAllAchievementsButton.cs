/*
 * Adds a Settings-tab button, shown only once SaveData is initialised, that resets all
 * achievements in AchievementsModel and then closes the debug panel.
 */
using UnityEngine;


public class ResetAllAchievementsButton : DebugPanelElement
{
    public override DebugPanel.DebugPanelTabs GetTab()
    {
        return DebugPanel.DebugPanelTabs.Settings;
    }
    
    public override void DisplayGUI()
    {
        if (SaveData.Instance.Initialised)
        {
            bool resetPressed = GUILayout.Button("Reset all achievements");
            if (resetPressed)
            {
                SaveData.Instance.AchievementsModel.ResetAllAchievements();
                DebugPanelMediator.Instance.HideDebugPanel();
            }
        }
    }
}
