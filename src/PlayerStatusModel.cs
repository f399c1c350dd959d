using System;
using System.Collections.Generic;
using System.Text;
using MiscUtil.Conversion;
using Newtonsoft.Json;
using Parse;
using ZalviZo;
using UnityEngine;
using WingroveAudio;

/**
 * PlayerStatus holds information about the player, and is stored in Parse.
 * This object should only be created once per Parse user.
 */
[ParseClassName("PlayerStatus")]
[JsonObject(MemberSerialization.OptIn)]
public class PlayerStatusModel : ParseObject, ISaveableModel
{
    /// <summary>
    /// Lazily created by PackHighScores or UnpackHighScores; until then GetHighScoreForLevel
    /// returns null and SetHighScoreForLevel does nothing.
    /// </summary>
    private Dictionary<string,int> m_highScoresUnpacked = null;

    public PlayerStatusModel()
    {
    }

    [ParseFieldName("playerName"), JsonProperty]
    public string PlayerName
    {
        get { return GetProperty<string>(); }
        set { SetProperty<string>(value); }
    }

    [ParseFieldName("highScoresBlock"), JsonProperty]
    public string HighScoresBlock
    {
        get { return GetProperty<string>(); }
        set { SetProperty<string>(value); }
    }

    [ParseFieldName("hardCurrency"), JsonProperty]
    public int HardCurrency
    {
        get { return GetProperty<int>(); }
        set { SetProperty<int>(value); }
    }

    [ParseFieldName("softCurrency"), JsonProperty]
    public int SoftCurrency
    {
        get { return GetProperty<int>(); }
        set { SetProperty<int>(value); }
    }

    [ParseFieldName("maxLivesIncreaseAmount"), JsonProperty]
    public int MaxLivesIncreaseAmount
    {
        get { return GetProperty<int>(); }
        set { SetProperty<int>(value); }
    }

    //The id of the facebook account signed in.
    [ParseFieldName("facebookId"), JsonProperty]
    public string FacebookId
    {
        get { return GetProperty<string>(); }
        set { SetProperty<string>(value); }
    }

    //Randomly generated ID identifying this user.
    [ParseFieldName("uniqueUserId"), JsonProperty]
    public string UniqueUserId
    {
        get { return GetProperty<string>(); }
        set { SetProperty<string>(value); }
    }

    //This is the JSON block sent to the server that contains the list of A/B tests that the player is currently running.
    [ParseFieldName("activeABTests"), JsonProperty]
    public string ActiveABTests
    {
        get { return GetProperty<string>(); }
        set { SetProperty<string>(value); }
    }

    [ParseFieldName("hasDownloadedDataBefore"), JsonProperty]
    public bool HasDownloadedDataBefore
    {
        get { return GetProperty<bool>(); }
        set { SetProperty<bool>(value); }
    }

    [ParseFieldName("currentLevel"), JsonProperty]
    public int CurrentLevel
    {
        get
        {
            //If this is the newest version of PlayerStatus, then retrieve the LevelID from the model that is being held onto. 
            if (ObjectId == Singleton<SaveData>.Instance.StatusModel.ObjectId || ReferenceEquals(this, Singleton<SaveData>.Instance.StatusModel))
            {
                // The live model reads the level from progress data, so the stored field only
                // matters for other copies, such as one being compared against it.
                return Singleton<SaveData>.Instance.ProgressModel.GetNextLevelToComplete(null);
            }
            else // If this is an older version of PlayerStatus, then retrieve it from the document itself. 
            {
                return GetProperty<int>();
            }

        }
        set
        {
            // Writes the document field even for the live model, whose getter ignores that field.
            SetProperty(value);
        }
    }

    /* How many banked moves the player has accured for their puzzle rush. */
    [ParseFieldName("bankedMoves"), JsonProperty]
    public int BankedMoves
    {
        get { return GetProperty<int>(); }
        set { SetProperty<int>(value); }
    }

    /* The last time they requested they have their lives reset. */
    [ParseFieldName("lastRequestedLives"), JsonProperty]
    public DateTime? LastRequestedLives
    {
        get { return GetProperty<DateTime?>(); }
        set { SetProperty<DateTime?>(value); }
    }

    [JsonProperty]
    public string ParseObjectId
    {
        get { return ObjectId; }
        // Only fills an empty ObjectId, so loading from JSON cannot overwrite an id the backend
        // already assigned.
        set { if (string.IsNullOrEmpty(ObjectId)) ObjectId = value; }
    }

    //Not synced with local.
    [JsonProperty]
    public int VersionNumberMajor { get; private set; }

    //Not synced with local.
    [JsonProperty]
    public int VersionNumberMinor { get; private set; }

    /* This is the minute based local storage increment of drains and replenish of lives. */
    [JsonProperty]
    public int Lives { get; set; }

    /* Null means the player has not been playing since they last maxed out their lives and so doesn't need regen. */
    [JsonProperty]
    public DateTime? RegenFromTime { get; set; }

    /// <summary>
    /// Not a Parse field, so it is kept only in the local JSON.
    /// </summary>
    [JsonProperty]
    public DateTime LastGotHighScoresTime { get; set; }
    /**
	 * Create a unique ID for device/user of 32 random upper case letters,
     * if one has not been created yet.
	 */
    void SetUniqueID()
    {
        // Runs on every load and save but only generates once; an existing id is kept.
        if (string.IsNullOrEmpty(UniqueUserId))
        {
            for (int i = 0; i < 32; ++i)
            {
                // Range upper bound is exclusive, so each char is 'A' through 'Z'.
                UniqueUserId += (char)UnityEngine.Random.Range(0x41, 0x5b);
            }
        }
    }

    public void SetDefaultStartingData()
    {
        MaxLivesIncreaseAmount = 0;
        Lives = Singleton<AppConfiguration>.Instance.GetConfigurationInteger("DEFAULT_LIFE_CAP").Value;
        HardCurrency = Singleton<AppConfiguration>.Instance.GetConfigurationInteger("INITIAL_CURRENCY_HARD").Value;
        SoftCurrency = Singleton<AppConfiguration>.Instance.GetConfigurationInteger("INITIAL_CURRENCY_SOFT").Value;
        // For the live model the getter still returns the progress-derived level, not this zero.
        CurrentLevel = 0; 
        SetUniqueID();
    }

    //Pack high scores into a string and prepare for upload.
    public void PackHighScores()
    {
        if (m_highScoresUnpacked == null)
        {
            m_highScoresUnpacked = new Dictionary<string, int>();
        }
        // Format is "key,base64,key,base64," with a trailing comma; each int becomes 4 big-endian
        // bytes, so 1000 is packed as "AAAD6A==". Keys must not contain commas or the pairs shift.
        StringBuilder block = new StringBuilder(m_highScoresUnpacked.Count * 30);
        BigEndianBitConverter converter = new BigEndianBitConverter();
        foreach (KeyValuePair<string, int> scoreEntry in m_highScoresUnpacked)
        {
            block.Append(scoreEntry.Key);
            block.Append(',');
            byte[] buffer = converter.GetBytes(scoreEntry.Value);
            block.Append(Convert.ToBase64String(buffer));
            block.Append(',');
        }
        // Must run before save, since only the packed string is stored in Parse.
        HighScoresBlock = block.ToString();
    }

    //Read packed high scores.
    public void UnpackHighScores()
    {
        if (m_highScoresUnpacked == null)
        {
            m_highScoresUnpacked = new Dictionary<string, int>();
        }
        BigEndianBitConverter converter = new BigEndianBitConverter();
        if (HighScoresBlock != null)
        {
            // The trailing comma leaves a final empty element; walking in pairs with the valIndex
            // check skips it and any odd leftover key.
            string[] splits = HighScoresBlock.Split(new[] { ',' });
            for (int iter = 0; iter < splits.Length; iter += 2)
            {
                int scoreIndex = iter;
                int valIndex = iter + 1;
                if (valIndex < splits.Length)
                {
                    string scoreKey = splits[scoreIndex];
                    byte[] buffer = Convert.FromBase64String(splits[valIndex]);
                    int score = converter.ToInt32(buffer, 0);
                    // Merges into existing entries rather than replacing the dictionary, so scores
                    // not in the block are kept.
                    m_highScoresUnpacked[scoreKey] = score;
                }
            }
        }
    }

    //Return high score for specified level if one can be found.
    public int? GetHighScoreForLevel(string levelKey)
    {
        int? highScore = null;
        if (m_highScoresUnpacked != null)
        {
            int score = 0;
            if (m_highScoresUnpacked.TryGetValue(levelKey, out score))
            {
                highScore = score;
            }
        }
        return highScore;
    }

    //Set and save new high score for this level if it is higher than the one previously recorded.
    public void SetHighScoreForLevel(string levelKey, int score)
    {
        if (m_highScoresUnpacked != null)
        {
            int highScore = 0;
            m_highScoresUnpacked.TryGetValue(levelKey, out highScore);
            // Missing keys read as 0, so a first score of 0 or less is never recorded.
            if (highScore < score)
            {
                m_highScoresUnpacked[levelKey] = score;
            }
        }
    }

    public void OnPostLoad(bool fromLocal)
    {
        // Unpack must happen on load, or high-score lookups stay empty.
        UnpackHighScores();
        SetUniqueID();
    }

    public void UpdateLocalProperties()
    {
        VersionNumberMajor = Singleton<VersionNumber>.Instance.GetMajorVersion();
        VersionNumberMinor = Singleton<VersionNumber>.Instance.GetMinorVersion();
        PackHighScores();
        if (ParseUser.CurrentUser != null)
        {
            if (ACL == null)
            {
                // Created only once; the rights below are reapplied on every save so the current
                // user keeps read and write access.
                ACL = new ParseACL(ParseUser.CurrentUser);
            }
            ACL.PublicReadAccess = true;
            ACL.PublicWriteAccess = false;
            ACL.SetReadAccess(ParseUser.CurrentUser, true);
            ACL.SetWriteAccess(ParseUser.CurrentUser, true);
        }
        SetUniqueID();
    }


    public override string ToString()
    {
        // Placeholder {10} is ObjectId, placed first in the text but last in the arguments.
        return string.Format("[PlayerStatusModel: ObjectID={10}, HardCurrency={0}, SoftCurrency={1}, MaxLivesIncreaseAmount={2}, FacebookId={3}, CurrentLevel={4}, VersionNumberMajor={5}, VersionNumberMinor={6}, Lives={7}, RegenFromTime={8}, HighScoresBlock={9}]",
                             HardCurrency,
                             SoftCurrency,
                             MaxLivesIncreaseAmount,
                             FacebookId,
                             CurrentLevel,
                             VersionNumberMajor,
                             VersionNumberMinor,
                             Lives,
                             RegenFromTime,
                             HighScoresBlock,
                             ObjectId
                             );
    }

    //Get the max number of boosts a player can get from their team.
    public int MaxTeamBoosts()
    {
        return Singleton<AppConfiguration>.Instance.GetConfigurationInteger("MAX_TEAM_BOOSTS").Value;
    }

    /* Give the user some lives - they receive this amount up to the maximum amount. */
    public void GiveLives(int amount)
    {
        // Granting lives stops any regen countdown.
        RegenFromTime = null;
        if (Lives != GetMaxLives())
        {
            WingroveRoot.Instance.PostEvent("GETLIFE");
        }
        // Capped at the maximum; a life count already above the maximum is lowered to it.
        Lives = Mathf.Min(Lives + amount, GetMaxLives());
    }

    /* Get the maximum number of lives this player is entitled to based on configuration data, Facebook connection and purchased upgrades. */
    public int GetMaxLives()
    {
        int maxLives = Singleton<AppConfiguration>.Instance.GetConfigurationInteger("DEFAULT_LIFE_CAP").Value + MaxLivesIncreaseAmount;
        //If the user logged in via Facebook, give them an additional life.
        if (Singleton<ParseStateManager>.Instance.IsAuthenticated)
        {
            // Side effect: once authenticated, the Facebook flag is set permanently, so the bonus
            // life survives a later logout.
            Singleton<SaveData>.Instance.SettingsModel.HasConnectedToFacebook = true;
        }
        if (Singleton<SaveData>.Instance.SettingsModel.HasConnectedToFacebook)
        {
            maxLives++;
        }

        if (Singleton<SaveData>.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("increaseLifeCap"))
        {
            // Each of the two upgrades adds the same configured amount; both owned adds it twice.
            maxLives += Configuration.Current.MiscData.PermanentUpgradeIncreaseMaxLivesBy;
        }
        if (Singleton<SaveData>.Instance.BoostModel.GetHasPurchasedPermanentUpgrade("firstIncreaseLifeCap"))
        {
            maxLives += Configuration.Current.MiscData.PermanentUpgradeIncreaseMaxLivesBy;
        }

        return maxLives;
    }

    public bool CanRefillLives()
    {
        return Lives <= Configuration.Current.MiscData.RefillLivesAvailableWhenLivesLeft;
    }

    public string GetTimeUntilLivesReplenishString(string namedTextKey = null)
    {
        TimeSpan? timeUntilReplenish = TimeUntilLivesReplenish();
        if (timeUntilReplenish.HasValue)
        {
            int lifeRegenWaitMinutes = Singleton<AppConfiguration>.Instance.GetConfigurationInteger("LIFE_REGEN_WAIT_MINUTES").Value;
            //The TotalMinutes can be greater than our configured life regen wait time, so we must clamp it.
            int remainingMinutes = Mathf.Clamp((int) timeUntilReplenish.Value.TotalMinutes, 0, lifeRegenWaitMinutes);
            //When the minutes were clamped to lifeRegenWaitMinutes, the seconds are shown as zero.
            int remainingSeconds = (int) timeUntilReplenish.Value.TotalMinutes < lifeRegenWaitMinutes ? 
                (int) timeUntilReplenish.Value.TotalSeconds - (remainingMinutes * 60) : 
                0;
            if (string.IsNullOrEmpty(namedTextKey))
            {
                return string.Format("{0}:{1:d2}", remainingMinutes, remainingSeconds);
            }
            else
            {
                string waitText = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(namedTextKey);
                // The named text must take {0} for minutes and {1} for seconds.
                return string.Format(waitText, remainingMinutes, remainingSeconds);
            }
        }
        return null;
    }

    /* Get the amount of time until the next regen tick, or null if the replenishement is not running.*/
    public TimeSpan? TimeUntilLivesReplenish()
    {
        if (!RegenFromTime.HasValue)
        {
            return null;
        }
        int lifeRegenWaitMinutes = Singleton<AppConfiguration>.Instance.GetConfigurationInteger("LIFE_REGEN_WAIT_MINUTES").Value;
        TimeSpan lifeRegenTickTime = new TimeSpan(0, lifeRegenWaitMinutes, 0);
        TimeSpan timeSinceRegenTick = DateTime.UtcNow.Subtract(RegenFromTime.Value);
        // Negative once the tick is overdue; callers must handle that.
        return lifeRegenTickTime.Subtract(timeSinceRegenTick);
    }

    public void ReplenishLives(bool replenishAll)
    {
        // Any replenish also stops the regen countdown.
        RegenFromTime = null;
        if (replenishAll)
        {
            if (Lives != GetMaxLives())
            {
                WingroveRoot.Instance.PostEvent("GETLIFE");
            }
            Lives = GetMaxLives();
        }
        else
        {
            if (Lives != GetMaxLives())
            {
                WingroveRoot.Instance.PostEvent("GETLIFE");
            }
            Lives = Mathf.Min(Lives + 1, GetMaxLives());
        }
    }

    //This local function abstracts out where the lives are stored
    public int GetLives()
    {
        return Lives;
    }

    //This local function abstracts accessing the Lives
    public void ConsumeLife()
    {
        Lives = Mathf.Clamp(Lives - 1, 0, GetMaxLives());  // Do not allow the life counter to decrement below 0. This check is done when the level is starting.
    }


    /// <summary>
    /// Both currencies must be at least equal; a tie counts as better.
    /// </summary>
    public bool IsBetterThan(PlayerStatusModel otherStatus)
    {
        return SoftCurrency >= otherStatus.SoftCurrency && HardCurrency >= otherStatus.HardCurrency;
    }
	
}
