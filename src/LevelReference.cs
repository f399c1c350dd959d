/*
 * Identifies a level by level-set name and index and loads its board from the area data on demand,
 * reloading the cached board once the asset version moves past the one it was loaded at; a second
 * constructor wraps a ready board instead. Only the set name and index are marked for
 * serialization, so a deserialized instance has no cached board and has tracking off until it is
 * used.
 */
using System;
using UnityEngine;
using ZalviZo;

[Serializable]
public class LevelReference
{
    [SerializeField]
    private int m_identifierIndex;

    [SerializeField]
    private string m_levelSetIdentifier;

    private bool m_shouldTrackAnalytics;

    private int m_gotAtVersion;

    private BoardTemplate m_boardTemplate;

    public LevelReference(string levelSet, int index)
    {
        m_shouldTrackAnalytics = true;

        m_levelSetIdentifier = levelSet;
        m_identifierIndex = index;

        RefreshBoardTemplateCache();
    }

    /// <summary>
    /// A board outside the level sets (today's daily challenge): it keeps its board and is not
    /// tracked in progress or analytics.
    /// </summary>
    public LevelReference(BoardTemplate board)
    {
        m_boardTemplate = board;
        // With int.MaxValue no asset version can exceed it, so the refresh never replaces the
        // given board.
        m_gotAtVersion = int.MaxValue;
    }

    private void RefreshBoardTemplateCache()
    {
        // force an update when the assets change
        if (m_boardTemplate == null || AssetArbitrator.Instance.GetCurrentVersion() > m_gotAtVersion)
        {
            // The version is recorded before loading, so the next check compares against the
            // assets this board came from.
            m_gotAtVersion = AssetArbitrator.Instance.GetCurrentVersion();
            MapTemplate mapTemplate = AreaDataManager.Instance.GetAllAreaData(m_levelSetIdentifier).GetMapTemplate();
            m_boardTemplate = mapTemplate.GetBoardForLevelIndex(m_identifierIndex);
        }
    }

    public BoardTemplate GetBoard()
    {
        RefreshBoardTemplateCache();
        return m_boardTemplate;
    }

    public bool GetShouldTrack()
    {
        return m_shouldTrackAnalytics;
    }

    public int GetIndex()
    {
        return m_identifierIndex;
    }

    public string GetHighScoreTableName()
    {
        if (string.IsNullOrEmpty(m_levelSetIdentifier))
        {
            return m_identifierIndex.ToString();
        }

        // Example: set "Forest" and index 3 give "Forest3", while an empty or null set gives just
        // "3". GetLookUpKey builds the same string.
        return m_levelSetIdentifier + m_identifierIndex.ToString();
    }

    public string GetLevelSet()
    {
        return m_levelSetIdentifier;
    }

    public string GetLookUpKey()
    {
        if (string.IsNullOrEmpty(m_levelSetIdentifier))
        {
            return m_identifierIndex.ToString();
        }

        return m_levelSetIdentifier + m_identifierIndex.ToString();
    }

    public string GetId()
    {
        RefreshBoardTemplateCache();
        return m_boardTemplate.GetId();
    }
}
