// Stand-in for the Unity engine: immediate-mode GUI (debug overlays) that records each frame's labels and buttons for the Player, and answers a pressed label once.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        private static readonly List<string> s_lines = new List<string>();
        private static readonly HashSet<string> s_pressed = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);

        /// <summary>The labels, buttons and toggles drawn in the last frame, in order.</summary>
        public static IReadOnlyList<string> LastFrame { get; private set; } = new List<string>();

        /// <summary>
        /// Colour and matrix are only stored: nothing recorded here is tinted or transformed by
        /// them, as Unity's drawing would be.
        /// </summary>
        public static Color color { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static GUISkin skin { get; } = new GUISkin();

        internal static void Reset()
        {
            s_lines.Clear();
            s_pressed.Clear();
            LastFrame = new List<string>();
        }

        internal static void BeginFrame()
        {
            LastFrame = new List<string>(s_lines);
            s_lines.Clear();
        }

        /// <summary>Makes the enabled button or toggle with this label answer pressed when the next frame draws it.</summary>
        public static void Press(string label)
        {
            s_pressed.Add(label);
        }

        /// <summary>Drops the presses that the last frame drew no enabled button or toggle for; true if there were any.</summary>
        public static bool DropUntakenPresses()
        {
            bool untaken = s_pressed.Count > 0;
            s_pressed.Clear();
            return untaken;
        }

        internal static void Record(string kind, string text)
        {
            s_lines.Add(kind + " " + text);
        }

        internal static bool WasPressed(string text)
        {
            return enabled && s_pressed.Remove(text);
        }

        /// <summary>
        /// Only the kind and the text are recorded; the rect and any style are ignored, where Unity
        /// draws the control there in that style.
        /// </summary>
        public static void Label(Rect position, string text)
        {
            Record("label", text);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Record("label", text);
        }

        public static void Box(Rect position, string text)
        {
            Record("box", text);
        }

        public static bool Button(Rect position, string text)
        {
            Record("button", text);
            return WasPressed(text);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return Button(position, text);
        }

        /// <summary>
        /// The scroll position comes back unchanged, whereas Unity returns it moved by the user's
        /// scrolling.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }
    }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options)
        {
            GUI.Record("label", text);
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.Record("label", text);
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            GUI.Record("button", text);
            return GUI.WasPressed(text);
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return Button(text, options);
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            GUI.Record("toggle", "[" + (value ? "x" : " ") + "] " + text);
            return GUI.WasPressed(text) ? !value : value;
        }

        /// <summary>
        /// Areas, groups and spaces do nothing here, as no layout is computed; Unity arranges the
        /// controls inside them.
        /// </summary>
        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void BeginVertical(string style, params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }

        public static void FlexibleSpace()
        {
        }

        public static void Space(float pixels)
        {
        }

        /// <summary>
        /// The size passed in is ignored and an empty option returned; in Unity the option sets the
        /// control's width or height.
        /// </summary>
        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption MaxWidth(float maxWidth)
        {
            return new GUILayoutOption();
        }
    }

    public sealed class GUILayoutOption
    {
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle()
        {
        }

        /// <summary>
        /// Only alignment, font size, font style and word wrap are copied; Unity's copy constructor
        /// also copies the other settings, such as richText, the fixed sizes and the normal text
        /// colour.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            alignment = other.alignment;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            wordWrap = other.wordWrap;
        }

        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public GUIStyleState normal { get; } = new GUIStyleState();

        /// <summary>The size of the content on one line: a character is about half the font size wide, a line 1.25 times its height (13 when unset).</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            float size = fontSize > 0 ? fontSize : 13f;
            string[] lines = (content.text ?? "").Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = System.Math.Max(longest, line.Length);
            }
            return new Vector2(longest * size * 0.5f, lines.Length * size * 1.25f);
        }

        /// <summary>The height of the content in the given width, wrapping its lines when wordWrap is on.</summary>
        public float CalcHeight(GUIContent content, float width)
        {
            float size = fontSize > 0 ? fontSize : 13f;
            int lines = 0;
            foreach (string line in (content.text ?? "").Split('\n'))
            {
                float lineWidth = line.Length * size * 0.5f;
                lines += wordWrap && width > 0f ? System.Math.Max(1, (int)System.Math.Ceiling(lineWidth / width)) : 1;
            }
            return lines * size * 1.25f;
        }
    }

    public class GUIContent
    {
        public GUIContent(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public class GUISkin
    {
        public GUIStyle button { get; } = new GUIStyle();
        public GUIStyle label { get; } = new GUIStyle();
        public GUIStyle box { get; } = new GUIStyle();
        public GUIStyle toggle { get; } = new GUIStyle();
        public GUIStyle verticalScrollbar { get; } = new GUIStyle();
        public GUIStyle verticalScrollbarThumb { get; } = new GUIStyle();
        public GUIStyle horizontalScrollbar { get; } = new GUIStyle();
        public GUIStyle horizontalScrollbarThumb { get; } = new GUIStyle();
    }
}
