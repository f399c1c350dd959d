/*
 * Asks the assigned message manager to refresh each time accumulated frame time reaches
 * m_refreshDelay seconds, 300 by default.
 */
using UnityEngine;

public class RefreshMessages : MonoBehaviour
{
    private float m_timeSinceLastRefresh = 0;
    
    [SerializeField]
    ParseMessageManager m_messageManager;

    [SerializeField]
    float m_refreshDelay = 300f;
    void Update ()
    {
        m_timeSinceLastRefresh += Time.deltaTime;

        if (m_timeSinceLastRefresh >= m_refreshDelay)
        {
            // The timer resets to zero rather than subtracting the delay, so any time past the
            // threshold in that frame is dropped.
            m_timeSinceLastRefresh = 0f;

            m_messageManager.RefreshMessages();
        }
    }
}
