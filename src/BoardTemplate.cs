using System;
using UnityEngine;

/// <summary>
/// One level's board: its size and layout, which pieces drop and how often, the pieces that rise
/// or are pushed in during play, and the win/lose rule data.
/// </summary>
public class BoardTemplate : ScriptableObject
{
    /// <summary>
    /// Inclusive on both ends, e.g. 3 to 5 allows 3, 4 or 5.
    /// </summary>
    [Serializable]
    public class Range
    {
        [SerializeField]
        public int m_min;
        [SerializeField]
        public int m_max;
    }

    /// <summary>
    /// A piece type with its relative drop weight as authored in the level.
    /// </summary>
    [Serializable]
    public class DropBiasSetup : BiasedRandom.BiasedRandomItem
    {
        [SerializeField]
        public PieceTypeReference m_pieceTypeREF;
        [SerializeField]
        public int m_bias;

        public int GetBiasAmount()
        {
            return m_bias;
        }

        /// <summary>
        /// The chosen object is the piece type reference.
        /// </summary>
        public object GetObject()
        {
            return m_pieceTypeREF;
        }
    }

    /// <summary>
    /// A drop piece as used during a round, with its weight after the pre-game boost is applied.
    /// </summary>
    public class DropBiasSetupInGame : BiasedRandom.BiasedRandomItem
    {
        public PieceType m_pieceType;
        public int m_chanceBias;

        public int GetBiasAmount()
        {
            return m_chanceBias;
        }

        public object GetObject()
        {
            return m_pieceType;
        }
    }

    /// <summary>
    /// A behaviour modification that a newly dropped piece may carry, with its relative weight; an
    /// entry without a modification is the weight of dropping a plain piece.
    /// </summary>
    [Serializable]
    public class ModifyBiasSetup : BiasedRandom.BiasedRandomItem
    {
        [SerializeField]
        public BehaviourModificationReference m_pieceTypeREF;
        [SerializeField]
        public Range m_range;
        [SerializeField]
        public int m_bias;

        public int GetBiasAmount()
        {
            return m_bias;
        }

        public object GetObject()
        {
            return m_pieceTypeREF;
        }
    }

    /// <summary>
    /// One cell of the layout. With no space type the board's default space is used; with no piece
    /// a random piece that makes no match is placed, and a don't-place piece leaves the cell empty
    /// for the first drop. Drop-from spaces replace the space above as the source of falling
    /// pieces, taken in turn; one off the board means new pieces come in there.
    /// </summary>
    [Serializable]
    public class SetUpSpace
    {
        [SerializeField]
        public SpaceTypeReference m_spaceTypeREF;
        [SerializeField]
        public PieceTypeReference m_filledWithPieceREF;
        [SerializeField]
        public PieceModificationReference m_modificationREF;
        [SerializeField]
        public BehaviourModificationReference m_behaviourModifierREF;
        [SerializeField]
        public Range m_behaviourRange;
        [SerializeField]
        public bool m_shuffleLocked;
        [SerializeField]
        public GameBoard.Offset[] m_dropFromSpaces;
    }

    /// <summary>
    /// A piece that rises into one of the low rise slots after moves: first after m_firstMove
    /// moves, then every m_everyNumberOfMoves moves (0 means only once), while fewer than
    /// m_maxOnBoard such pieces are on the board (0 means no limit).
    /// </summary>
    [Serializable]
    public class SpawnRule
    {
        [SerializeField]
        public PieceTypeReference m_pieceTypeREF;
        [SerializeField]
        public BehaviourModificationReference m_behaviourREF;
        [SerializeField]
        public PieceModificationReference m_modificationREF;
        [SerializeField]
        public Range m_range;
        [SerializeField]
        public int m_firstMove;
        [SerializeField]
        public int m_everyNumberOfMoves;
        [SerializeField]
        public int m_maxOnBoard;
    }

    [SerializeField]
    public int m_width;
    [SerializeField]
    public int m_height;

    /// <summary>
    /// Row by row from the top row down, each row left to right, so index is
    /// (m_height - 1 - y) * m_width + x. Cells past the end of the array use the defaults.
    /// </summary>
    [SerializeField]
    public SetUpSpace[] m_spaceLayout;

    [SerializeField]
    public DropBiasSetup[] m_dropPieces;

    [SerializeField]
    public ModifyBiasSetup[] m_modifyPieces;

    /// <summary>
    /// The rows that dig levels push in from the bottom; empty means the digger's own rock.
    /// </summary>
    [SerializeField]
    public DropBiasSetup[] m_digPieces;

    [SerializeField]
    public SpawnRule[] m_spawnRules;

    /// <summary>
    /// One entry per column: whether rising pieces may come up in that column.
    /// </summary>
    [SerializeField]
    public bool[] m_lowRiseSlots;

    [SerializeField]
    public GameRules.RuleData m_ruleData;

    [SerializeField]
    public string m_namedTextFailText;

    [SerializeField]
    public PieceTypeReference[] m_availableBoostsForLevel;

    /// <summary>
    /// The steps of the board tutorial shown the first time the level is played; empty for none.
    /// </summary>
    [SerializeField]
    public BoardTutorialRunner.TutorialStep[] m_tutorialSteps;

    /// <summary>
    /// The menu tutorial shown over the level's pre-game popup the first time it is offered; none when unset.
    /// </summary>
    [SerializeField]
    public MenuTutorial m_menuTutorial;

    /// <summary>
    /// The asset's name, which is unique among the levels.
    /// </summary>
    public string GetId()
    {
        return name;
    }

    public SetUpSpace GetSetUpSpace(int x, int y)
    {
        int index = (m_height - 1 - y) * m_width + x;
        if (m_spaceLayout == null || index < 0 || index >= m_spaceLayout.Length)
        {
            return null;
        }
        return m_spaceLayout[index];
    }
}
