/*
 * Puts a downloaded texture on the background renderer when the object is enabled, and releases
 * that texture when it is disabled.
 */
using UnityEngine;

public class BackgroundSelection : MonoBehaviour {

	[SerializeField]
	private Renderer m_backgroundRenderer;
	[SerializeField]
	private string m_fallbackName;
	
	private DownloadableAsset m_downloadedTexture;

	void OnEnable()
	{
		string textureName = ZalviZo.Singleton<SessionData>.Instance.GetCurrentAreaSessionData().GetCurrentlySelectedAreaDefinition().GetSceneName();
		// The selected area's scene name is tried first as the texture name. If no texture loads
		// under it, the configured fallback name is used instead.
		bool success = AssetCatalogueUtils.UpdateSpriteWithLoadedTexture(m_backgroundRenderer, textureName, true, out m_downloadedTexture);
		if (!success)
		{
			// falback if we didn't get a versioned one
			success = AssetCatalogueUtils.UpdateSpriteWithLoadedTexture(m_backgroundRenderer, m_fallbackName, true, out m_downloadedTexture);
		}
	}

	void OnDisable()
	{
		// Cleanup any downloaded assets
		if(m_downloadedTexture != null)
		{
			m_downloadedTexture.DeRegisterLoadAsTexture();
			m_downloadedTexture = null;
		}
	}
}
