using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Parse;
using ZalviZo;

/**
 * The player's progress in playing the tutorial to teach the new mechanics of the game.
 * */
[ParseClassName("PlayerTutorial")]
[JsonObject(MemberSerialization.OptIn)]
public class PlayerTutorialProgressModel : ParseObject, ISaveableModel
{

    /// <summary>
    /// Local JSON copy of the ids; CompletedTutorialIdsString is the Parse copy of the same list.
    /// </summary>
    [JsonProperty]
    public List<string> m_completedTutorialIds;

    public PlayerTutorialProgressModel()
    {
        m_completedTutorialIds = new List<string>();
    }

    [ParseFieldName("completedTutorialIdsString")]
    public string CompletedTutorialIdsString 
    {
        get { return GetProperty<string>(); }
        set { SetProperty<string>(value); }
    }

    /* Has the player already seen the daily challenge tutorial? */
    [JsonProperty]
    public bool HasShownDailyChallengeTutorial { get; set; }

    /* Has the player already seen the tutorial for choosing an upgrade to trade for a move
     * after first being challenged by another player? */
    [JsonProperty]
    public bool HasShownMultiplayerMoveTutorial { get; set; }

    /* Has the player already seen the team play tutorial? */
    [JsonProperty]
    public bool HasShownTeamplayTutorial { get; set; }

    [ParseFieldName("versionNumberMajor")]
    [JsonProperty]
    public int VersionNumberMajor 
    {
        get { return GetProperty<int>(); }
        set { SetProperty<int>(value); }
    }

    [ParseFieldName("versionNumberMinor")]
    [JsonProperty]
    public int VersionNumberMinor 
    {
        get { return GetProperty<int>(); }
        set { SetProperty<int>(value); }
    }

    [JsonProperty]
    public string ParseObjectId
    {
        get { return ObjectId; }
        set { if (string.IsNullOrEmpty(ObjectId)) ObjectId = value; }
    }

    public void SetDefaultStartingData()
    {
        CompletedTutorialIdsString = string.Empty;
    }

    public void OnPostLoad(bool fromLocal)
    {
        if (fromLocal)
        {
            // After a local load the list is authoritative, so the Parse string is rebuilt from
            // it.
            CompletedTutorialIdsString = JsonConvert.SerializeObject(m_completedTutorialIds);
        }
    }

    public void UpdateLocalProperties()
    {
        VersionNumberMajor = Singleton<VersionNumber>.Instance.GetMajorVersion();
        VersionNumberMinor = Singleton<VersionNumber>.Instance.GetMinorVersion();
        if (!string.IsNullOrEmpty(CompletedTutorialIdsString))
        {
            // Before saving, the Parse string is authoritative and replaces the list; an empty
            // string keeps the current list.
            m_completedTutorialIds = JsonConvert.DeserializeObject<List<string>>(CompletedTutorialIdsString);
        }
        // Deserializing "null" yields null, so the list is recreated to keep later Contains calls
        // valid.
        if (m_completedTutorialIds == null)
        {
            m_completedTutorialIds = new List<string>();
        }
        if (ParseUser.CurrentUser != null)
        {
            if (ACL == null)
            {
                ACL = new ParseACL(ParseUser.CurrentUser);
            }
            ACL.PublicReadAccess = true;
            ACL.PublicWriteAccess = false;
            ACL.SetReadAccess(ParseUser.CurrentUser, true);
            ACL.SetWriteAccess(ParseUser.CurrentUser, true);
        }
    }

    /* Set the tutorial for a particular mode to be completed. */
    public void MarkTutorialAsComplete(string id)
    {
        // Ids are kept unique.
        if (!m_completedTutorialIds.Contains(id))
        {
            m_completedTutorialIds.Add(id);
        }
        CompletedTutorialIdsString = JsonConvert.SerializeObject(m_completedTutorialIds);
    }

    /* Retrieve whether or not a particular tutorial has been completed. */
    public bool GetIsTutorialComplete(string id)
    {
        // This setting forces every tutorial to show again without clearing the saved progress.
        if (Singleton<SaveData>.Instance.SettingsModel.AlwaysShowTutorials)
        {
            return false;
        }
        return m_completedTutorialIds.Contains(id);
    }

    /* Delete all of the tutorial progress that they have made so that they may restart the tutorials. */
    public void ClearAllTutorialProgress()
    {
        m_completedTutorialIds = new List<string>();
        CompletedTutorialIdsString = JsonConvert.SerializeObject(m_completedTutorialIds);
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("[");
        if (m_completedTutorialIds.Count > 0)
        {
            m_completedTutorialIds.ForEach(s =>
            {
                sb.Append(s + ", ");
            });
            // Drops the trailing ", " from the last id.
            sb.Remove(sb.Length - 2, 2);
        }
        sb.Append("]");

        return string.Format("[PlayerTutorialProgressModel: ObjectID={3}, ParseObjectId={4}, VersionNumberMajor={0}, VersionNumberMinor={1} CompletedTutorialIds={2}]",
                             VersionNumberMajor,
                             VersionNumberMinor,
                             sb.ToString(),
                             ObjectId,
                             ParseObjectId
                             );
    }

}
