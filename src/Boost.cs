/*
 * Looks up this component's boost data from the current configuration, by its serialized boost
 * type.
 */
using UnityEngine;
using ZalviZo;

public abstract class Boost : MonoBehaviour
{
    [SerializeField] private BoostType m_boostType;

    public BoostData GetBoostData()
    {
        return Configuration.Current.BoostConfig.GetDataForBoostType(m_boostType);
	}
}
