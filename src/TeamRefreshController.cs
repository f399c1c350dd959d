/*
 * Refreshes the team from the server at start and each time the app resumes, waiting frame by
 * frame until TeamManager is online.
 */
using UnityEngine;
using System.Collections;

public class TeamRefreshController : MonoBehaviour {
	/// <summary>
	/// Stops a resume from starting a second refresh while one is still waiting or running.
	/// </summary>
	private bool m_busy = false;
	
	private void Start() {
		StartCoroutine(Refresh());
	}
	
	private void OnApplicationPause(bool paused) {
		if (!paused) {
			StartCoroutine(Refresh());
		}
	}
	
	// =====================================================================
	// =====================================================================
	private IEnumerator Refresh() {
		if (!m_busy) {
			m_busy = true;
			while (!TeamManager.Instance.IsOnline) {
				yield return null;
			}
		
			yield return StartCoroutine(TeamManager.Instance.RefreshTeam());

			m_busy = false;
		}
	}
}
