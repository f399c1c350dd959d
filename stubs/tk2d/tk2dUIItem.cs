// Stand-in for 2D Toolkit: the pressable UI item, raising its events when the device side (tk2dUIManager) presses and releases it.
using System;
using UnityEngine;

/// <summary>Where a touch is on the screen, in pixels from the bottom left.</summary>
public struct tk2dUITouch
{
    private readonly Vector2 m_position;

    public tk2dUITouch(Vector2 position)
    {
        m_position = position;
    }

    public Vector2 position
    {
        get { return m_position; }
    }
}

public class tk2dUIItem : MonoBehaviour
{
    private tk2dUITouch m_touch;

    public event Action OnDown;
    public event Action<tk2dUIItem> OnDownUIItem;
    public event Action OnClick;
    public event Action<tk2dUIItem> OnClickUIItem;
    public event Action OnRelease;

    /// <summary>The touch that pressed the item, following the finger while the press is held.</summary>
    public tk2dUITouch Touch
    {
        get { return m_touch; }
    }

    /// <summary>A whole press and release in place, as a tap would give (the touch is left where it was).</summary>
    public void SimulateClick()
    {
        RaiseDown();
        RaiseClick();
        RaiseRelease();
    }

    internal void MoveTouch(Vector2 position)
    {
        m_touch = new tk2dUITouch(position);
    }

    internal void RaiseDown()
    {
        OnDown?.Invoke();
        OnDownUIItem?.Invoke(this);
    }

    internal void RaiseClick()
    {
        OnClick?.Invoke();
        OnClickUIItem?.Invoke(this);
    }

    internal void RaiseRelease()
    {
        OnRelease?.Invoke();
    }
}
