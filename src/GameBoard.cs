using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZalviZo;

/// <summary>
/// The play field. It builds the spaces and starting pieces from the selected level's
/// BoardTemplate, turns player swaps into moves, clears matched islands and special pieces, drops
/// and refills, runs the after-move processes, shows hints, shuffles when no move is left and tells
/// the level's GameRules what happened. Space (0, 0) is the bottom left and pieces fall towards
/// lower y.
/// </summary>
public class GameBoard : MonoBehaviour
{
    [Serializable]
    public class Offset
    {
        [SerializeField]
        public int m_x;
        [SerializeField]
        public int m_y;

        public Offset()
        {
        }

        public Offset(int x, int y)
        {
            m_x = x;
            m_y = y;
        }
    }

    /// <summary>
    /// A near match: when the spaces at all these offsets from an empty space hold one type, a
    /// piece of that type placed in the empty space leaves a move on the board.
    /// </summary>
    [Serializable]
    public class MatchableIsland
    {
        [SerializeField]
        public Offset[] m_offsets;

        public MatchableIsland()
        {
        }

        public MatchableIsland(params Offset[] offsets)
        {
            m_offsets = offsets;
        }
    }

    /// <summary>
    /// Filled in by DoPostDrop: how many pieces fell and how many new ones came in.
    /// </summary>
    public class PostDropResult
    {
        public int m_piecesMoved;
        public int m_piecesCreated;
    }

    [SerializeField]
    private GameObject m_spacePrefab;
    [SerializeField]
    private Transform m_spaceNode;
    [SerializeField]
    private float m_gridSpacing = 1f;
    [SerializeField]
    private SpaceType m_defaultSpaceType;

    [SerializeField]
    private PieceCreationAlgorithms m_pieceCreator;
    [SerializeField]
    private SearchTools m_searchTools;
    [SerializeField]
    private DamagePatterns m_damagePatterns;
    [SerializeField]
    private PanicShuffler m_panicShuffler;
    [SerializeField]
    private Digger m_digger;
    [SerializeField]
    private ComboTracker m_comboTracker;
    [SerializeField]
    private GameRuleSelection m_ruleSelection;
    [SerializeField]
    private ScoringData m_scoringData;

    /// <summary>
    /// The first consequence that a match satisfies is used, so the most demanding come first.
    /// </summary>
    [SerializeField]
    private MatchConsequence[] m_matchConsequences;

    [SerializeField]
    private MatchableIsland[] m_matchableIslands = DefaultMatchableIslands();
    [SerializeField]
    private Offset[] m_avoidOffsets = new Offset[] { new Offset(-1, 0), new Offset(1, 0), new Offset(0, -1), new Offset(0, 1) };

    [SerializeField]
    private GameObject m_noValidMovesPopup;

    [SerializeField]
    private float m_hintDelay = 5f;
    [SerializeField]
    private float m_swapPreviewDistance = 0.2f;
    [SerializeField]
    private int m_maxShuffleAttempts = 20;
    [SerializeField]
    private bool m_3dMode;
    [SerializeField]
    private bool m_useDirectMovement;

    private GameBoardSpace[,] m_spaces = new GameBoardSpace[0, 0];
    private BoardTemplate m_template;
    private int m_width;
    private int m_height;

    private bool m_interactive;
    private int m_runningClears;
    private bool m_bombExploded;
    private int m_lastSpawnRuleMove = -1;
    private HashSet<string> m_destroyedThisTurn = new HashSet<string>();

    private bool m_hintsAllowed;
    private float m_hintTimer;
    private List<GameBoardSpace> m_hintSpaces = new List<GameBoardSpace>();
    private List<GameBoardSpace> m_reusableMove = new List<GameBoardSpace>();
    private List<List<GameBoardSpace>> m_reusableIslands = new List<List<GameBoardSpace>>();

    // ------------------------------------------------------------------------------------------
    // Set-up and tear-down
    // ------------------------------------------------------------------------------------------

    /// <summary>
    /// Builds the board for the selected level. The level session must have been started with the
    /// same template first, since new pieces are drawn from its drop biases.
    /// </summary>
    public void SetUpBoard()
    {
        TearDown();

        m_template = Singleton<SelectedLevel>.Instance.Get().GetBoard();
        m_width = m_template.m_width;
        m_height = m_template.m_height;
        m_bombExploded = false;
        m_lastSpawnRuleMove = -1;
        m_destroyedThisTurn.Clear();

        Singleton<BoardStats>.Instance.Reset();
        m_pieceCreator.SetGridSpacing(m_gridSpacing);
        m_ruleSelection.SetRuleData();
        m_digger.Reset();
        m_comboTracker.Clear();

        m_spaces = new GameBoardSpace[m_width, m_height];
        for (int x = 0; x < m_width; ++x)
        {
            for (int y = 0; y < m_height; ++y)
            {
                m_spaces[x, y] = CreateSpace(x, y, m_template.GetSetUpSpace(x, y));
            }
        }

        // The layout's own pieces go in first, so the random ones placed next avoid matching them.
        List<GameBoardSpace> randomFill = new List<GameBoardSpace>();
        for (int y = 0; y < m_height; ++y)
        {
            for (int x = 0; x < m_width; ++x)
            {
                GameBoardSpace gbs = m_spaces[x, y];
                if (!gbs.IsFillableSpaceIfEmpty())
                {
                    continue;
                }

                BoardTemplate.SetUpSpace setup = m_template.GetSetUpSpace(x, y);
                PieceType fixedPiece = setup != null && setup.m_filledWithPieceREF != null ? setup.m_filledWithPieceREF.Get() : null;
                if (fixedPiece == null)
                {
                    randomFill.Add(gbs);
                }
                else if (!fixedPiece.IsDontPlacePiece())
                {
                    PlaceLayoutPiece(gbs, fixedPiece, setup);
                }
            }
        }

        foreach (GameBoardSpace gbs in randomFill)
        {
            m_pieceCreator.CreatePieceWithoutMakingMatch(gbs, Vector2.zero, true);
            BoardTemplate.SetUpSpace setup = m_template.GetSetUpSpace(gbs.GetX(), gbs.GetY());
            if (setup != null)
            {
                ApplyLayoutModifications(gbs, setup);
            }
        }

        m_ruleSelection.GetCurrentRules().OnBoardSetUpComplete(this);

        m_interactive = true;
        StartCoroutine(FinishSetUp());
    }

    /// <summary>
    /// Empties the board: stops every running sequence and removes all pieces and spaces.
    /// </summary>
    public void TearDown()
    {
        StopAllCoroutines();
        m_damagePatterns.TearDown();
        Singleton<BoardTutorialRunner>.Instance.QuitTutorial();
        StopHints();

        foreach (GameBoardSpace gbs in m_spaces)
        {
            if (gbs == null)
            {
                continue;
            }
            ActivePiece piece = gbs.GetActivePiece();
            if (piece != null)
            {
                gbs.SetActivePiece(null);
                ReleasePiece(piece);
            }
            Destroy(gbs.gameObject);
        }

        m_spaces = new GameBoardSpace[0, 0];
        m_width = 0;
        m_height = 0;
        m_interactive = false;
        m_runningClears = 0;
    }

    private GameBoardSpace CreateSpace(int x, int y, BoardTemplate.SetUpSpace setup)
    {
        SpaceType spaceType = setup != null && setup.m_spaceTypeREF != null ? setup.m_spaceTypeREF.Get() : null;
        if (spaceType == null)
        {
            spaceType = m_defaultSpaceType;
        }

        GameObject go = (GameObject)Instantiate(m_spacePrefab);
        go.name = "Space" + x + "_" + y;
        go.transform.parent = m_spaceNode;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = new Vector3((x - (m_width - 1) * 0.5f) * m_gridSpacing, (y - (m_height - 1) * 0.5f) * m_gridSpacing, 0f);
        go.SetActive(true);

        GameBoardSpace gbs = go.GetComponent<GameBoardSpace>();
        gbs.SetUp(spaceType, this, x, y);
        gbs.ClearSpecificDropFrom();
        if (setup != null && setup.m_dropFromSpaces != null)
        {
            foreach (Offset dropFrom in setup.m_dropFromSpaces)
            {
                gbs.SetSpecificDropFrom(dropFrom.m_x, dropFrom.m_y);
            }
        }
        return gbs;
    }

    private void PlaceLayoutPiece(GameBoardSpace gbs, PieceType pt, BoardTemplate.SetUpSpace setup)
    {
        m_pieceCreator.CreatePiece(gbs, pt, Vector2.zero, false, true);
        ApplyLayoutModifications(gbs, setup);
    }

    private void ApplyLayoutModifications(GameBoardSpace gbs, BoardTemplate.SetUpSpace setup)
    {
        ActivePiece piece = gbs.GetActivePiece();
        if (piece == null)
        {
            return;
        }

        PieceModification modification = setup.m_modificationREF != null ? setup.m_modificationREF.Get() : null;
        if (modification != null)
        {
            piece.SetModification(modification);
        }

        BehaviourModification behaviour = setup.m_behaviourModifierREF != null ? setup.m_behaviourModifierREF.Get() : null;
        if (behaviour != null)
        {
            piece.SetBehaviourModification(behaviour, setup.m_behaviourRange);
        }

        piece.SetShuffleLocked(setup.m_shuffleLocked);
    }

    private IEnumerator FinishSetUp()
    {
        yield return StartCoroutine(WaitForFinished());
        DoPanicShuffle();
        ShowHints();
        Singleton<BoardTutorialRunner>.Instance.RunTutorial(m_template);
    }

    // ------------------------------------------------------------------------------------------
    // Queries
    // ------------------------------------------------------------------------------------------

    /// <summary>
    /// Null outside the board.
    /// </summary>
    public GameBoardSpace Get(int x, int y)
    {
        if (x < 0 || y < 0 || x >= m_width || y >= m_height)
        {
            return null;
        }
        return m_spaces[x, y];
    }

    public GameBoardSpace[,] GetSpaces()
    {
        return m_spaces;
    }

    public int GetWidth()
    {
        return m_width;
    }

    public int GetHeight()
    {
        return m_height;
    }

    public float GetTileHeight()
    {
        return m_gridSpacing;
    }

    public PieceCreationAlgorithms GetPieceCreator()
    {
        return m_pieceCreator;
    }

    public bool IsIn3dMode()
    {
        return m_3dMode;
    }

    /// <summary>
    /// When set, falling pieces move at a steady speed instead of accelerating.
    /// </summary>
    public bool UseDirectMovement()
    {
        return m_useDirectMovement;
    }

    public MatchableIsland[] GetMatchableIslands()
    {
        return m_matchableIslands;
    }

    public Offset[] GetAvoidOffsets()
    {
        return m_avoidOffsets;
    }

    public BoardTemplate.DropBiasSetup[] GetDigBiases()
    {
        return m_template.m_digPieces;
    }

    public bool IsInteractive()
    {
        return m_interactive;
    }

    public void SetInteractive(bool interactive)
    {
        m_interactive = interactive;
    }

    /// <summary>
    /// A fillable space with no fillable space directly below it.
    /// </summary>
    public bool IsBottomSpace(int x, int y)
    {
        GameBoardSpace below = Get(x, y - 1);
        return Get(x, y) != null && (below == null || !below.IsFillableSpaceIfEmpty());
    }

    /// <summary>
    /// Where a piece in this space would come to rest falling straight down: past empty spaces
    /// only, or past filled ones too when ignorePieces is set.
    /// </summary>
    public GameBoardSpace GetLandingSpot(GameBoardSpace gbs, bool ignorePieces)
    {
        GameBoardSpace landing = gbs;
        while (true)
        {
            GameBoardSpace below = Get(landing.GetX(), landing.GetY() - 1);
            if (below == null || !below.IsFillableSpaceIfEmpty() || (!ignorePieces && below.IsFilled()))
            {
                return landing;
            }
            landing = below;
        }
    }

    /// <summary>
    /// The space that feeds this one with falling pieces: the space above, or the space's own
    /// drop-from space. passHoles walks on past spaces that cannot hold a piece; stopAtAnyPiece
    /// returns the first space holding a piece, where otherwise a piece that does not drop is
    /// passed over unless it blocks falling through, which ends the search. Null when nothing
    /// feeds the space.
    /// </summary>
    public GameBoardSpace GetFallFromSpace(int x, int y, bool passHoles, bool stopAtAnyPiece)
    {
        bool reachedTop;
        return FindFeeder(Get(x, y), passHoles, stopAtAnyPiece, false, out reachedTop);
    }

    /// <summary>
    /// The matchable type with the most pieces on the board; null when there is none.
    /// </summary>
    public PieceType GetMostCommonType()
    {
        Dictionary<PieceType, int> counts = new Dictionary<PieceType, int>();
        PieceType best = null;
        int bestCount = 0;
        foreach (GameBoardSpace gbs in m_spaces)
        {
            ActivePiece piece = gbs.GetActivePiece();
            if (piece == null || !piece.IsMatchable())
            {
                continue;
            }

            PieceType pt = piece.GetPieceType();
            int count;
            counts.TryGetValue(pt, out count);
            counts[pt] = ++count;
            if (count > bestCount)
            {
                bestCount = count;
                best = pt;
            }
        }
        return best;
    }

    // ------------------------------------------------------------------------------------------
    // Player swaps
    // ------------------------------------------------------------------------------------------

    /// <summary>
    /// Two neighbouring spaces that both hold a settled piece the player may move.
    /// </summary>
    public bool IsValidUserSwap(int x1, int y1, int x2, int y2)
    {
        return CanSwapPieces(x1, y1, x2, y2) && !Get(x1, y1).GetActivePiece().IsMoving() && !Get(x2, y2).GetActivePiece().IsMoving();
    }

    /// <summary>
    /// Two neighbouring spaces that both hold a piece the player may move, whether or not the
    /// pieces are still on their way there; the move search uses this while pieces fall.
    /// </summary>
    public bool CanSwapPieces(int x1, int y1, int x2, int y2)
    {
        GameBoardSpace a = Get(x1, y1);
        GameBoardSpace b = Get(x2, y2);
        if (a == null || b == null || Mathf.Abs(x1 - x2) + Mathf.Abs(y1 - y2) != 1)
        {
            return false;
        }

        ActivePiece pieceA = a.GetActivePiece();
        ActivePiece pieceB = b.GetActivePiece();
        return pieceA != null && pieceB != null && pieceA.IsSwappable() && pieceB.IsSwappable();
    }

    /// <summary>
    /// A swap that counts as a move without making a line: two special pieces together, or an
    /// opal with any piece.
    /// </summary>
    public bool IsSpecialSwap(ActivePiece a, ActivePiece b)
    {
        if (a == null || b == null)
        {
            return false;
        }
        PieceModification modA = a.GetModification();
        PieceModification modB = b.GetModification();
        return (modA != null && modB != null) || IsOpal(modA) || IsOpal(modB);
    }

    /// <summary>
    /// Leans the two pieces towards each other while the player drags.
    /// </summary>
    public void ShowSwap(int x1, int y1, int x2, int y2)
    {
        GameBoardSpace a = Get(x1, y1);
        GameBoardSpace b = Get(x2, y2);
        if (a == null || b == null || a.GetActivePiece() == null || b.GetActivePiece() == null)
        {
            return;
        }

        Vector3 towardsB = (b.transform.position - a.transform.position) * m_swapPreviewDistance;
        a.GetActivePiece().SetSwapPreview(towardsB);
        b.GetActivePiece().SetSwapPreview(-towardsB);
    }

    public void ReturnSwap(int x1, int y1, int x2, int y2)
    {
        ClearSwapPreview(Get(x1, y1));
        ClearSwapPreview(Get(x2, y2));
    }

    /// <summary>
    /// Starts the player's move; a swap that makes no line and sets off no special is swapped back.
    /// During a board tutorial only the swap being taught is taken.
    /// </summary>
    public void TrySwap(int x1, int y1, int x2, int y2)
    {
        ReturnSwap(x1, y1, x2, y2);
        // The preview has just been taken back, so the pieces count as moving; CanSwapPieces
        // leaves that out.
        if (!m_interactive || Singleton<GameFlowCoordinator>.Instance.IsMainPartOfRoundOver() || !CanSwapPieces(x1, y1, x2, y2)
            || !Singleton<BoardTutorialRunner>.Instance.IsSwapAllowed(x1, y1, x2, y2))
        {
            return;
        }
        StartCoroutine(DoUserMove(x1, y1, x2, y2));
    }

    /// <summary>
    /// Exchanges the pieces of two spaces; either may be empty. Unless forced, nothing happens when
    /// a space is missing or cannot hold a piece, or holds a piece that does not drop. The move
    /// flags say which of the two pieces is sent to its new space (the other keeps its place on
    /// screen), instant puts them there at once, and playAudio posts their move sounds.
    /// </summary>
    public void Swap(int x1, int y1, int x2, int y2, bool force, bool instant, bool moveFirst, bool moveSecond, bool playAudio)
    {
        GameBoardSpace a = Get(x1, y1);
        GameBoardSpace b = Get(x2, y2);
        if (a == null || b == null || a == b)
        {
            return;
        }

        ActivePiece pieceA = a.GetActivePiece();
        ActivePiece pieceB = b.GetActivePiece();
        if (!force)
        {
            if (!a.IsFillableSpaceIfEmpty() || !b.IsFillableSpaceIfEmpty() || (pieceA != null && !pieceA.DoesDrop()) || (pieceB != null && !pieceB.DoesDrop()))
            {
                return;
            }
        }

        a.SetActivePiece(pieceB);
        b.SetActivePiece(pieceA);

        if (pieceA != null && moveFirst)
        {
            pieceA.SetTargetSpace(b, instant, false);
            PostAudio(playAudio ? pieceA.GetPieceType().GetMoveAudioEvent() : null);
        }
        if (pieceB != null && moveSecond)
        {
            pieceB.SetTargetSpace(a, instant, false);
            PostAudio(playAudio ? pieceB.GetPieceType().GetMoveAudioEvent() : null);
        }
    }

    private IEnumerator DoUserMove(int x1, int y1, int x2, int y2)
    {
        SetInteractive(false);
        StopHints();

        GameBoardSpace a = Get(x1, y1);
        GameBoardSpace b = Get(x2, y2);
        ActivePiece pieceA = a.GetActivePiece();
        ActivePiece pieceB = b.GetActivePiece();
        bool special = IsSpecialSwap(pieceA, pieceB);

        Swap(x1, y1, x2, y2, true, false, true, true, true);
        yield return StartCoroutine(WaitForFinished());

        m_searchTools.EvaluateLinesFast(ref m_reusableIslands);
        List<GameBoardSpace> islandA = FindIslandContaining(m_reusableIslands, a);
        List<GameBoardSpace> islandB = FindIslandContaining(m_reusableIslands, b);

        if (!special && islandA == null && islandB == null)
        {
            Singleton<SessionData>.Instance.GetCurrentLevelSessionData().AddInvalidMoveTried();
            Swap(x1, y1, x2, y2, true, false, true, true, true);
            yield return StartCoroutine(WaitForFinished());
            SetInteractive(true);
            ShowHints();
            yield break;
        }

        StartMove();

        if (special)
        {
            yield return StartCoroutine(DoSpecialSwap(a, b));
            yield return StartCoroutine(WaitForFinished());
        }
        else
        {
            m_comboTracker.AddToCombo(GetIslandType(islandA), GetIslandType(islandB));
        }

        yield return StartCoroutine(ResolveBoard(x1, y1, x2, y2));

        SetInteractive(true);
        OnPostMove();
        DoPanicShuffle();
        CheckIfRoundLost();
        ShowHints();
    }

    /// <summary>
    /// Begins a counted move: a free extreme move is used before a normal one, the per-move
    /// session data and destroyed tags start afresh, and the pieces already on the board are
    /// activated so their behaviours act at the end of this move.
    /// </summary>
    private void StartMove()
    {
        LevelSessionData session = Singleton<SessionData>.Instance.GetCurrentLevelSessionData();
        session.ClearCurrentMoveData();
        if (session.GetExtremeMoveCount() > 0)
        {
            session.UseExtremeMove();
        }
        else
        {
            session.UseTurn();
        }

        m_destroyedThisTurn.Clear();
        foreach (GameBoardSpace gbs in m_spaces)
        {
            gbs.PostMoveActivate(this);
        }
    }

    /// <summary>
    /// Drops and refills, then clears matches until none are left, then runs the end-of-move
    /// processes. Only the first pass makes specials at the swapped spaces.
    /// </summary>
    private IEnumerator ResolveBoard(int x1, int y1, int x2, int y2)
    {
        yield return StartCoroutine(DoPostDrop(new PostDropResult()));

        int cascades = 0;
        while (true)
        {
            m_searchTools.EvaluateLinesFast(ref m_reusableIslands);
            if (m_reusableIslands.Count == 0)
            {
                yield return StartCoroutine(DoProcesses());
                break;
            }

            if (cascades == 0)
            {
                yield return StartCoroutine(ClearIslandsDoProcesses(m_reusableIslands, x1, y1, x2, y2, cascades));
            }
            else
            {
                yield return StartCoroutine(ClearIslandsDoProcesses(m_reusableIslands, -1, -1, -1, -1, cascades));
            }
            cascades++;
            yield return StartCoroutine(WaitForFinished());
        }
    }

    // ------------------------------------------------------------------------------------------
    // Special swaps
    // ------------------------------------------------------------------------------------------

    private IEnumerator DoSpecialSwap(GameBoardSpace a, GameBoardSpace b)
    {
        ActivePiece pieceA = a.GetActivePiece();
        ActivePiece pieceB = b.GetActivePiece();
        if (pieceA.GetModification() != null && pieceB.GetModification() != null)
        {
            yield return StartCoroutine(DoCombination(a, b));
        }
        else
        {
            // An opal with a plain piece clears that piece's colour; the opal goes last.
            GameBoardSpace opalSpace = IsOpal(pieceA.GetModification()) ? a : b;
            GameBoardSpace otherSpace = opalSpace == a ? b : a;
            ActivePiece opal = opalSpace.GetActivePiece();
            yield return StartCoroutine(Detonate(opal.GetModification(), otherSpace, opalSpace, otherSpace, otherSpace.GetPieceType()));
        }
    }

    /// <summary>
    /// Two specials swapped together: stripes make a cross, a stripe and a glowing piece a wide
    /// cross, two glowing pieces a large area, an opal turns the other special's colour into that
    /// special and sets them all off, and two opals clear the whole board.
    /// </summary>
    private IEnumerator DoCombination(GameBoardSpace a, GameBoardSpace b)
    {
        if (GetRank(a.GetPieceModification()) > GetRank(b.GetPieceModification()))
        {
            GameBoardSpace swap = a;
            a = b;
            b = swap;
        }

        PieceModification modA = a.GetPieceModification();
        PieceModification modB = b.GetPieceModification();
        PieceType colour = a.GetPieceType();
        int rankA = GetRank(modA);
        int rankB = GetRank(modB);

        Singleton<SessionData>.Instance.GetCurrentLevelSessionData().AddSpecialMatch(new SpecialCombination(modA.GetModificationType(), modB.GetModificationType()));

        ScoringData.ScoreType baseScore;
        ScoringData.ScoreType perGemScore;
        GetCombinationScores(rankA, rankB, out baseScore, out perGemScore);
        Score(b, m_scoringData.GetScoreFor(baseScore));
        int perGem = m_scoringData.GetScoreFor(perGemScore);

        PieceModification.DestroySettings settingsA = modA.GetDestroySettings();
        PieceModification.DestroySettings settingsB = modB.GetDestroySettings();
        PostAudio(settingsB.m_destroyAudioEvent);
        GameObject effect = BoardEffects.Instance.DoEffect(settingsB.m_effectType, b.transform, colour == null ? BoardEffects.EffectColor.None : colour.m_effectColor);

        if (rankB < c_opalRank)
        {
            DamagePatterns.DestroyStyle style = DamagePatterns.DestroyStyle.PlusShape;
            int thickness = 0;
            if (rankA == c_glowingRank)
            {
                style = DamagePatterns.DestroyStyle.Area;
                thickness = settingsA.m_width + settingsB.m_width;
            }
            else if (rankB == c_glowingRank)
            {
                thickness = 1;
            }
            yield return m_damagePatterns.StartCoroutine(m_damagePatterns.DoDestroyStyle(this, style, thickness, NullIfEmpty(settingsB.m_destroyPatternAudioEvent), b, perGem, settingsB.m_delay, a, b, effect));
        }
        else if (rankA == c_opalRank)
        {
            yield return m_damagePatterns.StartCoroutine(m_damagePatterns.DoDestroyStyle(this, DamagePatterns.DestroyStyle.All, 0, NullIfEmpty(settingsB.m_destroyPatternAudioEvent), b, perGem, settingsB.m_delay, a, b, effect));
        }
        else
        {
            DamagePatterns.DestroyStyle style = rankA == c_stripedRank ? DamagePatterns.DestroyStyle.MakeColourStripes : DamagePatterns.DestroyStyle.AllOfColourArea;
            yield return m_damagePatterns.StartCoroutine(m_damagePatterns.DoDestroyStyle(this, style, 0, NullIfEmpty(settingsB.m_destroyPatternAudioEvent), a, perGem, settingsB.m_delay, a, b, effect));

            // Every piece of the colour is now special; they all go off, and the opal goes last
            // without an effect of its own.
            foreach (GameBoardSpace gbs in m_spaces)
            {
                if (gbs != b && gbs.GetPieceModification() != null && gbs.GetPieceType() != null && colour != null && gbs.GetPieceType().Matches(colour))
                {
                    Score(gbs, perGem);
                    StartCoroutine(ClearSpaceRegular(gbs, null, b, true));
                }
            }
            yield return StartCoroutine(WaitForFinished());
            yield return StartCoroutine(ClearSpaceRegular(b, a, b, true));
        }

        PostAudio(settingsB.m_postPatternDestroyAudioEvent);
    }

    private const int c_stripedRank = 0;
    private const int c_glowingRank = 1;
    private const int c_opalRank = 2;

    private static int GetRank(PieceModification modification)
    {
        switch (modification.GetModificationType())
        {
            case PieceModification.ModificationType.Glowing:
                return c_glowingRank;
            case PieceModification.ModificationType.Opal:
                return c_opalRank;
            default:
                return c_stripedRank;
        }
    }

    private static void GetCombinationScores(int rankA, int rankB, out ScoringData.ScoreType baseScore, out ScoringData.ScoreType perGemScore)
    {
        if (rankA == c_stripedRank && rankB == c_stripedRank)
        {
            baseScore = ScoringData.ScoreType.StripedStripedBase;
            perGemScore = ScoringData.ScoreType.StripedStripedPerGem;
        }
        else if (rankA == c_stripedRank && rankB == c_glowingRank)
        {
            baseScore = ScoringData.ScoreType.StripedGlowingBase;
            perGemScore = ScoringData.ScoreType.StripedGlowingPerGem;
        }
        else if (rankA == c_stripedRank)
        {
            baseScore = ScoringData.ScoreType.StripedOpalBase;
            perGemScore = ScoringData.ScoreType.StripedOpalPerGem;
        }
        else if (rankA == c_glowingRank && rankB == c_glowingRank)
        {
            baseScore = ScoringData.ScoreType.GlowingGlowingBase;
            perGemScore = ScoringData.ScoreType.GlowingGlowingPerGem;
        }
        else if (rankA == c_glowingRank)
        {
            baseScore = ScoringData.ScoreType.GlowingOpalBase;
            perGemScore = ScoringData.ScoreType.GlowingOpalPerGem;
        }
        else
        {
            baseScore = ScoringData.ScoreType.OpalOpalBase;
            perGemScore = ScoringData.ScoreType.OpalOpalPerGem;
        }
    }

    private static bool IsOpal(PieceModification modification)
    {
        return modification != null && modification.GetModificationType() == PieceModification.ModificationType.Opal;
    }

    // ------------------------------------------------------------------------------------------
    // Islands
    // ------------------------------------------------------------------------------------------

    /// <summary>
    /// Clears each island, scores it and makes what its size earns, then lets the board settle
    /// and refills it. A swapped space inside an island is where a new special goes; -1
    /// coordinates mean there was no swap.
    /// </summary>
    public IEnumerator ClearIslandsDoProcesses(List<List<GameBoardSpace>> islands, int x1, int y1, int x2, int y2, int cascades)
    {
        GameBoardSpace swappedA = Get(x1, y1);
        GameBoardSpace swappedB = Get(x2, y2);

        // The islands are cleared at once, because the caller refills the list afterwards.
        m_runningClears++;
        for (int i = 0; i < islands.Count; ++i)
        {
            ClearIsland(islands[i], swappedA, swappedB, cascades, i > 0);
        }
        m_runningClears--;

        yield return StartCoroutine(WaitForFinished());
        yield return StartCoroutine(DoPostDrop(new PostDropResult()));
    }

    private void ClearIsland(List<GameBoardSpace> island, GameBoardSpace swappedA, GameBoardSpace swappedB, int cascades, bool extraIsland)
    {
        PieceType islandType = GetIslandType(island);
        if (islandType == null)
        {
            return;
        }

        GameBoardSpace source = island[island.Count / 2];
        if (swappedA != null && island.Contains(swappedA))
        {
            source = swappedA;
        }
        else if (swappedB != null && island.Contains(swappedB))
        {
            source = swappedB;
        }

        bool vertical;
        int longestLine = GetLongestLine(island, out vertical);

        m_ruleSelection.GetCurrentRules().OnIsland(islandType, island.Count, source);

        MatchConsequence consequence = null;
        foreach (MatchConsequence mc in m_matchConsequences)
        {
            if (mc != null && mc.Matches(island.Count, longestLine))
            {
                consequence = mc;
                break;
            }
        }

        ScoringData.ScoreType scoreType = consequence == null ? ScoringData.ScoreType.None : consequence.GetScoreType();
        if (scoreType == ScoringData.ScoreType.None)
        {
            scoreType = ScoringData.ScoreType.BaseMatchThree;
        }
        int points = m_scoringData.GetScoreFor(scoreType);
        if (cascades > 0)
        {
            points += m_scoringData.GetScoreFor(ScoringData.ScoreType.CascadeBonus) + m_scoringData.GetScoreFor(ScoringData.ScoreType.CascadeBonusIncrease) * (cascades - 1);
        }
        if (extraIsland)
        {
            points += m_scoringData.GetScoreFor(ScoringData.ScoreType.MultipleMatchBonus);
        }
        Score(source, points);

        // Blockers beside the island take one hit each, however many island pieces touch them.
        HashSet<GameBoardSpace> damaged = new HashSet<GameBoardSpace>();
        foreach (GameBoardSpace member in island)
        {
            for (int i = 0; i < s_neighbours.Length; ++i)
            {
                GameBoardSpace neighbour = Get(member.GetX() + s_neighbours[i].m_x, member.GetY() + s_neighbours[i].m_y);
                if (neighbour != null && !island.Contains(neighbour) && damaged.Add(neighbour))
                {
                    Damage(neighbour.GetX(), neighbour.GetY(), null, null, member, member.GetActivePiece());
                }
            }
        }

        foreach (GameBoardSpace member in island)
        {
            StartCoroutine(ClearSpaceRegular(member, null, null, true));
        }

        // The new piece goes in only if the source was really emptied, not shielded by a blocker.
        if (source.IsFilled())
        {
            return;
        }

        PieceType createdFromMatch = islandType.GetPieceCreatedFromMatch();
        if (createdFromMatch != null)
        {
            m_pieceCreator.CreatePiece(source, createdFromMatch, Vector2.zero, false);
            BoardEffects.Instance.DoEffect(islandType.GetPieceCreatedFX(), source.transform, islandType.m_effectColor);
        }
        else if (consequence != null)
        {
            PieceType newType = consequence.GetConsequencePiece();
            PieceModification newModification = consequence.GetConsequenceModification(vertical);
            if (newType != null || newModification != null)
            {
                m_pieceCreator.CreatePiece(source, newType != null ? newType : islandType, Vector2.zero, false);
                if (newModification != null)
                {
                    source.GetActivePiece().SetModification(newModification);
                }
                PostAudio(consequence.GetConsequenceSFX());
                BoardEffects.Instance.DoEffect(consequence.GetEffectType(vertical), source.transform, islandType.m_effectColor);
            }
        }
    }

    private static readonly Offset[] s_neighbours = new Offset[] { new Offset(-1, 0), new Offset(1, 0), new Offset(0, -1), new Offset(0, 1) };

    /// <summary>
    /// The type most of the island's pieces have, so a wildcard in the island does not decide it.
    /// </summary>
    private PieceType GetIslandType(List<GameBoardSpace> island)
    {
        if (island == null)
        {
            return null;
        }

        Dictionary<PieceType, int> counts = new Dictionary<PieceType, int>();
        PieceType best = null;
        int bestCount = 0;
        foreach (GameBoardSpace gbs in island)
        {
            PieceType pt = gbs.GetPieceType();
            if (pt == null)
            {
                continue;
            }
            int count;
            counts.TryGetValue(pt, out count);
            counts[pt] = ++count;
            if (count > bestCount)
            {
                bestCount = count;
                best = pt;
            }
        }
        return best;
    }

    private static List<GameBoardSpace> FindIslandContaining(List<List<GameBoardSpace>> islands, GameBoardSpace gbs)
    {
        foreach (List<GameBoardSpace> island in islands)
        {
            if (island.Contains(gbs))
            {
                return island;
            }
        }
        return null;
    }

    /// <summary>
    /// The longest straight run within the island, and whether that run is vertical.
    /// </summary>
    private static int GetLongestLine(List<GameBoardSpace> island, out bool vertical)
    {
        int longest = 0;
        vertical = false;
        foreach (GameBoardSpace start in island)
        {
            int across = 1;
            while (ContainsAt(island, start.GetX() + across, start.GetY()))
            {
                ++across;
            }
            int up = 1;
            while (ContainsAt(island, start.GetX(), start.GetY() + up))
            {
                ++up;
            }

            if (across > longest)
            {
                longest = across;
                vertical = false;
            }
            if (up > longest)
            {
                longest = up;
                vertical = true;
            }
        }
        return longest;
    }

    private static bool ContainsAt(List<GameBoardSpace> island, int x, int y)
    {
        foreach (GameBoardSpace gbs in island)
        {
            if (gbs.GetX() == x && gbs.GetY() == y)
            {
                return true;
            }
        }
        return false;
    }

    // ------------------------------------------------------------------------------------------
    // Clearing and damage
    // ------------------------------------------------------------------------------------------

    /// <summary>
    /// Hits the space with its own sequence, as a boost or combo does.
    /// </summary>
    public void ClearSpace(GameBoardSpace gbs)
    {
        StartCoroutine(ClearSpaceRegular(gbs, null, null, true));
    }

    /// <summary>
    /// Removes the piece at once, with no effect, count or harvest, to make room for another.
    /// </summary>
    public void ClearSpaceInstant(GameBoardSpace gbs)
    {
        ActivePiece piece = gbs.GetActivePiece();
        if (piece != null)
        {
            gbs.SetActivePiece(null);
            ReleasePiece(piece);
        }
    }

    /// <summary>
    /// A direct hit on a space. A behaviour modification, an invincible type or remaining health
    /// takes the hit and the piece stays; otherwise the piece is destroyed and harvested and the
    /// space's own layer changes. A destroyed special sets off its pattern, which this waits for,
    /// unless its space is one of the two ignored (the pieces of a combination already in use).
    /// </summary>
    public IEnumerator ClearSpaceRegular(GameBoardSpace gbs, GameBoardSpace ignoreA, GameBoardSpace ignoreB, bool playAudio)
    {
        if (gbs == null)
        {
            yield break;
        }

        m_runningClears++;

        ActivePiece piece = gbs.GetActivePiece();
        PieceModification detonate = null;
        PieceType pieceType = null;
        bool hitsSpace = true;

        if (piece != null)
        {
            if (HitPiece(gbs, piece))
            {
                pieceType = piece.GetPieceType();
                if (gbs != ignoreA && gbs != ignoreB)
                {
                    detonate = piece.GetModification();
                }
                DestroyPiece(gbs, piece, playAudio);
            }
            else
            {
                hitsSpace = false;
            }
        }

        if (hitsSpace)
        {
            HitSpaceType(gbs);
        }

        if (detonate != null)
        {
            yield return m_damagePatterns.StartCoroutine(Detonate(detonate, gbs, ignoreA, ignoreB, pieceType));
        }

        m_runningClears--;
    }

    /// <summary>
    /// A hit from a neighbouring match or colour clear. Behaviour modifications that break on
    /// adjacent hits take it; a piece that cannot match and is not invincible loses health or is
    /// destroyed. Matchable pieces and the space's layer are untouched.
    /// </summary>
    public void Damage(int x, int y, GameBoardSpace ignoreA, GameBoardSpace ignoreB, GameBoardSpace origin, ActivePiece originPiece)
    {
        GameBoardSpace gbs = Get(x, y);
        if (gbs == null || gbs == ignoreA || gbs == ignoreB || gbs == origin)
        {
            return;
        }

        ActivePiece piece = gbs.GetActivePiece();
        if (piece == null || piece == originPiece)
        {
            return;
        }

        BehaviourModification behaviour = piece.GetBehaviourModification();
        if (behaviour != null)
        {
            BehaviourModification original = piece.GetBehaviourModificationOriginal();
            if (behaviour.OnAdjacentDestroy(this, gbs, origin))
            {
                HarvestIfFreed(gbs, piece, original);
                return;
            }
        }

        if (piece.IsMatchable() || piece.GetPieceType().IsInvincible())
        {
            return;
        }

        if (piece.Damage())
        {
            DestroyPiece(gbs, piece, true);
        }
    }

    /// <summary>
    /// True when the piece is to be destroyed. Semi-invincible pieces ignore direct hits and are
    /// only worn down from beside them.
    /// </summary>
    private bool HitPiece(GameBoardSpace gbs, ActivePiece piece)
    {
        BehaviourModification behaviour = piece.GetBehaviourModification();
        if (behaviour != null)
        {
            BehaviourModification original = piece.GetBehaviourModificationOriginal();
            if (behaviour.OnDirectDestroy(this, gbs))
            {
                HarvestIfFreed(gbs, piece, original);
                return false;
            }
        }

        PieceType pt = piece.GetPieceType();
        if (pt.IsInvincible() || pt.IsSemiInvincible())
        {
            return false;
        }
        return piece.Damage();
    }

    private void HarvestIfFreed(GameBoardSpace gbs, ActivePiece piece, BehaviourModification original)
    {
        if (original != null && piece.GetBehaviourModification() == null)
        {
            m_ruleSelection.GetCurrentRules().OnHarvest(original, gbs, gbs.transform);
        }
    }

    private void DestroyPiece(GameBoardSpace gbs, ActivePiece piece, bool playAudio)
    {
        PieceType pt = piece.GetPieceType();
        gbs.SetActivePiece(null);

        Singleton<SessionData>.Instance.GetCurrentLevelSessionData().AddPieceCleared(piece);

        GameRules rules = m_ruleSelection.GetCurrentRules();
        rules.OnDestroyPiece(piece);
        rules.OnHarvest(pt, gbs, gbs.transform);
        if (piece.GetModification() != null)
        {
            rules.OnHarvest(piece.GetModification(), gbs, gbs.transform);
        }
        if (piece.GetBehaviourModificationOriginal() != null)
        {
            rules.OnHarvest(piece.GetBehaviourModificationOriginal(), gbs, gbs.transform);
        }

        if (playAudio)
        {
            PostAudio(pt.GetDestroyAudioEvent());
        }
        BoardEffects.Instance.DoEffect(BoardEffects.EffectType.PieceDestroyed, gbs.transform, pt.m_effectColor);

        ReleasePiece(piece);
    }

    /// <summary>
    /// A space whose type changes when hit (a layer being cleared) takes its next type.
    /// </summary>
    private void HitSpaceType(GameBoardSpace gbs)
    {
        SpaceType current = gbs.GetSpaceType();
        SpaceType next = current.ChangeToType();
        if (next == null || next == current)
        {
            return;
        }

        gbs.SetUp(next, this, gbs.GetX(), gbs.GetY());
        PostAudio(current.GetChangeTypeAudioEvent());
        BoardEffects.Instance.DoEffect(current.GetEffectType(), gbs.transform);
    }

    /// <summary>
    /// Sets off a special piece's pattern from origin. The piece's base score goes to the origin
    /// and each space the pattern reaches scores its per-piece amount.
    /// </summary>
    private IEnumerator Detonate(PieceModification modification, GameBoardSpace origin, GameBoardSpace ignoreA, GameBoardSpace ignoreB, PieceType pieceType)
    {
        PieceModification.DestroySettings settings = modification.GetDestroySettings();
        if (settings == null)
        {
            yield break;
        }

        BoardEffects.EffectColor color = pieceType == null ? BoardEffects.EffectColor.None : pieceType.m_effectColor;
        ScorePoints(origin.transform, m_scoringData.GetScoreFor(settings.m_scoreTypeBase), color);
        PostAudio(settings.m_destroyAudioEvent);
        GameObject effect = BoardEffects.Instance.DoEffect(settings.m_effectType, origin.transform, color);

        yield return m_damagePatterns.StartCoroutine(m_damagePatterns.DoDestroyStyle(this, settings.m_destroyStyle, settings.m_width, NullIfEmpty(settings.m_destroyPatternAudioEvent), origin, m_scoringData.GetScoreFor(settings.m_scoreType), settings.m_delay, ignoreA, ignoreB, effect));

        PostAudio(settings.m_postPatternDestroyAudioEvent);
    }

    /// <summary>
    /// Adds points shown at the space in its piece's colour; a null space adds them with no
    /// position.
    /// </summary>
    public void Score(GameBoardSpace gbs, int points)
    {
        PieceType pt = gbs == null ? null : gbs.GetPieceType();
        ScorePoints(gbs == null ? null : gbs.transform, points, pt == null ? BoardEffects.EffectColor.None : pt.m_effectColor);
    }

    private void ScorePoints(Transform at, int points, BoardEffects.EffectColor color)
    {
        if (points != 0)
        {
            Singleton<SessionData>.Instance.GetCurrentLevelSessionData().ScorePoints(points, at, color);
        }
    }

    public void MarkDestroyed(string tag)
    {
        if (!string.IsNullOrEmpty(tag))
        {
            m_destroyedThisTurn.Add(tag);
        }
    }

    public bool HasBeenDestroyedThisTurn(string tag)
    {
        return !string.IsNullOrEmpty(tag) && m_destroyedThisTurn.Contains(tag);
    }

    // ------------------------------------------------------------------------------------------
    // Drops and refills
    // ------------------------------------------------------------------------------------------

    /// <summary>
    /// Lets pieces fall into empty spaces and brings new ones in from the top until the board is
    /// full and still, removing pieces that leave the board at the bottom or top and pieces that
    /// destroy themselves on landing.
    /// </summary>
    public IEnumerator DoPostDrop(PostDropResult result)
    {
        int guard = 0;
        while (guard++ < 100)
        {
            bool changed = DropAndRefill(result);
            yield return StartCoroutine(WaitForFinished());
            bool removed = RemoveLeavingPieces();
            if (removed)
            {
                yield return StartCoroutine(WaitForFinished());
            }
            if (!changed && !removed)
            {
                break;
            }
        }
    }

    private bool DropAndRefill(PostDropResult result)
    {
        bool anyChange = false;
        int[] spawnedInColumn = new int[m_width];
        bool needsMatchable = false;
        bool checkedForMove = false;

        for (int y = 0; y < m_height; ++y)
        {
            for (int x = 0; x < m_width; ++x)
            {
                GameBoardSpace gbs = m_spaces[x, y];
                if (!gbs.CanBeFilledCurrently())
                {
                    continue;
                }

                bool reachedTop;
                GameBoardSpace feeder = FindFeeder(gbs, true, false, true, out reachedTop);
                if (feeder != null)
                {
                    ActivePiece piece = feeder.GetActivePiece();
                    feeder.SetActivePiece(null);
                    gbs.SetActivePiece(piece);
                    piece.SetTargetSpace(gbs, false, true);
                    gbs.MarkForNextSeed(gbs.HasSpecificDropFrom());
                    result.m_piecesMoved++;
                    anyChange = true;
                }
                else if (reachedTop)
                {
                    // When the pieces left offer no move, the first new piece is chosen to make one.
                    if (!checkedForMove)
                    {
                        needsMatchable = !m_searchTools.FindMove(m_reusableMove);
                        checkedForMove = true;
                    }

                    Vector2 offset = new Vector2(0f, m_height - y + spawnedInColumn[x]);
                    if (needsMatchable)
                    {
                        needsMatchable = !m_pieceCreator.CreateMatchablePiece(gbs, offset, true);
                    }
                    else
                    {
                        m_pieceCreator.CreateBalancedPiece(gbs, offset, true);
                    }
                    gbs.MarkForNextSeed(gbs.HasSpecificDropFrom());
                    spawnedInColumn[x]++;
                    result.m_piecesCreated++;
                    anyChange = true;
                }
            }
        }

        foreach (GameBoardSpace gbs in m_spaces)
        {
            gbs.IncrementFallSeed();
            gbs.MarkForNextSeed(false);
        }
        return anyChange;
    }

    /// <summary>
    /// Walks up the chain of spaces that feed this one. With skipEmpty, empty spaces are passed
    /// (they are filled from further up anyway) and only a space with a falling piece is returned.
    /// reachedTop is set when the walk leaves the board without being blocked, which is where new
    /// pieces come in.
    /// </summary>
    private GameBoardSpace FindFeeder(GameBoardSpace gbs, bool passHoles, bool stopAtAnyPiece, bool skipEmpty, out bool reachedTop)
    {
        reachedTop = false;
        if (gbs == null)
        {
            return null;
        }

        GameBoardSpace current = gbs;
        int guard = m_width * m_height + 1;
        while (guard-- > 0)
        {
            GameBoardSpace next;
            if (current.HasSpecificDropFrom())
            {
                next = Get(current.GetDropFromX(), current.GetDropFromY());
            }
            else
            {
                next = Get(current.GetX(), current.GetY() + 1);
            }

            if (next == null)
            {
                reachedTop = true;
                return null;
            }

            if (!next.IsFillableSpaceIfEmpty())
            {
                if (!passHoles)
                {
                    return null;
                }
            }
            else if (next.IsFilled())
            {
                if (stopAtAnyPiece || next.DoesDrop())
                {
                    return next;
                }
                if (!next.IsFillableSpace())
                {
                    return null;
                }
            }
            else if (!skipEmpty)
            {
                return next;
            }
            current = next;
        }
        return null;
    }

    private bool RemoveLeavingPieces()
    {
        bool removed = false;
        foreach (GameBoardSpace gbs in m_spaces)
        {
            ActivePiece piece = gbs.GetActivePiece();
            if (piece == null)
            {
                continue;
            }

            PieceType pt = piece.GetPieceType();
            GameBoardSpace above = Get(gbs.GetX(), gbs.GetY() + 1);
            bool atTop = above == null || !above.IsFillableSpaceIfEmpty();
            if ((pt.DropsOffBoard() && IsBottomSpace(gbs.GetX(), gbs.GetY())) || (pt.RisesOffBoard() && atTop) || pt.InstantlyDestroysItself())
            {
                DestroyPiece(gbs, piece, true);
                removed = true;
            }
        }
        return removed;
    }

    /// <summary>
    /// Waits until no piece is moving and no clear, special pattern or combo reaction is running.
    /// </summary>
    public IEnumerator WaitForFinished()
    {
        while (IsBusy())
        {
            yield return null;
        }
    }

    private bool IsBusy()
    {
        if (m_runningClears > 0 || m_damagePatterns.IsRunning() || m_comboTracker.IsRunning())
        {
            return true;
        }
        foreach (GameBoardSpace gbs in m_spaces)
        {
            ActivePiece piece = gbs.GetActivePiece();
            if (piece != null && piece.IsMoving())
            {
                return true;
            }
        }
        return false;
    }

    // ------------------------------------------------------------------------------------------
    // After each move
    // ------------------------------------------------------------------------------------------

    /// <summary>
    /// The end-of-move processes: activated behaviour modifications act (bombs count down,
    /// blockers spread, movers move), the level's spawn rules raise pieces, and any matches these
    /// make are cleared.
    /// </summary>
    public IEnumerator DoProcesses()
    {
        List<ActivePiece> pieces = new List<ActivePiece>();
        foreach (GameBoardSpace gbs in m_spaces)
        {
            if (gbs.GetActivePiece() != null)
            {
                pieces.Add(gbs.GetActivePiece());
            }
        }

        // Pieces are visited by piece, not by space, so one that moves is not run twice.
        bool changed = false;
        foreach (ActivePiece piece in pieces)
        {
            GameBoardSpace gbs = piece.GetSpace();
            if (gbs != null && gbs.GetActivePiece() == piece)
            {
                changed |= gbs.PostMove(this);
            }
        }

        changed |= ApplySpawnRules();

        yield return StartCoroutine(WaitForFinished());

        if (changed)
        {
            yield return StartCoroutine(DoPostDrop(new PostDropResult()));
            int cascades = 0;
            while (true)
            {
                m_searchTools.EvaluateLinesFast(ref m_reusableIslands);
                if (m_reusableIslands.Count == 0)
                {
                    break;
                }
                yield return StartCoroutine(ClearIslandsDoProcesses(m_reusableIslands, -1, -1, -1, -1, cascades));
                cascades++;
                yield return StartCoroutine(WaitForFinished());
            }
        }
    }

    /// <summary>
    /// Each rule raises its piece at most once per move count, so a boost used between moves does
    /// not raise another.
    /// </summary>
    private bool ApplySpawnRules()
    {
        int moves = Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetMoveCount();
        if (m_template.m_spawnRules == null || moves == m_lastSpawnRuleMove)
        {
            return false;
        }
        m_lastSpawnRuleMove = moves;

        bool spawned = false;
        foreach (BoardTemplate.SpawnRule rule in m_template.m_spawnRules)
        {
            PieceType pt = rule.m_pieceTypeREF != null ? rule.m_pieceTypeREF.Get() : null;
            if (pt == null || moves < rule.m_firstMove)
            {
                continue;
            }

            bool due = rule.m_everyNumberOfMoves > 0 ? (moves - rule.m_firstMove) % rule.m_everyNumberOfMoves == 0 : moves == rule.m_firstMove;
            BehaviourModification behaviour = rule.m_behaviourREF != null ? rule.m_behaviourREF.Get() : null;
            if (!due || (rule.m_maxOnBoard > 0 && CountOnBoard(pt, behaviour) >= rule.m_maxOnBoard))
            {
                continue;
            }

            PieceModification modification = rule.m_modificationREF != null ? rule.m_modificationREF.Get() : null;
            spawned |= m_pieceCreator.CreateRisingPiece(pt, behaviour, modification, rule.m_range, m_template);
        }
        return spawned;
    }

    private int CountOnBoard(PieceType pt, BehaviourModification behaviour)
    {
        int count = 0;
        foreach (GameBoardSpace gbs in m_spaces)
        {
            ActivePiece piece = gbs.GetActivePiece();
            if (piece != null && piece.GetPieceType() == pt && (behaviour == null || piece.GetBehaviourModificationOriginal() == behaviour))
            {
                ++count;
            }
        }
        return count;
    }

    /// <summary>
    /// Tells the level's rules, the digger on dig levels and the achievements that a move is over,
    /// and takes the boost tags off the pieces.
    /// </summary>
    public void OnPostMove()
    {
        if (m_template.m_ruleData.m_ruleSelection == GameRules.RuleSelection.Dig)
        {
            m_digger.OnPostMove(this);
        }

        m_ruleSelection.GetCurrentRules().OnPostMove(this);
        Singleton<AchievementUpdater>.Instance.HandlePostMove();
        ClearBoostTags();
    }

    public void ClearBoostTags()
    {
        foreach (GameBoardSpace gbs in m_spaces)
        {
            if (gbs.GetActivePiece() != null)
            {
                gbs.GetActivePiece().ClearBoostTag();
            }
        }
    }

    /// <summary>
    /// Sets off any bomb whose countdown has run out.
    /// </summary>
    public void CheckIfRoundLost()
    {
        foreach (GameBoardSpace gbs in m_spaces)
        {
            ActivePiece piece = gbs.GetActivePiece();
            if (piece != null && piece.GetBehaviourModification() != null)
            {
                piece.GetBehaviourModification().CheckForBombExplosion(this, gbs, false);
            }
        }
    }

    /// <summary>
    /// The round is lost once, however many bombs go off together.
    /// </summary>
    public void LoseDueToBombExplosion()
    {
        if (m_bombExploded)
        {
            return;
        }
        m_bombExploded = true;

        Singleton<SessionData>.Instance.GetCurrentLevelSessionData().SetDidRoundEndBecauseBombExploded(true);
        SetInteractive(false);
        StopHints();
        Singleton<GameFlowCoordinator>.Instance.LevelLost();
    }

    /// <summary>
    /// When no move is left, reshuffles the pieces until there is one and nothing already lines
    /// up, first keeping specials in place and then moving them too. If that fails the round ends
    /// with the no-valid-moves popup.
    /// </summary>
    public void DoPanicShuffle()
    {
        if (m_width == 0 || m_bombExploded || Singleton<GameFlowCoordinator>.Instance.IsMainPartOfRoundOver() || m_searchTools.FindMove(m_reusableMove))
        {
            return;
        }

        for (int attempt = 0; attempt < m_maxShuffleAttempts; ++attempt)
        {
            m_panicShuffler.PanicShuffle(attempt >= m_maxShuffleAttempts / 2);
            m_searchTools.EvaluateLinesFast(ref m_reusableIslands);
            if (m_reusableIslands.Count == 0 && m_searchTools.FindMove(m_reusableMove))
            {
                return;
            }
        }

        Singleton<SessionData>.Instance.GetCurrentLevelSessionData().SetDidRoundEndBecauseNoValidMoves(true);
        SetInteractive(false);
        StopHints();
        Singleton<UIPopupManager>.Instance.DisplayPopup(m_noValidMovesPopup);
    }

    // ------------------------------------------------------------------------------------------
    // Hints
    // ------------------------------------------------------------------------------------------

    /// <summary>
    /// With hints on, a move is pointed out once the board has been idle for the hint delay.
    /// </summary>
    public void ShowHints()
    {
        HideHint();
        m_hintsAllowed = true;
        m_hintTimer = 0f;
    }

    public void StopHints()
    {
        HideHint();
        m_hintsAllowed = false;
    }

    private void Update()
    {
        if (!m_hintsAllowed || !m_interactive || m_hintSpaces.Count > 0 || m_width == 0)
        {
            return;
        }

        m_hintTimer += Time.deltaTime;
        if (m_hintTimer < m_hintDelay || !Singleton<SaveData>.Instance.SettingsModel.HintsOn || IsBusy())
        {
            return;
        }

        if (m_searchTools.FindMove(m_hintSpaces))
        {
            foreach (GameBoardSpace gbs in m_hintSpaces)
            {
                if (gbs.GetActivePiece() != null)
                {
                    gbs.GetActivePiece().SetHintShowing(true);
                }
            }
            Singleton<SessionData>.Instance.GetCurrentLevelSessionData().SetHintsUsed(true);
        }
        else
        {
            m_hintTimer = 0f;
        }
    }

    private void HideHint()
    {
        foreach (GameBoardSpace gbs in m_hintSpaces)
        {
            if (gbs != null && gbs.GetActivePiece() != null)
            {
                gbs.GetActivePiece().SetHintShowing(false);
            }
        }
        m_hintSpaces.Clear();
    }

    // ------------------------------------------------------------------------------------------
    // Helpers
    // ------------------------------------------------------------------------------------------

    private void ClearSwapPreview(GameBoardSpace gbs)
    {
        if (gbs != null && gbs.GetActivePiece() != null)
        {
            gbs.GetActivePiece().SetSwapPreview(Vector3.zero);
        }
    }

    private void ReleasePiece(ActivePiece piece)
    {
        piece.SetHintShowing(false);
        piece.SetTargetSpace(null, false, false);
        Singleton<PoolManager>.Instance.ReturnToPool(piece.gameObject);
    }

    private static void PostAudio(string audioEvent)
    {
        if (!string.IsNullOrEmpty(audioEvent))
        {
            WingroveAudio.WingroveRoot.Instance.PostEvent(audioEvent);
        }
    }

    private static string NullIfEmpty(string value)
    {
        return string.IsNullOrEmpty(value) ? null : value;
    }

    /// <summary>
    /// Near matches for a piece placed at (0, 0) that one swap would complete: two in a line
    /// beside the space the piece would be swapped into.
    /// </summary>
    private static MatchableIsland[] DefaultMatchableIslands()
    {
        List<MatchableIsland> islands = new List<MatchableIsland>();
        Offset[] moves = new Offset[] { new Offset(0, 1), new Offset(0, -1), new Offset(1, 0), new Offset(-1, 0) };
        foreach (Offset move in moves)
        {
            // Perpendicular to the move: both on one side, or one on each side.
            int px = move.m_y != 0 ? 1 : 0;
            int py = move.m_x != 0 ? 1 : 0;
            islands.Add(new MatchableIsland(new Offset(move.m_x + px, move.m_y + py), new Offset(move.m_x + 2 * px, move.m_y + 2 * py)));
            islands.Add(new MatchableIsland(new Offset(move.m_x - px, move.m_y - py), new Offset(move.m_x - 2 * px, move.m_y - 2 * py)));
            islands.Add(new MatchableIsland(new Offset(move.m_x - px, move.m_y - py), new Offset(move.m_x + px, move.m_y + py)));
            // Along the move: two more beyond the space moved into.
            islands.Add(new MatchableIsland(new Offset(2 * move.m_x, 2 * move.m_y), new Offset(3 * move.m_x, 3 * move.m_y)));
        }
        return islands.ToArray();
    }
}
