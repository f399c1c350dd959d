using UnityEngine;
using ZalviZo;

/// <summary>
/// Script for the in game settings button.
/// </summary>
public class ShowInGameSettingsPopupButton : MonoBehaviour 
{
	[SerializeField]
	private tk2dUIItem m_uiItem;

	[SerializeField]
	private GameObject m_inGameSettingsPopup;

	// Use this for initialization
	void Start()
	{
		m_uiItem.OnClick += HandleClick;
	}

	void HandleClick()
	{
		// Clears any selected in-game boost before the settings popup opens.
		Singleton<InGameBoostController>.Instance.SetInGameBoostSelected(null);
		Singleton<UIPopupManager>.Instance.DisplayPopup(m_inGameSettingsPopup);
	}

	void OnDestroy()
	{
		m_uiItem.OnClick -= HandleClick;
	}
}
