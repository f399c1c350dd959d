/*
 * On click, posts two background-music stop events and then switches the UI to the start screen.
 */
using ZalviZo;
using UnityEngine;
using WingroveAudio;

public class ReturnToMainMenu : MonoBehaviour
{
    [SerializeField]
	private tk2dUIItem m_uiItem = null;

    private void Start()
    {
        m_uiItem.OnClick += this.OnClick;
    }

    private void OnClick()
    {
		WingroveRoot.Instance.PostEvent("MAP_BGM_STOP");

		WingroveRoot.Instance.PostEvent("EVENT_MAP_BGM_STOP");

		UIScreenManager.Instance.ShowScreen("StartScreen");
    }
}
