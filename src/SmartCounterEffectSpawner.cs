/*
 * Spawns a travelling effect from an origin to an end target when one of the fetched counters
 * changes. On first enable it waits for the fetch to be ready, pools the effect prefab, subscribes
 * to every counter and marks itself set up, so later enables do not subscribe again. It pools
 * again whenever the pool manager reports that its pools were cleared. OnDestroy removes both
 * subscriptions, so between disable and destroy the handler still runs and checks enabled itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZalviZo;

public class SmartCounterEffectSpawner : MonoBehaviour
{
    [SerializeField] private SmartCounterFetch m_smartCounter;
    [SerializeField] private GameObject m_effectPrefab;
    [SerializeField] private Transform m_endTarget;
    [SerializeField] private float m_time;
    [SerializeField] private EffectHelper.GameLayerType m_gameLayerType;
    [SerializeField] private int m_amountToPool;
    [SerializeField] private Transform m_forceOrigin;
    [SerializeField] private bool m_onlyOnPositive;

    private List<SmartCounter> m_counters;

    /// <summary>
    /// Stays false when the fetch returns null, so the next enable tries again.
    /// </summary>
    private bool m_setUp;

    private void Start()
    {
        Singleton<PoolManager>.Instance.PoolsWereCleared += RepoolObjects;
    }

    /// <summary>
    /// Subscribe to value changes.
    /// </summary>
    private void OnEnable()
    {
        StartCoroutine(Initialise());
    }

    private IEnumerator Initialise()
    {
        if (!m_setUp)
        {
            while (!m_smartCounter.ReadyToFetch())
            {
                yield return null;
            }

            if (m_smartCounter.GetSmartCounters() != null)
            {
                RepoolObjects();

                m_counters = new List<SmartCounter>();
                foreach (SmartCounter sc in m_smartCounter.GetSmartCounters())
                {
                    m_counters.Add(sc);
                    sc.OnValueChange += ValueChanged;
                }

                m_setUp = true;
            }
        }
    }

    private void OnDestroy()
    {
        if (Singleton<PoolManager>.Instance != null)
        {
            Singleton<PoolManager>.Instance.PoolsWereCleared -= RepoolObjects;
        }

        if (m_counters != null)
        {
            foreach (SmartCounter sc in m_counters)
            {
                sc.OnValueChange -= ValueChanged;
            }
        }
    }

    /// <summary>
    /// Repool the m_effectPrefab.
    /// </summary>
    private void RepoolObjects()
    {
        // A pool size of zero skips pooling.
        if (m_amountToPool != 0)
        {
            Singleton<PoolManager>.Instance.PoolPrefab(m_effectPrefab, m_amountToPool);
        }
    }

	/// <summary>
	/// We've had a value change of interest
	/// </summary>
    /// <param name="origin">Transform to be the effect's start point.</param>
    /// <param name="color">Effect FX color to use.</param>
    private void ValueChanged( int newValue, int change, bool reset, Transform origin, BoardEffects.EffectColor color )
    {
        if( m_forceOrigin != null )
        {
            // A forced origin replaces the event's origin, so effects also fire for counters that
            // report a null origin.
            origin = m_forceOrigin;
        }

        // Resets, a null origin and a disabled component spawn nothing.
        if (origin != null && !reset && enabled)
        {
            // With m_onlyOnPositive set, a change of -3 is ignored and a change of 2 spawns. The
            // change amount is passed on to SpawnFX.
            if( change > 0 || !m_onlyOnPositive )
            {
                Singleton<EffectHelper>.Instance.SpawnFX(m_effectPrefab, origin, m_endTarget, color, m_time, m_gameLayerType, change);
            }
        }
    }
}
