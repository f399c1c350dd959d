/*
 * Models one board cell: it holds its grid coordinates, space type and current piece, and answers
 * the board's fill and drop questions about that cell. Start subscribes to the press and drag
 * events. SetUp must run before the coordinates, board or texture are used. Custom drop sources
 * and the fall seed work as a pair: the seed, taken modulo the number of sources, picks which
 * source is reported, and the seed only advances while the cell is marked. A press either starts a
 * drag-to-swap, which OnDrag turns into at most one swap attempt, or is passed to the boost
 * controller as a space selection.
 */
using UnityEngine;
using System.Collections.Generic;
using WingroveAudio;

public class GameBoardSpace : MonoBehaviour
{
	[SerializeField]
	private SpaceType m_spaceType;
	[SerializeField]
	private tk2dSprite m_texture;
	[SerializeField]
	private Material m_materialOverride;

    /// <summary>
    /// m_hasPiece always mirrors whether m_currentPiece is non-null; SetActivePiece sets both, and
    /// the piece queries test the flag before touching the piece.
    /// </summary>
    private ActivePiece m_currentPiece;

    private bool m_hasPiece;

    /// <summary>
    /// The drag offset's length must exceed this before OnDrag picks a swap direction; at or below
    /// it nothing happens and the drag continues.
    /// </summary>
    [SerializeField] private float m_minDragDist;

    private GameBoard m_board;

    private int m_x;
    public int GetX()
    {
        return m_x;
    }

    private int m_y;
    public int GetY()
    {
        return m_y;
    }

    [SerializeField] private tk2dUIItem m_uiItem;
    [SerializeField] private DragCalculator m_dragCalculator;

    private Vector2 m_dragMovement;

    /// <summary>
    /// Neighbour offset (-1, 0 or 1 per axis) of the swap currently shown, with 0,0 meaning none;
    /// OnDrag zeroes both right after TrySwap, so between presses they stay zero.
    /// </summary>
    private int m_showingSwapX = 0;
    private int m_showingSwapY = 0;

    /// <summary>
    /// Set by a normal-play press and cleared once OnDrag settles on a direction, so each press
    /// yields at most one swap attempt.
    /// </summary>
    private bool m_isMoving;

    /// <summary>
    /// Chooses among the custom drop sources and only grows, through IncrementFallSeed while
    /// m_markedForNextSeed is set.
    /// </summary>
    private int m_fallSeed;
    private bool m_markedForNextSeed;

    int m_accessibility;
    public void SetAccessibility(int value)
    {
        m_accessibility = value;
    }
    public int GetAccessibility()
    {
        return m_accessibility;
    }

    class DropFromSpace
    {
        public int m_x;
        public int m_y;
    }
    private List<DropFromSpace> m_customDropFroms = new List<DropFromSpace>();
    public bool HasSpecificDropFrom()
    {
        return m_customDropFroms.Count > 0;
    }
    /// <summary>
    /// Precondition: HasSpecificDropFrom is true, since an empty list makes the modulo divide by
    /// zero. Example: seed 5 with 2 sources picks index 1, and GetDropFromY uses the same index, so
    /// X and Y come from one entry.
    /// </summary>
    public int GetDropFromX()
    {
        return m_customDropFroms[m_fallSeed % m_customDropFroms.Count].m_x;
    }
    public int GetDropFromY()
    {
        return m_customDropFroms[m_fallSeed % m_customDropFroms.Count].m_y;
    }

    /// <summary>
    /// These subscriptions are removed in OnDestroy; the two must stay matched.
    /// </summary>
    private void Start()
    {
		//delegates
		m_uiItem.OnDown += OnPress;
    	m_dragCalculator.OnDrag += OnDrag;
    }

    public void SetUp(SpaceType st, GameBoard board, int x, int y)
    {
        m_x = x;
        m_y = y;
        m_board = board;

        m_spaceType = st;

		// A null or empty texture name for this coordinate hides the renderer; otherwise the
		// sprite is set, the material override is applied if one is assigned, and the renderer is
		// shown.
		if(!string.IsNullOrEmpty(st.GetTextureName(x, y)))
		{
	        m_texture.SetSprite(st.GetTextureName(x, y));
			if(m_materialOverride != null)
			{
				m_texture.GetComponent<Renderer>().sharedMaterial = m_materialOverride;
			}
	        m_texture.GetComponent<Renderer>().enabled = true;
        }
		else
		{
			m_texture.GetComponent<Renderer>().enabled = false;
		}
    }

    public bool UseDirectMovement()
    {
        return m_board.UseDirectMovement();
    }

    /// <summary>
    /// Returns the piece's hard-block result; an empty space gives false.
    /// </summary>
    public bool PostMove(GameBoard board)
    {
        bool hardBlock = false;
        if(m_hasPiece)
        {
            hardBlock = m_currentPiece.PostMove(board, this);
        }
        return hardBlock;
    }

    public void PostMoveActivate(GameBoard board)
    {
        if(m_hasPiece)
        {
            m_currentPiece.PostMoveActivate(board, this);
        }
    }

    /// <summary>
    /// Replaces the list with a new empty one, so HasSpecificDropFrom turns false and
    /// GetDropFromX/Y must not be called.
    /// </summary>
    public void ClearSpecificDropFrom()
    {
        m_customDropFroms = new List<DropFromSpace>();
    }
    /// <summary>
    /// Duplicates are kept, which weights the choice: with sources A, A, B, seeds 0 and 1 pick A
    /// and seed 2 picks B.
    /// </summary>
    public void SetSpecificDropFrom(int x, int y)
    {
        DropFromSpace newDrop = new DropFromSpace();
        newDrop.m_x = x;
        newDrop.m_y = y;
        m_customDropFroms.Add(newDrop);
    }

    public bool CanBeFilledCurrently()
    {
        return !m_hasPiece && m_spaceType.IsFillable();
    }

    public bool IsFilled()
    {
        return m_hasPiece;
    }

    public bool IsFillableSpaceIfEmpty()
    {
        return m_spaceType.IsFillable();
    }

    /// <summary>
    /// An empty fillable space counts as fillable. A filled one does not if its piece type, or the
    /// original of its behaviour modification, blocks fall-through. Otherwise the space type
    /// decides.
    /// </summary>
    public bool IsFillableSpace()
    {
        if(m_spaceType.IsFillable() && IsFilled())
        {
            if(m_currentPiece.GetPieceType().BlocksFallThrough())
            {
                return false;
            }
            if (m_currentPiece.GetBehaviourModificationOriginal() != null && m_currentPiece.GetBehaviourModificationOriginal().BlocksFallThrough())
            {
                return false;
            }
        }
        return m_spaceType.IsFillable();
    }

    public int GetFallSeed()
    {
        return m_fallSeed;
    }

    public void MarkForNextSeed(bool mark)
    {
        m_markedForNextSeed = mark;
    }

    /// <summary>
    /// Adds one per call only while marked; the mark persists until MarkForNextSeed(false), so
    /// repeated calls keep advancing.
    /// </summary>
    public void IncrementFallSeed()
    {
        if(m_markedForNextSeed)
        {
            m_fallSeed++;
        }
    }

    /// <summary>
    /// Passing null empties the space.
    /// </summary>
    public void SetActivePiece(ActivePiece ap)
    {
        m_currentPiece = ap;
        m_hasPiece = (ap != null);
    }

    public ActivePiece GetActivePiece()
    {
        return m_currentPiece;
	}

    public PieceType GetPieceType()
    {
        if(m_hasPiece)
        {
            return m_currentPiece.GetPieceType();
        }
        else
        {
            return null;
        }
    }

    public PieceModification GetPieceModification()
    {
        if (m_hasPiece)
        {
            return m_currentPiece.GetModification();
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// An empty space reports true; otherwise the piece decides.
    /// </summary>
    public bool DoesDrop()
    {
        if(!m_hasPiece)
        {
            return true;
        }
        return m_currentPiece.DoesDrop();
    }

    public SpaceType GetSpaceType()
    {
        return m_spaceType;
    }

    /// <summary>
    /// While the boost controller is in NotSelectingSpace, a press starts a fresh drag and resets
    /// the offset and the shown swap. In any other selection state the drag calculator is disabled
    /// and the press goes to the controller, which forwards it to the active boost.
    /// </summary>
    public void OnPress()
    {
        if(InGameBoostController.Instance.GetSpaceSelectionState() == InGameBoostController.SpaceSelectionStates.NotSelectingSpace)
        {
            //enable dragCalculator
            m_dragCalculator.enabled = true;

            //begin the drag
            m_dragCalculator.StartDrag();

            m_dragMovement = Vector2.zero;

            m_showingSwapX = 0;
            m_showingSwapY = 0;

            m_isMoving = true;
        }
        else
        {
            m_dragCalculator.enabled = false;
            InGameBoostController.Instance.SelectSpace(this);
        }
    }

    /// <summary>
    /// The direction follows the dominant axis of the offset from this space's position, and ties
    /// go to the y axis. Example: offset (0.5, -0.2) with minimum 0.3 has length of about 0.54,
    /// which is greater than 0.3; |x| &gt; |y| and x &gt; 0, so swapX is 1 and the target is
    /// (m_x+1, m_y).
    /// </summary>
    private void OnDrag(Vector2 touchLocation)
    {
        if (m_isMoving)
        {
            //show pre swap
            Vector2 startLocation = transform.position;
            m_dragMovement = touchLocation - startLocation;

            int swapX = 0;
            int swapY = 0;
            if (m_dragMovement.magnitude > m_minDragDist)
            {
                //show swap
                if (Mathf.Abs(m_dragMovement.x) > Mathf.Abs(m_dragMovement.y))
                {
                    if (m_dragMovement.x > 0.0f)
                    {
                        swapX = 1;
                    }
                    else if (m_dragMovement.x < 0.0f)
                    {
                        swapX = -1;
                    }
                }
                else
                {
                    if (m_dragMovement.y > 0.0f)
                    {
                        swapY = 1;
                    }
                    else if (m_dragMovement.y < 0.0f)
                    {
                        swapY = -1;
                    }
                }
            }

            // Reached only once a direction is chosen, because under the minimum the direction
            // stays 0,0 and equals the shown offset.
            if (m_showingSwapX != swapX || m_showingSwapY != swapY)
            {
                // Undoes any swap still on display before trying the new direction.
                if (m_showingSwapX != 0 || m_showingSwapY != 0)
                {
                    m_board.ReturnSwap(m_x, m_y, m_x + m_showingSwapX, m_y + m_showingSwapY);

                    m_showingSwapX = 0;
                    m_showingSwapY = 0;
                }
                // The swap is shown and tried only if it is a valid user swap and the board is
                // interactive; either way the drag ends below.
                bool validSwap = m_board.IsValidUserSwap(m_x, m_y, m_x + swapX, m_y + swapY);
                if (validSwap)
                {
                    if(m_board.IsInteractive())
                    {
                        m_board.ShowSwap(m_x, m_y, m_x + swapX, m_y + swapY);
                        m_showingSwapX = swapX;
                        m_showingSwapY = swapY;
                        m_board.TrySwap(m_x, m_y, m_x + m_showingSwapX, m_y + m_showingSwapY);

                        m_showingSwapX = 0;
                        m_showingSwapY = 0;
                    }
                }
                // Ends the drag even when no swap was made, so a new press is needed to try again.
                m_isMoving = false;
                m_dragCalculator.EndDrag();

            }
        }
    }

    private void OnDestroy() 
	{
		//delegates
		m_uiItem.OnDown -= OnPress;
		m_dragCalculator.OnDrag -= OnDrag;
	}
}
