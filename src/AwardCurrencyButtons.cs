/*
 * Purchases-tab row of two buttons that each grant 5,000 of one currency through CurrencyManager,
 * soft then hard. Each press then calls HandleDebugSettingsChanged so listeners refresh and the
 * save is synced up.
 */
using UnityEngine;

public class AwardCurrencyButtons : DebugPanelElement
{
    public override DebugPanel.DebugPanelTabs GetTab()
    {
        return DebugPanel.DebugPanelTabs.Purchases;
    }

    public override void DisplayGUI()
    {
        GUILayout.BeginHorizontal();

        if (GUILayout.Button("Award 5,000 Beans"))
        {
            ZalviZo.Singleton<CurrencyManager>.Instance.AwardCurrency(PurchaseCurrency.SoftCurrency, 5000);
            ZalviZo.Singleton<DebugPanelMediator>.Instance.HandleDebugSettingsChanged();
        }

        if (GUILayout.Button("Award 5,000 Gems"))
        {
            ZalviZo.Singleton<CurrencyManager>.Instance.AwardCurrency(PurchaseCurrency.HardCurrency, 5000);
            ZalviZo.Singleton<DebugPanelMediator>.Instance.HandleDebugSettingsChanged();
        }

        GUILayout.EndHorizontal();
    }
}
