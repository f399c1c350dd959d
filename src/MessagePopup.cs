/*
 * Generic message popup with two layouts. Setup with one callback shows the single-button layout,
 * and Setup with confirm and cancel shows the two-button layout. Each Setup fills the texts and
 * adds handlers to its buttons. m_popup is found in Start and used by the two-button handlers to
 * dismiss.
 */
using System;
using UnityEngine;
using ZalviZo;

public class MessagePopup : MonoBehaviour
{
	/// <summary>
	/// Not serialized; Start fetches it from a UIPopUp on the same GameObject.
	/// </summary>
	private UIPopUp m_popup;

	[SerializeField]
	private tk2dTextMesh m_titleTextMesh;

	[SerializeField]
	private tk2dTextMesh m_bodyTextMesh;

	[SerializeField]
	private tk2dTextMesh m_buttonTextMesh;

	[SerializeField]
	private GameObject m_layout1;

	[SerializeField]
	private GameObject m_layout2;

	[SerializeField]
	private tk2dUIItem m_okButton1;

	[SerializeField]
	private tk2dTextMesh m_okButton1TextMesh;

	[SerializeField]
	private tk2dUIItem m_okButton2;

	[SerializeField]
	private tk2dTextMesh m_okButton2TextMesh;

	[SerializeField]
	private tk2dUIItem m_cancelButton;

	[SerializeField]
	private tk2dTextMesh m_cancelButtonTextMesh;

	public void Setup(string titleText, string bodyText, string buttonText, Action buttonCallback)
	{
		m_layout1.SetActive(true);
		m_layout2.SetActive(false);

		m_titleTextMesh.text = titleText;
		m_bodyTextMesh.text = bodyText;
		m_okButton1TextMesh.text = buttonText;
		// In the single-button layout, the callback is attached directly and does not dismiss the
		// popup. A null callback leaves the button with no handler.
		if (buttonCallback != null)
		{
			m_okButton1.OnClick += buttonCallback;
		}
	}

	public void Setup(string titleText, string bodyText, Action confirmCallback, Action cancelCallback, string confirmText, string cancelText)
	{
		m_layout1.SetActive(false);
		m_layout2.SetActive(true);

		m_titleTextMesh.text = titleText;
		m_bodyTextMesh.text = bodyText;
		m_okButton2TextMesh.text = confirmText;
		// Handlers are added with +=, so calling Setup again on the same instance adds further
		// handlers.
		m_okButton2.OnClick += () => 
		{
			if (confirmCallback != null) confirmCallback();
			WingroveAudio.WingroveRoot.Instance.PostEvent("BUTTON_CLICK_CANCEL");
			m_popup.DismissPopup();
		};
		m_cancelButtonTextMesh.text = cancelText;
		m_cancelButton.OnClick += () =>
		{
			if (cancelCallback != null) cancelCallback();
			WingroveAudio.WingroveRoot.Instance.PostEvent("BUTTON_CLICK_CONFIRM");
			m_popup.DismissPopup();
		};
	}

	private void Start()
	{
		m_popup = GetComponent<UIPopUp>();
	}
}
