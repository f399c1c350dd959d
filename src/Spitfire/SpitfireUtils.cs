using System.Globalization;
using ZalviZo;

namespace Spitfire
{
    /// <summary>
    /// What the client tells the server about the app and the phone.
    /// </summary>
    public static class SpitfireUtils
    {
        /// <summary>
        /// The app's version string, e.g. "1.4", from the game's VersionNumber; null when none is loaded.
        /// </summary>
        public static string GetVersion()
        {
            VersionNumber versionNumber = Singleton<VersionNumber>.Instance;
            return versionNumber != null ? versionNumber.GetVersionString() : null;
        }

        /// <summary>
        /// The phone's locale as language_REGION, e.g. "en_GB"; just the language when no region is set.
        /// </summary>
        public static string GetPhoneLocale()
        {
            return CultureInfo.CurrentUICulture.Name.Replace( '-', '_' );
        }
    }
}
