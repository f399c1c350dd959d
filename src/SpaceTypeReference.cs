using System;
using UnityEngine;

/// <summary>
/// Names a board space type by its Resources path.
/// </summary>
[Serializable]
public class SpaceTypeReference : AssetReferenceGeneric<SpaceType>
{
    public SpaceTypeReference(SpaceType asset) : base(asset)
    {
    }

    public static implicit operator SpaceTypeReference(SpaceType asset)
    {
        return new SpaceTypeReference(asset);
    }

    public static implicit operator SpaceType(SpaceTypeReference reference)
    {
        return reference.GetAsset();
    }
}
