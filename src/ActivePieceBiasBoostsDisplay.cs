/*
 * Shows the imp whose piece type matches the pre-game boost selected for the current level and
 * hides every other listed imp. It refreshes whenever the object is enabled and whenever the game
 * screen raises its reset event. After toggling the imps it asks a sibling orientation component,
 * if there is one, to refresh.
 */
using System;
using UnityEngine;

public class ActivePieceBiasBoostsDisplay : MonoBehaviour {
	[Serializable]
	private class LinkedImp
	{
		[SerializeField]
		public GameObject m_imp;
		[SerializeField]
		public PieceTypeReference m_forPieceType;
	}

	[SerializeField]
	protected GameScreen m_gameScreen;
	private ShowAndHideBasedOnOrientation m_showHideOrientationComponent = null;
	[SerializeField]
	private LinkedImp[] m_linkedImps;

	private void Start()
	{
		m_showHideOrientationComponent = GetComponent<ShowAndHideBasedOnOrientation>();
		// The subscription made here is removed in OnDestroy. The game screen must therefore be
		// assigned before Start runs.
		m_gameScreen.OnReset += HandleReset;
	}

	private void OnEnable()
	{
		// Unity calls OnEnable before Start, so the first display comes from here, before the
		// reset subscription exists.
		ShowCurrentBoosts();
	}

	private void HandleReset()
	{
		ShowCurrentBoosts();
	}

	private void ShowCurrentBoosts()
	{
		PieceBiasBoostData boostData = ZalviZo.Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetSelectedPreGameBoost();
		
		if(boostData != null)
		{
			foreach(LinkedImp linkedImp in m_linkedImps)
			{
				// At most the imps whose type equals the boost's piece type end up active. If
				// several entries share that type, all of them are shown.
				if(linkedImp.m_forPieceType.Get() == boostData.GetPieceType())
				{
					linkedImp.m_imp.SetActive(true);
				}
				else
				{
					linkedImp.m_imp.SetActive(false);
				}
			}
		}
		else
		{
			// With no boost selected, no imp stays visible.
			foreach(LinkedImp linkedImp in m_linkedImps)
			{
				linkedImp.m_imp.SetActive(false);
			}
		}

		// This runs after the SetActive calls, so the orientation component reapplies its rules on
		// top of the new visibility.
		if(m_showHideOrientationComponent != null) {
			m_showHideOrientationComponent.ForceRefresh();
		}
	}

	private void OnDestroy()
	{
		m_gameScreen.OnReset -= HandleReset;
	}
}
