using UnityEngine;

/// <summary>
/// The player's marker on the area map, kept over the current level by its tracking component.
/// Hiding it only stops it drawing and taking taps, so it keeps following the map meanwhile.
/// </summary>
public class PlayerMapAvatar : MonoBehaviour
{
    public void SetVisible(bool visible)
    {
        if (visible)
        {
            DisplayUtils.EnableRendererAndCollider(gameObject, true);
        }
        else
        {
            DisplayUtils.DisableRendererAndCollider(gameObject, true);
        }
    }
}
