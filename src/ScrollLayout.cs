using UnityEngine;

/// <summary>
/// Places the active children of a scroll area's content one under another in sibling order,
/// each a fixed step below the last, starting at the object's origin.
/// </summary>
public class ScrollLayout : LayoutController
{
    /// <summary>The distance from the top of one row to the top of the next.</summary>
    [SerializeField]
    private float m_rowSpacing = 100.0f;

    public override void RepositionChildren()
    {
        int row = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            Vector3 position = child.localPosition;
            child.localPosition = new Vector3(position.x, -row * m_rowSpacing, position.z);
            row++;
        }
    }
}
