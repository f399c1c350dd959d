/*
 * Keeps the display controller showing received life requests. It refreshes on start and on each
 * LifeRequestManager OnRefresh, and detaches that handler on destroy.
 */
using UnityEngine;
using ZalviZo;

public class GiveLivesMessageHelper : MonoBehaviour
{
	[SerializeField] 
	private MultipleAppRequestDisplayController m_appRequestDisplayController;
	
	private void Start ()
	{
		LifeRequestManager.Instance.OnRefresh += Refresh;
		Refresh();
	}
	
	private void OnDestroy ()
	{
		if(LifeRequestManager.Instance != null)
		{
			LifeRequestManager.Instance.OnRefresh -= Refresh;
		}
	}

	private void Refresh()
	{
		m_appRequestDisplayController.Refresh(LifeRequestManager.Instance.LifeRequestsReceived);
	}
}
