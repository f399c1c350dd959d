/*
 * Progress-tab pair of buttons, shown only between rounds, that move saved progress in the
 * session's current level set by one level. +1 completes the next level still to do, and -1 clears
 * progress on the level just before it; each press then notifies and saves.
 */
using UnityEngine;

public class GoForwardOrBackOneLevelButtons : DebugPanelElement
{
    public override DebugPanel.DebugPanelTabs GetTab()
    {
        return DebugPanel.DebugPanelTabs.Progress;
    }

    public override void DisplayGUI()
    {
        bool isRoundRunning = ZalviZo.Singleton<GameFlowCoordinator>.Instance.IsRoundRunning();
        if (!isRoundRunning)
        {
            string selectedLevelSet = ZalviZo.Singleton<SessionData>.Instance.GetCurrentAreaSessionData().
                GetCurrentLevelSet();

            GUILayout.BeginHorizontal();
            if (GUILayout.Button("+1 level"))
            {
                // With the next level to complete at 7, +1 completes level 7 while -1 clears level
                // 6.
                int nextLevelToComplete = ZalviZo.Singleton<SaveData>.Instance.ProgressModel.
                    GetNextLevelToComplete(selectedLevelSet);
                LevelReference levelReference = new LevelReference(selectedLevelSet, nextLevelToComplete);
                ZalviZo.Singleton<SaveData>.Instance.ProgressModel.LevelCompleted(levelReference, 1000000, 3);
                ZalviZo.Singleton<DebugPanelMediator>.Instance.HandleDebugSettingsChanged();
            }

            if (GUILayout.Button("-1 level"))
            {
                int nextLevelToComplete = ZalviZo.Singleton<SaveData>.Instance.ProgressModel.
                                              GetNextLevelToComplete(selectedLevelSet) - 1;
                LevelReference levelReference = new LevelReference(selectedLevelSet, nextLevelToComplete);
                ZalviZo.Singleton<SaveData>.Instance.ProgressModel.DebugClearProgressForLevel(levelReference);
                ZalviZo.Singleton<DebugPanelMediator>.Instance.HandleDebugSettingsChanged();
            }
            GUILayout.EndHorizontal();
        }
    }
}
