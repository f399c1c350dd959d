using ZalviZo;
using UnityEngine;

/// <summary>
/// Handles the soft currency display clicking and show the purchase popup
///  </summary>
public class SoftCurrencyDisplayController : MonoBehaviour {
	#region -- MEMBER VARIABLES

	///<summary> Wrapper to handle input </summary>
	[SerializeField] private tk2dUIItem m_uiItem;

	///<summary> The popup to show when the button is clicked </summary>
	[SerializeField] private GameObject m_popupPrefab;

	#endregion


	#region MONOBEHAVIOUR
	private void Start () {
		m_uiItem.OnClick += ShowPopup;
	}

	/// <summary>
	/// Public so other code can open the same popup; it refuses while any popup is up or a map
	/// sequence plays.
	/// </summary>
	public void ShowPopup () {

		bool popupAlreadyShowing = UIPopupManager.Instance.IsCurrentlyShowingPopup;
		bool mapSequencePlaying = GameFlowCoordinator.Instance.GetIsMapSequencePlaying();

		if (popupAlreadyShowing == false && mapSequencePlaying == false) {
			UIPopupManager.Instance.DisplayPopup(m_popupPrefab);
		}
	}

	private void Update () {
		bool popupAlreadyShowing = UIPopupManager.Instance.IsCurrentlyShowingPopup;
		bool mapSequencePlaying = GameFlowCoordinator.Instance.GetIsMapSequencePlaying();

		// Disabling the UI item each frame blocks clicks in the same two states that ShowPopup
		// checks.
		m_uiItem.enabled = popupAlreadyShowing == false && mapSequencePlaying == false;
	}

	private void OnDestroy () {
		m_uiItem.OnClick -= ShowPopup;
	}
	#endregion

}
