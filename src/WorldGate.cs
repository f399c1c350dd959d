using UnityEngine;

/// <summary>
/// The portal button at one end of an area map, tracked over its world marker: the next-world gate
/// leads to the following area once this one is complete, the previous-world gate leads back to
/// the area before. A gate with nowhere to go is hidden, together with its marker, unless it has
/// been forced on (the first area's start portal, which the intro shows).
/// </summary>
public class WorldGate : MonoBehaviour
{
    [SerializeField]
    private GameObject m_gateHierarchy = null;

    [SerializeField]
    private tk2dUIItem m_uiItem = null;

    private bool m_isNextWorldGate;
    private Transform m_worldMarker;
    private bool m_isForcedOn;

    private void Start()
    {
        m_uiItem.OnClick += HandleClick;
    }

    private void OnDestroy()
    {
        m_uiItem.OnClick -= HandleClick;
    }

    public void SetUp(bool isNextWorldGate, Transform worldMarker)
    {
        m_isNextWorldGate = isNextWorldGate;
        m_worldMarker = worldMarker;
        Refresh();
    }

    public void ForceOn()
    {
        m_isForcedOn = true;
        Refresh();
    }

    public void Refresh()
    {
        bool show = m_isForcedOn || GetTargetAreaIndex() >= 0;
        m_gateHierarchy.SetActive(show);
        if (m_worldMarker != null)
        {
            m_worldMarker.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// The area this gate leads to in the current level set, or -1 when it leads nowhere: the
    /// next-world gate opens once the player's progress is past this area's last level and a
    /// further area exists; the previous-world gate opens in every area but the first.
    /// </summary>
    private int GetTargetAreaIndex()
    {
        AreaSessionData areaSession = SessionData.Instance.GetCurrentAreaSessionData();
        string levelSet = areaSession.GetCurrentLevelSet();
        int areaIndex = areaSession.GetAreaDefinitionIndex();
        AllAreaData allAreaData = AreaDataManager.Instance.GetAllAreaData(levelSet);
        if (allAreaData == null)
        {
            return -1;
        }

        if (!m_isNextWorldGate)
        {
            return areaIndex > 0 ? areaIndex - 1 : -1;
        }

        if (areaIndex + 1 >= allAreaData.GetNumAreas())
        {
            return -1;
        }
        AreaDefinition area = allAreaData.GetArea(areaIndex);
        int firstLevelOfNextArea = allAreaData.GetStartLevelIndexForAreaDefinition(area) + area.GetNumLevels();
        return AreaDataManager.Instance.GetLevelProgressForLevelSet(levelSet) >= firstLevelOfNextArea ? areaIndex + 1 : -1;
    }

    private void HandleClick()
    {
        // Taps are ignored while the map plays a sequence, and on a forced gate with nowhere to go.
        if (AreaMap.Instance != null && AreaMap.Instance.IsShowingSequence)
        {
            return;
        }
        int targetAreaIndex = GetTargetAreaIndex();
        if (targetAreaIndex < 0)
        {
            return;
        }

        AreaSessionData areaSession = SessionData.Instance.GetCurrentAreaSessionData();
        areaSession.SetAreaDefinitionIndex(targetAreaIndex);
        GameFlowCoordinator.Instance.SetLoadingAlreadyVisitedArea();
        SceneTransitionManager.Instance.LoadScene(areaSession.GetCurrentlySelectedAreaDefinition().GetSceneName());
    }
}
