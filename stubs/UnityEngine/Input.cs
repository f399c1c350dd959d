// Stand-in for the Unity engine: input that the Player sets (keys pressed for one frame, a finger going down, the touch position) and a phone held upright and still.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27
    }

    /// <summary>Readings of a phone held upright and still: gravity straight down the screen, no rotation.</summary>
    public sealed class Gyroscope
    {
        internal Gyroscope()
        {
        }

        public bool enabled { get; set; }

        public Vector3 gravity
        {
            get { return enabled ? new Vector3(0f, -1f, 0f) : Vector3.zero; }
        }

        public Vector3 rotationRateUnbiased
        {
            get { return Vector3.zero; }
        }
    }

    public static class Input
    {
        private static readonly Dictionary<KeyCode, int> s_keyDownFrame = new Dictionary<KeyCode, int>();
        private static int s_touchDownFrame = -1;
        private static readonly Gyroscope s_gyro = new Gyroscope();

        /// <summary>The touch (or mouse) position in pixels from the bottom left of the screen; the Player moves it.</summary>
        public static Vector3 mousePosition { get; private set; }

        /// <summary>In units of gravity: a phone held upright and still.</summary>
        public static Vector3 acceleration
        {
            get { return new Vector3(0f, -1f, 0f); }
        }

        public static Gyroscope gyro
        {
            get { return s_gyro; }
        }

        /// <summary>True during the one frame after the Player pressed the key.</summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return s_keyDownFrame.TryGetValue(key, out int frame) && frame == Time.frameCount;
        }

        /// <summary>The touch screen is the mouse's first button: true during the one frame after a finger went down.</summary>
        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_touchDownFrame == Time.frameCount;
        }

        /// <summary>For the UI kit's input: a finger went down, so the first mouse button reads as pressed during the next frame.</summary>
        public static void SetTouchDown()
        {
            s_touchDownFrame = Time.frameCount + 1;
        }

        /// <summary>For the Player: the key reads as pressed down during the next frame only.</summary>
        public static void SetKeyDown(KeyCode key)
        {
            s_keyDownFrame[key] = Time.frameCount + 1;
        }

        /// <summary>For the Player: moves the touch (or mouse) position.</summary>
        public static void SetMousePosition(Vector2 position)
        {
            mousePosition = position;
        }
    }
}
