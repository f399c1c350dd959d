using UnityEngine;

namespace Player
{
    /// <summary>The game screen of the Bootstrap scene: the board, its HUD and the popups of a round.</summary>
    public static class GameScreenBuilder
    {
        public static void Build(Transform gameScreen, Transform managers)
        {
        }
    }
}
