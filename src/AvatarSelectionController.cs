/*
 * Runs the avatar selection popup. Start waits for the grid spawner to build the options, passing
 * AvatarSelected as their click handler, and only then wires the accept button. AvatarSelected
 * keeps a single option highlighted. DoSubmit locks input and sends the player's first name and
 * the chosen avatar index to the profile controller. It waits for that callback, then reports the
 * result through the success callback and dismisses the popup.
 */
using UnityEngine;
using System;
using System.Collections;
using ZalviZo;
using System.Collections.Generic;

public class AvatarSelectionController : MonoBehaviour
{
	[SerializeField]
	private UIPopUp m_popup;
	[SerializeField]
	private tk2dUIItem m_acceptUiItem;
	[SerializeField]
	private AvatarGridSpawner m_avatarSpawner;
	
	private Action<bool> m_successCallback;
	private ProfileAvatarOptionController m_selectedAvatar;
	
	public void SetSuccessCallback(Action<bool> successCallback)
	{
		m_successCallback = successCallback;	
	}
	
	private IEnumerator Start()
	{
		yield return StartCoroutine(m_avatarSpawner.Setup(AvatarSelected));
		
		// add delegate to accept button
		m_acceptUiItem.OnClick += () => { StartCoroutine(DoSubmit()); };
	}
	
	private IEnumerator DoSubmit()
	{
		m_popup.LockInput(true);
		m_acceptUiItem.GetComponent<tk2dSlicedSprite>().color = Color.gray;
		
		bool success = false;
		
		// With no player name the update is skipped and the callback receives false.
		if (!string.IsNullOrEmpty(Singleton<SaveData>.Instance.StatusModel.PlayerName))
		{
			string firstName = Singleton<SaveData>.Instance.StatusModel.PlayerName.Split(' ')[0];
			
			bool done = false;
			// Sibling index minus one turns the grid slot back into the remote avatar index, so
			// slot 0 (the Facebook picture) is sent as -1.
			Singleton<TeamUpdateProfileController>.Instance.UpdateProfileAsync
				(firstName
					, m_selectedAvatar.transform.GetSiblingIndex() - 1
						, (didSucceed) =>
				{
					done = true;
					success = didSucceed;	
				});
			
			while (!done)
			{
				yield return null;	
			}
		}
		
		m_successCallback(success);
		m_popup.LockInput(false);
		m_popup.DismissPopup();
	}
	
	private void AvatarSelected(ProfileAvatarOptionController avatarOption)
	{
		if (m_selectedAvatar != avatarOption
			&& avatarOption != null)
		{
			if (m_selectedAvatar != null)
			{
				m_selectedAvatar.SetSelected(false);
			}
			
			m_selectedAvatar = avatarOption;	
			m_selectedAvatar.SetSelected(true);
		}
	}
}
