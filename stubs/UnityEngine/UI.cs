// Stand-in for the Unity engine: the UnityEngine.UI namespace, which two files import without using any of its types.
namespace UnityEngine.UI
{
    /// <summary>A namespace is only seen from another assembly when it holds a type.</summary>
    internal static class NamespaceMarker
    {
    }
}
