using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Parse;
using ZalviZo;
using UnityEngine;


/// <summary>
/// Queries Parse to load the status of every friend from the player's FB list who plays this game.
/// </summary>
public class FriendData : Singleton<FriendData>
{
    /// <summary>
    /// Guards against refreshes overlapping; later calls are ignored while one is running.
    /// </summary>
    private bool m_isBusy;
    /// <summary>
    /// List of friend scores found on Parse
    /// </summary>
    private List<PlayerStatusModel> m_friendList;

    public event Action OnFriendListRefresh;

    /// <summary>
    /// Refreshes the list of friends that are playing this game
    /// This pulls information from Parse, rather than Facebook
    /// You can call GetAllFriends after this has completed, to extract the friend list
    /// </summary>
    private IEnumerator RefreshFacebookFriends (float afterDelay)
    {
        yield return new WaitForSeconds (afterDelay);

        yield return StartCoroutine (RefreshFacebookFriends ());
    }

    /// <summary>
    /// Does nothing until the Facebook friend list has loaded. With no friend ids, the list is left
    /// unchanged but listeners are still notified.
    /// </summary>
    private IEnumerator RefreshFacebookFriends ()
    {
        if (m_isBusy || !Singleton<FacebookManager>.Instance.HasInitialisedFriendList ())
            yield break;

        m_isBusy = true;

        var facebookIds = Singleton<FacebookManager>.Instance.FriendList.AllFriends.Select((ZalviZo.FacebookProfileData profileData) => 
        {
            return profileData.Id;
        }).ToList();

        DebugLog.Log ("[FriendData] RefreshFacebookFriends (" + facebookIds.Count + " friend ids)");

        if (facebookIds.Count > 0)
        {
            var parameters = new Dictionary<string, object> ();
            parameters.Add ("facebookIds", facebookIds);

            var waiter = new ParseCloudCallWaiter<List<object>> ("getFacebookFriends", parameters);

            while (!waiter.IsDone ())
            {
                yield return null;
            }

            // A failed or empty cloud call sets the list to null, which HasData treats as no data.
            if (waiter.IsError () != true && waiter.GetResult () != null)
            {
                // A fresh list replaces the old one, so friends who are no longer returned drop
                // out.
                m_friendList = new List<PlayerStatusModel> ();

                List<PlayerStatusModel> searchResultsFriends = waiter.GetResult ().ConvertAll (x => (PlayerStatusModel)x);

                //Merge results if the user has multiple Facebook accounts
                foreach (var friend in searchResultsFriends)
                {
                    // Entries with the same Facebook id are merged. The newer UpdatedAt wins; if
                    // either side lacks a timestamp, the first one kept stays.
                    PlayerStatusModel other = m_friendList.Find (psm =>  { return friend.FacebookId.CompareTo (psm.FacebookId) == 0 && friend != psm; });

                    if (other == null)
                    {
                        // High scores are unpacked only for entries that are kept.
                        friend.UnpackHighScores ();
                        m_friendList.Add (friend);
                    }
                    else
                    {
                        if (other.UpdatedAt.HasValue)
                        {
                            if (friend.UpdatedAt.HasValue)
                            {
                                if (other.UpdatedAt.Value < friend.UpdatedAt.Value)
                                {
                                    m_friendList.Remove (other);
                                    friend.UnpackHighScores ();
                                    m_friendList.Add (friend);
                                }
                            }
                        }
                    }
                }

                m_friendList.ForEach ((psm) => 
                { 
                    DebugLog.Log ("[FriendData] Got Friend: " + psm);
                });
            }
            else
            {
                m_friendList = null;
            }
        }

        // Cleared before listeners run, so a handler can start another refresh.
        m_isBusy = false;

        if (OnFriendListRefresh != null)
        {
            OnFriendListRefresh ();
        }
    }

    private void ClearFriendList()
    {
        m_friendList = null;

        if (OnFriendListRefresh != null)
        {
            OnFriendListRefresh();
        }
    }

    private void Start ()
    {
        Singleton<FacebookManager>.Instance.OnLogInStateChanged += HandleOnLogInStateChanged;
        Singleton<NewSessionDetector>.Instance.OnNewSessionStart += HandleOnNewSessionStart;
    }

    private void HandleOnNewSessionStart()
    {
        StartCoroutine(RefreshFacebookFriends());
    }

    /// <summary>
    /// Logging out clears the list, so HasData turns false.
    /// </summary>
    private void HandleOnLogInStateChanged(bool state)
    {
        if (state)
        {
            StartCoroutine(RefreshFacebookFriends());
        }
        else
        {
            ClearFriendList();
        }
    }



    #region Helpers

    /// <summary>
    /// Get a list of all users who are playing and using this game with you on Facebook
    /// This is based on the FB Facebook friends API, which isn't accurate as to what scores have recently been set etc
    /// </summary>
    /// <returns>List of friend status models, or null if there are none (eg. you don't have any friends)</returns>
    public List<PlayerStatusModel> GetAllFriends ()
    {
        return m_friendList;
    }

    public PlayerStatusModel GetFriendStatusModelByParseObjectId (string parseObjectId)
    {
        if (HasData)
        {
            return m_friendList.FirstOrDefault (x => x.ObjectId == parseObjectId);
        }
        return null;
    }

    /// <summary>
    /// Check if we've retrieved a list of friends from Facebook+Parse yet
    /// </summary>
    /// <returns>True if we have retrieved a list of search results for our friends</returns>
    public bool HasData
    {
        get
        {
            return m_friendList != null;
        }
    }

    public bool IsBusy
    {
        get
        {
            return m_isBusy;
        }
    }

    /// <summary>
    /// How many friends you have total, according to Facebook knowledge
    /// </summary>
    /// <returns>Number of friends</returns>
    public int GetNumberOfFriends ()
    {
        return GetAllFriends () != null ? GetAllFriends ().Count : 0;
    }



    #endregion
}
