using System;
using UnityEngine;

/// <summary>
/// Names a piece modification (a special piece kind) by its Resources path.
/// </summary>
[Serializable]
public class PieceModificationReference : AssetReferenceGeneric<PieceModification>
{
    public PieceModificationReference(PieceModification asset) : base(asset)
    {
    }

    public static implicit operator PieceModificationReference(PieceModification asset)
    {
        return new PieceModificationReference(asset);
    }

    public static implicit operator PieceModification(PieceModificationReference reference)
    {
        return reference.GetAsset();
    }
}
