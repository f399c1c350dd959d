using System;
using System.Collections.Generic;

namespace ZalviZo
{
    /// <summary>
    /// Gives the text shown for a named text key, in the language whose data was loaded.
    /// The language data is a spreadsheet exported as JSON: each sheet name maps to its rows, and
    /// each row holds a "Key" column (the named text key) and a "Text" column (what is shown).
    /// A key with no text gives the key between asterisks, e.g. "*shop_title*".
    /// </summary>
    public class LanguageProvider : Singleton<LanguageProvider>
    {
        private const string c_keyColumn = "Key";
        private const string c_textColumn = "Text";

        private readonly Dictionary<string, string> m_namedText = new Dictionary<string, string>();
        private readonly List<KeyValuePair<string, Action<string>>> m_waitingRequests = new List<KeyValuePair<string, Action<string>>>();
        private readonly HashSet<string> m_reportedMissingKeys = new HashSet<string>();
        private bool m_isSetUp;

        /// <summary>
        /// Replaces the named text with the rows of every sheet, then answers the requests that
        /// were waiting for it.
        /// </summary>
        public void SetUpFromJSON(Dictionary<string, List<Dictionary<string, string>>> languageData)
        {
            m_namedText.Clear();
            m_reportedMissingKeys.Clear();
            foreach (KeyValuePair<string, List<Dictionary<string, string>>> sheet in languageData)
            {
                if (sheet.Value == null)
                {
                    continue;
                }
                foreach (Dictionary<string, string> row in sheet.Value)
                {
                    string key;
                    if (row == null || !row.TryGetValue(c_keyColumn, out key) || string.IsNullOrEmpty(key))
                    {
                        DebugLog.LogWarning("[LanguageProvider] A row of sheet " + sheet.Key + " has no key; it is skipped.");
                        continue;
                    }
                    string text;
                    row.TryGetValue(c_textColumn, out text);
                    m_namedText[key] = text ?? string.Empty;
                }
            }
            m_isSetUp = true;
            DebugLog.Log("[LanguageProvider] Set up with " + m_namedText.Count + " named texts.");

            List<KeyValuePair<string, Action<string>>> requests = new List<KeyValuePair<string, Action<string>>>(m_waitingRequests);
            m_waitingRequests.Clear();
            foreach (KeyValuePair<string, Action<string>> request in requests)
            {
                request.Value(GetNamedTextImmediate(request.Key));
            }
        }

        /// <summary>The text for the key now: empty for no key, the key between asterisks when it has no text.</summary>
        public string GetNamedTextImmediate(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }
            string text;
            if (m_namedText.TryGetValue(key, out text))
            {
                return text;
            }
            if (m_reportedMissingKeys.Add(key))
            {
                DebugLog.LogWarning("[LanguageProvider] No named text for key " + key + (m_isSetUp ? "" : " (the language data is not loaded yet)"));
            }
            return "*" + key + "*";
        }

        /// <summary>Hands the text for the key to the callback: at once when the language data is loaded, else once it is.</summary>
        public void GetNamedText(string key, Action<string> callback)
        {
            if (m_isSetUp)
            {
                callback(GetNamedTextImmediate(key));
            }
            else
            {
                m_waitingRequests.Add(new KeyValuePair<string, Action<string>>(key, callback));
            }
        }

        public bool NamedTextKeyExists(string key)
        {
            return !string.IsNullOrEmpty(key) && m_namedText.ContainsKey(key);
        }
    }
}
