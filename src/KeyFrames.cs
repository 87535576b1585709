/*
 * Holds the frame numbers that Animation instances step through in order.
 */
using SDL2;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Loaders;

namespace MrRobot
{
    public class KeyFrames
    {
        public int[] Frames;
    }
}
