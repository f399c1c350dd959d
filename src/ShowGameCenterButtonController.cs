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
    /// Opens the platform's own achievements screen.
    /// </summary>
    void HandleClick()
    {
        ZalviZo.Singleton<AchievementsAPI>.Instance.ShowNativeAchievementUI();
    }

}
