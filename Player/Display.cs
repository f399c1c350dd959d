/*
 * Turns the live scene into text rows by walking each parentless object depth-first. An active
 * object adds a row for an enabled button, for non-empty text, for a game board followed by a grid
 * of its cells, and for the game HUD as a one-line summary of the round. Inactive objects and
 * everything under them are left out, while a disabled renderer hides only its own object's rows.
 * Commands prints these rows for its screen command.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player
{
    /// <summary>What the display shows: the active texts and buttons, by path, in hierarchy order, and the board and its HUD's figures.</summary>
    public static class Display
    {
        public static List<string> Rows()
        {
            List<string> rows = new List<string>();
            // Roots are the loaded active objects without a parent, and their order sets the order
            // of the rows.
            IEnumerable<Transform> roots = Object.FindObjectsOfType<Transform>().Where(t => t.parent == null);
            foreach (Transform root in roots)
            {
                Walk(root, rows);
            }
            return rows;
        }

        private static void Walk(Transform t, List<string> rows)
        {
            // activeInHierarchy is false when the object or any of its parents is inactive, so the
            // whole subtree is dropped.
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            if (t.GetComponent<Renderer>() != null && !t.GetComponent<Renderer>().enabled)
            {
                // A renderer switched off draws nothing of its own object; its children draw themselves.
                foreach (Transform child in t)
                {
                    Walk(child, rows);
                }
                return;
            }
            tk2dTextMesh text = t.GetComponent<tk2dTextMesh>();
            tk2dUIItem button = t.GetComponent<tk2dUIItem>();
            // Board spaces carry buttons too but are left out here, since the board grid shows
            // them.
            if (button != null && button.enabled && t.GetComponent<GameBoardSpace>() == null)
            {
                rows.Add(t.gameObject.HierarchyPath() + " [button]");
            }
            if (text != null && !string.IsNullOrEmpty(text.text))
            {
                // Newlines are escaped as \n so each text stays on one row.
                rows.Add(t.gameObject.HierarchyPath() + ": \"" + text.text.Replace("\n", "\\n") + "\"");
            }
            GameBoard board = t.GetComponent<GameBoard>();
            // A board with no width yet is skipped, so it prints neither a header nor an empty
            // grid.
            if (board != null && board.GetWidth() > 0)
            {
                rows.Add(t.gameObject.HierarchyPath() + ": board (x to the right, y up; Space<x>_<y>)");
                rows.AddRange(BoardRows(board));
            }
            GUIGameInterface hud = t.GetComponent<GUIGameInterface>();
            // The HUD line reads the selected level's rules, so it is only written once a level is
            // selected.
            if (hud != null && ZalviZo.Singleton<SelectedLevel>.Instance.Get() != null)
            {
                rows.Add(t.gameObject.HierarchyPath() + ": " + HudLine(hud));
            }
            foreach (Transform child in t)
            {
                Walk(child, rows);
            }
        }

        /// <summary>
        /// One row of the board a line, top row first: each piece by the first two letters of its type, then its special
        /// (- | striped, + glowing, @ opal) and blocker (i ice, b bomb with its countdown); a space's own layer before it
        /// (d dirty, D doubly dirty), "." where the board has no space, "__" an empty space.
        /// </summary>
        private static IEnumerable<string> BoardRows(GameBoard board)
        {
            // y counts down from the top, so the first row printed is the board's highest row.
            for (int y = board.GetHeight() - 1; y >= 0; y--)
            {
                string row = "  y" + y + " |";
                for (int x = 0; x < board.GetWidth(); x++)
                {
                    // Each cell is padded to seven characters, for example " Bl|" becomes " Bl|"
                    // followed by three spaces, so the columns line up.
                    row += Cell(board.Get(x, y)).PadRight(7);
                }
                yield return row;
            }
        }

        private static string Cell(GameBoardSpace space)
        {
            // A space that can't be filled shows only as " .", with no layer or piece.
            if (!space.IsFillableSpaceIfEmpty())
            {
                return " .";
            }
            // The layer mark comes from the space type's name, with a blank for any other type, so
            // every filled-space cell starts with one character.
            string cell = space.GetSpaceType().name == "Dirty" ? "d" : space.GetSpaceType().name == "DoubleDirty" ? "D" : " ";
            ActivePiece piece = space.GetActivePiece();
            if (piece == null)
            {
                return cell + "__";
            }
            // For example, a piece type named BluePiece on a Dirty space gives "dBl". The type
            // name needs at least two characters.
            cell += piece.GetPieceType().name.Substring(0, 2);
            PieceModification modification = piece.GetModification();
            if (modification != null)
            {
                switch (modification.GetModificationType())
                {
                    case PieceModification.ModificationType.StripedHorizontal: cell += "-"; break;
                    case PieceModification.ModificationType.StripedVertical: cell += "|"; break;
                    case PieceModification.ModificationType.Glowing: cell += "+"; break;
                    // Any modification other than the three named ones shows as @.
                    default: cell += "@"; break;
                }
            }
            BehaviourModification blocker = piece.GetBehaviourModificationOriginal();
            // The blocker shows only while both the original and the current behaviour
            // modification exist. Its letter comes from the original's name and its figure from
            // the current one's message, so a blocker named Bomb with message 3 gives "b3".
            if (blocker != null && piece.GetBehaviourModification() != null)
            {
                cell += char.ToLower(blocker.name[0]) + piece.GetBehaviourModification().GetMessage();
            }
            return cell;
        }

        /// <summary>What the HUD shows of the round: moves, score against the stars, and the rule's targets.</summary>
        private static string HudLine(GUIGameInterface hud)
        {
            GameRules.RuleData rule = ZalviZo.Singleton<SelectedLevel>.Instance.Get().GetBoard().m_ruleData;
            // Endless rounds count moves played from the session data; every other rule shows the
            // HUD's moves left.
            string moves = rule.m_ruleSelection == GameRules.RuleSelection.Endless
                ? "moves played " + ZalviZo.Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetMoveCount() : "moves left " + hud.GetMovesRemaining();
            // For example: "Clear, moves left 12, score 3400 (stars at 1000/2000/3000)".
            string line = rule.m_ruleSelection + ", " + moves + ", score " + hud.GetCurrentScore()
                + " (stars at " + hud.GetOneStarScore() + "/" + hud.GetTwoStarScore() + "/" + hud.GetThreeStarScore() + ")";
            switch (rule.m_ruleSelection)
            {
                case GameRules.RuleSelection.Clear:
                    // Clear then appends text such as ", spaces left to clear 5 of 20".
                    return line + ", spaces left to clear " + hud.GetNumberOfUnclearedPieces() + " of " + hud.GetTargetPiecesToClear();
                case GameRules.RuleSelection.Dig:
                    return line + ", dug " + hud.GetDigDepth() + " of " + hud.GetDigTarget();
                case GameRules.RuleSelection.OrderedSpecifiedMatches:
                    return line + ", orders done " + hud.GetOrderProgress() + " of " + hud.GetOrderTarget();
                case GameRules.RuleSelection.Harvest:
                    Dictionary<string, int> left = ZalviZo.Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GetHarvestLeft();
                    // A null harvest table gives "to collect: " with nothing after it. Otherwise
                    // each entry prints as its name and count, joined by commas.
                    return line + ", to collect: " + (left == null ? "" : string.Join(", ", left.Select(p => p.Key + " " + p.Value)));
                default:
                    // Other rules add nothing after the score.
                    return line;
            }
        }
    }
}
