/// <summary>
/// Two special pieces swapped into each other. Both striped directions count as one kind, so a
/// horizontal and a vertical stripe make a match of two striped pieces.
/// </summary>
public class SpecialCombination
{
    private PieceModification.ModificationType m_first;
    private PieceModification.ModificationType m_second;

    public SpecialCombination(PieceModification.ModificationType first, PieceModification.ModificationType second)
    {
        m_first = first;
        m_second = second;
    }

    public bool ContainsMatchOfTwoOfSameType(PieceModification.ModificationType modificationType)
    {
        PieceModification.ModificationType kind = GetKind(modificationType);
        return GetKind(m_first) == kind && GetKind(m_second) == kind;
    }

    private static PieceModification.ModificationType GetKind(PieceModification.ModificationType modificationType)
    {
        if (modificationType == PieceModification.ModificationType.StripedVertical)
        {
            return PieceModification.ModificationType.StripedHorizontal;
        }
        return modificationType;
    }
}
