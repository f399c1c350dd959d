using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace ZalviZo
{
	/// <summary>
	/// Counts how many times each named action has been completed (kept in player prefs) and tells
	/// whether the count meets the action's frequency rule. The rule for action X is the app
	/// configuration setting "FREQUENCY_X", one of:
	///   "==N", ">=N", "<=N", ">N", "<N"  the count compared with N, e.g. "==3" on the third time;
	///   "%N"                             every Nth completion: 3, 6, 9... for "%3".
	/// An action with no rule, or a rule that does not read, never passes.
	/// </summary>
	public class FrequencyEvaluator : Singleton<FrequencyEvaluator>
	{
		private const string PLAYER_PREF_KEY = "FrequencyEvaluatorData";
		private const string CONFIGURATION_KEY_PREFIX = "FREQUENCY_";

		private Dictionary<string, int> m_completedCounts;

		private Dictionary<string, int> CompletedCounts
		{
			get
			{
				if (m_completedCounts == null)
				{
					m_completedCounts = LoadCounts();
				}
				return m_completedCounts;
			}
		}

		public void CompleteAction(string action)
		{
			if (string.IsNullOrEmpty(action))
			{
				return;
			}

			int count;
			CompletedCounts.TryGetValue(action, out count);
			CompletedCounts[action] = count + 1;
			SaveCounts();

			DebugLog.Log("[FrequencyEvaluator] CompleteAction " + action + " count " + (count + 1));
		}

		public bool EvaluateAction(string action)
		{
			if (string.IsNullOrEmpty(action))
			{
				return false;
			}

			int count;
			CompletedCounts.TryGetValue(action, out count);

			string rule = AppConfiguration.Instance.GetConfigurationString(CONFIGURATION_KEY_PREFIX + action);
			bool passes = Evaluate(rule, count);

			DebugLog.Log("[FrequencyEvaluator] EvaluateAction " + action + " count " + count + " rule " + rule + " == " + passes);
			return passes;
		}

		/// <summary>
		/// Forgets every count, in memory and in player prefs.
		/// </summary>
		public void DeleteProgress()
		{
			m_completedCounts = new Dictionary<string, int>();
			SaveCounts();
		}

		private static bool Evaluate(string rule, int count)
		{
			if (string.IsNullOrEmpty(rule))
			{
				return false;
			}

			rule = rule.Replace(" ", string.Empty);
			string[] operators = { "==", ">=", "<=", ">", "<", "%" };
			foreach (string op in operators)
			{
				int target;
				if (rule.StartsWith(op) &&
					int.TryParse(rule.Substring(op.Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out target))
				{
					switch (op)
					{
						case "==":
							return count == target;
						case ">=":
							return count >= target;
						case "<=":
							return count <= target;
						case ">":
							return count > target;
						case "<":
							return count < target;
						default:
							return target > 0 && count > 0 && count % target == 0;
					}
				}
			}

			DebugLog.LogWarning("[FrequencyEvaluator] Cannot read frequency rule " + rule);
			return false;
		}

		private static Dictionary<string, int> LoadCounts()
		{
			Dictionary<string, int> counts = null;
			if (PlayerPrefsWrapper.HasKey(PLAYER_PREF_KEY))
			{
				string json = PlayerPrefsWrapper.GetString(PLAYER_PREF_KEY);
				if (!string.IsNullOrEmpty(json))
				{
					try
					{
						counts = JsonConvert.DeserializeObject<Dictionary<string, int>>(json);
					}
					catch (JsonException e)
					{
						DebugLog.LogError("[FrequencyEvaluator] Stored counts do not read, starting again: " + e.Message);
					}
				}
			}
			return counts ?? new Dictionary<string, int>();
		}

		private void SaveCounts()
		{
			PlayerPrefsWrapper.SetString(PLAYER_PREF_KEY, JsonConvert.SerializeObject(CompletedCounts));
			PlayerPrefsWrapper.Save();
		}
	}
}
