using UnityEngine;
using ZalviZo;
using System;

/// <summary>
/// This class enables the hierarchy if the name of the current popup matches
/// the name given to it.
/// </summary>
public class ShowBasedOnCurrentPopupName : MonoBehaviour 
{
	[SerializeField]
	private GameObject m_hierarchy;

	[SerializeField]
	private string m_showWhenPopupNameIs;
	
	void Start()
	{
		string popupName = string.Empty;
		if (Singleton<UIPopupManager>.Instance.ActivePopup != null)
		{
			popupName = Singleton<UIPopupManager>.Instance.ActivePopup.name;
			// Popup names must contain "(Clone)"; LastIndexOf returns -1 otherwise and Substring
			// throws.
			popupName = popupName.Substring(0, popupName.LastIndexOf("(Clone)"));
		}
		// Case-insensitive; with no active popup the name is empty, so only an empty
		// m_showWhenPopupNameIs matches.
		m_hierarchy.SetActive(m_showWhenPopupNameIs.ToLower() == popupName.ToLower());
	}
}
