// Stand-in for the XNA Framework 3.1 (see README.md): keyboard and mouse input. Keyboard.GetState
// and Mouse.GetState report what the game window's key and mouse events have said so far (a quick
// tap between two frames counts once); Keys are the Windows virtual-key codes. No gamepad.
namespace Microsoft.Xna.Framework.Input
{
    public enum Keys
    {
        Enter = 13,
        Escape = 27,
        Space = 32,
        Left = 37,
        Up = 38,
        Right = 39,
        Down = 40,
        LeftShift = 160,
        LeftControl = 162,
        LeftAlt = 164
    }

    public enum ButtonState
    {
        Released,
        Pressed
    }

    /// <summary>
    /// Which keys are down, as 256 bits (one per virtual-key code).
    /// </summary>
    public struct KeyboardState
    {
        internal ulong bits0, bits1, bits2, bits3;

        public bool IsKeyDown(Keys key)
        {
            int code = (int)key;
            ulong bit = 1UL << (code & 63);
            switch (code >> 6)
            {
                case 0: return (bits0 & bit) != 0;
                case 1: return (bits1 & bit) != 0;
                case 2: return (bits2 & bit) != 0;
                default: return (bits3 & bit) != 0;
            }
        }

        public bool IsKeyUp(Keys key)
        {
            return !IsKeyDown(key);
        }

        internal void Set(Keys key, bool down)
        {
            int code = (int)key;
            ulong bit = 1UL << (code & 63);
            switch (code >> 6)
            {
                case 0: bits0 = down ? bits0 | bit : bits0 & ~bit; break;
                case 1: bits1 = down ? bits1 | bit : bits1 & ~bit; break;
                case 2: bits2 = down ? bits2 | bit : bits2 & ~bit; break;
                default: bits3 = down ? bits3 | bit : bits3 & ~bit; break;
            }
        }
    }

    /// <summary>
    /// The keys down now, plus any key pressed since the last GetState: a tap that went down and
    /// up between two frames (as xdotool sends it) is still seen once.
    /// </summary>
    public static class Keyboard
    {
        static KeyboardState state;
        static KeyboardState pressedSinceLastState;

        public static KeyboardState GetState()
        {
            KeyboardState result = state;
            result.bits0 |= pressedSinceLastState.bits0;
            result.bits1 |= pressedSinceLastState.bits1;
            result.bits2 |= pressedSinceLastState.bits2;
            result.bits3 |= pressedSinceLastState.bits3;
            pressedSinceLastState = new KeyboardState();
            return result;
        }

        internal static void SetKey(Keys key, bool down)
        {
            state.Set(key, down);
            if (down)
                pressedSinceLastState.Set(key, true);
        }

        internal static void ReleaseAll()
        {
            state = new KeyboardState();
        }
    }

    public struct MouseState
    {
        int x, y, scrollWheel;
        ButtonState left, right;

        /// <summary>Pixels from the left of the window's client area.</summary>
        public int X
        {
            get { return x; }
        }

        public int Y
        {
            get { return y; }
        }

        /// <summary>The sum of the wheel's moves since the start, 120 per notch.</summary>
        public int ScrollWheelValue
        {
            get { return scrollWheel; }
        }

        public ButtonState LeftButton
        {
            get { return left; }
        }

        public ButtonState RightButton
        {
            get { return right; }
        }

        internal void SetPosition(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        internal void AddWheel(int delta)
        {
            scrollWheel += delta;
        }

        internal void SetButton(int button, ButtonState value)
        {
            switch (button)
            {
                case 0: left = value; break;
                case 2: right = value; break;
            }
        }
    }

    /// <summary>
    /// The mouse now; a button pressed since the last GetState reads as pressed once, so a quick
    /// click between two frames is still seen.
    /// </summary>
    public static class Mouse
    {
        static MouseState state;
        static bool[] pressedSinceLastState = new bool[3];

        public static MouseState GetState()
        {
            MouseState result = state;
            for (int button = 0; button < pressedSinceLastState.Length; button++)
            {
                if (pressedSinceLastState[button])
                    result.SetButton(button, ButtonState.Pressed);
                pressedSinceLastState[button] = false;
            }
            return result;
        }

        internal static void SetPosition(int x, int y)
        {
            state.SetPosition(x, y);
        }

        /// <summary>Button 0 left, 2 right (others are not kept).</summary>
        internal static void SetButton(int button, ButtonState value)
        {
            state.SetButton(button, value);
            if (value == ButtonState.Pressed && button >= 0 && button < pressedSinceLastState.Length)
                pressedSinceLastState[button] = true;
        }

        internal static void AddWheel(int delta)
        {
            state.AddWheel(delta);
        }
    }
}
