/*
 * Builds one detail item under a layout grid for each harvest target in the selected level's
 * rules. Every frame it gives each item its harvestable, the remaining count and the counter from
 * the game interface's tracker. OnEnable starts a coroutine that clears the grid, waits for the
 * end of the frame, creates the items, fills them and repositions them. Update calls
 * UpdateChildren, which starts that rebuild again when the item count no longer matches the target
 * count, unless a rebuild is already running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZalviZo;

public class ShowHarvestDetails : MonoBehaviour
{
    [SerializeField] GameObject m_harvestDetailsPrefab;
    [SerializeField] private LayoutGrid m_layoutGrid;
    [SerializeField] private ShowAndHideBasedOnOrientation m_showHideOrientationComponent = null;
    private GameBoard m_boardController;
    List<GameObject> m_createdObjects = new List<GameObject>();

    /// <summary>
    /// Set for the whole rebuild coroutine. During its end-of-frame wait the item list is empty, so
    /// without this flag Update would see a count mismatch and start a second rebuild.
    /// </summary>
    private bool m_isRefreshing = false;
    
	private void Refresh ()
    {
        StartCoroutine(ClearAndRefreshLayoutGrid());
    }

    private IEnumerator ClearAndRefreshLayoutGrid()
    {
        m_isRefreshing = true;

        // When either object is inactive, nothing is rebuilt and the flag is just cleared.
        if (gameObject.activeInHierarchy && m_layoutGrid.gameObject.activeInHierarchy) // If we don't do this, LayoutGrid will complain.
        {
                // clean up, in case this is the second time through.
                m_layoutGrid.ClearChildren();
                m_createdObjects.Clear();

                yield return new WaitForEndOfFrame();

            GameRules.RuleData rules = Singleton<SelectedLevel>.Instance.Get().GetBoard().m_ruleData;

            for (int hitTargetIndex = 0; hitTargetIndex < rules.m_harvestTargets.Length; hitTargetIndex++)
            {
                GameObject newItem = Instantiate(m_harvestDetailsPrefab) as GameObject;
                newItem.transform.parent = m_layoutGrid.transform;
                newItem.transform.localScale = m_harvestDetailsPrefab.transform.localScale;
                m_createdObjects.Add(newItem);
            }

            UpdateChildren();
            m_layoutGrid.RepositionChildren();
            m_showHideOrientationComponent.ForceRefresh();
        }

        m_isRefreshing = false;
        yield return null;
    }

    private void UpdateChildren()
    {
        int index = 0;
        GameRules.RuleData rules = Singleton<SelectedLevel>.Instance.Get().GetBoard().m_ruleData;

        // the child objects have been despawned
        if (m_createdObjects.Count != rules.m_harvestTargets.Length && !m_isRefreshing)
        {
            Refresh();
            return;
        }

        if (m_showHideOrientationComponent.GetShouldShowNow())
        {
            foreach (GameRules.RuleData.HarvestTarget harvestTarget in rules.m_harvestTargets)
            {
                GameRuleHarvest.HarvestTargetTracker tracker =
                    Singleton<GUIGameInterface>.Instance.GetTrackerForHarvestable(harvestTarget.m_harvestableREFs[0]);

                int remaining = tracker.GetRemaining();

                // If there are fewer items than targets, the extra targets are skipped. Only the
                // first harvestable reference of each target is used.
                if (m_createdObjects.Count > index)
                {
                    m_createdObjects[index].GetComponent<HarvestTypeDetails>().SetUpFor(harvestTarget.m_harvestableREFs[0].Get(), remaining, tracker.SmartCounter);
                    index++;
                }
            }
        }

            
    }

    private void OnEnable()
    {
        Refresh();
    }

    private void Update()
    {
        UpdateChildren();
    }
}
