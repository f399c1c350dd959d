/*
 * Defines a Parse-backed player record and a singleton that keeps the current user's copy of it.
 * Refresh runs as a coroutine and follows the user's "remoteModel" pointer. If the pointer is
 * there, it fetches the record, yielding each frame until the fetch ends. If not, it creates a
 * record, saves it, and links it to the user once the save succeeds. IsBusy stops refreshes from
 * overlapping, and Model holds whatever was fetched or created. Start registers the subclass so
 * Parse maps "RemoteModel" objects to PlayerRemoteModel.
 */
using System;
using System.Collections;
using Parse;
using ZalviZo;
using UnityEngine;
using System.Threading.Tasks;

[ParseClassName("RemoteModel")]
public class PlayerRemoteModel : ParseObject
{ 

    public PlayerRemoteModel(){

    }

    [ParseFieldName("playerName")]
    public string PlayerName
    {
        get { return GetProperty<string>(); }
        set { SetProperty<string>(value); }
    }

    [ParseFieldName("playerAvatarIndex")]
    public int PlayerAvatarIndex
    {
        get { return GetProperty<int>(); }
        set { SetProperty<int>(value); }
    }

    [ParseFieldName("multiplayerMovesFound")]
    public int MultiplayerMovesFound
    {
        get { return GetProperty<int>(); }
        set { SetProperty<int>(value); }   
    }

    [ParseFieldName("extraDailyChallengeMoves")]
    public int ExtraDailyChallengeMoves
    {
        get { return GetProperty<int>(); }
        set { SetProperty<int>(value); }
    }

    [ParseFieldName("multiplayerLevelLastPlayed")]
    public DateTime? MultiplayerLevelLastPlayed
    {
        get { return GetProperty<DateTime?>(); }
        set { SetProperty<DateTime?>(value); }
    }

    [ParseFieldName("hasAcceptedMultiplayerMove")]
    public bool HasAcceptedMultiplayerMove
    {
        get { return GetProperty<bool>(); }
        set { SetProperty<bool>(value); }
    }

    public override string ToString() {
        return string.Format("[RemoteData: PlayerName={0}, PlayerAvatarIndex={1}, MultiplayerMovesFound={2}, MultiplayerLevelLastPlayed={3}, ExtraDailyChallengeMoves={4}]",
            PlayerName,
            PlayerAvatarIndex,
            MultiplayerMovesFound,
            MultiplayerLevelLastPlayed,
            ExtraDailyChallengeMoves);
    }
}

public class RemoteData : ZalviZo.Singleton<RemoteData>
{
    [SerializeField]
    private Texture2D[] m_avatarTextures;

    public bool IsBusy { get; private set; }

    public Texture2D[] AvatarTextures { get { return m_avatarTextures; } }

    public PlayerRemoteModel Model { get; private set; }

    /* Fetch down the remote model if there is not one currently fetched. 
     * This should be called after login. */
    public IEnumerator Refresh()
    {
        // Refresh does nothing unless the user is both logged in and authenticated, and it ends at
        // once while another refresh is still running.
        if (Singleton<ParseStateManager>.Instance.IsLoggedInToParse && Singleton<ParseStateManager>.Instance.IsAuthenticated && !IsBusy)
        {
            IsBusy = true; 
            PlayerRemoteModel remoteModel = null;
            // The create branch is taken both when the user has no "remoteModel" key and when that
            // key holds null.
            if (ParseUser.CurrentUser.TryGetValue<PlayerRemoteModel>("remoteModel", out remoteModel) && remoteModel != null)
            {
                DebugLog.Log("[RemoteData] Found RemoteModel Reference, Fetching..");
                //Wait for the single fetch to finish.
                ParseSingleGetWaiter fetchWaiter = new ParseSingleGetWaiter(remoteModel);
                // Yielding null resumes on the next frame, so the fetch is awaited across frames
                // without blocking the game.
                while (!fetchWaiter.IsFinished())
                {
                    yield return null;
                }
                //Fetch the RemoteModel. 
                if (fetchWaiter.WasSuccessful())
                {
                    DebugLog.Log("[RemoteData] Fetched RemoteModel successfully: " + remoteModel);
                    // On a failed fetch, neither this pointer nor Model is touched, so any earlier
                    // Model is kept.
                    ParseUser.CurrentUser["remoteModel"] = remoteModel;
                    Model = remoteModel;
                }
                else
                {
                    DebugLog.Log("[RemoteData] Error fetching RemoteModel.");
                }
               

            }
            else
            {
                //There was no Remote Model associated with the User, so create one.
                DebugLog.Log("[RemoteData] No RemoteModel associated with User, creating a new one.");
                Model = new PlayerRemoteModel();
                Model.ACL = new ParseACL();
                Model.ACL.PublicReadAccess = true;
                Model.ACL.PublicWriteAccess = false;
                Model.ACL.SetReadAccess(ParseUser.CurrentUser, true);
                // The owner gets read but not write access, and public write is off, so this ACL
                // grants write permission to nobody.
                Model.ACL.SetWriteAccess(ParseUser.CurrentUser, false); // Do not allow anyone to write to this PlayerRemoteModel

                // Model is set before the save finishes, so it is non-null while still unsaved.
                // The user is linked only after a save that neither faulted nor was cancelled.
                Model.SaveAsync().ContinueWith((Task modelTask) =>
                    {
                        if (!modelTask.IsFaulted && !modelTask.IsCanceled)
                        {
                            ParseUser.CurrentUser["remoteModel"] = Model;
                            ParseUser.CurrentUser.SaveAsync();
                        }
                    });
            }
            // In the create branch this runs before the asynchronous save and user link complete,
            // because the continuation runs separately.
            IsBusy = false;
        }
    }

    private void Start()
    {
        ParseObject.RegisterSubclass<PlayerRemoteModel>();
    }

    private IEnumerator ClearData()
    {
        // Drops only the local reference; the user's pointer and the stored record are left as
        // they are.
        Model = null;
        yield return null;
    }

    private void OnDestroy()
    {

    }

    private void OnApplicationPause(bool paused)
    {

    }

}
