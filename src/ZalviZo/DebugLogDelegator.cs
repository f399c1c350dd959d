using System;
using UnityEngine;

namespace ZalviZo
{
	/// <summary>
	/// Passes on every message the engine logs (the game's DebugLog ones included) to whoever
	/// listens, for the in-game console and for error reporting. Listens only while enabled.
	/// </summary>
	public class DebugLogDelegator : Singleton<DebugLogDelegator>
	{
		/// <summary>
		/// The message, its stack trace (may be empty) and its kind.
		/// </summary>
		public event Action<string, string, LogType> OnLog;

		private void OnEnable()
		{
			Application.logMessageReceived += HandleLogMessage;
		}

		private void OnDisable()
		{
			Application.logMessageReceived -= HandleLogMessage;
		}

		private void HandleLogMessage(string condition, string stackTrace, LogType type)
		{
			if (OnLog != null)
			{
				OnLog(condition, stackTrace, type);
			}
		}
	}
}
