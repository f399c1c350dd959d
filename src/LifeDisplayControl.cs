/*
 * Shows the player's lives as value over maximum on a button. When the button is clicked with no
 * popup or map sequence in the way, it opens either the get-lives popup or the cannot-get-lives
 * popup, depending on whether lives can be refilled. The text is rebuilt only when something
 * changed, except at zero lives, where a countdown may be shown instead.
 */
using UnityEngine;
using ZalviZo;

public class LifeDisplayControl : MonoBehaviour
{
    [SerializeField]
    private tk2dUIItem m_lifeButton;

    [SerializeField]
    private tk2dTextMesh m_livesValueText;

	[SerializeField]
	private GameObject m_getLivesPopup;

	[SerializeField]
	private GameObject m_cannotGetLivesPopup;

	[SerializeField]
	private GameObject m_lifeButtonHideHierarchy;
    
    /// <summary>
    /// Starting at -1 makes sure the text is written on the first frame after save data is
    /// initialised, for any non-negative count.
    /// </summary>
    private int m_lastVal = -1;
    private int m_lastTotal = -1;
    
    void Start()
    {
        m_lifeButton.OnClick += GetMoreLives;
    }

    public void GetMoreLives()
    {
        if (!Singleton<UIPopupManager>.Instance.IsCurrentlyShowingPopup && !Singleton<GameFlowCoordinator>.Instance.GetIsMapSequencePlaying())
        {
            if (Singleton<SaveData>.Instance.StatusModel.CanRefillLives())
            {
                Singleton<UIPopupManager>.Instance.DisplayPopup(m_getLivesPopup);
            }
            else
            {
                Singleton<UIPopupManager>.Instance.DisplayPopup(m_cannotGetLivesPopup);
            }
        }
    }

    void Update()
    {
        m_lifeButton.enabled = !Singleton<UIPopupManager>.Instance.IsCurrentlyShowingPopup;

        if (Singleton<SaveData>.Instance.Initialised)
        {
            int val = Singleton<SaveData>.Instance.StatusModel.GetLives();
            int total = Singleton<SaveData>.Instance.StatusModel.GetMaxLives();

            // At zero lives the text is refreshed every frame, because the replenish countdown
            // keeps changing while the counts stay the same.
            if (m_lastVal != val || m_lastTotal != total || val == 0)
            {
				if (val == 0)
				{
					string timeUntilReplenishLivesString = Singleton<SaveData>.Instance.StatusModel.GetTimeUntilLivesReplenishString();
					if (!string.IsNullOrEmpty(timeUntilReplenishLivesString))
					{
						m_livesValueText.text = timeUntilReplenishLivesString;
					}
					else
					{
						m_livesValueText.text = val.ToString() + " / " + total.ToString();
					}
				}
				else
				{
					m_livesValueText.text = val.ToString() + " / " + total.ToString();
				}

				if (val == 0)
				{
					m_lifeButtonHideHierarchy.SetActive(true);
				}
				else
				{
					m_lifeButtonHideHierarchy.SetActive(false);
				}

                m_lastVal = val;
				m_lastTotal = total;
			}
		}
	}

    void OnDestroy()
    {
        m_lifeButton.OnClick -= GetMoreLives;
    }
}
