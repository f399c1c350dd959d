/// <summary>
/// How a levels-completed achievement compares the moves left at the win with its value: as a
/// number of moves or as a percentage of the level's moves, exactly or at least.
/// </summary>
public enum MovesRemainingType
{
    NumberRemainingExactly,
    NumberRemainingOrBetter,
    PercentageRemainingExactly,
    PercentageRemainingOrBetter,
}
