/*
 * Progress-tab button, offered only between rounds, that completes every level of the area
 * selected in the current session. It reads the session's current level set and uses it both to
 * fetch area data and to build each level reference, then notifies, saves and hides the panel.
 */
using UnityEngine;

public class CompleteCurrentAreaButton : DebugPanelElement
{
    public override DebugPanel.DebugPanelTabs GetTab()
    {
        return DebugPanel.DebugPanelTabs.Progress;
    }

    public override void DisplayGUI()
    {
        bool isRoundRunning = ZalviZo.Singleton<GameFlowCoordinator>.Instance.IsRoundRunning();
        // The round check comes first, so during a round the button is not drawn and cannot be
        // pressed.
        if (!isRoundRunning && GUILayout.Button("Complete current area"))
        {
            string levelSet = ZalviZo.Singleton<SessionData>.Instance.GetCurrentAreaSessionData().
                GetCurrentLevelSet();
            AllAreaData allAreaData = ZalviZo.Singleton<AreaDataManager>.Instance.
                GetAllAreaData(levelSet);
            AreaDefinition areaDefinition = ZalviZo.Singleton<SessionData>.Instance.GetCurrentAreaSessionData().
                GetCurrentlySelectedAreaDefinition();
            // The start index is looked up in the current level set's area data, and level i of
            // the area becomes startLevelIndex + i within that set.
            int startLevelIndex = allAreaData.GetStartLevelIndexForAreaDefinition(areaDefinition);

            for (int i = 0; i < areaDefinition.GetNumLevels(); i++)
            {
                LevelReference levelReference = new LevelReference(levelSet, startLevelIndex + i);
                ZalviZo.Singleton<SaveData>.Instance.ProgressModel.LevelCompleted(levelReference, 10000000, 3);
            }
            
            ZalviZo.Singleton<DebugPanelMediator>.Instance.HandleDebugSettingsChanged();
            ZalviZo.Singleton<DebugPanelMediator>.Instance.HideDebugPanel();
        }
    }
}
