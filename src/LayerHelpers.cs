using UnityEngine;

public static class LayerHelpers
{
    /// <summary>Puts the object and everything under it on the layer, e.g. so a spawned effect is drawn by its parent's camera.</summary>
    public static void SetLayerInChildren(int layer, Transform root)
    {
        root.gameObject.layer = layer;
        foreach (Transform child in root)
        {
            SetLayerInChildren(layer, child);
        }
    }
}
