/*
 * Implements a hammer boost. Activation stops hints, shows a localized prompt outside tutorials
 * and puts the controller into first-space selection. The first selected space whose piece is
 * neither invincible nor semi-invincible starts RemovePiece. RemovePiece plays the effect and
 * sound, clears the space, completes the boost and saves that its recharge was used. It then runs
 * the board's drop and cascade loop until no matches remain and only then hands control back.
 * Cancel and TearDown hide the prompt and return selection to normal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using ZalviZo;

public class RemovePieceBoost : InGameBoost
{
    [SerializeField]
    private GameBoard m_board;
    [SerializeField]
    private SearchTools m_searchTools;
    [SerializeField]
    private GameObject m_messageHierarchy;
    [SerializeField]
    private tk2dTextMesh m_messageText;
    [SerializeField]
    private string m_messageId;
    /// <summary>
    /// Filled asynchronously by the LanguageProvider callback from Start; until that runs it is
    /// null.
    /// </summary>
    private string m_message;

    /// <summary>
    /// Allows only one removal per activation; Activate resets it.
    /// </summary>
    private bool m_hasSelectedAPiece;

	[SerializeField]
	float m_hammerAnimDelay = 1.2f;

	/// <summary>
	/// Reused buffer that EvaluateLinesFast refills on each cascade pass.
	/// </summary>
	private List<List<GameBoardSpace>> m_reusableIslandList = new List<List<GameBoardSpace>>();

    private void Start()
    {
        LanguageProvider.Instance.GetNamedText(m_messageId, HandleMessageTextReceived);
    }

    private void HandleMessageTextReceived(string messageText)
    {
        m_message = messageText;
    }

    public override void Activate()
    {
        m_hasSelectedAPiece = false;

        m_board.StopHints();

        if (m_messageHierarchy != null && !BoardTutorialRunner.Instance.GetIsTutorialRunning())
        {
            m_messageHierarchy.CustomActivate(true);
        }
        if (m_messageText != null && !BoardTutorialRunner.Instance.GetIsTutorialRunning())
        {
            m_messageText.text = m_message;
        }

        InGameBoostController.Instance.SetSpaceSelectionState(InGameBoostController.SpaceSelectionStates.SelectingFirstSpace);
    }

    public override void HandleSpaceSelected(GameBoardSpace selectedSpace)
    {
        if (selectedSpace != null && selectedSpace.GetActivePiece() != null)
        {
            bool canBeRemoved = !selectedSpace.GetActivePiece().GetPieceType().IsInvincible() && !selectedSpace.GetActivePiece().GetPieceType().IsSemiInvincible();
            if (canBeRemoved && !m_hasSelectedAPiece)
            {
                m_hasSelectedAPiece = true;
                StartCoroutine(RemovePiece(selectedSpace));
            }
        }
    }

    private IEnumerator RemovePiece(GameBoardSpace selectedSpace)
    {
        InGameBoostController.Instance.SetSpaceSelectionState(InGameBoostController.SpaceSelectionStates.FirstSpaceSelected);

        // Records whether this use consumed a recharge, before the flag is cleared further down.
        SessionData.Instance.GetCurrentLevelSessionData().AddBoostUsed(BoostType.RemovePiece, SaveData.Instance.BoostModel.RemovePieceBoostWasRecharged);

        //activate the hammer animation on the player
        BoardEffects.Instance.DoEffect(BoardEffects.EffectType.UseHammerBoost, selectedSpace.transform);
        // Input stays off for the whole sequence and is restored after the cascades settle.
        m_board.SetInteractive(false);

        if (m_messageText != null)
        {
            m_messageText.text = string.Empty;
            m_messageHierarchy.CustomActivate(false);
        }

        //play the sfx
        float sfxPause = 0.3f;
        // The sound plays 0.3 s in, and the second wait makes up the rest of the hammer delay:
        // with 1.2, the waits are 0.3 then 0.9.
        yield return new WaitForSeconds(sfxPause);
        WingroveAudio.WingroveRoot.Instance.PostEvent("HAMMER");

        yield return new WaitForSeconds(m_hammerAnimDelay - sfxPause);

        //hurt the space
        m_board.ClearSpace(selectedSpace);

        // The boost is completed before the board settles, so the controller clears it without a
        // refund.
        InGameBoostController.Instance.SetSpaceSelectionState(InGameBoostController.SpaceSelectionStates.NotSelectingSpace);
        InGameBoostController.Instance.BoostComplete();

        SaveData.Instance.BoostModel.RemovePieceBoostWasRecharged = false;
        SaveData.Instance.SaveModels();

        // Lets the board settle, drop pieces into the cleared space, then settle again before
        // looking for matches.
        yield return StartCoroutine(m_board.WaitForFinished());

        yield return StartCoroutine(m_board.DoPostDrop(new GameBoard.PostDropResult()));

        yield return StartCoroutine(m_board.WaitForFinished());

        // Each pass searches for matches. With none, the board runs its processes and the loop
        // exits; otherwise the islands are cleared with cascade index 0, 1, 2 and so on, and the
        // board settles again.
        int cascades = 0;
        while (true)
        {
            //check for matches on the board
            m_searchTools.EvaluateLinesFast(ref m_reusableIslandList);

            if (m_reusableIslandList.Count == 0)
            {
				yield return StartCoroutine(m_board.DoProcesses());
                break;
            }
            //match was made
            else
            {
				yield return StartCoroutine(m_board.ClearIslandsDoProcesses(m_reusableIslandList, -1, -1, -1, -1, cascades));
                cascades++;

                //wait for everything to settle
                yield return StartCoroutine(m_board.WaitForFinished());
            }
        }

        // After the cascades, interaction returns, then post-move handling, the panic shuffle, the
        // round-lost check and hints, in that order.
        m_board.SetInteractive(true);

        //start the rerolling, post moves and panics.
        m_board.OnPostMove();
        m_board.DoPanicShuffle();

        m_board.CheckIfRoundLost();

        m_board.ShowHints();
    }

    /// <summary>
    /// Stops any running removal sequence before cancelling.
    /// </summary>
    public override void TearDown()
    {
        StopAllCoroutines();
        Cancel();
    }

    /// <summary>
    /// Clears the prompt, returns the controller to NotSelectingSpace and resumes hints that
    /// Activate stopped.
    /// </summary>
    public override void Cancel()
    {
        if (m_messageText != null)
        {
            m_messageText.text = string.Empty;
            m_messageHierarchy.CustomActivate(false);
        }

        InGameBoostController.Instance.SetSpaceSelectionState(InGameBoostController.SpaceSelectionStates.NotSelectingSpace);

        m_board.ShowHints();
	}
}
