/*
 * Shows a purchased pack's icon on m_iconSprite. If loading IconTextureID returns false, it tries
 * FallbackIconTextureID. The asset kept in m_loadedTexture is deregistered on destroy.
 */
using UnityEngine;

public class ItemPurchasedPopup : MonoBehaviour
{
	[SerializeField]
	private Renderer m_iconSprite;

	private DownloadableAsset m_loadedTexture;

	public void SetUp(ShopItemPack itemPurchased)
	{
		if (!AssetCatalogueUtils.UpdateSpriteWithLoadedTexture(m_iconSprite, itemPurchased.IconTextureID, true, out m_loadedTexture))
		{
			AssetCatalogueUtils.UpdateSpriteWithLoadedTexture(m_iconSprite, itemPurchased.FallbackIconTextureID, true, out m_loadedTexture);
		}
	}

	private void OnDestroy()
	{
		if (m_loadedTexture != null)
		{
			m_loadedTexture.DeRegisterLoadAsTexture();
		}
	}
}
