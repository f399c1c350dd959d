using UnityEngine;

/// <summary>
/// Script for the google play game services button.
/// </summary>
public class ShowGooglePlayGameServicesButtonController : MonoBehaviour
{

    [SerializeField]
    private tk2dUIItem m_uiItem;

    // Use this for initialization
    void Start()
    {
        m_uiItem.OnClick += HandleClick;
    }

    /// <summary>
    /// Clicks are subscribed but do nothing.
    /// </summary>
    void HandleClick()
    {
    }

}
