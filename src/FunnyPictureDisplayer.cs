/*
 * Loads the catalogue asset named "FunnyPicture" into a texture and shows it on the renderer at a
 * fixed square size. It does this on every enable.
 */
using System;
using UnityEngine;

public class FunnyPictureDisplayer : MonoBehaviour {

	[SerializeField]
	private Renderer m_funnyPictureRenderer;
	private Texture2D m_funnyTexture;
	private DownloadableAsset m_funnyPictureAsset;

	[SerializeField]
	private float m_imageSize = 550.0f;

	public void RefreshFunnyPicture()
	{
		m_funnyPictureAsset = ZalviZo.Singleton<AssetVersionCatalogue>.Instance.GetAssetFromName("FunnyPicture");
		if(m_funnyPictureAsset != null)
		{
			if(m_funnyTexture == null)
			{
				// The 4x4 size is only a starting size, since LoadImage resizes the texture to the
				// decoded image. The same texture is reused across refreshes and destroyed in
				// OnDestroy.
				m_funnyTexture = new Texture2D(4, 4);
			}

			byte[] bytes = m_funnyPictureAsset.GetBytes();
			if(bytes != null)
			{
				m_funnyTexture.LoadImage(bytes);
				m_funnyTexture.Compress(true);

				// Each refresh copies the renderer's material, tints it white and assigns the copy
				// as the shared material, so the new texture goes on that copy.
				Material funPictureMaterial= (Material) Instantiate(m_funnyPictureRenderer.material);
				funPictureMaterial.SetColor("_Tint", Color.white);
				funPictureMaterial.mainTexture = m_funnyTexture;
				m_funnyPictureRenderer.sharedMaterial = funPictureMaterial;
				// The image is shown as a square m_imageSize by m_imageSize, whatever the image's
				// aspect ratio.
				m_funnyPictureRenderer.transform.localScale = new Vector3(m_imageSize, m_imageSize, 1.0f);
			}
		}
	}

	void OnEnable()
	{
		RefreshFunnyPicture();
	}

	void OnDestroy()
	{
		if(m_funnyTexture != null)
		{
			UnityEngine.Object.Destroy(m_funnyTexture);
			m_funnyTexture = null;
		}
	}
}
