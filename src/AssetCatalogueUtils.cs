using UnityEngine;
using ZalviZo;

public static class AssetCatalogueUtils
{
	/// <summary>
	/// Tries the downloaded catalogue entry, then asset bundles, then Resources if allowed; da is
	/// non-null only when the catalogue texture loaded and its registration is kept, and errors at
	/// any step fall through to the next source.
	/// </summary>
	public static Texture2D GetTextureFromCatalogue(string textureID, bool fallBackToResources, out DownloadableAsset da)
	{
		Texture2D texture = null;
		if(!string.IsNullOrEmpty(textureID))
		{
			try
			{
				da = Singleton<AssetVersionCatalogue>.Instance.GetAssetFromName(textureID);

				if(da != null)
				{
					texture = da.RegisterLoadAsTexture();
					if(texture == null)
					{
						// Registration is undone when no texture came back, so the caller never
						// holds a registration without a texture.
						da.DeRegisterLoadAsTexture();
						da = null;
					}
				}
			}
			catch
			{
				da = null;
			}

			if(texture == null)
			{

				try
				{
					texture = Singleton<AssetVersionCatalogue>.Instance.LoadFromAssetBundles(textureID) as Texture2D;
				}
				catch
				{
				}
			}
			
			if(texture == null && fallBackToResources)
			{
				// Fallback to load from Resources.
				string resourcesPath = textureID;
				texture = Resources.Load(resourcesPath, typeof(Texture2D)) as Texture2D;
			}
		}
		else
		{
			da = null;
		}

		return texture;
	}

    public static bool UpdateSpriteWithLoadedTexture(Renderer spriteRenderer, string textureID, bool fallBackToResources, out DownloadableAsset da)
    {
        bool doesCharTextureExist = false;
        Texture2D charTexture = GetTextureFromCatalogue(textureID, fallBackToResources, out da);

        if (charTexture != null)
        {
            doesCharTextureExist = true;
            // The material getter gives the renderer its own copy, so the texture change does not touch
            // other renderers that share it.
            // Sets the tint to white, which also resets alpha to full; the DontModifyAlpha variant
            // leaves the tint alone.
            spriteRenderer.material.SetColor("_Tint", Color.white);
            spriteRenderer.material.mainTexture = charTexture;
        }
        return doesCharTextureExist;
    }

	
    public static bool UpdateSpriteWithLoadedTextureDontModifyAlpha(Renderer spriteRenderer, string textureID, bool fallBackToResources, out DownloadableAsset da)
    {
        bool doesCharTextureExist = false;
        Texture2D charTexture = GetTextureFromCatalogue(textureID, fallBackToResources, out da);
        
        if (charTexture != null)
        {
            doesCharTextureExist = true;
            spriteRenderer.material.mainTexture = charTexture;
        }
        return doesCharTextureExist;
    }
}
