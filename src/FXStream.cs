using UnityEngine;

/// <summary>
/// The source of a colour clear: fires one bolt effect from here to each space being cleared.
/// </summary>
public class FXStream : MonoBehaviour
{
    [SerializeField]
    private GameObject m_boltPrefab;

    [SerializeField]
    private float m_boltTime = 0.3f;

    /// <summary>
    /// How long a bolt takes to reach its space; the clear waits this long before hitting it.
    /// </summary>
    public float GetBoltTime()
    {
        return m_boltTime;
    }

    public void DoBoltTowards(Transform target, BoardEffects.EffectColor color)
    {
        if (m_boltPrefab != null)
        {
            EffectHelper.Instance.SpawnFX(m_boltPrefab, transform, target, color, m_boltTime, EffectHelper.GameLayerType.GameLayer, 0);
        }
    }

    /// <summary>
    /// Ends the stream once the last bolt is out: the effect goes back to its pool.
    /// </summary>
    public void StopEffect()
    {
        ZalviZo.Singleton<PoolManager>.Instance.ReturnToPool(gameObject);
    }
}
