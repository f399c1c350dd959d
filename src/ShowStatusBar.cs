/*
 * Requests the configured status bar parts while enabled and releases them when disabled.
 * m_showing pairs each Show with at most one Hide. When marked as a screen, it also listens to the
 * popup manager, hiding its parts while a popup is shown and showing them again when one is
 * dismissed.
 */
using UnityEngine;
using ZalviZo;

public class ShowStatusBar : MonoBehaviour 
{
	[SerializeField]
	[EnumFlag]
	private StatusBarDisplayer.ShowType m_showParts;
	
	[SerializeField]
	private bool m_isScreen;
	
	/// <summary>
	/// Guards against a double Show or a double Hide, since the displayer keeps a per-part request
	/// count.
	/// </summary>
	private bool m_showing;
	
	void OnEnable()
	{
		if (m_isScreen)
		{
			UIPopupManager.Instance.PopupWasShown += HandlePopupWasShown;
			UIPopupManager.Instance.PopupWasDismissed += HandlePopupWasDismissed;
		}
		
		if (StatusBarDisplayer.Instance != null 
			&& !m_showing)
		{
			m_showing = true;
			StatusBarDisplayer.Instance.Show(m_showParts);
		}
	}
	
	private void HandlePopupWasDismissed(UIPopUp popup)
	{
		if (StatusBarDisplayer.Instance != null
			&& !m_showing)
		{
			m_showing = true;
			StatusBarDisplayer.Instance.Show(m_showParts);
		}
	}
	
	private void HandlePopupWasShown (UIPopUp popup)
	{
		if (StatusBarDisplayer.Instance != null
			&& m_showing)
		{
			m_showing = false;
			StatusBarDisplayer.Instance.Hide(m_showParts);
		}
	}

	void OnDisable()
	{
		if (m_isScreen 
			&& UIPopupManager.Instance != null)
		{
			UIPopupManager.Instance.PopupWasShown -= HandlePopupWasShown;
			UIPopupManager.Instance.PopupWasDismissed -= HandlePopupWasDismissed;
		}

		if (StatusBarDisplayer.Instance != null 
			&& m_showing)
		{
			m_showing = false;
			StatusBarDisplayer.Instance.Hide(m_showParts);
		}		
	}
}
