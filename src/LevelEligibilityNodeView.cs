/*
 * Each frame, checks whether the current area's level set passes the lock condition and shows the
 * pass or fail hierarchy to match. A click while the check fails opens the configured popup with
 * that condition.
 */
using ZalviZo;
using UnityEngine;

public class LevelEligibilityNodeView : MonoBehaviour 
{
	[SerializeField] private tk2dUIItem m_clickItem;
	[SerializeField] private GameObject m_popupToShow;
	[SerializeField] private GameObject m_hierarchyWhenPasses;
	[SerializeField] private GameObject m_hierarchyWhenFails;

	private MapTemplateLockCondition m_lockCondition;

	private void Start()
	{
		m_clickItem.OnClick += HandleOnClick;
	}

	public void SetUp(MapTemplateLockCondition lockCondition)
	{
		m_lockCondition = lockCondition;
	}

	private void Update()
	{
		// Until SetUp provides a condition, both hierarchies keep whatever state they had.
		if (m_lockCondition != null)
		{
			var passes = m_lockCondition.Passes(SessionData.Instance.GetCurrentAreaSessionData().GetCurrentLevelSet());
			if(m_hierarchyWhenFails != null) { m_hierarchyWhenFails.SetActive(!passes); }
			if(m_hierarchyWhenPasses != null) { m_hierarchyWhenPasses.SetActive(passes); }
		}
	}

	public void HandleOnClick()
	{
		// Relies on SetUp having run, since the condition is used here without a null check.
		var passes = m_lockCondition.Passes(SessionData.Instance.GetCurrentAreaSessionData().GetCurrentLevelSet());
		
		if (!passes)
		{
			var data = new FriendGateDisplayPopup.FriendGateDisplayData()
			{
				m_lockCondition = m_lockCondition,
			};
			UIPopupManager.Instance.DisplayPopup(m_popupToShow, data);
		}
	}
}
