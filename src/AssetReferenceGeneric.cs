using System;
using AssetReferenceSystem;
using UnityEngine;
using ZalviZo;

/// <summary>
/// Names one asset of type T: either an asset in hand or the Resources path of one. Get answers the
/// asset the game should use, which the AssetArbitrator may replace with a downloaded copy of the
/// same name; the answer is worked out again whenever the arbitrator reports new assets. A path
/// whose asset is not present gives null.
/// </summary>
[Serializable]
public class AssetReferenceGeneric<T> : IAssetReference where T : UnityEngine.Object
{
	[SerializeField]
	private string m_resourcePath;

	// The built-in asset: the one given, or the one loaded from m_resourcePath.
	[NonSerialized]
	private T m_builtInAsset;

	[NonSerialized]
	private bool m_builtInAssetLoaded;

	[NonSerialized]
	private T m_resolvedAsset;

	[NonSerialized]
	// One more than the arbitrator's version the asset was resolved at; 0 until resolved, so an
	// instance the serializer makes without a constructor starts unresolved.
	private int m_resolvedAtVersionPlusOne;

	public AssetReferenceGeneric(T asset)
	{
		m_builtInAsset = asset;
		m_builtInAssetLoaded = asset != null;
	}

	public string ResourcePath
	{
		get { return m_resourcePath; }
		set
		{
			m_resourcePath = value;
			m_builtInAsset = null;
			m_builtInAssetLoaded = false;
			m_resolvedAtVersionPlusOne = 0;
		}
	}

	public T Get()
	{
		AssetArbitrator arbitrator = Singleton<AssetArbitrator>.Instance;
		int version = arbitrator != null ? arbitrator.GetCurrentVersion() : 0;

		if (m_resolvedAtVersionPlusOne != version + 1)
		{
			if (!m_builtInAssetLoaded && !string.IsNullOrEmpty(m_resourcePath))
			{
				m_builtInAsset = Resources.Load<T>(m_resourcePath);
				if (m_builtInAsset == null)
				{
					DebugLog.LogWarning("[AssetReference] No " + typeof(T).Name + " at Resources/" + m_resourcePath);
				}
			}
			m_builtInAssetLoaded = true;

			m_resolvedAsset = arbitrator != null ? arbitrator.Arbitrate(GetName(), m_builtInAsset) : m_builtInAsset;
			m_resolvedAtVersionPlusOne = version + 1;
		}

		return m_resolvedAsset;
	}

	public T GetAsset()
	{
		return Get();
	}

	/// <summary>
	/// The asset's name (the last part of its path), without loading it; null when the reference
	/// names nothing.
	/// </summary>
	public string GetName()
	{
		if (m_builtInAsset != null)
		{
			return m_builtInAsset.name;
		}
		if (string.IsNullOrEmpty(m_resourcePath))
		{
			return null;
		}
		return m_resourcePath.Substring(m_resourcePath.LastIndexOf('/') + 1);
	}
}
