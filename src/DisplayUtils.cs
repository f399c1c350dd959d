using UnityEngine;

/// <summary>
/// Hides or shows an object without deactivating it, so its scripts keep running: its renderers
/// stop drawing and its colliders stop taking presses. Also measures what an object draws.
/// </summary>
public static class DisplayUtils
{
    public static void DisableRendererAndCollider(GameObject gameObject, bool includeChildren = false)
    {
        SetRendererAndColliderEnabled(gameObject, includeChildren, false);
    }

    public static void EnableRendererAndCollider(GameObject gameObject, bool includeChildren = false)
    {
        SetRendererAndColliderEnabled(gameObject, includeChildren, true);
    }

    /// <summary>The world bounds around every renderer on the object and under it, inactive ones too; empty at the object's position when there are none.</summary>
    public static Bounds GetRendererBoundsOfGameObjectAndAllChildren(GameObject gameObject)
    {
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(true);
        if (renderers.Length == 0)
        {
            return new Bounds(gameObject.transform.position, Vector3.zero);
        }
        Vector3 min = renderers[0].bounds.center - renderers[0].bounds.extents;
        Vector3 max = renderers[0].bounds.center + renderers[0].bounds.extents;
        for (int i = 1; i < renderers.Length; i++)
        {
            Bounds bounds = renderers[i].bounds;
            min = Vector3.Min(min, bounds.center - bounds.extents);
            max = Vector3.Max(max, bounds.center + bounds.extents);
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }

    private static void SetRendererAndColliderEnabled(GameObject gameObject, bool includeChildren, bool enabled)
    {
        Renderer[] renderers = includeChildren ? gameObject.GetComponentsInChildren<Renderer>(true) : gameObject.GetComponents<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            renderer.enabled = enabled;
        }
        Collider[] colliders = includeChildren ? gameObject.GetComponentsInChildren<Collider>(true) : gameObject.GetComponents<Collider>();
        foreach (Collider collider in colliders)
        {
            collider.enabled = enabled;
        }
    }
}
