/*
 * Sets a message's body text and a button label. The label formats the value into the localized
 * hard-currency text for HardCurrency, or the soft-currency text for any other currency type.
 */
using UnityEngine;
using ZalviZo;
using Parse;

public class ServerCreditorMessageHelper : MonoBehaviour
{
	[SerializeField, NamedText]
	private string m_hardCurrencyButtonText;

	[SerializeField, NamedText]
	private string m_softCurrencyButtonText;

	[SerializeField]
	private tk2dTextMesh m_buttonTextMesh;

	[SerializeField]
	private tk2dTextMesh m_bodyTextMesh;

	public void Setup ( string text, int value, PurchaseCurrency currencyType )
	{
		// For example, a value of 50 with HardCurrency places 50 into {0} of the hard-currency
		// format.
		if ( currencyType == PurchaseCurrency.HardCurrency )
		{
			m_buttonTextMesh.text = string.Format(LanguageProvider.Instance.GetNamedTextImmediate(m_hardCurrencyButtonText), value);
		}
		else
		{
			m_buttonTextMesh.text = string.Format(LanguageProvider.Instance.GetNamedTextImmediate(m_softCurrencyButtonText), value);	
		}

		m_bodyTextMesh.text = text;
	}
}
