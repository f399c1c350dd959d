/*
 * Shows the title of the current locale's big-text data for a message and, when tapped, opens a
 * popup built from that data. Setup stores the data, and the click handler hands it to the popup's
 * start callback.
 */
using UnityEngine;
using ZalviZo;

public class BigTextMessageHelper : MonoBehaviour
{
	[SerializeField]
	private GameObject m_bigTextPopup;
	[SerializeField]
    private tk2dTextMesh m_textMesh;
    [SerializeField]
    private tk2dUIItem m_uiItem;
    private BigTextData m_bigTextData;

    public void Setup ( ParseMessage pm )
    {
		m_bigTextData = BigTextMessageHandler.Instance.GetBigTextDataForCurrentLocale(pm);
        // When no data exists for the current locale, the title is left empty and HandleClick does
        // nothing.
        m_textMesh.text = m_bigTextData != null ? m_bigTextData.TitleText : string.Empty;
    }

	private void Start ()
	{
		m_uiItem.OnClick += HandleClick;
	}

	private void HandleClick ()
	{
		if (m_bigTextData != null)
		{
			var popupData = new UIPopupData();
			popupData.PopupStartCallback = (ZalviZo.UIPopUp popup) => {
				var bigTextPopup = popup.GetComponent<BigTextPopup>();
				bigTextPopup.Setup(m_bigTextData);
			};
			// The popup is queued at the front before the current one is dismissed.
			// BigTextPopup.Setup runs only inside the start callback, using the data stored by
			// Setup.
			UIPopupManager.Instance.AddPopupToFrontOfQueue(m_bigTextPopup, popupData);
			UIPopupManager.Instance.DismissCurrentPopup();
		}
	}
}
