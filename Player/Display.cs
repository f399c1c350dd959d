using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player
{
    /// <summary>What the display shows: the active texts and buttons, by path, in hierarchy order.</summary>
    public static class Display
    {
        public static List<string> Rows()
        {
            List<string> rows = new List<string>();
            IEnumerable<Transform> roots = Object.FindObjectsOfType<Transform>().Where(t => t.parent == null);
            foreach (Transform root in roots)
            {
                Walk(root, rows);
            }
            return rows;
        }

        private static void Walk(Transform t, List<string> rows)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            tk2dTextMesh text = t.GetComponent<tk2dTextMesh>();
            tk2dUIItem button = t.GetComponent<tk2dUIItem>();
            if (button != null && button.enabled)
            {
                rows.Add(t.gameObject.HierarchyPath() + " [button]");
            }
            if (text != null && !string.IsNullOrEmpty(text.text))
            {
                rows.Add(t.gameObject.HierarchyPath() + ": \"" + text.text.Replace("\n", "\\n") + "\"");
            }
            foreach (Transform child in t)
            {
                Walk(child, rows);
            }
        }
    }
}
