/*
 * Reads client configuration from a settings object stored under a persistence key and offers it
 * as typed lookups that fall back to a caller-supplied default. InitOnLogin calls
 * ReadClientSettings, which returns the copy stored earlier and queues a RequestSettings whose
 * successful response overwrites that copy, so fresh values are seen only by later reads. Each
 * GetClientProperty overload rebuilds the key/value dictionary through ClientProperties, which
 * reads persistence again on every call.
 */
using System;
using System.Collections.Generic;
using TorroVel;

namespace Spitfire
{
    /// <summary>
    /// Methods class supporting client configuration loading.
    /// </summary>
    public class Common : Methods
    {
        private const string PersistenceClientSettings = "client_settings";

        public static void Init()
        {
        }

        public static void InitOnLogin()
        {
            ReadClientSettings();
        }

        public static int GetClientProperty(string key, int def)
        {
            Dictionary<string, string> clientProps = ClientProperties;
            if (clientProps != null && clientProps.ContainsKey(key))
            {
                // int.Parse throws on a value that is not an integer, such as "abc"; only a
                // missing key or missing settings return def.
                return int.Parse(clientProps[key]);
            }
            return def;
        }

        public static string GetClientProperty(string key, string def)
        {
            Dictionary<string, string> clientProps = ClientProperties;
            if (clientProps != null && clientProps.ContainsKey(key))
            {
                return clientProps[key];
            }
            return def;
        }

        public static int[] GetClientProperty(string key, int[] def)
        {
            Dictionary<string, string> clientProps = ClientProperties;
            if (clientProps != null && clientProps.ContainsKey(key))
            {
                List<int> properties = new List<int>();
                // Values are split on commas without removing empty entries, so "1,2,3" gives
                // {1,2,3}, but "1,,2" keeps an empty entry and int.Parse throws.
                foreach (string stringValue in clientProps[key].Split(new[] {","}, StringSplitOptions.None))
                {
                    properties.Add(int.Parse(stringValue));
                }
                return properties.ToArray();
            }
            return def;
        }

        public static string[] GetClientProperty(string key, string[] def)
        {
            Dictionary<string, string> clientProps = ClientProperties;
            if (clientProps != null && clientProps.ContainsKey(key))
            {
                // Entries are not trimmed: "a, b" yields "a" and " b".
                return clientProps[key].Split(new[] {","}, StringSplitOptions.None);
            }
            return def;
        }

        public static bool GetClientProperty(string key, bool def)
        {
            Dictionary<string, string> clientProps = ClientProperties;
            if (clientProps != null && clientProps.ContainsKey(key))
            {
                // The match is exact and case-sensitive: only "True" gives true, while "true" or
                // "1" give false rather than def.
                return clientProps[key]=="True";
            }
            return def;
        }

        public static Dictionary<string, string> ClientProperties
        {
            get
            {
                Settings clientSettings = Persistence.Get<Settings>( PersistenceClientSettings );
                // Returning null here makes every GetClientProperty overload return its default.
                if (clientSettings == null || clientSettings.properties == null)
                {
                    DebugLog.Log("Common - No persisted client settings");
                    return null;
                }
                Dictionary <string, string> clientProps = new Dictionary <string, string> ();
                foreach (Settings.SettingProperty settingProperty in clientSettings.properties)
                {
                    // Null entries and empty keys are skipped; a repeated key makes Dictionary.Add
                    // throw ArgumentException.
                    if (settingProperty != null && !string.IsNullOrEmpty(settingProperty.key))
                    {
                        clientProps.Add (settingProperty.key, settingProperty.value);
                    }                
                }
                return clientProps;
            }
        }
        
        public static List<Settings.BannerCampaign> BannerCampaigns
        {
            get
            {
                Settings clientSettings = Persistence.Get<Settings>( PersistenceClientSettings );
                if (clientSettings == null)
                {
                    DebugLog.Log("Common - No persisted client settings");
                    return null;
                }
                return clientSettings.bannerCampaigns;
            }
        }
 
        public static Settings ReadClientSettings()
        {
            Settings clientSettings = Persistence.Get<Settings>( PersistenceClientSettings );

            // The response is only persisted; the value returned below was read before this
            // request, so with nothing stored yet the call returns null.
            QueueExecutor.QueueRequest<Settings>( new RequestSettings(), ( Settings settings, Error error ) =>
            {
                if ( error == null )
                {
                    Persistence.Put ( PersistenceClientSettings, settings );
                }
            } );
            if (clientSettings == null)
            {
                return null;
            }
            return clientSettings;
        }
    }
}
