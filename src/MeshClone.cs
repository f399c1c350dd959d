/*
 * Holds a source GameObject reference assignable in the Inspector.
 */
using UnityEngine;

public class MeshClone : MonoBehaviour
{
    [SerializeField]
    public GameObject m_meshSource = null;
}
