using System;
using System.IO;
using System.Runtime.InteropServices;
using MoonSharp.Interpreter;
using SDL2;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MrRobot.Tests
{
    /// <summary>
    /// Joins the game's parts as Program.Main does, on a 320x180 window of its own, so the boot
    /// script's Init() has run when Start returns.
    /// </summary>
    static class Game
    {
        public static Resources Start(out Engine engine)
        {
            SDL.SDL_Init(SDL.SDL_INIT_VIDEO | SDL.SDL_INIT_AUDIO);
            var res = new Resources { GamePath = "Game", AudioPath = "Game/sfx", MapPath = "Game/map", LogicalWidth = 320, LogicalHeight = 180 };
            res.SDLWindow = SDL.SDL_CreateWindow("test", 0, 0, 320, 180, 0);
            res.SDLRenderer = SDL.SDL_CreateRenderer(res.SDLWindow, -1, 0);
            SDL_mixer.Mix_OpenAudio(44100, SDL_mixer.MIX_DEFAULT_FORMAT, SDL_mixer.MIX_DEFAULT_CHANNELS, 2048);
            res.MapHandler = new MapHandler(ref res);
            res.Sprites = new Sprites(ref res);
            res.Animations = new Animations();
            res.MapInterface = new LuaMapInterface(ref res);
            res.InputInterface = new LuaInputInterface(ref res);
            res.SpriteInterface = new LuaSpriteInterface(ref res);
            res.AnimInterface = new LuaAnimInterface(ref res);
            res.DebugInterface = new LuaDebugInterface(ref res);
            res.GraphicsInterface = new LuaGraphicsInterface(ref res);
            res.AudioInterface = new LuaAudioInterface(ref res);
            engine = new Engine(ref res);
            res.Sprites.LoadTexture("sprites.png");
            return res;
        }

        public static DynValue Lua(this Resources res, string code)
        {
            return res.Script.DoString(code);
        }

        public static double Num(this Resources res, string expression)
        {
            return res.Lua("return " + expression).Number;
        }

        /// Sends what the game logs (it logs to the console too) to a writer the test reads.
        public static StringWriter CaptureLog()
        {
            var log = new StringWriter();
            Console.SetOut(log);
            return log;
        }

        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_RenderReadPixels(IntPtr renderer, ref SDL.SDL_Rect rect, uint format, out uint pixel, int pitch);

        /// The ARGB colour drawn at one point of the renderer's target.
        public static uint Pixel(this Resources res, int x, int y)
        {
            var rect = new SDL.SDL_Rect { x = x, y = y, w = 1, h = 1 };
            uint pixel;
            SDL_RenderReadPixels(res.SDLRenderer, ref rect, 0x16362004, out pixel, 4);
            return pixel & 0xFFFFFF;
        }
    }
}
