using System.Collections.Generic;
using TorroVel;

namespace Spitfire
{
    /// <summary>
    /// The client settings the server holds for the game: free-form properties read through
    /// Common.GetClientProperty, and the banner campaigns. Kept in storage as the last one received.
    /// </summary>
    public class Settings : Response
    {
        public List<SettingProperty> properties { get; set; }
        public List<BannerCampaign> bannerCampaigns { get; set; }

        /// <summary>
        /// One client property; every value is a string and Common parses it to the type asked for.
        /// </summary>
        public class SettingProperty
        {
            public string key { get; set; }
            public string value { get; set; }
        }

        /// <summary>
        /// A banner campaign, handed on whole through Common.BannerCampaigns; no caller reads its fields.
        /// </summary>
        public class BannerCampaign
        {
        }
    }
}
