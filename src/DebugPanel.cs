/*
 * Draws an immediate-mode debug menu, scaled up through the GUI matrix, with a close button, three
 * tab buttons and a scroll view. The scroll view's contents come from the display callbacks the
 * mediator returns for the current tab. Only the selected tab and the scroll offset are kept here.
 */
using System.Collections.Generic;
using UnityEngine;
using ZalviZo;

public class DebugPanel : MonoBehaviour
{
	public enum DebugPanelTabs
	{
		Settings,
		Progress,
		Purchases
	}

	/// <summary>
	/// Starts as Settings, the first enum value.
	/// </summary>
	DebugPanelTabs m_currentTab;
	Vector2 m_scrollPosition = Vector2.zero;

	/// <summary>
	/// Passed to the matrix helper, so the fixed 350x500 area below is laid out in coordinates that
	/// this factor scales up.
	/// </summary>
	private float m_defaultAmountToScaleAllElements = 1.8f;

	private void OnGUI()
	{
		// backup old gui data
		Matrix4x4 oldMatix = GUI.matrix;

		// scale up all the GUI components
		GUI.matrix = GUIUtils.GetGUIMatrixForScreenSize(m_defaultAmountToScaleAllElements);

		GUILayout.BeginArea(new Rect(30, 50, 350, 500));
		
		GUILayout.BeginVertical("box");
		{
			// close button row
			GUILayout.BeginHorizontal();
			{
				GUILayout.FlexibleSpace();
				if (GUILayout.Button("CLOSE"))
				{
					DebugPanelMediator.Instance.HideDebugPanel();
				}
			}
			GUILayout.EndHorizontal();

			// debug label row
			GUILayout.BeginHorizontal();
			{
				GUILayout.FlexibleSpace();
				GUILayout.Label("DEBUG MENU");
				GUILayout.FlexibleSpace();
			}
			GUILayout.EndHorizontal();

			GUILayout.Space(5);

			// tabs row
			GUILayout.BeginHorizontal();
			{
				GUILayout.FlexibleSpace();
				// The selected tab's button is disabled and tinted green, so it reads as selected
				// and clicking it again does nothing; the buttons run Settings, Purchases,
				// Progress, which differs from the enum order.
				GUI.enabled = (m_currentTab != DebugPanelTabs.Settings);
				GUI.color = m_currentTab == DebugPanelTabs.Settings ? Color.green : Color.white;
				if (GUILayout.Button("SETTINGS"))
				{
					m_currentTab = DebugPanelTabs.Settings;
				}
			
				GUILayout.FlexibleSpace();
				GUI.enabled = (m_currentTab != DebugPanelTabs.Purchases);
				GUI.color = m_currentTab == DebugPanelTabs.Purchases ? Color.green : Color.white;
				if (GUILayout.Button("PURCHASES"))
				{
					m_currentTab = DebugPanelTabs.Purchases;
				}
			
				GUILayout.FlexibleSpace();
				GUI.enabled = (m_currentTab != DebugPanelTabs.Progress);
				GUI.color = m_currentTab == DebugPanelTabs.Progress ? Color.green : Color.white;
				if (GUILayout.Button("PROGRESS"))
				{
					m_currentTab = DebugPanelTabs.Progress;
				}
				// Reset after the row so the callbacks below draw with normal enabled state and
				// colour.
				GUI.enabled = true;
				GUI.color = Color.white;
 			}
			GUILayout.EndHorizontal();
			GUILayout.Space(5);

			// BeginScrollView returns the updated offset, so it must be stored back each call or
			// the scroll position would reset every frame.
			m_scrollPosition = GUILayout.BeginScrollView(m_scrollPosition);
			IEnumerable<System.Action> displayCallbacks = DebugPanelMediator.Instance.GetDisplayCallbacks(m_currentTab);
			foreach (System.Action displayCallback in displayCallbacks)
			{
				// Each callback draws its own GUILayout controls inside the scroll view, with a
				// 15-pixel gap after each one.
				displayCallback();
				GUILayout.Space(15);
			}
			GUILayout.EndScrollView();
		}
		GUILayout.EndVertical();
		GUILayout.EndArea();

		// revert back to the old matrix
		GUI.matrix = oldMatix;
	}
}
