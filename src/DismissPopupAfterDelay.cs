using UnityEngine;
using ZalviZo;

/// <summary>
/// Closes its popup a set time after the popup starts. The countdown runs only while this
/// component is enabled, so disabling it holds the popup open; DismissAfterDelay starts the
/// countdown again from the full delay.
/// </summary>
public class DismissPopupAfterDelay : MonoBehaviour
{
    [SerializeField]
    private UIPopUp m_popup;

    [SerializeField]
    private float m_delay = 3.0f;

    private float m_timeLeft;
    private bool m_counting;

    private void Start()
    {
        DismissAfterDelay();
    }

    public void DismissAfterDelay()
    {
        m_timeLeft = m_delay;
        m_counting = true;
    }

    private void Update()
    {
        if (!m_counting)
        {
            return;
        }
        m_timeLeft -= Time.deltaTime;
        if (m_timeLeft <= 0f)
        {
            m_counting = false;
            UIPopUp popup = m_popup != null ? m_popup : GetComponentInParent<UIPopUp>();
            if (popup != null)
            {
                popup.DismissPopup();
            }
        }
    }
}
