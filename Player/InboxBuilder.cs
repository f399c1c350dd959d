using UnityEngine;

namespace Player
{
    /// <summary>The messages inbox and the teams: their buttons, screens and popups.</summary>
    public static class InboxBuilder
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
