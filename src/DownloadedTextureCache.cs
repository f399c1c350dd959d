using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZalviZo;

/// <summary>
/// Downloads players' Facebook profile pictures once per id and size and shares each texture
/// among everything showing it. A texture is kept while at least one receiver is registered for it
/// and destroyed when the last one deregisters. A failed download is not kept, so a later request
/// tries again.
/// </summary>
public class DownloadedTextureCache : Singleton<DownloadedTextureCache>
{
	/// <summary>
	/// Something that shows a downloaded picture. imageName is the id the picture was asked for.
	/// </summary>
	public interface TextureImageReceiver
	{
		void ReceiveTexture(bool success, string imageName, Texture2D texture);
	}

	private class CachedTexture
	{
		public string m_imageName;
		public int m_size;
		public Texture2D m_texture;
		public bool m_isDownloading;
		public List<TextureImageReceiver> m_receivers = new List<TextureImageReceiver>();
	}

	private const string PROFILE_PICTURE_URL_FORMAT = "https://graph.facebook.com/{0}/picture?width={1}&height={1}";

	private Dictionary<string, CachedTexture> m_cache = new Dictionary<string, CachedTexture>();

	/// <summary>
	/// The receiver gets the texture at once when it is already here, otherwise when its download
	/// ends (success or failure).
	/// </summary>
	public void RequestTexture(string imageName, int size, TextureImageReceiver receiver)
	{
		if (string.IsNullOrEmpty(imageName))
		{
			receiver.ReceiveTexture(false, imageName, null);
			return;
		}

		string key = GetKey(imageName, size);
		CachedTexture cached;
		if (!m_cache.TryGetValue(key, out cached))
		{
			cached = new CachedTexture();
			cached.m_imageName = imageName;
			cached.m_size = size;
			m_cache[key] = cached;
		}

		if (!cached.m_receivers.Contains(receiver))
		{
			cached.m_receivers.Add(receiver);
		}

		if (cached.m_texture != null)
		{
			receiver.ReceiveTexture(true, imageName, cached.m_texture);
		}
		else if (!cached.m_isDownloading)
		{
			cached.m_isDownloading = true;
			StartCoroutine(Download(key, cached));
		}
	}

	public void DeregisterTexture(string imageName, int size, TextureImageReceiver receiver)
	{
		string key = GetKey(imageName, size);
		CachedTexture cached;
		if (!m_cache.TryGetValue(key, out cached))
		{
			return;
		}

		cached.m_receivers.Remove(receiver);
		if (cached.m_receivers.Count == 0 && !cached.m_isDownloading)
		{
			Forget(key, cached);
		}
	}

	private IEnumerator Download(string key, CachedTexture cached)
	{
		string url = string.Format(PROFILE_PICTURE_URL_FORMAT, WWW.EscapeURL(cached.m_imageName), cached.m_size);
		WWW download = new WWW(url);
		yield return download;

		cached.m_isDownloading = false;
		bool success = string.IsNullOrEmpty(download.error) && download.texture != null;
		if (success)
		{
			cached.m_texture = download.texture;
		}
		else
		{
			DebugLog.LogWarning("[DownloadedTextureCache] Could not download " + cached.m_imageName + ": " + download.error);
		}

		// Receivers may deregister while being told, so they are told from a copy.
		List<TextureImageReceiver> receivers = new List<TextureImageReceiver>(cached.m_receivers);
		if (!success || receivers.Count == 0)
		{
			Forget(key, cached);
		}
		foreach (TextureImageReceiver receiver in receivers)
		{
			receiver.ReceiveTexture(success, cached.m_imageName, cached.m_texture);
		}
	}

	private void Forget(string key, CachedTexture cached)
	{
		CachedTexture current;
		if (m_cache.TryGetValue(key, out current) && current == cached)
		{
			m_cache.Remove(key);
		}
		if (cached.m_texture != null)
		{
			Destroy(cached.m_texture);
			cached.m_texture = null;
		}
	}

	private static string GetKey(string imageName, int size)
	{
		return imageName + "_" + size;
	}
}
