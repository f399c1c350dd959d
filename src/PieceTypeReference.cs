using System;
using UnityEngine;

/// <summary>
/// Names a piece type by its Resources path.
/// </summary>
[Serializable]
public class PieceTypeReference : AssetReferenceGeneric<PieceType>
{
    public PieceTypeReference(PieceType asset) : base(asset)
    {
    }

    public static implicit operator PieceTypeReference(PieceType asset)
    {
        return new PieceTypeReference(asset);
    }

    public static implicit operator PieceType(PieceTypeReference reference)
    {
        return reference.GetAsset();
    }
}
