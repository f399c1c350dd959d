using UnityEngine;

namespace Player
{
    /// <summary>The shop screen of the Bootstrap scene and the purchase popups.</summary>
    public static class ShopBuilder
    {
        public static void Build(Transform screens, Transform managers)
        {
        }
    }
}
