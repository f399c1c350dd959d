/*
 * Posts a configured Wingrove audio event when a sibling tk2d toggle button turns on or off, with
 * each direction enabled by its own flag.
 */
using UnityEngine;

namespace WingroveAudio
{
	[AddComponentMenu("WingroveAudio/Event Triggers/tk2D Toggle Events Trigger")]
	public class tk2dAudioToggleEvents : MonoBehaviour {
		public bool m_fireEventOnToggleOn;
		public string m_toggleOnEvent;
		
		public bool m_fireEventOnToggleOff;
		public string m_toggleOffEvent;
		
		private void Awake()
		{
			tk2dUIToggleButton toggle = GetComponent<tk2dUIToggleButton>();
			
			if (toggle != null)
			{
				// Without a toggle button on this object, no events are ever posted.
				toggle.OnToggle += HandleToggle;
			}
		}
		
		private void HandleToggle (tk2dUIToggleButton toggle)
		{
			// Toggles that happen while no WingroveRoot instance exists are ignored.
			if (WingroveRoot.Instance != null)
			{
				if (toggle.IsOn)
				{
					if(m_fireEventOnToggleOn)
					{
						WingroveRoot.Instance.PostEvent(m_toggleOnEvent);
					}
				}
				else
				{
					if (m_fireEventOnToggleOff)
					{
						WingroveRoot.Instance.PostEvent(m_toggleOffEvent);
					}
				}
			}
		}
	}
}
