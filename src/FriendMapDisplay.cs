/*
 * Shows up to one image slot per friend, capped at the number of slots, and switches between
 * expand and collapse animations on each click of the UI item. The open or closed state lives only
 * in m_displayState, which DisplayFriends resets to Closed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendMapDisplay : MonoBehaviour 
{
	[SerializeField] private Animation m_animation;
	[SerializeField] private GameObject[] m_friendImageObjects;
	[SerializeField] private tk2dUIItem m_uiItem;

	private enum DisplayState
	{
		Open,
		Closed,
	}

	private DisplayState m_displayState;
	private int m_numberOfFriendsToDisplay;

	public void DisplayFriends(List<PlayerStatusModel> statusModels)
	{
		// An empty list leaves the slots and state exactly as they were.
		if(statusModels.Count > 0)
		{
			foreach (var gameObj in m_friendImageObjects)
			{
				gameObj.SetActive(false);
			}

			// For example, with 5 friends and 3 slots, only the first 3 friends get a slot and all
			// 3 slots show.
			m_numberOfFriendsToDisplay = Mathf.Min(statusModels.Count, m_friendImageObjects.Length);

			for (var i = 0; i < m_numberOfFriendsToDisplay; i++)
			{
				m_friendImageObjects[i].SetActive(true);
				var displayContainer = m_friendImageObjects[i].GetComponent<FriendProfileImage>();
				if (displayContainer != null)
				{
					displayContainer.SetUp(statusModels[i]);
				}
			}

			// Set to Closed so that the next click plays the expand animation.
			m_displayState = DisplayState.Closed;
		}
	}

	public void IncrementDepth(int incrementBy)
	{
		// Runs over every slot, including inactive ones, so depth stays consistent when more
		// friends are shown later.
		for (var i = 0; i < m_friendImageObjects.Length; i++)
		{
			var displayContainer = m_friendImageObjects[i].GetComponent<FriendProfileImage>();
			displayContainer.IncrementDepth(incrementBy);
		}
	}

	void Start () 
	{
		m_uiItem.OnClick += HandleClick;
	}

	private void HandleClick()
	{
		if (m_displayState == DisplayState.Open)
		{
			Close();
		}
		else
		{
			Open();
		}
	}

	private void Open()
	{
		m_displayState = DisplayState.Open;
		m_animation.Play("MapMultiPlayerMarker_Expand");
	}

	private void Close()
	{
		m_displayState = DisplayState.Closed;
		m_animation.Play("MapMultiPlayerMarker_Collapse");
	}

	private void OnDestroy()
	{
		m_uiItem.OnClick -= HandleClick;
	}
}
