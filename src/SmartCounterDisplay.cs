/*
 * Shows the value of the counters supplied by a SmartCounterFetch as formatted text and animates
 * toward each new value. When enabled it waits until the fetch is ready, unhooks old counters,
 * subscribes to each counter's change event and writes the starting value. When disabled it
 * unsubscribes. Each change starts a coroutine that waits m_delay (no wait for a reset) and then
 * ramps the shown number over m_rampToTime. A shared sequence number lets a newer ramp take over
 * from an older one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SmartCounterDisplay : MonoBehaviour
{
    [SerializeField] private tk2dTextMesh m_textMesh;
    [SerializeField] private float m_delay;
    [SerializeField] private float m_rampToTime;
    [SerializeField] private string m_format;
    [SerializeField] private SmartCounterFetch m_smartCounter;

    private int m_prevValue;
    /// <summary>
    /// Each ramp increments this after its delay. A ramp that finds a different number after a
    /// frame stops and leaves its last shown value as the next start.
    /// </summary>
    private int m_lastCounter = 0;

    private List<SmartCounter> m_counters = new List<SmartCounter>();

    public void SetDisplayFormat( string newFormat )
    {
        m_format = newFormat;
    }

    private void OnEnable()
    {
        StartCoroutine( Initialise() );
    }

    private void OnDisable()
    {
        UnhookCounters();
    }

    private IEnumerator Initialise()
    {
        while (!m_smartCounter.ReadyToFetch())
        {
            yield return null;
        }

        // Unhooking first keeps a counter from getting this handler twice after repeated enables.
        UnhookCounters();

        // With several counters, the start value and m_prevValue end up as the last counter's
        // value. With none, the text shows the format applied to 0.
        int startValue = 0;
        m_lastCounter = 0;

        if (m_smartCounter.GetSmartCounters() != null)
        {
            foreach (SmartCounter sc in m_smartCounter.GetSmartCounters())
            {
                sc.OnValueChange += ValueChanged;
                m_prevValue = startValue = sc.Get();
                m_counters.Add(sc);
            }
        }

        m_textMesh.text = string.Format(m_format, startValue);
        m_textMesh.Commit();
    }

    private void UnhookCounters()
    {
        foreach( SmartCounter sc in m_counters )
        {
            sc.OnValueChange -= ValueChanged;
        }

        m_counters.Clear();
    }

    public void ValueChanged(int value, int change, bool reset, Transform origin, BoardEffects.EffectColor col)
    {
        if (enabled && gameObject.activeInHierarchy)
        {
            if (reset)
            {
                // A reset cancels pending and running ramps and shows the new value without delay.
                StopAllCoroutines();
                StartCoroutine(WaitThenActivate(value, 0f, m_format));
            }
            else
            {
                StartCoroutine(WaitThenActivate(value, m_delay, m_format));
            }
        }
    }

    private string GenerateText( string format, int value )
    {
        string text = string.Format( format, value );
        // Formatted text longer than 100 characters is replaced by an empty string.
        if( text.Length > 100 )
        {
            return string.Empty;
        }

        return text;
    }

    private IEnumerator WaitThenActivate( int value, float delay, string format)
    {
        yield return new WaitForSeconds(delay);

        // The sequence number is taken after the delay, so the ramp whose delay ends last wins.
        m_lastCounter++;
        int myCounter = m_lastCounter;

        if (m_rampToTime > 0f)
        {
            float timer = 0f;
            float rampValue = 0f;
            while (timer < m_rampToTime)
            {
                timer += Time.deltaTime;
                rampValue = Mathf.Clamp01(timer / m_rampToTime);

                // For example, ramping from 100 to 200 over 0.5 seconds shows 150 after 0.25
                // seconds. The cast truncates toward zero.
                int nValue = (int)Mathf.Lerp(m_prevValue, value, rampValue);

                m_textMesh.text = GenerateText( format, nValue );
                m_textMesh.Commit();

                yield return null;

                if(m_lastCounter != myCounter )
                {
                    m_prevValue = nValue;
                    yield break;
                }
            }

            m_textMesh.text = GenerateText(format, value);
            m_textMesh.Commit();
        }
        else
        {
            m_textMesh.text = GenerateText(format, value);
            m_textMesh.Commit();
        }

        m_prevValue = value;
    }
}
