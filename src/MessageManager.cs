using System;
using System.Collections.Generic;
using ZalviZo;

/// <summary>
/// Holds the inbox queue; handlers add and remove their own MessageData and listeners are told on
/// each change.
/// </summary>
public class MessageManager : Singleton<MessageManager>
{ 
	public Action OnMessageRefresh;

	private List<MessageData> m_messageData = new List<MessageData>();

	/// <summary>
	/// Returns the live list itself, so callers see later changes and can change it too.
	/// </summary>
	public List<MessageData> GetPendingMessages()
	{
		return m_messageData;
	}

	/// <summary>
	/// Gets the number of messages registered.
	/// </summary>
	public int NumberOfMessagesPending ()
	{
		return m_messageData.Count;
	}

	// Called by each message manager when they want their message to appear.
	public void RegisterMessage(MessageData data)
	{
		// A duplicate is not added again, but listeners are still notified.
		if(!m_messageData.Contains(data))
		{
			m_messageData.Add(data);			
		}
		if(OnMessageRefresh != null)
		{
			OnMessageRefresh();
		}
	}

	// Called by something that processes the message once it's been shown
	public void ConsumeMessage(MessageData data)
	{
		// Listeners are notified only when something was actually removed.
		if(m_messageData.Contains(data))
		{
			m_messageData.Remove(data);		
			if(OnMessageRefresh != null)
			{
				OnMessageRefresh();
			}
		}
	}
}
