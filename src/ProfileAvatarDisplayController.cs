/*
 * Shows another player's avatar on a mesh, using the "status" and "remoteModel" fields of their
 * ParseUser. A valid remote avatar index uses the matching preloaded texture directly. Otherwise,
 * if the player has a Facebook id, the picture is requested from DownloadedTextureCache and
 * arrives through ReceiveTexture. UnregisterTexture, also run on destroy, deregisters from the
 * cache only in the Facebook case, mirroring the branch Setup took.
 */
using UnityEngine;
using Parse;
using ZalviZo;

public class ProfileAvatarDisplayController : MonoBehaviour, DownloadedTextureCache.TextureImageReceiver
{
	[SerializeField]
	private MeshRenderer m_renderer;
	[SerializeField]
	private int m_textureSize;
	
	private Texture2D m_texture;
	private PlayerRemoteModel m_remoteModel;
	private PlayerStatusModel m_statusModel;
	
	public void Setup(ParseUser user)
	{	
		if (user.TryGetValue<PlayerStatusModel>("status", out m_statusModel) 
			&& m_statusModel != null
			&& user.TryGetValue<PlayerRemoteModel>("remoteModel", out m_remoteModel)
			&& m_remoteModel != null)
		{
			// try and get from global list
			if (m_remoteModel.PlayerAvatarIndex > -1
				&& m_remoteModel.PlayerAvatarIndex < Singleton<RemoteData>.Instance.AvatarTextures.Length)
			{
				ReceiveTexture(true, string.Empty, 
					Singleton<RemoteData>.Instance.AvatarTextures[m_remoteModel.PlayerAvatarIndex]);
			}
			else if (!string.IsNullOrEmpty(m_statusModel.FacebookId))
			{
				Singleton<DownloadedTextureCache>.Instance.RequestTexture(m_statusModel.FacebookId, 
					m_textureSize, this);
			}
		}
		else
		{
			DebugLog.LogError("[ProfileAvatarDisplayController] Setup - m_statusModel=" 
				+ m_statusModel + " m_remoteModel=" + m_remoteModel);
		}
	}
	
	public void ReceiveTexture(bool success, string imageName, Texture2D texture)
	{
		// A failed download is ignored, leaving the renderer's current texture in place.
		if (success)
		{
			m_texture = texture;
			
			if (m_renderer)
			{
				m_renderer.material.mainTexture = m_texture;
			}
		}
	}
	
	public void UnregisterTexture()
	{
		if (m_texture != null)
		{
			if (Singleton<DownloadedTextureCache>.Instance != null
				&& (m_remoteModel.PlayerAvatarIndex <= -1
					|| m_remoteModel.PlayerAvatarIndex >= Singleton<RemoteData>.Instance.AvatarTextures.Length))
			{
				Singleton<DownloadedTextureCache>.Instance.DeregisterTexture(m_statusModel.FacebookId, m_textureSize, this);
			}
			
			m_texture = null;
		}
	}
	
	private void OnDestroy()
	{
		UnregisterTexture();
	}
}
