// Stand-in for the Unity engine (not on these machines): Input (touches, keys, mouse, accelerometer), Touch,
// TouchPhase, KeyCode, TouchScreenKeyboard, Screen and Time. There is no device here: the host program feeds
// what a phone would report, frame by frame, through the stand-in extras below, and the game reads it back
// through Unity's own members.
//
// Stand-in extras (not Unity API, for the host program and tests):
//   Input.StandInSetTouches(params Touch[] touches)      the touches of this frame (copied), as Input.touches reports them.
//   Input.StandInSetKeys(params KeyCode[] held)          the keys held down this frame (replaces the held set).
//   Input.StandInSetKey(KeyCode key, bool held)          holds or releases one key.
//   Input.StandInSetAcceleration(Vector3 acceleration)   the accelerometer reading (in g; (0, 0, -1) lying flat face up).
//   Input.StandInEndFrame()                              ends the frame: Ended/Canceled touches are dropped and
//       Began/Moved touches become Stationary, as a finger that stays put would be reported next frame.
//   Input.StandInReset()                                 no touches, keys; acceleration (0, 0, -1).
//   Screen.StandInSetSize(int width, int height, float dpi)  the screen in pixels and its density (0 = unknown).
//   Time.StandInAdvance(float deltaTime)                 starts a new frame deltaTime seconds after the last one.
//   TouchScreenKeyboard.StandInCurrent                   the keyboard opened last (null before any Open).
//   keyboard.StandInType(string text)                    replaces the keyboard's text, as typing would.
//   keyboard.StandInSubmit() / keyboard.StandInCancel()  the user pressed done / cancelled; the keyboard closes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    /// <summary>One finger on the screen; position in pixels with the origin at the bottom-left.</summary>
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        Delete = 127,
        Keypad5 = 261,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    public static class Input
    {
        static readonly object sync = new object();
        static Touch[] currentTouches = new Touch[0];
        static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();
        static Vector3 accel = new Vector3(0f, 0f, -1f);

        /// <summary>A copy of this frame's touches.</summary>
        public static Touch[] touches
        {
            get { lock (sync) { return (Touch[])currentTouches.Clone(); } }
        }

        /// <summary>True while the key is held down.</summary>
        public static bool GetKey(KeyCode key)
        {
            lock (sync) { return heldKeys.Contains(key); }
        }

        /// <summary>True while the button is held (0 left, 1 right, 2 middle); no button is held here.</summary>
        public static bool GetMouseButton(int button)
        {
            CheckButton(button);
            return false;
        }

        /// <summary>Mouse position in pixels, origin at the bottom-left; there is no mouse here, so (0, 0, 0).</summary>
        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static Vector3 acceleration
        {
            get { lock (sync) { return accel; } }
        }

        static void CheckButton(int button)
        {
            if (button < 0 || button > 2)
            {
                throw new ArgumentException("Invalid mouse button index.");
            }
        }

        /// <summary>Stand-in extra: the touches of this frame.</summary>
        public static void StandInSetTouches(params Touch[] touches)
        {
            lock (sync) { currentTouches = touches != null ? (Touch[])touches.Clone() : new Touch[0]; }
        }

        /// <summary>Stand-in extra: the keys held down this frame.</summary>
        public static void StandInSetKeys(params KeyCode[] held)
        {
            lock (sync)
            {
                heldKeys.Clear();
                if (held != null)
                {
                    foreach (var key in held)
                    {
                        heldKeys.Add(key);
                    }
                }
            }
        }

        /// <summary>Stand-in extra: holds or releases one key.</summary>
        public static void StandInSetKey(KeyCode key, bool held)
        {
            lock (sync)
            {
                if (held) heldKeys.Add(key); else heldKeys.Remove(key);
            }
        }

        /// <summary>Stand-in extra: the accelerometer reading.</summary>
        public static void StandInSetAcceleration(Vector3 acceleration)
        {
            lock (sync) { accel = acceleration; }
        }

        /// <summary>
        /// Stand-in extra: ends the frame. Ended and cancelled touches go away; touches that began or
        /// moved become stationary.
        /// </summary>
        public static void StandInEndFrame()
        {
            lock (sync)
            {
                var next = new List<Touch>(currentTouches.Length);
                foreach (var t in currentTouches)
                {
                    if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                    {
                        continue;
                    }
                    var stay = t;
                    stay.phase = TouchPhase.Stationary;
                    next.Add(stay);
                }
                currentTouches = next.ToArray();
            }
        }

        /// <summary>Stand-in extra: back to no input at all.</summary>
        public static void StandInReset()
        {
            lock (sync)
            {
                currentTouches = new Touch[0];
                heldKeys.Clear();
                accel = new Vector3(0f, 0f, -1f);
            }
        }
    }

    public enum TouchScreenKeyboardType
    {
        Default = 0,
        EmailAddress = 7
    }

    /// <summary>
    /// The on-screen keyboard. Open shows it with the given text; the host types into it and closes it with the
    /// stand-in extras (StandInType, StandInSubmit, StandInCancel).
    /// </summary>
    public class TouchScreenKeyboard
    {
        string currentText;

        TouchScreenKeyboard(string text, TouchScreenKeyboardType keyboardType)
        {
            currentText = text ?? "";
            type = keyboardType;
        }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default,
            bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
        {
            var keyboard = new TouchScreenKeyboard(text, keyboardType);
            StandInCurrent = keyboard;
            return keyboard;
        }

        /// <summary>Stand-in extra: the keyboard opened last.</summary>
        public static TouchScreenKeyboard StandInCurrent { get; private set; }

        public string text
        {
            get { return currentText; }
            set { currentText = value ?? ""; }
        }

        public bool done { get; private set; }

        public bool wasCanceled { get; private set; }

        /// <summary>The keyboard type it was opened with (stand-in extra: lets a test check it).</summary>
        public TouchScreenKeyboardType type { get; private set; }

        /// <summary>Stand-in extra: the user typed; the text becomes this.</summary>
        public void StandInType(string text)
        {
            currentText = text ?? "";
        }

        /// <summary>Stand-in extra: the user pressed done.</summary>
        public void StandInSubmit()
        {
            done = true;
        }

        /// <summary>Stand-in extra: the user cancelled.</summary>
        public void StandInCancel()
        {
            wasCanceled = true;
        }
    }

    /// <summary>The screen size in pixels and its density; set by the host.</summary>
    public static class Screen
    {
        static int screenWidth = 640;
        static int screenHeight = 960;
        static float screenDpi = 320f;

        public static int width { get { return screenWidth; } }

        public static int height { get { return screenHeight; } }

        /// <summary>Dots per inch; 0 when unknown.</summary>
        public static float dpi { get { return screenDpi; } }

        /// <summary>Stand-in extra: sets the screen size in pixels and its density.</summary>
        public static void StandInSetSize(int width, int height, float dpi)
        {
            screenWidth = width;
            screenHeight = height;
            screenDpi = dpi;
        }
    }

    /// <summary>Frame time, advanced by the host once per frame.</summary>
    public static class Time
    {
        static float delta;
        static float total;

        public static float deltaTime { get { return delta; } }

        public static float time { get { return total; } }

        /// <summary>Stand-in extra: a new frame begins deltaTime seconds after the previous one.</summary>
        public static void StandInAdvance(float deltaTime)
        {
            delta = deltaTime;
            total += deltaTime;
        }
    }
}
