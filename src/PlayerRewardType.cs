/// <summary>
/// What a PlayerReward gives. Data files may give it by name or by number, so the order of the
/// members is kept. Analytics use the member names as the keys of consumable counts.
/// </summary>
public enum PlayerRewardType
{
    HardCurrency,
    SoftCurrency,
    RefillLives,
    SetOfExtraMoves,
    SkipLevel
}
