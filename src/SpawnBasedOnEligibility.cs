/*
 * Keeps one instance of a prefab, resolved through an eligibility reference, parented under a
 * locator node. Each enable destroys the current instance and spawns afresh. When refresh on new
 * data is set, new assets from AssetArbitrator cause a respawn only if the resolved prefab differs
 * from the one last spawned.
 */
using UnityEngine;

public class SpawnBasedOnEligibility : MonoBehaviour 
{
	[SerializeField] private EligibilityConclusionPrefabReference	m_prefabToSpawn;
	[SerializeField] private Transform								m_locatorNode;
	[SerializeField] private bool									m_refreshOnNewData;
	[SerializeField] private bool									m_resetLayer;
	
	private GameObject												m_spawnedObject;
	
	private GameObject												m_prefabSpawnedFrom;
	
	private void Awake()
	{
		if (m_refreshOnNewData)
		{
			// Subscribed in Awake and removed in OnDestroy, so new assets can trigger a refresh even
			// while this object is disabled.
			ZalviZo.Singleton<AssetArbitrator>.Instance.OnAnyNewAssets += RefreshIfDifferent;
		}
		
		if (m_locatorNode == null)
		{
			// Without an assigned locator, the instance is parented to this object itself.
			m_locatorNode = transform;
		}
	}
	
	private void OnEnable()
	{
		Refresh();
	}
	
	private void OnDestroy()
	{
		if (m_refreshOnNewData && ZalviZo.Singleton<AssetArbitrator>.Instance != null)
		{
			ZalviZo.Singleton<AssetArbitrator>.Instance.OnAnyNewAssets -= RefreshIfDifferent;
		}
	}
	
	private void Spawn()
	{
		// A null prefab spawns nothing and leaves the record of the last spawned prefab as it was.
		GameObject prefabToUse = m_prefabToSpawn.GetValue().Get();
		
		if (prefabToUse != null)
		{
			m_prefabSpawnedFrom = prefabToUse;
			
			m_spawnedObject = (GameObject)Instantiate(prefabToUse);
			m_spawnedObject.transform.parent = m_locatorNode;
			
			m_spawnedObject.transform.localPosition 	= Vector3.zero;
			// Position and rotation are reset under the parent, but the prefab's own scale is
			// kept.
			m_spawnedObject.transform.localScale 		= prefabToUse.transform.localScale;
			m_spawnedObject.transform.localRotation 	= Quaternion.identity;
			
			if (m_resetLayer)
			{
				LayerHelpers.SetLayerInChildren(gameObject.layer, m_spawnedObject.transform);
			}
		}
	}
	
	private void RefreshIfDifferent()
	{
		if (m_prefabSpawnedFrom != m_prefabToSpawn.GetValue().Get())
		{
			Refresh();
		}
	}

	private void Refresh()
	{		
		if (m_spawnedObject != null)
		{
			// Unity carries out Destroy at the end of the frame, so the old instance briefly
			// exists alongside the new one.
			Destroy(m_spawnedObject);
		}
		
		Spawn();
	}
}
