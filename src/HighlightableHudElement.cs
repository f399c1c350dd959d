using UnityEngine;

/// <summary>
/// A named piece of the interface that tutorials can point at and leave pressable while the rest
/// is locked. HighlightableUI finds it by its name.
/// </summary>
public class HighlightableHudElement : MonoBehaviour
{
    [SerializeField]
    private string m_name;

    /// <summary>The button of the element; the one on this object when unset.</summary>
    [SerializeField]
    private tk2dUIItem m_uiItem;

    public string GetName()
    {
        return m_name;
    }

    /// <summary>Names an element made at run time, e.g. one shop icon per item.</summary>
    public void SetName(string elementName)
    {
        m_name = elementName;
    }

    public tk2dUIItem GetUIItem()
    {
        if (m_uiItem == null)
        {
            m_uiItem = GetComponent<tk2dUIItem>();
        }
        return m_uiItem;
    }
}
