// Stand-in for the Unity engine's input device (UnityEngine.Input, KeyCode) and its screen-point
// test on UI rectangles (RectTransformUtility). No device is read: the pointer, its left button and
// the keys are set from outside (the host's `mouse` command, tests), and a press counts as "down"
// until the frame that saw it ends.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Delete,
        LeftControl,
        RightControl
    }

    public static class Input
    {
        /// <summary>The pointer in screen pixels, from the bottom left corner.</summary>
        public static Vector3 mousePosition;
        public static Vector2 mouseScrollDelta;

        private static bool sm_button;
        private static bool sm_buttonDown;
        private static HashSet<KeyCode> sm_keys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> sm_keysDown = new HashSet<KeyCode>();

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && sm_buttonDown;
        }

        public static bool GetKey(KeyCode key)
        {
            return sm_keys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return sm_keysDown.Contains(key);
        }

        /// <summary>The device moves the pointer and presses or releases the left button.</summary>
        public static void SetMouse(float x, float y, bool? pressed)
        {
            mousePosition = new Vector3(x, y);
            if (pressed.HasValue)
            {
                sm_buttonDown |= pressed.Value && !sm_button;
                sm_button = pressed.Value;
            }
        }

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && sm_keys.Add(key))
            {
                sm_keysDown.Add(key);
            }
            else if (!pressed)
            {
                sm_keys.Remove(key);
            }
        }

        /// <summary>The frame ends: presses are no longer new, the wheel is still.</summary>
        public static void EndFrame()
        {
            sm_buttonDown = false;
            sm_keysDown.Clear();
            mouseScrollDelta = Vector2.zero;
        }
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            float left = rect.position.x - rect.sizeDelta.x * rect.pivot.x;
            float bottom = rect.position.y - rect.sizeDelta.y * rect.pivot.y;
            return screenPoint.x >= left && screenPoint.x < left + rect.sizeDelta.x && screenPoint.y >= bottom && screenPoint.y < bottom + rect.sizeDelta.y;
        }
    }
}
