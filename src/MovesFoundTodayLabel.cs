/*
 * Every frame, fills a localized template with tomorrow's total move count and the hours, minutes
 * and seconds left until UTC midnight.
 */
using System;
using UnityEngine;
using ZalviZo;

public class MovesFoundTodayLabel : MonoBehaviour
{
	[SerializeField]
	private tk2dTextMesh m_movesFoundTodayTextMesh;
	
	[NamedText]
	[SerializeField]
	private string m_movesFoundTodayNamedTextKey = "team_moves_found_today_label";
	
	private void Update()
	{
		string movesFoundToday = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_movesFoundTodayNamedTextKey);
		
		// This is the ticks in one day minus the ticks elapsed today in UTC. For example, at
		// 18:30:00 UTC it gives 5h 30m 0s.
		long timeTillTomorrow = TimeSpan.TicksPerSecond*3600*24 - DateTime.UtcNow.TimeOfDay.Ticks;
		TimeSpan todaysTimeSpan = new TimeSpan(timeTillTomorrow);
					
		m_movesFoundTodayTextMesh.text = string.Format(movesFoundToday
			, Singleton<DailyChallengeManager>.Instance.GetTomorrowsTotalMoveCount()
			, todaysTimeSpan.Hours
			, todaysTimeSpan.Minutes
			, todaysTimeSpan.Seconds
		);
	}
}
