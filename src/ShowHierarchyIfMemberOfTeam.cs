/// <summary>
/// Every frame this switches three optional child hierarchies from TeamManager state. The offline
/// one shows while TeamManager is not online, the team one while online and in a team, and the
/// no-team one while online without a team. The three conditions exclude each other, so at most one
/// assigned hierarchy is active, and unassigned fields are skipped.
/// </summary>
public class ShowHierarchyIfMemberOfTeam : UnityEngine.MonoBehaviour {
	/// If we're offline ...
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject m_offlineHierarchy;
	
	/// If we're online and have a team ...
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject m_teamHierarchy;

	/// If we're online but do not have a team ...
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject m_noTeamHierarchy;
	
	// =======================================================================================================================
	// =======================================================================================================================
	private void Update() {
		if (m_offlineHierarchy != null) {
			m_offlineHierarchy.SetActive(!ZalviZo.Singleton<TeamManager>.Instance.IsOnline);
		}
		
		if (m_teamHierarchy != null) {
			m_teamHierarchy.SetActive(ZalviZo.Singleton<TeamManager>.Instance.IsOnline &&
			                          ZalviZo.Singleton<TeamManager>.Instance.IsMemberOfTeam);
		}
		
		if (m_noTeamHierarchy != null) {
			m_noTeamHierarchy.SetActive(ZalviZo.Singleton<TeamManager>.Instance.IsOnline &&
			                           !ZalviZo.Singleton<TeamManager>.Instance.IsMemberOfTeam);
		}
	}
}
