/*
 * Additively loads the mobile audio scene once per run, falling back to the web version when the
 * mobile scene cannot be loaded; the static flag makes later instances skip loading.
 */
using UnityEngine;

public class LoadAudioScene : MonoBehaviour
{
	void Awake()
	{
        if (!m_audioSceneLoaded)
        {
            DontDestroyOnLoad (this.gameObject);
            if (Application.CanStreamedLevelBeLoaded ("AudioScene_Mobile"))
            {
                Application.LoadLevelAdditive ("AudioScene_Mobile");
            }
            else
            {
                DebugLog.LogError ("Loading WEB version of audio scene in MOBILE game... some music will be missing!");
                Application.LoadLevelAdditive ("AudioScene_Web");
            }
        }
        m_audioSceneLoaded = true;
	}

    static bool m_audioSceneLoaded = false;
}
