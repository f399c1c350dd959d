/*
 * Holds one timed event's settings as a Unity asset and answers questions about it using the
 * current UTC clock and saved progress. The time checks split the timeline around the start and
 * end dates: upcoming covers the five days before start, running lies strictly between start and
 * end, and finished-recently covers the seven days from the end. Each reward tier pairs a reward
 * with a threshold. Unclaimed-reward detection compares the named totaliser's current value with
 * each tier and uses the tier's array position as the claim key in saved progress.
 */
using System;
using ZalviZo;
using UnityEngine;

public class ActiveEvent : ScriptableObject
{
    [Serializable]
    public class EventTotaliserReward
    {
        [ SerializeField ]
        public PlayerReward m_playerReward = null;

        // Have to make this a string because PlayerReward does not serialize 64 bit integers correctly and we
        // don't want to change the existing serialization
        [ SerializeField ]
        private string m_threshold = null;

        /// <summary>
        /// Parses the stored decimal text on every call, so a null, empty or non-numeric threshold
        /// makes long.Parse throw.
        /// </summary>
        public long GetThreshold()
        {
            return long.Parse( m_threshold );
        }
    }

    [ SerializeField ]
    private string m_eventNamedTextTitle = null;

    [ SerializeField ]
    private SerializableDateTime m_eventStartTimeUTC;

    [ SerializeField ]
    private SerializableDateTime m_eventEndTimeUTC;

    [ SerializeField ]
    private Texture2D m_eventIcon = null;

    [ SerializeField ]
    private string[] m_requiredExtraPacks;

    [ SerializeField ]
    private string[] m_requiredScenes;

    [ SerializeField ]
    private string m_eventLevelSetReference = null;

    [ SerializeField ]
    private string m_totaliserToDisplay = null;

    [ SerializeField ]
    private string m_totaliserNamedText = null;

    [ SerializeField ]
    private string m_totaliserPopupTitle = null;

    [ SerializeField ]
    private string m_totaliserWorldwideDescription = null;

    [ SerializeField ]
    private string m_totaliserGrabInfo = null;

    [ SerializeField ]
    private string m_totaliserFormattedText = null;

    [ SerializeField ]
    private int m_minLevel = 0;

    [ SerializeField ]
    private MenuTutorial m_firstShowTutorial = null;

    [ SerializeField ]
    private EventTotaliserReward[] m_eventRewards;

    public bool IsEventRunning()
    {
        // Both bounds are exclusive and both dates must be set, so an unset start or end means the
        // event never counts as running.
        return ( m_eventStartTimeUTC.Date.HasValue == true &&
                 System.DateTime.UtcNow > m_eventStartTimeUTC.Date.Value &&
                 m_eventEndTimeUTC.Date.HasValue &&
                 System.DateTime.UtcNow < m_eventEndTimeUTC.Date.Value );
    }

    public bool HasEventFinishedRecently()
    {
        // Begins exactly at the end time, so it never overlaps IsEventRunning, and lasts seven
        // days; for example, an end at noon on day 1 reports true until just before noon on day 8.
        return ( m_eventEndTimeUTC.Date.HasValue == true &&
                 System.DateTime.UtcNow >= m_eventEndTimeUTC.Date.Value &&
                 m_eventEndTimeUTC.Date.HasValue &&
                 System.DateTime.UtcNow < ( m_eventEndTimeUTC.Date + System.TimeSpan.FromDays( 7 ) ).Value );
    }

    public int GetMinLevel()
    {
        return m_minLevel;
    }

    public EventTotaliserReward[] GetRewards()
    {
        return m_eventRewards;
    }

    public bool EventHasUnclaimedRewards()
    {
        bool hasUnclaimedReward = false;

        if ( SaveData.Instance.ProgressModel.WasEventParticipatedIn( name ) )
        {
            long totaliserValue = TotaliserManager.Instance.GetTotaliserValue( m_totaliserToDisplay );

            int rewardIndex = 0;
            foreach ( EventTotaliserReward eventReward in m_eventRewards )
            {
                long rewardThreshold = eventReward.GetThreshold();

                // The comparison is strict. A threshold of 1000 with a totaliser value of 1000
                // does not count yet, while a value of 1001 does.
                if ( totaliserValue > rewardThreshold )
                {
                    // The claim key is the tier's index as text, so reordering the rewards array
                    // changes which saved claims match which tier.
                    if ( !SaveData.Instance.ProgressModel.HasEventRewardBeenClaimed( name, rewardIndex.ToString() ) )
                    {
                        hasUnclaimedReward = true;
                    }
                }
                rewardIndex++;
            }
        }

        return hasUnclaimedReward;
    }

    public string GetTotaliserGrabInfo()
    {
        return m_totaliserGrabInfo;
    }

    public bool IsEventUpcoming()
    {
        return ( m_eventStartTimeUTC.Date.HasValue == true &&
                 System.DateTime.UtcNow > ( m_eventStartTimeUTC.Date.Value - System.TimeSpan.FromDays( 5 ) ) &&
                 m_eventStartTimeUTC.Date.HasValue &&
                 System.DateTime.UtcNow < m_eventStartTimeUTC.Date.Value );
    }

    public bool IsAllDataAvailable()
    {
        // Check if the scene is specified in the build settings
        bool allSceneIsBundled = true;
        // Checks every scene instead of stopping at the first miss; an empty list gives true.
        foreach ( string scene in m_requiredScenes )
        {
            if ( !Application.CanStreamedLevelBeLoaded( scene ) )
            {
                allSceneIsBundled = false;
            }
        }

        return allSceneIsBundled;
    }

    public string GetLevelSetReference()
    {
        return m_eventLevelSetReference;
    }

    public Texture2D GetTexture()
    {
        return m_eventIcon;
    }

    public MenuTutorial GetMenuTutorial()
    {
        return m_firstShowTutorial;
    }

    public string GetHeaderText()
    {
        return m_eventNamedTextTitle;
    }

    public System.TimeSpan GetTimeRemaining()
    {
        // Needs an end date to be set, because Nullable.Value throws when it is not; the span
        // turns negative once the end has passed.
        return m_eventEndTimeUTC.Date.Value - System.DateTime.UtcNow;
    }

    public string GetTotaliserToDisplay()
    {
        return m_totaliserToDisplay;
    }

    public string GetTotaliserNamedText()
    {
        return m_totaliserNamedText;
    }

    public string GetTotaliserPopupTitle()
    {
        return m_totaliserPopupTitle;
    }

    public string GetTotaliserFormattedText()
    {
        return m_totaliserFormattedText;
    }

    public string GetWorldwideDescriptionText()
    {
        return m_totaliserWorldwideDescription;
    }
}
