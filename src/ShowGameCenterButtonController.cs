using UnityEngine;

/// <summary>
/// Script for the game center button.
/// </summary>
public class ShowGameCenterButtonController : MonoBehaviour {

    [SerializeField]
    private tk2dUIItem m_uiItem;

	// Use this for initialization
	void Start () {
        m_uiItem.OnClick += HandleClick;
	}

    /// <summary>
    /// Clicks are subscribed but do nothing.
    /// </summary>
    void HandleClick()
    {
    }

}
