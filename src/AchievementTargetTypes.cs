/// <summary>
/// How an achievement's target is reached: within one move, within one round, or added up over
/// every round played. The achievement data gives it by name.
/// </summary>
public enum AchievementTargetTypes
{
    InSingleMove,
    InSingleRound,
    Cumulative
}
