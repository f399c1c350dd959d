using UnityEngine;

/// <summary>
/// Base of the components that place the children of their object: a grid, a scrolling list.
/// Callers add or reorder children, then ask for them to be placed again.
/// </summary>
public abstract class LayoutController : MonoBehaviour
{
    /// <summary>Places the active children in sibling order; inactive children are left out.</summary>
    public abstract void RepositionChildren();
}
