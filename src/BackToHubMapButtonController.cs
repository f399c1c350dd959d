/*
 * Opens the map popup when the button is clicked, and shows the map button hierarchy only while
 * the current area has no current level set.
 */
using UnityEngine;
using ZalviZo;

public class BackToHubMapButtonController : MonoBehaviour
{
    [SerializeField]
    private tk2dUIItem m_uiItem;

    [SerializeField]
    private GameObject m_mapPopUp;

    [SerializeField]
    private GameObject m_mapButtonHierarchy;

    /// <summary>
    /// Starts true, so the hierarchy is first touched on the first frame that has a current level
    /// set, when it is hidden.
    /// </summary>
    private bool m_isShowing = true;

    void Start()
    {
        m_uiItem.OnClick += HandleClick;
    }

    private void HandleClick()
    {
        UIPopupManager.Instance.DisplayPopup(m_mapPopUp);
    }

    void OnDestroy()
    {
        m_uiItem.OnClick -= HandleClick;
    }

    private void Update()
    {
        if (m_mapButtonHierarchy != null)
        {
            bool shouldShow = string.IsNullOrEmpty(SessionData.Instance.GetCurrentAreaSessionData().GetCurrentLevelSet());
            if (shouldShow != m_isShowing)
            {
                m_mapButtonHierarchy.CustomActivate(shouldShow);
                m_isShowing = shouldShow;
            }
        }
    }
}
