/*
 * Holds one level set's map template, ordered areas, level-set reference and completion reward,
 * and converts between flat level indices and areas. Each area covers a contiguous run of its
 * level count, in array order.
 */
using UnityEngine;
using System;

[System.Serializable]
public class RewardCooldownBonus
{
    public int m_numberOfStars;
    public int m_cooldownTotalHours;
}

[System.Serializable]
public class AllAreaData : UnityEngine.ScriptableObject
{
    [SerializeField]
    MapTemplate m_mapTemplate;
    [SerializeField]
    AreaDefinition[] m_areaDefinitions;
    [SerializeField]
    string m_levelSetReference;
    [SerializeField]
    PlayerReward m_playerReward;

    public MapTemplate GetMapTemplate()
    {
        return m_mapTemplate;
    }

    public PlayerReward GetCompletionReward()
    {
        return m_playerReward;
    }

    public string GetLevelSetReference()
    {
        return m_levelSetReference; 
    }

    public AreaDefinition GetArea(int index)
    {
        return m_areaDefinitions[index];
    }

    public int GetNumAreas()
    {
        return m_areaDefinitions.Length;
    }

    /// <summary>
    /// Adds up the level counts of the areas before ad. Matching uses ==, so ad should be an
    /// element of this array; if none matches, the result is the total level count.
    /// </summary>
    public int GetStartLevelIndexForAreaDefinition(AreaDefinition ad)
    {
        int startIndex = 0;
        foreach (AreaDefinition t in m_areaDefinitions)
        {
            if (t == ad)
            {
                return startIndex;
            }
            startIndex += t.GetNumLevels();
        }
        return startIndex;
    }
    
    /// <summary>
    /// Walks the cumulative bounds: with areas of 10 and 15 levels, index 12 fails 12&lt;10, then
    /// passes 12&lt;25 and returns the second area. Past-the-end indices give null, and negative
    /// ones give the first area.
    /// </summary>
    public AreaDefinition GetAreaDefinitionFor(int levelIndex)
    {
        int currentLevel = 0;
        int currentArea = 0;
        foreach (AreaDefinition t in m_areaDefinitions)
        {
            if (levelIndex < currentLevel + t.GetNumLevels())
            {
                return t;
            }

            ++currentArea;
            currentLevel += t.GetNumLevels();
        }
        return null;
    }

    public int GetAreaIndexFor(int levelIndex)
    {
        int currentLevel = 0;
        int currentArea = 0;
        foreach (AreaDefinition t in m_areaDefinitions)
        {
            if (levelIndex < currentLevel + t.GetNumLevels())
            {
                return currentArea;
            }

            ++currentArea;
            currentLevel += t.GetNumLevels();
        }
        // Unlike GetAreaDefinitionFor, out-of-range indices clamp to the last area; an empty array
        // yields -1.
        return m_areaDefinitions.Length - 1;
    }
}
