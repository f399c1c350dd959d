/*
 * Broadcasts a game event type to OnGameEvent subscribers, doing nothing when none exist.
 */
using UnityEngine;

public class GameEvents : ZalviZo.Singleton<GameEvents>
{
	public event System.Action<GameEventType> OnGameEvent;

	public void SendEvent(GameEventType eventType)
	{
		if (OnGameEvent != null)
		{
			OnGameEvent(eventType);
		}
	}
}
