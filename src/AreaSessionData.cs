/// <summary>
/// Holds which area is currently selected: an index plus an optional level set name, and whether a
/// name is present marks the selection as an event area. GetCurrentlySelectedAreaDefinition
/// resolves both values through the AreaDataManager singleton.
/// </summary>
public class AreaSessionData
{
    private int m_currentAreaIndex;
    private string m_currentLevelSetName;
    private bool m_isEventArea;

    public int GetAreaDefinitionIndex()
    {
        return m_currentAreaIndex;
    }

    /// <summary>
    /// Sets the current area used
    /// </summary>
	/// <param name="index">area index</param>
    public void SetAreaDefinitionIndex(int index)
    {
        m_currentAreaIndex = index;

    }

    public string GetCurrentLevelSet()
    {
        return m_currentLevelSetName;
    }

    public void SetCurrentLevelSetName(string levelSetName)
    {
        // The event flag comes only from whether a name is given, so callers cannot set it on its
        // own. Null clears the flag and any other value sets it.
        if (levelSetName != null)
        {
            SetIsEventArea(true);
        }
        else
        {
            SetIsEventArea(false);
        }

        m_currentLevelSetName = levelSetName;
    }

    private void SetIsEventArea(bool isEvent)
    {
        m_isEventArea = isEvent;
    }

    public bool GetIsEventArea()
    {
        return m_isEventArea;
    }

    public AreaDefinition GetCurrentlySelectedAreaDefinition()
    {
        // Both the level set name, possibly null, and the index are passed as they are, so the
        // lookup sees the same event and non-event choice made in SetCurrentLevelSetName.
        return ZalviZo.Singleton<AreaDataManager>.Instance.GetAreaDefinition(m_currentLevelSetName, m_currentAreaIndex);
    }
}
