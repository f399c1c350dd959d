using System.Collections.Generic;
using UnityEngine;

public class FrequencyEvaluatorGameEventIncrementation : MonoBehaviour
{
	// Sends the frequency action keys configured for each GameEventType to the frequency evaluator
	// whenever that GameEvent is fired.
	
	private void Start() 
	{
		// Never unsubscribed, so the handler stays attached to the GameEvents singleton.
		ZalviZo.Singleton<GameEvents>.Instance.OnGameEvent += HandleGameEvent;
	}

	private void HandleGameEvent(GameEventType eventType)
	{
		// Every map entry is scanned and each match is sent, so all keys listed for the event type
		// are completed in order.
		foreach (KeyValuePair<GameEventType, List<string>> pair in Configuration.Current.GameEventFrequencyKeyMap)
		{
			if (pair.Key == eventType)
			{
				foreach (string eventKey in pair.Value)
				{
					// evaluate the event completion
					ZalviZo.Singleton<ZalviZo.FrequencyEvaluator>.Instance.CompleteAction(eventKey);
				}
			}
		}
	}
}
