// Stands in for UnityEngine.Time, Input, KeyCode and Screen: a fixed step per frame and input that the host sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// This returns the stepped unscaledTime, so it moves only when a frame begins and by
        /// exactly the frame step. In Unity it is wall-clock time since startup.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * timeScale;
            time += deltaTime;
        }
        internal static void Reset(float step)
        {
            time = unscaledTime = 0;
            deltaTime = unscaledDeltaTime = step;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    /// <summary>
    /// These members take sequential values from 0, so their numbers differ from Unity's KeyCode,
    /// where for example A is 97. Casting between ints and keys therefore does not match Unity, and
    /// only a small subset of Unity's keys exists.
    /// </summary>
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl,
        Mouse0, Mouse1, Mouse2
    }

    // The host sets the state between frames (SetMousePosition, SetMouseButton, SetKey); the
    // Down/Up flags are true during exactly the next frame that sees the change.
    public static class Input
    {
        static readonly bool[] s_Pending = new bool[3], s_Held = new bool[3], s_Down = new bool[3], s_Up = new bool[3];
        static readonly HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>(), s_Keys = new HashSet<KeyCode>(),
            s_KeysDown = new HashSet<KeyCode>(), s_KeysUp = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButton(int button) { return s_Held[button]; }
        public static bool GetMouseButtonDown(int button) { return s_Down[button]; }
        public static bool GetMouseButtonUp(int button) { return s_Up[button]; }
        public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_KeysUp.Contains(key); }

        public static void SetMousePosition(Vector3 screenPosition) { mousePosition = screenPosition; }
        public static void SetMouseButton(int button, bool pressed) { s_Pending[button] = pressed; }
        public static void SetKey(KeyCode key, bool pressed) { if (pressed) s_PendingKeys.Add(key); else s_PendingKeys.Remove(key); }

        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                s_Down[i] = s_Pending[i] && !s_Held[i];
                s_Up[i] = !s_Pending[i] && s_Held[i];
                s_Held[i] = s_Pending[i];
            }
            s_KeysDown.Clear(); s_KeysUp.Clear();
            foreach (var k in s_PendingKeys) if (!s_Keys.Contains(k)) s_KeysDown.Add(k);
            foreach (var k in s_Keys) if (!s_PendingKeys.Contains(k)) s_KeysUp.Add(k);
            s_Keys.Clear(); s_Keys.UnionWith(s_PendingKeys);
        }
        internal static void Reset()
        {
            for (int i = 0; i < 3; i++) s_Pending[i] = s_Held[i] = s_Down[i] = s_Up[i] = false;
            s_PendingKeys.Clear(); s_Keys.Clear(); s_KeysDown.Clear(); s_KeysUp.Clear();
            mousePosition = Vector3.zero;
        }
    }

    // Fixed size, set by Engine.SetScreenSize (default 720 x 1280).
    public static class Screen
    {
        public static int width { get; internal set; } = 720;
        public static int height { get; internal set; } = 1280;
    }
}
