/*
 * Shows friends' profile pictures in a fixed, ordered set of texture quads. Unused quads are
 * hidden, and a "+N" marker appears when there are more friends than quads. Start can wait for the
 * friend list and then fill the quads with all friends, while SetAnyFriends does the same at once.
 * Both end in SetFriends, which finally asks the layout controller to reposition the children.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FacebookPortraitController : MonoBehaviour
{
    [SerializeField]
    bool m_populateWithAllFriendsWhenAvailable;

    [SerializeField]
    List<FacebookTextureQuadController> m_profileImagesOrdered;

    [SerializeField]
    GameObject m_moreFriends;

    [SerializeField]
    LayoutController m_layoutControl;

    /// <summary>
    /// With the flag off, Start does nothing, and a caller must use SetFriends or SetAnyFriends.
    /// </summary>
    IEnumerator Start()
    {
        if (m_populateWithAllFriendsWhenAvailable)
        {
            // Waits one frame at a time, with no timeout, until the manager reports that its
            // friend list is initialised.
            while (!ZalviZo.Singleton<ZalviZo.FacebookManager>.Instance.HasInitialisedFriendList())
            {
                yield return null;
            }

            List<string> allFriendIds = new List<string>();
            foreach (var friendData in ZalviZo.Singleton<ZalviZo.FacebookManager>.Instance.FriendList.AllFriends)
            {
                allFriendIds.Add(friendData.Id);
            }
            SetFriends(allFriendIds.ToArray());
        }
    }

    /// <summary>
    /// Unlike Start, this does not wait for initialisation, so the friend list must already be
    /// available.
    /// </summary>
    public void SetAnyFriends()
    {
        List<string> allFriendIds = new List<string>();
        foreach (var friendData in ZalviZo.Singleton<ZalviZo.FacebookManager>.Instance.FriendList.AllFriends)
        {
            allFriendIds.Add(friendData.Id);
        }
        SetFriends(allFriendIds.ToArray());
    }

    public void SetFriends(string[] facebookIds)
    {
        // Example: with 7 ids and 5 quads, quads 0 to 4 show ids 0 to 4 and the marker reads "+2".
        // With 3 ids and 5 quads, quads 3 and 4 are deactivated.
        int amtToDisplay = Mathf.Min(facebookIds.Length, m_profileImagesOrdered.Count);

        // Every quad is visited, so quads left active by an earlier call are turned off.
        for (int childIndex = 0; childIndex < m_profileImagesOrdered.Count; ++childIndex)
        {
            bool status = childIndex < amtToDisplay;
            FacebookTextureQuadController quadController = m_profileImagesOrdered[childIndex];
            quadController.gameObject.SetActive(status);
            if (status)
            {
                quadController.SetUp(facebookIds[childIndex]);
            }
        }

        bool displayPlus = facebookIds.Length > m_profileImagesOrdered.Count;
        if (m_moreFriends != null)
        {
            m_moreFriends.SetActive(displayPlus);

            if (displayPlus)
            {
                int diff = facebookIds.Length - m_profileImagesOrdered.Count;
                // The marker must have a tk2dTextMesh somewhere below it to receive the "+N" text.
                tk2dTextMesh textMesh = m_moreFriends.GetComponentInChildren<tk2dTextMesh>();
                textMesh.text = "+" + diff;
            }
        }

        if (m_layoutControl != null)
        {
            m_layoutControl.RepositionChildren();
        }
    }
}
