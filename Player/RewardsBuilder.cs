using UnityEngine;

namespace Player
{
    /// <summary>The daily reward, the daily challenge and the achievements: their screens, popups and banners.</summary>
    public static class RewardsBuilder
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
