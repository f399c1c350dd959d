// Stand-in for 2D Toolkit: UI controls (scrollable area, scroll bar, text input, toggle button, progress bar) keeping their state as plain values.
using System;
using UnityEngine;

/// <summary>
/// A scrolling list. Value is the scroll position from 0 (start) to 1 (end). A held press on an
/// item inside the area that moves more than a few pixels is a swipe: it scrolls the area and
/// makes GetIsBeingInteractedWith true, so the list's buttons can ignore it.
/// </summary>
public class tk2dUIScrollableArea : MonoBehaviour
{
    private const float SwipeStartDistance = 10f;

    [SerializeField] private GameObject m_contentContainer;
    [SerializeField] private tk2dUIScrollbar m_scrollBar;
    [SerializeField] private float m_contentLength;
    [SerializeField] private float m_visibleAreaLength;
    [SerializeField] private float m_value;

    private Vector2 m_lastTouchPosition;
    private bool m_swiping;

    public GameObject contentContainer
    {
        get { return m_contentContainer; }
    }

    public tk2dUIScrollbar scrollBar
    {
        get { return m_scrollBar; }
    }

    public float ContentLength
    {
        get { return m_contentLength; }
        set { m_contentLength = value; }
    }

    public float VisibleAreaLength
    {
        get { return m_visibleAreaLength; }
        set { m_visibleAreaLength = value; }
    }

    public float Value
    {
        get { return m_value; }
        set { m_value = Mathf.Clamp01(value); }
    }

    /// <summary>
    /// The height that the content's active objects span. Sizes of the pieces are not known here,
    /// so it is the spread of their positions.
    /// </summary>
    public float MeasureContentLength()
    {
        if (m_contentContainer == null)
        {
            return 0f;
        }
        bool any = false;
        float min = 0f;
        float max = 0f;
        foreach (Transform t in m_contentContainer.GetComponentsInChildren<Transform>())
        {
            if (t == m_contentContainer.transform)
            {
                continue;
            }
            float y = t.position.y;
            min = any ? Mathf.Min(min, y) : y;
            max = any ? Mathf.Max(max, y) : y;
            any = true;
        }
        return max - min;
    }

    /// <summary>True while a swipe on the area is going on.</summary>
    public bool GetIsBeingInteractedWith()
    {
        tk2dUIManager manager = HeldPressInside();
        return manager != null && (m_swiping || manager.TouchMovement.magnitude > SwipeStartDistance);
    }

    private tk2dUIManager HeldPressInside()
    {
        tk2dUIManager manager = tk2dUIManager.Instance__NoCreate;
        if (manager == null || manager.PressedItem == null || !manager.PressedItem.transform.IsChildOf(transform))
        {
            return null;
        }
        return manager;
    }

    private void Update()
    {
        tk2dUIManager manager = HeldPressInside();
        if (manager == null)
        {
            m_swiping = false;
            return;
        }
        if (!m_swiping && manager.TouchMovement.magnitude > SwipeStartDistance)
        {
            m_swiping = true;
            m_lastTouchPosition = manager.TouchPosition - manager.TouchMovement;
        }
        if (m_swiping)
        {
            // A finger moving up pulls the content up, towards its end; one pixel is one unit.
            float scrollable = m_contentLength - m_visibleAreaLength;
            if (scrollable > 0f)
            {
                Value = m_value + (manager.TouchPosition.y - m_lastTouchPosition.y) / scrollable;
            }
            m_lastTouchPosition = manager.TouchPosition;
        }
    }
}

/// <summary>The scroll bar shown beside a scrollable area.</summary>
public class tk2dUIScrollbar : MonoBehaviour
{
}

/// <summary>
/// A text field. The device side types with TypeText, which raises OnTextChange; setting Text from
/// code does not. The label shows the text, or the empty display text while there is none.
/// </summary>
public class tk2dUITextInput : MonoBehaviour
{
    [SerializeField] private string m_text = "";
    [SerializeField] private string m_emptyDisplayText = "";
    [SerializeField] private tk2dTextMesh m_inputLabel;

    public event Action<tk2dUITextInput> OnTextChange;

    public string Text
    {
        get { return m_text; }
        set
        {
            m_text = value ?? "";
            ShowText();
        }
    }

    public void SetEmptyDisplayText(string emptyDisplayText)
    {
        m_emptyDisplayText = emptyDisplayText ?? "";
        ShowText();
    }

    /// <summary>What the player typed replaces the text; false (nothing changes) when the field is inactive or disabled.</summary>
    public bool TypeText(string text)
    {
        if (!isActiveAndEnabled)
        {
            return false;
        }
        Text = text;
        OnTextChange?.Invoke(this);
        return true;
    }

    private void Awake()
    {
        ShowText();
    }

    private void ShowText()
    {
        if (m_inputLabel != null)
        {
            m_inputLabel.text = m_text.Length > 0 ? m_text : m_emptyDisplayText;
        }
    }
}

/// <summary>
/// An on/off button: a click on its tk2dUIItem flips it. Each change of IsOn, from a click or from
/// code, shows the on or off object and raises OnToggle.
/// </summary>
public class tk2dUIToggleButton : MonoBehaviour
{
    [SerializeField] private tk2dUIItem m_uiItem;
    [SerializeField] private GameObject m_onStateObject;
    [SerializeField] private GameObject m_offStateObject;
    [SerializeField] private bool m_isOn = true;

    public event Action<tk2dUIToggleButton> OnToggle;

    public bool IsOn
    {
        get { return m_isOn; }
        set
        {
            if (m_isOn == value)
            {
                return;
            }
            m_isOn = value;
            ShowState();
            OnToggle?.Invoke(this);
        }
    }

    private void Awake()
    {
        if (m_uiItem == null)
        {
            m_uiItem = GetComponent<tk2dUIItem>();
        }
        ShowState();
    }

    private void OnEnable()
    {
        if (m_uiItem != null)
        {
            m_uiItem.OnClick += HandleClick;
        }
    }

    private void OnDisable()
    {
        if (m_uiItem != null)
        {
            m_uiItem.OnClick -= HandleClick;
        }
    }

    private void HandleClick()
    {
        IsOn = !IsOn;
    }

    private void ShowState()
    {
        if (m_onStateObject != null)
        {
            m_onStateObject.SetActive(m_isOn);
        }
        if (m_offStateObject != null)
        {
            m_offStateObject.SetActive(!m_isOn);
        }
    }
}

/// <summary>A bar filled from 0 (empty) to 1 (full).</summary>
public class tk2dUIProgressBar : MonoBehaviour
{
    [SerializeField] private float m_value;

    public float Value
    {
        get { return m_value; }
        set { m_value = Mathf.Clamp01(value); }
    }
}
