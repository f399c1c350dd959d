using System;
using UnityEngine;
using ZalviZo;

/// <summary>
/// Chooses the language data for the device's language. Each entry names a device language, and
/// optionally a locale prefix such as "pt_BR" for one country's variant, with the language name
/// that suffixes the data file ("LanguageData_" + name). A language with no entry uses the base
/// data.
/// </summary>
public class LanguageSelectionTable : Singleton<LanguageSelectionTable>
{
    [Serializable]
    private class LanguageEntry
    {
        [SerializeField]
        public SystemLanguage m_systemLanguage;

        /// <summary>Empty to match every locale of the language.</summary>
        [SerializeField]
        public string m_localePrefix;

        [SerializeField]
        public string m_languageName;
    }

    [SerializeField]
    private LanguageEntry[] m_entries;

    /// <summary>
    /// The language name for the device language and locale (e.g. "en_GB"), or null for the base
    /// data. An entry for the locale wins over one for the whole language.
    /// </summary>
    public string GetLanguageFor(SystemLanguage systemLanguage, string localeName)
    {
        if (m_entries == null)
        {
            return null;
        }
        LanguageEntry languageMatch = null;
        foreach (LanguageEntry entry in m_entries)
        {
            if (entry.m_systemLanguage != systemLanguage)
            {
                continue;
            }
            if (string.IsNullOrEmpty(entry.m_localePrefix))
            {
                if (languageMatch == null)
                {
                    languageMatch = entry;
                }
            }
            else if (!string.IsNullOrEmpty(localeName) && localeName.StartsWith(entry.m_localePrefix, StringComparison.OrdinalIgnoreCase))
            {
                return entry.m_languageName;
            }
        }
        return languageMatch == null ? null : languageMatch.m_languageName;
    }

    public string GetLanguageForCurrentSystemLocale()
    {
        return GetLanguageFor(Application.systemLanguage, GetSystemLocaleName());
    }

    /// <summary>The device's locale, e.g. "en_GB", read from Java as Configuration does; null off Android.</summary>
    private static string GetSystemLocaleName()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return null;
        }
        using (AndroidJavaClass localeClass = new AndroidJavaClass("java/util/Locale"))
        {
            using (AndroidJavaObject locale = localeClass.CallStatic<AndroidJavaObject>("getDefault"))
            {
                return locale.Call<string>("toString");
            }
        }
    }
}
