/*
 * Forwards the start of every collision on this object to the liquid controller's KickAny.
 */
using UnityEngine;

public class BumpLiquidOnPhysics : MonoBehaviour
{
    [ SerializeField ]
    private BottleLiquidController m_liquidController = null;

    private void OnCollisionEnter( Collision c )
    {
        m_liquidController.KickAny();
    }
}
