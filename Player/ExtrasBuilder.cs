using UnityEngine;

namespace Player
{
    /// <summary>Settings, tutorials, postcards, the review prompt, notifications, ads and analytics: their objects and popups.</summary>
    public static class ExtrasBuilder
    {
        /// <summary>What the Bootstrap scene holds for these jobs (root: the Bootstrap root; managers: its managers).</summary>
        public static void Build(Transform root, Transform managers)
        {
        }

        /// <summary>What the map screen shows for these jobs.</summary>
        public static void BuildHud(Transform mapScreen, Transform managers)
        {
        }
    }
}
