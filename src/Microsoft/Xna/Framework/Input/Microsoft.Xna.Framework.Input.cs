/*
 * Emulates XNA keyboard and mouse polling on top of Unity's input. Keyboard builds a 256-slot
 * table from XNA key codes to Unity key codes once. Each GetState polls Unity for every slot and
 * packs the results into a KeyboardState, which IsKeyDown indexes by key code. Mouse reports the
 * left button and the pointer position, with Y measured from the top.
 */
using UnityEngine;
namespace Microsoft.Xna.Framework.Input
{
    public static class Keyboard
    {
        private static KeyCode[] keyMapping;
        /// <summary>
        /// Only letters, digits, Enter, Delete, Space, the arrows and Escape are mapped; every
        /// other slot keeps default(KeyCode), which is KeyCode.None.
        /// </summary>
        static Keyboard()
        {
            keyMapping = new KeyCode[256];
            keyMapping[(int) Keys.A] = KeyCode.A;
            keyMapping[(int) Keys.B] = KeyCode.B;
            keyMapping[(int) Keys.C] = KeyCode.C;
            keyMapping[(int) Keys.D] = KeyCode.D;
            keyMapping[(int) Keys.E] = KeyCode.E;
            keyMapping[(int) Keys.F] = KeyCode.F;
            keyMapping[(int) Keys.G] = KeyCode.G;
            keyMapping[(int) Keys.H] = KeyCode.H;
            keyMapping[(int) Keys.I] = KeyCode.I;
            keyMapping[(int) Keys.J] = KeyCode.J;
            keyMapping[(int) Keys.K] = KeyCode.K;
            keyMapping[(int) Keys.L] = KeyCode.L;
            keyMapping[(int) Keys.M] = KeyCode.M;
            keyMapping[(int) Keys.N] = KeyCode.N;
            keyMapping[(int) Keys.O] = KeyCode.O;
            keyMapping[(int) Keys.P] = KeyCode.P;
            keyMapping[(int) Keys.Q] = KeyCode.Q;
            keyMapping[(int) Keys.R] = KeyCode.R;
            keyMapping[(int) Keys.S] = KeyCode.S;
            keyMapping[(int) Keys.T] = KeyCode.T;
            keyMapping[(int) Keys.U] = KeyCode.U;
            keyMapping[(int) Keys.V] = KeyCode.V;
            keyMapping[(int) Keys.W] = KeyCode.W;
            keyMapping[(int) Keys.X] = KeyCode.X;
            keyMapping[(int) Keys.Y] = KeyCode.Y;
            keyMapping[(int) Keys.Z] = KeyCode.Z;
            keyMapping[(int) Keys.D0] = KeyCode.Alpha0;
            keyMapping[(int) Keys.D1] = KeyCode.Alpha1;
            keyMapping[(int) Keys.D2] = KeyCode.Alpha2;
            keyMapping[(int) Keys.D3] = KeyCode.Alpha3;
            keyMapping[(int) Keys.D4] = KeyCode.Alpha4;
            keyMapping[(int) Keys.D5] = KeyCode.Alpha5;
            keyMapping[(int) Keys.D6] = KeyCode.Alpha6;
            keyMapping[(int) Keys.D7] = KeyCode.Alpha7;
            keyMapping[(int) Keys.D8] = KeyCode.Alpha8;
            keyMapping[(int) Keys.D9] = KeyCode.Alpha9;
            keyMapping[(int) Keys.Enter] = KeyCode.Return;
            keyMapping[(int) Keys.Delete] = KeyCode.Delete;
            keyMapping[(int) Keys.Space] = KeyCode.Space;
            keyMapping[(int) Keys.Left] = KeyCode.LeftArrow;
            keyMapping[(int) Keys.Right] = KeyCode.RightArrow;
            keyMapping[(int) Keys.Up] = KeyCode.UpArrow;
            keyMapping[(int) Keys.Down] = KeyCode.DownArrow;
            keyMapping[(int) Keys.Escape] = KeyCode.Escape;
        }

        internal static KeyboardState GetState()
        {
            // A new array on each call makes every KeyboardState a snapshot that later polls leave
            // unchanged; all 256 slots are polled, unmapped ones included.
            bool[] keyStates = new bool[256];
            for (int i = 0; i < keyStates.Length; i++)
                keyStates[i] = UnityEngine.Input.GetKey(keyMapping[i]);
	
            return new KeyboardState(keyStates);
        }
    }

    public class KeyboardState
    {
        private bool[] keyStates;

        public KeyboardState(bool[] keyStates)
        {
            this.keyStates = keyStates;
        }

        /// <summary>
        /// The key's integer value indexes the 256-entry array directly, so a value of 256 or more
        /// throws IndexOutOfRangeException.
        /// </summary>
        internal bool IsKeyDown(Keys keys)
        {
            return this.keyStates[(int)keys];
        }
    }

    /// <summary>
    /// Unity measures mousePosition from the bottom-left, so Y is flipped against the renderer's
    /// FullHeight: with FullHeight 800 and a Unity y of 100, Y is 700.
    /// </summary>
    public class Mouse
    {
        internal static MouseState GetState()
        {
            // GetMouseButton is true for every frame the button is held, so a held button
            // reads as Pressed.
            return new MouseState
            {
                LeftButton = UnityEngine.Input.GetMouseButton(0) ? ButtonState.Pressed : ButtonState.Released,
                X = (int)UnityEngine.Input.mousePosition.x,
                Y = LanvaNor.Renderer.Instance.FullHeight - (int)UnityEngine.Input.mousePosition.y
            };
        }
    }
	
	public struct MouseState
	{
		public ButtonState LeftButton{ get;set;}
		
		public int X{ get;set;}
		
		public int Y{ get;set;}
	}
}
