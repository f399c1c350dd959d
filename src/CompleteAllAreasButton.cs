/*
 * Progress-tab button that marks every level of every area as completed with the same fixed
 * values, using the area data for the null level set. It then notifies, saves and closes the debug
 * panel.
 */
using UnityEngine;

public class CompleteAllAreasButton : DebugPanelElement
{
    public override DebugPanel.DebugPanelTabs GetTab()
    {
        return DebugPanel.DebugPanelTabs.Progress;
    }

    public override void DisplayGUI()
    {
        if (GUILayout.Button("Complete all areas"))
        {
            AllAreaData allAreaData = ZalviZo.Singleton<AreaDataManager>.Instance.GetAllAreaData(null);
            for (int i = 0; i < allAreaData.GetNumAreas(); i++)
            {
                AreaDefinition areaDefinition = allAreaData.GetArea(i);
                int startLevelIndex = allAreaData.GetStartLevelIndexForAreaDefinition(areaDefinition);

                for (int j = 0; j < areaDefinition.GetNumLevels(); j++)
                {
                    // Levels are addressed by global index: an area whose start index is 20 with
                    // 15 levels records levels 20 to 34, all under the null level set.
                    LevelReference levelReference = new LevelReference(null, startLevelIndex + j);
                    ZalviZo.Singleton<SaveData>.Instance.ProgressModel.LevelCompleted(levelReference, 10000000, 3);
                }
            }

            ZalviZo.Singleton<DebugPanelMediator>.Instance.HandleDebugSettingsChanged();
            ZalviZo.Singleton<DebugPanelMediator>.Instance.HideDebugPanel();
        }
    }
}
