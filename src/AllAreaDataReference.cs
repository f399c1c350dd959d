/*
 * Serializable asset reference for AllAreaData that converts implicitly both ways, with the
 * conversion back to the asset going through GetAsset().
 */
using UnityEngine;

[System.Serializable]
public class AllAreaDataReference : AssetReferenceGeneric<AllAreaData>
{
    public AllAreaDataReference(AllAreaData asset) : base(asset) {}
	
    public static implicit operator AllAreaDataReference(AllAreaData asset)
    {
        return new AllAreaDataReference(asset);
    }

    public static implicit operator AllAreaData(AllAreaDataReference reference)
    {
        return reference.GetAsset();
    }
}
