/*
 * Builds new pieces for board spaces from pooled tile prefabs, with several strategies for
 * choosing the piece type. Strategies pick a type from nearby pieces, from the level's biased drop
 * list, from the least common type on the board, from types that would not complete a line, or
 * from a matchable island template. Each strategy ends in CreatePiece, which records the type in
 * BoardStats, positions the tile, applies forced or random modifications and assigns it to the
 * space. CreateRisingPiece instead picks its own space among allowed columns and replaces what is
 * there.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class PieceCreationAlgorithms : MonoBehaviour
{
    [SerializeField]
    private GameBoard m_board;

    [SerializeField]
    private GameObject m_tilePrefab;

    [SerializeField]
    private Transform m_pieceLocationNode;

    [SerializeField]
    private SearchTools m_searchTools;

    [SerializeField]
    private Vector3 m_temporaryPieceScale;

    /// <summary>
    /// Set from outside through SetGridSpacing and passed to each new piece's SetUp; it stays 0
    /// until set.
    /// </summary>
    private float m_gridSpacing;

    private HashSet<PieceType> m_reusableNearbyTypes = new HashSet<PieceType>();
    private List<GameBoardSpace> m_reusableIslandH = new List<GameBoardSpace>(8);
    private List<GameBoardSpace> m_reusableIslandV = new List<GameBoardSpace>(8);
    private List<BoardTemplate.DropBiasSetupInGame> m_reusablePossiblePieces = new List<BoardTemplate.DropBiasSetupInGame>(32);
    /// <summary>
    /// The four orthogonal neighbours checked by CreatePieceWithoutMakingMatch.
    /// </summary>
    private GameBoard.Offset[] s_adjacents = new GameBoard.Offset[4] {
        new GameBoard.Offset(-1, 0), new GameBoard.Offset(1, 0),
        new GameBoard.Offset(0, -1), new GameBoard.Offset(0, 1)
    };
    private List<BoardTemplate.DropBiasSetupInGame> m_reusableToRemove = new List<BoardTemplate.DropBiasSetupInGame>(16);
    private Dictionary<PieceType, int> m_reusablePieceTypeCount = new Dictionary<PieceType, int>();

    private void Start()
    {
        // Subscribing means the pools are refilled whenever the pool manager clears them, not only
        // at start.
        ZalviZo.Singleton<PoolManager>.Instance.PoolsWereCleared += RepoolObjects;
        RepoolObjects();
    }

    private void OnDestroy()
    {
        // The singleton may already be gone during teardown, so the unsubscribe is guarded.
        if (ZalviZo.Singleton<PoolManager>.Instance != null)
        {
            ZalviZo.Singleton<PoolManager>.Instance.PoolsWereCleared -= RepoolObjects;
        }
    }

    private void RepoolObjects()
    {
        // Pools 128 tiles, plus 24 of each prefab bound in the asset table; bindings that resolve
        // to null are skipped.
        ZalviZo.Singleton<PoolManager>.Instance.PoolPrefab(m_tilePrefab, 128);

        AssetSelectionTable asset = ZalviZo.Singleton<GameFlowCoordinator>.Instance.GetAssetTable();
        foreach (AssetSelectionTable.PrefabBinding prefBind in asset.m_prefabBindings)
        {
            GameObject pref = prefBind.m_prefabREF.Get();

            if (pref != null)
                ZalviZo.Singleton<PoolManager>.Instance.PoolPrefab(pref, 24);
        }
    }

    public void SetGridSpacing(float spacing)
    {
        m_gridSpacing = spacing;
    }

    public Transform GetPieceNode()
    {
        return m_pieceLocationNode;
    }

    private bool CanCreatePieceType(PieceType pt)
    {
        // A type is creatable only if it is in the level's regular drop list, which keeps similar
        // and matchable picks to types the level can normally drop.
        return ZalviZo.Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetIsPieceInRegularDropListForLevel(pt);
    }

    public void CreateSimilarPiece(GameBoardSpace gbs, Vector2 offset, bool useModifyChance)
    {
        m_reusableNearbyTypes.Clear();
        PieceType sameType = null;
        int bX = gbs.GetX();
        int bY = gbs.GetY();

        // Scans the 3x3 block centred on the space, including the space itself; off-board
        // positions come back null and are skipped.
        for (int sX = -1; sX <= 1; sX++)
        {
            for (int sY = -1; sY <= 1; sY++)
            {
                GameBoardSpace space = m_board.Get(bX + sX, bY + sY);

                if (space == null)
                {
                    continue;
                }

                PieceType pt = space.GetPieceType();

                if (pt != null && CanCreatePieceType(pt))
                {
                    m_reusableNearbyTypes.Add(pt);
                }
            }
        }

        if (m_reusableNearbyTypes.Count > 0)
        {
            // The set holds each type once, so every distinct nearby type has equal odds, however
            // many pieces of it are nearby.
            sameType = m_reusableNearbyTypes.ToList()[UnityEngine.Random.Range(0, m_reusableNearbyTypes.Count)];
        }

        // With no creatable type nearby, it falls back to a biased random type from the drop list.
        if (sameType == null)
        {
            CreateRandomPiece(gbs, offset, useModifyChance);
        }
        else
        {
            CreatePiece(gbs, sameType, offset, useModifyChance, false);
        }
    }

    public void CreatePiece(GameBoardSpace gbs, PieceType pt, Vector2 offset, bool useModifyChance, bool isFixedStartingPosition = false)
    {
        // Recorded before the tile is built; CreateBalancedPiece reads these counts through
        // GetNumOfType.
        ZalviZo.Singleton<BoardStats>.Instance.Add(pt);

        GameObject tile = ZalviZo.Singleton<PoolManager>.Instance.GetFromPool(m_tilePrefab);
        tile.transform.parent = m_pieceLocationNode;
        tile.transform.localScale = m_temporaryPieceScale;
        tile.transform.position = gbs.transform.position;
        // The offset is in tile heights in local space. For example, (0, -1) starts the tile one
        // tile height below the space, and any non-zero offset is passed to SetTargetSpace as
        // true.
        tile.transform.localPosition += new Vector3(m_board.GetTileHeight() * offset.x, m_board.GetTileHeight() * offset.y, 0);
        bool isBenefiting = false;

        // Pieces with a fixed starting position never get the session boost.
        if (!isFixedStartingPosition) //Dont benefit if the piece has a fixed starting position
        {
            isBenefiting = ZalviZo.Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetIsPieceBenefittingFromBoost(pt);
        }

        ActivePiece ap = tile.GetComponent<ActivePiece>();
        ap.SetUp(pt, m_gridSpacing, isBenefiting);
        ap.SetTargetSpace(gbs, false, offset.magnitude > 0.0f);

        // A forced special from the piece type is always applied, separately from the behaviour
        // modification.
        if (pt.GetForcedSpecialType() != null)
        {
            ap.SetModification(pt.GetForcedSpecialType());
        }

        // A forced behaviour modification replaces the random roll entirely.
        if (pt.GetForcedModifyType() != null)
        {
            ap.SetBehaviourModification(pt.GetForcedModifyType(), null);
        }
        else
        {
            // The random roll happens only when requested and when the type has no
            // GetPieceCreatedFromMatch value; a null roll result leaves the piece unmodified.
            if (useModifyChance && pt.GetPieceCreatedFromMatch() == null)
            {
                BoardTemplate.ModifyBiasSetup setup = BiasedRandom.GetRandomBiased((BiasedRandom.BiasedRandomItem[])ZalviZo.Singleton<SelectedLevel>.Instance.Get().GetBoard().m_modifyPieces) as BoardTemplate.ModifyBiasSetup;

                if(setup != null)
                    ap.SetBehaviourModification(setup.m_pieceTypeREF, setup.m_range);
            }
        }

        gbs.SetActivePiece(ap);

        // In 3D board mode the new piece switches to 3D straight away.
        if (m_board.IsIn3dMode())
        {
            ap.Go3D(true);
        }
    }

    public void CreateRandomPiece(GameBoardSpace gbs, Vector2 offset, bool useModifyChance)
    {
        // Picks from the session's drop list weighted by its current biases.
        BoardTemplate.DropBiasSetupInGame biasSetup = BiasedRandom.GetRandomBiased((BiasedRandom.BiasedRandomItem[])ZalviZo.Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetPiecesWithUpdatedBias()) as BoardTemplate.DropBiasSetupInGame;
        PieceType newPT = biasSetup.m_pieceType;
        CreatePiece(gbs, newPT, offset, useModifyChance, false);
    }

    public void CreatePieceWithoutMakingMatch(GameBoardSpace gbs, Vector2 offset, bool useModifyChance)
    {
        m_reusablePossiblePieces.Clear();
        // Starts from a copy of the biased drop list and strikes out each type that would complete
        // a line here.
        m_reusablePossiblePieces.AddRange(ZalviZo.Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetPiecesWithUpdatedBias());

        int centerX = gbs.GetX();
        int centerY = gbs.GetY();
        foreach (GameBoard.Offset offs in s_adjacents)
        {
            // Looks at the island on each neighbour. The H list is filled with the two flags as
            // true, false and the V list with them swapped.
            m_searchTools.GetIslandAt(centerX + offs.m_x, centerY + offs.m_y, true, false, ref m_reusableIslandH);

            // An island of two or more next to the space means that type, placed here, would make
            // three in a line, so it is removed as a candidate.
            if (m_reusableIslandH.Count >= 2)
            {
                PieceType pt = m_reusableIslandH[0].GetPieceType();
                m_reusableToRemove.Clear();

                foreach (BoardTemplate.DropBiasSetupInGame setup in m_reusablePossiblePieces)
                {
                    if (setup.m_pieceType == pt)
                    {
                        m_reusableToRemove.Add(setup);
                    }
                }

                // Removal uses a separate list because m_reusablePossiblePieces cannot be changed
                // while it is being enumerated.
                foreach (BoardTemplate.DropBiasSetupInGame remove in m_reusableToRemove)
                {
                    m_reusablePossiblePieces.Remove(remove);
                }
            }

            m_searchTools.GetIslandAt(centerX + offs.m_x, centerY + offs.m_y, false, true, ref m_reusableIslandV);

            if (m_reusableIslandV.Count >= 2)
            {
                PieceType pt = m_reusableIslandV[0].GetPieceType();
                m_reusableToRemove.Clear();
                foreach (BoardTemplate.DropBiasSetupInGame setup in m_reusablePossiblePieces)
                {
                    if (setup.m_pieceType == pt)
                    {
                        m_reusableToRemove.Add(setup);
                    }
                }

                foreach (BoardTemplate.DropBiasSetupInGame remove in m_reusableToRemove)
                {
                    m_reusablePossiblePieces.Remove(remove);
                }
            }
        }

        // If every type was struck out, it falls back to an unfiltered random pick, which may make
        // a match.
        if (m_reusablePossiblePieces.Count > 0)
        {
            BoardTemplate.DropBiasSetupInGame setup = BiasedRandom.GetRandomBiased(m_reusablePossiblePieces);
            CreatePiece(gbs, setup.m_pieceType, offset, useModifyChance, false);
        }
        else
        {
            CreateRandomPiece(gbs, offset, useModifyChance);
        }
    }

    public void CreateBalancedPiece(GameBoardSpace gbs, Vector2 offset, bool useModifyChance)
    {
        // The value is 0 to 9. Values 0 to 3 (40%) pick a similar piece, 4 to 5 (20%) pick the
        // least common type and 6 to 9 (40%) avoid making a match.
        int val = UnityEngine.Random.Range(0, 10);

        if (val < 4)
        {
            CreateSimilarPiece(gbs, offset, useModifyChance);
        }
        else if(val < 6)
        {
            m_reusablePieceTypeCount.Clear();

            foreach (BoardTemplate.DropBiasSetupInGame setup in ZalviZo.Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetPiecesWithUpdatedBias())
            {
                PieceType pt = setup.m_pieceType;
                // Each count gets a random 0 to 15 added, so the rarest type usually wins but not
                // always. Counts 10 and 3 with draws 0 and 15 give 10 against 18, and the more
                // common type wins.
                m_reusablePieceTypeCount[pt] = ZalviZo.Singleton<BoardStats>.Instance.GetNumOfType(pt) + UnityEngine.Random.Range(0, 16);
            }

            // Defaults to the first drop-list type; any entry's value is below int.MaxValue, so
            // the default is replaced whenever the list has entries.
            PieceType lowestPT = ZalviZo.Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetPiecesWithUpdatedBias()[0].m_pieceType;
            int lowestVal = int.MaxValue;

            foreach (KeyValuePair<PieceType, int> pair in m_reusablePieceTypeCount)
            {
                if (pair.Value < lowestVal)
                {
                    lowestVal = pair.Value;
                    lowestPT = pair.Key;
                }
            }

            CreatePiece(gbs, lowestPT, offset, useModifyChance, false);
                
        }
        else
        {
            CreatePieceWithoutMakingMatch(gbs, offset, useModifyChance);
        }
    }

    public bool CreateRisingPiece(PieceType pt, BehaviourModification bh, PieceModification pm, BoardTemplate.Range range, BoardTemplate bTemp)
    {
        List<GameBoardSpace> availableSpots = new List<GameBoardSpace>();
        GameBoardSpace[,] spaces = m_board.GetSpaces();

        foreach (GameBoardSpace gbs in spaces)
        {
            // A space qualifies if its column is enabled in m_lowRiseSlots, it is its own landing
            // spot and it can be filled; it must be empty or hold a matchable piece.
            if (bTemp.m_lowRiseSlots[gbs.GetX()] && m_board.GetLandingSpot(gbs, true) == gbs && gbs.IsFillableSpaceIfEmpty())
            {
                if (!gbs.IsFilled())
                {
                    availableSpots.Add(gbs);
                }
                else if (gbs.GetPieceType().Matchable())
                {
                    availableSpots.Add(gbs);
                }
            }
        }

        List<GameBoardSpace> valid = new List<GameBoardSpace>();

        // Keeps one space per column, the one with the smallest Y. For example, column 3 with Y 5
        // and then Y 2 ends with only Y 2, because the later, smaller one replaces the entry.
        foreach (GameBoardSpace space in availableSpots)
        {
            bool thisLowest = true;
            GameBoardSpace alreadyGotThis = null;

            foreach (GameBoardSpace space2 in valid)
            {
                if (space2.GetX() == space.GetX())
                {
                    if (space2.GetY() < space.GetY())
                    {
                        thisLowest = false;
                    }
                    else
                    {
                        alreadyGotThis = space2;
                    }
                }
            }

            if (thisLowest)
            {
                if (alreadyGotThis != null)
                {
                    valid.Remove(alreadyGotThis);
                }
                valid.Add(space);
            }
        }

        GameBoardSpace selected = null;
        if (valid.Count != 0)
        {
            selected = valid[UnityEngine.Random.Range(0, valid.Count)];
        }

        if (selected != null)
        {
            // Whatever is in the chosen space is removed at once, then the new piece enters from
            // one tile height below.
            m_board.ClearSpaceInstant(selected);
            CreatePiece(selected, pt, new Vector2(0, -1), false, false);

            // The passed behaviour modification and special are applied on top of any that
            // CreatePiece itself set.
            if (bh != null)
            {
                selected.GetActivePiece().SetBehaviourModification(bh, range);
            }

            if (pm != null)
            {
                selected.GetActivePiece().SetModification(pm);
            }

            return true;
        }

        // False means no column allowed a rising piece, and nothing was created.
        return false;
    }

    public bool CreateMatchablePiece(GameBoardSpace gbs, Vector2 offset, bool useModifyChance)
    {
        bool wasRisingPiece = false;
        GameBoardSpace space = gbs;

        int X = space.GetX();
        int Y = space.GetY();

        List<PieceType> selected = new List<PieceType>();
        
        // Tries each matchable island template in order. Every offset must be on the board and
        // hold a creatable piece, and all of these must match the first one found.
        foreach (GameBoard.MatchableIsland setup in m_board.GetMatchableIslands())
        {
            bool proceed = true;
            PieceType usedPT = null;
            foreach (GameBoard.Offset setupOff in setup.m_offsets)
            {
                GameBoardSpace nextSpace = m_board.Get(X + setupOff.m_x, Y + setupOff.m_y);

                if (nextSpace != null)
                {
                    if (nextSpace.GetActivePiece() != null && CanCreatePieceType(nextSpace.GetActivePiece().GetPieceType()))
                    {
                        if (usedPT == null)
                        {
                            usedPT = nextSpace.GetActivePiece().GetPieceType();
                        }
                        else
                        {
                            if (!nextSpace.GetActivePiece().GetPieceType().Matches(usedPT))
                            {
                                proceed = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        proceed = false;
                    }
                }
                else
                {
                    proceed = false;
                }
            }

            if (proceed)
            {
                bool proceed2 = true;
                // The template is rejected if any avoid offset already holds exactly the chosen
                // type. The test uses equality, not Matches.
                foreach (GameBoard.Offset avoid in m_board.GetAvoidOffsets())
                {
                    GameBoardSpace nextSpaceAvoid = m_board.Get(X + avoid.m_x, Y + avoid.m_y);

                    if (nextSpaceAvoid != null)
                    {
                        if (nextSpaceAvoid.GetActivePiece() != null && nextSpaceAvoid.GetActivePiece().GetPieceType() == usedPT)
                        {
                            proceed2 = false;
                            break;
                        }
                    }
                }

                // The first template that passes both checks ends the search, so selected holds at
                // most one type.
                if (proceed2)
                {
                    wasRisingPiece = true;
                    selected.Add(usedPT);
                    break;
                }
            }
        }

        // With no template fitting, it falls back to the balanced strategy and returns false.
        if (selected.Count == 0)
        {
            CreateBalancedPiece(gbs, offset, useModifyChance);
        }
        else
        {
            CreatePiece(gbs, selected[UnityEngine.Random.Range(0, selected.Count)], offset, useModifyChance, false);
        }

        return wasRisingPiece;
    }
}
