/*
 * Adds Progress-tab buttons that force the current level to be won or lost. They are shown only
 * while a round is running and its main part is not over.
 */
using UnityEngine;


public class WinLoseCurrentLevelButtons : DebugPanelElement
{
    public override DebugPanel.DebugPanelTabs GetTab()
    {
        return DebugPanel.DebugPanelTabs.Progress;
    }
    
    public override void DisplayGUI()
    {
        if (GameFlowCoordinator.Instance.IsRoundRunning() && !GameFlowCoordinator.Instance.IsMainPartOfRoundOver())
        {
            GUILayout.BeginHorizontal();
            bool winLevelPressed = GUILayout.Button("Win level");
            if (winLevelPressed)
            {
                // Win starts LevelWonCoroutine on the coordinator, not on this element, while Lose
                // is a plain call; either way the panel is hidden next.
                GameFlowCoordinator.Instance.StartCoroutine(GameFlowCoordinator.Instance.LevelWonCoroutine());
                DebugPanelMediator.Instance.HideDebugPanel();
            }

            bool loseLevelPressed = GUILayout.Button("Lose level");
            if (loseLevelPressed)
            {
                GameFlowCoordinator.Instance.LevelLost();
                DebugPanelMediator.Instance.HideDebugPanel();
            }
            GUILayout.EndHorizontal();
        }
    }
}
