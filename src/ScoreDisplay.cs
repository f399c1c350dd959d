using System.Collections;
using UnityEngine;
using ZalviZo;

/// <summary>
/// A level's three stars with the score each one needs, on the popups before and after a round.
/// The stars the player already holds on the selected level light up one after another.
/// </summary>
public class ScoreDisplay : MonoBehaviour
{
    /// <summary>The lit star images, first to third.</summary>
    [SerializeField]
    private GameObject[] m_stars = null;

    /// <summary>The score each star needs, first to third; the first star is the level's required score.</summary>
    [SerializeField]
    private tk2dTextMesh[] m_starScoreTexts = null;

    /// <summary>In seconds, before each star lights.</summary>
    [SerializeField]
    private float m_delayBetweenStars = 0.2f;

    public IEnumerator DisplayStars(BoardTemplate board)
    {
        int[] starScores = new int[]
        {
            board.m_ruleData.m_requiredScore,
            board.m_ruleData.m_twoStarScore,
            board.m_ruleData.m_threeStarScore
        };
        for (int i = 0; i < m_starScoreTexts.Length && i < starScores.Length; i++)
        {
            m_starScoreTexts[i].text = starScores[i].ToString();
        }

        foreach (GameObject star in m_stars)
        {
            star.SetActive(false);
        }

        int starsHeld = Singleton<SaveData>.Instance.ProgressModel.GetStarsForLevel(Singleton<SelectedLevel>.Instance.Get());
        for (int i = 0; i < m_stars.Length && i < starsHeld; i++)
        {
            yield return new WaitForSeconds(m_delayBetweenStars);
            m_stars[i].CustomActivate(true);
        }
    }
}
