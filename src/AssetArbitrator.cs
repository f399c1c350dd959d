using System;
using UnityEngine;
using ZalviZo;

/// <summary>
/// Decides which copy of a named asset the game uses: a downloaded asset bundle's asset of the
/// same name wins over the built-in one. Every time the asset catalogue reports new or removed
/// data the version goes up and OnAnyNewAssets is raised, so that holders of assets look them up
/// again.
/// </summary>
public class AssetArbitrator : Singleton<AssetArbitrator>
{
	public event Action OnAnyNewAssets;

	private int m_currentVersion;

	private bool m_isListening;

	/// <summary>
	/// The catalogue announces its first data from its Start, so the arbitrator listens from Awake
	/// when the catalogue already exists, and from its own Start otherwise.
	/// </summary>
	private void Awake()
	{
		ListenToCatalogue();
	}

	private void Start()
	{
		ListenToCatalogue();
	}

	private void OnDestroy()
	{
		if (m_isListening && Singleton<AssetVersionCatalogue>.Instance != null)
		{
			Singleton<AssetVersionCatalogue>.Instance.OnAnyNewData -= HandleNewData;
		}
	}

	private void ListenToCatalogue()
	{
		AssetVersionCatalogue catalogue = Singleton<AssetVersionCatalogue>.Instance;
		if (!m_isListening && catalogue != null)
		{
			catalogue.OnAnyNewData += HandleNewData;
			m_isListening = true;
		}
	}

	/// <summary>
	/// Goes up by one with each change to the downloaded data.
	/// </summary>
	public int GetCurrentVersion()
	{
		return m_currentVersion;
	}

	/// <summary>
	/// The downloaded asset named assetName when a loaded bundle holds one of type T, otherwise
	/// builtIn.
	/// </summary>
	public T Arbitrate<T>(string assetName, T builtIn) where T : UnityEngine.Object
	{
		AssetVersionCatalogue catalogue = Singleton<AssetVersionCatalogue>.Instance;
		if (catalogue != null && !string.IsNullOrEmpty(assetName))
		{
			T downloaded = catalogue.LoadFromAssetBundles(assetName) as T;
			if (downloaded != null)
			{
				return downloaded;
			}
		}
		return builtIn;
	}

	private void HandleNewData()
	{
		m_currentVersion++;
		if (OnAnyNewAssets != null)
		{
			OnAnyNewAssets();
		}
	}
}
