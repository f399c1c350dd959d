/*
 * Shows a sliding window of up to three upcoming targets of an ordered harvest rule. Start clears
 * the grid, waits one frame, then creates three items and lays them out. Each frame, while the
 * orientation component says to show, item i shows the target at index i plus the controller's
 * current progress, with its required total and the controller's counter. Items whose index is
 * past the last target are deactivated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZalviZo;

public class ShowOrderedHarvestDetails : MonoBehaviour
{
    [SerializeField]
    private GameObject m_harvestDetailsPrefab;
    [SerializeField]
    private GameBoard m_boardController;
    [SerializeField]
    private GameRuleOrderedExactHarvest m_orderedHarvestController;
    [SerializeField]
    private LayoutGrid m_layoutGrid;
    [SerializeField]
    private ShowAndHideBasedOnOrientation m_showHideOrientationComponent = null;

    List<GameObject> m_createdObjects = new List<GameObject>();
    
	private IEnumerator Start ()
    {
        m_layoutGrid.ClearChildren();

        yield return null;

        m_createdObjects.Clear();

        // The window is always three items, whatever the number of targets.
        for (int i = 0; i < 3; i++)
        {
            GameObject newItem = Instantiate(m_harvestDetailsPrefab) as GameObject;
            newItem.transform.parent = m_layoutGrid.transform;
            newItem.transform.localScale = m_harvestDetailsPrefab.transform.localScale;
            m_createdObjects.Add(newItem);
        }
        m_layoutGrid.RepositionChildren();
        m_showHideOrientationComponent.ForceRefresh();
	}

    private void Update()
    {
        GameRules.RuleData rules = Singleton<SelectedLevel>.Instance.Get().GetBoard().m_ruleData;

        if (m_showHideOrientationComponent.GetShouldShowNow())
        {
            for (int i = 0; i < m_createdObjects.Count; i++)
            {
                int progress = m_orderedHarvestController.GetCurrentProgress();
                int rulesIndex = i + progress;
                // onLastOne is true when rulesIndex is still in range. For example, with progress
                // 4 and five targets, item 0 shows target 4, and items 1 and 2 get indices 5 and 6
                // and are hidden.
                bool onLastOne = rulesIndex < rules.m_harvestTargets.Length;
                GameObject currentTarget = m_createdObjects[i];

                currentTarget.SetActive(onLastOne);
                if (onLastOne)
                {
                    int total = rules.m_harvestTargets[rulesIndex].m_totalRequired;

                    Harvestable h = null;
                    // A target with no harvestable references gives the item a null harvestable.
                    if( rules.m_harvestTargets[rulesIndex].m_harvestableREFs.Length > 0 )
                    {
                        h = rules.m_harvestTargets[rulesIndex].m_harvestableREFs[0].Get();
                    }

                    SmartCounter counter = m_orderedHarvestController.GetCounterFor(rulesIndex);
                    currentTarget.GetComponent<HarvestTypeDetails>().SetUpFor(h, total, counter);
                }
            }
        }
    }
}
