/*
 * Runs scripted menu tutorials as a coroutine. ShowTutorial checks save data, marks the tutorial
 * complete and starts DoTutorial, which steps through the tutorial's actions in order and waits on
 * button presses, continue clicks, timers or popups as each action requires. Events announce the
 * tutorial start, each highlighted element and completion, so listeners such as
 * TutorialUILockController can lock and unlock input. The running flag, the current tutorial and
 * the two click flags are state shared between the coroutine and the click handlers. QuitTutorial,
 * also called whenever a round begins or exits, stops the coroutine and hides the pointer and
 * character.
 */
using UnityEngine;
using System.Collections;
using ZalviZo;
using System;
using System.Collections.Generic;

public class MenuTutorialRunner : Singleton<MenuTutorialRunner>
{
    public event System.Action OnTutorialStart;
    public event System.Action<string> OnHighlightElementStart;
    public event System.Action OnHighlightElementComplete;
    public event System.Action OnTutorialComplete;

    [SerializeField] CharacterDisplayController m_tutorialCharacter = null;
    [SerializeField] FingerPointer m_uiFingerPointer = null;
    [SerializeField] tk2dUIItem m_continueButton = null;
    /// <summary>
    /// Every controller in this array is locked or unlocked together by the ForceLockUI and
    /// ForceUnlockUI actions.
    /// </summary>
    [SerializeField] TutorialUILockController[] m_lockController = null;
    /// <summary>
    /// DoTutorial switches this hierarchy on and QuitTutorial switches it off.
    /// </summary>
    [SerializeField] GameObject m_tutorialsEnabledHierarchy = null;

    /// <summary>
    /// Found on the first tutorial and then cached; it is locked so the background cannot scroll
    /// and is unlocked when the action loop ends.
    /// </summary>
    MapScroller m_mapScroller = null;

    MenuTutorial m_currentMenuTutorial = null;
    /// <summary>
    /// Set by HandleButtonPressed and polled each frame by the WaitForButtonPress action.
    /// </summary>
    bool m_hasButtonBeenPressed = false;
    /// <summary>
    /// Set by OnContinueClicked and polled by ShowTutorialText between lines.
    /// </summary>
    bool m_continueClicked = false;

    /// <summary>
    /// True from the start of DoTutorial until it finishes or QuitTutorial runs; QuitTutorial does
    /// nothing while it is false.
    /// </summary>
    private bool m_isTutorialRunning = false;

    private void Awake()
    {
        // Keeps the runner alive across scene loads, so its round subscriptions and event
        // listeners persist.
        DontDestroyOnLoad(this);
    }

    private void Start()
    {
        // A round beginning or exiting cancels any running tutorial.
        GameFlowCoordinator.Instance.OnRoundBegin += HandleRoundBegin;
        GameFlowCoordinator.Instance.OnRoundExit += HandleRoundExit;
    }


    private void HandleRoundExit()
    {
        QuitTutorial();
    }

    private void HandleRoundBegin()
    {
        QuitTutorial();
    }


    public void QuitTutorial()
    {
        // StopAllCoroutines also stops reward coroutines started by GiveReward, since those run on
        // this component too.
        if (m_isTutorialRunning)
        {
            StopAllCoroutines();
            if (OnHighlightElementComplete != null)
            {
                // Raised before OnTutorialComplete so listeners can relock a highlighted element
                // before unlocking everything.
                OnHighlightElementComplete();
            }
            m_uiFingerPointer.gameObject.SetActive(false);
            // Undoes the continue-button subscription made in DoTutorial.
            m_continueButton.OnClick -= OnContinueClicked;
            m_tutorialCharacter.ClearText();
            m_tutorialCharacter.HideAllCharacters();
            if (OnTutorialComplete != null)
            {
                OnTutorialComplete();
            }
            m_isTutorialRunning = false;
            m_currentMenuTutorial = null;
            m_tutorialsEnabledHierarchy.SetActive(false);
        }
    }


    /// <summary>
    /// Silently ignores a null tutorial, a null id or one already marked complete in save data;
    /// a tutorial that starts is marked complete, so it shows once.
    /// </summary>
    public void ShowTutorial(MenuTutorial mt)
    {
        if (mt != null && mt.GetId() != null && !SaveData.Instance.TutorialProgressModel.GetIsTutorialComplete(mt.GetId()))
        {
            m_currentMenuTutorial = mt;
            // Marking happens before the coroutine runs, so a tutorial cut short by QuitTutorial
            // is still treated as shown.
            SaveData.Instance.TutorialProgressModel.MarkTutorialAsComplete(mt.GetId());
            StartCoroutine(DoTutorial());
        }
    }


    /// <summary>
    /// Sets up the tutorial, then runs its actions one at a time; any action that yields holds the
    /// sequence until its condition is met, and cleanup follows the loop.
    /// </summary>
    IEnumerator DoTutorial()
    {
        // Find the MapScroller if it exists, and lock it so that we can't use the background to scroll.
        if (m_mapScroller == null)
        {
            m_mapScroller = (MapScroller)FindObjectOfType(typeof(MapScroller));
        }
        if (m_mapScroller != null)
        {
            m_mapScroller.Lock();
        }
        m_tutorialsEnabledHierarchy.SetActive(true);
        m_isTutorialRunning = true;

        // Stops popups being dismissed while the tutorial drives the UI; restored to true after
        // the action loop.
        UIPopupManager.Instance.CanDismissPopup(false);
        m_continueButton.OnClick += OnContinueClicked;
        m_uiFingerPointer.gameObject.SetActive(false);
        if (OnTutorialStart != null)
        {
            OnTutorialStart();
        }

        // Delays the first action by 0.1 seconds of scaled time plus one further frame.
        yield return new WaitForSeconds(0.1f);
        yield return null;


        // Set by BailIfNamedPermanentPurchased and checked at the top of each iteration, so the
        // remaining actions are skipped but the cleanup after the loop still runs.
        bool shouldExitEarly = false;

        foreach (MenuTutorial.MenuAction action in m_currentMenuTutorial.GetMenuActions())
        {
            if (shouldExitEarly)
            {
                break;
            }
            switch (action.m_action)
            {
                case MenuTutorial.MenuTutorialActions.WaitForButtonPress:
                {

                    // Reset before subscribing, so a press from an earlier action cannot satisfy
                    // this wait.
                    m_hasButtonBeenPressed = false;
                    // If the highlight registry, the target element or its UI item is missing, the
                    // action is skipped without waiting.
                    if (HighlightableUI.Instance != null)
                    {
                        HighlightableHudElement element = HighlightableUI.Instance.GetElement(action.m_uiElementTarget);
                        if (element != null && element.GetUIItem() != null)
                        {
                            m_uiFingerPointer.gameObject.SetActive(true);
                            // HandleButtonPressed unsubscribes itself, so each wait consumes
                            // exactly one click.
                            element.GetUIItem().OnClickUIItem += HandleButtonPressed;
                            m_uiFingerPointer.HighlightButtonToPress(action.m_uiElementTarget);
                            if (OnHighlightElementStart != null)
                            {
                                OnHighlightElementStart(action.m_uiElementTarget);
                            }
       
                            while (!m_hasButtonBeenPressed)
                            {
                                yield return null;
                            }
                            if(OnHighlightElementComplete != null)
                            {
                                OnHighlightElementComplete();
                            }
                        
                            m_uiFingerPointer.gameObject.SetActive(false);
                        }
                    }
                }
                break;
                case MenuTutorial.MenuTutorialActions.ShowTutorialText:
    
                    // index marks the last line. The loop waits for a click after every line
                    // except the last, and after the last one too when m_useContinueButton is set;
                    // ShowCharacter gets that same condition. Example: three keys without the
                    // continue button wait after lines one and two only, and line three stays on
                    // screen as the next action starts.
                    int index = 0;
                    foreach (string line in action.m_textKeys)
                    {
                        m_tutorialCharacter.ShowCharacter(action.m_useContinueButton || index < action.m_textKeys.Length - 1, action.m_characterLandscapePosition, action.m_characterPortraitPosition);
                        m_tutorialCharacter.SetText(LanguageProvider.Instance.GetNamedTextImmediate(line),action.m_characterLandscapePosition, action.m_characterPortraitPosition);
                        if (action.m_useContinueButton || index < action.m_textKeys.Length - 1)
                        {
                            m_continueClicked = false;
                            while (!m_continueClicked)
                            {
                                yield return null;
                            }
                        }
                        index++;
                    }
                    // Only a text action that waited on its last line hides the character;
                    // otherwise the final line stays visible into the next action.
                    if (action.m_useContinueButton)
                    {
                    
                        m_tutorialCharacter.HideAllCharacters();
                    }
       
                    break;
                case MenuTutorial.MenuTutorialActions.HideCharacter:
                    m_tutorialCharacter.HideAllCharacters();
                    break;
                case MenuTutorial.MenuTutorialActions.Wait:
                    yield return new WaitForSeconds(action.m_waitTime);
                    break;
                case MenuTutorial.MenuTutorialActions.GiveReward:
                    // Started as a separate coroutine, so the sequence goes on without waiting for
                    // the reward to finish.
                    StartCoroutine(action.m_rewardToGive.AwardReward());
                    break;
                case MenuTutorial.MenuTutorialActions.PointAtElement:
                    // Raises the highlight event only; the finger pointer is not moved and no
                    // press is awaited.
                    if (HighlightableUI.Instance != null && OnHighlightElementStart != null)
                    {
                        OnHighlightElementStart(action.m_uiElementTarget);
                    }
                    break;
                case MenuTutorial.MenuTutorialActions.StopPointing:
                    if (OnHighlightElementComplete != null)
                    {
                        OnHighlightElementComplete();
                    }
                    m_uiFingerPointer.gameObject.SetActive(false);
                    break;
                case MenuTutorial.MenuTutorialActions.BailIfNamedPermanentPurchased:
                    if (SaveData.Instance.BoostModel.GetHasPurchasedPermanentUpgrade(action.m_permanentToCheckFor))
                    {
                        shouldExitEarly = true;
                    }
                    break;
                case MenuTutorial.MenuTutorialActions.ShowShopScreen:
                    UIPopupManager.Instance.DismissCurrentPopup();
                    UIScreenManager.Instance.ShowScreen("ShopScreen");
                    break;
                case MenuTutorial.MenuTutorialActions.ReturnToPreGamePopup:
                    UIScreenManager.Instance.ShowScreen("MapScreen");
                    GameFlowCoordinator.Instance.ReShowPreGamePopup();
                    break;
                case MenuTutorial.MenuTutorialActions.WaitForNoPopup:
                    // Polls once per frame until no popup is showing.
                    while (UIPopupManager.Instance.IsCurrentlyShowingPopup)
                    {
                        yield return null;
                    }
                    break;
                case MenuTutorial.MenuTutorialActions.DismissCurrentPopup:
                    UIPopupManager.Instance.DismissCurrentPopup();
                    break;
                case MenuTutorial.MenuTutorialActions.ForceLockUI:
                    // Wait an extra frame to let other animations complete.
                    yield return null;
                    // Each controller disables every collider beneath it, so m_lockController must
                    // be assigned for these actions.
                    foreach (var lct in m_lockController)
                    {
                        lct.LockAll();
                    }
                    // Continue one more frame to allow the shop panel to fly down before we show the next event.
                    yield return null;
                    break;
                case MenuTutorial.MenuTutorialActions.ForceUnlockUI:
                    // Wait an extra frame to let other animations complete.
                    yield return null;
                    foreach (var lct in m_lockController)
                    {
                        lct.UnlockAll();
                    }
                    // Continue one more frame to allow the shop panel to fly down before we show the next event.
                    yield return null;
                    break;
                case MenuTutorial.MenuTutorialActions.ScrollShopToPackId:
                    ShopScreen.Instance.ScrollToItem(action.m_packId);
                    break;
            }
        }

        // Cleanup for a sequence that ran to the end or stopped early through the bail action.
        UIPopupManager.Instance.CanDismissPopup(true);
        m_continueButton.OnClick -= OnContinueClicked;
        m_tutorialCharacter.HideAllCharacters();
        if (OnTutorialComplete != null)
        {
            OnTutorialComplete();
        }
        
        m_currentMenuTutorial = null;
        m_isTutorialRunning = false;
        if (m_mapScroller != null)
        {
            m_mapScroller.Unlock();
        }
        yield break;
    }

    /// <summary>
    /// Subscribed for each WaitForButtonPress action; it removes itself before setting the flag, so
    /// later clicks on the same item are ignored.
    /// </summary>
    void HandleButtonPressed(tk2dUIItem uiItem)
    {
        uiItem.OnClickUIItem -= HandleButtonPressed;
        m_hasButtonBeenPressed = true;
    }

    /// <summary>
    /// Only sets the flag that ShowTutorialText polls; subscribed to the continue button while a
    /// tutorial runs.
    /// </summary>
    public void OnContinueClicked()
    {
        m_continueClicked = true;
    }

    private void OnDestroy()
    {
        // The coordinator may already be destroyed at teardown, hence the check before
        // unsubscribing.
        if (GameFlowCoordinator.Instance != null)
        {
            GameFlowCoordinator.Instance.OnRoundBegin -= HandleRoundBegin;
            GameFlowCoordinator.Instance.OnRoundExit -= HandleRoundExit;
        }
    }

    public bool GetIsTutorialRunning()
    {
        return m_isTutorialRunning;
    }
}
