/*
 * Opens the Facebook popup on click and shows m_hierarchy only while the player is not logged in
 * to Facebook.
 */
using UnityEngine;

using ZalviZo;

public class ShowFacebookPopupButtonController : MonoBehaviour
{
    [SerializeField]
    private tk2dUIItem m_uiItem;

    [SerializeField]
    private GameObject m_facebookPopupPrefab;

    [SerializeField]
    private GameObject m_hierarchy;

    /// <summary>
    /// Starting true means CustomActivate is called only when the state differs from the last one
    /// applied; the first call happens when a login is seen.
    /// </summary>
    private bool m_isShowing = true;

    void Start()
    {
        m_uiItem.OnClick += HandleClick;
    }

    void HandleClick()
    {
        Singleton<UIPopupManager>.Instance.DisplayPopup(m_facebookPopupPrefab);
    }

    void OnDestroy()
    {
        m_uiItem.OnClick -= HandleClick;
    }

    void Update()
    {
        if (m_hierarchy != null)
        {
            bool shouldShow = !ZalviZo.Singleton<ZalviZo.FacebookManager>.Instance.IsLoggedInToFacebook();

            if (shouldShow != m_isShowing)
            {
                m_hierarchy.CustomActivate(shouldShow);
                m_isShowing = shouldShow;
            }
        }
    }
}
