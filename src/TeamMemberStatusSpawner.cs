/*
 * Keeps a scrollable list of team member rows in step with TeamManager. On enable and on every
 * team refresh, it destroys the old rows and spawns one row per team member plus one for the
 * current Parse user. It then sorts the rows by moves found and lays them out again. The row list
 * is its only state and is rebuilt from scratch each time.
 */
using UnityEngine;
using System.Collections.Generic;
using Parse;
using ZalviZo;

public class TeamMemberStatusSpawner : MonoBehaviour {
	public enum Orientation {
		Horizontal,
		Vertical
	}

	[SerializeField] private Orientation m_orientation;
	[SerializeField] private GameObject m_teamMemberStatusObjectPrefab;
	[SerializeField] private Transform m_scrollViewTransform;
	[SerializeField] private tk2dUIScrollableArea m_scrollableArea;

	/// <summary>
	/// Created lazily by the first Refresh; holds every spawned row so the next refresh can destroy
	/// them.
	/// </summary>
	private List<TeamMemberStatusController> m_allTeamMembers;
	
	// ================================================================================
	// ================================================================================
	private void Refresh() {
		if (m_allTeamMembers == null) {
			m_allTeamMembers = new List<TeamMemberStatusController>();
		}
		
		foreach (var tmsc in m_allTeamMembers) {
			// DestroyImmediate removes the rows now rather than at the end of the frame, so they
			// are no longer children of the scroll view when it is laid out below.
			DestroyImmediate(tmsc.gameObject);
		}
		
		m_allTeamMembers.Clear();
		
		if (TeamManager.Instance.TeamMembers != null) {
			foreach (var model in TeamManager.Instance.TeamMembers) {
				AddModel(model);
			}
		}
		
		// The current user gets a row even when there is no team.
		AddModel(ParseUser.CurrentUser);
		DoLayout();
	}
	
	// ================================================================================
	// ================================================================================
	private void DoLayout() {
		m_allTeamMembers.Sort((TeamMemberStatusController tmsc1, TeamMemberStatusController tmsc2) => {
			// Ascending order, so fewest moves come first. For example, rows with 5, 2 and 9 moves
			// end up as 2, 5, 9 with sibling indexes 0, 1, 2.
			return MovesFoundFor(tmsc1).CompareTo(MovesFoundFor(tmsc2));
		});
		
		for (int i = 0; i < m_allTeamMembers.Count; i++) {
			m_allTeamMembers[i].transform.SetSiblingIndex(i);
		}
		
		// Content length is measured only after the children are repositioned, so scrolling covers
		// the new rows.
		m_scrollViewTransform.GetComponent<ScrollLayout>().RepositionChildren();
		m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();
	}
	
	// ================================================================================
	// ================================================================================
	private static int MovesFoundFor(TeamMemberStatusController tmsc) {
		try {
			return TeamManager.Instance.GetMovesFoundByPlayer(tmsc.RemoteModel);
		} catch (KeyNotFoundException) {
			// A row without a remote model counts as 0, like players the team has no entry for.
			return 0;
		}
	}
	
	// ================================================================================
	// ================================================================================
	private void AddModel(ParseUser user) {
		var instance = ZalviZo.SpawningHelpers.InstantiateUnderWithPrefabTransforms(m_teamMemberStatusObjectPrefab, m_scrollViewTransform);	
		var tmsc = instance.GetComponent<TeamMemberStatusController>();
		tmsc.SetUser(user);
		m_allTeamMembers.Add(tmsc);
	}
	
	// ================================================================================
	// ================================================================================
	private void OnEnable() {
		// Subscribes before the first Refresh, so every later team refresh rebuilds the list while
		// this is enabled.
		TeamManager.Instance.TeamDidRefreshEvent += Refresh;
		Refresh();
	}
	
	private void OnDisable() {
		// Guards against TeamManager.Instance being null when unsubscribing.
		if (TeamManager.Instance != null) {
			TeamManager.Instance.TeamDidRefreshEvent -= Refresh;
		}
	}
}
