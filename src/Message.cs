using UnityEngine;
using System.Collections;
using ZalviZo;

/// <summary>
/// Generic UI element to display messages on the home menu.
/// This class is expected to be used by xxMessageHandler classes, which will ensure a queue is being maintained and visual flairs are applied.
/// </summary>
public class Message : MonoBehaviour
{
    [SerializeField]
    private tk2dUIItem m_acceptButtonUiItem;
    [SerializeField]
    private tk2dSlicedSprite m_acceptButtonSprite;
    
    [SerializeField]
    private int m_listPriority = 0;

    [SerializeField]
    private Color m_buttonDisabledColour = new Color(1f, 1f, 1f, 0.5f);

    private tk2dUIScrollableArea m_scrollArea;

    public MessageData Data { get; private set; }
    public int Priority { get { return m_listPriority; } }
    
    /// <summary>
    /// This is always called after the view is positioned in the view stack.
    /// </summary>
    public void Setup(MessageData data, tk2dUIScrollableArea scrollArea)
    {
        m_scrollArea = scrollArea;
        
        Data = data;
        
        SetAcceptButtonEnabled(!Data.MessageBusy);

        if (Data.OnMessageShown != null)
        {
            Data.OnMessageShown(this);
        }
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        if (m_acceptButtonUiItem != null)
        {
            // Taps during a scroll drag are ignored so that scrolling the list does not accept a
            // message.
            m_acceptButtonUiItem.OnClick += () =>
                                {
                                    if ( m_scrollArea.GetIsBeingInteractedWith() == false)
                                    {
                                        // The coroutine runs on MessageManager, so it keeps
                                        // running even if this view is destroyed while consuming.
                                        MessageManager.Instance.StartCoroutine(ConsumeNotification());
                                    }
                                };
        }
    }
    
    private IEnumerator ConsumeNotification()
    {
        if (Data.MessageBusy == false)
        {
            // The button is disabled for the whole consume, which blocks repeated taps until it
            // finishes.
            SetAcceptButtonEnabled(false);

            if (Data.OnMessageConsume != null)
            {
                yield return MessageManager.Instance.StartCoroutine(Data.OnMessageConsume(Data));
            }
            else
            {
                MessageManager.Instance.ConsumeMessage(Data);
            }

            SetAcceptButtonEnabled(true);
        }
    }

    private void SetAcceptButtonEnabled(bool enabled)
    {
        if (m_acceptButtonUiItem != null && m_acceptButtonSprite != null)
        {
            m_acceptButtonSprite.color = enabled ? Color.white : m_buttonDisabledColour;
            m_acceptButtonUiItem.GetComponent<Collider>().enabled = enabled;
        }
    }
}
