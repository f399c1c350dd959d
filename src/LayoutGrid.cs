using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places the active children in a grid of equal cells, row by row in sibling order, from the
/// object's origin rightwards and downwards. With one column it is a list.
/// </summary>
public class LayoutGrid : LayoutController
{
    [SerializeField]
    private int m_columns = 1;

    [SerializeField]
    private float m_cellWidth = 100.0f;

    [SerializeField]
    private float m_cellHeight = 100.0f;

    public override void RepositionChildren()
    {
        List<Transform> children = new List<Transform>();
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeSelf)
            {
                children.Add(child);
            }
        }

        int columns = Mathf.Max(1, m_columns);
        for (int i = 0; i < children.Count; i++)
        {
            int row = i / columns;
            int column = i % columns;
            Vector3 position = children[i].localPosition;
            children[i].localPosition = new Vector3(column * m_cellWidth, -row * m_cellHeight, position.z);
        }
    }

    /// <summary>
    /// Hides the children at once and destroys them at the end of the frame; until then they are
    /// still counted as children but take no place in the grid.
    /// </summary>
    public void ClearChildren()
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
            Destroy(child.gameObject);
        }
    }

    /// <summary>Destroys the children now, so new ones can be added in the same frame.</summary>
    public void ClearChildrenImmediate()
    {
        foreach (Transform child in transform)
        {
            DestroyImmediate(child.gameObject);
        }
    }
}
