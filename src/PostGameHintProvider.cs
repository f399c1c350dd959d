using System.Collections.Generic;
using ZalviZo;

/// <summary>
/// Picks the tip for the level just failed. A level's tip becomes current once the player has
/// failed that level the configured number of times, and each tip is offered until it has been
/// seen once. Fail counts and seen tips are kept in the player prefs.
/// </summary>
public class PostGameHintProvider : Singleton<PostGameHintProvider>
{
    private const string c_failCountKeyPrefix = "PostGameHintFails_";
    private const string c_seenKeyPrefix = "PostGameHintSeen_";

    private int m_numberOfFailsBeforeHintShows;
    private List<PostGameHint> m_hints = new List<PostGameHint>();

    public void UpdateHintsFromConfig(PostGameHintConfigModel config)
    {
        m_hints.Clear();
        m_numberOfFailsBeforeHintShows = 0;
        if (config != null)
        {
            m_numberOfFailsBeforeHintShows = config.NumberOfFailsBeforeHintShows;
            if (config.PostGameHints != null)
            {
                m_hints.AddRange(config.PostGameHints);
            }
        }
    }

    /// <summary>
    /// Called once the post-game popup for a failed attempt has been dealt with: counts the
    /// failure, and the tip that was current for it is not offered again.
    /// </summary>
    public void MarkCurrentHintAsSeen()
    {
        LevelReference level = Singleton<SelectedLevel>.Instance.Get();
        if (level == null)
        {
            return;
        }

        string levelId = level.GetId();
        PostGameHint current = GetCurrentHint(levelId);
        if (current != null)
        {
            PlayerPrefsWrapper.SetInt(c_seenKeyPrefix + current.Id, 1);
        }
        PlayerPrefsWrapper.SetInt(c_failCountKeyPrefix + levelId, PlayerPrefsWrapper.GetInt(c_failCountKeyPrefix + levelId) + 1);
    }

    private PostGameHint GetCurrentHint(string levelId)
    {
        if (PlayerPrefsWrapper.GetInt(c_failCountKeyPrefix + levelId) < m_numberOfFailsBeforeHintShows)
        {
            return null;
        }

        foreach (PostGameHint hint in m_hints)
        {
            bool forLevel = string.IsNullOrEmpty(hint.LevelId) || hint.LevelId == levelId;
            if (forLevel && !string.IsNullOrEmpty(hint.Id) && PlayerPrefsWrapper.GetInt(c_seenKeyPrefix + hint.Id) == 0)
            {
                return hint;
            }
        }
        return null;
    }
}
