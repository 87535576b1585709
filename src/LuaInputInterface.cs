using SDL2;

namespace MrRobot
{
    /// <summary>
    /// Exposes the Input device to Lua
    /// </summary>
    public class LuaInputInterface
    {
        private Resources res;

        public bool ExitFlag;
        /// <summary>
        /// Two slots, so Num must be 0 or 1 or the lookup throws.
        /// </summary>
        public int[] Direction = new int[2];
        public int[] Butt = new int[2];

        /// Bits of Direction and Butt, as the readers below test them.
        public const int DIR_LEFT = (int) Engine.PadButton.Left, DIR_RIGHT = (int) Engine.PadButton.Right, DIR_DOWN = 4, DIR_UP = 8;
        public const int BUTT_C1 = 1, BUTT_C2 = 2, BUTT_C3 = 4, BUTT_C4 = 8, BUTT_PAUSE = 16, BUTT_EXIT = 32;

        public LuaInputInterface(ref Resources res)
        {
            this.res = res;
        }

        public int Dir(int Num)
        {
            return Direction[Num];
        }
        
        public bool Left(int Num) { return (Direction[Num] & (int) Engine.PadButton.Left) != 0; }
        public bool Right(int Num) { return (Direction[Num] & (int) Engine.PadButton.Right) != 0; }
        /// <summary>
        /// Up and Down test 8 and 4 directly, and buttons use their own bit values, not the
        /// PadButton values used by Left and Right.
        /// </summary>
        public bool Up(int Num) { return (Direction[Num] & 8) != 0; }
        public bool Down(int Num) { return (Direction[Num] & 4) != 0; }
        public int Button(int Num) { return Butt[Num]; }
        public bool ButtonX(int Num) { return (Butt[Num] & 1) != 0; }
        public bool ButtonY(int Num) { return (Butt[Num] & 2) != 0; }
        public bool ButtonStart(int Num) { return (Butt[Num] & 32) != 0; }
        /// <summary>
        /// Only sets a flag; the host loop has to read ExitFlag to stop.
        /// </summary>
        public void Exit() { ExitFlag = true; }
    }
}
