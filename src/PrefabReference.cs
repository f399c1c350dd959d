using System;
using UnityEngine;

/// <summary>
/// Names a prefab (a popup, a piece or an effect) by its Resources path.
/// </summary>
[Serializable]
public class PrefabReference : AssetReferenceGeneric<GameObject>
{
    public PrefabReference(GameObject asset) : base(asset)
    {
    }

    public static implicit operator PrefabReference(GameObject asset)
    {
        return new PrefabReference(asset);
    }

    public static implicit operator GameObject(PrefabReference reference)
    {
        return reference.GetAsset();
    }
}
