/*
 * Draws an on-screen debug box showing the server mode and the asset catalogue's cached assets.
 * Those are split by whether a callback is registered for them, followed by the assets still
 * downloading and the frame rate from FpsDisplay. It draws only when forced from the inspector, or
 * once SaveData is initialised with ShowDebugGUI on.
 */
using UnityEngine;

/// <summary>
/// Displays asset version information in debug GUI
/// </summary>
public class AssetVersionDebugger : MonoBehaviour
{
    [SerializeField] private bool m_forceShowGUI;
	[SerializeField] private FpsDisplay m_fpsDisplay;
	[SerializeField] private AssetVersionCatalogue m_assetCatalogue;

	private void OnGUI()
	{
		// Initialised is checked first so SettingsModel is read only after SaveData has loaded;
		// m_forceShowGUI skips both checks.
		if (m_forceShowGUI || (ZalviZo.Singleton<SaveData>.Instance.Initialised &&
		    ZalviZo.Singleton<SaveData>.Instance.SettingsModel.ShowDebugGUI))
		{
			// Fixed area 200 wide starting 30 pixels down; anything past its 1024-pixel height is
			// cut off.
			GUILayout.BeginArea(new Rect(0, 30, 200, 1024));
			GUILayout.BeginVertical("box");
			string parse = ZalviZo.Singleton<BuildConfig>.Instance.GetCurrentBuildProfile()
				.m_useDevelopmentParseServer ? "Development" : "Production";
			GUILayout.Label("Parse: " + parse);
			GUILayout.Label("Active:");
			// Cached assets are walked twice so every registered (active) asset is listed before
			// any unregistered (passive) one, each line giving identifier, version and A/B tag.
			foreach (DownloadableAsset activeAsset in m_assetCatalogue.CachedAssets)
			{
				if (m_assetCatalogue.IsAssetCallbackRegestered(activeAsset.FileIdentifier))
				{
					GUILayout.Label(activeAsset.FileIdentifier + " " + activeAsset.FileVersion + " "+
					                activeAsset.AbTestTag );
				}
			}

			GUILayout.Label("Passive:");
			foreach (DownloadableAsset passiveAsset in m_assetCatalogue.CachedAssets)
			{
				if (!m_assetCatalogue.IsAssetCallbackRegestered(passiveAsset.FileIdentifier))
				{
					GUILayout.Label(passiveAsset.FileIdentifier + " " + passiveAsset.FileVersion + " "+
					                passiveAsset.AbTestTag );
				}
			}
			
			GUILayout.Label("Downloading:");
			foreach (DownloadableAsset downloadable in m_assetCatalogue.AssetsToDownload)
			{
				// Downloads show tag and status instead of a version, with a null status printed
				// as nothing.
				GUILayout.Label(downloadable.FileIdentifier + " " + downloadable.AbTestTag + " "+
				                    (downloadable.Status == null ? string.Empty : downloadable.Status));
			}
			
			GUILayout.Label(string.Format ("{0:F2} FPS", m_fpsDisplay.FPS));
			
			GUILayout.EndVertical();
			GUILayout.EndArea();

		}
	}
}
