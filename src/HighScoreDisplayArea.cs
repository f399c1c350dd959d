/*
 * Shows a ranked list of high scores for the currently selected level, drawn from the friend list
 * plus the local player, when the user is logged into Facebook. Start subscribes to the
 * friend-list refresh event and runs one refresh at once; OnDestroy unsubscribes. Each refresh
 * hides the maintenance display and switches between the logged-in and logged-out panels. When
 * logged in, it starts a coroutine that rebuilds the grid of score items, lays them out and sizes
 * the scroll area.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZalviZo;

public class HighScoreDisplayArea : MonoBehaviour
{
    /// <summary>
    /// Pairs a player with the score read for the selected level, so the list can be sorted and
    /// each item still knows whose score it shows.
    /// </summary>
    class TempHighScore
    {
        public long score;
        public PlayerStatusModel player;
    }

    [SerializeField]
    GameObject m_loggedIn = null;

    [SerializeField]
    GameObject m_loggedOut = null;

    [SerializeField]
    GameObject m_highScoreItemPrefab = null;

    [SerializeField]
    LayoutGrid m_layoutGrid = null;

    [SerializeField]
    tk2dUIScrollableArea m_scrollArea = null;

    [SerializeField]
    GameObject m_maintainanaceDisplay = null;

    /// <summary>
    /// Set for the length of the synchronous refresh body; a refresh event raised during it is
    /// ignored.
    /// </summary>
    bool m_refreshing = false;

    void Start () 
    {
        FriendData.Instance.OnFriendListRefresh += HandleOnLeaderboardSync;

        HandleOnLeaderboardSync();
    }
    
    void OnDestroy()
    {
        if(FriendData.Instance != null)
        {
            FriendData.Instance.OnFriendListRefresh -= HandleOnLeaderboardSync;
        }
    }

    void HandleOnLeaderboardSync()
    {
        if(!m_refreshing)
        {
            m_refreshing = true;

            bool loggedIntoFacebook = FacebookManager.Instance.IsLoggedInToFacebook();
            
            m_maintainanaceDisplay.SetActive(false);

            if(loggedIntoFacebook)
            {
                m_loggedIn.SetActive(true);
            }
            else
            {
                m_loggedIn.SetActive(false);
            }

            m_loggedOut.SetActive(!loggedIntoFacebook);

            if(loggedIntoFacebook)
            {
                StartCoroutine(RefreshHighscoreItems());
            }

            m_refreshing = false;
        }
    }

    IEnumerator RefreshHighscoreItems()
    {
        m_layoutGrid.ClearChildren();

        // Yields a frame at a time until the grid has no children, so the items spawned below are
        // the only ones laid out.
        while(m_layoutGrid.transform.childCount > 0)
        {
            yield return null;
        }

        List<PlayerStatusModel> psmList = FriendData.Instance.GetAllFriends();

        // The friend list is copied into a new list, so appending the local player does not change
        // the list returned by FriendData; a null friend list leaves only the local player.
        List<PlayerStatusModel> copyList = new List<PlayerStatusModel>();

        if (psmList != null)
        {
            copyList.AddRange(psmList);
        }

        copyList.Add(SaveData.Instance.StatusModel);

        List<TempHighScore> scores = new List<TempHighScore>();

        foreach (PlayerStatusModel psm in copyList)
        {
            // A missing score (null) or a score of zero or less leaves that player out of the
            // list.
            int? score = psm.GetHighScoreForLevel(SelectedLevel.Instance.Get().GetHighScoreTableName());

            if(score.HasValue && score.Value > 0)
            {
                TempHighScore ths = new TempHighScore();

                ths.player = psm;

                ths.score = score.Value;

                scores.Add(ths);
            }
        }

        // Subtracting from int.MaxValue turns the ascending sort into a descending one: scores
        // 1200 and 500 give keys 2147482447 and 2147483147, so 1200 comes first. OrderBy is
        // stable, so tied players keep their copy-list order, with the local player after friends.
        scores = scores.OrderBy(x => 2147483647L - x.score).ToList();

        int index = 0;

        foreach (TempHighScore highScore in scores)
        {
            GameObject highScoreGameObject = SpawningHelpers.InstantiateUnderWithIdentityTransforms(m_highScoreItemPrefab, m_layoutGrid.transform);

            HighScoreDisplayItem highScoreDisplayItem = highScoreGameObject.GetComponent<HighScoreDisplayItem>();

            // The position in the sorted list is passed as a zero-based rank.
            highScoreDisplayItem.SetUp(highScore.player, highScore.score, index);

            index++;
        }

        // Waits one frame after spawning before the grid repositions its children and the content
        // is measured.
        yield return null;

        m_layoutGrid.RepositionChildren();

        // With no scores the content length is not remeasured, and the scroll bar is hidden if one
        // is assigned.
        if(scores.Count > 0)
        {
            m_scrollArea.ContentLength = m_scrollArea.MeasureContentLength();
        } 
        else if(m_scrollArea.scrollBar != null)
        {
            m_scrollArea.scrollBar.gameObject.SetActive(false);
        }
    }
}
