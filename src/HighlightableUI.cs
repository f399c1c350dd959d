using UnityEngine;
using ZalviZo;

/// <summary>
/// Finds the highlightable interface elements by name for the tutorials.
/// </summary>
public class HighlightableUI : Singleton<HighlightableUI>
{
    /// <summary>The active element with the name, or null when none is on screen.</summary>
    public HighlightableHudElement GetElement(string elementName)
    {
        if (string.IsNullOrEmpty(elementName))
        {
            return null;
        }
        foreach (HighlightableHudElement element in FindObjectsOfType<HighlightableHudElement>())
        {
            if (element.GetName() == elementName)
            {
                return element;
            }
        }
        return null;
    }
}
