using SDL2;
using MoonSharp.Interpreter;

namespace MrRobot
{
    /// <summary>
    /// Exposes the Lua visible interface to the animation stuff
    /// </summary>
    public class LuaAnimInterface
    {
        private Resources res;

        public LuaAnimInterface(ref Resources res)
        {
            this.res = res;
        }

        public void Create(string Id, DynValue data)
        {
            // Create a new animation. 
            // : data is a lua table of frame numbers.
            // : Id is the unique name associated with the animation. Can be referenced when setting up frames
            //
            // e.g. Anim.Create("DoorSpin", { 2, 3, 4, 5, 6, 7, 8 })
            
            // Lua tables work from 1 not from 0, so auto decrement
            var frames = new System.Collections.Generic.List<int>(10);
            // Values come in the table's enumeration order, which is expected to follow the keys
            // for a plain sequence.
            foreach (var item in data.Table.Values)
            {
                frames.Add((int) item.Number - 1);
            }
            
            res.Animations.Create(Id, frames);
        }
    }
}
