/*
 * Pushes a scroll area down and shortens its visible length by the rendered height of a target
 * object while that object is active, then restores the original position and length when it
 * deactivates. The height is measured once in Start, and m_isOffset makes each change happen once
 * per transition rather than every frame.
 */
using UnityEngine;

public class OffsetScrollAreaWhenGameObjectActive : MonoBehaviour
{
    [SerializeField]
    private tk2dUIScrollableArea m_scrollableArea;

    [SerializeField]
    private GameObject m_targetGameObject;

    private bool m_isOffset;
    private float m_heightOfGameObject;
    private Vector3 m_scrollableAreaOriginalLocalPosistion;
    private float m_scrollableAreaOriginalVisibleAreaLength;

    private void Start()
    {
        m_heightOfGameObject = DisplayUtils.GetRendererBoundsOfGameObjectAndAllChildren(m_targetGameObject).size.y;
        m_scrollableAreaOriginalLocalPosistion = m_scrollableArea.transform.localPosition;
        m_scrollableAreaOriginalVisibleAreaLength = m_scrollableArea.VisibleAreaLength;
    }

    private void Update()
    {
        if (m_targetGameObject.activeInHierarchy && !m_isOffset)
        {
            m_scrollableArea.transform.localPosition = new Vector3(m_scrollableArea.transform.localPosition.x, m_scrollableArea.transform.localPosition.y - m_heightOfGameObject, m_scrollableArea.transform.localPosition.z);
            // Example: an 80-unit target turns a visible length of 600 into 520 and moves the area
            // from y 0 to -80.
            m_scrollableArea.VisibleAreaLength -= m_heightOfGameObject;
            m_isOffset = true;
        }
        else if (!m_targetGameObject.activeInHierarchy && m_isOffset)
        {
            m_scrollableArea.transform.localPosition = m_scrollableAreaOriginalLocalPosistion;
            m_scrollableArea.VisibleAreaLength = m_scrollableAreaOriginalVisibleAreaLength;
            m_isOffset = false;
        }
    }
}
