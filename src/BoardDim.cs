using UnityEngine;

/// <summary>
/// Darkens the board while a colour clear runs. Clears can overlap, so the board stays dark until
/// every Dim has been matched by an UnDim.
/// </summary>
public class BoardDim : MonoBehaviour
{
    [SerializeField]
    private GameObject m_dimHierarchy;

    private int m_dimCount;

    public void Dim()
    {
        m_dimCount++;
        m_dimHierarchy.SetActive(true);
    }

    public void UnDim()
    {
        m_dimCount = Mathf.Max(m_dimCount - 1, 0);
        if (m_dimCount == 0)
        {
            m_dimHierarchy.SetActive(false);
        }
    }

    /// <summary>
    /// Used when running clears are stopped, so their UnDim calls will never come.
    /// </summary>
    public void TearDown()
    {
        m_dimCount = 0;
        m_dimHierarchy.SetActive(false);
    }
}
