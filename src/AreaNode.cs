/*
 * Drives one area entry on the mini map. Initialise looks up the area's definition and level
 * range, picks the friend node set that matches its level count, hooks up the click handler and
 * then calls Refresh. Refresh works out the unlocked state and how far through the area the saved
 * current level is, updates the stars text and icon, and applies both to the locked and unlocked
 * hierarchies and the clipped tube sprite. DisplayFriends spawns friend displays under the
 * per-level nodes, and ClearFriends, which Refresh calls first, destroys them. Initialise must run
 * before Refresh or DisplayFriends, since both read the level range it stores.
 */
using System.Collections.Generic;
using ZalviZo;
using System.Linq;
using UnityEngine;

public class AreaNode : MonoBehaviour
{
    [SerializeField]
    tk2dTextMesh m_nameText;

    [SerializeField]
    tk2dTextMesh m_starsText;

    [SerializeField]
    tk2dUIItem m_uiItem;

    [SerializeField]
    tk2dSprite m_areaIconSprite;

    int m_areaIndex;
    AreaDefinition m_areaDefinition;

    [SerializeField]
    GameObject m_lockedHierarchy;

    [SerializeField]
    GameObject m_unlockedHierarchy;

    [SerializeField]
    tk2dClippedSprite m_tubeClippedSprite;

    [SerializeField]
    GameObject m_friendDisplayPrefab;

    [SerializeField]
    MiniMapFriendNode[] m_friendNodesTenLevels;

    [SerializeField]
    MiniMapFriendNode[] m_friendNodesFifteenLevels;

    /// <summary>
    /// Per-level anchor nodes, indexed by level offset within the area; DisplayFriends indexes it
    /// from 0 to m_numLevels - 1, so the chosen array needs at least that many entries.
    /// </summary>
    List<MiniMapFriendNode> m_friendNodesForThisArea;
    /// <summary>
    /// Holds only the most recently spawned display; the full set is in m_friendMapDisplays.
    /// </summary>
    FriendMapDisplay m_friendMapDisplay = null;
    List<FriendMapDisplay> m_friendMapDisplays = new List<FriendMapDisplay>();

    bool m_isUnlocked = false;
    /// <summary>
    /// Fraction from 0 to 1 of this area's levels the player has passed; it drives the tube fill
    /// height.
    /// </summary>
    float m_progressThroughAreaAsFloat;

    MiniMapPopulator m_mapPopulator;
    tk2dUIScrollableArea m_scrollArea;

    int m_startLevelIndex;
    int m_numLevels;

    public void Initialise(int areaIndex, MiniMapPopulator mapPopulator, tk2dUIScrollableArea scrollArea)
    {
        m_mapPopulator = mapPopulator;
        m_scrollArea = scrollArea;
        m_areaIndex = areaIndex;

        AllAreaData allLocationData = AreaDataManager.Instance.GetAllAreaData(null);
        m_areaDefinition = allLocationData.GetArea(areaIndex);
        m_startLevelIndex = allLocationData.GetStartLevelIndexForAreaDefinition(m_areaDefinition);
        m_numLevels = m_areaDefinition.GetNumLevels();
  
        // Only areas with exactly 10 levels use the ten-node layout; any other level count uses
        // the fifteen-node layout.
        if(m_areaDefinition.GetNumLevels() == 10)
        {
            m_friendNodesForThisArea = m_friendNodesTenLevels.ToList();
        }
        else
        {
            m_friendNodesForThisArea = m_friendNodesFifteenLevels.ToList();
        }

        m_uiItem.OnClick += HandleClick;

        if(m_nameText != null)
        {
            // The localized area name is used as a format string taking the 1-based first and last
            // level numbers, e.g. start index 10 with 15 levels gives 11 and 25.
            m_nameText.text = string.Format(LanguageProvider.Instance.GetNamedTextImmediate(m_areaDefinition.GetAreaName()), m_startLevelIndex + 1, m_startLevelIndex + m_numLevels);
        }

        Refresh();
    }

    public void Refresh()
    {
        ClearFriends();

        // The unlock-all setting overrides progress; otherwise the area unlocks once the current
        // level index reaches its first level.
        if(SaveData.Instance.SettingsModel.UnlockAllLevels)
        {
            m_isUnlocked = true;
        }
        else if (SaveData.Instance.StatusModel.CurrentLevel >= m_startLevelIndex)
        {
            m_isUnlocked = true;
        }
        else
        {
            m_isUnlocked = false;
        }

        // Example: start 10, 10 levels, current level 13 gives (13 - 10) / 10 = 0.3; a current
        // level before the area gives a negative value clamped to 0, and one past it clamps to 1.
        m_progressThroughAreaAsFloat = Mathf.Clamp01((SaveData.Instance.StatusModel.CurrentLevel - m_startLevelIndex) * 1f / m_numLevels);

        if(m_starsText != null)
        {
            // The maximum shown is three stars per level, so a 10-level area shows x/30.
            m_starsText.text = AreaDataManager.Instance.GetPlayerStarsForArea(null, m_areaIndex) + "/" + (m_numLevels * 3);
        }

        if(m_areaIconSprite != null)
        {
            m_areaIconSprite.SetSprite("Icon_" + m_areaDefinition.GetSceneName());
        }

        DisplayProgressState();
    }

    public void ClearFriends()
    {
        // The null check skips entries whose objects Unity has already destroyed.
        foreach(FriendMapDisplay display in m_friendMapDisplays)
        {
            if(display != null)
            {
                Destroy(display.gameObject);
            }
        }
        m_friendMapDisplays.Clear();
        m_friendMapDisplay = null;
    }

    /// <summary>
    /// Spawns one display for each level that has friends on it. Every spawned display is kept in
    /// m_friendMapDisplays, so ClearFriends destroys all of them.
    /// </summary>
    public void DisplayFriends(List<PlayerStatusModel> friendStatusModels)
    {
        if(friendStatusModels.Count > 0)
        {
            for(int i = 0; i < m_numLevels; ++ i)
            {
                // get friends for this level. level is offset by area start level
                int levelIndex = m_startLevelIndex + i;
                // Friends are matched by absolute level index, while i stays the offset used to
                // pick the anchor node.
                List<PlayerStatusModel> friendsAtThisLevel = friendStatusModels.Where(x => x.CurrentLevel == i + m_startLevelIndex).ToList();

                if(friendsAtThisLevel.Count > 0)
                {
                    GameObject friendDisplayInstance = SpawningHelpers.InstantiateUnderWithPrefabTransforms(m_friendNodesForThisArea[i].GetPrefab(), m_friendNodesForThisArea[i].transform);
                    
                    m_friendMapDisplay = friendDisplayInstance.GetComponent<FriendMapDisplay>();
                    m_friendMapDisplays.Add(m_friendMapDisplay);

                    // The depth offset grows by 10 per absolute level index, so displays on later
                    // levels get larger offsets.
                    m_friendMapDisplay.IncrementDepth(levelIndex * 10);
                    m_friendMapDisplay.DisplayFriends(friendsAtThisLevel);
                }
            }
        }
    }

    void DisplayProgressState()
    {
        m_lockedHierarchy.SetActive(!m_isUnlocked);
        m_unlockedHierarchy.SetActive(m_isUnlocked);

        Rect rect = m_tubeClippedSprite.ClipRect;
        // The progress fraction is used directly as the clip height, so the visible part of the
        // tube grows with progress.
        rect.height = m_progressThroughAreaAsFloat;
        m_tubeClippedSprite.ClipRect = rect;
    }

    void HandleClick()
    {
        // Clicks are ignored while the scroll area is being interacted with, so ending a scroll
        // over a node does not open it; locked areas never navigate.
        if(!m_scrollArea.GetIsBeingInteractedWith() && m_isUnlocked)
        {
            m_mapPopulator.GoToAreaDefinition(m_areaIndex);
        }
    }

    void OnDestroy()
    {
        // Removes the handler added in Initialise, so the UI item no longer calls into this
        // destroyed component.
        m_uiItem.OnClick -= HandleClick;
    }

}
