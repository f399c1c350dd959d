/*
 * Gives the display controller the received life gifts, capped at the player's maximum lives. It
 * refreshes on start and on each LifeGiftingManager OnRefresh, and detaches that handler on
 * destroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZalviZo;

public class ConsumeLivesMessageHelper : MonoBehaviour
{
	[SerializeField] 
	private MultipleAppRequestDisplayController m_appRequestDisplayController;
    
	private void Start ()
	{
		LifeGiftingManager.Instance.OnRefresh += Refresh;
		Refresh();
	}

	private void OnDestroy ()
	{
		if(LifeGiftingManager.Instance != null)
		{
			LifeGiftingManager.Instance.OnRefresh -= Refresh;
		}
	}

	private void Refresh()
	{
		var lifeRequestList = new List<FacebookAppRequest>();
		// For example, 7 gifts received with a maximum of 5 lives passes the first 5, and 0
		// received passes an empty list.
		var numberToTake = Mathf.Min(LifeGiftingManager.Instance.LivesReceived.Count,
		                             SaveData.Instance.StatusModel.GetMaxLives());
		
		for (var i = 0; i < numberToTake; i++)
		{
			lifeRequestList.Add(LifeGiftingManager.Instance.LivesReceived[i]);
		}
		
		m_appRequestDisplayController.Refresh(lifeRequestList);
	}
}
