/*
 * Shows a downloaded Facebook picture on a MeshRenderer's material. It requests the texture from
 * the shared DownloadedTextureCache and is the receiver that the cache calls back. Changing the id
 * or the size first deregisters the previous request, and destruction deregisters as well.
 */
using ZalviZo;
using UnityEngine;

public class FacebookTextureQuadController : MonoBehaviour, DownloadedTextureCache.TextureImageReceiver
{
    private string m_facebookId;
    private Texture2D m_texture;

    [SerializeField]
    private MeshRenderer m_renderer;

	[SerializeField]
	private int m_textureSize = 256;

    /// <summary>
    /// Re-requests only when the id changes, keeping the current m_textureSize.
    /// </summary>
    public void SetUp(string facebookId)
    {
        if (m_facebookId != facebookId)
        {
            // Must run before the fields are overwritten, because deregistration uses the old id
            // and size.
            UnregisterTexture();

            m_facebookId = facebookId;
            DownloadedTextureCache.Instance.RequestTexture(m_facebookId, m_textureSize, this);
        }
    }

    public void SetUp(string facebookId, int textureSize)
    {
        if (m_facebookId != facebookId || m_textureSize != textureSize)
        {
            UnregisterTexture();

            m_facebookId = facebookId;
            m_textureSize = textureSize;
            DownloadedTextureCache.Instance.RequestTexture(m_facebookId, m_textureSize, this);
        }
    }

    /// <summary>
    /// A failed download leaves whatever texture the material already had.
    /// </summary>
    public void ReceiveTexture(bool success, string imageName, Texture2D texture)
    {
        if (success)
        {
            m_texture = texture;
            m_renderer.material.mainTexture = m_texture;
        }
    }

    public void UnregisterTexture()
    {
        // A null id means nothing was requested yet. The cache instance is also checked, because
        // OnDestroy can call this when the instance is null.
        if (m_facebookId != null && DownloadedTextureCache.Instance != null)
        {
            DownloadedTextureCache.Instance.DeregisterTexture(m_facebookId, m_textureSize, this);
        }
    }

    private void OnDestroy()
    {
        UnregisterTexture();
    }
}
