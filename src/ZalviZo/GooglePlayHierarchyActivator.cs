/*
 * On Start, deactivates the assigned logged-in, logged-out and busy hierarchies and does nothing
 * more. All three fields must be assigned, since none is null-checked.
 */
using ZalviZo;
using UnityEngine;

namespace ZalviZo
{
    public class GooglePlayHierarchyActivator : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_loggedInHierarchy;
        [SerializeField]
        private GameObject m_loggedOutHierarchy;

        [SerializeField]
        private GameObject m_busyHierarchy;

        private void Start()
        {
            m_loggedInHierarchy.SetActive(false);
            m_loggedOutHierarchy.SetActive(false);
            m_busyHierarchy.SetActive(false);
        }
    }

}
