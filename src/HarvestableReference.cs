using System;
using UnityEngine;

/// <summary>
/// Names something a level asks the player to collect (a piece type or other harvestable) by its Resources path.
/// </summary>
[Serializable]
public class HarvestableReference : AssetReferenceGeneric<Harvestable>
{
    public HarvestableReference(Harvestable asset) : base(asset)
    {
    }

    public static implicit operator HarvestableReference(Harvestable asset)
    {
        return new HarvestableReference(asset);
    }

    public static implicit operator Harvestable(HarvestableReference reference)
    {
        return reference.GetAsset();
    }
}
