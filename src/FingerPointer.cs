using UnityEngine;

/// <summary>
/// The tutorial's pointing finger. Once told which element to press, it keeps itself on that
/// element (plus an offset) while it is shown, following it if it moves or is rebuilt.
/// </summary>
public class FingerPointer : MonoBehaviour
{
    /// <summary>Where the fingertip sits from the element's centre, in world units.</summary>
    [SerializeField]
    private Vector3 m_offset = Vector3.zero;

    private string m_elementName;

    public void HighlightButtonToPress(string elementName)
    {
        m_elementName = elementName;
        FollowElement();
    }

    private void LateUpdate()
    {
        FollowElement();
    }

    private void FollowElement()
    {
        if (string.IsNullOrEmpty(m_elementName) || HighlightableUI.Instance == null)
        {
            return;
        }
        HighlightableHudElement element = HighlightableUI.Instance.GetElement(m_elementName);
        if (element != null)
        {
            transform.position = element.transform.position + m_offset;
        }
    }
}
