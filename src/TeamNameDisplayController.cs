/*
 * Shows the current team name once, at start; later changes are not shown.
 */
using UnityEngine;

public class TeamNameDisplayController : MonoBehaviour {

	// Serialized Members
	[SerializeField]
	private tk2dTextMesh m_textMesh;

	// Monobehaviour Methods
	void Start () {
		m_textMesh.text = TeamManager.Instance.TeamName;
	}
}
