/*
 * Scene singleton holding the inspector-set level node, player map avatar and change-world
 * prefabs, returned unchanged by its getters.
 */
using ZalviZo;
using UnityEngine;

public class MapUIReferenceBreaker : Singleton<MapUIReferenceBreaker> {
	[SerializeField]
	private GameObject m_levelNodePrefab;
	[SerializeField]
	private GameObject m_playerMapAvatarPrefab;
	[SerializeField]
	private GameObject m_changeWorldPrefab;

	public GameObject GetLevelNodePrefab() {
		return m_levelNodePrefab;
	}

	public GameObject GetPlayerMapAvatarPrefab() {
		return m_playerMapAvatarPrefab;
	}

	public GameObject GetChangeWorldPrefab() {
		return m_changeWorldPrefab;
	}
}
