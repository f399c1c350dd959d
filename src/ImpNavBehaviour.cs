/*
 * Wraps the NavMeshAgent that carries an imp. SetUp places the agent on the navmesh near its spawn
 * area, WalkTo gives it a path, and StopWalking and FaceFront halt it.
 */
using UnityEngine;

public class ImpNavBehaviour : MonoBehaviour 
{
	[SerializeField] private NavMeshAgent m_agent;

	public void SetUp(ImpSpawnArea isa)
	{
		m_agent.Warp(isa.transform.position);
		var attempt = 1;
		
		// Makes up to three tries, with search radii of 10, 20 and 30. If all of them miss, the
		// agent stays at the area's centre.
		while(true)
		{
			var samplePosition = isa.transform.position + new Vector3(Random.Range(-1f, 1), 0, Random.Range(-1f, 1))*isa.GetMaxRadius();
			NavMeshHit hit;
			NavMesh.SamplePosition(samplePosition, out hit, attempt*10, 65535);
			if (hit.hit)
			{
				m_agent.Warp(hit.position);
				break;
			}	

			attempt++;
			if (attempt == 4)
			{
				break;
			}
		}

		FaceFront();
	}

	public void FaceFront()
	{
		m_agent.Stop();
		m_agent.updateRotation = false;
		// Turns the agent to face negative z, with rotation updates switched off so it holds this
		// facing.
		m_agent.transform.rotation = Quaternion.LookRotation(-Vector3.forward, Vector3.up);
	}

	public void StopWalking()
	{
		m_agent.Stop();
	}

	public bool WalkTo(Vector3 position)
	{
		if (m_agent.enabled)
		{
			m_agent.Resume();
			m_agent.updateRotation = true;

			var path = new NavMeshPath();
			if (m_agent.CalculatePath(position, path))
			{
				m_agent.SetPath(path);
				return true;
			}
			return false;
		}

		return false;
	}

	public bool IsAtDestination()
	{
		// Anything closer than 1 unit counts as arrived.
		return (m_agent.remainingDistance < 1);
	}
}
