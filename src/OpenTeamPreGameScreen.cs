/*
 * Shows the daily challenge button only while teamplay is enabled and the daily challenge feature
 * is unlocked, and Update rechecks this every frame. A click greys the button and disables its
 * collider until ShowDailyChallengeScreenController.TryOpen finishes, then restores the colour and
 * collider.
 */
using ZalviZo;
using UnityEngine;
using System.Collections;

public class OpenTeamPreGameScreen : MonoBehaviour
{
	[SerializeField]
	private tk2dUIItem m_playGameButton;
	
	private Renderer m_buttonRenderer;
	private Collider m_buttonCollider;
	
	private void Start()
	{
		m_buttonRenderer = m_playGameButton.GetComponent<Renderer>();
		m_buttonCollider = m_playGameButton.GetComponent<Collider>();
		
		// create on click delegate
		m_playGameButton.OnClick += () => { StartCoroutine(HandleOnClick()); };
	}
	
	private void Update()
	{
		// switch on and off according to whether the team feature is enabled
		bool shouldShowButton = Singleton<BuildConfig>.Instance.GetIsTeamplayEnabled()
			&& Singleton<TeamplayUnlockHandler>.Instance.HasUnlockedFeature(TeamplayUnlockHandler.Feature.DailyChallenge);
		
		m_buttonCollider.enabled = shouldShowButton;
		m_buttonRenderer.enabled = shouldShowButton;
	}
	
	private IEnumerator HandleOnClick()
	{
		m_buttonCollider.enabled = false;
		m_buttonRenderer.GetComponent<tk2dSlicedSprite>().color = Color.grey;

		// TryOpen runs as a nested coroutine, so the restore steps below wait for it to complete.
		yield return StartCoroutine(ShowDailyChallengeScreenController.Instance.TryOpen());
		
		m_buttonCollider.enabled = true;
		m_buttonRenderer.GetComponent<tk2dSlicedSprite>().color = Color.white;
	}

}
