// Stand-in for the Unity engine: the platform achievement service, which this device does not have: sign-in fails, no achievements load, reports fail.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private sealed class LocalUser : ILocalUser
        {
            /// <summary>There is no service to sign in to, so the callback hears false at once.</summary>
            public void Authenticate(Action<bool> callback)
            {
                Debug.Log("Social: no platform achievement service on this device; sign-in failed.");
                callback?.Invoke(false);
            }
        }

        private static readonly ILocalUser s_localUser = new LocalUser();

        public static ILocalUser localUser
        {
            get { return s_localUser; }
        }

        /// <summary>The callback hears an empty list: no progress is stored anywhere.</summary>
        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback?.Invoke(new IAchievement[0]);
        }

        /// <summary>The callback (when given) hears false: the report reached no service.</summary>
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("Social: progress " + progress + " on achievement " + achievementID + " not reported (no service).");
            callback?.Invoke(false);
        }

        public static void ShowAchievementsUI()
        {
            Debug.Log("Social: no achievements screen to show (no service).");
        }
    }
}
