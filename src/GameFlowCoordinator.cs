using System.Collections;
using UnityEngine;
using ZalviZo;

/// <summary>
/// Owns the game's flow between the start screen, the map, the pre-game popup, the round and its results.
/// Lives in the Bootstrap scene and is kept across scene loads.
/// </summary>
public class GameFlowCoordinator : Singleton<GameFlowCoordinator>
{
	private bool m_initialLoadComplete;

	private IEnumerator Start()
	{
		DontDestroyOnLoad(gameObject);

		// The initial load is over once every object of the Bootstrap scene has started.
		yield return null;
		m_initialLoadComplete = true;
	}

	public bool IsInitialLoadComplete()
	{
		return m_initialLoadComplete;
	}
}
