/*
 * Date and time helpers: time-of-day range checks that can wrap past midnight, a moon phase taken
 * from the day within a fixed cycle, the earlier of two optional dates, localised month names and
 * an offer countdown string.
 */
using System;
using UnityEngine;
using ZalviZo;

public static class TimeUtils
{
	public static bool IsTimeBetweenTwoTimes(DateTime timeToCheck, TimeSpan start, TimeSpan end)
	{
		return IsTimeBetweenTwoTimes(timeToCheck.TimeOfDay, start, end);
	}
	
	public static bool IsTimeBetweenTwoTimes(TimeSpan timeToCheck, TimeSpan start, TimeSpan end)
	{
		// A start after the end wraps past midnight: with 22:00 to 06:00, 23:00 passes and 12:00
		// fails, while an equal start and end accept every time.
		if (start < end)
		{
			return start <= timeToCheck && timeToCheck <= end;
		}
		else
		{
			return !(end < timeToCheck && timeToCheck < start);
		}
	}
	
	public static MoonPhases GetMoonPhaseForDate(DateTime dateToCheck)
	{
		int dayOfLunarCycleForDate = GetDayOfLunarCycleForDate(dateToCheck);
		
		// For dates from the start date onward the day runs from 1 to 30, so day 16 maps to Full
		// and day 24 onward maps to WaningCrescent.
		if (dayOfLunarCycleForDate == 0) return MoonPhases.New;
		if (dayOfLunarCycleForDate < 6) return MoonPhases.WaxingCrescent;
		if (dayOfLunarCycleForDate < 8) return MoonPhases.FirstQuarter;
		if (dayOfLunarCycleForDate < 15) return MoonPhases.WaxingGibbous;
		if (dayOfLunarCycleForDate < 17) return MoonPhases.Full;
		if (dayOfLunarCycleForDate < 23) return MoonPhases.WaningGibbous;
		if (dayOfLunarCycleForDate < 24) return MoonPhases.LastQuarter;

		return MoonPhases.WaningCrescent;
	}

	public static int GetDayOfLunarCycleForDate(DateTime dateToCheck)
	{
		DateTime startDate 		= new DateTime(1970, 1, 7);
		float lunarCycleSeconds = 2551443f; 
		float daySeconds		= 86400f;
		
		// Seconds since the start date are reduced modulo the cycle length, then turned into a
		// whole day counted from 1.
		float totalCycleSeconds = (float)(dateToCheck - startDate).TotalSeconds % lunarCycleSeconds;
		
		return (int)Mathf.Floor(totalCycleSeconds / daySeconds) + 1;
	}
	
	public static DateTime? GetLowestValueOfTwoNullableDateTimes(DateTime? dateTime1, DateTime? dateTime2)
	{
		DateTime? nullableDateTimeToReturn = null;
		
		if (dateTime1.HasValue && dateTime2.HasValue)
		{
			// With both values present the earlier one wins and ties return dateTime2; otherwise
			// whichever has a value is returned, or null.
			nullableDateTimeToReturn = dateTime1.HasValue && dateTime2.HasValue && dateTime1.Value < dateTime2.Value ? dateTime1 : dateTime2;
		}
		else if (dateTime1.HasValue)
		{
			nullableDateTimeToReturn = dateTime1;
		}
		else if (dateTime2.HasValue)
		{
			nullableDateTimeToReturn = dateTime2;
		}
		
		return nullableDateTimeToReturn;
	}
	
	public static string[] GetMonthNamesAsArray()
	{
		string[] monthNames = new string[12];
		
		DateTime tempDate = new DateTime(2015, 1, 1);
		for (int i = 0; i < 12; i++)
		{
			tempDate = new DateTime(2015, i + 1, 1);
			// Month names come from the current culture; the year only serves to build a valid
			// date.
			monthNames[i] = tempDate.ToString("MMMM");		
		}
		
		return monthNames;
	}
	
	public static string GetFormattedTimeStringForOffers(TimeSpan span, int hoursCutOff, bool includeRemaining)
	{
		// Because the cut-off is at least 24, any span beyond it holds a whole day: 50 hours gives
		// days_plural with 2, and 30 hours gives day_singular with 1.
		hoursCutOff = Mathf.Max(hoursCutOff, 24);
			
		int hours = (int)span.TotalHours;
		int days = (int)span.TotalDays;
		
		if (hours > hoursCutOff) 
		{
			if (includeRemaining)
			{
				if (days > 1)
				{
					return string.Format(Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate("days_plural"), days);
				}
				else if (days > 0) 
				{
					return string.Format(Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate("day_singular"), days);
				}
			}
			else
			{
				if (days > 1)
				{
					return string.Format(Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate("days_plural_no_remaining"), days);
				}
				else if (days > 0) 
				{
					return string.Format(Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate("day_singular_no_remaining"), days);
				}
			}
		}
		
		// Spans within the cut-off get a clock string whose hours don't wrap, so 30 hours, 5
		// minutes and 3 seconds with a cut-off of 48 gives 30:05:03.
		return "" + (int)span.TotalHours + ":" + span.Minutes.ToString("00") + ":" + span.Seconds.ToString("00");
	}
}
