/*
 * Keeps one stored high score per Facebook id, and the list is serialised as JSON. Adding a score
 * for an id already present updates that entry rather than adding a second one.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using ZalviZo;
using UnityEngine;

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class Leaderboard
{
    [JsonProperty]
    private List<LocalHighScore> m_highscores = new List<LocalHighScore>();

    public void AddHighScore(LocalHighScore highScore)
    {
        AddHighScoreOrReplaceExistingScoreForUser(highScore);
    }

    private void AddHighScoreOrReplaceExistingScoreForUser(LocalHighScore highScore)
    {
        LocalHighScore existingHighscore = m_highscores.FirstOrDefault(x => x.FacebookId == highScore.FacebookId);

        if (existingHighscore != null)
        {
            // Keeps the larger of the two scores, compared as int values: an existing 900 and a
            // new 700 leave 900. The incoming object is discarded, so its TableName is not copied
            // over.
            existingHighscore.Score = Mathf.Max((int)highScore.Score, (int)existingHighscore.Score);
        }
        else
        {
            m_highscores.Add(highScore);
        }
    }

    public LocalHighScore GetHighScoreForUser(PlayerStatusModel statusModel)
    {
        // Returns null when the player has no stored score.
        return m_highscores.FirstOrDefault(x => x.FacebookId == statusModel.FacebookId);
    }

    public List<LocalHighScore> GetScores()
    {
        // Returns the stored list itself, so changes made by callers change the leaderboard.
        return m_highscores;
    }
}

/// <summary>
/// One stored score; only the three marked fields are written to JSON.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class LocalHighScore
{
    [JsonProperty]
    public string TableName;

    [JsonProperty]
    public long Score; 

    [JsonProperty]
    public string FacebookId;

    public LocalHighScore() {}

    public override string ToString()
    {
        return string.Format("[Highscore: TableName={0}, Score={1}, FacebookId={2}", TableName, Score, FacebookId);
    }
}
