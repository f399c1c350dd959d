/*
 * Shows a toaster with the number of life requests received from LifeRequestManager and hides it
 * when there are none. It refreshes when enabled and whenever the manager raises OnRefresh.
 */
using ZalviZo;
using UnityEngine;

public class LifeGiftReceivedToaster : MonoBehaviour
{
    [SerializeField]
    GameObject m_toaster;

    [SerializeField]
    tk2dTextMesh m_textMesh;

    /// <summary>
    /// Ensures CustomActivate(true) is called only once each time the toaster appears, while the
    /// count text still updates on every refresh.
    /// </summary>
    bool m_toasterActive = false;

    void Start()
    {
        Singleton<LifeRequestManager>.Instance.OnRefresh += Refresh;
    }

    void OnEnable()
    {
        Refresh();
    }

    void OnDestroy()
    {
        // The singleton may already be gone during teardown, so it is checked before
        // unsubscribing.
        if (Singleton<LifeRequestManager>.Instance != null)
        {
            Singleton<LifeRequestManager>.Instance.OnRefresh -= Refresh;
        }
    }

    void Refresh()
    {
        // A null list counts as zero requests.
        int numLives = Singleton<LifeRequestManager>.Instance.LifeRequestsReceived == null ? 0 : Singleton<LifeRequestManager>.Instance.LifeRequestsReceived.Count;

        if (numLives == 0)
        {
            m_toasterActive = false;
            m_toaster.CustomActivate(false);
        }
        else
        {
            m_textMesh.text = numLives.ToString();

            if (!m_toasterActive)
            {
                m_toaster.CustomActivate(true);
                m_toasterActive = true;
            }
        }
    }
}
