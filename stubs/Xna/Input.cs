// Stand-in for XNA 4's input (Microsoft.Xna.Framework.Input and Input.Touch): the keyboard and
// mouse buttons held in the game window, no game pad and no touches.
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>Windows virtual-key codes, as in XNA.</summary>
    public enum Keys
    {
        Space = 32, A = 65, D = 68, H = 72, J = 74, K = 75, L = 76, P = 80, S = 83, W = 87,
        F1 = 112, F2 = 113, F4 = 115
    }

    public enum ButtonState { Released, Pressed }

    public struct KeyboardState
    {
        HashSet<Keys> m_keys;
        internal KeyboardState(HashSet<Keys> keys) { m_keys = new HashSet<Keys>(keys); }
        public bool IsKeyDown(Keys key) { return m_keys != null && m_keys.Contains(key); }
    }

    public static class Keyboard
    {
        static readonly HashSet<Keys> s_held = new HashSet<Keys>();

        /// <summary>Keys count as held from KeyDown to KeyUp in the window, or until it loses focus.</summary>
        internal static void Watch(Control window)
        {
            if (window is Form)
            {
                ((Form)window).KeyPreview = true;
            }
            window.KeyDown += delegate(object sender, KeyEventArgs e) { lock (s_held) s_held.Add((Keys)e.KeyValue); };
            window.KeyUp += delegate(object sender, KeyEventArgs e) { lock (s_held) s_held.Remove((Keys)e.KeyValue); };
            window.LostFocus += delegate { lock (s_held) s_held.Clear(); };
        }

        public static KeyboardState GetState()
        {
            lock (s_held) return new KeyboardState(s_held);
        }
    }

    public struct MouseState
    {
        public ButtonState LeftButton, RightButton;
    }

    public static class Mouse
    {
        static MouseButtons s_held;

        internal static void Watch(Control window)
        {
            window.MouseDown += delegate(object sender, MouseEventArgs e) { s_held |= e.Button; };
            window.MouseUp += delegate(object sender, MouseEventArgs e) { s_held &= ~e.Button; };
        }

        public static MouseState GetState()
        {
            MouseState state = new MouseState();
            state.LeftButton = (s_held & MouseButtons.Left) != 0 ? ButtonState.Pressed : ButtonState.Released;
            state.RightButton = (s_held & MouseButtons.Right) != 0 ? ButtonState.Pressed : ButtonState.Released;
            return state;
        }
    }

    public struct GamePadButtons
    {
        public ButtonState A, B, X, Y, Back, RightShoulder;
    }

    public struct GamePadThumbSticks
    {
        public Vector2 Left;
    }

    /// <summary>No pad is ever connected: nothing pressed, sticks at 0.</summary>
    public struct GamePadState
    {
        public GamePadButtons Buttons;
        public GamePadThumbSticks ThumbSticks;
        public bool IsConnected;
    }

    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex player_index) { return new GamePadState(); }
    }
}

namespace Microsoft.Xna.Framework.Input.Touch
{
    public struct TouchCollection
    {
        public int Count { get { return 0; } }
    }

    /// <summary>There is no touch panel: never any touches.</summary>
    public static class TouchPanel
    {
        public static TouchCollection GetState() { return new TouchCollection(); }
    }
}
