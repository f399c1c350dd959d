/*
 * Shows a fixed placeholder in the league text at start.
 */
using UnityEngine;

public class TeamLeagueDisplayController : MonoBehaviour {

	// Serialized Members
	[SerializeField]
	private tk2dTextMesh m_textMesh;

	// Monobehaviour Methods
	void Start () {
		m_textMesh.text = "Currently Unknown..";
	}
}
