using System;
using UnityEngine;

using ZalviZo;

public class RechargeOrPurchaseBoostPopup : MonoBehaviour
{
	[SerializeField]
	[NamedText]
	private string m_descriptionNamedTextKey;

	[SerializeField]
	private UIPopUp m_popup = null;

	[SerializeField]
	private tk2dSprite m_boostSprite = null;

	[SerializeField]
	private tk2dTextMesh m_textMesh = null;

	[SerializeField]
	private tk2dUIItem m_purchaseButton = null;

	[SerializeField]
	private CostLabelDisplayController m_costLabel = null;

	private InGameBoost m_boost = null;

	/// <summary>
	/// The purchase button dismisses this popup before calling purchaseCallback.
	/// </summary>
	public void Setup(InGameBoost boost, Action purchaseCallback)
	{
		m_boost = boost;

		BoostData data = m_boost.GetBoostData();

		m_costLabel.ShowCost(data.GetCost(), data.GetPurchaseCurrency());

		m_purchaseButton.OnClick += () =>
			{
				m_popup.DismissPopup();
				purchaseCallback();
			};

		m_boostSprite.SetSprite(data.BoostType.ToString());
	}
	
    /// <summary>
    /// Counts down the recharge time each frame and closes the popup once the boost is recharged or
    /// has no recharge time.
    /// </summary>
    private void Update()
    {
		if (m_boost != null)
		{
			BoostData data = m_boost.GetBoostData();

			TimeSpan?
				boostRechargeSpan = SaveData.Instance.BoostModel.TimeForBoostToFinishRecharging(data.GetBoostType());

			if (boostRechargeSpan.HasValue && boostRechargeSpan.Value.TotalSeconds > 0)
			{
				string text = LanguageProvider.Instance.GetNamedTextImmediate(m_descriptionNamedTextKey);
				// Only Hours, Minutes and Seconds are shown; whole days in the span are dropped.
				m_textMesh.text = string.Format(text, boostRechargeSpan.Value.Hours, boostRechargeSpan.Value.Minutes, boostRechargeSpan.Value.Seconds);
			}
			else
			{
				// Cleared before dismissing so the dismissal happens only once.
				m_boost = null;
				m_popup.DismissPopup();
			}
		}
    }
}
