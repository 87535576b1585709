// Stand-in for the C# binding of SDL2, SDL2_image and SDL2_mixer: a small P/Invoke binding
// holding only the members the game calls. The work is done by the real native libraries
// (Debian's libsdl2-2.0-0, libsdl2-image-2.0-0, libsdl2-mixer-2.0-0); MrRobot.exe.config maps
// the library names to their .so.0 files for Mono. Values and layouts follow SDL's C headers.
using System;
using System.Runtime.InteropServices;

namespace SDL2
{
    public static class SDL
    {
        const string lib = "SDL2";

        public const uint SDL_INIT_TIMER = 0x00000001;
        public const uint SDL_INIT_AUDIO = 0x00000010;
        public const uint SDL_INIT_VIDEO = 0x00000020;
        public const uint SDL_INIT_JOYSTICK = 0x00000200;

        public const int SDL_WINDOWPOS_CENTERED = 0x2FFF0000;

        public const byte SDL_HAT_UP = 0x01;
        public const byte SDL_HAT_RIGHT = 0x02;
        public const byte SDL_HAT_DOWN = 0x04;
        public const byte SDL_HAT_LEFT = 0x08;

        [Flags]
        public enum SDL_WindowFlags : uint
        {
            SDL_WINDOW_FULLSCREEN = 0x00000001,
            SDL_WINDOW_RESIZABLE = 0x00000020,
            SDL_WINDOW_FULLSCREEN_DESKTOP = SDL_WINDOW_FULLSCREEN | 0x00001000
        }

        [Flags]
        public enum SDL_RendererFlags : uint
        {
            SDL_RENDERER_ACCELERATED = 0x00000002
        }

        public enum SDL_RendererFlip
        {
            SDL_FLIP_NONE = 0,
            SDL_FLIP_HORIZONTAL = 1
        }

        public enum SDL_EventType : uint
        {
            SDL_QUIT = 0x100,
            SDL_KEYDOWN = 0x300,
            SDL_KEYUP = 0x301,
            SDL_JOYAXISMOTION = 0x600,
            SDL_JOYHATMOTION = 0x602,
            SDL_JOYBUTTONDOWN = 0x603,
            SDL_JOYBUTTONUP = 0x604,
            SDL_CONTROLLERAXISMOTION = 0x650,
            SDL_CONTROLLERBUTTONDOWN = 0x651
        }

        const int SDLK_SCANCODE_MASK = 1 << 30;

        public enum SDL_Keycode
        {
            SDLK_RETURN = '\r',
            SDLK_ESCAPE = 0x1B,
            SDLK_BACKSPACE = '\b',
            SDLK_a = 'a',
            SDLK_s = 's',
            SDLK_w = 'w',
            SDLK_z = 'z',
            SDLK_F5 = 62 | SDLK_SCANCODE_MASK,
            SDLK_RIGHT = 79 | SDLK_SCANCODE_MASK,
            SDLK_LEFT = 80 | SDLK_SCANCODE_MASK,
            SDLK_DOWN = 81 | SDLK_SCANCODE_MASK,
            SDLK_UP = 82 | SDLK_SCANCODE_MASK
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SDL_Rect
        {
            public int x, y, w, h;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SDL_Point
        {
            public int x, y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SDL_Keysym
        {
            public int scancode;
            public SDL_Keycode sym;
            public ushort mod;
            public uint unused;
        }

        [StructLayout(LayoutKind.Explicit)]
        public struct SDL_KeyboardEvent
        {
            [FieldOffset(16)] public SDL_Keysym keysym;
        }

        /// Axis events of joysticks and of game controllers share one layout.
        [StructLayout(LayoutKind.Explicit)]
        public struct SDL_AxisEvent
        {
            [FieldOffset(12)] public byte axis;
            [FieldOffset(16)] public short axisValue;
        }

        [StructLayout(LayoutKind.Explicit)]
        public struct SDL_JoyHatEvent
        {
            [FieldOffset(12)] public byte hat;
            [FieldOffset(13)] public byte hatValue;
        }

        /// Button events of joysticks and of game controllers share one layout.
        [StructLayout(LayoutKind.Explicit)]
        public struct SDL_ButtonEvent
        {
            [FieldOffset(12)] public byte button;
            [FieldOffset(13)] public byte state;
        }

        /// The C union, 56 bytes, every member starting with its Uint32 type.
        [StructLayout(LayoutKind.Explicit, Size = 56)]
        public struct SDL_Event
        {
            [FieldOffset(0)] public SDL_EventType type;
            [FieldOffset(0)] public SDL_KeyboardEvent key;
            [FieldOffset(0)] public SDL_AxisEvent jaxis;
            [FieldOffset(0)] public SDL_JoyHatEvent jhat;
            [FieldOffset(0)] public SDL_ButtonEvent jbutton;
            [FieldOffset(0)] public SDL_AxisEvent caxis;
            [FieldOffset(0)] public SDL_ButtonEvent cbutton;
        }

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SDL_Init(uint flags);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SDL_Quit();

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr SDL_CreateWindow(string title, int x, int y, int w, int h, SDL_WindowFlags flags);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SDL_DestroyWindow(IntPtr window);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr SDL_CreateRenderer(IntPtr window, int index, SDL_RendererFlags flags);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SDL_DestroyRenderer(IntPtr renderer);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SDL_RenderSetLogicalSize(IntPtr renderer, int w, int h);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SDL_RenderClear(IntPtr renderer);

        /// <summary>
        /// This binding declares SDL_RenderCopy only with ref rectangles, so a caller must always
        /// pass both rectangles; the public SDL2-CS binding also has IntPtr overloads that let
        /// IntPtr.Zero stand for SDL's NULL, meaning the whole texture or the whole target.
        /// </summary>
        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SDL_RenderCopy(IntPtr renderer, IntPtr texture, ref SDL_Rect srcrect, ref SDL_Rect dstrect);

        /// <summary>
        /// As with SDL_RenderCopy, only the ref form is declared here, so a centre point must
        /// always be given; the public SDL2-CS binding also takes IntPtr.Zero for the centre, which
        /// makes SDL turn about the middle of the destination rectangle.
        /// </summary>
        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SDL_RenderCopyEx(IntPtr renderer, IntPtr texture, ref SDL_Rect srcrect, ref SDL_Rect dstrect,
            double angle, ref SDL_Point center, SDL_RendererFlip flip);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SDL_RenderPresent(IntPtr renderer);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr SDL_CreateTextureFromSurface(IntPtr renderer, IntPtr surface);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SDL_DestroyTexture(IntPtr texture);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SDL_FreeSurface(IntPtr surface);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SDL_PollEvent(out SDL_Event e);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint SDL_GetTicks();

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SDL_Delay(uint ms);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SDL_NumJoysticks();

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr SDL_JoystickOpen(int deviceIndex);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SDL_JoystickClose(IntPtr joystick);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr SDL_RWFromFile(string file, string mode);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        static extern int SDL_GameControllerAddMappingsFromRW(IntPtr rw, int freerw);

        /// A macro in C: the file is opened as an SDL_RWops, which SDL closes.
        public static int SDL_GameControllerAddMappingsFromFile(string file)
        {
            return SDL_GameControllerAddMappingsFromRW(SDL_RWFromFile(file, "rb"), 1);
        }
    }

    public static class SDL_image
    {
        [DllImport("SDL2_image", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr IMG_Load(string file);
    }

    public static class SDL_mixer
    {
        const string lib = "SDL2_mixer";

        /// AUDIO_S16SYS: signed 16-bit samples in the machine's byte order.
        public static readonly ushort MIX_DEFAULT_FORMAT = (ushort) (BitConverter.IsLittleEndian ? 0x8010 : 0x9010);
        public const int MIX_DEFAULT_CHANNELS = 2;

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Mix_OpenAudio(int frequency, ushort format, int channels, int chunksize);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Mix_CloseAudio();

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Mix_AllocateChannels(int numchans);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Mix_LoadWAV(string file);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Mix_LoadMUS(string file);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Mix_FreeChunk(IntPtr chunk);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Mix_FreeMusic(IntPtr music);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Mix_VolumeChunk(IntPtr chunk, int volume);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Mix_PlayChannel(int channel, IntPtr chunk, int loops);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Mix_PlayChannelTimed(int channel, IntPtr chunk, int loops, int ticks);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Mix_HaltChannel(int channel);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Mix_PlayMusic(IntPtr music, int loops);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Mix_FadeOutMusic(int ms);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Mix_VolumeMusic(int volume);

        [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Mix_HaltMusic();
    }
}
