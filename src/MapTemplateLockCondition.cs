/*
 * A serializable gate on level m_atLevel of a map template. Passes decides whether that level may
 * be played, and GetTimeRemaining says how long its wait has left. Both measure time from the
 * completion of level m_atLevel - 1 in the given level set.
 */
using System;
using ZalviZo;
using UnityEngine;

/// <summary>
/// this is specifically used for the "bridge" in between level sets
/// </summary>
[Serializable]
public class MapTemplateLockCondition {
	[SerializeField]
	public int m_atLevel;

	[SerializeField]
	[NamedText]
	public string m_explanationNamedText;

	[SerializeField]
	public GameObject m_visualPrefab;

	[SerializeField]
	private bool m_skipIfSpender;

	[SerializeField]
	private int m_waitTimeMinutes;

	[SerializeField]
	private int m_numberOfFriendsToShow;

	[SerializeField]
	public EligibilityCondition[] m_eligibilityConditions;

	/// <summary>
	/// Remaining time is wait minus elapsed: a 60-minute wait with the completion 45 minutes ago
	/// gives 15 minutes. The result goes negative once the wait is over. It reads .Value, so the
	/// previous level needs a recorded completion time.
	/// </summary>
	public TimeSpan GetTimeRemaining( string levelSetRef ) {
		DateTime? lastLevelCompletionTime = SaveData.Instance.ProgressModel.GetLevelCompletionTime( new LevelReference( levelSetRef, m_atLevel - 1 ) );
		TimeSpan timeSincePreviousLevelCompletion = DateTime.UtcNow - lastLevelCompletionTime.Value;
		return new TimeSpan( 0, m_waitTimeMinutes, 0 ) - timeSincePreviousLevelCompletion;
	}

	public int GetNumberOfFriendsToShow() {
		return m_numberOfFriendsToShow;
	}

	/// <summary>
	/// Checks run in order. If any global friend-gate condition is invalid, the gate is off. Next
	/// come the spender skip and then an elapsed wait. Otherwise every own eligibility condition
	/// must be valid, so an empty array passes.
	/// </summary>
	public bool Passes( string levelSetRef ) {
		if( Configuration.Current.MiscData.FriendGatesEnabledConditions != null ) {
			bool canShowFriendGates = true;
			foreach( EligibilityCondition cond in Configuration.Current.MiscData.FriendGatesEnabledConditions ) {
				if( !cond.GetIsValid() ) {
					canShowFriendGates = false;
				}
			}

			if( !canShowFriendGates ) {
				return true;
			}
		}

		if( m_skipIfSpender && ( SaveData.Instance.ProgressModel.TrackedPlayerSpendInDollars > 0 ) ) {
			return true;
		}

		if( m_waitTimeMinutes != 0 ) {
			DateTime? lastLevelCompletionTime = SaveData.Instance.ProgressModel.GetLevelCompletionTime( new LevelReference( levelSetRef, m_atLevel - 1 ) );
			if( lastLevelCompletionTime.HasValue ) {
				TimeSpan timeSincePreviousLevelCompletion = DateTime.UtcNow - lastLevelCompletionTime.Value;
				// Elapsed time must be strictly greater than the wait. At exactly the wait time,
				// the check falls through to the eligibility conditions.
				if( timeSincePreviousLevelCompletion.TotalMinutes > m_waitTimeMinutes ) {
					return true;
				}
			}
		}

		foreach( EligibilityCondition condition in m_eligibilityConditions ) {
			if( !condition.GetIsValid() ) {
				return false;
			}
		}

		return true;
	}
}
