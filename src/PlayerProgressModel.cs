using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using ZalviZo;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Data for player's overall progress - all the data which should be synced across your
/// devices
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
[ParseClassNameAttribute("PlayerProgress")]
public class PlayerProgressModel : ParseObject, ISaveableModel
{
    /// <summary>
    /// Nested class used for serializing information about which events a player has participated in
    /// and which rewards they have claimed
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class EventParticipation
    {
        [JsonProperty]
        public string m_eventName = string.Empty;

        [JsonProperty]
        public string m_rewardsClaimed = string.Empty;
    }

    /// <summary>
    /// level/stars etc
    /// </summary>
    [JsonProperty]
    Dictionary<string, LevelProgressModel> m_levelProgress;

    /// <summary>
    /// Used for serializing information about which events a player has participated in
    /// and which rewards they have claimed
    /// </summary>
    [JsonProperty]
    private List<EventParticipation> m_eventParticipation;

    /// <summary>
    /// List of the areas of levels that have popped the area unlock bit already, let's us
    /// know whether we should initiate an area unlock sequence when player goes to a level set or not
    /// </summary>
    [JsonProperty]
    private List<string> m_areaUnlockSequencesPlayed;

    /// <summary>
    /// Records what friends have had the daily reward bonus for referring us
    /// </summary>
    [JsonProperty]
    private List<string> m_friendsGivenRewardsFor;

    /// <summary>
    /// Id's of shop items the player has viewed
    /// </summary>
    [JsonProperty]
    private List<string> m_shopItemsViewed;
    
    /// <summary>
    /// Id's of shop items we've showed the alert for
    /// </summary>
    [JsonProperty]
    private List<string> m_shopItemsAlerted;

    /// <summary>
    /// Times each level has been failed
    /// </summary>
    [JsonProperty]
    Dictionary<string, int> m_timesFailedEachLevel;

    public PlayerProgressModel() : base()
    {
        m_levelProgress = new Dictionary<string, LevelProgressModel>();
        m_areaUnlockSequencesPlayed = new List<string>();
        m_friendsGivenRewardsFor = new List<string>();
        m_shopItemsViewed = new List<string>();
        m_shopItemsAlerted = new List<string>();
        m_timesFailedEachLevel = new Dictionary<string, int>();
    }

    /// <summary>
    /// Json of levelprogress dictionary on parse object, can't serialize dictionary directly
    /// </summary>
    [ParseFieldName("levelProgressString")]
    public string LevelProgressString
    {
        get { return GetProperty<string>("LevelProgressString"); }
        set { SetProperty<string>(value, "LevelProgressString"); }
    }

    /// <summary>
    /// Event participation
    /// </summary>
    [ParseFieldName("eventParticipationString")]
    public string EventParticipationString
    {
        get { return GetProperty<string>("EventParticipationString"); }
        set { SetProperty<string>(value, "EventParticipationString"); }
    }

    /// <summary>
    /// Area unlock seqs played for each set
    /// </summary>
    [ParseFieldName("areaUnlockSequencesPlayedString")]
    public string AreaUnlockSequencesPlayedString
    {
        get { return GetProperty<string>("AreaUnlockSequencesPlayedString"); }
        set { SetProperty<string>(value, "AreaUnlockSequencesPlayedString"); }
    }

    /// <summary>
    /// The date that the player's unlimited postcard 'regen' time started. This will be
    /// set to null when the number of postcards is restored to the max number.
    /// </summary>
    [JsonProperty]
    [ParseFieldName("postcardRegenDate")]
    public DateTime? PostcardRegenDate
    {
        get { return GetProperty<DateTime?>("PostcardRegenDate"); }
        set { SetProperty<DateTime?>(value, "PostcardRegenDate"); }
    }

    /// <summary>
    /// Json of friendsGivenRewardsFor list on parse object, can't serialize list directly
    /// </summary>
    [ParseFieldName("friendsGivenRewardsForString")]
    public string FriendsGivenRewardsForString
    {
        get { return GetProperty<string>("FriendsGivenRewardsForString"); }
        set { SetProperty<string>(value, "FriendsGivenRewardsForString"); }
    }

    /// <summary>
    /// Id's of shop items the player has viewed
    /// </summary>
    [ParseFieldName("shopItemsViewedString")]
    public string ShopItemsViewedString
    {
        get { return GetProperty<string>("ShopItemsViewedString"); }
        set { SetProperty<string>(value, "ShopItemsViewedString"); }
    }

    /// <summary>
    /// List of dismissed messages
    /// </summary>
    [JsonProperty]
    [ParseFieldName("dismissedMessages")]
    public List<object> DismissedMessages
    {
        get { return GetProperty<List<object>>("DismissedMessages"); }
        set { SetProperty<List<object>>(value, "DismissedMessages"); }
    }
	
	/// <summary>
    /// Id's of shop items we've showed the alert for
    /// </summary>    
    [ParseFieldName("shopItemsAlertedString")]
    public string ShopItemsAlertedString
    {
        get { return GetProperty<string>("ShopItemsAlertedString"); }
        set { SetProperty<string>(value, "ShopItemsAlertedString"); }
    }

    /// <summary>
    /// When the player first started playing the game
    /// </summary>
    [JsonProperty]
    [ParseFieldName("firstSessionBeganDateTime")]
    public DateTime FirstSessionBeganDateTime
    {
        get { return GetProperty<DateTime>("FirstSessionBeganDateTime"); }
        set { SetProperty<DateTime>(value, "FirstSessionBeganDateTime"); }
    }

    /// <summary>
    /// The number of times the player has quit and restarted the game, from and since the last time we synced up
    /// </summary>
    [ParseFieldName("numberOfSessions")]
    [JsonProperty]
    public int NumberOfSessions
    {
        get { return GetProperty<int>("NumberOfSessions"); }
        set { SetProperty<int>(value, "NumberOfSessions"); }
    }

    /// <summary>
    /// The amount, from when we started tracking and started a new session in the last days and weeks, that the player has spent playing the game
    /// </summary>
    [JsonProperty]
    [ParseFieldName("trackedPlayerSpendInDollars")]
    public double TrackedPlayerSpendInDollars
    {
        get { return GetProperty<double>("TrackedPlayerSpendInDollars"); }
        set { SetProperty<double>(value, "TrackedPlayerSpendInDollars"); }
    }

    /// <summary>
    /// Whether the player was playing the game before implementing the player tracking system
    /// </summary>
    [ParseFieldName("beganPlayingBeforeHelpshiftTracking")]
    [JsonProperty]
    public bool BeganPlayingBeforeHelpShiftTracking
    {
        get { return GetProperty<bool>("BeganPlayingBeforeHelpShiftTracking"); }
        set { SetProperty<bool>(value, "BeganPlayingBeforeHelpShiftTracking"); }
    }

    /// <summary>
    /// When the daily reward was last claimed
    /// </summary>
    [JsonProperty]
    [ParseFieldName("dailyRewardLastClaimedDate")]
    public DateTime DailyRewardLastClaimedDate
    {
        get { return GetProperty<DateTime>("DailyRewardLastClaimedDate"); }
        set { SetProperty<DateTime>(value, "DailyRewardLastClaimedDate"); }
    }

    /// <summary>
    /// When we last invited friends with the Invite Friends For A Free Continue button
    /// </summary>
    [JsonProperty]
    [ParseFieldName("lastInvitedFriendsForFreeContinueDate")]
    public DateTime LastInvitedFriendsForFreeContinueDate
    {
        get { return GetProperty<DateTime>("LastInvitedFriendsForFreeContinueDate"); }
        set { SetProperty<DateTime>(value, "LastInvitedFriendsForFreeContinueDate"); }
    }

    /// <summary>
    /// Dictionary of times failed each level, serialized as a string
    /// </summary>
    [ParseFieldName("timesFailedEachLevelString")]
    public string TimesFailedEachLevelString
    {
        get { return GetProperty<string>("TimesFailedEachLevelString"); }
        set { SetProperty<string>(value, "TimesFailedEachLevelString"); }
    }

    /// <summary>
    /// Version number of game when this progress was loaded, used for backwards compatability updates
    /// </summary>
	[JsonProperty]
    public int VersionNumberMajor { get; private set; }
    
    /// <summary>
    /// Version number of game when this progress was loaded, used for backwards compatability updates
    /// </summary>
    [JsonProperty]
    public int VersionNumberMinor { get; private set; }

    /// <summary>
    /// Id of parse object, need a property to serialize to local
    /// </summary>
    [JsonProperty]
    public string ParseObjectId
    {
        get { return ObjectId; }
        set { if (String.IsNullOrEmpty(ObjectId)) ObjectId = value; }
    }

    /// <summary>
    /// Sets the default starting data for a player progress model
    /// </summary>
    public void SetDefaultStartingData()
    {
        LevelProgressString = string.Empty;
        EventParticipationString = string.Empty;
        ShopItemsViewedString = string.Empty;
        ShopItemsAlertedString = string.Empty;
        FriendsGivenRewardsForString = string.Empty;
        TimesFailedEachLevelString = string.Empty;
        FirstSessionBeganDateTime = DateTime.UtcNow;
        TrackedPlayerSpendInDollars = 0.0;
        NumberOfSessions = 1;
        BeganPlayingBeforeHelpShiftTracking = false;
        DailyRewardLastClaimedDate = DateTime.MinValue;
        LastInvitedFriendsForFreeContinueDate = DateTime.MinValue;
    }


    /// <summary>
    /// Method called after load of this progress, update anything that needs to be backwards compatible here
    /// </summary>
    /// <param name="fromLocal">Did this load from local storage? If it did, some properties will need to be 
    /// seralized as they are loaded wrongly</param>
    public void OnPostLoad(bool fromLocal)
    {
        if (fromLocal)
        {
            // Json.NET filled the private fields on a local load but not the Parse-backed strings,
            // so each string is rebuilt from its field here. Without this, a later
            // UpdateLocalProperties call would read empty strings and keep only what the fields
            // already hold.
            LevelProgressString = JsonConvert.SerializeObject(m_levelProgress);
            EventParticipationString = JsonConvert.SerializeObject(m_eventParticipation);
            AreaUnlockSequencesPlayedString = JsonConvert.SerializeObject(m_areaUnlockSequencesPlayed);
            ShopItemsViewedString = JsonConvert.SerializeObject(m_shopItemsViewed);
            ShopItemsAlertedString = JsonConvert.SerializeObject(m_shopItemsAlerted);
			FriendsGivenRewardsForString = JsonConvert.SerializeObject(m_friendsGivenRewardsFor);
            TimesFailedEachLevelString = JsonConvert.SerializeObject(m_timesFailedEachLevel);
        }

        float thisProgressVersion =
            VersionUtils.GetVersionFloatingPointNumber(VersionNumberMajor, VersionNumberMinor);
        // A version of 0.0 is read as "no version saved" rather than "very old", so data with no
        // stored version never has its spend or session count reset. Only progress with a real
        // saved version below 1.495 is marked as having begun before tracking.
        if (thisProgressVersion < 1.495f && thisProgressVersion != 0.0f)
        {
            BeganPlayingBeforeHelpShiftTracking = true;
            TrackedPlayerSpendInDollars = 0.0;
            // This was a long time ago (before I started keeping track!) so just say it was one session
            NumberOfSessions = 1;
        }

        // Deal with some of the obscure cases where the 'first session began' time wasn't set
        if (FirstSessionBeganDateTime == default(DateTime))
        {
            FirstSessionBeganDateTime = DateTime.UtcNow;
        }

        // Any progress saved below 2.318, including progress with no version (0.0), has both dates
        // reset to DateTime.MinValue, so the daily reward and the invite-for-continue both count
        // as never used.
        if (thisProgressVersion < 2.318f)
        {
            DailyRewardLastClaimedDate = DateTime.MinValue;
            LastInvitedFriendsForFreeContinueDate = DateTime.MinValue;
        }
    }

    /// <summary>
    /// Method called to update local properties from serialized data
    /// </summary>
    public void UpdateLocalProperties()
    {
        //Amazon errors for some reason
        if (!string.IsNullOrEmpty(LevelProgressString) && LevelProgressString != "null")
        {
            // Keys are read as object and then turned into strings with ToString(), so the
            // dictionary is still rebuilt when the stored keys are not plain JSON strings. If two
            // keys render to the same text, the later entry overwrites the earlier one.
            Dictionary<object, LevelProgressModel> temp =
                            JsonConvert.DeserializeObject<Dictionary<object, LevelProgressModel>>(LevelProgressString);
            m_levelProgress = new Dictionary<string, LevelProgressModel>();
            foreach (var pair in temp)
            {
                m_levelProgress[pair.Key.ToString()] = pair.Value;
            }
                            
            
        }
        // This also covers the case where the string held JSON "null", which made Json.NET return
        // null. Every list and dictionary below follows the same rule: after this method returns,
        // none of them is null.
        if (m_levelProgress == null)
        {
            m_levelProgress = new Dictionary<string, LevelProgressModel>();
        }

        //Amazon errors for some reason
        if (!string.IsNullOrEmpty(EventParticipationString) && EventParticipationString != "null")
        {
            m_eventParticipation = JsonConvert.DeserializeObject<List<EventParticipation>>(EventParticipationString);
        }
        if (m_eventParticipation == null)
        {
            m_eventParticipation = new List<EventParticipation>();
        }

        //Amazon errors for some reason
        if (!string.IsNullOrEmpty(AreaUnlockSequencesPlayedString) && AreaUnlockSequencesPlayedString != "null")
        {
            // This list is rebuilt from List<object> with ToString(), so entries stored as numbers
            // (an area index with no level set) come back as the same text that
            // GetHasAreaUnlockSequencePlayed looks for.
            m_areaUnlockSequencesPlayed = new List<string>();
            List<object> temp = JsonConvert.DeserializeObject<List<object>>(AreaUnlockSequencesPlayedString);
            if(temp != null)
            {
                foreach(object o in temp)
                {
                    m_areaUnlockSequencesPlayed.Add(o.ToString());
                }
            }
        }
        if (m_areaUnlockSequencesPlayed == null)
        {
            m_areaUnlockSequencesPlayed = new List<string>();
        }

        //Amazon errors for some reason
        if (!string.IsNullOrEmpty(ShopItemsViewedString) && ShopItemsViewedString != "null")
        {
            m_shopItemsViewed = JsonConvert.DeserializeObject<List<string>>(ShopItemsViewedString);
        }
        if (m_shopItemsViewed == null)
        {
            m_shopItemsViewed = new List<string>();
        }

        //Amazon errors for some reason
        if (!string.IsNullOrEmpty(ShopItemsAlertedString) && ShopItemsAlertedString != "null")
        {
            m_shopItemsAlerted = JsonConvert.DeserializeObject<List<string>>(ShopItemsAlertedString);
        }
        if (m_shopItemsAlerted == null)
        {
            m_shopItemsAlerted = new List<string>();
        }

        //Amazon errors for some reason
        if (!string.IsNullOrEmpty(FriendsGivenRewardsForString) && FriendsGivenRewardsForString != "null")
        {
            m_friendsGivenRewardsFor = JsonConvert.DeserializeObject<List<string>>(FriendsGivenRewardsForString);
        }
        if (m_friendsGivenRewardsFor == null)
        {
            m_friendsGivenRewardsFor = new List<string>();
        }

        if (!string.IsNullOrEmpty(TimesFailedEachLevelString) && TimesFailedEachLevelString != "null")
        {
            m_timesFailedEachLevel = JsonConvert.DeserializeObject<Dictionary<string, int>>(TimesFailedEachLevelString);
        }
        if (m_timesFailedEachLevel == null)
        {
            m_timesFailedEachLevel = new Dictionary<string, int>();
        }

        // The version is stamped after OnPostLoad has read the saved version. From here on, the
        // saved version is replaced by the running game's version, so the upgrade steps in
        // OnPostLoad only run against data loaded before this point.
        VersionNumberMajor = ZalviZo.Singleton<VersionNumber>.Instance.GetMajorVersion();
        VersionNumberMinor = ZalviZo.Singleton<VersionNumber>.Instance.GetMinorVersion();

        // If we used to not store high scores in the table then write to the table what we have
        if (m_levelProgress != null && ZalviZo.Singleton<SaveData>.Instance.StatusModel != null)
        {
            // Only levels in the default set (empty level set) are copied into the status model's
            // high score table. Because of this, GetLevelSet() and LevelIndex must still refer to
            // the default-set table here.
            foreach (var levelProgressEntry in m_levelProgress)
            {
                // Only do this for the levels in the default set
                if (levelProgressEntry.Value != null && String.IsNullOrEmpty(levelProgressEntry.Value.GetLevelSet()))
                {
                    LevelReference levelRef =
                        new LevelReference(null, levelProgressEntry.Value.LevelIndex);
                    ZalviZo.Singleton<SaveData>.Instance.StatusModel.SetHighScoreForLevel(levelRef.GetHighScoreTableName(),
                                                                        levelProgressEntry.Value.Score);
                }
            }
        }

        // fix the acl so parse works
        if (ParseUser.CurrentUser != null)
        {
            if (this.ACL == null)
            {
                // The ACL is only created when it is missing. Either way it ends up public read,
                // no public write, and read plus write for the current user. When there is no
                // current user, the ACL is left exactly as loaded.
                this.ACL = new ParseACL(ParseUser.CurrentUser);
            }
            base.ACL.PublicReadAccess = true;
            base.ACL.PublicWriteAccess = false;
            this.ACL.SetReadAccess(ParseUser.CurrentUser, true);
            this.ACL.SetWriteAccess(ParseUser.CurrentUser, true);
        }
    }

    #region Get/Set Methods

    /// <summary>
    /// Returns whether or not a level is completed based on the
    /// LevelReference passed in
    /// </summary>
    /// <param name="levelRef">Reference to the level, used to construct
    /// a lookupkey, which is used to get the index for the level progress</param>
    /// <returns>True if level is completed, false if not</returns>
    public bool GetIsLevelComplete(LevelReference levelRef)
    {
        return GetProgressModelForLevel(levelRef) != null;
    }
    
    /// <summary>
    /// Returns the high score achieved for the level passed in
    /// </summary>
    /// <param name="levelRef">Reference to the level, used to construct
    /// a lookupkey, which is used to get the index for the level progress</param>
    /// <returns>Score for the level, 0 if they haven't completed it</returns>
    public int GetScoreForLevel(LevelReference levelRef)
    {
        LevelProgressModel levelModel = GetProgressModelForLevel(levelRef);
        if (levelModel != null)
        {
            return levelModel.Score;
        }

        return 0;
    }

    /// <summary>
    /// Returns the stars achieved for the level passed in
    /// </summary>
    /// <param name="levelRef">Reference to the level, used to construct
    /// a lookupkey, which is used to get the index for the level progress</param>
    /// <returns>Star for the level, 0 if they haven't completed it</returns>
    public int GetStarsForLevel(LevelReference levelRef)
    {
        LevelProgressModel levelModel = GetProgressModelForLevel(levelRef);
        if (levelModel != null)
        {
            return levelModel.Stars;
        }

        return 0;
    }

    /// <summary>
    /// Returns how many times the level, based on the level index passed in,
    /// has been failed
    /// </summary>
    /// <param name="levelRef">Reference to the level, used to construct
    /// a lookupkey used to get the progress dictionary</param>
    /// <returns>Times failed that level</returns>
    public int GetTimesFailedLevel(LevelReference levelRef)
    {
        string levelLookupKey = levelRef.GetLookUpKey();
        // Reading a count for a level that was never failed adds a 0 entry, so calling this getter
        // changes the dictionary. TimesFailedEachLevelString is not updated here, so that entry
        // only reaches the save once some later change serializes the dictionary.
        if (!m_timesFailedEachLevel.ContainsKey(levelLookupKey))
        {
            m_timesFailedEachLevel.Add(levelLookupKey, 0);
        }

        return m_timesFailedEachLevel[levelLookupKey];
    }

    /// <summary>
    /// Returns the time that the level was completed for the first time on, based
    /// on the level ref passed in
    /// </summary>
    /// <param name="levelRef">Ref to the level, to construct the lookup key</param>
    /// <returns>The time the level was completed, null if it hasn't been.
    /// </returns>
    public DateTime? GetLevelCompletionTime(LevelReference levelRef)
    {
        LevelProgressModel levelModel = GetProgressModelForLevel(levelRef);
        if (levelModel != null)
        {
            // If there's no completion time, and they have a score - set the completion time before
            // returning it, this will be for any levels from before we added this bit of data
            if (!levelModel.FirstCompletedTime.HasValue)
            {
                // A completed level that has a score but no time gets "now" as its first
                // completion time. This is saved in memory only, not into LevelProgressString,
                // until the next change serializes the dictionary.
                if (levelModel.Score > 0)
                {
                    levelModel.FirstCompletedTime = DateTime.UtcNow;
                }
            }

            return levelModel.FirstCompletedTime;
        }

        return null;
    }
    #endregion

    #region Event Methods
    
    /// <summary>
    /// Increments the number of times a player has dropped out, based on the level ref
    /// passed in
    /// </summary>
    /// <param name="levelRef">Level to increment number of times played out of</param>
    public void LevelFailed(LevelReference levelRef)
    {
        int timesFailed = GetTimesFailedLevel(levelRef);
        // The count is rewritten under the key that GetTimesFailedLevel guaranteed exists. For
        // example, a level failed twice goes from 2 to 3, and the dictionary is then written back
        // to the Parse field.
        m_timesFailedEachLevel[levelRef.GetLookUpKey()] = timesFailed + 1;
        TimesFailedEachLevelString = JsonConvert.SerializeObject(m_timesFailedEachLevel);
    }

    /// <summary>
    /// The level was completed, record that, and record the high score if it
    /// was higher
    /// </summary>
    /// <param name="levelReference">Reference to the level that was completed</param>
    /// <param name="score">Score in that level</param>
    /// <param name="stars">Stars in that level</param>
    public void LevelCompleted(LevelReference levelReference, int score, int stars)
    {
        int levelIndex = levelReference.GetIndex();
        string levelSet = levelReference.GetLevelSet();
        string lookupKey = levelReference.GetLookUpKey();
        
        LevelProgressModel levelModel = null;
        m_levelProgress.TryGetValue(lookupKey, out levelModel);

        // The FACEBOOK_PROMPT action is only counted on a level's first completion. A replay of a
        // completed level does not count it again.
        if (levelModel == null)
        {
            ZalviZo.Singleton<FrequencyEvaluator>.Instance.CompleteAction("FACEBOOK_PROMPT");

            levelModel = new LevelProgressModel(levelIndex, levelSet, score, stars);
            m_levelProgress.Add(lookupKey, levelModel);
        }

        // Score and stars are each kept at their highest value on their own. For example, a replay
        // scoring 900 with 3 stars over a stored 1000 with 2 stars leaves 1000 and 3.
        if (levelModel.Score < score)
        {
            levelModel.Score = score;
        }
        if (levelModel.Stars < stars)
        {
            levelModel.Stars = stars;
        }
        if (!levelModel.FirstCompletedTime.HasValue)
        {
            levelModel.FirstCompletedTime = DateTime.UtcNow;
        }

        // The high score table gets this run's score, not the stored best. Whether a lower replay
        // score can lower the table entry depends on SetHighScoreForLevel.
        ZalviZo.Singleton<SaveData>.Instance.StatusModel.SetHighScoreForLevel(levelReference.GetHighScoreTableName(), score);

        
        LevelProgressString = JsonConvert.SerializeObject(m_levelProgress);
    }

    /// <summary>
    /// Debug method for clearing progress for a specific level
    /// </summary>
    /// <param name="levelReference">LevelReference to that level</param>
    public void DebugClearProgressForLevel(LevelReference levelReference)
    {
        if (m_levelProgress.ContainsKey(levelReference.GetLookUpKey()))
        {
            m_levelProgress.Remove(levelReference.GetLookUpKey());
        }

        // The current level is set to the number of completed entries, which assumes the remaining
        // levels run from 0 upward without gaps.
        ZalviZo.Singleton<SaveData>.Instance.StatusModel.CurrentLevel = m_levelProgress.Count;
        LevelProgressString = JsonConvert.SerializeObject(m_levelProgress);
    }
    #endregion

    /// <summary>
    /// Render the properties of this object as a string
    /// </summary>
    /// <returns>The properties of this object, for debugging info</returns>
    public override string ToString()
    {
        return string.Format("[PlayerProgressModel: ObjectId={0}, LevelProgressString={1}, VersionNumberMajor={2}, VersionNumberMinor={3}]",
                             ObjectId, LevelProgressString, VersionNumberMajor, VersionNumberMinor);
    }

    /// <summary>
    /// Sets an event as attended (but with no reward claimed)
    /// </summary>
    /// <param name="eventName">Event the player participated in</param>
    public void SetEventParticipated(string eventName)
    {
        if (m_eventParticipation == null)
        {
            m_eventParticipation = new List<EventParticipation>();
        }

        bool eventFound = false;
        // The loop always runs to the end, and nothing stops two entries from sharing a name.
        // Reading and writing code here take the last matching entry.
        foreach (EventParticipation participation in m_eventParticipation)
        {
            if (participation.m_eventName == eventName)
            {
                eventFound = true;
            }
        }

        // We go through this orderly process of adding the event to the participation list
        // because the client may not know about all events, so we shouldn't do anything
        // fancy like remove an event from the list because they didn't have it - we just
        // preserve the state
        if (!eventFound)
        {
            EventParticipation eventPart = new EventParticipation();
            eventPart.m_eventName = eventName;
            m_eventParticipation.Add(eventPart);
        }

        EventParticipationString = JsonConvert.SerializeObject(m_eventParticipation);
    }
    
    /// <summary>
    /// Sets which reward was claimed from the event
    /// </summary>
    /// <param name="eventName">Event the player had participated in</param>
    /// <param name="rewardId">Which reward they claimed</param>
    public void SetEventRewardClaimed(string eventName, string rewardId)
    {
        if (m_eventParticipation == null)
        {
            m_eventParticipation = new List<EventParticipation>();
        }

        // Get the relevant participation - if it doesn't exist, add it - client events drive
        // the existence of this list - it is just useful to track state
        EventParticipation eventPart = null;
        foreach (EventParticipation participation in m_eventParticipation)
        {
            if (participation.m_eventName == eventName)
            {
                eventPart = participation;
            }
        }
        if (eventPart == null)
        {
            eventPart = new EventParticipation();
            eventPart.m_eventName = eventName;
            m_eventParticipation.Add(eventPart);
        }

        // Get rid of null or empty strings from claimed rewards
        if (String.IsNullOrEmpty(eventPart.m_rewardsClaimed))
        {
            eventPart.m_rewardsClaimed = string.Empty;
        }

        // Add the reward id to the string
        // We serialize this as a CSV string
        List<string> rewardIds = eventPart.m_rewardsClaimed.Split(',').ToList();
        // The reward ids must not contain commas, because a comma would split one id into two on
        // the next read.
        if (!rewardIds.Contains(rewardId))
        {
            rewardIds.Add(rewardId);
        }
        eventPart.m_rewardsClaimed = string.Join(",", rewardIds.ToArray());


        // Write it to the JSON
        EventParticipationString = JsonConvert.SerializeObject(m_eventParticipation);
    }

    /// <summary>
    /// Returns whether a player has claimed the reward from an event
    /// </summary>
    /// <returns><c>true</c>, if the reward has been claimed, <c>false</c> otherwise.</returns>
    /// <param name="eventName">Name of the event the player participated in</param>
    /// <param name="rewardId">Id of the reward they claimed for that event</param>
    public bool HasEventRewardBeenClaimed(string eventName, string rewardId)
    {
        bool claimed = false;

        if (m_eventParticipation != null)
        {
            // Get the relevant participation
            EventParticipation eventPart = null;
            foreach (EventParticipation participation in m_eventParticipation)
            {
                if (participation.m_eventName == eventName)
                {
                    eventPart = participation;
                }
            }
            if (eventPart != null)
            {
                // Make sure claimed rewards string is not null
                if (eventPart.m_rewardsClaimed == null)
                {
                    eventPart.m_rewardsClaimed = string.Empty;
                }

                // Convert the CSV reward ids string to a list and look for the reward id
                string[] rewardIds = eventPart.m_rewardsClaimed.Split(',');
                if (rewardIds.Contains(rewardId))
                {
                    claimed = true;
                }
            }
        }

        return claimed;
    }

    /// <summary>
    /// Returns if an event was partaken in
    /// </summary>
    /// <returns><c>true</c>, if the event was partaken in, <c>false</c> otherwise.</returns>
    /// <param name="eventName">Name of the event the player may have participated in</param>
    public bool WasEventParticipatedIn(string eventName)
    {
        bool participatedIn = false;
        if (m_eventParticipation != null)
        {
            foreach (EventParticipation participation in m_eventParticipation)
            {
                if (participation.m_eventName == eventName)
                {
                    participatedIn = true;
                }
            }
        }

        return participatedIn;
    }

    #region Helper Methods

    /// <summary>
    /// Gets the progress model for level based on the levelRef passed in
    /// </summary>
    /// <returns>The progress model for level.</returns>
    /// <param name="levelRef">Level reference.</param>
    public LevelProgressModel GetProgressModelForLevel(LevelReference levelRef)
    {
        string lookupKey = levelRef.GetLookUpKey();
        LevelProgressModel levelModel = null;
        m_levelProgress.TryGetValue(lookupKey, out levelModel);

        return levelModel;
    }

    #endregion

    /// <summary>
    /// Method for setting an item as viewed/alerted or not - we need these as players won't know all shop
    /// items in the store simultaneously, once they buy some or get some via new installs, their version of the games will
    /// get new shop items, if we don't have data on viewed/alerted we will not know if we should alert them about
    /// these items
    /// </summary>
    /// <param name="item">Item to add</param>
    /// <param name="viewed">If set will add to viewed list</param>
    /// <param name="alerted">If set will add to alerted list</param>
    public void SetShopItemStatus(string item, bool viewed, bool alerted)
    {
        if (alerted)
        {
            // Each list only changes and is written to its Parse string when the item is new, so
            // calling this again with the same item does no save work.
            if (!m_shopItemsAlerted.Contains(item))
            {
                m_shopItemsAlerted.Add(item);
                ShopItemsAlertedString = JsonConvert.SerializeObject(m_shopItemsAlerted);
            }
        }

        if (viewed)
        {
            if (!m_shopItemsViewed.Contains(item))
            {
                m_shopItemsViewed.Add(item);
                ShopItemsViewedString = JsonConvert.SerializeObject(m_shopItemsViewed);
            }
        }
    }

    /// <summary>
    /// Has the given friend already rewarded for?
    /// </summary>
    /// <returns><c>true</c>, if been rewarded for friend was hased, <c>false</c> otherwise.</returns>
    /// <param name="friendId">Friend identifier.</param>
    public bool HasBeenRewardedForFriend(string friendId)
    {
        // Account for people who havd elss data to start with
        if (m_friendsGivenRewardsFor == null)
        {
            return false;
        }

        return m_friendsGivenRewardsFor.Contains(friendId);
    }

    /// <summary>
    /// Marks the given friend as rewarded for
    /// </summary>
    /// <param name="friendId">Friend identifier.</param>
    public void MarkFriendAsRewardedFor(string friendId)
    {
        // Account for people who havd elss data to start with
        if (m_friendsGivenRewardsFor == null)
        {
            m_friendsGivenRewardsFor = new List<string>();
        }

        // There is no duplicate check here, so marking the same friend twice stores that id twice.
        // HasBeenRewardedForFriend still gives true either way.
        m_friendsGivenRewardsFor.Add(friendId);
        FriendsGivenRewardsForString = JsonConvert.SerializeObject(m_friendsGivenRewardsFor);
    }

    /// <summary>
    /// Returns whether the item has been viewed in the shop
    /// </summary>
    /// <returns><c>true</c>, if item was viewed, <c>false</c> otherwise.</returns>
    /// <param name="item">Item to check.</param>
    public bool HasItemBeenViewed(string item)
    {
        return m_shopItemsViewed.Contains(item);
    }
    
    /// <summary>
    /// Returns whether the item has been alerted with blingy new who wants this alert
    /// </summary>
    /// <returns><c>true</c>, if item was alerted, <c>false</c> otherwise.</returns>
    /// <param name="item">Item to check.</param>
    public bool HasItemBeenAlerted(string item)
    {
        return m_shopItemsAlerted.Contains(item);
    }

    /// <summary>
    /// Method to work out the next level for a given level set
    /// </summary>
    /// <returns>The next level to complete.</returns>
    /// <param name="levelSet">Level set</param>
    public int GetNextLevelToComplete(string levelSet)
    {
        int nextLevelToComplete = 0;
        foreach (KeyValuePair<string, LevelProgressModel> level in m_levelProgress)
        {
            int levelIndex = level.Value.LevelIndex;
            // A null level set and an empty one both mean the default set. Any other set must
            // match exactly. The result is one past the highest completed index, not the count:
            // completing levels 0, 1 and 5 gives 6, and completing none gives 0.
            if (String.IsNullOrEmpty(level.Value.GetLevelSet()) && String.IsNullOrEmpty(levelSet))
            {
                nextLevelToComplete = Mathf.Max(levelIndex + 1, nextLevelToComplete);
            }
            else if (levelSet == level.Value.GetLevelSet())
            {
                nextLevelToComplete = Mathf.Max(levelIndex + 1, nextLevelToComplete);
            }
        }

        return nextLevelToComplete;
    }

    /// <summary>
    /// Gets whether an area unlock sequence has played, based on the level set and area index passed in
    /// </summary>
    /// <returns><c>true</c>, if has played, <c>false</c> otherwise.</returns>
    /// <param name="levelSet">Level set</param>
    /// <param name="areaIndex">Area index.</param>
    public bool GetHasAreaUnlockSequencePlayed(string levelSet, int areaIndex)
    {
        if (String.IsNullOrEmpty(levelSet))
        {
            // Default-set areas are stored as the bare index, and other sets as set name plus
            // index with no separator. For example, "forest" with area 12 gives "forest12", which
            // is the same as "forest1" with area 2.
            return m_areaUnlockSequencesPlayed.Contains(areaIndex.ToString());
        }
        else
        {
            return m_areaUnlockSequencesPlayed.Contains(levelSet + areaIndex.ToString());
        }
    }

    /// <summary>
    /// Sets that an area unlock sequence has played, to prevent it from getting played in the future
    /// </summary>
    /// <param name="levelSet">Level set</param>
    /// <param name="areaIndex">Area index.</param>
    public void SetAreaUnlockSequencePlayed(string levelSet, int areaIndex)
    {
        if (!GetHasAreaUnlockSequencePlayed(levelSet, areaIndex))
        {
            if (String.IsNullOrEmpty(levelSet))
            {
                m_areaUnlockSequencesPlayed.Add(areaIndex.ToString());
            }
            else
            {
                m_areaUnlockSequencesPlayed.Add(levelSet + areaIndex.ToString());
            }
        }

        // The string is written even when nothing was added. This also refreshes a string that was
        // empty on load.
        AreaUnlockSequencesPlayedString = JsonConvert.SerializeObject(m_areaUnlockSequencesPlayed);
    }

    /// <summary>
    /// Returns whether we should keep this progress model over the other one
    /// </summary>
    /// <returns><c>true</c>, if better than the other progress, <c>false</c> otherwise.</returns>
    /// <param name="otherProgress">Other progress.</param>
    public bool IsBetterThan(PlayerProgressModel otherProgress)
    {
        // Let's work out if this one is better
        // Work out the last levels
        int levelCount = m_levelProgress == null ? 0 : m_levelProgress.Count;
        int otherLevelCount = otherProgress.m_levelProgress == null ? 0 : otherProgress.m_levelProgress.Count;

        // This only compares the default set. Both the next level and the total completed count
        // (across all sets) must be at least as high, and equal progress counts as better, so a
        // tie keeps this model.
        bool isBetterThan = GetNextLevelToComplete(null) >= otherProgress.GetNextLevelToComplete(null)
            && levelCount >= otherLevelCount;

        return isBetterThan;
    }

    /// <summary>
    /// Increments the amount of money tracked as spent by the player
    /// </summary>
    /// <param name="priceInDollars">Price in dollars.</param>
    public void TrackPlayerSpend(double priceInDollars)
    {
        // The spend total is only added to here. It starts at 0 and is reset to 0 for older saved
        // versions in OnPostLoad.
        TrackedPlayerSpendInDollars += priceInDollars;
    }
}

/// <summary>
/// Class for sessions the player has had to give us an idea of how long a player has played the game's total
/// play time
/// </summary>
public class PlayerSessionData
{
    /// <summary>
    /// The time current session started
    /// </summary>
    DateTime m_timeCurrentSessionStarted;

    /// <summary>
    /// Initializes a new instance of the <see cref="PlayerSessionData"/> class.
    /// </summary>
    public PlayerSessionData()
    {
        UpdateTimeCurrentSessionStarted();
    }

    /// <summary>
    /// Gets the time current session started.
    /// </summary>
    /// <returns>The time current session started.</returns>
    public DateTime GetTimeCurrentSessionStarted()
    {
        return m_timeCurrentSessionStarted;
    }

    /// <summary>
    /// Updates the time current session started to be now.
    /// </summary>
    public void UpdateTimeCurrentSessionStarted()
    {
        // This uses local time, unlike the UTC dates in PlayerProgressModel, so the two kinds of
        // time should not be compared directly.
        m_timeCurrentSessionStarted = DateTime.Now;
    }
}

/// <summary>
/// Data for player's settings, like whether they have mused sfx or if they always use hint system
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class PlayerSettingsModel : ISaveableModel
{
    /// <summary>
    /// Whether player muted sfx
    /// </summary>
    [JsonProperty]
    public bool SFXMuted
    {
        get;
        set;
    }

    /// <summary>
    /// Whether player muted music
    /// </summary>
    [JsonProperty]
    public bool MusicMuted
    {
        get;
        set;
    }

	/// <summary>
    /// Whether hints should be used or turned off
    /// </summary>
    [JsonProperty]
    public bool HintsOn
    {
        get;
        set;
    }

    /// <summary>
    /// Cheat or not
    /// </summary>
    [JsonProperty]
    public bool UnlockAllLevels
    {
        get;
        set;
    }

    /// <summary>
    /// Cheat or not
    /// </summary>
    [JsonProperty]
    public bool PurchasesAreFree
    {
        get;
        set;
    }

    /// <summary>
    /// Misc cheat: levels cannot be failed
    /// </summary>
    [JsonProperty]
    public bool LevelsCannotBeFailed
    {
        get;
        set;
    }
    
    /// <summary>
    /// Misc cheat: show all tutorials at the start of a level, and not just the first time
    /// you play the level
    /// </summary>
    [JsonProperty]
    public bool AlwaysShowTutorials
    {
        get;
        set;
    }

    /// <summary>
    /// Misc cheat: Unlock all boosts and combos (both from the honey jar and using the honey jar)
    /// </summary>
    [JsonProperty]
    public bool UnlockAllBoostsAndCombos
    {
        get;
        set;
    }

    /// <summary>
    /// Misc cheat: Show the debug GUI
    /// </summary>
    [JsonProperty]
    public bool ShowDebugGUI
    {
        get;
        set;
    }

    /// <summary>
    /// Version number of game when this progress was loaded, used for backwards compatability updates
    /// </summary>
    [JsonProperty]
    public int VersionNumberMajor { get; private set; }
    /// <summary>
    /// Version number of game when this progress was loaded, used for backwards compatability updates
    /// </summary>
    [JsonProperty]
    public int VersionNumberMinor { get; private set; }

    /// <summary>
    /// The day board we should play for Offline Daily Challenges
    /// </summary>
    [JsonProperty]
    public int OfflineDailyBoardIndex
    {
        get;
        set;
    }

	/// <summary>
    /// Whether honey combs should be somewhat preserved on sync from cloud
    /// Did not have a good way to test this so made it a variable - default is true
    /// </summary>
    [JsonProperty]
	public bool PreservePermanentUpgradesOnSync
    {
        get;
        set;
    }

    /// <summary>
    /// Whether players have ever visited our twitter page
    /// </summary>
    [JsonProperty]
    public bool HasVisitedTwitter
    {
        get;
        set;
    }

    /// <summary>
    /// Whether we have shown the 'Like us on Facebook' thing - have made it a permanent
    /// configurable bit of data due to postcard changes
    /// </summary>
    [JsonProperty]
    public bool HasShownLikeUsOnFacebook
    {
        get;
        set;
    }

    /// <summary>
    /// Whether the players will only be graded in the daily challenges for the first time they play a board
    /// </summary>
    [JsonProperty]
    public bool UnlimitedDailyChallengePlays
    {
        get;
        set;
    }

    /// <summary>
    /// Whether multiplayer features should all always be unlocked, used for testing
    /// </summary>
    [JsonProperty]
    public bool UnlockAllMultiplayerFeatures
    {
        get;
        set;
    }

    /// <summary>
    /// Whether or not to use refresh gesture on areas where it should play in certain levels
    /// </summary>
    [JsonProperty]
    public bool EnableRefreshGesture
    {
        get;
        set;
    }

    /// <summary>
    /// True if the user has ever logged into Facebook
    /// </summary>
    [JsonProperty]
    public bool HasConnectedToFacebook
    {
        get;
        set;
    }
    
    /// <summary>
    /// True if this device has logged into Facebook in the past
    /// </summary>
    /// <remarks>
    /// This value is only set on the local data, not in Parse, so syncing up will reset this 
    /// value. Use this member to figure out if we should automatically sync to facebook (i.e. if
    /// the user logs into a new device with an existing Facebook account, we should log them into Facebook
    /// right away)
    /// </remarks>
    [JsonProperty]
    public bool HasEverConnectedToFacebookOnThisDevice
    {
        get;
        set;
    }

    /// <summary>
    /// When the player can fight their friend in the multiplayer level again
    /// </summary>
    [JsonProperty]
    public DateTime? MultiplayerLevelLastPlayed
    {
        get;
        set;
    }

    /// <summary>
    /// Sets the default starting data for a player settings model
    /// </summary>
    public void SetDefaultStartingData()
    {
        SFXMuted = false;
        MusicMuted = false;
        HintsOn = true;
        UnlockAllLevels = false;
        PurchasesAreFree = false;
        PreservePermanentUpgradesOnSync = true;
        AlwaysShowTutorials = false;
        UnlockAllBoostsAndCombos = false;
        ShowDebugGUI = false;
        HasShownLikeUsOnFacebook = false;
        HasVisitedTwitter = false;
        HasConnectedToFacebook = false;
        HasEverConnectedToFacebookOnThisDevice = false;
    }

    /// <summary>
    /// Method called after load of this settings, update anything that needs to be backwards compatible here
    /// </summary>
    /// <param name="fromLocal">Whether from local</param>
    public void OnPostLoad(bool fromLocal)
    {
        // A version of 0.0, meaning none was saved, is below every threshold here, so settings
        // with no saved version get all three upgrades.
        float thisSettingsVersion = VersionUtils.GetVersionFloatingPointNumber(VersionNumberMajor, VersionNumberMinor);
        if (thisSettingsVersion < 1.44f)
        {
            PreservePermanentUpgradesOnSync = true;
        }

        if (thisSettingsVersion < 1.808f)
        {
            // The Facebook flags are taken from the current Parse login state when old settings
            // load. This means they reflect whether the player is logged in now, not their past
            // history.
            HasConnectedToFacebook = ZalviZo.Singleton<ParseStateManager>.Instance.IsAuthenticated;
        }

        if (thisSettingsVersion < 2.315f)
        {
            HasEverConnectedToFacebookOnThisDevice = ZalviZo.Singleton<ParseStateManager>.Instance.IsAuthenticated;
        }
    }

    /// <summary>
    /// Method called to update local properties from serialized data
    /// </summary>
    public void UpdateLocalProperties()
    {
        VersionNumberMajor = ZalviZo.Singleton<VersionNumber>.Instance.GetMajorVersion();
        VersionNumberMinor = ZalviZo.Singleton<VersionNumber>.Instance.GetMinorVersion();
    }
}
