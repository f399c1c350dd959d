/*
 * Shows the shared message popup prefab and toggles a loading spinner. Each Show method builds
 * UIPopupData whose start callback configures the popup's MessagePopup component with the captured
 * texts and callbacks; the plain variants hand it to UIPopupManager.DisplayPopup, the Next
 * variants to AddPopupToFrontOfQueue.
 */
using UnityEngine;
using ZalviZo;

public class CommonUtils : Singleton<CommonUtils> {
	#region -- MEMBER VARIABLES

	[SerializeField] private GameObject m_genericMessagePopup;
	[SerializeField] private GameObject m_loadingSpinner;

	private bool m_loadingSpinnerIsShowing;

	#endregion

	#region -- EXTERNAL INTERFACE

	public void ShowGenericPopup(string titleText, string bodyText, System.Action confirmCallback, System.Action cancelCallback, string confirmButtonText, string cancelButtonText) {

		var data = new UIPopupData();

		// Runs when the popup instance starts, not now, so the captured values are applied to that
		// instance; the prefab needs a MessagePopup component.
		data.PopupStartCallback = delegate (UIPopUp popup) {
			var uiPopup = popup.GetComponent<MessagePopup>();
			uiPopup.Setup(titleText, bodyText, confirmCallback, cancelCallback, confirmButtonText, cancelButtonText);
		};

		UIPopupManager.Instance.DisplayPopup(m_genericMessagePopup, data);
	}


	public void ShowGenericPopupNext(string titleText, string bodyText, System.Action confirmCallback, System.Action cancelCallback, string confirmButtonText, string cancelButtonText) {

		var data = new UIPopupData();

		data.PopupStartCallback = delegate (UIPopUp popup) {
			var uiPopup = popup.GetComponent<MessagePopup>();
			uiPopup.Setup(titleText, bodyText, confirmCallback, cancelCallback, confirmButtonText, cancelButtonText);
		};

		UIPopupManager.Instance.AddPopupToFrontOfQueue(m_genericMessagePopup, data);
	}

	/// <summary>
	/// Single-button form; buttonCallback defaults to null and is passed on as is.
	/// </summary>
	public void ShowGenericPopup(string titleText, string bodyText, string buttonText, System.Action buttonCallback = null) {

		var data = new UIPopupData();

		data.PopupStartCallback = delegate (UIPopUp popup) {
			var uiPopup = popup.GetComponent<MessagePopup>();
			uiPopup.Setup(titleText, bodyText, buttonText, buttonCallback);
		};

		UIPopupManager.Instance.DisplayPopup(m_genericMessagePopup, data);
	}

	public void ShowGenericPopupNext(string titleText, string bodyText, string buttonText, System.Action buttonCallback = null) {

		var data = new UIPopupData();

		data.PopupStartCallback = delegate (UIPopUp popup) {
			var uiPopup = popup.GetComponent<MessagePopup>();
			uiPopup.Setup(titleText, bodyText, buttonText, buttonCallback);
		};

		UIPopupManager.Instance.AddPopupToFrontOfQueue(m_genericMessagePopup, data);
	}

	public bool GetLoadingSpinnerState() {
		return m_loadingSpinnerIsShowing;
	}

	/// <summary>
	/// GetLoadingSpinnerState returns this cached flag rather than the object's active state, so
	/// toggling the spinner elsewhere leaves the two out of step.
	/// </summary>
	public void SetLoadingSpinnerState(bool state) {
		m_loadingSpinnerIsShowing = state;
		m_loadingSpinner.SetActive(m_loadingSpinnerIsShowing);
	}

	#endregion
}
