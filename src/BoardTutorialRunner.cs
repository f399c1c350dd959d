/*
 * Runs a level's tutorial as a coroutine that walks the step array in order. A step either ends at
 * once or waits: for the continue button's click, for the taught swap to pass IsSwapAllowed, for a
 * HUD item's click, or for a timer. RunTutorial starts the run, and the running flag it sets also
 * gates swaps on the board through IsSwapAllowed. The highlight events let other components draw
 * masks and pointers. Finish clears them and unhooks the continue button, whether the run ends
 * normally or through QuitTutorial.
 */
using System;
using System.Collections;
using UnityEngine;
using ZalviZo;

/// <summary>
/// Plays a level's board tutorial once: the character's lines, the swaps the player is walked
/// through (only that swap is allowed meanwhile), HUD elements pointed at or to be pressed, and
/// pauses. A finished tutorial is saved as complete under the level's id.
/// </summary>
public class BoardTutorialRunner : Singleton<BoardTutorialRunner>
{
    public enum StepAction
    {
        ShowText,
        MakeSwap,
        PointAtElement,
        StopPointing,
        WaitForButtonPress,
        Wait,
    }

    /// <summary>
    /// Each step reads only the fields its action needs.
    /// </summary>
    [Serializable]
    public class TutorialStep
    {
        [SerializeField]
        public StepAction m_action;
        [SerializeField]
        public string[] m_textKeys;
        [SerializeField]
        public Vector3 m_characterLandscapePosition;
        [SerializeField]
        public Vector3 m_characterPortraitPosition;
        [SerializeField]
        public GameBoard.Offset m_swapFrom;
        [SerializeField]
        public GameBoard.Offset m_swapTo;
        [SerializeField]
        public GameObject m_maskPrefab;
        [SerializeField]
        public string m_uiElementTarget;
        [SerializeField]
        public float m_waitTime;
    }

    public event Action OnTutorialStart;
    public event Action<string> OnHighlightElementStart;
    public event Action OnHighlightElementComplete;
    /// <summary>
    /// Carries the step's mask prefab and the game object of the board space the swap starts from.
    /// </summary>
    public event Action<GameObject, GameObject> OnHighlightBoardStart;
    public event Action OnHighlightBoardComplete;
    public event Action OnTutorialComplete;

    [SerializeField]
    private GameBoard m_board;
    [SerializeField]
    private CharacterDisplayController m_tutorialCharacter;
    [SerializeField]
    private tk2dUIItem m_continueButton;

    /// <summary>
    /// Set on the coroutine's first frame and cleared only in Finish; while it is set,
    /// IsSwapAllowed refuses every swap but the one being taught.
    /// </summary>
    private bool m_isTutorialRunning;
    private bool m_continueClicked;
    private bool m_buttonPressed;
    /// <summary>
    /// The MakeSwap step being waited on; it is null during every other step, which blocks all
    /// swaps.
    /// </summary>
    private TutorialStep m_swapStep;
    private bool m_swapMade;

    public bool GetIsTutorialRunning()
    {
        return m_isTutorialRunning;
    }

    /// <summary>
    /// Starts the board's tutorial unless it has none or it was completed before.
    /// </summary>
    public void RunTutorial(BoardTemplate board)
    {
        // For example, a board whose GetId gives 12 is saved and checked under "Board_12".
        string id = GetTutorialId(board);
        // StartCoroutine runs DoTutorial up to its first yield straight away, so the running flag
        // is already set when this returns and a second call in the same frame is refused.
        if (m_isTutorialRunning || board.m_tutorialSteps == null || board.m_tutorialSteps.Length == 0 || Singleton<SaveData>.Instance.TutorialProgressModel.GetIsTutorialComplete(id))
        {
            return;
        }
        StartCoroutine(DoTutorial(board.m_tutorialSteps, id));
    }

    /// <summary>
    /// Ends a running tutorial early without saving it as complete.
    /// </summary>
    public void QuitTutorial()
    {
        if (m_isTutorialRunning)
        {
            // StopAllCoroutines halts DoTutorial wherever it is waiting, so it never reaches the
            // line that saves completion; Finish then does the cleanup.
            StopAllCoroutines();
            Finish();
        }
    }

    /// <summary>
    /// Outside a tutorial every swap is allowed; inside one only the swap being taught, either way
    /// round, and that swap completes its step.
    /// </summary>
    public bool IsSwapAllowed(int x1, int y1, int x2, int y2)
    {
        if (!m_isTutorialRunning)
        {
            return true;
        }
        if (m_swapStep == null)
        {
            return false;
        }

        GameBoard.Offset from = m_swapStep.m_swapFrom;
        GameBoard.Offset to = m_swapStep.m_swapTo;
        // Either order matches: with a taught swap from (2,3) to (2,4), both (2,3,2,4) and
        // (2,4,2,3) pass, and anything else fails.
        bool allowed = (from.m_x == x1 && from.m_y == y1 && to.m_x == x2 && to.m_y == y2) || (from.m_x == x2 && from.m_y == y2 && to.m_x == x1 && to.m_y == y1);
        if (allowed)
        {
            // Checking is also what completes the step: a true result releases DoTutorial's wait,
            // so a call made only to test a swap also ends the step.
            m_swapMade = true;
        }
        return allowed;
    }

    private IEnumerator DoTutorial(TutorialStep[] steps, string id)
    {
        m_isTutorialRunning = true;
        // Unhooked in Finish; clicks only matter while a ShowText line is waiting.
        m_continueButton.OnClick += HandleContinueClicked;
        if (OnTutorialStart != null)
        {
            OnTutorialStart();
        }

        foreach (TutorialStep step in steps)
        {
            switch (step.m_action)
            {
                case StepAction.ShowText:
                    // Each key is one line that waits for its own continue click; the flag is
                    // reset before waiting so a click on an earlier line doesn't skip this one.
                    // With no keys the step just clears the bubble.
                    foreach (string key in step.m_textKeys)
                    {
                        m_tutorialCharacter.ShowCharacter(true, step.m_characterLandscapePosition, step.m_characterPortraitPosition);
                        m_tutorialCharacter.SetText(Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(key), step.m_characterLandscapePosition, step.m_characterPortraitPosition);
                        m_continueClicked = false;
                        while (!m_continueClicked)
                        {
                            yield return null;
                        }
                    }
                    m_tutorialCharacter.ClearText();
                    m_tutorialCharacter.HideAllCharacters();
                    break;

                case StepAction.MakeSwap:
                    GameBoardSpace focus = m_board.Get(step.m_swapFrom.m_x, step.m_swapFrom.m_y);
                    // Publishing the step lets IsSwapAllowed accept this one swap; it is withdrawn
                    // as soon as the swap is made, so nothing else gets through while the move
                    // resolves.
                    m_swapStep = step;
                    m_swapMade = false;
                    // With no space at the from offset nothing is highlighted, but the step still
                    // waits for the swap.
                    if (OnHighlightBoardStart != null && focus != null)
                    {
                        OnHighlightBoardStart(step.m_maskPrefab, focus.gameObject);
                    }
                    while (!m_swapMade)
                    {
                        yield return null;
                    }
                    m_swapStep = null;
                    if (OnHighlightBoardComplete != null)
                    {
                        OnHighlightBoardComplete();
                    }
                    // The taught move plays out before the next step.
                    while (!m_board.IsInteractive())
                    {
                        yield return null;
                    }
                    break;

                case StepAction.PointAtElement:
                    // Only starts the highlight; it stays up through later steps until a
                    // StopPointing step or Finish.
                    if (OnHighlightElementStart != null)
                    {
                        OnHighlightElementStart(step.m_uiElementTarget);
                    }
                    break;

                case StepAction.StopPointing:
                    if (OnHighlightElementComplete != null)
                    {
                        OnHighlightElementComplete();
                    }
                    break;

                case StepAction.WaitForButtonPress:
                    HighlightableHudElement element = HighlightableUI.Instance != null ? HighlightableUI.Instance.GetElement(step.m_uiElementTarget) : null;
                    // A missing element skips the step rather than waiting for a press that
                    // cannot come.
                    if (element != null && element.GetUIItem() != null)
                    {
                        m_buttonPressed = false;
                        // HandleButtonPressed unhooks itself, so each press step adds one handler
                        // and removes it on the click.
                        element.GetUIItem().OnClickUIItem += HandleButtonPressed;
                        if (OnHighlightElementStart != null)
                        {
                            OnHighlightElementStart(step.m_uiElementTarget);
                        }
                        while (!m_buttonPressed)
                        {
                            yield return null;
                        }
                        if (OnHighlightElementComplete != null)
                        {
                            OnHighlightElementComplete();
                        }
                    }
                    break;

                case StepAction.Wait:
                    // WaitForSeconds counts scaled time, so a zero time scale holds the tutorial
                    // here.
                    yield return new WaitForSeconds(step.m_waitTime);
                    break;
            }
        }

        // Reached only when every step has run, so a quit tutorial is offered again next time.
        Singleton<SaveData>.Instance.TutorialProgressModel.MarkTutorialAsComplete(id);
        Finish();
    }

    /// <summary>
    /// Raises both completion events whatever the last step was, so listeners drop any highlight
    /// still showing, even after a quit midway.
    /// </summary>
    private void Finish()
    {
        m_continueButton.OnClick -= HandleContinueClicked;
        m_tutorialCharacter.ClearText();
        m_tutorialCharacter.HideAllCharacters();
        m_swapStep = null;
        m_isTutorialRunning = false;
        if (OnHighlightElementComplete != null)
        {
            OnHighlightElementComplete();
        }
        if (OnHighlightBoardComplete != null)
        {
            OnHighlightBoardComplete();
        }
        if (OnTutorialComplete != null)
        {
            OnTutorialComplete();
        }
    }

    private void HandleContinueClicked()
    {
        m_continueClicked = true;
    }

    private void HandleButtonPressed(tk2dUIItem uiItem)
    {
        uiItem.OnClickUIItem -= HandleButtonPressed;
        m_buttonPressed = true;
    }

    private static string GetTutorialId(BoardTemplate board)
    {
        return "Board_" + board.GetId();
    }
}
