/*
 * Represents all received life requests as a single message. On each LifeRequestManager refresh,
 * it registers the message when requests exist and none is registered. It consumes the message
 * once the list is empty, and otherwise re-assigns the shown callback. Consuming the message sends
 * lives to the requesters and holds it busy until sending ends.
 */
using System.Collections;
using UnityEngine;
using ZalviZo;

public class LifeRequestsReceivedMessageHandler : MonoBehaviour
{
	[SerializeField] 
	private GameObject m_lifeRequestsReceivedMessagePrefab;
	
	private MessageData m_lifeRequestsReceivedMessageData;

	private void Start ()
	{
		LifeRequestManager.Instance.OnRefresh += RefreshLifeRequestsReceived;
	}

	private void OnDestroy ()
	{
		if (LifeRequestManager.Instance != null)
		{
			LifeRequestManager.Instance.OnRefresh -= RefreshLifeRequestsReceived;
		}
	}

	private void RefreshLifeRequestsReceived()
	{
		if (m_lifeRequestsReceivedMessageData == null && LifeRequestManager.Instance.LifeRequestsReceived.Count > 0)
		{
			m_lifeRequestsReceivedMessageData = new MessageData();
			m_lifeRequestsReceivedMessageData.MessagePrefab = m_lifeRequestsReceivedMessagePrefab;
			m_lifeRequestsReceivedMessageData.OnMessageConsume = GiftAllRequestedLives;
			// The list is read when the message is shown, so the display reflects the requests
			// current at that moment.
			m_lifeRequestsReceivedMessageData.OnMessageShown = (message) => {
				var controller = message.GetComponent<MultipleAppRequestDisplayController>();
				controller.Refresh(LifeRequestManager.Instance.LifeRequestsReceived);
			};

			MessageManager.Instance.RegisterMessage(m_lifeRequestsReceivedMessageData);
		}
		else if (m_lifeRequestsReceivedMessageData != null)
		{
			if (LifeRequestManager.Instance.LifeRequestsReceived.Count == 0)
			{
				MessageManager.Instance.ConsumeMessage(m_lifeRequestsReceivedMessageData);
				m_lifeRequestsReceivedMessageData = null;
			}
			else
			{
				m_lifeRequestsReceivedMessageData.OnMessageShown = (message) => {
					var controller = message.GetComponent<MultipleAppRequestDisplayController>();
					controller.Refresh(LifeRequestManager.Instance.LifeRequestsReceived);
				};
			}
		}
	}

	private IEnumerator GiftAllRequestedLives (MessageData data)
	{
		// Only this handler's own message is acted on; any other MessageData is ignored.
		if (m_lifeRequestsReceivedMessageData != null && m_lifeRequestsReceivedMessageData == data)
		{
			m_lifeRequestsReceivedMessageData.MessageBusy = true;
			
			yield return StartCoroutine(LifeRequestManager.Instance.SendLives());
			// A refresh during sending can consume the message and null the field, so busy is
			// cleared only if the message still exists.
			if (m_lifeRequestsReceivedMessageData != null)
			{
				m_lifeRequestsReceivedMessageData.MessageBusy = false;
			}
		}
	}
}
