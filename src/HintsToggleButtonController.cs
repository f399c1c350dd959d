/*
 * Sets a toggle from the saved hints setting, then writes each toggle change back to that setting.
 */
using UnityEngine;
using ZalviZo;

public class HintsToggleButtonController : MonoBehaviour
{
	[SerializeField]
	private tk2dUIToggleButton m_toggle;

	void Start()
	{
		m_toggle.IsOn = Singleton<SaveData>.Instance.SettingsModel.HintsOn;
		m_toggle.OnToggle += HandleToggle;
	}

	private void HandleToggle(tk2dUIToggleButton toggle)
	{
		Singleton<SaveData>.Instance.SettingsModel.HintsOn = toggle.IsOn;
	}
}
