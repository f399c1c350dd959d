/*
 * Keeps a toggle button in step with one mute setting: on means not muted, and m_music picks music
 * or sound effects.
 */
using UnityEngine;

public class MusicToggleButtonController : MonoBehaviour
{
    [SerializeField]
    private tk2dUIToggleButton m_toggle;

    [SerializeField]
    private bool m_music;

    void Start()
    {
        if (m_music)
        {
            m_toggle.IsOn = !SaveData.Instance.SettingsModel.MusicMuted;
        }
        else
        {
            m_toggle.IsOn = !SaveData.Instance.SettingsModel.SFXMuted;
        }

        // Subscribed after the initial state is set, so any toggle event raised by that assignment
        // does not reach HandleToggle.
        m_toggle.OnToggle += HandleToggle;
    }

    void HandleToggle(tk2dUIToggleButton toggle)
    {
        MusicSFXMuteSettings.Instance.SetMuted(m_music, !toggle.IsOn);
    }
}
