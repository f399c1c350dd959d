/// <summary>
/// Identifiers of the permanent upgrades; the boost model stores them by name, so each value's
/// ToString is the stored key.
/// </summary>
public enum PermanentUpgradeTypes
{
    redSuperCombo,
    yellowSuperCombo,
    greenSuperCombo,
    blueSuperCombo,
    orangeSuperCombo,
    purpleSuperCombo,
    firstIncreaseLifeCap,
    increaseLifeCap,
    currencyEarnedMultiplier,
    extraMovesOnStart,
    reduceCooldownRemovePiece,
    reduceCooldownSwapPieces,
    earnFreeContinues,
}
