/*
 * Scores a points event: looks up the amount for the score type and passes it to the current level
 * session with the origin's transform and colour.
 */
using UnityEngine;
using Parse;

public class ScoreCalculator : MonoBehaviour
{
    [SerializeField]
    private ScoringData m_scoreData;

	public void ScorePoints(GameObject origin, ScoringData.ScoreType scoreType, BoardEffects.EffectColor color)
    {
        // A null origin is passed on as a null transform instead of being dereferenced.
        ZalviZo.Singleton<SessionData>.Instance.GetCurrentLevelSessionData().ScorePoints(m_scoreData.GetScoreFor(scoreType), origin == null ? null : origin.transform, color);
    }
}
