/*
 * Holds the player levels, loaded from JSON, at which each colour's combo unlocks, plus a list of
 * weighted piece modifications. One method finds the earliest unlock across the six configured
 * colours. The other maps a piece type to its unlock level by the piece asset's name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class ComboConfigModel
{
    [JsonProperty]
    public int UnlockLevelRedCombo;

    [JsonProperty]
    public int UnlockLevelYellowCombo;

    [JsonProperty]
    public int UnlockLevelBlueCombo;

    [JsonProperty]
    public int UnlockLevelPurpleCombo;

    [JsonProperty]
    public int UnlockLevelOrangeCombo;

    [JsonProperty]
    public int UnlockLevelGreenCombo;

    [JsonProperty]
    public List<PieceModSelection> PurplePieceMods;

    /// <summary>
    /// White is not included, so the result is the smallest of the six configured levels even
    /// though white combos report 0 below.
    /// </summary>
    public int GetLowestComboUnlockLevel()
    {
        int lowest = UnlockLevelRedCombo;
        lowest = Mathf.Min(lowest, UnlockLevelYellowCombo);
        lowest = Mathf.Min(lowest, UnlockLevelBlueCombo);
        lowest = Mathf.Min(lowest, UnlockLevelPurpleCombo);
        lowest = Mathf.Min(lowest, UnlockLevelOrangeCombo);
        lowest = Mathf.Min(lowest, UnlockLevelGreenCombo);

        return lowest;
    }

    public int GetComboUnlockLevelForPieceType(PieceType pieceType, out bool isValidCombo)
    {
		var unlockLevel = int.MaxValue;
        isValidCombo = true;

        // Matching uses the piece type's name string, so a piece whose name is not listed falls
        // through to the default case.
        switch (pieceType.name)
        {
            case "BluePiece":
                unlockLevel = UnlockLevelBlueCombo;
                break;
            case "GreenPiece":
                unlockLevel = UnlockLevelGreenCombo;
                break;
            case "RedPiece":
                unlockLevel = UnlockLevelRedCombo;
                break;
            case "YellowPiece":
                unlockLevel = UnlockLevelYellowCombo;
                break;
            case "OrangePiece":
                unlockLevel = UnlockLevelOrangeCombo;
                break;
            case "PurplePiece":
                unlockLevel = UnlockLevelPurpleCombo;
                break;
            case "WhitePiece":
                // White combos have no configured level and are always unlocked from level 0.
                unlockLevel = 0;
                break;
            default:
                // Unknown names set isValidCombo to false and return -1. The int.MaxValue start
                // value is always overwritten by one of the cases.
                isValidCombo = false;
                unlockLevel = -1;
                break;
        }

        return unlockLevel;
    }
    
}
