using UnityEngine;
using ZalviZo;

/// <summary>
/// Popup that lists every achievement in the save data, one AchievementDisplayItem each, in a
/// scrollable grid. Each item shows its own progress and reward and claims the reward itself.
/// </summary>
public class ShowAchievementsPopup : UIPopUp
{
    /// <summary>A prefab holding an AchievementDisplayItem.</summary>
    [SerializeField]
    private GameObject m_achievementItemPrefab = null;

    [SerializeField]
    private LayoutGrid m_layoutGrid = null;

    [SerializeField]
    private tk2dUIScrollableArea m_scrollableArea = null;

    public override void SetupPopup(UIPopupData data)
    {
        base.SetupPopup(data);

        // Items keep the order the achievement data lists them in.
        foreach (AchievementInstance achievement in Singleton<SaveData>.Instance.AchievementsModel.AchievementsById.Values)
        {
            GameObject item = SpawningHelpers.InstantiateUnderWithIdentityTransforms(m_achievementItemPrefab, m_layoutGrid.transform);
            item.GetComponent<AchievementDisplayItem>().Initialise(achievement, this);
        }
        m_layoutGrid.RepositionChildren();

        // Measured after repositioning, so the scroll range covers every item.
        m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();
        m_scrollableArea.Value = 0.0f;
    }
}
