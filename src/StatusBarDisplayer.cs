using System;
using UnityEngine;
using System.Collections;
using ZalviZo;

public class StatusBarDisplayer : Singleton<StatusBarDisplayer>
{
	[Flags]
	public enum ShowType
	{	
		Gems = 1 << 0,
		Beans = 1 << 1,
		Lives = 1 << 2,
		GemsGetButton = 1 << 3,
		LivesGetButton = 1 << 4,
		BackgroundFader = 1 << 5
	}

	[SerializeField]
	private GameObject[] m_objectsToShow;
	
	/// <summary>
	/// Per-section count of outstanding Show requests; a section stays visible while its count is
	/// above zero.
	/// </summary>
	private int[] m_showing;

	// not a great solution, but stops any odd stuff where it's being active and inactive as things get hidden/not hidden
	// then, e.g., you can't buy another life because you don't have enough gems.
	// Or, it can be quite jarring to have the gems suddenly disappear because a popup wasn't closed
	private bool[] m_showingState;

	private void Awake()
	{
		m_showing = new int[m_objectsToShow.Length];
		m_showingState = new bool[m_objectsToShow.Length];
	}

	public void Show(ShowType sections)
	{
		for (int i = 0; i < m_objectsToShow.Length; ++i)
		{
			// Bit i of ShowType maps to m_objectsToShow[i], so the array order must match the
			// enum, e.g. index 2 is Lives.
			if (((ShowType)(1 << i) & sections) != 0)
			{
				++m_showing[i];
			}
		}
		
		StartCoroutine(WaitAndDoAction());
	}
	
	public void Hide(ShowType sections)
	{
		for (int i = 0; i < m_objectsToShow.Length; ++i)
		{
			if (((ShowType)(1 << i) & sections) != 0)
			{
				--m_showing[i];
				// Extra Hide calls clamp at zero instead of going negative.
				if (m_showing[i] < 0)
				{
					m_showing[i] = 0;
				}
			}
		}
		
		StartCoroutine(WaitAndDoAction());
	}
	
	private IEnumerator WaitAndDoAction()
	{			
		// Visibility is applied two frames later from the counts at that moment, so a quick Hide
		// then Show cancels out without toggling.
		yield return null;
		yield return null;
		
		for (int i = 0; i < m_objectsToShow.Length; ++i)
		{
			if (m_showing[i] == 0)
			{
				// Toggles only on a change of state, so stacked coroutines do nothing extra.
				if (m_showingState[i])
				{
					m_showingState[i] = false;
					m_objectsToShow[i].CustomActivate(false);
				}
			}
			else
			{
				if (!m_showingState[i])
				{
					m_showingState[i] = true;
					m_objectsToShow[i].CustomActivate(true);
				}
			}
		}
	}
}
