/*
 * Each test runs the program's entry point on a thread of its own and finds its Resources through
 * a private static field by reflection. Input is fed by pushing SDL events into the queue the
 * program's loop reads, and results are awaited by polling, since the loop runs on the other
 * thread. A test ends by making Main return, with Escape or a joystick button, and joining the
 * thread with a time limit.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using SDL2;
using Xunit;
using static SDL2.SDL.SDL_EventType;
using static SDL2.SDL.SDL_Keycode;

namespace MrRobot.Tests
{
    /// Runs Program.Main itself and plays it through SDL's event queue.
    public class ProgramTests
    {
        /// <summary>
        /// Both functions are imported straight from the library because the binding does not
        /// declare them.
        /// </summary>
        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_PushEvent(ref SDL.SDL_Event e);

        [DllImport("libSDL2-2.0.so.0")]
        static extern void SDL_GetWindowSize(IntPtr window, out int w, out int h);

        /// <summary>
        /// The private static res of MrRobot.Program, set while Main starts up; Start clears it so
        /// a run does not see the last test's Resources.
        /// </summary>
        static readonly FieldInfo ProgramRes = typeof(Resources).Assembly.GetType("MrRobot.Program")
            .GetField("res", BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>
        /// Polls up to 500 times 10 ms, about five seconds, then asserts once more so a condition
        /// never met fails the test.
        /// </summary>
        static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 500 && !done(); i++) Thread.Sleep(10);
            Assert.True(done());
        }

        /// Starts the program with this config.ini and waits until its boot script's Init() ran.
        static Thread Start(string config, out Resources res)
        {
            File.WriteAllText("config.ini", config);
            ProgramRes.SetValue(null, null);
            // Main runs on its own thread because it keeps looping until it quits; the test thread
            // watches it and pushes events.
            var main = new Thread(() => typeof(Resources).Assembly.EntryPoint.Invoke(null, null));
            main.Start();
            Resources started = null;
            // Sprite 0 being enabled is taken as the sign that the boot script's Init has run;
            // Sprites is checked first because it is built after res is set.
            WaitFor(() => (started = (Resources) ProgramRes.GetValue(null)) != null && started.Sprites != null && started.Sprites.Items[0].Enabled);
            res = started;
            return main;
        }

        /// <summary>
        /// Only the union member that fits the event type is filled in; every type not named is
        /// written as a button event, so button number goes in at offset 12.
        /// </summary>
        static void Push(SDL.SDL_EventType type, SDL.SDL_Keycode key = 0, byte number = 0, byte value = 0, short axisValue = 0)
        {
            var e = new SDL.SDL_Event { type = type };
            if (type == SDL_KEYDOWN || type == SDL_KEYUP) e.key.keysym.sym = key;
            else if (type == SDL_JOYHATMOTION) e.jhat.hatValue = value;
            else if (type == SDL_JOYAXISMOTION) { e.jaxis.axis = number; e.jaxis.axisValue = axisValue; }
            else e.jbutton.button = number;
            SDL_PushEvent(ref e);
        }

        [Fact]
        public void StartOpensTheScaledWindowRunsTheBootScriptAndEscapeQuits()
        {
            Resources res;
            // WidthScale 2 gives 320 * 2 = 640; "tall" is not a number, and the height expected,
            // 540, is 180 * 3.
            var main = Start("[Video]\nWidthScale=2\nHeightScale=tall\n", out res);
            int w, h;
            SDL_GetWindowSize(res.SDLWindow, out w, out h);
            Assert.Equal(640, w);
            Assert.Equal(540, h);
            Assert.True(res.MapHandler.Get(0).Visible);

            Push(SDL_KEYDOWN, SDLK_ESCAPE);
            Assert.True(main.Join(5000));
        }

        [Fact]
        public void KeysAndJoystickReachTheScriptAndStartExits()
        {
            Resources res;
            var main = Start("", out res);
            var input = res.InputInterface;

            Push(SDL_KEYDOWN, SDLK_RIGHT);
            // Sprite 0 starts at 32, so passing 34 shows the held key reached the script's
            // movement.
            WaitFor(() => res.SpriteInterface.GetX(0) > 34);
            Push(SDL_KEYUP, SDLK_RIGHT);
            WaitFor(() => !input.Right(0));

            var keys = new[] { SDLK_LEFT, SDLK_UP, SDLK_DOWN, SDLK_z, SDLK_s };
            var reads = new Func<int, bool>[] { input.Left, input.Up, input.Down, input.ButtonX, input.ButtonY };
            for (int i = 0; i < keys.Length; i++)
            {
                Push(SDL_KEYDOWN, keys[i]);
                // WaitFor runs before i changes, so the lambda always reads the reader for the
                // current key; z maps to ButtonX and s to ButtonY.
                WaitFor(() => reads[i](0));
                Push(SDL_KEYUP, keys[i]);
                WaitFor(() => !reads[i](0));
            }

            // Both bits of the hat value set their directions at once.
            Push(SDL_JOYHATMOTION, value: SDL.SDL_HAT_UP | SDL.SDL_HAT_LEFT);
            WaitFor(() => input.Up(0) && input.Left(0));
            // Axis 1 at 20000 is expected to read as down and clear the up the hat set, while left
            // from the hat stays.
            Push(SDL_JOYAXISMOTION, number: 1, axisValue: 20000);
            WaitFor(() => input.Down(0) && !input.Up(0) && input.Left(0));
            Push(SDL_JOYBUTTONDOWN, number: 2);
            WaitFor(() => input.ButtonX(0));

            // Two thousand zero axis events are queued ahead of button 7, so Main must work
            // through them all, then exit on button 7 within a second, with ButtonStart still
            // reading as pressed.
            for (int i = 0; i < 2000; i++) Push(SDL_JOYAXISMOTION);
            Push(SDL_JOYBUTTONDOWN, number: 7);
            Assert.True(main.Join(1000));
            Assert.True(input.ButtonStart(0));
        }

        [Fact]
        public void F5ReloadsTheBootScriptOnRelease()
        {
            Resources res;
            var main = Start("", out res);
            // Moving sprite 0 away from 32 makes a reload visible, since the boot script puts it
            // back.
            res.SpriteInterface.Move(0, 100, 100);
            Push(SDL_KEYDOWN, SDLK_F5);
            Thread.Sleep(200);
            // After 200 ms of F5 held down the sprite has not moved back, so the press alone does
            // not reload.
            Assert.Equal(100, res.SpriteInterface.GetX(0));
            Push(SDL_KEYUP, SDLK_F5);
            WaitFor(() => res.SpriteInterface.GetX(0) == 32);
            // The reload must not stack a second copy of the boot script's map.
            Assert.Single(res.MapHandler.MapList);

            Push(SDL_KEYDOWN, SDLK_ESCAPE);
            Assert.True(main.Join(5000));
        }
    }
}
