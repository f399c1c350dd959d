/// <summary>
/// The piece modifications a match-special-pieces achievement can ask for. Both striped
/// directions count as one choice; ModificationTypesForAchievementsExtensions converts to and
/// from PieceModification.ModificationType.
/// </summary>
public enum ModificationTypesForMatchSpecialAchievement
{
    Opal,
    Glowing,
    Striped
}
