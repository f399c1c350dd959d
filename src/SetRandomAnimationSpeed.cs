/*
 * Gives the object's default animation clip a random playback speed within m_animationSpeedRange,
 * 0.9 to 1.1 by default, and optionally a random start point, so copies of one animation fall out
 * of step.
 */
using UnityEngine;

public class SetRandomAnimationSpeed : MonoBehaviour
{
    [SerializeField]
    private bool m_useRandomStartTime;

    [SerializeField]
    private Vector2 m_animationSpeedRange = new Vector2(0.9f, 1.1f);

    void Start()
    {
        if (GetComponent<Animation>() != null)
        {
            GetComponent<Animation>()[GetComponent<Animation>().clip.name].speed = UnityEngine.Random.Range(m_animationSpeedRange.x, m_animationSpeedRange.y);
            if (m_useRandomStartTime == true)
            {
                GetComponent<Animation>()[GetComponent<Animation>().clip.name].normalizedTime = UnityEngine.Random.Range(0f, 1f);
            }
        }
        else
        {
            DebugLog.LogWarning("GameObject has no Animation Component");
        }
    }
}
