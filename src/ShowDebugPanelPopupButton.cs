using UnityEngine;
using System.Collections;
using ZalviZo;

/// <summary>
/// Script for the debug panel button.
/// </summary>
public class ShowDebugPanelPopupButton : MonoBehaviour 
{
	[SerializeField]
	private tk2dUIItem m_uiItem;

	[SerializeField]
	private GameObject m_debugPanelPopup;

	// Use this for initialization
	IEnumerator Start()
	{
		// Saves us wiping out the part above.
		DisplayUtils.DisableRendererAndCollider(gameObject, true);

		// The button is hidden and inactive until save data is initialised.
		while (!Singleton<SaveData>.Instance.Initialised)
		{
			yield return null;
		}

		// Saves us wiping out the part above.
		DisplayUtils.EnableRendererAndCollider(gameObject, true);

		m_uiItem.OnClick += HandleClick;
	}


	void HandleClick()
	{
		Singleton<DebugPanelMediator>.Instance.ShowDebugPanel();
	}


	void OnDestroy()
	{
		m_uiItem.OnClick -= HandleClick;
	}
}
