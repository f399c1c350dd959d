using UnityEngine;

using Parse;

using ZalviZo;

public class ReceivedWatchBrewPopup : MonoBehaviour
{
	[SerializeField]
	private UIPopUp m_popup = null;

	[SerializeField]
	private tk2dUIItem m_uiItem = null;

	[SerializeField]
	private tk2dTextMesh m_textMesh = null;

	[SerializeField]
	[NamedText]
	private string m_namedTextKey = null;
	
	private int m_numberOfPotionsReceived = -1;

	/// <summary>
	/// Must run before the player can accept: it stores the potion count and subscribes the button,
	/// which is never unsubscribed.
	/// </summary>
	public void Setup(int numberOfPotions)
	{
		m_numberOfPotionsReceived = numberOfPotions;

		m_uiItem.OnClick += AcceptBrew;

		string text = LanguageProvider.Instance.GetNamedTextImmediate(m_namedTextKey);
		m_textMesh.text = string.Format(text, GetNumberOfGems());
	}

	private int GetNumberOfGems()
	{
		// Gems equal the configured gems per potion times potions, e.g. 5 per potion and 3 potions
		// gives 15; before Setup the count is -1.
		return Configuration.Current.MiscData.NumGemsFromWatchBrew * m_numberOfPotionsReceived;
	}

	private void AcceptBrew()
	{
		CurrencyManager.Instance.AwardCurrency(PurchaseCurrency.HardCurrency, GetNumberOfGems());

		AmplitudeAnalytics.Instance.OnReceivePotionFromWatch(m_numberOfPotionsReceived);

		m_popup.DismissPopup();
	}
}
