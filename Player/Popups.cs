using System;
using UnityEngine;
using ZalviZo;

namespace Player
{
    /// <summary>The popup prefabs: each a root with the popup's components, kept out of the scene until shown.</summary>
    public static class Popups
    {
        /// <summary>A popup prefab whose root holds UIPopUp (unless the popup's own class is one) and the popup's component.</summary>
        public static GameObject Make(Type popup, Action<GameObject> build = null)
        {
            Type[] components = typeof(UIPopUp).IsAssignableFrom(popup) ? new[] { popup } : new[] { typeof(UIPopUp), popup };
            return SceneKit.Prefab(popup.Name, build, components);
        }

        public static GameObject DailyReward()
        {
            return Make(typeof(DailyRewardPopup));
        }
    }
}
