using UnityEngine;

namespace Player
{
    /// <summary>The area map scenes, one per area that the shipped area data names, and the map screen's HUD.</summary>
    public static class MapScenes
    {
        public static void Register()
        {
        }

        /// <summary>The map screen of the Bootstrap scene: what shows over the map.</summary>
        public static void BuildHud(Transform mapScreen, Transform managers)
        {
        }
    }
}
