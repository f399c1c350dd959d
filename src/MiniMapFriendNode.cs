/*
 * Holds one inspector-set friend display prefab, returned by GetPrefab.
 */
using ZalviZo;
using UnityEngine;

public class MiniMapFriendNode : MonoBehaviour {
	[SerializeField]
	private GameObject m_friendDisplayPrefab;

	public GameObject GetPrefab() {
		return m_friendDisplayPrefab;
	}
}
