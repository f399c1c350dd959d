using System;
using UnityEngine;

/// <summary>
/// Drag calculator.
/// Added the ability to be disconnected from 2DToolKit User input items, 
/// and take a drag-start and drag-end event from anything.
/// </summary>
public class DragCalculator : MonoBehaviour {

    [SerializeField]
    private tk2dUIItem m_uiItem;
    
    // The changed positions will raise the delegate. OnDrag.
    public event System.Action<Vector2> OnDrag;
    
    private int m_slowInputCounter;
    /// <summary>
    /// OnDrag fires on every m_slowInputSimulator-th input update. At 1 it fires on each one; at 3
    /// it fires on every third.
    /// </summary>
    private int m_slowInputSimulator = 1;

    private Vector3 m_offset = Vector3.zero;

    public void StartDrag(tk2dUIItem item) {
        m_uiItem = item;

        // Each StartDrag adds another handler, so EndDrag must run between drags or updates fire
        // more than once.
        tk2dUIManager.Instance.OnInputUpdate += UpdatePosition;

        // Calculate offset again
        m_offset = Vector3.zero;
        Vector3 newPosition = CalculateNewPos();
        m_offset = transform.position - newPosition;
    }
    /// <summary>
    /// Uses the item already assigned, from the inspector or an earlier call.
    /// </summary>
    public void StartDrag () {
        tk2dUIManager.Instance.OnInputUpdate += UpdatePosition;

        // Calculate offset again
        m_offset = Vector3.zero;
        Vector3 newPosition = CalculateNewPos();
        m_offset = transform.position - newPosition;
    }

    public void EndDrag() {
        // Instance__NoCreate avoids creating a manager just to unsubscribe.
        if (tk2dUIManager.Instance__NoCreate != null) {
            tk2dUIManager.Instance.OnInputUpdate -= UpdatePosition;
        }
    }

    private void OnDisable() {
        EndDrag();
    }

    private void UpdatePosition() {

        m_slowInputCounter++;
        if (m_slowInputCounter % m_slowInputSimulator == 0) {
            if (OnDrag != null)
            {
                OnDrag((Vector2)CalculateNewPos());
            }
        }


    }
    
    private Vector3 CalculateNewPos ()
    {
        Vector2 touchPos = m_uiItem.Touch.position;
        Camera dragCamera = tk2dUIManager.Instance.GetUICameraForControl(this.gameObject);
        if (dragCamera == null)
        {
            EndDrag();
            //End the drag if the drag camera is null, something has gone wrong.
            return Vector3.zero;
        }
        // The depth is the z-distance from the camera to the object, so the point lands on the
        // object's plane.
        Vector3 worldPos = dragCamera.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, transform.position.z - dragCamera.transform.position.z));
        worldPos.z = transform.position.z;
        worldPos = worldPos + m_offset;
        
        return worldPos;
    }
}
