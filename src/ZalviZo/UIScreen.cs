using UnityEngine;

namespace ZalviZo
{
    /// <summary>
    /// Marks a full-screen page of the menus (start, map, shop, game...). UIScreenManager shows one
    /// at a time, finding each by its object's name; the page's own scripts sit beside it.
    /// </summary>
    public class UIScreen : MonoBehaviour
    {
        /// <summary>Called by the manager each time the screen is shown, after it is active.</summary>
        protected internal virtual void HandleShown()
        {
        }
    }
}
