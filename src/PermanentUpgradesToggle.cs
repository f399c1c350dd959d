/*
 * Adds a debug panel section on the Purchases tab. It shows the preserve-on-sync setting and one
 * checkbox per permanent upgrade in SaveData.Instance.BoostModel, each tied to a string key.
 * DisplayGUI is immediate-mode GUI and runs on each GUI pass, drawing every toggle from the saved
 * state. GUILayout.Toggle returns the flipped value only on the pass where the box was clicked.
 * Each block writes back only when that value differs from the saved one and then calls
 * HandleDebugSettingsChanged, so the mediator hears of real changes and not of every redraw.
 */
using UnityEngine;


public class PermanentUpgradesToggle : DebugPanelElement
{
    public override DebugPanel.DebugPanelTabs GetTab()
    {
        return DebugPanel.DebugPanelTabs.Purchases;
    }
    
    public override void DisplayGUI()
    {
        // The setting is read twice: once to draw the box and once to detect whether the click
        // changed it.
        bool preservePermUpgrade = GUILayout.Toggle(SaveData.Instance.SettingsModel.PreservePermanentUpgradesOnSync, "Preserve permanent upgrades on sync?");
        if (preservePermUpgrade != SaveData.Instance.SettingsModel.PreservePermanentUpgradesOnSync)
        {
            SaveData.Instance.SettingsModel.PreservePermanentUpgradesOnSync = preservePermUpgrade;
            // Runs after the setting is written, so anything reacting to the notification reads
            // the new value.
            DebugPanelMediator.Instance.HandleDebugSettingsChanged();
        }
        GUILayout.Label("NB: Turn this OFF if you are logged in to Facebook and wish to reset your permanent upgrades");

        // Leaves a 5-pixel gap between the sync setting and the upgrade list.
        GUILayout.Space(5);

        // The six super combo blocks reuse unlockSupercombo; each assignment replaces the previous
        // value before its own comparison, so nothing carries over between colours.
        bool unlockSupercombo = GUILayout.Toggle(SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("redSuperCombo"), "Super combo: red");
        if (unlockSupercombo != SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("redSuperCombo"))
        {
            // The setter takes the new state first and then the key, while the getter takes only
            // the key.
            SaveData.Instance.BoostModel.SetHasPurchasedPermanentUpgrade(unlockSupercombo, "redSuperCombo");
            DebugPanelMediator.Instance.HandleDebugSettingsChanged();
        }

        // The yellow and later colour blocks repeat the red block with only the key and the label
        // changed.
        unlockSupercombo = GUILayout.Toggle(SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("yellowSuperCombo"), "Super combo: yellow");
        if (unlockSupercombo != SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("yellowSuperCombo"))
        {
            SaveData.Instance.BoostModel.SetHasPurchasedPermanentUpgrade(unlockSupercombo, "yellowSuperCombo");
            DebugPanelMediator.Instance.HandleDebugSettingsChanged();
        }

        unlockSupercombo = GUILayout.Toggle(SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("greenSuperCombo"), "Super combo: green");
        if (unlockSupercombo != SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("greenSuperCombo"))
        {
            SaveData.Instance.BoostModel.SetHasPurchasedPermanentUpgrade(unlockSupercombo, "greenSuperCombo");
            DebugPanelMediator.Instance.HandleDebugSettingsChanged();
        }

        unlockSupercombo = GUILayout.Toggle(SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("blueSuperCombo"), "Super combo: blue");
        if (unlockSupercombo != SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("blueSuperCombo"))
        {
            SaveData.Instance.BoostModel.SetHasPurchasedPermanentUpgrade(unlockSupercombo, "blueSuperCombo");
            DebugPanelMediator.Instance.HandleDebugSettingsChanged();
        }

        unlockSupercombo = GUILayout.Toggle(SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("orangeSuperCombo"), "Super combo: orange");
        if (unlockSupercombo != SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("orangeSuperCombo"))
        {
            SaveData.Instance.BoostModel.SetHasPurchasedPermanentUpgrade(unlockSupercombo, "orangeSuperCombo");
            DebugPanelMediator.Instance.HandleDebugSettingsChanged();
        }

        unlockSupercombo = GUILayout.Toggle(SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("purpleSuperCombo"), "Super combo: purple");
        if (unlockSupercombo != SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("purpleSuperCombo"))
        {
            SaveData.Instance.BoostModel.SetHasPurchasedPermanentUpgrade(unlockSupercombo, "purpleSuperCombo");
            DebugPanelMediator.Instance.HandleDebugSettingsChanged();
        }

        // firstIncreaseLifeCap and increaseLifeCap are separate keys with separate boxes; this
        // code changes one without touching the other.
        bool unlockIncreaseLifeCap = GUILayout.Toggle(SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("firstIncreaseLifeCap"), "First increase life cap");
        if (unlockIncreaseLifeCap != SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("firstIncreaseLifeCap"))
        {
            SaveData.Instance.BoostModel.SetHasPurchasedPermanentUpgrade(unlockIncreaseLifeCap, "firstIncreaseLifeCap");
            DebugPanelMediator.Instance.HandleDebugSettingsChanged();
        }

        unlockIncreaseLifeCap = GUILayout.Toggle(SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("increaseLifeCap"), "Increase life cap");
        if (unlockIncreaseLifeCap != SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("increaseLifeCap"))
        {
            SaveData.Instance.BoostModel.SetHasPurchasedPermanentUpgrade(unlockIncreaseLifeCap, "increaseLifeCap");
            DebugPanelMediator.Instance.HandleDebugSettingsChanged();
        }

        // Within a block, the key string must be the same in the Toggle, the comparison and the
        // setter; to add an upgrade, copy a block and change all three plus the label.
        bool unlockCurrencyEarnedMultiplier = GUILayout.Toggle(SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("currencyEarnedMultiplier"), "Soft currency multiplier");
        if (unlockCurrencyEarnedMultiplier != SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("currencyEarnedMultiplier"))
        {
            SaveData.Instance.BoostModel.SetHasPurchasedPermanentUpgrade(unlockCurrencyEarnedMultiplier, "currencyEarnedMultiplier");
            DebugPanelMediator.Instance.HandleDebugSettingsChanged();
        }

        // The cooldown blocks and those after them follow the same compare-then-write pattern.
        // Each block stands alone, so reordering blocks only changes the order on screen.
        bool unlockReduceCooldownRemovePiece = GUILayout.Toggle(SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("reduceCooldownRemovePiece"), "Reduce cooldown: Remove piece");
        if (unlockReduceCooldownRemovePiece != SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("reduceCooldownRemovePiece"))
        {
            SaveData.Instance.BoostModel.SetHasPurchasedPermanentUpgrade(unlockReduceCooldownRemovePiece, "reduceCooldownRemovePiece");
            DebugPanelMediator.Instance.HandleDebugSettingsChanged();
        }

        bool unlockReduceCooldownSwapPieces = GUILayout.Toggle(SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("reduceCooldownSwapPieces"), "Reduce cooldown: swap pieces");
        if (unlockReduceCooldownSwapPieces != SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("reduceCooldownSwapPieces"))
        {
            SaveData.Instance.BoostModel.SetHasPurchasedPermanentUpgrade(unlockReduceCooldownSwapPieces, "reduceCooldownSwapPieces");
            DebugPanelMediator.Instance.HandleDebugSettingsChanged();
        }

        // Every box is drawn on each pass whatever the other boxes hold; no upgrade here depends
        // on another.
        bool unlockEarnFreeContinues = GUILayout.Toggle(SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("earnFreeContinues"), "Free continues");
        if (unlockEarnFreeContinues != SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("earnFreeContinues"))
        {
            SaveData.Instance.BoostModel.SetHasPurchasedPermanentUpgrade(unlockEarnFreeContinues, "earnFreeContinues");
            DebugPanelMediator.Instance.HandleDebugSettingsChanged();
        }

        // The label of this last block differs from its key; the key, not the label, ties the box
        // to the saved upgrade.
        bool unlockExtraMovesOnStart = GUILayout.Toggle(SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("extraMovesOnStart"), "Permanent extra moves");
        if (unlockExtraMovesOnStart != SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("extraMovesOnStart"))
        {
            SaveData.Instance.BoostModel.SetHasPurchasedPermanentUpgrade(unlockExtraMovesOnStart, "extraMovesOnStart");
            DebugPanelMediator.Instance.HandleDebugSettingsChanged();
        }
    }
}
