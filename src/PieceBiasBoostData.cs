/*
 * Holds a boost that raises how often one piece type appears, with extra percentages loaded from
 * JSON. GetPercentageBoost picks a table by how many colours the board has, then a value by how
 * many such boosts run at once.
 */
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class PieceBiasBoostData : BoostData
{
    [JsonProperty]
    public PieceTypeReference PieceTypeREF;

    [JsonProperty]
    public PieceBiasBoostPercentageByColour PercentageBoosts = new PieceBiasBoostPercentageByColour();
    
    public PieceType GetPieceType()
    {
        return PieceTypeREF.Get();
    }

    public float GetPercentageBoost(int numberOfColoursOnBoard, int numberOfBoostsInUse)
    {
        PieceBiasBoostPercentages extractedBoostPercentages = null;
        float result = 0f;
        // Colour counts other than 3 to 6 log a warning and fall back to the six-colour table.
        switch (numberOfColoursOnBoard)
        {
            case 3:
                extractedBoostPercentages = PercentageBoosts.m_valuesForThreeColourBoards;
                break;
            case 4:
                extractedBoostPercentages = PercentageBoosts.m_valuesForFourColourBoards;
                break;
            case 5:
                extractedBoostPercentages = PercentageBoosts.m_valuesForFiveColourBoards;
                break;
            case 6:
                extractedBoostPercentages = PercentageBoosts.m_valuesForSixColourBoards;
                break;
            default:
                DebugLog.LogWarning("PieceBiasBoostData.GetPercentageBoost() :: Valid boost percentages only set for boards with 3, 4, 5 or 6 colours.");
                DebugLog.LogWarning("Defaulting to value for six colours.");
                extractedBoostPercentages = PercentageBoosts.m_valuesForSixColourBoards;
                break;
        }

        // A table left null after deserialization leaves the result at 0.
        if (extractedBoostPercentages != null)
        {
            // With 4 colours and 2 boosts this returns the four-colour table's two-boost value, 60
            // unless the JSON set it. Counts outside 1 to 3 log an error and return 0.
            switch (numberOfBoostsInUse)
            {
                case 1:
                    result = extractedBoostPercentages.m_increaseWhenOneBoostUsed;
                    break;
                case 2:
                    result = extractedBoostPercentages.m_increaseWhenTwoBoostsUsed;
                    break;
                case 3:
                    result = extractedBoostPercentages.m_increaseWhenThreeBoostsUsed;
                    break;
                default:
                    DebugLog.LogError("PieceBiasBoostData.GetPercentageBoost() :: Valid boost percentages only set for 1, 2 or 3 concurrent boosts.");
                    break;
            }
        }

        return result;
    }
}
