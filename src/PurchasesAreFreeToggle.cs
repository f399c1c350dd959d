/*
 * Adds a Purchases-tab checkbox for SettingsModel.PurchasesAreFree, which stores the value and
 * notifies DebugPanelMediator only on the GUI pass where a click changed it.
 */
using UnityEngine;


public class PurchasesAreFreeToggle : DebugPanelElement
{
    public override DebugPanel.DebugPanelTabs GetTab()
    {
        return DebugPanel.DebugPanelTabs.Purchases;
    }
    
    public override void DisplayGUI()
    {
        bool purchasesAreFree = GUILayout.Toggle(SaveData.Instance.SettingsModel.PurchasesAreFree, "Purchases are free");
        if (purchasesAreFree != SaveData.Instance.SettingsModel.PurchasesAreFree)
        {
            SaveData.Instance.SettingsModel.PurchasesAreFree = purchasesAreFree;
            DebugPanelMediator.Instance.HandleDebugSettingsChanged();
        }
    }
}
