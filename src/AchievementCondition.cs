/*
 * Holds an achievement's saved score and target, and reports the score as a percentage of the
 * target, capped at 100.
 */
using UnityEngine;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class AchievementCondition
{
    public AchievementCondition()
    {
        Target = 0;
        Score = 0;
    }

    public float GetPercentageComplete()
    {
        return Mathf.Min(100, Score / Target * 100);
    }

    [JsonProperty]
    public float Score;
    [JsonProperty]
    public float Target;
}
