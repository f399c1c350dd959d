/*
 * Plays a random trick or treat spin animation with sounds, then destroys its own object once the
 * animation stops. Spin must be called before IsAnimationComplete, which reads the clip name and
 * length that Spin stores.
 */
using UnityEngine;
using System.Collections;

public class TrickOrTreatSpinner : MonoBehaviour 
{
    [SerializeField]
    private AnimationClip[] m_treatAnimations = null;

    [SerializeField]
    private AnimationClip[] m_trickAnimations = null;

    /// <summary>
    /// Seconds before the clip's end at which IsAnimationComplete already returns true. For
    /// example, a 3 s clip with 0.5 returns true from 2.5 s onward.
    /// </summary>
    [SerializeField]
    private float m_completeBeforeEndTime;

    [SerializeField]
    private Animation m_animation = null;
    private float     m_animationLength = 0;
    private string    m_currentAnimString;

    public void Spin(bool isTreat)
    {
        AnimationClip animClip = (isTreat) ? m_treatAnimations[Random.Range(0, m_treatAnimations.Length)] : m_trickAnimations[Random.Range(0, m_trickAnimations.Length)];

        m_animationLength = animClip.length;
        m_currentAnimString = animClip.name;

        m_animation.Play(m_currentAnimString);

        WingroveAudio.WingroveRoot.Instance.PostEvent("HALLOWEEN_SPINNER");

        StartCoroutine(DestroyAfterAnimation(isTreat));
    }

    private IEnumerator DestroyAfterAnimation(bool isTreat)
    {
        // The outcome sound plays after a fixed 2.5 s, whatever the clip's length.
        yield return new WaitForSeconds(2.5f);
        if (isTreat)
        {
            WingroveAudio.WingroveRoot.Instance.PostEvent("HALLOWEEN_TREAT");
        }
        else
        {
            WingroveAudio.WingroveRoot.Instance.PostEvent("HALLOWEEN_TRICK");
        }
        while (true)
        {
            yield return null;

            // Checks once per frame and destroys the object on the first frame where the animation
            // is no longer playing.
            if (!m_animation.isPlaying)
            {        
                break;
            }
        }
        
        Destroy(this.gameObject);
    }

    public bool IsAnimationComplete()
    {
        return m_animation[m_currentAnimString].time >= m_animationLength - m_completeBeforeEndTime;
    }
}
