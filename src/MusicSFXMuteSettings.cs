/*
 * Applies and changes music and sound-effect mute settings by posting the audio events set in the
 * inspector and storing each choice in the save data's settings model.
 */
using UnityEngine;
using System.Collections;
using ZalviZo;

public class MusicSFXMuteSettings : Singleton<MusicSFXMuteSettings>
{
    [SerializeField]
    private string m_muteSFXEvent;

    [SerializeField]
    private string m_unmuteSFXEvent;

    [SerializeField]
    private string m_muteMusicEvent;

    [SerializeField]
    private string m_unmuteMusicEvent;

    IEnumerator Start()
    {
        // Start waits for save data, then posts mute events only for muted channels; unmuted
        // channels get no event at startup.
        while (!SaveData.Instance.Initialised)
        {
            yield return null;
        }

        if (SaveData.Instance.SettingsModel.SFXMuted)
        {
            WingroveAudio.WingroveRoot.Instance.PostEvent(m_muteSFXEvent);
        }

        if (SaveData.Instance.SettingsModel.MusicMuted)
        {
            WingroveAudio.WingroveRoot.Instance.PostEvent(m_muteMusicEvent);
        }
    }

    /// <summary>
    /// music picks the channel, true for music and false for sound effects, and muted picks between
    /// the mute and unmute event.
    /// </summary>
    public void SetMuted(bool music, bool muted)
    {
        if (music)
        {
            SaveData.Instance.SettingsModel.MusicMuted = muted;
            if (muted)
            {
                WingroveAudio.WingroveRoot.Instance.PostEvent(m_muteMusicEvent);
            }
            else
            {
                WingroveAudio.WingroveRoot.Instance.PostEvent(m_unmuteMusicEvent);
            }
        }
        else
        {
            SaveData.Instance.SettingsModel.SFXMuted = muted;
            if (muted)
            {
                WingroveAudio.WingroveRoot.Instance.PostEvent(m_muteSFXEvent);
            }
            else
            {
                WingroveAudio.WingroveRoot.Instance.PostEvent(m_unmuteSFXEvent);
            }
        }
    }
}
