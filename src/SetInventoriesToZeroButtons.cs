/*
 * Adds Settings-tab buttons that zero the soft currency, the hard currency and the lives count,
 * each notifying DebugPanelMediator afterwards.
 */
using UnityEngine;


public class SetInventoriesToZeroButtons : DebugPanelElement
{
    public override DebugPanel.DebugPanelTabs GetTab()
    {
        return DebugPanel.DebugPanelTabs.Settings;
    }
    
    public override void DisplayGUI()
    {
        // The currency row is hidden while purchases are free; lives can be zeroed either way.
        if (!SaveData.Instance.SettingsModel.PurchasesAreFree)
        {
            GUILayout.BeginHorizontal();
            bool resetSoftCurrencyPressed = GUILayout.Button("Set Beans to 0");
            if (resetSoftCurrencyPressed)
            {
                // Spends exactly the current balance through a local purchase, so the balance ends
                // at zero: with 250 Beans, 250 is spent and 0 is left.
                CurrencyManager.Instance.DoLocalPurchase(
                    PurchaseCurrency.SoftCurrency,
                    SaveData.Instance.StatusModel.SoftCurrency,
                    null
                );

                DebugPanelMediator.Instance.HandleDebugSettingsChanged();
            }

            bool resetHardCurrencyPressed = GUILayout.Button("Set Gems to 0");
            if (resetHardCurrencyPressed)
            {
                CurrencyManager.Instance.DoLocalPurchase(
                    PurchaseCurrency.HardCurrency,
                    SaveData.Instance.StatusModel.HardCurrency,
                    null
                );

                DebugPanelMediator.Instance.HandleDebugSettingsChanged();
            }
            GUILayout.EndHorizontal();
        }

        bool resetLivesPressed = GUILayout.Button("Set Lives to 0");
        if (resetLivesPressed)
        {
            // Lives are set directly rather than spent.
            SaveData.Instance.StatusModel.Lives = 0;
            DebugPanelMediator.Instance.HandleDebugSettingsChanged();
        }
    }
}
