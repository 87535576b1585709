/*
 * The tests swap the script loader for one that serves a given text, then call engine.Refresh to
 * reload and engine.Update to run a frame. Console output is captured through Game.CaptureLog
 * before the reload, so the messages a broken script produces can be searched. A script that fails
 * to compile is expected to leave the maps of the last good script in place, while one that loads
 * but fails at run time replaces them. Either failure stops further calls into the script until
 * the next Refresh.
 */
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Loaders;
using Xunit;

namespace MrRobot.Tests
{
    /// Reload rules: what Engine.Refresh and Engine.Call do with a broken script.
    public class EngineTests
    {
        /// Serves a script of the test's own in place of the embedded boot script.
        class TextLoader : ScriptLoaderBase
        {
            public string Text;
            public override object LoadFile(string file, Table globalContext) { return Text; }
            public override bool ScriptFileExists(string name) { return true; }
        }

        /// <summary>
        /// Splitting on the word gives one more piece than there are matches: "boom x boom" splits
        /// into three pieces, giving 2. Overlapping matches are not counted.
        /// </summary>
        static int Count(string text, string word)
        {
            return text.Split(new[] { word }, System.StringSplitOptions.None).Length - 1;
        }

        [Fact]
        public void SyntaxErrorIsLoggedKeepsTheMapsAndStopsCalls()
        {
            Engine engine;
            using (var res = Game.Start(out engine))
            {
                var log = Game.CaptureLog();
                // Two reloads, each with a different syntax error, check that both parser messages
                // reach the log.
                res.Script.Options.ScriptLoader = new TextLoader { Text = "function Init( broken" };
                engine.Refresh();
                res.Script.Options.ScriptLoader = new TextLoader { Text = "x = 1 {" };
                engine.Refresh();

                Assert.Contains("')' expected", log.ToString());
                Assert.Contains("near '{'", log.ToString());
                Assert.Single(res.MapHandler.MapList);
                // With right held, a working Run would move sprite 0; it is expected to stay at
                // 32, the x the boot script gives it, so Run is no longer called.
                res.InputInterface.Direction[0] = LuaInputInterface.DIR_RIGHT;
                engine.Update();
                Assert.Equal(32, res.SpriteInterface.GetX(0));
            }
        }

        [Fact]
        public void RuntimeErrorIsLoggedOnceAndCallsStopUntilRefresh()
        {
            Engine engine;
            using (var res = Game.Start(out engine))
            {
                var log = Game.CaptureLog();
                // Run counts its calls in the global runs before failing, so the count shows how
                // often the engine called it.
                res.Script.Options.ScriptLoader = new TextLoader { Text = "runs = 0 function Init() end function Run() runs = runs + 1 error('boom {}') end" };
                engine.Refresh();
                // This script's Init loads no map, so an empty list shows the reload dropped the
                // boot script's map.
                Assert.Empty(res.MapHandler.MapList);
                engine.Update();
                engine.Update();
                // Two updates but one run: after the first error Run is not called again, and the
                // error is logged once.
                Assert.Equal(1.0, res.Lua("return runs").Number);
                Assert.Equal(1, Count(log.ToString(), "boom"));

                // Refresh runs the script text again, which sets runs back to 0, so the single run
                // of the next update brings it to 1 and logs a second "boom".
                engine.Refresh();
                engine.Update();
                Assert.Equal(1.0, res.Lua("return runs").Number);
                Assert.Equal(2, Count(log.ToString(), "boom"));

                // An error raised while the script body itself runs, before Init, must also reach
                // the log.
                res.Script.Options.ScriptLoader = new TextLoader { Text = "error('load failed')" };
                engine.Refresh();
                Assert.Contains("load failed", log.ToString());
            }
        }
    }
}
