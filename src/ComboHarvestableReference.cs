/*
 * Does the same for ComboHarvestable: a serializable reference wrapper that converts implicitly to
 * and from the asset it holds.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class ComboHarvestableReference : AssetReferenceGeneric<ComboHarvestable>
{
    public ComboHarvestableReference(ComboHarvestable asset) : base(asset)
    {
    }

    public static implicit operator ComboHarvestableReference(ComboHarvestable asset)
    {
        // Each implicit conversion builds a new reference object.
        return new ComboHarvestableReference(asset);
    }

    public static implicit operator ComboHarvestable(ComboHarvestableReference reference)
    {
        return reference.GetAsset();
    }
}
