using UnityEngine;
using ZalviZo;

/// <summary>
/// Script for the message button.
/// </summary>
public class MessageButtonController : MonoBehaviour 
{
	[SerializeField]
	private GameObject m_popup;
	
	[SerializeField]
	private tk2dUIItem m_uiItem;

	// Use this for initialization
	void Start ()
	{
		m_uiItem.OnClick += ShowPopup;
	}

	/// <summary>
	/// Opens the popup without checking whether another popup is already showing.
	/// </summary>
	public void ShowPopup()
	{
		Singleton<UIPopupManager>.Instance.DisplayPopup(m_popup);
	}

	void OnDestroy()
	{
		m_uiItem.OnClick -= ShowPopup;
	}
}
