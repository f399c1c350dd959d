using System;
using System.Collections.Generic;
using UnityEngine;
using ZalviZo;

/// <summary>
/// Keeps ready-made, inactive copies of prefabs (board pieces, effects) so they are reused
/// instead of created and destroyed each time. Idle copies wait under this object. Every pool is
/// emptied when a new scene loads, and PoolsWereCleared then tells the users to pool again.
/// </summary>
public class PoolManager : Singleton<PoolManager>
{
	/// <summary>
	/// Raised after the pools have been emptied.
	/// </summary>
	public event Action PoolsWereCleared;

	// Idle copies by the prefab they were made from.
	private Dictionary<GameObject, Stack<GameObject>> m_idleByPrefab = new Dictionary<GameObject, Stack<GameObject>>();

	// The prefab of every copy this manager made, idle or in use.
	private Dictionary<GameObject, GameObject> m_prefabOfInstance = new Dictionary<GameObject, GameObject>();

	/// <summary>
	/// Makes idle copies of the prefab until at least count of them are idle.
	/// </summary>
	public void PoolPrefab(GameObject prefab, int count)
	{
		if (prefab == null)
		{
			return;
		}

		Stack<GameObject> idle = GetIdleStack(prefab);
		DropDestroyed(idle);
		while (idle.Count < count)
		{
			GameObject instance = CreateInstance(prefab);
			Park(instance);
			idle.Push(instance);
		}
	}

	/// <summary>
	/// An active copy of the prefab, taken from the pool or made when none is idle. It comes
	/// without a parent; the caller places it.
	/// </summary>
	public GameObject GetFromPool(GameObject prefab)
	{
		Stack<GameObject> idle = GetIdleStack(prefab);
		DropDestroyed(idle);

		GameObject instance = idle.Count > 0 ? idle.Pop() : CreateInstance(prefab);
		instance.transform.parent = null;
		instance.SetActive(true);
		return instance;
	}

	/// <summary>
	/// Deactivates a copy and keeps it for reuse. An object this manager did not make is destroyed.
	/// </summary>
	public void ReturnToPool(GameObject instance)
	{
		if (instance == null)
		{
			return;
		}

		GameObject prefab;
		if (!m_prefabOfInstance.TryGetValue(instance, out prefab))
		{
			Destroy(instance);
			return;
		}

		Stack<GameObject> idle = GetIdleStack(prefab);
		if (!idle.Contains(instance))
		{
			Park(instance);
			idle.Push(instance);
		}
	}

	private void OnLevelWasLoaded(int level)
	{
		ClearPools();
	}

	private void ClearPools()
	{
		foreach (Stack<GameObject> idle in m_idleByPrefab.Values)
		{
			foreach (GameObject instance in idle)
			{
				if (instance != null)
				{
					Destroy(instance);
				}
			}
		}
		m_idleByPrefab.Clear();
		m_prefabOfInstance.Clear();

		if (PoolsWereCleared != null)
		{
			// Users left behind in the unloaded scene have been destroyed; only live ones refill.
			foreach (Delegate listener in PoolsWereCleared.GetInvocationList())
			{
				UnityEngine.Object owner = listener.Target as UnityEngine.Object;
				if (listener.Target is UnityEngine.Object && owner == null)
				{
					PoolsWereCleared -= (Action)listener;
				}
				else
				{
					((Action)listener)();
				}
			}
		}
	}

	private Stack<GameObject> GetIdleStack(GameObject prefab)
	{
		Stack<GameObject> idle;
		if (!m_idleByPrefab.TryGetValue(prefab, out idle))
		{
			idle = new Stack<GameObject>();
			m_idleByPrefab[prefab] = idle;
		}
		return idle;
	}

	private GameObject CreateInstance(GameObject prefab)
	{
		GameObject instance = (GameObject)Instantiate(prefab);
		m_prefabOfInstance[instance] = prefab;
		return instance;
	}

	private void Park(GameObject instance)
	{
		instance.SetActive(false);
		instance.transform.parent = transform;
	}

	/// <summary>
	/// Idle copies can be destroyed with the object they were under; those are forgotten.
	/// </summary>
	private void DropDestroyed(Stack<GameObject> idle)
	{
		if (idle.Count == 0)
		{
			return;
		}

		List<GameObject> alive = new List<GameObject>(idle.Count);
		foreach (GameObject instance in idle)
		{
			if (instance != null)
			{
				alive.Add(instance);
			}
			else
			{
				m_prefabOfInstance.Remove(instance);
			}
		}

		if (alive.Count != idle.Count)
		{
			idle.Clear();
			for (int i = alive.Count - 1; i >= 0; --i)
			{
				idle.Push(alive[i]);
			}
		}
	}
}
