using ZalviZo;
using UnityEngine;

/// <summary>
/// With a moves-remaining condition, one level is counted per qualifying win; otherwise progress is
/// the next level to complete.
/// </summary>
public class LevelsCompletedAchievement : AchievementInstance
{
    protected override void UpdateProgress()
    {
        if(m_achievementDefinition.m_hasMovesRemainingCondition && Singleton<SelectedLevel>.Instance.Get() != null)
        {
            if(m_achievementDefinition.m_movesRemainingType == MovesRemainingType.NumberRemainingExactly)
            {
                // We only want to count the levels where the player completed the level with exactly the defined moves remaining
                if(Singleton<GUIGameInterface>.Instance.GetMovesRemaining() == m_achievementDefinition.m_movesRemainingValue)
                {
                    m_progress.Score += 1;
                }
            }
            else if(m_achievementDefinition.m_movesRemainingType == MovesRemainingType.NumberRemainingOrBetter)
            {
                // We only want to count the levels where the player completed the level with the defined moves remaining or better
                if(Singleton<GUIGameInterface>.Instance.GetMovesRemaining() >= m_achievementDefinition.m_movesRemainingValue)
                {
                    m_progress.Score += 1;
                }
            }
            else if(m_achievementDefinition.m_movesRemainingType == MovesRemainingType.PercentageRemainingExactly)
            {
                // We only want to count the levels where the player completed the level with exactly the defined percentage of moves remaining
                int movesRemainingCondition = Mathf.RoundToInt(m_achievementDefinition.m_movesRemainingValue / 100f * Singleton<SelectedLevel>.Instance.Get().GetBoard().m_ruleData.GetNumberOfMoves());
                if(Singleton<GUIGameInterface>.Instance.GetMovesRemaining() == movesRemainingCondition)
                {
                    m_progress.Score += 1;
                }
            }
            else if(m_achievementDefinition.m_movesRemainingType == MovesRemainingType.PercentageRemainingOrBetter)
            {
                // We only want to count the levels where the player completed the level with the defined percentage of moves remaining or better
                int movesRemainingCondition = Mathf.RoundToInt(m_achievementDefinition.m_movesRemainingValue / 100f * Singleton<SelectedLevel>.Instance.Get().GetBoard().m_ruleData.GetNumberOfMoves());
                if(Singleton<GUIGameInterface>.Instance.GetMovesRemaining() >= movesRemainingCondition)
                {
                    m_progress.Score += 1;
                }
            }
        }
        else
        {
            // Replaces rather than adds, so the score follows overall level progress.
            m_progress.Score = Singleton<SaveData>.Instance.ProgressModel.GetNextLevelToComplete(null);
        }
    }
    
    protected override void RegisterForUpdates()
    {
        if(m_achievementDefinition.m_hasMovesRemainingCondition)
        {
            // Condition-based counting listens for the win itself, since moves remaining is read
            // at that moment.
            Singleton<AchievementUpdater>.Instance.OnRoundWinConditionsMet += UpdateAndCheckProgress;
        }
        else
        {
            Singleton<AchievementUpdater>.Instance.OnRoundEnd += UpdateAndCheckProgress;
        }    
    }
    
    protected override void DeregisterForUpdates()
    {
        if(m_achievementDefinition.m_hasMovesRemainingCondition)
        {
            Singleton<AchievementUpdater>.Instance.OnRoundWinConditionsMet -= UpdateAndCheckProgress;
        }
        else
        {
            Singleton<AchievementUpdater>.Instance.OnRoundEnd -= UpdateAndCheckProgress;
        }
    }

    public override string GetDescription()
    {
        string description = LanguageProvider.Instance.GetNamedTextImmediate(m_achievementDefinition.m_description);
        if(description.IndexOf("{1}") != -1)
        {
            return string.Format(description, m_progress.Target.ToString(), m_achievementDefinition.m_movesRemainingValue.ToString());
        }
        else
        {
            return base.GetDescription();
        }
    }

}
