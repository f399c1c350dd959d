// Stand-in for the Unity engine: the UnityEngine.UI namespace, which two files import without using any of its types.
namespace UnityEngine.UI
{
}
