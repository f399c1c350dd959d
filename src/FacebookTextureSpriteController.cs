/*
 * Shows a Facebook profile picture on a tk2dSpriteFromTexture by asking the shared texture cache
 * for an image by id and size, then receiving it through the TextureImageReceiver callback. Each
 * new id or size first releases the previous registration, and destroying the object releases the
 * current one.
 */
using ZalviZo;
using PicnicRestClient;
using UnityEngine;

[RequireComponent( typeof( tk2dSpriteFromTexture ) )]
public class FacebookTextureSpriteController : MonoBehaviour, DownloadedTextureCache.TextureImageReceiver {

    [SerializeField] private tk2dSpriteFromTexture m_textureSprite;
    [SerializeField] private int m_textureSize = 256;

    private string m_facebookId;
    private Texture2D m_texture;

    public void SetUp( string facebookId ) {
        // The same id means the current request stands, so nothing is re-requested.
        if( m_facebookId != facebookId ) {
            //Cleanup last reference first
            UnregisterTexture();

            m_facebookId = facebookId;
            Singleton<DownloadedTextureCache>.Instance.RequestTexture( m_facebookId, m_textureSize, this );
        }
    }

    public void SetUp( string facebookId, int textureSize ) {
        if( m_facebookId != facebookId || m_textureSize != textureSize ) {
            //Cleanup last reference first
            UnregisterTexture();

            // UnregisterTexture has already run with the old id and size, which it needs to
            // deregister the right entry; overwriting these fields first would release the new key
            // instead.
            m_facebookId = facebookId;
            m_textureSize = textureSize;
            Singleton<DownloadedTextureCache>.Instance.RequestTexture( m_facebookId, m_textureSize, this );
        }
    }

    public void ReceiveTexture( bool success, string imageName, Texture2D texture ) {
        // A failed download leaves the sprite as it was, which after a change of id is the cleared
        // texture.
        if( success ) {
            m_texture = texture;

            if( m_textureSprite != null ) {
                m_textureSprite.texture = m_texture;
                m_textureSprite.ForceBuild();
            }
        }
    }

    public void UnregisterTexture() {
        if( m_facebookId != null ) {

            if( m_textureSprite != null ) {
                //Reassign something (null is fine) so there aren't any dangling references to the old texture
                m_textureSprite.texture = null;
                m_textureSprite.ForceBuild();
            }

            if( Singleton<DownloadedTextureCache>.Instance != null ) {
                Singleton<DownloadedTextureCache>.Instance.DeregisterTexture( m_facebookId, m_textureSize, this );
            }
        }
    }

    private void OnDestroy() {
        UnregisterTexture();
    }
}
