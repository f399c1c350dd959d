// Stand-in for the Android plug-in classes that src reaches through AndroidJavaClass (storage paths under GAME_DATA_DIR, permissions always granted, the machine's locale); their methods carry the Java names that callers pass.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace se.meldenix.androidplugin
{
    /// <summary>
    /// The app's storage folders, laid out under the engine's data folder (GAME_DATA_DIR) as a
    /// device lays them out: files/, cache/, external/files/[type]/ and external/public/[type]/.
    /// Each folder is created when asked for.
    /// </summary>
    internal static class StoragePathResolver
    {
        public static string getInternalStorageDirectory()
        {
            return Folder("files");
        }

        public static string getInternalCacheDirectory()
        {
            return Folder("cache");
        }

        /// <summary>A null type gives the app's external folder itself.</summary>
        public static string getExternalStorageAppDirectory(string type)
        {
            return string.IsNullOrEmpty(type) ? Folder("external", "files") : Folder("external", "files", type);
        }

        public static string getExternalStoragePublicDirectory(string type)
        {
            return Folder("external", "public", type);
        }

        public static bool isExternalStorageWritable()
        {
            return true;
        }

        public static bool isExternalStorageReadable()
        {
            return true;
        }

        private static string Folder(params string[] parts)
        {
            List<string> all = new List<string> { PlayerPrefs.DataDirectory };
            all.AddRange(parts);
            string path = Path.Combine(all.ToArray());
            Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>
    /// Every permission counts as granted. A grant request answers at once with
    /// OnPermissionResponse, a JSON object of each permission id to true, sent to the live
    /// behaviours (the plug-in's message to the game's permissions object).
    /// </summary>
    internal static class PermissionGranter
    {
        public static bool hasPermissions(string permissionIdsJson)
        {
            return true;
        }

        public static void grantPermissions(string permissionIdsJson)
        {
            Dictionary<string, bool> results = new Dictionary<string, bool>();
            foreach (string permissionId in JsonConvert.DeserializeObject<List<string>>(permissionIdsJson))
            {
                results[permissionId] = true;
            }
            Debug.Log("[PermissionGranter] granted " + permissionIdsJson);
            EngineHost.Broadcast("OnPermissionResponse", JsonConvert.SerializeObject(results));
        }
    }
}

namespace java.util
{
    /// <summary>
    /// The default locale is the machine's (its UI culture), written as Java writes it: "en_US",
    /// or the language alone for a culture with no region. With no culture set it is "en_US".
    /// </summary>
    internal class Locale
    {
        private readonly string m_name;

        private Locale(string name)
        {
            m_name = name;
        }

        public static Locale getDefault()
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            if (string.IsNullOrEmpty(culture.Name))
            {
                return new Locale("en_US");
            }
            if (culture.IsNeutralCulture)
            {
                return new Locale(culture.TwoLetterISOLanguageName);
            }
            return new Locale(culture.TwoLetterISOLanguageName + "_" + new RegionInfo(culture.Name).TwoLetterISORegionName);
        }

        public string toString()
        {
            return m_name;
        }
    }
}
