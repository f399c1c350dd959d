/// <summary>
/// What an achievement counts; AchievementInstanceFactory makes one AchievementInstance subclass
/// per member. The achievement data gives it by name.
/// </summary>
public enum AchievementTypes
{
    LevelsCompleted,
    Score,
    Dig,
    ClearPieces,
    BombsDefused,
    MatchSpecialPieces,
    ClearSpaces,
    UseBoosts,
    UseContinues,
    PiecesOfSameTypeOnBoard,
    PlayAtTime,
    PlayAtMoonPhase,
    PlayOnDayOfWeek
}
