/*
 * Handles Facebook life requests in both directions. It asks friends for lives through an app
 * request tagged with a fixed data string, keeps received requests with that tag (one per sender),
 * and sends lives back to those senders before deleting their requests. Received requests arrive
 * from the app-request fetcher, subscribed in Start; until the first batch arrives the list is
 * null and Initialised is false. OnRefresh fires after each fetch and after each SendLives.
 */
using System.Collections.Generic;
using Facebook.Unity;
using ZalviZo;
using UnityEngine;

public class LifeRequestManager : Singleton<LifeRequestManager> {

    // --- DATA ---
    private static string s_data = "REQUEST";

    // --- OUTPUT DATA ---
    public event System.Action OnRefresh;

    // --- INSPECTOR ---
    [NamedText][SerializeField] private string m_requestDialogTitleNamedText;
    [SerializeField][NamedText] private string m_requestDialogMessageNamedText;
    [SerializeField] private GameObject m_acknowledgeLivesSentPopup;

    // --- PROPERTIES ---
    public bool Initialised { get { return LifeRequestsReceived != null; } }

    public List<FacebookAppRequest> LifeRequestsReceived {
        get; private set;
    }

    // --- METHODS ---
    public bool CanRequestLives() {
        if ( FacebookManager.Instance.IsLoggedInToFacebook() ) {
            if ( Singleton<SaveData>.Instance.StatusModel.LastRequestedLives.HasValue ) {
                // The cooldown is measured in UTC: with 24 hours configured and a last request 10
                // hours ago, the stored time is later than now minus 24 hours, so this returns
                // false.
                float hoursToWait = Configuration.Current.MiscData.HoursToRegenLifeGifting;
                return Singleton<SaveData>.Instance.StatusModel.LastRequestedLives.Value < System.DateTime.UtcNow.Subtract( System.TimeSpan.FromHours( hoursToWait ) );
            }
            // A player who has never requested may ask straight away.
            return true;
        }
        return false;
    }
    
    public System.Collections.IEnumerator RequestLives() {
        InputLayerInterface.Instance.DisableAllLayers();
        string title = LanguageProvider.Instance.GetNamedTextImmediate( m_requestDialogTitleNamedText );
        string message = LanguageProvider.Instance.GetNamedTextImmediate( m_requestDialogMessageNamedText );
        // s_data tags the request so that a receiver's OnAppRequestsFetched keeps it as a life
        // request.
        FacebookAppRequestWaiter requestLifeWaiter = new FacebookAppRequestWaiter( null, OGActionType.ASKFOR, "YOUR_FACEBOOK_OBJECT_ID", title, message, s_data );
        while ( !requestLifeWaiter.IsDone() ) {
            yield return null;
        }
        // The timestamp is stored and synced once the waiter is done, without checking whether the
        // dialog sent anything, and this starts the cooldown in CanRequestLives.
        Singleton<SaveData>.Instance.StatusModel.LastRequestedLives = System.DateTime.UtcNow;
        Singleton<SaveData>.Instance.SaveModels( SaveData.SaveType.SyncUpToServer, false );
        InputLayerInterface.Instance.EnableAllLayers();
    }

    public System.Collections.IEnumerator SendLives() {
        List<string> toFacebookIds = new List<string>();
        // Requires a fetched list; before the first fetch LifeRequestsReceived is null.
        foreach ( FacebookAppRequest appRequest in LifeRequestsReceived ) {
            toFacebookIds.Add( appRequest.from.id );
        }
        bool giftedSuccessfully = false;
        yield return StartCoroutine( Singleton<LifeGiftingManager>.Instance.GiftLife( toFacebookIds.ToArray(), ( bool didGift ) => {
            giftedSuccessfully = didGift;
        } ) );
        if ( giftedSuccessfully ) {
            // Delete all the requests in the background
            var tempList = new List<FacebookAppRequest>( LifeRequestsReceived );
            foreach ( FacebookAppRequest appRequest in tempList ) {

                int attempts = 0;
                bool deletedSuccessfully = false;
                // Each request gets up to three deletion attempts, counted in the callback; a
                // request that still fails stays in the list.
                while ( !deletedSuccessfully && attempts < 3 ) {
                    yield return StartCoroutine( appRequest.DeleteRequest( ( bool didDelete ) => {
                        ++attempts;
                        deletedSuccessfully = didDelete;
                    } ) );
                }

                if ( deletedSuccessfully ) {
                    LifeRequestsReceived.Remove( appRequest );
                }
            }
            Singleton<UIPopupManager>.Instance.DismissCurrentPopup();
            Singleton<UIPopupManager>.Instance.AddPopupToFrontOfQueue( m_acknowledgeLivesSentPopup );
        }
        if ( OnRefresh != null ) {
            OnRefresh();
        }
    }

    // --- INTERNAL METHODS ---
    private void Start() {
        Singleton<FacebookAppRequestFetcher>.Instance.OnAppRequestsFetched += OnAppRequestsFetched;
    }

    private void OnAppRequestsFetched( List<FacebookAppRequest> appRequests ) {
        LifeRequestsReceived = new List<FacebookAppRequest>();
        foreach ( FacebookAppRequest fbRequest in appRequests ) {
            if ( string.Compare( fbRequest.data, LifeRequestManager.s_data ) == 0 ) {
                bool exists = false;
                foreach ( FacebookAppRequest request in LifeRequestsReceived ) {
                    if ( fbRequest.from.id.CompareTo( request.from.id ) == 0 ) {
                        exists = true;
                        break;
                    }
                }
                if ( !exists ) {
                    LifeRequestsReceived.Add( fbRequest );
                }
            }
        }
        if ( OnRefresh != null ) {
            OnRefresh();
        }
    }
}
