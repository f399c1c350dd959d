/*
 * Checks every frame, once save data is ready. It registers an ask-for-lives message when the
 * player has zero lives and can request more. It consumes the message once lives are above zero or
 * requesting is no longer allowed. Consuming it runs the life request coroutine while holding the
 * message busy.
 */
using System.Collections;
using UnityEngine;
using ZalviZo;

public class RequestLivesMessageHandler : MonoBehaviour
{
	[SerializeField]
	private GameObject m_askForLivesMessagePrefab;
	
	private MessageData m_askForLivesMessageData;
	
	private void Update ()
	{
		if (SaveData.Instance.Initialised)
		{
			if (m_askForLivesMessageData == null && SaveData.Instance.StatusModel.GetLives() == 0 && LifeRequestManager.Instance.CanRequestLives())
			{
				m_askForLivesMessageData = new MessageData();
				m_askForLivesMessageData.MessagePrefab = m_askForLivesMessagePrefab;
				m_askForLivesMessageData.OnMessageConsume = AskForLives;

				MessageManager.Instance.RegisterMessage(m_askForLivesMessageData);
			}
			else if (m_askForLivesMessageData != null)
			{
				if (SaveData.Instance.StatusModel.GetLives() > 0 || !LifeRequestManager.Instance.CanRequestLives())
				{
					MessageManager.Instance.ConsumeMessage(m_askForLivesMessageData);
					m_askForLivesMessageData = null;
				}
			}
		}
	}

	private IEnumerator AskForLives (MessageData data)
	{
		// Only this handler's own message is acted on.
		if (m_askForLivesMessageData != null && m_askForLivesMessageData == data)
		{
			m_askForLivesMessageData.MessageBusy = true;
			
			yield return StartCoroutine(LifeRequestManager.Instance.RequestLives());
			// Update may consume the message and clear the field while the request runs, hence the
			// check.
			if (m_askForLivesMessageData != null)
			{
				m_askForLivesMessageData.MessageBusy = false;
			}
		}
	}
}
