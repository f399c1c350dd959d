/*
 * Animated prize spinner: Spin hides every message object and starts DoSpin with a random
 * duration. DoSpin plays the opening animation and rotates toward the target angle plus one or two
 * full turns. It then shows the chosen message and sets the completion flag, and plays the closing
 * animation before destroying its own object. Callers poll IsAnimationComplete to know when the
 * result is visible.
 */
using System;
using System.Collections;
using UnityEngine;
using WingroveAudio;
public class SpecialComboSpinner : MonoBehaviour
{
    [SerializeField]
    private float m_spinTimeMinimum;

    [SerializeField]
    private float m_spinTimeMaximum;

    /// <summary>
    /// Time the result stays shown before completion is flagged and the closing animation starts.
    /// </summary>
    [SerializeField]
    private float m_completeBeforeEndTime;

    [SerializeField]
    private Transform m_transformToRotate;

    [SerializeField]
    private AnimationCurve m_rotationCompletionCurve;

    [SerializeField]
    private AnimationClip m_onAnim;

    [SerializeField]
    private AnimationClip m_offAnim;

    [SerializeField]
    private float m_onAnimDelay;

    [SerializeField]
    private float m_offAnimDelay;

    [SerializeField]
    private GameObject[] m_messageObjects;

    private float m_animationLength;

    private string m_currentAnimString;

    private bool m_isCompleted;

    public void Spin(float toAngle, string completionAudio, int messageObjectIndex)
    {
        for(int i = 0; i < m_messageObjects.Length; i++)
        {
            m_messageObjects[i].SetActive(false);
        }
        float spinLength = UnityEngine.Random.Range(m_spinTimeMinimum, m_spinTimeMaximum);
        base.StartCoroutine(this.DoSpin(toAngle, spinLength, completionAudio, messageObjectIndex));
    }

    private void DoAngle(float amt, float targetAngle)
    {
        // The curve maps progress from 0 to 1 onto a fraction of the target angle, rotating about
        // the Z axis.
        this.m_transformToRotate.rotation = Quaternion.AngleAxis(this.m_rotationCompletionCurve.Evaluate(amt) * targetAngle, Vector3.forward);
    }

    private IEnumerator DoSpin(float targetAngleUnmodified, float spinLength, string completionAudio, int messageObjectIndex)
    {
        WingroveRoot.Instance.PostEvent("SPINNER_ON");
        GetComponent<Animation>().Play(m_onAnim.name);
        yield return new WaitForSeconds(m_onAnimDelay);

        WingroveRoot.Instance.PostEvent("SPINNER_START");

        // Random.Range(1,3) yields 1 or 2, so a target of 90 becomes 450 or 810 degrees.
        float targetAngle = targetAngleUnmodified + (360 * UnityEngine.Random.Range(1,3));

        float t = 0f;
        while (t < spinLength)
        {
            // Progress is taken before t advances, so the loop never reaches 1; the call after the
            // loop snaps to the exact end angle.
            float amt = t / spinLength;
            t += Time.deltaTime;
            this.DoAngle(amt, targetAngle);
            yield return null;
        }
        this.DoAngle(1f, targetAngle);

        WingroveRoot.Instance.PostEvent("SPINNER_STOP");

        if(String.IsNullOrEmpty(completionAudio) == false)
        {
            WingroveRoot.Instance.PostEvent(completionAudio);
        }

        if(m_messageObjects.Length > 0)
        {
            m_messageObjects[messageObjectIndex].SetActive(true);
        }

        yield return new WaitForSeconds(this.m_completeBeforeEndTime);

        // Set before the closing animation, so a caller waiting on IsAnimationComplete continues
        // while the spinner animates out.
        m_isCompleted = true;

        WingroveRoot.Instance.PostEvent("SPINNER_OFF");
        GetComponent<Animation>().Play(m_offAnim.name);
        yield return new WaitForSeconds(this.m_offAnimDelay);

        UnityEngine.Object.Destroy(base.gameObject);
    }

    public bool IsAnimationComplete()
    {
        return m_isCompleted;
    }
}
