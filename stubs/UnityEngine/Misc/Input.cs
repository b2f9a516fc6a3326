// Stand-in for UnityEngine.Input and KeyCode (Unity engine): keys pressed and the pointer position, as the stand-in's input sets them.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, Mouse0, Mouse1, Mouse2
    }

    public static class Input
    {
        private static readonly Dictionary<KeyCode, int> _pressedOnFrame = new Dictionary<KeyCode, int>();
        private static Vector3? _mousePosition;

        // The pointer starts at the centre of the screen.
        public static Vector3 mousePosition
        {
            get => _mousePosition ?? new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            set => _mousePosition = value;
        }

        public static bool GetKeyDown(KeyCode key) => _pressedOnFrame.TryGetValue(key, out int frame) && frame == Time.frameCount;

        // Stand-in only: a new scene starts with no key pressed and the pointer at the centre.
        internal static void Reset()
        {
            _pressedOnFrame.Clear();
            _mousePosition = null;
        }

        // Stand-in only: the key goes down in the next frame the loop runs.
        public static void PressKey(KeyCode key) => _pressedOnFrame[key] = Time.frameCount + 1;
    }
}
