using UnityEngine;

/// <summary>
/// A piece on the board: its type, special modification and behaviour modification, its health,
/// and its movement towards the space it belongs to. Pieces are pooled, so SetUp resets all of it.
/// </summary>
public class ActivePiece : MonoBehaviour
{
    [SerializeField]
    private tk2dSprite m_pieceSprite;
    [SerializeField]
    private tk2dSprite m_modificationSprite;
    [SerializeField]
    private tk2dSprite m_behaviourSpriteFront;
    [SerializeField]
    private tk2dSprite m_behaviourSpriteBehind;
    [SerializeField]
    private tk2dTextMesh m_behaviourText;
    [SerializeField]
    private GameObject m_boostTag;
    [SerializeField]
    private GameObject m_hintHierarchy;
    [SerializeField]
    private GameObject m_raisedHierarchy;

    /// <summary>
    /// Speeds are in tiles per second, so boards of any spacing move alike.
    /// </summary>
    [SerializeField]
    private float m_moveSpeed = 8f;
    [SerializeField]
    private float m_climbSpeed = 3f;
    [SerializeField]
    private float m_fallAcceleration = 40f;
    [SerializeField]
    private float m_maxFallSpeed = 14f;

    private PieceType m_pieceType;
    private PieceModification m_modification;
    // Each piece works on its own copy, because a behaviour modification keeps its health in
    // itself; the original asset is kept for comparisons and harvest counts.
    private BehaviourModification m_behaviour;
    private BehaviourModification m_behaviourOriginal;
    private int m_health;
    private float m_gridSpacing;
    private bool m_shuffleLocked;

    private GameBoardSpace m_targetSpace;
    private Vector3 m_previewOffset;
    private bool m_isMoving;
    private bool m_isFalling;
    private bool m_climbing;
    private float m_fallSpeed;
    private string m_shownMessage;

    public void SetUp(PieceType pt, float gridSpacing, bool isBenefiting)
    {
        m_pieceType = pt;
        m_gridSpacing = gridSpacing;
        m_health = pt.GetHealth();
        m_modification = null;
        m_behaviour = null;
        m_behaviourOriginal = null;
        m_shuffleLocked = false;

        m_targetSpace = null;
        m_previewOffset = Vector3.zero;
        m_isMoving = false;
        m_isFalling = false;
        m_climbing = false;
        m_fallSpeed = 0f;

        m_boostTag.SetActive(isBenefiting);
        m_hintHierarchy.SetActive(false);
        Go3D(false);

        RefreshPieceSprite();
        RefreshModificationSprite();
        RefreshBehaviourDisplay();

        ZalviZo.Singleton<SessionData>.Instance.GetCurrentLevelSessionData().AddPieceCreated(this);
    }

    public PieceType GetPieceType()
    {
        return m_pieceType;
    }

    public PieceModification GetModification()
    {
        return m_modification;
    }

    public void SetModification(PieceModification pm)
    {
        m_modification = pm;
        RefreshModificationSprite();
    }

    public BehaviourModification GetBehaviourModification()
    {
        return m_behaviour;
    }

    public BehaviourModification GetBehaviourModificationOriginal()
    {
        return m_behaviourOriginal;
    }

    /// <summary>
    /// Null removes the modification. A range sets the copy's health when the modification takes
    /// its health from a range.
    /// </summary>
    public void SetBehaviourModification(BehaviourModification bm, BoardTemplate.Range range)
    {
        m_behaviourOriginal = bm;
        m_behaviour = null;
        if (bm != null)
        {
            m_behaviour = Instantiate(bm);
            if (range != null)
            {
                m_behaviour.SetRange(range);
            }
        }
        RefreshBehaviourDisplay();
    }

    public bool IsMatchable()
    {
        return m_pieceType.Matchable() && (m_behaviour == null || !m_behaviour.PreventMatch());
    }

    public bool IsSwappable()
    {
        return m_pieceType.IsUserMoveable() && (m_behaviour == null || !m_behaviour.PreventUserMovement());
    }

    public bool DoesDrop()
    {
        return m_pieceType.DoesDrop() && (m_behaviour == null || !m_behaviour.PreventsFalling());
    }

    /// <summary>
    /// A hit on the piece itself: a piece with health left loses one and stays; returns true when
    /// it has none left and is to be destroyed.
    /// </summary>
    public bool Damage()
    {
        if (m_health <= 0)
        {
            return true;
        }

        m_health--;
        RefreshPieceSprite();

        if (!string.IsNullOrEmpty(m_pieceType.GetDamageAudioEvent()))
        {
            WingroveAudio.WingroveRoot.Instance.PostEvent(m_pieceType.GetDamageAudioEvent());
        }
        BoardEffects.Instance.DoEffect(m_pieceType.GetDamageEffect(), transform, m_pieceType.m_effectColor);
        return false;
    }

    /// <summary>
    /// The next move up is made at climbing speed.
    /// </summary>
    public void Climb()
    {
        m_climbing = true;
    }

    /// <summary>
    /// Shows the piece raised off the board, as pieces made or changed by a special effect are.
    /// </summary>
    public void Go3D(bool raised)
    {
        m_raisedHierarchy.SetActive(raised);
    }

    /// <summary>
    /// Runs the behaviour modification's end of turn; true when it moved the piece, so the board
    /// must look for matches again.
    /// </summary>
    public bool PostMove(GameBoard board, GameBoardSpace space)
    {
        if (m_behaviour == null)
        {
            return false;
        }
        return m_behaviour.OnPostTurn(board, space);
    }

    public void PostMoveActivate(GameBoard board, GameBoardSpace space)
    {
        if (m_behaviour != null)
        {
            m_behaviour.OnPostTurnActivate(board, space);
        }
    }

    /// <summary>
    /// The piece belongs to this space from now on and moves there: at once when instant,
    /// otherwise at move speed, or accelerating when it is falling.
    /// </summary>
    public void SetTargetSpace(GameBoardSpace space, bool instant, bool isFalling)
    {
        m_targetSpace = space;
        if (space == null)
        {
            m_isMoving = false;
            return;
        }

        if (instant)
        {
            transform.position = space.transform.position + m_previewOffset;
            m_isMoving = false;
            m_isFalling = false;
            m_fallSpeed = 0f;
            return;
        }

        if (isFalling && !m_isFalling)
        {
            m_fallSpeed = 0f;
        }
        m_isFalling = isFalling;
        m_isMoving = true;
    }

    public GameBoardSpace GetSpace()
    {
        return m_targetSpace;
    }

    public bool IsMoving()
    {
        return m_isMoving;
    }

    public bool IsShuffleLocked()
    {
        return m_shuffleLocked;
    }

    public void SetShuffleLocked(bool locked)
    {
        m_shuffleLocked = locked;
    }

    public void ClearBoostTag()
    {
        m_boostTag.SetActive(false);
    }

    public void SetHintShowing(bool showing)
    {
        m_hintHierarchy.SetActive(showing);
    }

    /// <summary>
    /// Shifts the piece away from its space while a swap is previewed; zero puts it back.
    /// </summary>
    public void SetSwapPreview(Vector3 offset)
    {
        m_previewOffset = offset;
        if (m_targetSpace != null)
        {
            m_isMoving = true;
        }
    }

    private void Update()
    {
        if (!m_isMoving || m_targetSpace == null)
        {
            return;
        }

        Vector3 target = m_targetSpace.transform.position + m_previewOffset;
        float speed = m_moveSpeed;
        if (m_climbing)
        {
            speed = m_climbSpeed;
        }
        else if (m_isFalling && !m_targetSpace.UseDirectMovement())
        {
            m_fallSpeed = Mathf.Min(m_fallSpeed + m_fallAcceleration * Time.deltaTime, m_maxFallSpeed);
            speed = m_fallSpeed;
        }

        transform.position = Vector3.MoveTowards(transform.position, target, speed * Mathf.Max(m_gridSpacing, 0.01f) * Time.deltaTime);

        if ((transform.position - target).sqrMagnitude < 0.000001f)
        {
            transform.position = target;
            Arrive();
        }
    }

    private void LateUpdate()
    {
        // The modification's health changes inside it (hits, bomb countdown), so its number is
        // checked each frame.
        if (m_behaviour != null && m_behaviour.GetMessage() != m_shownMessage)
        {
            RefreshBehaviourDisplay();
        }
    }

    private void Arrive()
    {
        if (m_isFalling && !string.IsNullOrEmpty(m_pieceType.GetLandAudioEvent()))
        {
            WingroveAudio.WingroveRoot.Instance.PostEvent(m_pieceType.GetLandAudioEvent());
        }
        m_isMoving = false;
        m_isFalling = false;
        m_climbing = false;
        m_fallSpeed = 0f;
    }

    /// <summary>
    /// Full health shows the plain texture; each lost point shows the damage texture for the
    /// health that is left.
    /// </summary>
    private void RefreshPieceSprite()
    {
        m_pieceSprite.SetSprite(m_pieceType.GetTextureName(m_health >= m_pieceType.GetHealth() ? -1 : m_health));
    }

    private void RefreshModificationSprite()
    {
        bool show = m_modification != null && !string.IsNullOrEmpty(m_modification.GetTextureName());
        m_modificationSprite.gameObject.SetActive(show);
        if (show)
        {
            m_modificationSprite.SetSprite(m_modification.GetTextureName());
        }
    }

    private void RefreshBehaviourDisplay()
    {
        bool show = m_behaviour != null && m_behaviour.UseTexture() && !string.IsNullOrEmpty(m_behaviour.GetTextureName());
        bool behind = show && m_behaviour.IsSpriteBehind();
        m_behaviourSpriteFront.gameObject.SetActive(show && !behind);
        m_behaviourSpriteBehind.gameObject.SetActive(behind);
        if (show)
        {
            (behind ? m_behaviourSpriteBehind : m_behaviourSpriteFront).SetSprite(m_behaviour.GetTextureName());
        }

        m_shownMessage = m_behaviour != null ? m_behaviour.GetMessage() : string.Empty;
        m_behaviourText.text = m_shownMessage;
    }
}
