using UnityEngine;

public class InvisibleDebugButtonsToggle : DebugPanelElement
{
    public override DebugPanel.DebugPanelTabs GetTab()
    {
        return DebugPanel.DebugPanelTabs.Settings;
    }

    public override void DisplayGUI()
    {
        bool val = GUILayout.Toggle(ZalviZo.Singleton<DebugPanelMediator>.Instance.InvisibleDebugButtons, "Invisible Debug Buttons");

        // We don't want to set this in DebugPanelMediator directly, since it merely updates this bool
        // Instead we need to also set the consoleWindow's mobile feature
        if (val != ZalviZo.Singleton<DebugPanelMediator>.Instance.InvisibleDebugButtons)
        {
            // Goes through SetDebugButtonsInvisible so the console window follows too.
            ZalviZo.Singleton<DebugPanelMediator>.Instance.SetDebugButtonsInvisible(val);
            ZalviZo.Singleton<DebugPanelMediator>.Instance.HandleDebugSettingsChanged();
        }
    }
}
