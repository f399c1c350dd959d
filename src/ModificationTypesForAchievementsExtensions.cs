/*
 * Converts between the achievement-facing modification choices and
 * PieceModification.ModificationType. Striped goes to StripedHorizontal, while both stripe
 * directions map back to Striped. A round trip from StripedVertical therefore comes back as
 * StripedHorizontal.
 */
using System;

public static class ModificationTypesForAchievementsExtensions
{    
    public static PieceModification.ModificationType ToModificationType(this ModificationTypesForMatchSpecialAchievement value)
    {
        switch(value)
        {
        case ModificationTypesForMatchSpecialAchievement.Opal:
            return PieceModification.ModificationType.Opal;
        case ModificationTypesForMatchSpecialAchievement.Glowing:
            return PieceModification.ModificationType.Glowing;
        case ModificationTypesForMatchSpecialAchievement.Striped:
            return PieceModification.ModificationType.StripedHorizontal;
        default:
            // Any value without a case here throws NotImplementedException, including values added
            // to either enum later.
            throw new NotImplementedException();
        }
    }
    
    public static ModificationTypesForMatchSpecialAchievement ToModificationTypesForAchievements(this PieceModification.ModificationType value)
    {
        switch(value)
        {
        case PieceModification.ModificationType.Opal:
            return ModificationTypesForMatchSpecialAchievement.Opal;
        case PieceModification.ModificationType.Glowing:
            return ModificationTypesForMatchSpecialAchievement.Glowing;
        case PieceModification.ModificationType.StripedHorizontal:
            return ModificationTypesForMatchSpecialAchievement.Striped;
        case PieceModification.ModificationType.StripedVertical:
            return ModificationTypesForMatchSpecialAchievement.Striped;
        default:
            // Modification types other than Opal, Glowing and the two stripe directions throw
            // instead of mapping.
            throw new NotImplementedException();
        }
    }
}
