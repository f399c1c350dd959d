/*
 * Stores one level's saved result (index, set name, score, stars and an optional first-completion
 * time) for Newtonsoft.Json in opt-in mode, so only members marked JsonProperty are written and
 * read, and the derived getters below are not.
 */
using System;
using UnityEngine;

[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
public class LevelProgressModel
{

    // Json Serializable
    [Newtonsoft.Json.JsonProperty]
    int m_levelIndex;

    [Newtonsoft.Json.JsonProperty]
    string m_levelSet;

    public LevelProgressModel(int levelIndex, string levelSet, int score, int stars)
    {
        m_levelIndex = levelIndex;
        m_levelSet = levelSet;
        Score = score;
        Stars = stars;
    }

    [Newtonsoft.Json.JsonProperty]
    public int Score { get; set; }

    [Newtonsoft.Json.JsonProperty]
    public int Stars { get; set; }

    [Newtonsoft.Json.JsonProperty]
    public DateTime? FirstCompletedTime { get; set; }

    public int LevelIndex
    {
        get { return m_levelIndex; }
    }

    /// <summary>
    /// Turns the zero-based stored index into a one-based number for display, so index 0 shows as
    /// level 1.
    /// </summary>
    public int LevelNumberForDisplay
    {
        get { return m_levelIndex + 1; }
    }

    /// <summary>
    /// Treats an empty set name the same as a missing one, so callers need only a null check.
    /// </summary>
    public string GetLevelSet()
    {
        if (String.IsNullOrEmpty(m_levelSet))
        {
            return null;
        }
        return m_levelSet;
    }

}
