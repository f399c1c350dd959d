/*
 * Runs the end-of-level bonus as a coroutine. It takes the level's move limit minus the moves
 * already taken and turns each remaining move into a random special on a random eligible piece,
 * charging a turn and scoring a bonus for each. It then clears every special on the board, lets
 * pieces drop and resolves match cascades until no lines remain. Passes repeat while moves remain
 * or specials survive the cascades. Board input is off for the whole run, and m_isRunning reports
 * progress to callers.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Parse;

public class LastHurrah : MonoBehaviour
{
    [SerializeField]
    private GameBoard m_board;

    [SerializeField]
    private SearchTools m_searchTools;

    [SerializeField]
    private PieceModificationReference[] m_modifications;

    [SerializeField]
    private BoardEffects.EffectType[] m_effectTypes;

    [SerializeField]
    private float m_startDelay = 1.5f;

    [SerializeField]
    private float m_midDelay = 2.0f;

    [SerializeField]
    private float m_endDelay = 1.5f;

    [SerializeField]
    private float m_betweenModificationsDelay = 0.5f;

    /// <summary>
    /// Caps how many specials are placed in one pass of the outer loop; moves left over carry into
    /// later passes.
    /// </summary>
    [SerializeField]
    private int m_maxAtOnce = 0;

    [SerializeField]
    private GameObject m_showHierarchy;

    [SerializeField]
    private ScoreCalculator m_scoringSystem;

    private bool m_isRunning = false;

    /// <summary>
    /// Set at the start of each run and cleared after the first detonation wait, so m_midDelay is
    /// used once and later passes wait 0.2 seconds.
    /// </summary>
    private bool m_firstSet;

    /// <summary>
    /// Reused buffer that EvaluateLinesFast fills with the current line islands; an empty result
    /// ends a cascade loop.
    /// </summary>
    private List<List<GameBoardSpace>> m_reusableIslandList = new List<List<GameBoardSpace>>();

    public IEnumerator DoLastHurrah()
    {
        m_isRunning = true;
        m_firstSet = true;

        int moves = ZalviZo.Singleton<SelectedLevel>.Instance.Get().GetBoard().m_ruleData.GetNumberOfMoves();
        int taken = ZalviZo.Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetMoveCount();
        // Example: a limit of 20 with 14 moves taken leaves 6 moves to convert into specials.
        int numMoves = moves - taken;

        WingroveAudio.WingroveRoot.Instance.PostEvent("POTIONPOP");

        // Input stays off until the last step, so the player cannot move pieces while specials are
        // placed and detonated.
        m_board.SetInteractive(false);
        m_showHierarchy.SetActive(true);

        yield return new WaitForSeconds(m_startDelay);

        // The raised time scale shortens every scaled WaitForSeconds in the main loop. It is set
        // back to 1.0 before the final settle.
        Time.timeScale = 1.2f;
        bool keepRunning = true;

        while (keepRunning)
        {
            GameBoardSpace[,] spaces = m_board.GetSpaces();

            //Create more numerous modifications
            if (numMoves > 0)
            {
                List<GameBoardSpace> potentials = new List<GameBoardSpace>(64);

                foreach (GameBoardSpace gbs in spaces)
                {
                    // Only plain, matchable, destructible pieces with no special and no behaviour
                    // modification can receive a special.
                    if (gbs.IsFilled() && gbs.GetActivePiece().GetBehaviourModification() == null && gbs.GetActivePiece().GetModification() == null && gbs.GetActivePiece().IsMatchable() && !gbs.GetPieceType().IsSemiInvincible() && !gbs.GetPieceType().IsInvincible())
                    {
                        potentials.Add(gbs);
                    }
                }

                int doneThisTime = 0;
                // Stops when the pass cap is reached, when candidates run out or when moves run
                // out. Removing each pick from potentials means no space is chosen twice in a
                // pass.
                while (potentials.Count > 0 && doneThisTime < m_maxAtOnce && numMoves > 0)
                {
                    int selectedIndex = UnityEngine.Random.Range(0, potentials.Count);
                    GameBoardSpace selected = potentials[selectedIndex];
                    potentials.RemoveAt(selectedIndex);

                    // The same index selects both the modification and its effect, so
                    // m_effectTypes must be at least as long as m_modifications.
                    int modIndex = UnityEngine.Random.Range(0, m_modifications.Length);
                    if (selected.GetActivePiece() != null)
                    {
                        selected.GetActivePiece().SetModification(m_modifications[modIndex].Get());
                        ZalviZo.Singleton<BoardEffects>.Instance.DoEffect(m_effectTypes[modIndex], selected.transform, selected.GetActivePiece().GetPieceType().m_effectColor);
                        // Each placed special uses a turn in the session data, which is how the
                        // remaining moves are spent.
                        ZalviZo.Singleton<SessionData>.Instance.GetCurrentLevelSessionData().UseTurn();
                        m_scoringSystem.ScorePoints(selected.gameObject, ScoringData.ScoreType.LastHurrahMoveBonus, selected.GetPieceType() == null ? BoardEffects.EffectColor.None : selected.GetPieceType().m_effectColor);
                        WingroveAudio.WingroveRoot.Instance.PostEvent("SPECIAL_CREATE");

                        yield return new WaitForSeconds(m_betweenModificationsDelay);
                        doneThisTime++;
                        numMoves--;
                    }
                }
            }
            else
            {
                // With no moves left this pass only detonates. The check after the cascades can
                // still keep the loop going.
                keepRunning = false;
            }

            // Go through and destroy current specials
            List<GameBoardSpace> toDestroy = new List<GameBoardSpace>(64);

            foreach (GameBoardSpace gbs in spaces)
            {
                if (gbs.GetActivePiece() != null && gbs.GetPieceModification() != null)
                {
                    toDestroy.Add(gbs);
                }
            }

            if (m_firstSet)
            {
                m_firstSet = false;
                yield return new WaitForSeconds(m_midDelay);
            }
            else
            {
                yield return new WaitForSeconds(0.2f);
            }

            foreach (GameBoardSpace gbs in toDestroy)
            {
                // An earlier clear in this pass may already have emptied a listed space; those
                // spaces are skipped.
                if (gbs.IsFilled())
                {
                    yield return new WaitForSeconds(0.2f);
                    m_board.ClearSpace(gbs);
                }
            }
            // Waiting, dropping, then waiting again lets pieces settle before lines are evaluated.
            yield return StartCoroutine(m_board.WaitForFinished());
            yield return StartCoroutine(m_board.DoPostDrop(new GameBoard.PostDropResult()));
            yield return StartCoroutine(m_board.WaitForFinished());

            // Passed to ClearIslandsDoProcesses so each repeated clear in this pass gets a rising
            // cascade index, starting at 0.
            int cascades = 0;
            while (true)
            {
                m_searchTools.EvaluateLinesFast(ref m_reusableIslandList);

                if (m_reusableIslandList.Count == 0)
                {
                    break;
                }

                yield return StartCoroutine(m_board.ClearIslandsDoProcesses(m_reusableIslandList, -1, -1, -1, -1, cascades));
                cascades++;
                yield return StartCoroutine(m_board.WaitForFinished());
            }

            // If any special is still on the board after the cascades, another pass runs to
            // detonate it, even with no moves left.
            foreach (GameBoardSpace gbs in spaces)
            {
                if (gbs.GetActivePiece() != null && gbs.GetPieceModification() != null)
                {
                    keepRunning = true;
                    break;
                }
            }

            m_board.ClearBoostTags();
        }

        Time.timeScale = 1.0f;

        // Final settle at normal speed. Each clear here is passed cascade index 0 and boost tags
        // are reset after it.
        while (true)
        {
            m_searchTools.EvaluateLinesFast(ref m_reusableIslandList);

            if (m_reusableIslandList.Count == 0)
            {
                break;
            }

            yield return StartCoroutine(m_board.ClearIslandsDoProcesses(m_reusableIslandList, -1, -1, -1, -1, 0));
            yield return StartCoroutine(m_board.WaitForFinished());
            m_board.ClearBoostTags();
        }

        yield return new WaitForSeconds(m_endDelay);

        m_showHierarchy.SetActive(false);

        m_board.SetInteractive(true);
        m_isRunning = false;
    }

    /// <summary>
    /// Mirrors m_isRunning, which is true from the start of DoLastHurrah until its last step.
    /// </summary>
    public bool IsLastHurrahRunning()
    {
        return m_isRunning;
    }
}
