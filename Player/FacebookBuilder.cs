using UnityEngine;

namespace Player
{
    /// <summary>Facebook and friends, the profile, and the save data's local-or-remote choice: their buttons, screens and popups.</summary>
    public static class FacebookBuilder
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
