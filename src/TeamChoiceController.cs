/*
 * Drives one selectable team choice. Setup stores a team and fills its avatar slots. A click
 * dismisses the popup and then joins that team, or creates a new one when no team was given. Each
 * frame the choice is enabled and tinted white only while TeamManager is online and not busy.
 */
using UnityEngine;
using System.Collections.Generic;

public class TeamChoiceController : MonoBehaviour {
	[SerializeField] private ZalviZo.UIPopUp m_popup;
	[SerializeField] private tk2dSlicedSprite m_sprite;
	[SerializeField] private tk2dUIItem m_uiItem;
	[SerializeField] private Transform m_avatarParent;
	
	/// <summary>
	/// Null means this choice creates a team instead of joining one.
	/// </summary>
	private TeamModel m_teamModel;
	
	// =======================================================================================================================
	// =======================================================================================================================
	public void Setup(TeamModel model) {
		m_teamModel = model;
		
		if (model != null) {
			List<Parse.ParseUser> allMembers = model.AllTeamMembersList;
			if (allMembers != null) {
				for (int i = 0; i < allMembers.Count; i++) {
					// Member i goes into child i, so the avatar parent needs at least as many
					// children as the team has members. Any extra children are left as they were.
					Transform avatar = m_avatarParent.GetChild(i);
					var control = avatar.GetComponent<ProfileAvatarDisplayController>();
					var member = allMembers[i];
					control.Setup(member);
				}
			}
		}
	}
	
	// =======================================================================================================================
	// =======================================================================================================================
	private void Awake() {
		// The handler reads m_teamModel at click time, so a later Setup call changes which action
		// the same click takes.
		m_uiItem.OnClick += () => {
			m_popup.DismissPopup();
			if (m_teamModel != null) {
				TeamManager.Instance.JoinNewTeamAsync(m_teamModel.ObjectId);
			} else {
				TeamManager.Instance.CreateNewTeamAsync();
			}
		};
	}
	
	// =======================================================================================================================
	// =======================================================================================================================
	private void Update() {
		bool canJoin = TeamManager.Instance.IsOnline && !TeamManager.Instance.IsBusy;
		m_uiItem.enabled = canJoin;
		// Gray marks the choice as unavailable while its click item is disabled.
		m_sprite.color = canJoin ? Color.white : Color.gray;
	}
}
