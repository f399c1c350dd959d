/*
 * Holds the boost configuration read from JSON: one bias entry for each piece colour, plus entries
 * for the swap and remove boosts. Two lookups map into it. One goes from a piece type reference
 * through the seven colour entries only. The other goes from a BoostType across all nine entries.
 * Both return null when nothing matches.
 */
using Newtonsoft.Json;

/// <summary>
/// Opt-in serialization means only the [JsonProperty] fields are read or written. Each field starts
/// with a new instance, so a key missing from the JSON leaves a default entry rather than null.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class BoostConfigModel
{
    [JsonProperty]
    public PieceBiasBoostData BlueBiasData = new PieceBiasBoostData();

    [JsonProperty]
    public PieceBiasBoostData RedBiasData = new PieceBiasBoostData();

    [JsonProperty]
    public PieceBiasBoostData GreenBiasData = new PieceBiasBoostData();

    [JsonProperty]
    public PieceBiasBoostData PurpleBiasData = new PieceBiasBoostData();

    [JsonProperty]
    public PieceBiasBoostData YellowBiasData = new PieceBiasBoostData();

    [JsonProperty]
    public PieceBiasBoostData OrangeBiasData = new PieceBiasBoostData();

    [JsonProperty]
    public PieceBiasBoostData WhiteBiasData = new PieceBiasBoostData();

    [JsonProperty]
    public SwapPiecesBoostData SwapPieceBiasData = new SwapPiecesBoostData();

    [JsonProperty]
    public RemovePieceBoostData RemovePieceBiasData = new RemovePieceBoostData();
    
	/// <summary>
	/// Compares ptr with == against each colour entry's PieceTypeREF in the fixed order blue, red,
	/// green, purple, yellow, orange, white, and returns the first match. The swap and remove
	/// entries are never checked.
	/// </summary>
	public PieceBiasBoostData GetBiasDataForPieceType(PieceTypeReference ptr)
    {
        
			if (ptr == BlueBiasData.PieceTypeREF)
            {
                return BlueBiasData;
            }
            else if (ptr == RedBiasData.PieceTypeREF)
            {
                return RedBiasData;
            }
            else if (ptr == GreenBiasData.PieceTypeREF)
            {
                return GreenBiasData;
            }
            else if (ptr == PurpleBiasData.PieceTypeREF)
            {
                return PurpleBiasData;
            }
            else if (ptr == YellowBiasData.PieceTypeREF)
            {
                return YellowBiasData;
            }
            else if (ptr == OrangeBiasData.PieceTypeREF)
            {
                return OrangeBiasData;
            }
            else if (ptr == WhiteBiasData.PieceTypeREF)
            {
                return WhiteBiasData;
            }
        
        // Reached when no colour entry's reference equals ptr, so callers must handle a null
        // result.
        return null;
    }
    
	/// <summary>
	/// Maps a boost type to its config entry.
	/// </summary>
	public BoostData GetDataForBoostType(BoostType boostType)
    {
        switch (boostType)
        {
            case BoostType.Blue:
                return BlueBiasData;
            case BoostType.Green:
                return GreenBiasData;
            case BoostType.Orange:
                return OrangeBiasData;
            case BoostType.Purple:
                return PurpleBiasData;
            case BoostType.Red:
                return RedBiasData;
            // The swap and remove boosts return their own data types through the shared BoostData
            // return type. The colour cases return PieceBiasBoostData.
            case BoostType.SwapPieces:
                return SwapPieceBiasData;
            case BoostType.Yellow:
                return YellowBiasData;
            case BoostType.RemovePiece:
                return RemovePieceBiasData;
            case BoostType.White:
                return WhiteBiasData;
            default:
                // Unlisted boost types give null.
                return null;
        }
    }
}
