using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Loaders;

namespace MrRobot
{
    public class Engine
    {
        public enum PadButton: int {
            None = 0,
            Left = 0x01,
            Right = 0x02,
            Up = 0x04,
            Down = 0x08,
            X = 0x010,
            Y = 0x020,
            A = 0x40,
            B = 0x080,
            Start = 0x100
        }

        private Resources res;
        private ScriptLoader scriptLoader;
        
        private bool ScriptInError = false;
        
        /// Cache init and run Scripts.
        private object InitScript, RunScript;

        /// <summary>
        /// Must run after res holds its interfaces, because their instances are published as Lua
        /// globals here.
        /// </summary>
        public Engine(ref Resources res)
        {
            this.res = res;
            
            // Setup Moonsharp script host....
            scriptLoader = new ScriptLoader(ref res);
            // Set before the Script is built so DoFile in Refresh resolves files through this
            // loader.
            Script.DefaultOptions.ScriptLoader = scriptLoader;
            
            var script = new Script();
            
            // Set up visible interfaces between system and Lua
            UserData.RegisterType<LuaMapInterface>();
            UserData.RegisterType<LuaInputInterface>();
            UserData.RegisterType<LuaSpriteInterface>();
            UserData.RegisterType<LuaAnimInterface>();
            UserData.RegisterType<LuaDebugInterface>();
            UserData.RegisterType<LuaGraphicsInterface>();
            UserData.RegisterType<LuaAudioInterface>();
            
            script.Globals["Misc"] = res.GraphicsInterface;
            script.Globals["Map"] = res.MapInterface;
            script.Globals["Sprite"] = res.SpriteInterface;
            script.Globals["Anim"] = res.AnimInterface;
            script.Globals["Input"] = res.InputInterface;
            script.Globals["Debug"] = res.DebugInterface;
            script.Globals["Audio"] = res.AudioInterface;
            res.Script = script;
            
            Refresh();
        }

        // Reread the game scripts and call Init()
        public void Refresh()
        {
            // Cleared first so a reload after a failed script can run Init and Run again.
            ScriptInError = false;
            res.DebugInterface.Clear();
            res.DebugInterface.info("{0}: Refresh", System.DateTime.Now);

            // First load the main script, this contains event definitions and resource loads
            try
            {
                res.Script.DoFile("Main.lua");
            }
            catch (MoonSharp.Interpreter.InterpreterException ex)
            {
                ScriptInError = true;
                System.Console.WriteLine("{0}\n{1}", ex.Message, ex.DecoratedMessage);
                res.DebugInterface.info("{0}\n{1}", ex.Message, ex.DecoratedMessage);
                // Returns before caching Init and Run and before refreshing maps and sprites, so
                // those keep their previous state.
                return;
            }

            // Cache Init()
            InitScript = res.Script.Globals["Init"];
            RunScript = res.Script.Globals["Run"];

            res.MapHandler.Refresh();
            res.Sprites.Refresh();
            
            res.DebugInterface.info("Init()");
            // Called after the map and sprite refreshes so Init sees reset state.
            Call(InitScript);
        }
        
        public bool Update()
        {
            // Call the Run() procedure that reads the input and performs frame updates
            Call(RunScript);

            // Now update the frame for all sprites and maps
            res.Sprites.Update();
            // Always returns true; the caller gets no signal from here to stop.
            res.MapHandler.Update();

            return true;
        }
        
        public void RenderPred(double alpha)
        {
            // render map first, then sprites
            res.MapHandler.Render();
            
            // Render Sprites but use an alpha to give some motion blur to get anti-judder
            res.Sprites.RenderPred(alpha);
        }
        
        /// <summary>
        /// Returns null when the script is in error, the function is null, or the call throws;
        /// callers must allow for that.
        /// </summary>
        public DynValue Call(object Function, params object[] Args)
        {
            if (!ScriptInError)
            {
                // Call only when function is defined in the script
                // because the DoString/DoFile may have re-executed code before the error
                // was found, so we should not re-execute it again in error condition.
                if (Function != null)
                {
                    try
                    {
                        return res.Script.Call(Function, Args);
                    }
                    catch (MoonSharp.Interpreter.ScriptRuntimeException ex)
                    {
                        // After one runtime error every later call is skipped until Refresh clears
                        // the flag, so the log shows only the first error.
                        ScriptInError = true;
                        res.DebugInterface.info("{0}", ex.DecoratedMessage);
                    }
                }
            }
            
            return null;
        }
    }
}
