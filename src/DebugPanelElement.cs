/*
 * Contract for panel entries: the tab they sit on and a GUI draw call.
 */
using UnityEngine;

public abstract class DebugPanelElement : MonoBehaviour
{
    public abstract DebugPanel.DebugPanelTabs GetTab();
    public abstract void DisplayGUI();
}
