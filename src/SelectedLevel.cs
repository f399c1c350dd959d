/*
 * Holds the level the player chose and scores results against that level's star thresholds.
 */
using ZalviZo;

public class SelectedLevel : Singleton<SelectedLevel>
{
    private LevelReference m_selectedLevel;

	public LevelReference Get()
    {
        return m_selectedLevel;
    }

    /// <summary>
    /// Set must have been called first. Example: with thresholds of 1000 and 2000, a score of 900
    /// gives 1 star, 1500 gives 2 and 2000 gives 3.
    /// </summary>
    public int GetStarsAchievedForScore(int score)
    {
		GameRules.RuleData ruleData = SelectedLevel.Instance.Get().GetBoard().m_ruleData;
		// Awarded 1 star for completing the level, so start off with 1 instead of 0
		int numberOfStars = 1;
		int target1 = ruleData.m_twoStarScore;
		if (score >= target1)
        {
			numberOfStars++;
		}
		int target2 = ruleData.m_threeStarScore;
		if (score >= target2)
        {
			numberOfStars++;
		}
		return numberOfStars;
	}

	public void Set(LevelReference selection)
    {
        m_selectedLevel = selection;
    }
}
