/*
 * Runs the start screen. Each enable hides the start buttons, waits until app configuration and
 * save data are initialised, then shows the buttons and hooks up the start button. A click hides
 * the buttons and queues the daily reward popup if one is available; otherwise it tries the
 * start-screen-close popup rule. It then waits until no popup is showing, starts the map music for
 * the current area and asks the game flow to show the map.
 */
using UnityEngine;
using System.Collections;
using ZalviZo;



public class StartScreen : MonoBehaviour
{
    [SerializeField]
    private tk2dUIItem m_startButton;

    [SerializeField]
    private GameObject[] m_startButtonsToShow;

    [SerializeField]
    private GameObject m_dailyRewardPopup;

    private bool m_inviteFriendsPopupEnabledInConfig;
	
	private void OnEnable()
	{
        foreach (var go in m_startButtonsToShow)
        {
            go.SetActive(false);
        }

        StartCoroutine(SetUpCoroutine());
	}

    private IEnumerator SetUpCoroutine()
    {
        while (!AppConfiguration.Instance.Initialised)
        {
            yield return null;
        }
        
        while (!SaveData.Instance.Initialised)
        {
            yield return null;
        }

        foreach (var go in m_startButtonsToShow)
        {
            go.CustomActivate(true);
        }

        // The handler is added only once setup has finished, and OnDisable removes it, so each
        // enable adds it a single time.
        m_startButton.OnClick += OnStartClick;
    }

    private void HandleIsInviteFriendsEnabledInConfig(bool enabledInConfig)
    {
        m_inviteFriendsPopupEnabledInConfig = enabledInConfig;
    }

    private void OnStartClick()
    {
        StartCoroutine(TryShowDailyRewardOrFacebookPopup());
    }

    private IEnumerator TryShowDailyRewardOrFacebookPopup()
    {
        foreach (var go in m_startButtonsToShow)
        {
            go.CustomActivate(false);
        }

        if (DailyRewardManager.Instance.GetIsDailyRewardAvailable())
        {
            UIPopupManager.Instance.AddPopupToFrontOfQueue(m_dailyRewardPopup);
        }
        else
        {
            // When the popup rule shows a popup, the start screen prompt action is recorded with
            // the date-time evaluator.
            var isShowingFacebookPopup = PopupRuleDisplayController.Instance.TryShowPopup(GameEventType.OnStartScreenClose);
            if(isShowingFacebookPopup)
            {
                DateTimeActionPerformedEvaluator.Instance.PerformAction("START_SCREEN_PROMPT");
            }
        }

        // Waits for every popup to close, including the daily reward, before leaving the screen.
        while (UIPopupManager.Instance.IsCurrentlyShowingPopup)
        {
            yield return null;
        }

        CloseScreen();
    }

    private void CloseScreen()
    {
        // Event areas post a different background music event from ordinary areas.
        if (SessionData.Instance.GetCurrentAreaSessionData().GetIsEventArea())
        {
            WingroveAudio.WingroveRoot.Instance.PostEvent("EVENT_MAP_BGM_INITIAL_LOAD");
            
        }
        else
        {
            WingroveAudio.WingroveRoot.Instance.PostEvent("MAP_BGM_INITIAL_LOAD");
        }

        GameFlowCoordinator.Instance.TryShowMapScreen();
    }
    
    private void OnDisable()
    {
        m_startButton.OnClick -= OnStartClick;
    }
}
