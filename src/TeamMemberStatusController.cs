/*
 * Shows one team member's row. SetUser stores the Parse user, sets up its avatar and fills the
 * name and moves-found labels from the user's remote model. The two properties read fields of the
 * stored user on demand, so SetUser must run first.
 */
using UnityEngine;
using Parse;

public class TeamMemberStatusController : MonoBehaviour {
	[SerializeField] private ProfileAvatarDisplayController m_avatarControl;
	[SerializeField] private tk2dTextMesh m_playerNameTextMesh;
	[SerializeField] private tk2dTextMesh m_movesFoundTodayTextMesh;

	private ParseUser m_user;
	
	// =======================================================================================================================
	// Properties
	// =======================================================================================================================
	public PlayerStatusModel StatusModel {
		get {
			// Parse's Get throws KeyNotFoundException when the user lacks the field;
			// TeamMemberStatusSpawner catches that when it reads RemoteModel.
			return m_user.Get<PlayerStatusModel>("status");
		}
	}
	
	public PlayerRemoteModel RemoteModel {
		get {
			return m_user.Get<PlayerRemoteModel>("remoteModel");
		}
	}
	
	// =======================================================================================================================
	// =======================================================================================================================
	public void SetUser(ParseUser user) {
		m_user = user;
       
		m_avatarControl.Setup(user);
		
		PlayerRemoteModel prm = null;
		// A missing or null remote model leaves a blank name and a count of 0 instead of throwing.
		if (user.TryGetValue<PlayerRemoteModel>("remoteModel", out prm) && prm != null) {
			m_playerNameTextMesh.text = prm.PlayerName;
			m_movesFoundTodayTextMesh.text = prm.MultiplayerMovesFound.ToString();
		} else {
			m_playerNameTextMesh.text = string.Empty;
			m_movesFoundTodayTextMesh.text = "0";
		}
	}
}
