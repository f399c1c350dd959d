using UnityEngine;

namespace Player
{
    /// <summary>Map life (imps, bottles, parallax, night and day, the frog), time-limited events, the watch app and the asset debugger.</summary>
    public static class MapLifeBuilder
    {
        /// <summary>What the Bootstrap scene holds for these jobs (root: the Bootstrap root; managers: its managers).</summary>
        public static void Build(Transform root, Transform managers)
        {
        }

        /// <summary>What each area map scene holds for these jobs (areaRoot: the scene's root; mapUI: its UI on the map layer).</summary>
        public static void BuildMap(Transform areaRoot, Transform mapUI, string sceneName)
        {
        }
    }
}
