using UnityEngine;
using ZalviZo;

/// <summary>
/// Shown when the player is short of beans for a purchase: how many beans are missing and the gems
/// that make up the shortfall. The player either goes on with the top-up or cancels; the purchase
/// sequence reads the choice and closes the popup itself.
/// </summary>
public class CannotAffordSoftCurrencyPopup : UIPopUp
{
    [SerializeField]
    private CostLabelDisplayController m_missingSoftCurrencyDisplay = null;

    /// <summary>Coloured by whether the player holds enough gems for the top-up.</summary>
    [SerializeField]
    private CostLabelDisplayController m_topUpCostDisplay = null;

    [SerializeField]
    private tk2dUIItem m_topUpButton = null;

    [SerializeField]
    private tk2dUIItem m_cancelButton = null;

    public bool PlayerHasProgressedWithTopUp { get; private set; }

    public bool PlayerHasCancelled { get; private set; }

    public override void SetupPopup(UIPopupData data)
    {
        base.SetupPopup(data);
        m_topUpButton.OnClick += HandleTopUpButtonClicked;
        m_cancelButton.OnClick += HandleCancelButtonClicked;
        OnPopupDismissed += HandleDismissed;
    }

    public void Setup(int missingSoftCurrency, int topUpCostInHardCurrency)
    {
        m_missingSoftCurrencyDisplay.ShowCost(missingSoftCurrency, PurchaseCurrency.SoftCurrency);
        m_topUpCostDisplay.ShowCost(topUpCostInHardCurrency, PurchaseCurrency.HardCurrency, true);
    }

    private void HandleTopUpButtonClicked()
    {
        if (!PlayerHasCancelled)
        {
            PlayerHasProgressedWithTopUp = true;
        }
    }

    private void HandleCancelButtonClicked()
    {
        if (!PlayerHasProgressedWithTopUp)
        {
            PlayerHasCancelled = true;
        }
    }

    /// <summary>
    /// Closed before the player chose (e.g. by code dismissing the current popup): that counts as
    /// cancelled.
    /// </summary>
    private void HandleDismissed(UIPopUp popup)
    {
        if (!PlayerHasProgressedWithTopUp)
        {
            PlayerHasCancelled = true;
        }
    }
}
