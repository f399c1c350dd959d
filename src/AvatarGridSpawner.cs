/*
 * Builds the avatar selection grid: the first slot holds the player's Facebook profile picture,
 * followed by every texture in RemoteData's avatar list. Start requests the picture from
 * DownloadedTextureCache, and ReceiveTexture stores it, or a blank texture on failure. Setup is a
 * coroutine that waits for that field to be set. It then spawns one option per texture under the
 * parent, preselects the saved avatar, lays out the children and remeasures the scroll area.
 * UnregisterTexture releases the cache request using the same id and size that Start used.
 */
using UnityEngine;
using System;
using System.Collections;
using ZalviZo;
using System.Collections.Generic;


public class AvatarGridSpawner : MonoBehaviour, DownloadedTextureCache.TextureImageReceiver 
{
	[SerializeField]
	private GameObject m_avatarPrefab;
	[SerializeField]
	private tk2dUIScrollableArea m_scrollArea;
	[SerializeField]
	private Transform m_avatarInstanceParent;
	[SerializeField]
	private int m_textureSize;
	
	private string m_facebookId;
	private Texture2D m_facebookProfilePicture;
	
	private void Start()
	{		
		m_facebookId = Singleton<SaveData>.Instance.StatusModel.FacebookId;
		
		// The saved Facebook id is preferred, and the access token's user id is used only when the
		// saved one is null or empty.
		if(string.IsNullOrEmpty(m_facebookId))
		{
	 		m_facebookId = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
		}
		
		Singleton<DownloadedTextureCache>.Instance.RequestTexture(m_facebookId, m_textureSize, this);
	}
	
	public IEnumerator Setup(Action<ProfileAvatarOptionController> onClickHandler)
	{
		// wait until we know if we can load up facebook picture
		while (m_facebookProfilePicture == null)
		{
			yield return null;	
		}
		
		// load up our global list
		List<Texture2D> textures = new List<Texture2D>();
		textures.Add(m_facebookProfilePicture);
		textures.AddRange(Singleton<RemoteData>.Instance.AvatarTextures);
		
		for (int i = 0; i < textures.Count; ++i)
		{
			Texture2D texture = textures[i];
			
			GameObject avatarGameObject = (GameObject)SpawningHelpers.InstantiateUnderWithIdentityTransforms(m_avatarPrefab, m_avatarInstanceParent);
			ProfileAvatarOptionController avatarInstance = avatarGameObject.GetComponent<ProfileAvatarOptionController>();
			avatarInstance.Setup(texture, onClickHandler);
			
			// Slot 0 is the Facebook picture, so grid slot i maps to remote avatar index i - 1. A
			// saved index of -1 preselects the Facebook picture, and a saved index of 2 preselects
			// slot 3.
			if (i - 1 == Singleton<RemoteData>.Instance.Model.PlayerAvatarIndex)
			{
				onClickHandler(avatarInstance);	
			}
		}
		
		// Layout runs only after every child exists, so the measured content length covers the
		// whole grid.
		m_avatarInstanceParent.GetComponent<LayoutController>().RepositionChildren();
		m_scrollArea.ContentLength = m_scrollArea.MeasureContentLength();
	}
	
	public void ReceiveTexture(bool success, string imageName, Texture2D texture)
	{
		if (success)
		{
			m_facebookProfilePicture = texture;
		}
		else
		{
			// No picture to be had (no session, no network): its place in the grid stays blank, so the grid still builds.
			m_facebookProfilePicture = new Texture2D(m_textureSize, m_textureSize);
		}
	}
	
	public void UnregisterTexture()
	{
		if (m_facebookId != null
			&& Singleton<DownloadedTextureCache>.Instance != null)
		{
			Singleton<DownloadedTextureCache>.Instance.DeregisterTexture(m_facebookId, m_textureSize, this);
		}
	}
}
