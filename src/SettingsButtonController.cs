using UnityEngine;
using ZalviZo;

/// <summary>
/// Script for the settings button.
/// </summary>
public class SettingsButtonController : MonoBehaviour 
{
	[SerializeField]
	private tk2dUIItem m_uiItem;

	// Use this for initialization
	void Start()
	{
		m_uiItem.OnClick += ShowPopup;
	}


	public void ShowPopup()
	{
		// Which settings view appears is decided by GameFlowCoordinator.
		Singleton<GameFlowCoordinator>.Instance.ShowSettings();
	}


	void OnDestroy()
	{
		m_uiItem.OnClick -= ShowPopup;
	}
}
