/*
 * Registers one invite-friends message on start and again on every pause change. The MessageData
 * is created once and reused, and MessageManager skips the duplicate add but still raises its
 * refresh.
 */
using UnityEngine;
using ZalviZo;

public class InviteFaceboookFriendsMessageHandler : MonoBehaviour
{
	[SerializeField]
	private GameObject m_messagePrefab;
	
	[SerializeField, NamedText]
	private string m_appRequestTitle;
	
	[SerializeField, NamedText]
	private string m_appRequestMessage;

	private MessageData m_data;

	private void Start ()
	{
		Refresh();
	}

	private void Refresh ()
	{
		if (m_data == null)
		{
			m_data = new MessageData();
			m_data.MessagePrefab = m_messagePrefab;
		}

		MessageManager.Instance.RegisterMessage(m_data);
	}
	
	private void OnApplicationPause (bool paused)
	{
		Refresh();
	}
}
