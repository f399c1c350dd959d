/*
 * Progress-tab block of two stacked toggles for the saved UnlimitedDailyChallengePlays and
 * UnlockAllMultiplayerFeatures settings. Each is handled separately, so flipping one writes only
 * that flag.
 */
using UnityEngine;

public class DailyChallengeDebug : DebugPanelElement
{
    public override void DisplayGUI()
    {
        GUILayout.BeginVertical();

        bool val = GUILayout.Toggle(ZalviZo.Singleton<SaveData>.Instance.SettingsModel.UnlimitedDailyChallengePlays, 
            "Unlimited Daily Challenge Plays");

        // GUILayout.Toggle returns the current value on frames without a click, so the write and
        // the save happen only on the frame the user changes it.
        if (val != ZalviZo.Singleton<SaveData>.Instance.SettingsModel.UnlimitedDailyChallengePlays)
        {
            ZalviZo.Singleton<SaveData>.Instance.SettingsModel.UnlimitedDailyChallengePlays = val;
            ZalviZo.Singleton<DebugPanelMediator>.Instance.HandleDebugSettingsChanged();
        }

        bool val2 = GUILayout.Toggle(ZalviZo.Singleton<SaveData>.Instance.SettingsModel.UnlockAllMultiplayerFeatures,
            "Unlock All Multiplayer Features");
        if (val2 != ZalviZo.Singleton<SaveData>.Instance.SettingsModel.UnlockAllMultiplayerFeatures)
        {
            ZalviZo.Singleton<SaveData>.Instance.SettingsModel.UnlockAllMultiplayerFeatures = val2;
            ZalviZo.Singleton<DebugPanelMediator>.Instance.HandleDebugSettingsChanged();
        }

        GUILayout.EndVertical();
    }

    public override DebugPanel.DebugPanelTabs GetTab()
    {
        return DebugPanel.DebugPanelTabs.Progress;
    }
}
