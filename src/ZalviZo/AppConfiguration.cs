using System.Collections.Generic;
using System.Globalization;

namespace ZalviZo
{
	/// <summary>
	/// The app's named settings, read from the "AppConfiguration" and "AppConclusions" sections of
	/// the AppData file. A plain setting is a string; a conclusion picks its string by eligibility
	/// conditions each time it is read, and wins over a plain setting of the same key. A missing
	/// key, or one whose text is not of the asked type, reads as null.
	/// </summary>
	public class AppConfiguration : Singleton<AppConfiguration>
	{
		private Dictionary<string, string> m_configuration = new Dictionary<string, string>();
		private Dictionary<string, EligibilityConclusionString> m_conclusions = new Dictionary<string, EligibilityConclusionString>();

		/// <summary>
		/// True once the AppData file's settings have been loaded; stays true when a later file
		/// replaces them.
		/// </summary>
		public bool Initialised { get; private set; }

		/// <summary>
		/// Replaces all settings; either section may be missing from the file.
		/// </summary>
		public void LoadAppConfiguration(Dictionary<string, string> configuration, Dictionary<string, EligibilityConclusionString> conclusions)
		{
			m_configuration = configuration ?? new Dictionary<string, string>();
			m_conclusions = conclusions ?? new Dictionary<string, EligibilityConclusionString>();
			Initialised = true;

			DebugLog.Log("[AppConfiguration] Loaded " + m_configuration.Count + " settings and " + m_conclusions.Count + " conclusions");
		}

		public string GetConfigurationString(string key)
		{
			if (string.IsNullOrEmpty(key))
			{
				return null;
			}

			EligibilityConclusionString conclusion;
			if (m_conclusions.TryGetValue(key, out conclusion) && conclusion != null)
			{
				return conclusion.GetValue();
			}

			string value;
			if (m_configuration.TryGetValue(key, out value))
			{
				return value;
			}

			DebugLog.LogWarning("[AppConfiguration] No setting for " + key);
			return null;
		}

		public int? GetConfigurationInteger(string key)
		{
			string text = GetConfigurationString(key);
			int value;
			if (text != null && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			{
				return value;
			}
			return null;
		}

		/// <summary>
		/// "true"/"false" in any case, or "1"/"0".
		/// </summary>
		public bool? GetConfigurationBool(string key)
		{
			string text = GetConfigurationString(key);
			if (text == null)
			{
				return null;
			}

			text = text.Trim();
			bool value;
			if (bool.TryParse(text, out value))
			{
				return value;
			}
			if (text == "1")
			{
				return true;
			}
			if (text == "0")
			{
				return false;
			}
			return null;
		}

		/// <summary>
		/// The conclusion that decides a setting, or null when the setting is plain or missing.
		/// </summary>
		public EligibilityConclusionString GetConclusion(string key)
		{
			EligibilityConclusionString conclusion = null;
			if (!string.IsNullOrEmpty(key))
			{
				m_conclusions.TryGetValue(key, out conclusion);
			}
			return conclusion;
		}
	}
}
