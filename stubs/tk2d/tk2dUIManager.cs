// Stand-in for 2D Toolkit: the UI input manager; its public Press/MoveTouch/Release are the device side the console Player drives.
using System;
using UnityEngine;

public class tk2dUIManager : MonoBehaviour
{
    private static tk2dUIManager s_instance;

    private tk2dUIItem m_pressedItem;
    private Vector2 m_pressPosition;
    private Vector2 m_touchPosition;

    /// <summary>Fires once a frame while a press is held, after the touch has moved to where the device put it.</summary>
    public event Action OnInputUpdate;

    /// <summary>The manager of the scene; when there is none, one is created on a new object that is kept across scene loads.</summary>
    public static tk2dUIManager Instance
    {
        get
        {
            tk2dUIManager manager = Instance__NoCreate;
            if (manager == null)
            {
                manager = new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
                DontDestroyOnLoad(manager.gameObject);
                s_instance = manager;
            }
            return manager;
        }
    }

    /// <summary>The manager of the scene, or null when there is none.</summary>
    public static tk2dUIManager Instance__NoCreate
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<tk2dUIManager>();
            }
            return s_instance;
        }
    }

    /// <summary>The item held down now, or null.</summary>
    public tk2dUIItem PressedItem
    {
        get { return m_pressedItem; }
    }

    /// <summary>Where the held touch is now, in screen pixels.</summary>
    public Vector2 TouchPosition
    {
        get { return m_touchPosition; }
    }

    /// <summary>How far the held touch has moved from where it went down, in screen pixels.</summary>
    internal Vector2 TouchMovement
    {
        get { return m_touchPosition - m_pressPosition; }
    }

    /// <summary>
    /// Why the item would not take a press now, or null when it would: it must be active and
    /// enabled, its collider (if it has one) enabled, and when tk2dUICameras view its layer, one
    /// of them enabled.
    /// </summary>
    public string GetPressBlocker(tk2dUIItem item)
    {
        if (item == null)
        {
            return "there is no item";
        }
        if (!item.gameObject.activeInHierarchy)
        {
            return "the item's object is inactive";
        }
        if (!item.enabled)
        {
            return "the item is disabled";
        }
        Collider collider = item.GetComponent<Collider>();
        if (collider != null && !collider.enabled)
        {
            return "the item's collider is disabled";
        }
        bool anyCamera = false;
        foreach (tk2dUICamera uiCamera in FindObjectsOfType<tk2dUICamera>())
        {
            if (tk2dCamera.ViewsLayer(uiCamera, item.gameObject.layer))
            {
                if (uiCamera.enabled)
                {
                    return null;
                }
                anyCamera = true;
            }
        }
        return anyCamera ? "the UI camera for layer " + item.gameObject.layer + " is disabled" : null;
    }

    /// <summary>
    /// Puts a finger down on the item at a screen position: the item's OnDown events fire. Returns
    /// false (and nothing fires) when GetPressBlocker names a reason. A press still held is
    /// released first, without a click.
    /// </summary>
    public bool Press(tk2dUIItem item, Vector2 screenPosition)
    {
        if (m_pressedItem != null)
        {
            Release(false);
        }
        if (GetPressBlocker(item) != null)
        {
            return false;
        }
        Input.SetTouchDown();
        m_pressedItem = item;
        m_pressPosition = screenPosition;
        m_touchPosition = screenPosition;
        item.MoveTouch(screenPosition);
        item.RaiseDown();
        return true;
    }

    /// <summary>Moves the held touch to a screen position; handlers see it on the next OnInputUpdate.</summary>
    public void MoveTouch(Vector2 screenPosition)
    {
        m_touchPosition = screenPosition;
        if (m_pressedItem != null)
        {
            m_pressedItem.MoveTouch(screenPosition);
        }
    }

    /// <summary>
    /// Lifts the finger: when it comes up over the item that it pressed, and that item could still
    /// take a press, OnClick and OnClickUIItem fire; then OnRelease fires.
    /// </summary>
    public void Release(bool releasedOverItem)
    {
        tk2dUIItem item = m_pressedItem;
        if (item == null)
        {
            m_pressedItem = null;
            return;
        }
        if (releasedOverItem && GetPressBlocker(item) == null)
        {
            item.RaiseClick();
        }
        m_pressedItem = null;
        item.RaiseRelease();
    }

    /// <summary>The camera of the enabled tk2dUICamera that views the control's layer, or null.</summary>
    public Camera GetUICameraForControl(GameObject control)
    {
        foreach (tk2dUICamera uiCamera in FindObjectsOfType<tk2dUICamera>())
        {
            if (uiCamera.enabled && tk2dCamera.ViewsLayer(uiCamera, control.layer))
            {
                return uiCamera.GetComponent<Camera>();
            }
        }
        return null;
    }

    private void Awake()
    {
        if (s_instance == null)
        {
            s_instance = this;
        }
    }

    private void Update()
    {
        if (m_pressedItem == null)
        {
            // A destroyed item ends its press without events.
            m_pressedItem = null;
            return;
        }
        OnInputUpdate?.Invoke();
    }

    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }
}
