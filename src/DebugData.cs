/*
 * Decides whether the signed-in Facebook user is on a debug list fetched from remote
 * configuration. Start runs Refresh, which waits until the config manager is not busy, then reads
 * DebugFacebookIDs into m_superFacebookIds.
 */
using UnityEngine;
using ZalviZo;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using System.Text;

public class DebugData : Singleton<DebugData>
{
    public static string[] SuperFacebookIds = new string[] { 
        "100000000000001", 
        "100000000000002", 
        "100000000000003", 
        "100000000000004", 
        "100000000000005", 
        "100000000000006",
        "100000000000007",
        "100000000000008",
        "100000000000009",
        "100000000000010"
    };

    private List<string> m_superFacebookIds;

    public bool AuthorisedByFacebookID()
    {
        // Returns false until Refresh has loaded a list, when Facebook is not logged in, or when
        // the access token has no user ID.
        if (m_superFacebookIds != null && FB.IsLoggedIn && !string.IsNullOrEmpty(AccessToken.CurrentAccessToken.UserId))
        {
            return m_superFacebookIds.Contains(AccessToken.CurrentAccessToken.UserId);
        }
        return false;
    }
    void Start()
    {
        StartCoroutine(Refresh());
    }

    IEnumerator Refresh()
    {
        while (ParseConfigManager.Instance.IsBusy)
        {
            yield return null;
        }
        List<object> fbIdList = null;
        if (ParseConfigManager.Instance.TryGetConfigValue("DebugFacebookIDs", ref fbIdList) && fbIdList != null)
        {
            // Each config entry is cast to string, so every entry must be a string for the cast to
            // succeed.
            m_superFacebookIds = fbIdList.ConvertAll(obj => ((string)obj));
        }

        if (Application.isEditor && m_superFacebookIds != null && m_superFacebookIds.Count > 0)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("[DebugData] Fetched Debug Facebook IDs: ");
            m_superFacebookIds.ForEach(fbid => { sb.AppendLine("[DebugData]" + fbid); });
        }
    }
}
