/*
 * Runs a timed loading-screen transition. Input is blocked and the loading screen shown; then
 * either a scene is loaded or, for FakeLoad, only the asset cleanup and mid-load callback run.
 * Afterwards the screen is hidden and input restored. IsShowing reports whether a transition is
 * running.
 */
using System.Collections;
using ZalviZo;
using UnityEngine;
using System;

public class SceneTransitionManager : Singleton<SceneTransitionManager>
{
    [SerializeField]
	private GameObject m_loadingScreenEnable = null;
    [SerializeField]
	private float m_minSceneTransitionTime = 0.2f;

    private bool m_isShowing;

    public void LoadScene(string sceneName)
    {
        StartCoroutine(ILoadScene(sceneName, null));
    }

    public void LoadScene(string sceneName, Action onMidLoad)
    {
        StartCoroutine(ILoadScene(sceneName, onMidLoad));
    }

    public void FakeLoad(Action onMidLoad)
    {
        StartCoroutine(ILoadScene(null, onMidLoad));
    }

    public bool IsShowing()
    {
        return m_isShowing;
    }

    /// <summary>
    /// The loading screen stays up for at least the first half-second wait, and m_isShowing stays
    /// true until the second half-second wait has passed and input is restored.
    /// </summary>
    private IEnumerator ILoadScene(string sceneName, Action onMidLoad)
    {
        m_isShowing = true;
        InputLayerInterface.Instance.DisableAllLayers();
        m_loadingScreenEnable.CustomActivate(true);
        yield return new WaitForSeconds(0.5f);

        // A null or empty name means a fake load: no scene changes, but the mid-load callback
        // still runs and the screen stays up for an extra m_minSceneTransitionTime.
        if (!string.IsNullOrEmpty(sceneName)) 
        {
            Application.LoadLevel(sceneName);
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();

            // Call the mid-load event (i.e, before the button is shown)
            if (onMidLoad != null)
            {
                onMidLoad();
            }
        }
        else
        {
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();

            // Call the mid-load event (i.e, before the button is shown)
            if (onMidLoad != null)
            {
                onMidLoad();
            }

            yield return new WaitForSeconds(m_minSceneTransitionTime);  
        }

        

        m_loadingScreenEnable.CustomActivate(false);
        yield return new WaitForSeconds(0.5f);
        InputLayerInterface.Instance.EnableAllLayers();
        Resources.UnloadUnusedAssets();
        m_isShowing = false;
    }
}
