using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ZalviZo;
using UnityEngine;

using Application = UnityEngine.Application;

[Serializable]
[JsonObject( MemberSerialization.OptIn )]
public class EligibilityCondition
{
    public enum ConditionType
    {
        CurrentLevelPercentageComplete,
        CurrentLevelGameMode,
        CurrentLevelDidBombExplode,
        CurrentLevelNoValidMovesRemaining,
        CurrentLevelBoostAvailable,
        CurrentLevelColourPieceDrops,
        PlayerProgressComboUnlocked,
        CurrentLevelContainsBehaviourModifications,
        CurrentLevelContainsSpecialPieces,
        CurrentLevelNumberIs,
        CurrentLevelNumberIsGreaterThan,
        PlayerProgressFurthestLevelReachedIsGreaterThan,
        LocalDateTimeIsGreaterThan,
        LocalDateTimeIsLessThan,
        PlayerProgressAtLeastOneLevelFurtherThanComboUnlocked,
        EvaluateFrequency,
        CurrentLevelBoostWasUsed,
        HasPurchasedPermanentUpgrade,
        LivesRemaining,
        GameSessionLengthInMinutes,
        CompletedLevelXWithinLastYMinutes,
        HasSpentMoreThanXDollars,
        CurrentLevelDidUseCombo,
        PlayerTimeZoneInfo,
        PlayerLanguageInfo,
        PlayerLocaleString,
        ConnectedToFacebook,
        PushNotificationsAreEnabledOrDialogShown,
        PlayerIsLoggedIn,
        NumberOfGemsGreaterOrEqualTo,
        NumberOfBeansGreaterOrEqualTo,
        HasViewedFunnyPicturePostcard,
        HasDownloadableAsset,
        PlatformIsAndroid,
        PlatformIsIos,
        CurrencyCodeInfo,
        PlatformIsBrowser,
        NumberOfFacebookFriendsAtLeast,
        ActionPerformedToday,
        ConfigValueEqualInteger,
        ConfigValueEqualIntegerOrGreater,
        ConfigValueEqualString,
        DateMatchesPattern,
    }

    private const float DollarAccuracyThreshold = 0.01f;

    [ JsonProperty, SerializeField ]
    public ConditionType m_conditionType;

    [ JsonProperty, SerializeField ]
    public int m_targetProgressPercentage;

    [ JsonProperty, SerializeField ]
    public int m_numberOfLivesRemaining;

    [ JsonProperty, SerializeField ]
    public GameRules.RuleSelection m_ruleSelection;

    [ JsonProperty, SerializeField ]
    public bool m_statementShouldBeTrue;

    [ JsonProperty, SerializeField ]
    public BoostType m_boostType;

    [ JsonProperty, SerializeField ]
    public List<PieceTypeReference> m_pieceTypes;

    [ JsonProperty, SerializeField ]
    public List<BehaviourModificationReference> m_behaviourModications;

    [ JsonProperty, SerializeField ]
    public List<int> m_levelNumbers;

    [ JsonProperty, SerializeField ]
    public SerializableDateTime m_serializedDateTime;

    [ JsonProperty, SerializeField ]
    public bool m_mustContainAllItemsInList;

    [ JsonProperty, SerializeField ]
    public float m_minutesPassed;

    [ JsonProperty, SerializeField, PermanentUpgrade ]
    public string m_upgradeKey;

    [ JsonProperty, SerializeField ]
    public string m_frequencyKey;

    [ JsonProperty, SerializeField ]
    public bool m_incrementFrequencyOnSuccess;

    [ JsonProperty, SerializeField ]
    public bool m_incrementFrequencyOnFail;

    [ JsonProperty, SerializeField ]
    public float m_dollarSpendThreshold;

    // Storage for all the random extra stuff this object needs, if it does
    // (basically required to implement some of the above)
    [ JsonProperty, SerializeField ]
    public string m_miscString;

    [ JsonProperty, SerializeField ]
    public string m_miscStringTwo;

    [ JsonProperty, SerializeField ]
    public int m_miscInt;

    [ JsonProperty, SerializeField ]
    public string m_languageMaskList;

    public bool GetIsValid()
    {
        bool didPassEligibilityCondition = !m_statementShouldBeTrue;
        bool isEvaluationComplete = false;

        // Get the games level session data so we can check end level conditions
        LevelSessionData levelSessionData = SessionData.Instance.GetCurrentLevelSessionData();

        // Determine if the condition is met
        switch ( m_conditionType )
        {
        // Level State
        case ConditionType.CurrentLevelPercentageComplete:
            didPassEligibilityCondition = GUIGameInterface.Instance.GetLevelProgressPercentage() >= m_targetProgressPercentage;
            break;

        case ConditionType.CurrentLevelGameMode:
            GameRules.RuleSelection levelRules = SelectedLevel.Instance.Get().GetBoard().m_ruleData.m_ruleSelection;
            didPassEligibilityCondition = ( levelRules == m_ruleSelection );
            break;

        case ConditionType.CurrentLevelDidBombExplode:
            didPassEligibilityCondition = levelSessionData.GetDidRoundEndBecauseBombExploded();
            break;

        case ConditionType.CurrentLevelNoValidMovesRemaining:
            didPassEligibilityCondition = levelSessionData.GetDidRoundEndBecauseNoValidMoves();
            break;

        case ConditionType.CurrentLevelBoostWasUsed:
            didPassEligibilityCondition = levelSessionData.GetHasAnyInGameBoostBeenUsed();
            break;

        case ConditionType.HasPurchasedPermanentUpgrade:
            didPassEligibilityCondition = SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade( m_upgradeKey );
            break;

        case ConditionType.CurrentLevelBoostAvailable:
            didPassEligibilityCondition = false;

            BoostData boostData = Configuration.Current.BoostConfig.GetDataForBoostType( m_boostType );
            if ( boostData is PieceBiasBoostData )
            {
                PieceBiasBoostData pieceBiasBoostData = (PieceBiasBoostData)boostData;
                if ( pieceBiasBoostData != null &&
                     pieceBiasBoostData.PieceTypeREF != null &&
                     pieceBiasBoostData.PieceTypeREF.Get() != null )
                {
                    foreach ( PieceTypeReference availableBoost in SelectedLevel.Instance.Get().GetBoard().m_availableBoostsForLevel )
                    {
                        if ( availableBoost != null &&
                             availableBoost.Get() != null &&
                             pieceBiasBoostData.PieceTypeREF.Get() == availableBoost.Get() )
                        {
                            didPassEligibilityCondition = true;
                        }
                    }
                }
            }
            break;

        case ConditionType.CurrentLevelColourPieceDrops:
            {
                bool listContainsAllItems = true;
                bool listContainsSomeItem = false;

                foreach ( PieceType itemInList in m_pieceTypes )
                {
                    if ( levelSessionData.GetIsPieceInRegularDropListForLevel( itemInList ) )
                    {
                        listContainsSomeItem = true;
                    }
                    else
                    {
                        listContainsAllItems = false;
                    }
                }

                didPassEligibilityCondition = m_mustContainAllItemsInList ? listContainsAllItems : listContainsSomeItem;
            }
            break;

            // Player progress:
        case ConditionType.PlayerProgressComboUnlocked:
            {
                bool listContainsAllItems = true;
                bool listContainsSomeItem = false;

                foreach ( PieceType itemInList in m_pieceTypes )
                {
                    bool isGuaranteedCombo;
                    if ( ( SaveData.Instance.StatusModel.CurrentLevel + 1 ) >= Configuration.Current.ComboConfig.GetComboUnlockLevelForPieceType( itemInList, out isGuaranteedCombo ) )
                    {
                        listContainsSomeItem = true;
                    }
                    else
                    {
                        listContainsAllItems = false;
                    }
                }

                didPassEligibilityCondition = m_mustContainAllItemsInList ? listContainsAllItems : listContainsSomeItem;
            }
            break;

        case ConditionType.CurrentLevelContainsBehaviourModifications:
            {
                bool listContainsAllItems = true;
                bool listContainsSomeItem = false;

                foreach ( BehaviourModification behaviourModification in m_behaviourModications )
                {
                    if ( levelSessionData.GetDoesSpawnRuleExistForBehaviourModification( behaviourModification ) ||
                         levelSessionData.GetIsBehaviourModificationOnBoardAtStart( behaviourModification ) )
                    {
                        listContainsSomeItem = true;
                    }
                    else
                    {
                        listContainsAllItems = false;
                    }
                }

                didPassEligibilityCondition = m_mustContainAllItemsInList ? listContainsAllItems : listContainsSomeItem;
            }
            break;

        case ConditionType.CurrentLevelContainsSpecialPieces:
            {
                bool listContainsAllItems = true;
                bool listContainsSomeItem = false;

                foreach ( PieceType itemInList in m_pieceTypes )
                {
                    if ( levelSessionData.GetDoesSpawnRuleExistForPiece( itemInList ) ||
                         levelSessionData.GetIsPieceOnBoardAtStart( itemInList ) )
                    {
                        listContainsSomeItem = true;
                    }
                    else
                    {
                        listContainsAllItems = false;
                    }
                }

                didPassEligibilityCondition = m_mustContainAllItemsInList ? listContainsAllItems : listContainsSomeItem;
            }
            break;

        case ConditionType.CurrentLevelNumberIs:
            LevelReference currentLevel = SelectedLevel.Instance.Get();
            if ( ( m_levelNumbers != null ) &&
                ( currentLevel != null ) )
            {
                didPassEligibilityCondition = m_levelNumbers.Contains( ( currentLevel.GetIndex() + 1 ) );
            }
            break;

        case ConditionType.CurrentLevelNumberIsGreaterThan:
            didPassEligibilityCondition = ( ( SelectedLevel.Instance.Get().GetIndex() + 1 ) > m_levelNumbers[ 0 ] );
            break;

        case ConditionType.PlayerProgressFurthestLevelReachedIsGreaterThan:
            didPassEligibilityCondition = ( ( SaveData.Instance.StatusModel.CurrentLevel + 1 ) > m_levelNumbers[ 0 ] );
            break;

        case ConditionType.LocalDateTimeIsGreaterThan:
            if ( m_serializedDateTime.Date.HasValue )
            {
                didPassEligibilityCondition = ( DateTime.Now > m_serializedDateTime.Date.Value );
            }
            break;

        case ConditionType.LocalDateTimeIsLessThan:
            if ( m_serializedDateTime.Date.HasValue )
            {
                didPassEligibilityCondition = ( DateTime.Now < m_serializedDateTime.Date.Value );
            }
            break;

        case ConditionType.PlayerProgressAtLeastOneLevelFurtherThanComboUnlocked:
            {
                bool listContainsAllItems = true;
                bool listContainsSomeItem = false;

                foreach ( PieceType itemInList in m_pieceTypes )
                {
                    bool isGuaranteedCombo;
                    if ( ( SaveData.Instance.StatusModel.CurrentLevel + 1 ) > Configuration.Current.ComboConfig.GetComboUnlockLevelForPieceType( itemInList, out isGuaranteedCombo ) )
                    {
                        listContainsSomeItem = true;
                    }
                    else
                    {
                        listContainsAllItems = false;
                    }
                }

                didPassEligibilityCondition = m_mustContainAllItemsInList ? listContainsAllItems : listContainsSomeItem;
            }
            break;

        case ConditionType.EvaluateFrequency:
            didPassEligibilityCondition = FrequencyEvaluator.Instance.EvaluateAction( m_frequencyKey );

            if ( ( didPassEligibilityCondition && m_incrementFrequencyOnSuccess ) ||
                 ( !didPassEligibilityCondition && m_incrementFrequencyOnFail ) )
            {
                FrequencyEvaluator.Instance.CompleteAction( m_frequencyKey );
            }
            break;

        case ConditionType.LivesRemaining:
            didPassEligibilityCondition = ( SaveData.Instance.StatusModel.GetLives() == m_numberOfLivesRemaining );
            break;

        case ConditionType.GameSessionLengthInMinutes:
            didPassEligibilityCondition = ( Time.time >= ( m_minutesPassed * 60.0f ) );
            break;

        case ConditionType.CompletedLevelXWithinLastYMinutes:
            DateTime? completionTime = SaveData.Instance.ProgressModel.GetLevelCompletionTime( new LevelReference( null, m_levelNumbers[ 0 ] - 1 ) );
            if ( completionTime != null )
            {
                didPassEligibilityCondition = ( System.DateTime.UtcNow < ( completionTime.Value + System.TimeSpan.FromMinutes( m_minutesPassed ) ) );
            }
            else
            {
                didPassEligibilityCondition = false;
            }
            break;

        case ConditionType.HasSpentMoreThanXDollars:
            didPassEligibilityCondition = SaveData.Instance.ProgressModel.TrackedPlayerSpendInDollars > ( m_dollarSpendThreshold + DollarAccuracyThreshold );
            break;

        case ConditionType.CurrentLevelDidUseCombo:
            {
                bool listContainsAllItems = true;
                bool listContainsSomeItem = false;

                foreach ( PieceTypeReference itemInList in m_pieceTypes )
                {
                    if ( levelSessionData.GetCombosAchievedForPiece( itemInList.GetName() ) > 0 )
                    {
                        listContainsSomeItem = true;
                    }
                    else
                    {
                        listContainsAllItems = false;
                    }
                }

                didPassEligibilityCondition = m_mustContainAllItemsInList ? listContainsAllItems : listContainsSomeItem;
            }
            break;

        case ConditionType.PlayerTimeZoneInfo:
            TimeSpan offset = DateTime.UtcNow - DateTime.Now;
            string timeZone = "Etc/GMT" + ( ( offset.TotalHours >= 0 ) ? "+" : string.Empty ) + Mathf.RoundToInt( ( float )offset.TotalHours );
            string[] criteriaStrings = m_miscString.Split( ",".ToCharArray() );

            didPassEligibilityCondition = false;

            foreach ( string criteriaString in criteriaStrings )
            {
                if ( criteriaString.ToLower() == timeZone.ToLower() )
                {
                    didPassEligibilityCondition = true;
                }
            }

            break;

        case ConditionType.PlayerLanguageInfo:
            string language = Application.systemLanguage.ToString();
            string[] languageCodes = m_languageMaskList.Split( ",".ToCharArray() );

            didPassEligibilityCondition = false;

            foreach ( string langCodeChecking in languageCodes )
            {
                if ( langCodeChecking.ToLower() == language.ToLower() )
                {
                    didPassEligibilityCondition = true;
                    break;
                }
            }
            break;
        case ConditionType.PlayerLocaleString:
            string localeString = GetPlayerLocaleString();
            string[] cultureCodes = m_miscString.Split( ",".ToCharArray() );

            didPassEligibilityCondition = false;

            if ( localeString != null )
            {
                localeString = localeString.Replace( "_", string.Empty ).Replace( "-", string.Empty ).ToLower();

                foreach ( string cultureCode in cultureCodes )
                {
                    if ( cultureCode != null )
                    {
                        string localCultureCode = cultureCode.Replace( "_", string.Empty ).Replace( "-", string.Empty );

                        if ( localeString.StartsWith( localCultureCode.ToLower() ) )
                        {
                            didPassEligibilityCondition = true;
                        }
                    }
                }
            }
            break;

            // Social:
        case ConditionType.ConnectedToFacebook:
            didPassEligibilityCondition = ParseStateManager.Instance.IsLoggedInToParse;
            break;

        case ConditionType.PlayerIsLoggedIn:
            didPassEligibilityCondition = ParseStateManager.Instance.IsLoggedInToParse;
            break;

        case ConditionType.PushNotificationsAreEnabledOrDialogShown:
            didPassEligibilityCondition = global::PushNotificationPopup.GetHasEnabledNotifications();
            break;

        case ConditionType.NumberOfBeansGreaterOrEqualTo:
            if ( SaveData.Instance.Initialised )
            {
                didPassEligibilityCondition = ( SaveData.Instance.StatusModel.SoftCurrency >= m_miscInt );
            }
            break;

        case ConditionType.NumberOfGemsGreaterOrEqualTo:
            if ( SaveData.Instance.Initialised )
            {
                didPassEligibilityCondition = ( SaveData.Instance.StatusModel.HardCurrency >= m_miscInt );
            }
            break;

        case ConditionType.HasViewedFunnyPicturePostcard:
            didPassEligibilityCondition = FunnyPictureManager.Instance.GetHasSeenCurrentPostcard();
            break;

        case ConditionType.HasDownloadableAsset:
            DownloadableAsset asset = AssetVersionCatalogue.Instance.GetAssetFromName( m_miscString );
            didPassEligibilityCondition = ( asset != null && asset.GetBytes() != null );
            break;

        case ConditionType.PlatformIsAndroid:
            didPassEligibilityCondition = true;
            break;

        case ConditionType.PlatformIsIos:
            didPassEligibilityCondition = false;
            break;

        case ConditionType.CurrencyCodeInfo:
            string[] currencyCodes = m_miscString.Split( ",".ToCharArray() );
            string currencyCode = IAPOffers.Instance.MainCurrencyType;
            didPassEligibilityCondition = false;

            foreach ( string langCodeChecking in currencyCodes )
            {
                if ( langCodeChecking.ToLower() == currencyCode.ToLower() )
                {
                    didPassEligibilityCondition = true;
                    break;
                }
            }
            break;

        case ConditionType.PlatformIsBrowser:
            didPassEligibilityCondition = false;
            break;

        case ConditionType.NumberOfFacebookFriendsAtLeast:
            if ( FacebookManager.Instance.HasInitialisedFriendList() &&
                 FacebookManager.Instance.FriendList.AllFriends.Count >= m_miscInt )
            {
                didPassEligibilityCondition = true;
            }
            else
            {
                didPassEligibilityCondition = false;
            }
            break;

        case ConditionType.ActionPerformedToday:
            didPassEligibilityCondition = DateTimeActionPerformedEvaluator.Instance.GetWasActionPerformedToday( m_miscString );
            break;

        case ConditionType.ConfigValueEqualInteger:
            {
                int? configInt = AppConfiguration.Instance.GetConfigurationInteger( m_miscString );

                if ( configInt != null )
                {
                    didPassEligibilityCondition = ( configInt == m_miscInt );
                }
                else
                {
                    didPassEligibilityCondition = false;
                }
            }
            break;

        case ConditionType.ConfigValueEqualIntegerOrGreater:
            {
                int? configInt = AppConfiguration.Instance.GetConfigurationInteger( m_miscString );

                if ( configInt != null )
                {
                    didPassEligibilityCondition = ( configInt >= m_miscInt );
                }
                else
                {
                    didPassEligibilityCondition = false;
                }
            }
            break;

        case ConditionType.ConfigValueEqualString:
            {
                string configStr = AppConfiguration.Instance.GetConfigurationString( m_miscString );

                if ( configStr != null )
                {
                    didPassEligibilityCondition = ( configStr == m_miscStringTwo );
                }
                else
                {
                    didPassEligibilityCondition = false;
                }
            }
            break;

        case ConditionType.DateMatchesPattern:
            {
                DateTime CurrentTime = System.DateTime.UtcNow;
                DateTime AnchorTime = m_serializedDateTime.Date.Value;

                System.TimeSpan TimeSinceAnchor = CurrentTime - AnchorTime;
                if ( TimeSinceAnchor.TotalSeconds > 0 )
                {
                    int TotalDaysElapsed = Mathf.FloorToInt( ( float )TimeSinceAnchor.TotalDays );
                    int numberOfCompletedPatternCycles = Mathf.FloorToInt( ( ( float )TotalDaysElapsed / ( float )m_miscInt ) );
                    DateTime mostRecentPatternStartOffset = CurrentTime - System.TimeSpan.FromDays( numberOfCompletedPatternCycles * m_miscInt );

                    if ( mostRecentPatternStartOffset >= AnchorTime && 
                        mostRecentPatternStartOffset <= ( AnchorTime + System.TimeSpan.FromMinutes( m_minutesPassed ) ) )
                    {
                        // We're within the eligibility start window
                        didPassEligibilityCondition = true;
                    }
                    else
                    {
                        // We're not within the eligibility start window
                        didPassEligibilityCondition = false;
                    }
                }
                else
                {
                    // Anchor date hasn't happened yet
                    didPassEligibilityCondition = false;
                }
            }
            break;
        }

        // If the condition status matches the 'should be true' flag, it's valid!
        isEvaluationComplete = ( didPassEligibilityCondition == m_statementShouldBeTrue );
        return isEvaluationComplete;
    }

    public string GetPlayerLocaleString()
    {
        string localeName = null;
        #if UNITY_ANDROID
        using ( AndroidJavaClass jc = new AndroidJavaClass( "java/util/Locale" ) )
        {
            using ( AndroidJavaObject defaultLocale = jc.CallStatic<AndroidJavaObject>( "getDefault" ) )
            {
                localeName = defaultLocale.Call<string>( "toString" );
            }
        }
        #endif

        return localeName;
    }

    public DateTime? GetEligibilityExpiry()
    {
        DateTime? expiryTime = null;

        switch ( m_conditionType )
        {
        case ConditionType.CompletedLevelXWithinLastYMinutes:
            DateTime? completionTime = SaveData.Instance.ProgressModel.GetLevelCompletionTime( new LevelReference( null, m_levelNumbers[ 0 ] - 1 ) );
            if ( completionTime != null && m_statementShouldBeTrue )
            {
                expiryTime = completionTime + System.TimeSpan.FromMinutes( m_minutesPassed );
            }
            break;

        case ConditionType.LocalDateTimeIsLessThan:
            if ( m_serializedDateTime.Date.HasValue && m_statementShouldBeTrue )
            {
                expiryTime = m_serializedDateTime.Date.Value;
            }
            break;

        case ConditionType.LocalDateTimeIsGreaterThan:
            if ( m_serializedDateTime.Date.HasValue && !m_statementShouldBeTrue )
            {
                expiryTime = m_serializedDateTime.Date.Value;
            }
            break;

        case ConditionType.DateMatchesPattern:
            DateTime CurrentTime = System.DateTime.UtcNow;
            DateTime AnchorTime = m_serializedDateTime.Date.Value;

            System.TimeSpan TimeSinceAnchor = CurrentTime - AnchorTime;
            if ( TimeSinceAnchor.TotalSeconds > 0 )
            {
                int TotalDaysElapsed = Mathf.FloorToInt( ( float )TimeSinceAnchor.TotalDays );
                int numberOfCompletedPatternCycles = Mathf.FloorToInt( ( ( float )TotalDaysElapsed / ( float )m_miscInt ) );
                DateTime mostRecentPatternStartOffset = CurrentTime - System.TimeSpan.FromDays( numberOfCompletedPatternCycles * m_miscInt );

                if ( mostRecentPatternStartOffset >= AnchorTime && 
                    mostRecentPatternStartOffset <= ( AnchorTime + System.TimeSpan.FromMinutes( m_minutesPassed ) ) )
                {
                    // We're within the eligibility start window
                    TimeSpan TimeToAdd = ( AnchorTime + System.TimeSpan.FromMinutes( m_minutesPassed ) ) - mostRecentPatternStartOffset;

                    expiryTime = DateTime.UtcNow + TimeToAdd;
                }
            }

            break;


        case ConditionType.ConfigValueEqualInteger:
        case ConditionType.ConfigValueEqualIntegerOrGreater:
        case ConditionType.ConfigValueEqualString:
            EligibilityConclusionString conclusion = AppConfiguration.Instance.GetConclusion( m_miscString );

            if ( conclusion != null )
            {
                expiryTime = conclusion.GetExpiry();
            }
            break;

        default:
            // No implementation
            break;
        }

        return expiryTime;
    }

    public void IncrementFrequency()
    {
        if ( m_conditionType == ConditionType.EvaluateFrequency )
        {
            FrequencyEvaluator.Instance.CompleteAction( m_frequencyKey );
        }
    }
}
