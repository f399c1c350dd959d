/*
 * Shows the team hub button only while teamplay is enabled in the build config and the hub feature
 * is unlocked, and Update rechecks this every frame. A click runs EnterBlimp, which greys the
 * button and disables its collider through the input layer while ShowTeamScreenController.TryOpen
 * runs, then restores both.
 */
using ZalviZo;
using UnityEngine;
using System.Collections;

public class OpenTeamPopup : MonoBehaviour
{
	[SerializeField]
	private tk2dUIItem m_uiItem;
	[SerializeField]
	private GameObject m_facebookConnectPopup;
	
	private Renderer m_buttonRenderer;
	private Collider m_buttonCollider;
	
	private void Start()
	{
		// Cached once because Update toggles both components every frame.
		m_buttonRenderer = m_uiItem.GetComponent<Renderer>();
		m_buttonCollider = m_uiItem.GetComponent<Collider>();
		
		// create on click delegate
		m_uiItem.OnClick += () => { StartCoroutine(EnterBlimp()); };
	}
	
	private void Update()
	{
		// switch on and off according to whether the team feature is enabled
		bool shouldShowButton = Singleton<BuildConfig>.Instance.GetIsTeamplayEnabled()
			&& Singleton<TeamplayUnlockHandler>.Instance.HasUnlockedFeature(TeamplayUnlockHandler.Feature.TeamplayHub);
		
		m_buttonRenderer.enabled = shouldShowButton;
		m_buttonCollider.enabled = shouldShowButton;
	}
	
	private IEnumerator EnterBlimp()
	{		
		m_buttonCollider.GetComponent<tk2dSlicedSprite>().color = Color.grey;
		InputLayerInterface.Instance.DisableCollider(m_buttonCollider, false);
		yield return StartCoroutine(ShowTeamScreenController.Instance.TryOpen());
		InputLayerInterface.Instance.EnableCollider(m_buttonCollider, false);
		m_buttonCollider.GetComponent<tk2dSlicedSprite>().color = Color.white;
	}
}
