/*
 * Singleton holding the current level, area and player session data objects, which are created in
 * Start. When the app returns from a pause, it tells the player session data to reset its session
 * start time.
 */
using UnityEngine;
using ZalviZo;
/// <summary>
/// Contains all data relevant to player session
/// </summary>
public class SessionData : Singleton<SessionData>
{
    private LevelSessionData m_currentLevelSessionData;
    private PlayerSessionData m_playerSessionData;
    private AreaSessionData m_areaSessionData;
    /// <summary>
    /// Last pause state, kept so the start time is updated only on a paused-to-resumed change and
    /// not on an unpause call that had no pause before it.
    /// </summary>
    private bool m_wasPreviouslyPaused;
    
    private void Start()
    {
        m_currentLevelSessionData = new LevelSessionData();
        m_playerSessionData = new PlayerSessionData();
        m_areaSessionData = new AreaSessionData();
    }

    public LevelSessionData GetCurrentLevelSessionData()
    {
        return m_currentLevelSessionData;
    }

    public AreaSessionData GetCurrentAreaSessionData()
    {
        return m_areaSessionData;
    }

    public PlayerSessionData GetPlayerSessionData()
    {
        return m_playerSessionData;
    }

    private void OnApplicationPause(bool paused) 
    {
        if (!paused) 
        {
            if (m_wasPreviouslyPaused)
            {
                m_playerSessionData.UpdateTimeCurrentSessionStarted();
            }
        }

        m_wasPreviouslyPaused = paused;
    }
}
