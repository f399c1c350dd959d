/*
 * Runs board-clearing special effects as coroutines: lines, plus shapes, diamond-shaped areas, and
 * colour-wide "rainbow" sweeps that clear pieces, restripe them or turn them into bombs.
 * DoDestroyStyle is the entry point. Line and area styles clear spaces ring by ring outward from
 * the origin. Colour styles dim the board and hand off to DoRainbow, which builds one
 * ClearSpaceWithDelay coroutine per target space and steps them all together each frame, so bolts
 * fire in a staggered wave. A count of running calls backs IsRunning, and TearDown stops
 * everything and resets that count.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DamagePatterns : MonoBehaviour
{
    /// <summary>
    /// Read by ClearSpaceWithDelay: the stripe sweep picks the vertical or horizontal modification
    /// at random, and the bomb sweep applies the glowing one.
    /// </summary>
    [SerializeField]
    private PieceModificationReference m_verticalPieceModREF;
    [SerializeField]
    private PieceModificationReference m_horizontalPieceModREF;
    [SerializeField]
    private PieceModificationReference m_glowingPieceModREF;
    [SerializeField]
    private BoardDim m_boardDim;

    /// <summary>
    /// Incremented when DoDestroyStyle starts and decremented when it ends, so overlapping calls
    /// keep IsRunning true until the last one finishes.
    /// </summary>
    private int m_runningDestroys = 0;

    public enum DestroyStyle
    {
        PlusShape,
        HorizontalLine,
        VerticalLine,
        Area,
        AllOfColour,
        All,
        AllOfColourArea,
        MakeColourStripes
    }
    /// <summary>
    /// Selects what ClearSpaceWithDelay does to each targeted space: score and clear it
    /// (AllOfColour, All), add a random stripe modification (AllToStripe), or add the glowing
    /// modification (AllToBomb).
    /// </summary>
    enum RainbowFunc
    {
        AllOfColour,
        All,
        AllToStripe,
        AllToBomb
    }

    /// <summary>
    /// Callers should yield on this coroutine, because the running count only drops after every
    /// round and delay below has played out.
    /// </summary>
    public IEnumerator DoDestroyStyle(GameBoard board, DestroyStyle style,  int thickness, string audioEventString, GameBoardSpace origin, int scorePerDestroyed, float delay, GameBoardSpace comboIgnoreA, GameBoardSpace comboIgnoreB, GameObject effectSystemInstance)
    {
        BoardTemplate bTempl = SelectedLevel.Instance.Get().GetBoard();
        ++m_runningDestroys;
        // With no origin, the centre becomes (-1,-1), so line and area patterns are laid out from
        // just off the board's corner.
        int originX = origin == null ? -1 : origin.GetX();
        int originY = origin == null ? -1 : origin.GetY();

        if (audioEventString != null)
        {
            WingroveAudio.WingroveRoot.Instance.PostEvent(audioEventString);
        }

        switch (style)
        {
            case DestroyStyle.PlusShape:
            case DestroyStyle.HorizontalLine:
            case DestroyStyle.VerticalLine:
                // Each pass takes the spaces exactly rad steps along the axis on both sides,
                // widened by thickness across it. Example: HorizontalLine, thickness 1, origin
                // (3,4), rad 2 gives (5,3),(5,4),(5,5),(1,3),(1,4),(1,5). The loop runs to the
                // larger board dimension, so the sweep reaches the far edge wherever the origin
                // sits.
                for (int rad = 0; rad < Mathf.Max(bTempl.m_height, bTempl.m_width); ++rad)
                {
                    // The set merges duplicates: at rad 0 the +rad and -rad spaces coincide, and
                    // in PlusShape the two arms overlap at the centre, so no space is cleared
                    // twice in a round.
                    HashSet<GameBoardSpace> thisRound = new HashSet<GameBoardSpace>();
                    for (int wMove = -thickness; wMove <= thickness; ++wMove)
                    {
                        if (style == DestroyStyle.PlusShape || style == DestroyStyle.HorizontalLine)
                        {
                            thisRound.Add(board.Get(originX + rad, originY + wMove));
                            thisRound.Add(board.Get(originX - rad, originY + wMove));
                        }
                        if (style == DestroyStyle.PlusShape || style == DestroyStyle.VerticalLine)
                        {
                            thisRound.Add(board.Get(originX + wMove, originY + rad));
                            thisRound.Add(board.Get(originX + wMove, originY - rad));
                        }
                    }
                    // Tracks whether this ring hit any board space. Rings that fall entirely off
                    // the board skip the wait, so the sweep doesn't stall once it passes an edge.
                    bool anyFound = false;
                    foreach (GameBoardSpace gbs in thisRound)
                    {
                        if (gbs != null)
                        {
                            if (gbs.GetActivePiece() != null)
                            {
                                board.Score(gbs, scorePerDestroyed);
                            }
                            // Each clear is awaited before the next one starts, so spaces in a
                            // ring are cleared one after another, not all at once.
                            yield return StartCoroutine(board.ClearSpaceRegular(gbs, comboIgnoreA, comboIgnoreB, false));
                            anyFound = true;
                        }
                    }
                    if (anyFound)
                    {
                        yield return new WaitForSeconds(delay);
                    }
                }
                break;

            case DestroyStyle.Area:
                // Rings grow by Manhattan distance a inside a (2t+1)-square. For thickness 1: a=0
                // is the centre, a=1 the four orthogonal neighbours, a=2 the four corners, which
                // together make the full 3x3 square.
                for (int a = 0; a <= thickness * 2; ++a)
                {
                    HashSet<GameBoardSpace> thisRound = new HashSet<GameBoardSpace>();
                    for (int x = -thickness; x <= thickness; ++x)
                    {
                        for (int y = -thickness; y <= thickness; ++y)
                        {
                            // Only spaces exactly a steps out are taken, so each space gets
                            // ClearSpaceRegular in one round only.
                            if (Mathf.Abs(x) + Mathf.Abs(y) == a)
                            {
                                thisRound.Add(board.Get(originX + x, originY + y));
                            }
                        }
                    }
                    foreach (GameBoardSpace gbs in thisRound)
                    {
                        if (gbs != null)
                        {
                            if (gbs.GetActivePiece() != null)
                            {
                                board.Score(gbs, scorePerDestroyed);
                            }
                            yield return StartCoroutine(board.ClearSpaceRegular(gbs, comboIgnoreA, comboIgnoreB, false));
                        }
                    }
                    // Unlike the line styles, the delay is paid after every ring, even one that
                    // found no board spaces.
                    yield return new WaitForSeconds(delay);
                }
                break;

            case DestroyStyle.AllOfColour:
                {
                    // Each colour style dims the board here and undims it after the final delay,
                    // so the two calls stay paired on every path through the case.
                    m_boardDim.Dim();

                    PieceType match = null;
                    // The origin's own piece type is used only when it exists and is matchable.
                    // Otherwise the board's most common type is targeted, and that can be null.
                    if (origin == null || origin.GetActivePiece() == null || !origin.GetActivePiece().IsMatchable())
                    {
                        match = board.GetMostCommonType();
                    }
                    else
                    {
                        match = origin.GetActivePiece().GetPieceType();
                    }

                    if (match != null)
                    {
                        // Collects the four orthogonal neighbours of every matching space. The set
                        // dedups shared neighbours, and off-board null entries are skipped when
                        // damage is applied.
                        HashSet<GameBoardSpace> adjacents = new HashSet<GameBoardSpace>();
                        for (int x = 0; x < bTempl.m_width; ++x)
                        {
                            for (int y = 0; y < bTempl.m_height; ++y)
                            {
                                GameBoardSpace gbs = board.Get(x, y);
                                if (gbs != null)
                                {
                                    PieceType pt = gbs.GetPieceType();
                                    if (pt != null && pt.Matches(match))
                                    {
                                        adjacents.Add(board.Get(x - 1, y));
                                        adjacents.Add(board.Get(x + 1, y));
                                        adjacents.Add(board.Get(x, y - 1));
                                        adjacents.Add(board.Get(x, y + 1));
                                    }
                                }
                            }
                        }

                        foreach (GameBoardSpace adj in adjacents)
                        {
                            if (adj != null)
                            {
                                // Neighbours are damaged before the rainbow clears the matches,
                                // and the origin's piece is passed along as the damage source.
                                board.Damage(adj.GetX(), adj.GetY(), comboIgnoreA, comboIgnoreB, origin, origin == null ? null : origin.GetActivePiece());
                            }
                        }

                        FXStream fxStream = effectSystemInstance == null ? null : effectSystemInstance.GetComponent<FXStream>();
                        yield return StartCoroutine(DoRainbow(match, fxStream, bTempl, board, scorePerDestroyed, comboIgnoreA, comboIgnoreB, RainbowFunc.AllOfColour, origin));
                    }
                    else
                    {
                        // With nothing to target, only the effect stream is stopped. The delay and
                        // UnDim below still run.
                        FXStream fxStream = effectSystemInstance == null ? null : effectSystemInstance.GetComponent<FXStream>();
                        if (fxStream != null)
                        {
                            fxStream.StopEffect();
                        }
                    }
                }
                yield return new WaitForSeconds(delay);
                m_boardDim.UnDim();
                break;

            case DestroyStyle.AllOfColourArea:
                {
                    m_boardDim.Dim();

                    PieceType match = origin.GetActivePiece().GetPieceType();
                    {
                        FXStream fxStream = effectSystemInstance == null ? null : effectSystemInstance.GetComponent<FXStream>();
                        // Same sweep as AllOfColour, but matching pieces are turned into glowing
                        // bombs instead of being cleared, and there is no neighbour damage.
                        yield return StartCoroutine(DoRainbow(match, fxStream, bTempl, board, scorePerDestroyed, comboIgnoreA, comboIgnoreB, RainbowFunc.AllToBomb, origin));
                    }
                }
                yield return new WaitForSeconds(delay);
                m_boardDim.UnDim();
                break;

            case DestroyStyle.MakeColourStripes:
                {
                    m_boardDim.Dim();

                    PieceType match = origin.GetActivePiece().GetPieceType();
                    {
                        FXStream fxStream = effectSystemInstance == null ? null : effectSystemInstance.GetComponent<FXStream>();
                        // Matching pieces get a random vertical or horizontal stripe modification
                        // rather than being cleared.
                        yield return StartCoroutine(DoRainbow(match, fxStream, bTempl, board, scorePerDestroyed, comboIgnoreA, comboIgnoreB, RainbowFunc.AllToStripe, origin));
                    }
                }
                yield return new WaitForSeconds(delay);
                m_boardDim.UnDim();
                break;

            case DestroyStyle.All:
                {
                    m_boardDim.Dim();

                    FXStream fxStream = effectSystemInstance == null ? null : effectSystemInstance.GetComponent<FXStream>();
                    // The match is null because the All function targets every space that has a
                    // piece type, whatever its colour.
                    yield return StartCoroutine(DoRainbow(null, fxStream, bTempl, board, scorePerDestroyed, comboIgnoreA, comboIgnoreB, RainbowFunc.All, origin));
                }
                yield return new WaitForSeconds(delay);
                m_boardDim.UnDim();
                break;
        }
        // Runs only if the coroutine reaches its end. TearDown resets the count to cover
        // coroutines it stops part-way.
        --m_runningDestroys;
    }

    /// <summary>
    /// Waits delayI, fires a bolt at the space, waits delayF (the bolt's travel time), then applies
    /// the effect for the chosen function. Both waits count down by Time.deltaTime once per step,
    /// so they depend on being stepped once per frame, as DoRainbow does.
    /// </summary>
    private IEnumerator ClearSpaceWithDelay(float delayI, float delayF, GameBoardSpace gbs, GameBoardSpace comboIgnoreA, GameBoardSpace comboIgnoreB, GameBoard board, FXStream streamFX, RainbowFunc function, int scorePerDestroyed)
    {
        while (delayI > 0f)
        {
            delayI -= Time.deltaTime;
            yield return null;
        }

        if (streamFX != null)
        {
            // The bolt is tinted with the space's piece colour, or EffectColor.None when the space
            // has no piece type.
            streamFX.DoBoltTowards(gbs.transform, gbs.GetPieceType() != null ? gbs.GetPieceType().m_effectColor : BoardEffects.EffectColor.None);
        }

        while (delayF > 0f)
        {
            delayF -= Time.deltaTime;
            yield return null;
        }

        // Both clearing functions score unconditionally here, unlike the line styles, which score
        // only when an active piece is present.
        if (function == RainbowFunc.All || function == RainbowFunc.AllOfColour)
        {
            board.Score(gbs, scorePerDestroyed);
            yield return StartCoroutine(board.ClearSpaceRegular(gbs, comboIgnoreA, comboIgnoreB, false));
        }
        else if (function == RainbowFunc.AllToStripe)
        {
            ActivePiece pm = gbs.GetActivePiece();
            if (pm != null)
            {
                // Range(0,10) yields 0 to 9, so values 5 to 9 (half the cases) pick vertical, and
                // 0 to 4 pick horizontal.
                pm.SetModification(UnityEngine.Random.Range(0, 10) >= 5 ? m_verticalPieceModREF.Get() : m_horizontalPieceModREF.Get());
            }
        }
        else if (function == RainbowFunc.AllToBomb)
        {
            ActivePiece pm = gbs.GetActivePiece();
            if (pm != null)
            {
                pm.SetModification(m_glowingPieceModREF.Get());
            }
        }
    }

    public void TearDown()
    {
        // Stopping coroutines skips the decrement at the end of DoDestroyStyle, so the count is
        // forced back to zero here to keep IsRunning from staying true.
        StopAllCoroutines();
        m_runningDestroys = 0;
        m_boardDim.TearDown();
    }

    /// <summary>
    /// Scans the board column by column (x outer, y inner), queues one delayed clear per target,
    /// and runs them in parallel until all finish. For AllOfColour it then clears the combo
    /// partner.
    /// </summary>
    private IEnumerator DoRainbow(PieceType match, FXStream stream, BoardTemplate boardTemplate, GameBoard board, int scorePerDestroyed, GameBoardSpace comboIgnoreA, GameBoardSpace comboIgnoreB, RainbowFunc function, GameBoardSpace origin)
    {
        List<IEnumerator> runningCoroutines = new List<IEnumerator>(64);
        // Without an effect stream, there is no bolt travel time, so each action follows its start
        // delay immediately.
        float inBetweenDelay = stream == null ? 0f : stream.GetBoltTime();
        float incDelay = 0f;
        for (int x = 0; x < boardTemplate.m_width; ++x)
        {
            for (int y = 0; y < boardTemplate.m_height; ++y)
            {
                GameBoardSpace gbs = board.Get(x, y);
                if (gbs != null)
                {
                    PieceType pt = gbs.GetPieceType();
                    // Under All, any space with a piece type qualifies. Otherwise the type must
                    // match the chosen one, and with a null match nothing qualifies unless Matches
                    // accepts null.
                    if (pt != null && function == RainbowFunc.All || (pt != null && pt.Matches(match)))
                    {
                        runningCoroutines.Add(ClearSpaceWithDelay(incDelay, inBetweenDelay, gbs, comboIgnoreA, comboIgnoreB, board, stream, function, scorePerDestroyed));
                        // Staggers start times by 0.05 seconds in scan order. Example: the third
                        // target waits 0.10 seconds before its bolt, then the bolt time before its
                        // action.
                        incDelay += 0.05f;
                    }
                }
            }
        }

        bool foundAny = true;
        while (foundAny)
        {
            foundAny = false;

            // The coroutines are stepped by hand once per frame instead of started, so all of them
            // advance together. The loop ends on the first frame where every MoveNext returns
            // false.
            foreach (IEnumerator co in runningCoroutines)
            {
                if (co != null)
                {
                    foundAny |= co.MoveNext();
                }
            }
            yield return null;
        }

        if (stream != null)
        {
            stream.StopEffect();
        }

        // After the sweep, the combo partner is cleared: comboIgnoreA when it exists and is not
        // the origin, otherwise comboIgnoreB when present.
        if (function == RainbowFunc.AllOfColour)
        {
            if (comboIgnoreA != null && origin != comboIgnoreA)
            {
                yield return StartCoroutine(board.ClearSpaceRegular(comboIgnoreA, comboIgnoreA, comboIgnoreB, false));
            }
            else if (comboIgnoreB != null)
            {
                yield return StartCoroutine(board.ClearSpaceRegular(comboIgnoreB, comboIgnoreA, comboIgnoreB, false));
            }
        }
    }

    /// <summary>
    /// True while any DoDestroyStyle call is still in progress.
    /// </summary>
    public bool IsRunning()
    {
        return m_runningDestroys > 0;
    }


}
