/*
 * Replaces the main texture of each configured material with a texture from the asset catalogue.
 * It refreshes on wake, on every catalogue data event and when the app resumes, and keeps the
 * asset behind each applied texture so it can be released later.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MaterialTextureReplacement : MonoBehaviour
{
    [Serializable]
    public class MaterialReference
    {
        public string Identifier;
        public Material Mat;
    }

    [SerializeField] private List<MaterialReference> m_materialRefs;
    /// <summary>
    /// Maps each identifier to the asset whose texture is currently applied.
    /// </summary>
    private Dictionary<string, DownloadableAsset> m_downloadedAssetTextureMap;

    private void Awake()
    {
        // Created before subscribing and calling Refresh, because Refresh reads it.
        m_downloadedAssetTextureMap = new Dictionary<string, DownloadableAsset>();
        ZalviZo.Singleton<AssetVersionCatalogue>.Instance.OnAnyNewData += Refresh;
        Refresh();
    }

    private void OnDestroy()
    {
        if (ZalviZo.Singleton<AssetVersionCatalogue>.Instance != null)
        {
            ZalviZo.Singleton<AssetVersionCatalogue>.Instance.OnAnyNewData -= Refresh;
        }
    }

    private void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        foreach(MaterialReference matRef in m_materialRefs)
        {
            DownloadableAsset asset = null;

            // try to get the latest version from the Catalogue
            Texture2D t = AssetCatalogueUtils.GetTextureFromCatalogue(matRef.Identifier, true, out asset);

            // With no texture, the material keeps its current texture and the tracked asset stays
            // registered.
            if(t != null)
            {
                matRef.Mat.mainTexture = t;

                DownloadableAsset oldAsset = null;
                // Releases the previously tracked asset even when the new asset is the same one.
                if(m_downloadedAssetTextureMap.TryGetValue(matRef.Identifier, out oldAsset))
                {
                    oldAsset.DeRegisterLoadAsTexture();
                    m_downloadedAssetTextureMap.Remove(matRef.Identifier);
                }

                if(asset != null)
                {
                    m_downloadedAssetTextureMap.Add(matRef.Identifier, asset);
                }
            }
        }
    }
}
