/*
 * Collects gameplay, purchase, social, prompt and error activity and sends each as a named event
 * with a property dictionary to the Amplitude SDK and, when assigned, to the m_advBridge
 * component. Start waits for the app configuration plus one second, subscribes to log, Facebook
 * and Parse events, then asks the kill switch whether analytics is on. Only that callback can call
 * Initialise, which inits the SDK when a key is available, hooks purchase and round events, opens
 * a session and may send a daily balance event. Nearly every method checks m_initialised and
 * !m_disabledViaConfig, builds the shared property set from CreateStandardDataObject, adds its own
 * keys and calls SendEvent, which checks the same gate again. Error and exception logs are reduced
 * to a 64-bit hash so that each distinct error is sent once per run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using ZalviZo;
using UnityEngine;

// Outward-facing script to send Amplitude event data via the Amplitude C# SDK.
public class AmplitudeAnalytics : Singleton< AmplitudeAnalytics >
{
    /// <summary>
    /// Key used when running in the editor, in a debug build, or when the build's Amplitude state
    /// is Development. It is set in the inspector, and AmplitudeKey returns it as is.
    /// </summary>
    [SerializeField]
    private string m_developmentApp;
	/// <summary>
	/// Each entry's name is added as "HarvestTarget_&lt;name&gt;" with value 0 to every tracked
	/// round-end event, so targets missing from the session's harvest-left map still report zero.
	/// The round-end handler loops over this list directly, so it must be assigned before a tracked
	/// round ends.
	/// </summary>
	[SerializeField]
	private List< HarvestableReference> m_harvestables = null;
	/// <summary>
	/// When true, or when running in the editor, SendEvent writes every event name and each of its
	/// properties to the debug log before sending.
	/// </summary>
	[SerializeField]
	private bool m_verboseLogging = false;
	/// <summary>
	/// Second destination for events. SendEvent forwards to it only when it is not null, but the
	/// purchase handler without currency conversion calls VerifyPurchase on it with no null check,
	/// so it must be set whenever that purchase event can fire.
	/// </summary>
	[SerializeField]
	private AmplitudeVelroNoBridge m_advBridge = null;
					
	/// <summary>
	/// Set to true only after the SDK has been given a non-empty key and a session has started.
	/// Nothing resets it, and Initialise is only called while it is false, so SDK setup and event
	/// subscriptions happen at most once.
	/// </summary>
	private bool m_initialised = false;
	/// <summary>
	/// Written on every kill-switch callback. After initialisation it can still turn every gated
	/// method into a no-op without tearing down the SDK or removing subscriptions.
	/// </summary>
	private bool m_disabledViaConfig = false;
	/// <summary>
	/// Assigned from Amplitude.Instance in Initialise even when the key is empty. In that case it
	/// is not null but was never given init, and the still-false m_initialised flag keeps it from
	/// being used.
	/// </summary>
	private Amplitude m_amplitude = null;
	/// <summary>
	/// Hashes of the error reports already sent during this run. It is kept in memory only and only
	/// grows, so a given error is reported at most once per launch. Two different errors that
	/// produce the same hash would share one report.
	/// </summary>
	private HashSet< ulong > m_seenErrorConditions = new HashSet< ulong >();
    /// <summary>
    /// PlayerPrefs key under which SendBalance stores, as an invariant-culture string, the UTC time
    /// of the last OnBalance event.
    /// </summary>
    private static string s_lastBalanceReportedKey = "lastBalanceReportedDate";
    /// <summary>
    /// Evaluated on every read. Initialise reads it once into a local, so a later change in build
    /// or configuration state has no effect after initialisation.
    /// </summary>
    private string AmplitudeKey
    {
        get
        {   // When the process is running in the editor or is a debug build then the Amplitude key for the development app should be used. Otherwise, use the normal configured one
            bool isEditor = ( Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor );

            // Any one of the three conditions selects the development key. For example, a release
            // build on a device whose BuildConfig reports Development still uses m_developmentApp.
            if( isEditor || UnityEngine.Debug.isDebugBuild || ZalviZo.Singleton< BuildConfig >.Instance.GetAmplitudeState() == BuildProfile.AmplitudeState.Development )
            {
                return m_developmentApp;
            }
            else
            {
                // Comes from the loaded AppConfiguration. A null or empty result makes Initialise
                // skip SDK setup completely, leaving every event method silent.
                return ZalviZo.Singleton< ZalviZo.AppConfiguration >.Instance.GetConfigurationString( "AMPLITUDE_KEY" );
            }
        }
    }
    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, so the waits below do not block the frame.
    /// Nothing is subscribed until both waits finish, so errors or logins that happen earlier are
    /// never seen by this class.
    /// </summary>
    private IEnumerator Start()
    {   // Wait for the AppConfiguration to be loaded and then for a period of time after so that the AB config can download and parse before we permanently send that state as a user setting to amplitude
        while( !ZalviZo.Singleton< ZalviZo.AppConfiguration >.Instance.Initialised )
        {
            // Polls once per frame until AppConfiguration reports that it is initialised.
            // AmplitudeKey reads from it later, so this wait must come first.
            yield return null;
        }
        // WaitForSeconds uses scaled game time, so this one-second delay is measured against
        // Time.timeScale.
        yield return new UnityEngine.WaitForSeconds( 1 );

        // Sign up for global events
        ZalviZo.Singleton< DebugLogDelegator >.Instance.OnLog += HandleDebugLog;
        ZalviZo.Singleton< FacebookManager >.Instance.OnLogInStateChanged += HandleFacebookLogin;
        ZalviZo.Singleton< ParseStateManager >.Instance.OnParseLoggedIn += HandleOnParseLoggedIn;

        // The answer may arrive later as a callback, and Initialise happens only inside
        // HandleIsEnabledInConfig. Until then m_initialised stays false and every event is
        // ignored.
        ZalviZo.Singleton< KillSwitchManager >.Instance.GetIsEnabled( "AMPLITUDE_ENABLED", HandleIsEnabledInConfig );
    }

    /// <summary>
    /// Sets the Amplitude user id to the Parse user's object id, so that later events are
    /// attributed to that account. As an iterator method, its body runs only when the caller
    /// enumerates it or starts it as a coroutine.
    /// </summary>
    IEnumerator HandleOnParseLoggedIn()
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            // Assumes Parse.ParseUser.CurrentUser is not null when the login notification arrives.
            string userId = Parse.ParseUser.CurrentUser.ObjectId;
            m_amplitude.setUserId( userId );
            
            yield return null;
        }
    }
    
    /// <summary>
    /// Decides whether analytics runs, combining the remote flag with the build setting. For
    /// example, config true with build state Disabled gives false, so there is no init and the gate
    /// is closed. Config true on the first call gives Initialise and then the flag false.
    /// </summary>
    void HandleIsEnabledInConfig( bool enabledInConfig )
    {
        // Override the "enabled in config" value if the BuildConfig is set to "disabled"
        enabledInConfig &= !( ZalviZo.Singleton< BuildConfig >.Instance.GetAmplitudeState() == BuildProfile.AmplitudeState.Disabled );
        // The !m_initialised check stops repeated enabled callbacks from subscribing the purchase
        // and round handlers a second time.
        if( enabledInConfig && !m_initialised )
        {
            Initialise();
        }
        // Written after Initialise, so the SendBalance call inside Initialise sees the previous
        // value of this flag. On the first callback that value is the field's initial false.
        m_disabledViaConfig = !enabledInConfig;
    }
    
    /// <summary>
    /// Performs one-time SDK setup. It must run only after AppConfiguration is ready, which Start
    /// guarantees, because AmplitudeKey may read from it.
    /// </summary>
    void Initialise()
    {
        string amplitudeKey = AmplitudeKey;
        
        // Intialise Amplitude SDK
        m_amplitude = Amplitude.Instance;
        // If the key is empty, none of the subscriptions below are made, no session starts and
        // m_initialised stays false. Only the log line records that the key was missing.
        if( !string.IsNullOrEmpty( amplitudeKey ) )
        {
            m_amplitude.init( amplitudeKey );
            // Both purchase paths are hooked: this one, from the currency converter, reports a
            // dollar price as revenue, while the IAPOffers path, with no price, goes to the bridge
            // for verification.
            ZalviZo.Singleton< IAPCurrencyConverter >.Instance.OnIAPSuccessWithCurrencyConversion += HandleOnSuccessfulPurchaseMade;
            ZalviZo.Singleton< IAPOffers >.Instance.OnSuccessfulPurchaseMade += HandleOnSuccessfulPurchaseMadeNoCC;
            ZalviZo.Singleton< IAPOffers >.Instance.OnPurchaseFailure += HandleOnPurchaseFailure;
            ZalviZo.Singleton< IAPOffers >.Instance.OnPurchaseCancelled += HandleOnPurchaseCancelled;
            // The round handlers are attached only here, so a build whose key is missing never
            // produces round events.
            ZalviZo.Singleton< GameFlowCoordinator >.Instance.OnRoundExit += HandleOnRoundEnd;
            ZalviZo.Singleton< GameFlowCoordinator >.Instance.OnRoundBegin += HandleOnRoundBegin;
            
            // The session is opened before m_initialised is set. SendBalance runs last because it
            // returns early unless m_initialised is already true.
            m_amplitude.startSession();
            m_initialised = true;
            
            SendBalance();
        }
        // Logs only whether a key was found, never the key itself, together with the device's
        // unique identifier.
        DebugLog.Log( "[AmplitudeAnalytics] Initialise with amplitudeKey: " + ( string.IsNullOrEmpty( amplitudeKey ) ? "none" : "set" ) + " and DeviceID: " + SystemInfo.deviceUniqueIdentifier );
    }

    /// <summary>
    /// Unity calls this on pause and resume. It ends the Amplitude session on pause, and on resume
    /// opens a new session and lets SendBalance decide whether 24 hours have passed since the last
    /// balance report.
    /// </summary>
    void OnApplicationPause( bool paused )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            if( paused )
            {
                m_amplitude.endSession();
            }
            else
            {
                m_amplitude.startSession();
                SendBalance();
            }
        }
    }
    
    /// <summary>
    /// Builds a new dictionary of properties shared by every event: level progress, local time,
    /// both currency balances, first session time, Facebook state, friend count, loose asset
    /// version and A/B tests. Callers then Add their own keys, which must not repeat any key added
    /// here, because Dictionary.Add throws on a duplicate.
    /// </summary>
    Dictionary< string, object > CreateStandardDataObject()
    {
        Dictionary< string, object > data = new Dictionary< string, object >();
        // The next level to complete is padded to four digits, so level 7 becomes "0007", which
        // sorts as text. Numbers above 9999 simply get more digits.
        data.Add( "LevelReached", ZalviZo.Singleton< SaveData >.Instance.ProgressModel.GetNextLevelToComplete( null ).ToString( "D4" ) );
        // Local wall-clock time in .NET ticks, which are 100-nanosecond units.
        // FirstSessionStartedUtc below is also sent as raw ticks.
        data.Add( "LocalDateTime", DateTime.Now.Ticks );
        data.Add( "BalanceOfGems", ZalviZo.Singleton< CurrencyManager >.Instance.GetCurrencyOwned( PurchaseCurrency.HardCurrency ) );
        data.Add( "BalanceOfBeans", ZalviZo.Singleton< CurrencyManager >.Instance.GetCurrencyOwned( PurchaseCurrency.SoftCurrency ) );
        data.Add( "FirstSessionStartedUtc", ZalviZo.Singleton< SaveData >.Instance.ProgressModel.FirstSessionBeganDateTime.Ticks );
        data.Add( "IsConnectedToFacebook", ZalviZo.Singleton< FacebookManager >.Instance.IsLoggedInToFacebook() );

        List< PlayerStatusModel > friends = ZalviZo.Singleton< FriendData >.Instance.GetAllFriends();
        int numberOfFriends = 0;
        // A null friend list is reported as 0 friends rather than leaving the key out.
        if( friends != null )
        {
            numberOfFriends = friends.Count;
        }
        data.Add( "NumberOfFacebookFriendsInGame", numberOfFriends );

        // Takes the version of the first cached asset whose identifier equals "LooseAssets" and
        // stops there. If no such asset is cached, the LooseAsset_Version key is left out.
        foreach( DownloadableAsset asset in ZalviZo.Singleton< AssetVersionCatalogue >.Instance.CachedAssets )
        {
            if( asset.FileIdentifier.CompareTo( "LooseAssets" ) == 0 )
            {
                data.Add( "LooseAsset_Version", asset.FileVersion );
                break;
            }
        }
        // Added only when not null. The object is passed as is, so its serialised form depends on
        // the SDK.
        if( ZalviZo.Singleton< SaveData >.Instance.StatusModel.ActiveABTests != null )
        {
            data.Add( "Active_AB_Tests", ZalviZo.Singleton< SaveData >.Instance.StatusModel.ActiveABTests );
        }
        
        return data;
    }
    
    /// <summary>
    /// Joins the condition, Unity's stack trace and the captured trace with colons, using "NULL"
    /// for null or empty parts, so null and "" hash the same way. For example, condition "x" with
    /// both traces empty becomes "x:NULL:NULL".
    /// </summary>
    ulong GenerateErrorHash( string condition, string stackTrace, string actualTrace )
    {
        string str = ( string.IsNullOrEmpty( condition ) )? "NULL" : condition;
        str += ":" + (( string.IsNullOrEmpty( stackTrace ) ) ? "NULL" : stackTrace );
        str += ":" + (( string.IsNullOrEmpty( actualTrace ) ) ? "NULL" : actualTrace );
        
        // Starts from a fixed seed. For each character, it adds the UTF-16 code and multiplies by
        // a second constant. Under C#'s default unchecked arithmetic the ulong wraps modulo 2^64
        // rather than throwing.
        ulong hash = 3074457345618258791uL;
        for( int i = 0; i < str.Length; ++i )
        {
            hash += str[i];
            hash *= 3074457345618258799uL;
        }
        
        return hash;
    }
    
    /// <summary>
    /// Receives every message passed through DebugLogDelegator. Only Error and Exception types lead
    /// to a report; logs, warnings and assertions are ignored.
    /// </summary>
    void HandleDebugLog( string condition, string stackTrace, LogType type )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            if( type == LogType.Error || type == LogType.Exception ) 
            {
                // Captures the managed call stack with file and line information, skipping the
                // three innermost frames starting from this handler. This trace is part of the
                // hash, so the same message raised from different call sites is reported
                // separately.
                StackTrace actualTrace = new StackTrace( 3, true );
                string actualTraceString = actualTrace.ToString();
                ulong hash = GenerateErrorHash( condition, stackTrace, actualTraceString );
                // The hash is recorded before the event is built, so an error raised while
                // building or sending the report is not reported again under the same hash.
                if( !m_seenErrorConditions.Contains( hash ) )
                {
                    m_seenErrorConditions.Add( hash );
                    
                    // Each report carries the standard properties plus the three raw strings, so a
                    // maintainer can tell errors apart even when Unity's own stackTrace is empty.
                    Dictionary< string, object > data = CreateStandardDataObject();
                    data.Add( "condition", condition );
                    data.Add( "stackTrace", stackTrace );
                    data.Add( "actualStackTrace", actualTraceString );
                              
                    SendEvent( "OnError", data );
                }
            }
        }
    }

    /// <summary>
    /// Looks up the selected level before the gate, then sends OnRoundBegin only for levels whose
    /// GetShouldTrack is true.
    /// </summary>
    void HandleOnRoundBegin()
    {
        LevelReference levelReference = ZalviZo.Singleton< SelectedLevel >.Instance.Get();
        
        if( m_initialised && !m_disabledViaConfig && levelReference.GetShouldTrack() )
        {
            LevelSessionData data = ZalviZo.Singleton< SessionData >.Instance.GetCurrentLevelSessionData();
            
            Dictionary< string, object > analyticsData = CreateStandardDataObject();
            // The level index is zero-based, so index 0 is reported as "0001". The same padding is
            // used by the round-end and spellbook events.
            analyticsData.Add( "LevelNumber", ( levelReference.GetIndex() + 1 ).ToString( "D4" ) );
            analyticsData.Add( "LevelSet", levelReference.GetLevelSet() );
            
            SendEvent( "OnRoundBegin", analyticsData );
        }
    }
    
    /// <summary>
    /// Builds the richest event: the result, score, stars, per-colour boosts and combos, event
    /// combo rewards, continues, moves, lives, harvest targets and clear-mode progress. Everything
    /// is read from the current level session at the moment the round exits.
    /// </summary>
    void HandleOnRoundEnd()
    {
        LevelReference levelReference = ZalviZo.Singleton< SelectedLevel >.Instance.Get();
        
        if( m_initialised && !m_disabledViaConfig && levelReference.GetShouldTrack() )
        {
            LevelSessionData data = ZalviZo.Singleton< SessionData >.Instance.GetCurrentLevelSessionData();
            
            Dictionary< string, object > analyticsData = CreateStandardDataObject();
            analyticsData.Add( "LevelNumber", ( levelReference.GetIndex() + 1 ).ToString( "D4" ) );
            analyticsData.Add( "LevelSet", levelReference.GetLevelSet() );
            // Reported as the text "Won" or "Lost" rather than a bool.
            analyticsData.Add( "EndGameState", ( data.GetDidPlayerWinRound() )? "Won" : "Lost" );
            analyticsData.Add( "Score", data.GetScore() );
            
            // Stars are worked out from the final score by SelectedLevel, so they follow the star
            // thresholds of the selected level.
            int numStarsAchieved = ZalviZo.Singleton< SelectedLevel >.Instance.GetStarsAchievedForScore( data.GetScore() );
            analyticsData.Add( "StarsAchieved", numStarsAchieved );
                        
            analyticsData.Add( "BoostsUsed_Red", data.GetBoostsUsedByType( BoostType.Red ) );
            analyticsData.Add( "BoostsUsed_Blue", data.GetBoostsUsedByType( BoostType.Blue ) );
            analyticsData.Add( "BoostsUsed_Green", data.GetBoostsUsedByType( BoostType.Green ) );
            analyticsData.Add( "BoostsUsed_Orange", data.GetBoostsUsedByType( BoostType.Orange ) );
            analyticsData.Add( "BoostsUsed_Purple", data.GetBoostsUsedByType( BoostType.Purple ) );
            analyticsData.Add( "BoostsUsed_Yellow", data.GetBoostsUsedByType( BoostType.Yellow ) );
            analyticsData.Add( "BoostsUsed_SwapPieces", data.GetBoostsUsedByType( BoostType.SwapPieces ) );
            analyticsData.Add( "BoostsUsed_RemovePiece", data.GetBoostsUsedByType( BoostType.RemovePiece ) );
            // SwapPieces and RemovePiece are also split into recharged and purchased counts, in
            // addition to their totals above.
            analyticsData.Add( "BoostsUsed_SwapPieces_Recharged", data.GetRechargedBoostsUsedByType( BoostType.SwapPieces ) );
            analyticsData.Add( "BoostsUsed_RemovePiece_Recharged", data.GetRechargedBoostsUsedByType( BoostType.RemovePiece ) );
            analyticsData.Add( "BoostsUsed_SwapPieces_Purchased", data.GetPurchasedBoostsUsedByType( BoostType.SwapPieces ) );
            analyticsData.Add( "BoostsUsed_RemovePiece_Purchased", data.GetPurchasedBoostsUsedByType( BoostType.RemovePiece ) );

            // Combos are looked up by piece name strings, so these names must match the ones the
            // session records.
            analyticsData.Add( "CombosUsed_Red", data.GetCombosAchievedForPiece( "RedPiece" ) );
            analyticsData.Add( "CombosUsed_Blue", data.GetCombosAchievedForPiece( "BluePiece" ) );
            analyticsData.Add( "CombosUsed_Green", data.GetCombosAchievedForPiece( "GreenPiece" ) );
            analyticsData.Add( "CombosUsed_Orange", data.GetCombosAchievedForPiece( "OrangePiece" ) );
            analyticsData.Add( "CombosUsed_Purple", data.GetCombosAchievedForPiece( "PurplePiece" ) );
            analyticsData.Add( "CombosUsed_Yellow", data.GetCombosAchievedForPiece( "YellowPiece" ) );

			Dictionary< string, int > eventCombos = data.GetEventComboRewards();

			// Each reward key gets the "EventComboReward_" prefix, so the number of keys depends
			// on the session. The keys come from one dictionary, so they are distinct from each
			// other.
			foreach( KeyValuePair< string, int > kvp in eventCombos )
			{
				analyticsData.Add( "EventComboReward_" + kvp.Key, kvp.Value );
			}

            // Counts both paid continues and continues earned by inviting friends. For example, 2
            // paid plus 1 invite gives 3.
            analyticsData.Add( "ExtraMovesPurchased", data.GetNumberOfContinuesUsed() + data.GetNumberOfTimesInvitedFriendsForFreeContinue() );
            analyticsData.Add( "PotionsPopped", data.GetTotalPiecesClearedDuringLevel() );
            analyticsData.Add( "SoftCurrencyEarnt", data.GetCurrencyEarnedByDestroyingPieces() );
            analyticsData.Add( "DeathByBomb", data.GetDidRoundEndBecauseBombExploded() );
            analyticsData.Add( "MovesMade", data.GetNumberOfMovesPlayed() );
            int maxMoves = levelReference.GetBoard().m_ruleData.GetNumberOfMoves();
            // The board's move limit minus the moves played, with no clamping. For example, 30
            // allowed and 22 played gives 8.
            analyticsData.Add( "MovesRemaining", maxMoves - data.GetNumberOfMovesPlayed() );
            analyticsData.Add( "LivesRemaining", ZalviZo.Singleton< SaveData >.Instance.StatusModel.Lives );

			// Seeds every known target at 0 so that the loop below only has to overwrite. Two
			// harvestables with the same name would make Add throw.
			foreach( HarvestableReference reference in m_harvestables )
			{
				analyticsData.Add( "HarvestTarget_" + reference.GetName(), 0 );
			}

			Dictionary< string, int > harvestLeft = data.GetHarvestLeft();
			if( harvestLeft != null )
			{

				// Overwrites seeded targets with the amount left, and adds unknown targets with a
				// warning. For example, with seeded A and B and harvest left {B:3, C:1}, the
				// result is A 0, B 3 and C 1, plus one warning for C.
				foreach( KeyValuePair< string, int > kvp in harvestLeft )
				{
					string name = "HarvestTarget_" + kvp.Key;

					if( analyticsData.ContainsKey( name ) )
					{
						analyticsData[ name ] = kvp.Value;
					}
					else
					{
						analyticsData.Add( name, kvp.Value );
						DebugLog.LogWarning( "[AmplitudeAnalytics] analyticsData did not contain a key for '" + name + "'. Adding it now.." );
					}
				}

			}

			// Total spaces to clear minus spaces cleared. For example, 40 and 25 give 15.
			int numberToClear = data.GetTotalSpacesToClear() - data.GetClearModeSpacesCleared();
			analyticsData.Add( "ClearMode_SpacesLeft", numberToClear );
            
            SendEvent( "OnRoundEnd", analyticsData );
        }
    }
    
    /// <summary>
    /// Runs for purchases that arrive with a dollar price. It reports revenue to Amplitude, passes
    /// the same price to AttributionManager, and for gem packs also sends OnPurchaseGems. Nothing
    /// happens when the build has IAPs disabled.
    /// </summary>
    void HandleOnSuccessfulPurchaseMade( IAPOfferType offerType, IAPReceiptData receiptData, double priceInDollars )
    {
        if( m_initialised && !m_disabledViaConfig && ZalviZo.Singleton< BuildConfig >.Instance.GetAreIAPsEnabled() )
        {
            // receiptData is joined into the log string, so a null receipt just logs nothing after
            // the label.
            DebugLog.Log( "[AmplitudeAnalytics] HandleOnSuccessfulPurchaseMade receiptId: " + receiptData );
            
            // Send the receipt to Amplitude for server side validation
            
            string skuString = offerType.AndroidProductID;
            // The Android product ID is the default SKU. It is replaced with the Amazon ID only
            // when the build targets that store, and no other platform check is made here.
            if( ZalviZo.Singleton< BuildConfig >.Instance.GetAndroidAppStore() == BuildConfig.AndroidAppStore.Amazon )
            {
                skuString = offerType.AmazonProductID;
            }
            
            // With a receipt, the receipt text and signature are sent as well, so Amplitude can
            // validate the purchase on its server. Without one, only the SKU, a quantity of 1 and
            // the price are logged.
            if( receiptData != null )
            {
                m_amplitude.logRevenue( skuString, 1, priceInDollars, receiptData.ReceiptInfo, receiptData.Signature );
            }
            else
            {
                m_amplitude.logRevenue( skuString, 1, priceInDollars );
            }
              
            // Send the receipt to the attribution manager for revenue tracking, allowing Adjust to verify the receipt as well as track revenue.
            ZalviZo.Singleton< AttributionManager >.Instance.TrackRevenue( priceInDollars, receiptData );

            // track amplitudes specific gem event..
            if( offerType is PotionPopOfferType )
            {
                PotionPopOfferType popType = (PotionPopOfferType)offerType;
                
                if( popType.CurrencyType == RewardCurrencyType.Gems )
                {
	                Dictionary< string, object > data = CreateStandardDataObject();
    	            // The gem amount comes from CurrencyAmountConclusion at the time of the
    	            // purchase, and the dollar price is the converted value passed to this
    	            // handler.
    	            data.Add( "GemsPurchased", popType.CurrencyAmountConclusion.GetValue() );
    	            data.Add( "ValueOfTransactionDollars", priceInDollars );    	            
    	            data.Add( "OnSale", popType.IsSpecialOffer );
    	            
               		SendEvent( "OnPurchaseGems", data );       
            	}
            }                  
         }
    }
    
    /// <summary>
    /// Handles purchases that arrive without currency conversion. The assembled properties are not
    /// sent through SendEvent. Instead, they go together with the receipt to
    /// m_advBridge.VerifyPurchase, and gem details are added only for Gems PotionPop offers.
    /// </summary>
    void HandleOnSuccessfulPurchaseMadeNoCC( IAPOfferType offerType, IAPReceiptData receiptData )
    {
        if( m_initialised && !m_disabledViaConfig && ZalviZo.Singleton< BuildConfig >.Instance.GetAreIAPsEnabled() )
        {
            DebugLog.Log( "[AmplitudeAnalytics] HandleOnSuccessfulPurchaseMadeNoCC receiptId: " + receiptData );
        
            Dictionary< string, object > data = CreateStandardDataObject();            
            
            if( offerType is PotionPopOfferType )
            {
                PotionPopOfferType popType = (PotionPopOfferType)offerType;
                
                if( popType.CurrencyType == RewardCurrencyType.Gems )
                {
	                data.Add( "GemsPurchased", popType.CurrencyAmountConclusion.GetValue() );
    	            data.Add( "OnSale", popType.IsSpecialOffer );
    	        }
            }
            
            
            // Offers that are not gem packs still reach the bridge, carrying only the standard
            // properties.
            m_advBridge.VerifyPurchase( offerType, receiptData, data );
        }
    }
    
    /// <summary>
    /// Reports a failed gem-pack purchase. It copies the optional "reason" entry as FailReason and
    /// the optional "facebook_payment" flag, which defaults to false. The data argument must not be
    /// null, and a "facebook_payment" value that is not a boxed bool makes the cast throw.
    /// </summary>
    void HandleOnPurchaseFailure( IAPOfferType offerType, Dictionary< string, object > data )
    {
        if( m_initialised && !m_disabledViaConfig && ZalviZo.Singleton< BuildConfig >.Instance.GetAreIAPsEnabled() )
        {
            // Same store-based product ID choice as for revenue: the Android ID unless the build
            // targets the Amazon store.
            string productId = offerType.AndroidProductID;
            if( ZalviZo.Singleton< BuildConfig >.Instance.GetAndroidAppStore() == BuildConfig.AndroidAppStore.Amazon )
            {
                productId = offerType.AmazonProductID;
            }

            if( offerType is PotionPopOfferType )
            {            
	            PotionPopOfferType popType = (PotionPopOfferType) offerType;

	            if( popType.CurrencyType == RewardCurrencyType.Gems )
	            {	                                    
	                Dictionary< string, object > analyticsData = CreateStandardDataObject();
	                
	                if ( data.ContainsKey( "reason" ) )
	                	analyticsData.Add( "FailReason", data[ "reason" ] );
	                
	                bool facebookPayment = false;
	                
	                if ( data.ContainsKey( "facebook_payment" ) )
	                    facebookPayment = (bool)data[ "facebook_payment" ];	                
	                
	                // FacebookPayment is always present in the event, even when the incoming data
	                // has no "facebook_payment" entry.
	                analyticsData.Add( "FacebookPayment", facebookPayment );
	                analyticsData.Add( "ProductID", productId );
	                analyticsData.Add( "Gems", popType.CurrencyAmountConclusion.GetValue() );
	                analyticsData.Add( "OnSale", popType.IsSpecialOffer );
	                
	                SendEvent( "OnPurchaseFailure", analyticsData ); 
	            }
            }            
        }
    }
    
    /// <summary>
    /// Same shape and keys as the failure handler, including FailReason taken from "reason", but
    /// sent as OnPurchaseCancelled. If the key set of one changes, the other must change with it.
    /// </summary>
    void HandleOnPurchaseCancelled( IAPOfferType offerType, Dictionary< string, object > data )
    {
        if( m_initialised && !m_disabledViaConfig && ZalviZo.Singleton< BuildConfig >.Instance.GetAreIAPsEnabled() )
        {
            string productId = offerType.AndroidProductID;
            if( ZalviZo.Singleton< BuildConfig >.Instance.GetAndroidAppStore() == BuildConfig.AndroidAppStore.Amazon )
            {
                productId = offerType.AmazonProductID;
            }

            if( offerType is PotionPopOfferType )
            {            
	            PotionPopOfferType popType = (PotionPopOfferType) offerType;

	            if( popType.CurrencyType == RewardCurrencyType.Gems )
	            {	                                    
	                Dictionary< string, object > analyticsData = CreateStandardDataObject();
	                
	                if ( data.ContainsKey( "reason" ) )
	                	analyticsData.Add( "FailReason", data[ "reason" ] );
	                
	                bool facebookPayment = false;
	                
	                if ( data.ContainsKey( "facebook_payment" ) )
	                    facebookPayment = (bool)data[ "facebook_payment" ];	                
	                
	                analyticsData.Add( "FacebookPayment", facebookPayment );
	                analyticsData.Add( "ProductID", productId );
	                analyticsData.Add( "Gems", popType.CurrencyAmountConclusion.GetValue() );
	                analyticsData.Add( "OnSale", popType.IsSpecialOffer );
	                
	                SendEvent( "OnPurchaseCancelled", analyticsData ); 
	            }
            }            
        }
    }
    
    /// <summary>
    /// This method has no gate of its own, so the standard properties are gathered even when
    /// analytics is off, and SendEvent then drops the event. DismissFriendGate and the two Facebook
    /// click methods behave the same way.
    /// </summary>
    public void ShowFriendGate( int gateAtLevel, int numberOfFriendsRequired )
    {
        Dictionary< string, object > data = CreateStandardDataObject();
        data.Add( "FriendGateAtLevel", gateAtLevel );
        data.Add( "FriendsRequired", numberOfFriendsRequired );
        SendEvent( "ShowFriendGate", data );
    }
    
    public void DismissFriendGate( string buttonName )
    {
        Dictionary< string, object > data = CreateStandardDataObject();
        data.Add( "Button", buttonName );
        SendEvent( "DismissFriendGate", data );
    }
    	
    /// <summary>
    /// Sends FacebookLogin with the current user id and stores that id in PlayerPrefs. On logout it
    /// sends the stored id, or an empty string if none was ever saved.
    /// </summary>
    void HandleFacebookLogin( bool loggedIn )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            const string prevFacebookIdKey = "prevFacebookId";
            
            if( loggedIn )
            {
                Dictionary< string, object > data = CreateStandardDataObject();
                // Assumes CurrentAccessToken is not null whenever the state change reports a
                // login.
                data.Add( "FacebookUserID", Facebook.Unity.AccessToken.CurrentAccessToken.UserId );
                SendEvent( "FacebookLogin", data );
                
                // Save the facebook id before the user logged in to check on log outs
                PlayerPrefsWrapper.SetString( prevFacebookIdKey, Facebook.Unity.AccessToken.CurrentAccessToken.UserId );
                PlayerPrefsWrapper.Save();
            }
            else
            {
                string previousFacebookId = string.Empty;
                // The saved id is never cleared here, so two logouts without a login in between
                // both report the same id.
                if( PlayerPrefsWrapper.HasKey( prevFacebookIdKey ) )
                {
                    previousFacebookId = PlayerPrefsWrapper.GetString( prevFacebookIdKey );
                }
            
                Dictionary< string, object > data = CreateStandardDataObject();
                data.Add( "FacebookUserID", previousFacebookId );
                SendEvent( "FacebookLogout", data );
            }
        }
    }
    
    public void InvitedFriendsForFreeContinue()
    {
        Dictionary< string, object > data = CreateStandardDataObject();
        SendEvent( "InvitedFriendForFreeContinue", data );
    }
    
    public void HandleClickedFacebookConnect()
    {
        Dictionary< string, object > data = CreateStandardDataObject();
        SendEvent( "ClickedFacebookConnect", data );
    }

    public void HandleClickedFacebookDisconnect()
    {
        Dictionary< string, object > data = CreateStandardDataObject();
        SendEvent( "ClickedFacebookDisconnect", data );
    }

    public void HandleReceivedFacebookConnectionReward( PurchaseCurrency currency, int amount )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object > data = CreateStandardDataObject();
            // Splits one amount into two columns. For example, HardCurrency with 20 gives
            // GemsReceived 20 and BeansReceived 0. A currency that is neither type gives 0 in
            // both.
            data.Add( "GemsReceived", (( currency == PurchaseCurrency.HardCurrency )? amount : 0 ) );
            data.Add( "BeansReceived", (( currency == PurchaseCurrency.SoftCurrency )? amount : 0 ) );
            SendEvent( "ReceivedFacebookConnectionReward", data );
        }
    }
    
    public void InviteFriends( string recipients )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object > data = CreateStandardDataObject();
            data.Add( "Recipients", recipients );
            // Sends through the singleton's Instance rather than this, and several later methods
            // do the same.
            AmplitudeAnalytics.Instance.SendEvent( "InviteFriends", data );
        }
    }

	public void InviteFriendsAppInvite()
	{
		if( m_initialised && !m_disabledViaConfig )
		{
			Dictionary< string, object > data = CreateStandardDataObject();
			AmplitudeAnalytics.Instance.SendEvent( "InviteFriendsByAppInvite", data );
		}
	}

    public void AcceptedGemsForNewFacebookFriendsJoined( List< string > facebookIds, int hardCurrencyEarnt, int softCurrencyEarnt )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object > data = CreateStandardDataObject();
            data.Add( "HardCurrencyEarnt", hardCurrencyEarnt );
            data.Add( "SoftCurrencyEarnt", softCurrencyEarnt );
            // Builds a comma-separated list with no trailing comma. ["a","b","c"] gives "a,b,c",
            // and an empty list gives an empty string.
            string facebookIdsJoined = string.Empty;
            for( int i = 0; i < facebookIds.Count; i++ )
            {
                facebookIdsJoined += facebookIds[ i ];
                if( i < facebookIds.Count-1 )
                    facebookIdsJoined += ",";
            }
            data.Add( "NewFacebookFriendIds", facebookIdsJoined );
            AmplitudeAnalytics.Instance.SendEvent( "OnFacebookFriendsStartedPlaying", data );
        }
    }       
    
    public void SendLife( string[] toFacebookIds )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            // string.Join with a comma separator. A null array makes it throw
            // ArgumentNullException, so callers must pass an array.
            string friends = string.Join( ",", toFacebookIds );
            
            Dictionary< string, object > data = CreateStandardDataObject();
            data.Add( "Friends", friends );
            AmplitudeAnalytics.Instance.SendEvent( "SendLife", data );
        }
    }
    
    public void ClickShareFunnyPictureButton( string buttonName )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object > data = CreateStandardDataObject();
            data.Add( "Button", buttonName );
            AmplitudeAnalytics.Instance.SendEvent( "ClickShareFunnyPictureButton", data );
        }
    }

    public void ShareFunnyPicture()
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object> data = CreateStandardDataObject();            
            AmplitudeAnalytics.Instance.SendEvent( "ShareFunnyPicture", data );
        }
    }

    public void ShareOvertakeFriends( List< PlayerStatusModel > friendStatusModels )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            // Put friends into one string
            string friends = string.Empty;
            // Joins the friends' FacebookId values the same way as the new-friends list above. For
            // example, two friends give "id1,id2".
            for( int i = 0; i < friendStatusModels.Count; i++ )
            {
                PlayerStatusModel friendStatus = friendStatusModels[ i ];
                friends += friendStatus.FacebookId;
                if( i < friendStatusModels.Count-1 )
                    friends += ",";
            }
            
            Dictionary< string, object > data = CreateStandardDataObject();
            data.Add( "Friends", friends );
            AmplitudeAnalytics.Instance.SendEvent( "ShareOvertakeFriends", data );
        }
    }

	public void ReceivedDailyReward( PurchaseCurrency currency, int amount )
	{
		if( m_initialised && !m_disabledViaConfig )
		{
	    	Dictionary< string, object > data = CreateStandardDataObject();
	    	data.Add( "GemsReceived", (( currency == PurchaseCurrency.HardCurrency )? amount : 0 ) );
	    	data.Add( "BeansReceived", (( currency == PurchaseCurrency.SoftCurrency )? amount : 0 ) );
    		SendEvent( "ReceivedDailyReward", data );
		}
	}

	public void EnterEventButtonClicked( string eventLevelSetReference )
	{
		if( m_initialised && !m_disabledViaConfig )
		{
	    	Dictionary< string, object > data = CreateStandardDataObject();
	    	data.Add( "EventLevelSet", eventLevelSetReference );
    		SendEvent( "EnterEventButtonClicked", data );
		}
	}

	public void ExitEventButtonClicked( string eventLevelSetReference )
	{
		if( m_initialised && !m_disabledViaConfig )
		{
	    	Dictionary< string, object > data = CreateStandardDataObject();
	    	data.Add( "EventLevelSet", eventLevelSetReference );
    		SendEvent( "ExitEventButtonClicked", data );
		}
	}

	public void ShowTotaliserButtonClicked( string eventLevelSetReference, string totaliser )
	{
		if( m_initialised && !m_disabledViaConfig )
		{
	    	Dictionary< string, object > data = CreateStandardDataObject();
	    	data.Add( "EventLevelSet", eventLevelSetReference );
	    	data.Add( "Totaliser", totaliser );
    		SendEvent( "ShowTotaliserButtonClicked", data );
		}
	}

	public void ClaimTotaliserReward( string eventLevelSetReference, string totaliser, int rewardIndex, PlayerReward reward )
	{
		if( m_initialised && !m_disabledViaConfig )
		{
	    	Dictionary< string, object > data = CreateStandardDataObject();
	    	data.Add( "EventLevelSet", eventLevelSetReference );
	    	data.Add( "Totaliser", totaliser );
	    	data.Add( "RewardIndex", rewardIndex );
	    	// Only one of the two reward columns gets m_rewardValue, depending on the reward type.
	    	// Other reward types report 0 for both.
	    	data.Add( "GemsReward", ( reward.m_rewardType == PlayerRewardType.HardCurrency ) ? reward.m_rewardValue : 0 );
	    	data.Add( "BeansReward", ( reward.m_rewardType == PlayerRewardType.SoftCurrency ) ? reward.m_rewardValue : 0 );
    		SendEvent( "ClaimTotaliserReward", data );
		}
	}

    public void ShowOfferPrompt( ShopItemPack offer )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object > data = CreateStandardDataObject();
            data.Add( "ShopItemPackID", offer.Id );
            // The cost is split by currency like the reward events: a pack priced in gems reports
            // its Cost as GemsCost and 0 as BeansCost.
            data.Add( "GemsCost", (( offer.Currency == PurchaseCurrency.HardCurrency )? offer.Cost : 0 ) );
            data.Add( "BeansCost", (( offer.Currency == PurchaseCurrency.SoftCurrency )? offer.Cost : 0 ) );
            data.Add( "OnSale", offer.IsOffer );
            SendEvent( "ShowOfferPrompt", data );
        }
    }

    public void ShowShopItemUnlockedPrompt( ShopItemPack item )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object > data = CreateStandardDataObject();
            data.Add( "ShopItemPackID", item.Id );
            data.Add( "GemsCost", (( item.Currency == PurchaseCurrency.HardCurrency )? item.Cost : 0 ) );
            data.Add( "BeansCost", (( item.Currency == PurchaseCurrency.SoftCurrency )? item.Cost : 0 ) );
            data.Add( "OnSale", item.IsOffer );
            SendEvent( "ShowShopItemUnlockedPrompt", data );
        }
    }

	public void ShowAskForNotificationPermissionPrompt()
	{
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object > data = CreateStandardDataObject();
            SendEvent( "ShowAskForNotificationPermissionPrompt", data );
        }
	}

    public void ShowAskForReviewPrompt()
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object > data = CreateStandardDataObject();
            SendEvent( "ShowAskForReviewPrompt", data );
        }
    }

    public void ShowConnectToFacebookPrompt()
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object > data = CreateStandardDataObject();
            SendEvent( "ShowConnectToFacebookPrompt", data );
        }		
	}
	
    public void ShowInviteFriendsPrompt()
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object > data = CreateStandardDataObject();
            SendEvent( "ShowInviteFriendsPrompt", data );
        }		
	}

    public void ViewedInterstitialAdvert( string providerName )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object > data = CreateStandardDataObject();
            data.Add( "Provider", providerName );
            AmplitudeAnalytics.Instance.SendEvent( "ViewedInterstitialAdvert", data );
        }
    }
    
    public void ViewSpellbook()
    {
        // The selected level is read before the gate, as in the round handlers, and gives the
        // spellbook event its level number and level set.
        LevelReference levelReference = ZalviZo.Singleton< SelectedLevel >.Instance.Get();
    
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object > data = CreateStandardDataObject();
            data.Add( "LevelNumber", ( levelReference.GetIndex() + 1 ).ToString( "D4" ) );
            data.Add( "LevelSet", levelReference.GetLevelSet() );
            SendEvent( "OnSpellbookViewed", data );
        }
    }
    
    public void RespondToAskForNotificationPermissions( bool grantedPermission )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object > data = CreateStandardDataObject();
            data.Add( "Response", grantedPermission );
            SendEvent( "OnRespondedToAskForNotificationPermissions", data );
        }
    }

    /// <summary>
    /// Records the player's answer as the enum's name, the source, and the reward offered for
    /// reviewing, as configured in MiscData.
    /// </summary>
    public void RespondToAskForReview( AskForReviewResponse response, string source )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object > data = CreateStandardDataObject();
            data.Add( "Response", response.ToString() );
            data.Add( "Source", source );

            int gems = 0;
            int beans = 0;
            // The incentive is filled in only when the configuration enables the review reward.
            // For example, enabled with HardCurrency and an amount of 50 gives 50 gems and 0
            // beans, and disabled gives 0 and 0.
            if( Configuration.Current.MiscData.AskForReviewRewardEnabled )
            {
                gems = Configuration.Current.MiscData.AskForReviewRewardCurrency == PurchaseCurrency.HardCurrency ? Configuration.Current.MiscData.AskForReviewRewardAmount : 0;
                beans = Configuration.Current.MiscData.AskForReviewRewardCurrency == PurchaseCurrency.SoftCurrency ? Configuration.Current.MiscData.AskForReviewRewardAmount : 0;
            }

            data.Add( "IncentiveInGems", gems );
            data.Add( "IncentiveInBeans", beans );
            
            SendEvent( "OnRespondedToAskForReview", data );
        }
    }

    public void OpenMessageCentre()
    {
    	if ( m_initialised && !m_disabledViaConfig )
    	{
    	    Dictionary< string, object > data = CreateStandardDataObject();
    	    AmplitudeAnalytics.Instance.SendEvent( "OnMessageCentreOpen", data );
    	}	
    }
    
    public void OpenAchievements()
    {
        if ( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object > data = CreateStandardDataObject();
            AmplitudeAnalytics.Instance.SendEvent( "OnAchievementsOpen", data );
        }
    }

    public void CompleteAchievement( string id )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object > data = CreateStandardDataObject();
            data.Add( "AchievementId", id );
            AmplitudeAnalytics.Instance.SendEvent( "OnAchievementComplete", data );
        }
    }
    
    public void ClaimAchievement( string id, int gemsEarned, int beansEarned )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object > data = CreateStandardDataObject();
            data.Add( "AchievementId", id );
            data.Add( "GemsEarned", gemsEarned );
            data.Add( "BeansEarned", beansEarned );
            AmplitudeAnalytics.Instance.SendEvent( "OnAchievementClaimed", data );
        }    
    }
    
    public void OpenShop()
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object > data = CreateStandardDataObject();
            AmplitudeAnalytics.Instance.SendEvent( "OnShopOpened", data );
        }
    }
    
    public void OnClickOfferButton()
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object > data = CreateStandardDataObject();
            AmplitudeAnalytics.Instance.SendEvent( "OnOfferButtonClicked", data );
        }    
    }
    
    public void OnClickLikeOnFacebookButton()
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object > data = CreateStandardDataObject();
            AmplitudeAnalytics.Instance.SendEvent( "OnFacebookLikeButtonClicked", data );
        }    
    }
    
    public void OnClickFollowOnTwitterButton()
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object > data = CreateStandardDataObject();
            AmplitudeAnalytics.Instance.SendEvent( "OnTwitterFollowButtonClicked", data );
        }    
    }

    public void ViewShopItem( ShopItemPack itemViewed )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object > data = CreateStandardDataObject();
            data.Add( "ShopItemPackID", itemViewed.Id );
            data.Add( "GemsCost", (( itemViewed.Currency == PurchaseCurrency.HardCurrency )? itemViewed.Cost : 0 ) );
            data.Add( "BeansCost", (( itemViewed.Currency == PurchaseCurrency.SoftCurrency )? itemViewed.Cost : 0 ) );
            data.Add( "OnSale", itemViewed.IsOffer );
            SendEvent( "OnShopItemViewed", data );
        }    
    }
    
    public void CloseShopItemWithoutPurchase( ShopItemPack itemViewed, string source )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object > data = CreateStandardDataObject();
            data.Add( "ShopItemPackID", itemViewed.Id );
            data.Add( "GemsCost", (( itemViewed.Currency == PurchaseCurrency.HardCurrency )? itemViewed.Cost : 0 ) );
            data.Add( "BeansCost", (( itemViewed.Currency == PurchaseCurrency.SoftCurrency )? itemViewed.Cost : 0 ) );
            data.Add( "OnSale", itemViewed.IsOffer );
            data.Add( "Source", source );
            SendEvent( "OnShopClosedWithoutPurchase", data );
        }    
    }
    
    public void OnReceivePotionFromWatch( int numberOfPotions )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object > data = CreateStandardDataObject();
            data.Add( "numberOfPotionsAccepted", numberOfPotions );
            AmplitudeAnalytics.Instance.SendEvent( "AppleWatchPotionAccepted", data );
        }
    }
    
    public void ShowCannotAffordSoftCurrencyPopup()
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object> data = CreateStandardDataObject();            
            AmplitudeAnalytics.Instance.SendEvent( "ShowCannotAffordSoftCurrencyPopup", data );
        }
    }
    
    /// <summary>
    /// Sends two nested dictionaries keyed by each offer's Android product ID: the quantity shown
    /// and the banner text. The text is empty when the offer's ShowBanner is false.
    /// </summary>
    public void ShowBuyHardCurrencyPopup( Dictionary < PotionPopOfferType, int > iapsShown )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object> data = CreateStandardDataObject();

            Dictionary< string, string > bannerText = new Dictionary< string, string >();
            Dictionary< string, int > quantityOffered = new Dictionary< string, int >();
            foreach( KeyValuePair< PotionPopOfferType, int > pair in iapsShown )
            {
                PotionPopOfferType iap = pair.Key;
				string offerType = iap.AndroidProductID;

                // Two offers with the same Android product ID would make Add throw, and the Amazon
                // ID is never used for these keys.
                quantityOffered.Add( offerType, pair.Value );
                bannerText.Add( offerType, ( iap.ShowBanner )? iap.BannerText : string.Empty );
            }
            
            data.Add( "QuantityShown", quantityOffered );
            data.Add( "BannerText", bannerText );
            
            // Sends through ZalviZo.Singleton<AmplitudeAnalytics>.Instance, like the other calls
            // routed through the singleton.
            ZalviZo.Singleton< AmplitudeAnalytics >.Instance.SendEvent( "ShowBuyHardCurrencyPopup", data );
        }
    }
    
    /// <summary>
    /// Describes a lives refill as a purchase: every permanent item at 0, and the pre-populated
    /// consumable map with RefillLives raised by one. For example, 0 becomes 1, or the key is added
    /// with 1 if missing.
    /// </summary>
    public void StartPurchaseReplenishLives( int softCurrencyCost, int hardCurrencyCost )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, int > permanentItemIds = GetPopulatedPermanentDictionary();
            
            Dictionary< string, int > consumableItemIds = PlayerReward.GetPopulatedConsumableDictionary();
            string replenishLivesType = PlayerRewardType.RefillLives.ToString();
            if( consumableItemIds.ContainsKey( replenishLivesType ) )
            {
                consumableItemIds[ replenishLivesType ]++;
            }
            else
            {
                consumableItemIds.Add( replenishLivesType, 1 );
            }
            
            // The parameters arrive soft-first, but SendPurchaseStartEvent takes the hard cost
            // first, and this argument order keeps gems and beans in the right columns.
            SendPurchaseStartEvent( "LIVES_POPUP", string.Empty, permanentItemIds, consumableItemIds, hardCurrencyCost, softCurrencyCost, false );
        }
    }
    
    /// <summary>
    /// Mirrors StartPurchaseReplenishLives but sends the amounts paid through the currency variant
    /// of SendPurchaseCompleteEvent, which produces OnPurchaseItem.
    /// </summary>
    public void CompletePurchaseReplenishLives( int softCurrencyPaid, int hardCurrencyPaid )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, int > permanentItemIds = GetPopulatedPermanentDictionary();
            
            Dictionary< string, int > consumableItemIds = PlayerReward.GetPopulatedConsumableDictionary();
            string replenishLivesType = PlayerRewardType.RefillLives.ToString();
            if( consumableItemIds.ContainsKey( replenishLivesType ) )
            {
                consumableItemIds[ replenishLivesType ]++;
            }
            else
            {
                consumableItemIds.Add( replenishLivesType, 1 );
            }
            
            SendPurchaseCompleteEvent( "LIVES_POPUP", string.Empty, permanentItemIds, consumableItemIds, hardCurrencyPaid, softCurrencyPaid, false );
        }
    }
    
    /// <summary>
    /// Same pattern as the lives purchase, with SetOfExtraMoves raised by one, and the source
    /// reported as MOVES_POPUP.
    /// </summary>
    public void StartPurchaseExtraMoves( int softCurrencyCost, int hardCurrencyCost )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, int > permanentItemIds = GetPopulatedPermanentDictionary();
            
            Dictionary< string, int > consumableItemIds = PlayerReward.GetPopulatedConsumableDictionary();
            string extraMovesType = PlayerRewardType.SetOfExtraMoves.ToString();
            if( consumableItemIds.ContainsKey( extraMovesType ) )
            {
                consumableItemIds[ extraMovesType ]++;
            }
            else
            {
                consumableItemIds.Add( extraMovesType, 1 );
            }
            
            SendPurchaseStartEvent( "MOVES_POPUP", string.Empty, permanentItemIds, consumableItemIds, hardCurrencyCost, softCurrencyCost, false );
        }
    }
    
    public void CompletePurchaseExtraMoves( int softCurrencyPaid, int hardCurrencyPaid )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, int > permanentItemIds = GetPopulatedPermanentDictionary();
            
            Dictionary< string, int > consumableItemIds = PlayerReward.GetPopulatedConsumableDictionary();
            string extraMovesType = PlayerRewardType.SetOfExtraMoves.ToString();
            if( consumableItemIds.ContainsKey( extraMovesType ) )
            {
                consumableItemIds[ extraMovesType ]++;
            }
            else
            {
                consumableItemIds.Add( extraMovesType, 1 );
            }
            
            SendPurchaseCompleteEvent( "MOVES_POPUP", string.Empty, permanentItemIds, consumableItemIds, hardCurrencyPaid, softCurrencyPaid, false );
        }
    }
    
    /// <summary>
    /// The level skip is also reported with source MOVES_POPUP, so only the SkipLevel count in
    /// ConsumableItemIds separates it from an extra-moves purchase.
    /// </summary>
    public void StartPurchaseLevelSkip( int softCurrencyCost, int hardCurrencyCost )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, int > permanentItemIds = GetPopulatedPermanentDictionary();
            
            Dictionary< string, int > consumableItemIds = PlayerReward.GetPopulatedConsumableDictionary();
            string levelSkipType = PlayerRewardType.SkipLevel.ToString();
            if( consumableItemIds.ContainsKey( levelSkipType ) )
            {
                consumableItemIds[ levelSkipType ]++;
            }
            else
            {
                consumableItemIds.Add( levelSkipType, 1 );
            }
            
            SendPurchaseStartEvent( "MOVES_POPUP", string.Empty, permanentItemIds, consumableItemIds, hardCurrencyCost, softCurrencyCost, false );
        }
    }
    
    public void CompletePurchaseLevelSkip( int softCurrencyPaid, int hardCurrencyPaid )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, int > permanentItemIds = GetPopulatedPermanentDictionary();
            
            Dictionary< string, int > consumableItemIds = PlayerReward.GetPopulatedConsumableDictionary();
            string levelSkipType = PlayerRewardType.SkipLevel.ToString();
            if( consumableItemIds.ContainsKey( levelSkipType ) )
            {
                consumableItemIds[ levelSkipType ]++;
            }
            else
            {
                consumableItemIds.Add( levelSkipType, 1 );
            }
            
            SendPurchaseCompleteEvent( "MOVES_POPUP", string.Empty, permanentItemIds, consumableItemIds, hardCurrencyPaid, softCurrencyPaid, false );
        }
    }
    
    /// <summary>
    /// For boosts, the consumable count is raised by NumberToPurchase rather than by one. For
    /// example, buying 3 of a boost type that starts at 0 gives 3.
    /// </summary>
    public void StartPurchaseBoost( BoostData boostData, int softCurrencyCost, int hardCurrencyCost )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, int > permanentItemIds = GetPopulatedPermanentDictionary();
            
            Dictionary< string, int > consumableItemIds = PlayerReward.GetPopulatedConsumableDictionary();
            string boostType = boostData.BoostType.ToString();
            if( consumableItemIds.ContainsKey( boostType ) )
            {
                consumableItemIds[ boostType ] += boostData.NumberToPurchase;
            }
            else
            {
                consumableItemIds.Add( boostType, boostData.NumberToPurchase );
            }
            
            SendPurchaseStartEvent( "BOOST_POPUP", string.Empty, permanentItemIds, consumableItemIds, hardCurrencyCost, softCurrencyCost, false );
        }
    }
    
    public void CompletePurchaseBoost( BoostData boostData, int softCurrencyPaid, int hardCurrencyPaid )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, int > permanentItemIds = GetPopulatedPermanentDictionary();
            
            Dictionary< string, int > consumableItemIds = PlayerReward.GetPopulatedConsumableDictionary();
            string boostType = boostData.BoostType.ToString();
            if( consumableItemIds.ContainsKey( boostType ) )
            {
                consumableItemIds[ boostType ] += boostData.NumberToPurchase;
            }
            else
            {
                consumableItemIds.Add( boostType, boostData.NumberToPurchase );
            }
            
            SendPurchaseCompleteEvent( "BOOST_POPUP", string.Empty, permanentItemIds, consumableItemIds, hardCurrencyPaid, softCurrencyPaid, false );
        }
    }
    
    /// <summary>
    /// Builds the item maps from the pack's contents. Each non-consumable raises its UpgradeID by
    /// one, and each consumable adds its m_rewardValue under GetRewardOrBoostType. For example, two
    /// consumables of one type worth 5 and 10 give 15.
    /// </summary>
    public void StartPurchaseShopItemPack( ShopItemPack itemPurchased, int softCurrencyCost, int hardCurrencyCost )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, int > permanentItemIds = GetPopulatedPermanentDictionary();
            foreach( NonConsumableItem nonConsumableItem in itemPurchased.NonConsumableItems )
            {
                if( permanentItemIds.ContainsKey( nonConsumableItem.UpgradeID ) )
                {
                    permanentItemIds[ nonConsumableItem.UpgradeID ]++;
                }
                else
                {
                    permanentItemIds.Add( nonConsumableItem.UpgradeID, 1 );
                }
            }
            
            Dictionary< string, int > consumableItemIds = PlayerReward.GetPopulatedConsumableDictionary();
            foreach( PlayerReward consumable in itemPurchased.ConsumableItems )
            {
                string type = consumable.GetRewardOrBoostType();
                if( consumableItemIds.ContainsKey( type ) )
                {
                    consumableItemIds[ type ] += consumable.m_rewardValue;
                }
                else
                {
                    consumableItemIds.Add( type, consumable.m_rewardValue );
                }
            }
            
            SendPurchaseStartEvent( "SHOP", itemPurchased.Id, permanentItemIds, consumableItemIds, hardCurrencyCost, softCurrencyCost, itemPurchased.IsOffer );
        }    
    }
    
    /// <summary>
    /// Overload for real-money packs: it passes the IAP reference with both currency costs at 0, so
    /// the IAP variant of the event is chosen below.
    /// </summary>
    public void CompletePurchaseShopItemPack( ShopItemPack itemPurchased, string iapReference )
    {
        CompletePurchaseShopItemPack( itemPurchased, iapReference, 0, 0 );
    }
    
    /// <summary>
    /// Overload for currency packs: it passes a null IAP reference, which selects the variant that
    /// reports gems and beans spent.
    /// </summary>
    public void CompletePurchaseShopItemPack( ShopItemPack itemPurchased, int softCurrencyCost, int hardCurrencyCost )
    {
        CompletePurchaseShopItemPack( itemPurchased, null, softCurrencyCost, hardCurrencyCost );    
    }
    
    /// <summary>
    /// Rebuilds the same item maps as StartPurchaseShopItemPack, so the start and complete events
    /// for one pack list identical items.
    /// </summary>
    public void CompletePurchaseShopItemPack( ShopItemPack itemPurchased, string iapReference, int softCurrencyCost, int hardCurrencyCost )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, int > permanentItemIds = GetPopulatedPermanentDictionary();
            foreach( NonConsumableItem nonConsumableItem in itemPurchased.NonConsumableItems )
            {
                if( permanentItemIds.ContainsKey( nonConsumableItem.UpgradeID ) )
                {
                    permanentItemIds[ nonConsumableItem.UpgradeID ]++;
                }
                else
                {
                    permanentItemIds.Add( nonConsumableItem.UpgradeID, 1 );
                }
            }
            
            Dictionary< string, int > consumableItemIds = PlayerReward.GetPopulatedConsumableDictionary();
            foreach( PlayerReward consumable in itemPurchased.ConsumableItems )
            {
                string type = consumable.GetRewardOrBoostType();
                if( consumableItemIds.ContainsKey( type ) )
                {
                    consumableItemIds[ type ] += consumable.m_rewardValue;
                }
                else
                {
                    consumableItemIds.Add( type, consumable.m_rewardValue );
                }
            }
            
            // Only null selects the currency variant, so an empty string counts as an IAP purchase
            // and leaves the spent amounts out.
            if( iapReference != null )
            {
                SendPurchaseCompleteEvent( "SHOP", itemPurchased.Id, permanentItemIds, consumableItemIds, iapReference, itemPurchased.IsOffer );
            }
            else
            {
                SendPurchaseCompleteEvent( "SHOP", itemPurchased.Id, permanentItemIds, consumableItemIds, hardCurrencyCost, softCurrencyCost, itemPurchased.IsOffer );
            }
        }    
    }
   
    /// <summary>
    /// Every purchase attempt becomes OnClickBuyButton with the source, pack id (empty for popups),
    /// both item maps as nested dictionaries, the costs and the sale flag.
    /// </summary>
    private void SendPurchaseStartEvent( string purchaseSource, string shopItemPackId, Dictionary< string, int > permanentItemIds, Dictionary< string, int > consumableItemIds, int hardCurrencyCost, int softCurrencyCost, bool onSale  )
    {
        Dictionary< string, object > data = CreateStandardDataObject();
        data.Add( "PurchaseSource", purchaseSource );
        data.Add( "ShopItemPackID", shopItemPackId );
        data.Add( "PermanentItemIds", permanentItemIds );
        data.Add( "ConsumableItemIds", consumableItemIds );
        data.Add( "GemsCost", hardCurrencyCost );
        data.Add( "BeansCosts", softCurrencyCost );
        data.Add( "OnSale", onSale );
        SendEvent( "OnClickBuyButton", data );        
    }
    
    /// <summary>
    /// Completion for real-money purchases. It carries IAPItemReference instead of currency amounts
    /// but uses the same OnPurchaseItem event name as the currency variant.
    /// </summary>
    private void SendPurchaseCompleteEvent( string purchaseSource, string shopItemPackId, Dictionary< string, int > permanentItemIds, Dictionary< string, int > consumableItemIds, string iapReference, bool onSale )
    {
        Dictionary< string, object > data = CreateStandardDataObject();
        data.Add( "PurchaseSource", purchaseSource );
        data.Add( "ShopItemPackID", shopItemPackId );
        data.Add( "PermanentItemIds", permanentItemIds );
        data.Add( "ConsumableItemIds", consumableItemIds );
        data.Add( "IAPItemReference", iapReference );
        data.Add( "OnSale", onSale );
        SendEvent( "OnPurchaseItem", data );
    }

    /// <summary>
    /// Completion for currency purchases, reporting GemsSpent and BeansSpent where the start event
    /// reported costs.
    /// </summary>
    private void SendPurchaseCompleteEvent( string purchaseSource, string shopItemPackId, Dictionary< string, int > permanentItemIds, Dictionary< string, int > consumableItemIds, int hardCurrencyPaid, int softCurrencyPaid, bool onSale )
    {
        Dictionary< string, object > data = CreateStandardDataObject();
        data.Add( "PurchaseSource", purchaseSource );
        data.Add( "ShopItemPackID", shopItemPackId );
        data.Add( "PermanentItemIds", permanentItemIds );
        data.Add( "ConsumableItemIds", consumableItemIds );
        data.Add( "GemsSpent", hardCurrencyPaid );
        data.Add( "BeansSpent", softCurrencyPaid );
        data.Add( "OnSale", onSale );
        SendEvent( "OnPurchaseItem", data );
    }
    
    /// <summary>
    /// Lists every non-consumable from the current shop configuration at 0, so each purchase event
    /// names the full set even when the purchase touches none of them. Two items in the
    /// configuration with the same UpgradeID would make Add throw.
    /// </summary>
    private Dictionary< string, int > GetPopulatedPermanentDictionary()
    {
        Dictionary< string, int > newDictionary = new Dictionary< string, int >();
        
        List< NonConsumableItem > nonConsumables = Configuration.Current.ShopItemConfig.NonConsumableItems;
        foreach( NonConsumableItem nonConsumable in nonConsumables )
        {
            newDictionary.Add( nonConsumable.UpgradeID, 0 );
        }
        
        return newDictionary;
    }

    /// <summary>
    /// Reports a rewarded video view with its provider name, on top of the standard properties.
    /// </summary>
    public void IncentivisedVideoPlayed( string providerName )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            Dictionary< string, object> data = CreateStandardDataObject();
            data.Add( "Provider", providerName );            
            SendEvent( "OnIncentivisedVideoPlayed", data );
        }
    }
	
	/// <summary>
	/// Same gem and bean split as the daily reward, for credits accepted from a server message.
	/// </summary>
	public void AcceptedServerCreditorMessage( PurchaseCurrency currency, int amount )
	{
		if( m_initialised && !m_disabledViaConfig )
		{
	    	Dictionary< string, object > data = CreateStandardDataObject();
	    	data.Add( "GemsReceived", (( currency == PurchaseCurrency.HardCurrency )? amount : 0 ) );
	    	data.Add( "BeansReceived", (( currency == PurchaseCurrency.SoftCurrency )? amount : 0 ) );
    		SendEvent( "AcceptedServerCreditorMessage", data );
		}
	}
	
	/// <summary>
	/// Sends OnBalance, which holds only the standard properties, at most about once every 24
	/// hours. Both Initialise and resume from pause call it.
	/// </summary>
	private void SendBalance()
	{
        if( m_initialised && !m_disabledViaConfig )
	    {
            bool sendBalance = false;
	    
	        // No stored time, or a string that does not parse, counts as overdue, so the first run
	        // and damaged values both send.
	        if ( PlayerPrefsWrapper.HasKey( s_lastBalanceReportedKey ) )
            {
                DateTime timeReported;
                // The stored string has no time zone marker, and the parsed value is compared
                // directly with DateTime.UtcNow.
                if( DateTime.TryParse( PlayerPrefsWrapper.GetString( s_lastBalanceReportedKey ), CultureInfo.InvariantCulture, DateTimeStyles.None, out timeReported ) )
                {
                    // Sends when at least 24 hours have passed. A report 20 hours ago is skipped,
                    // and one 25 hours ago sends again.
                    sendBalance = DateTime.UtcNow.Subtract( timeReported ).TotalHours >= 24;
                }
                else
                {
                    sendBalance = true;
                }
            }
            else
            {
                sendBalance = true;
            }
            
            if (  sendBalance )
            {
                Dictionary< string, object > data = CreateStandardDataObject();
                
                SendEvent( "OnBalance", data );
                
                // The time is stored only after the event is sent, as a string that DateTime.TryParse
                // above reads back. Unlike the Facebook id, it is not followed by an explicit
                // Save.
                PlayerPrefsWrapper.SetString( s_lastBalanceReportedKey, DateTime.UtcNow.ToString( CultureInfo.InvariantCulture ) );
            
            }
            
        }

	
	}
    
    /// <summary>
    /// Central sink for every event. It checks the gate again, logs optionally, then passes the
    /// same dictionary object first to Amplitude, when set up, and then to m_advBridge when
    /// assigned.
    /// </summary>
    public void SendEvent( string eventName, Dictionary< string, object > eventData )
    {
        if( m_initialised && !m_disabledViaConfig )
        {
            if( m_verboseLogging || UnityEngine.Application.isEditor )
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine( "[AmplitudeAnalytics] SendEvent: \"" + eventName + "\"" );
                // Each value is turned into text by concatenation, so nested dictionaries such as
                // the purchase item maps print as their type name rather than their contents.
                if( eventData.Count > 0 )
                {
                    builder.AppendLine( "[AmplitudeAnalytics] eventData:" );
                    foreach( var kvp in eventData )
                    {
                        builder.AppendLine( "[AmplitudeAnalytics] \"" + kvp.Key + "\": " + kvp.Value);
                    }
                }
                DebugLog.Log( builder.ToString() );
            }
            
            // m_amplitude is set in Initialise before m_initialised becomes true, so within the
            // gate this check only matters if the field is cleared elsewhere.
            if( m_amplitude != null )
            {
                m_amplitude.logEvent( eventName, eventData );
            }
    
            if(m_advBridge != null)
            {
                // The bridge receives the same dictionary object that was just given to Amplitude,
                // so any change it makes to the dictionary is visible to Amplitude as well.
                m_advBridge.SendEvent( eventName, eventData );
            }
        }
    }
}
