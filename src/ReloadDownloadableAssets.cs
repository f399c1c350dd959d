/*
 * Adds a Settings-tab row with a button that reloads the cached downloaded assets and a checkbox
 * for EnableRefreshGesture. That setting is what lets ReloadDownloadableAssetGesture react to
 * taps.
 */
using UnityEngine;

public class ReloadDownloadableAssets : DebugPanelElement
{
    public override DebugPanel.DebugPanelTabs GetTab()
    {
        return DebugPanel.DebugPanelTabs.Settings;
    }
    
    public override void DisplayGUI()
    {
		GUILayout.BeginHorizontal ();
        bool reloadDownloadableAssets = GUILayout.Button("Reload All Downloaded Assets");
        if (reloadDownloadableAssets)
        {
            AssetVersionCatalogue.Instance.DebugReloadCurrentCachedAssets();
        }

		bool refreshGestureChanged = SaveData.Instance.SettingsModel.EnableRefreshGesture;
		bool refreshGestureState = GUILayout.Toggle (refreshGestureChanged, "Enable Refresh Gesture");
		// The value is written back on every pass, changed or not; only a real change notifies the
		// mediator.
		SaveData.Instance.SettingsModel.EnableRefreshGesture = refreshGestureState;
		if (refreshGestureState != refreshGestureChanged) {
			DebugPanelMediator.Instance.HandleDebugSettingsChanged();
		}
		GUILayout.EndHorizontal ();
    }
}
