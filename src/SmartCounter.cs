/*
 * Holds an integer. When Set changes it or forces a reset, Set calls OnValueChange with the new
 * value and the change, reset flag, origin and colour supplied by the caller.
 */
using UnityEngine;

public class SmartCounter
{
    public delegate void SmartCounterValueChange(int newValue, int change, bool reset, Transform origin, BoardEffects.EffectColor col);

    private int m_value = 0;

    public SmartCounterValueChange OnValueChange;

    public SmartCounter()
    {
    }

    public SmartCounter(int startValue)
    {
        m_value = startValue;
    }

    public void Set(int newValue, int change, bool reset, Transform origin, BoardEffects.EffectColor col)
    {
        // A reset notifies even when the value is unchanged. The stored value is updated whether
        // or not anyone was notified.
        if (m_value != newValue || reset)
        {
            if (OnValueChange != null)
            {
                OnValueChange(newValue, change, reset, origin, col);
            }
        }

        m_value = newValue;
    }

    public int Get()
    {
        return m_value;
    }
}
