using UnityEngine;

using ZalviZo;

/// <summary>
/// Tells the player how much currency they received; SetUp picks the title and amount by currency
/// type.
/// </summary>
public class ReceivedCurrencyPopup : MonoBehaviour
{
	[SerializeField]
	private UIPopUp m_popup = null;

	[SerializeField]
	private tk2dTextMesh m_titleTextMesh = null;

	[SerializeField]
	[NamedText]
	private string m_namedTextTitleGems = null;

	[SerializeField]
	[NamedText]
	private string m_namedTextTitleBeans = null;

	[SerializeField]
	private tk2dUIItem m_uiItem = null;

	[SerializeField]
	private float m_delayToDismiss = -1f;

	[SerializeField]
	private CostLabelDisplayController m_costDisplayReceived = null;

	public void SetUp(PurchaseCurrency currencyType, int currencyAmount)
	{
		m_costDisplayReceived.ShowCost(currencyAmount, currencyType);

		// Any currency except HardCurrency gets the beans title.
		m_titleTextMesh.text = currencyType == PurchaseCurrency.HardCurrency ? LanguageProvider.Instance.GetNamedTextImmediate(m_namedTextTitleGems) : LanguageProvider.Instance.GetNamedTextImmediate(m_namedTextTitleBeans);
	}

	void Start ()
	{
		m_uiItem.OnClick += () =>
			{
				StartCoroutine(HandleClick());
			};
	}

	/// <summary>
	/// Dismisses the popup and waits one frame; no currency is awarded here.
	/// </summary>
	private System.Collections.IEnumerator HandleClick()
	{
		m_popup.DismissPopup();
		yield return null;
	}
}
