/*
 * Logs 100 times spaced four hours apart, starting now, and for each one whether it falls in a
 * recurring window and when that window ends. A time matches if stepping it back by whole
 * multiples of m_miscInt days lands inside the m_minutesPassed-minute span after a reference time
 * one minute before now. Times that do not match get DateTime.MaxValue as their expiry.
 */
using UnityEngine;
using System;

public class TestDateMatch : MonoBehaviour 
{

	[SerializeField] private float m_minutesPassed;
	[SerializeField] private int m_miscInt;

	// Use this for initialization
	void Start () 
	{
		DateTime now = DateTime.UtcNow;

		for(int i = 0; i < 100; i++)
		{
			bool result = DoesDateMatch(now);
			DateTime next = GetNextExpiry(now);
			if(result)
			{
				Debug.Log(now + " match, ends at " + next);
			}
			else
			{
				Debug.Log(now + " no match");
			}
			now += TimeSpan.FromHours(4);
		}
	}

	bool DoesDateMatch(DateTime now)
	{
		bool result = false;

		DateTime serverTime = DateTime.UtcNow - TimeSpan.FromMinutes(1); //fake it 
		TimeSpan timeSince = now - serverTime;

		if(timeSince.TotalSeconds > 0)
		{
			// Example: with m_miscInt 3 and now 7.5 days after the reference, daysPassed is 7 and
			// x is 2, so matchDate is 1.5 days after the reference. That matches only if
			// m_minutesPassed is at least 2160.
			int daysPassed = Mathf.FloorToInt((float)timeSince.TotalDays);
			int x = Mathf.FloorToInt((float)daysPassed / (float)m_miscInt);
			DateTime matchDate = now - TimeSpan.FromDays(x * m_miscInt);

			if(matchDate >= serverTime && matchDate <= serverTime + TimeSpan.FromMinutes(m_minutesPassed))
			{
				result = true;
			}
			else
			{
				result = false;
			}
		}
		else
		{
			result = false;
		}

		return result;
	}

	DateTime GetNextExpiry(DateTime now)
	{
		DateTime expiry = DateTime.MaxValue;

		DateTime serverTime = DateTime.UtcNow - TimeSpan.FromMinutes(1); //fake it 
		TimeSpan timeSince = now - serverTime;

		if(timeSince.TotalSeconds > 0)
		{
			int daysPassed = Mathf.FloorToInt((float)timeSince.TotalDays);
			int x = Mathf.FloorToInt((float)daysPassed / (float)m_miscInt);
			DateTime matchDate = now - TimeSpan.FromDays(x * m_miscInt);

			if(matchDate >= serverTime && matchDate <= serverTime + TimeSpan.FromMinutes(m_minutesPassed))
			{
				// Adds the window's remaining time, measured from matchDate, to now, which gives
				// the end of the window in now's own cycle.
				TimeSpan timeUntil = (serverTime + TimeSpan.FromMinutes(m_minutesPassed)) - matchDate;
				expiry = now + timeUntil;
			}
		}

		return expiry;
	}
}
