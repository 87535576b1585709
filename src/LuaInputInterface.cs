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

        /// Bits of Direction and Butt.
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
        
        public bool Left(int Num) { return (Direction[Num] & DIR_LEFT) != 0; }
        public bool Right(int Num) { return (Direction[Num] & DIR_RIGHT) != 0; }
        /// <summary>
        /// Up and Down use their own bits, not the PadButton values, which are the other way round.
        /// </summary>
        public bool Up(int Num) { return (Direction[Num] & DIR_UP) != 0; }
        public bool Down(int Num) { return (Direction[Num] & DIR_DOWN) != 0; }
        public int Button(int Num) { return Butt[Num]; }
        public bool ButtonX(int Num) { return (Butt[Num] & BUTT_C1) != 0; }
        public bool ButtonY(int Num) { return (Butt[Num] & BUTT_C2) != 0; }
        public bool ButtonStart(int Num) { return (Butt[Num] & BUTT_EXIT) != 0; }
        /// <summary>
        /// Only sets a flag; the host loop has to read ExitFlag to stop.
        /// </summary>
        public void Exit() { ExitFlag = true; }
    }
}
