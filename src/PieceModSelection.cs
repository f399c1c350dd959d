/*
 * Describes one weighted choice of piece modification for a piece type, read from JSON and fed to
 * a biased random picker through GetBiasAmount and GetObject. GetObject returns the modification
 * reference itself, while the typed getters resolve either reference and return null when it is
 * unset.
 */
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class PieceModSelection : BiasedRandom.BiasedRandomItem
{

    [JsonProperty]
    public int m_biasAmount;

    [JsonProperty]
    public PieceModificationReference m_pieceModREF;

    [JsonProperty]
    public PieceTypeReference m_pieceTypeREF;

    public int GetBiasAmount()
    {
        return m_biasAmount;
    }

    public object GetObject()
    {
        return m_pieceModREF;
    }

    public PieceType GetPieceType()
    {
        if (m_pieceTypeREF != null)
        {
            return m_pieceTypeREF.Get();
        }

        return null;
    }

    public PieceModification GetPieceModification()
    {
        if (m_pieceModREF != null)
        {
            return m_pieceModREF.Get();
        }

        return null;
    }
}
