using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZalviZo;

/// <summary>
/// The inbox popup's list: one view from each pending message's prefab, lowest list priority
/// first, kept in step with MessageManager while the popup is open. A view is set up once, after
/// it is placed in the list; a consumed message's view goes.
/// </summary>
public class MessageListPopulator : MonoBehaviour
{
    [SerializeField]
    private Transform m_contentPosition;
    [SerializeField]
    private LayoutController m_layout;
    [SerializeField]
    private tk2dUIScrollableArea m_scrollableArea;

    private readonly Dictionary<MessageData, Message> m_views = new Dictionary<MessageData, Message>();

    private void Start()
    {
        MessageManager.Instance.OnMessageRefresh += Refresh;
        Refresh();
    }

    private void OnDestroy()
    {
        if (MessageManager.Instance != null)
        {
            MessageManager.Instance.OnMessageRefresh -= Refresh;
        }
    }

    private void Refresh()
    {
        List<MessageData> pending = MessageManager.Instance.GetPendingMessages();
        foreach (MessageData gone in m_views.Keys.Where(data => !pending.Contains(data)).ToList())
        {
            DestroyImmediate(m_views[gone].gameObject);
            m_views.Remove(gone);
        }

        List<MessageData> added = new List<MessageData>();
        foreach (MessageData data in pending)
        {
            if (data.MessagePrefab != null && !m_views.ContainsKey(data))
            {
                m_views.Add(data, SpawningHelpers.InstantiateUnderWithIdentityTransforms(data.MessagePrefab, m_contentPosition).GetComponent<Message>());
                added.Add(data);
            }
        }

        // OrderBy keeps the inbox order among views of the same priority.
        List<Message> ordered = pending.Where(m_views.ContainsKey).Select(data => m_views[data]).OrderBy(view => view.Priority).ToList();
        for (int i = 0; i < ordered.Count; i++)
        {
            ordered[i].transform.SetSiblingIndex(i);
        }
        m_layout.RepositionChildren();
        m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();

        foreach (MessageData data in added)
        {
            m_views[data].Setup(data, m_scrollableArea);
        }
    }
}
