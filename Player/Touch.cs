using System;
using UnityEngine;

namespace Player
{
    /// <summary>The device's touch screen and keys: presses, swipes and typing, through the UI kit's input manager.</summary>
    public static class Touch
    {
        /// <summary>Frames a swipe takes from press to release.</summary>
        private const int DragFrames = 6;

        private static tk2dUIItem Item(GameObject target)
        {
            tk2dUIItem item = target.GetComponent<tk2dUIItem>();
            if (item == null)
            {
                throw new ArgumentException("'" + target.HierarchyPath() + "' is not a button");
            }
            return item;
        }

        private static Vector2 ScreenPosition(GameObject target)
        {
            Vector3 p = target.transform.position;
            return new Vector2(p.x, p.y);
        }

        private static void Press(tk2dUIItem item, Vector2 at)
        {
            Input.SetMousePosition(at);
            string blocker = tk2dUIManager.Instance.GetPressBlocker(item);
            if (blocker != null || !tk2dUIManager.Instance.Press(item, at))
            {
                throw new ArgumentException("'" + item.gameObject.HierarchyPath() + "' takes no press: " + blocker);
            }
        }

        /// <summary>Presses and releases a button, a frame apart.</summary>
        public static void Tap(GameObject target)
        {
            tk2dUIItem item = Item(target);
            Press(item, ScreenPosition(target));
            EngineHost.Frame();
            tk2dUIManager.Instance.Release(true);
        }

        /// <summary>Presses, moves the touch by (dx, dy) screen pixels over a few frames, and releases.</summary>
        public static void Drag(GameObject target, float dx, float dy)
        {
            tk2dUIItem item = Item(target);
            Vector2 start = ScreenPosition(target);
            Press(item, start);
            for (int i = 1; i <= DragFrames; i++)
            {
                EngineHost.Frame();
                Vector2 at = start + new Vector2(dx, dy) * ((float)i / DragFrames);
                Input.SetMousePosition(at);
                tk2dUIManager.Instance.MoveTouch(at);
            }
            EngineHost.Frame();
            tk2dUIManager.Instance.Release(false);
        }

        /// <summary>Presses a key for the next frame.</summary>
        public static void Key(string name)
        {
            if (!Enum.TryParse(name, true, out KeyCode key))
            {
                throw new ArgumentException("unknown key '" + name + "'");
            }
            Input.SetKeyDown(key);
        }

        public static void Type(GameObject target, string text)
        {
            tk2dUITextInput input = target.GetComponent<tk2dUITextInput>();
            if (input == null || !input.TypeText(text))
            {
                throw new ArgumentException("'" + target.HierarchyPath() + "' takes no typing");
            }
        }
    }
}
