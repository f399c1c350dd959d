/// <summary>
/// Bonuses that shop packs grant for a number of hours; the boost model keeps each one's expiry
/// time.
/// </summary>
public enum TimedBonusTypes
{
    UnlimitedLives,
}
