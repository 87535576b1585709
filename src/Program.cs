/*
 * Sets up SDL video, audio and joystick input from config.ini and builds one shared Resources
 * object that holds the map handler, sprites, animations, the Lua interface objects and the
 * Engine, all given that same object by reference. It then runs a fixed-timestep loop. Each pass
 * turns SDL events into the direction and button bitmasks on the input interface, runs
 * engine.Update at most five times to catch up with 16 ms ticks, and draws the background or
 * clears the screen. It then calls engine.RenderPred with the fraction of the current tick that
 * has passed, and presents the frame. Quitting by window close, Escape or the input interface's
 * ExitFlag leaves the loop, after which Resources is disposed and SDL shut down.
 */
using System;
using System.Windows.Forms;
using SDL2;

namespace MrRobot
{
    static class Program
    {
      /// <summary>
      /// The one Resources instance that every subsystem constructor is given by reference, so they
      /// all read and write the same handles and subsystem fields.
      /// </summary>
      private static Resources res;
      private static Engine engine;
      /// <summary>
      /// Left at x = 0, y = 0 and sized to the logical resolution further down, so copying the
      /// background with it as both source and destination covers the whole canvas.
      /// </summary>
      private static SDL.SDL_Rect screenRect = new SDL.SDL_Rect ();
      /// <summary>
      /// Set on F5 key-down and cleared on F5 key-up. Repeated key-down events while F5 is held
      /// therefore lead to a single engine.Refresh per press and release.
      /// </summary>
      static bool refreshArmed = false;

      const int TICKS_PER_SECOND = 60;
      /// <summary>
      /// Integer division gives 1000 / 60 = 16, so an update is due every 16 ms, which is about
      /// 62.5 updates a second rather than exactly 60.
      /// </summary>
      const int SKIP_TICKS = 1000 / TICKS_PER_SECOND;
      /// <summary>
      /// Caps catch-up updates per frame, so after a long stall the loop still draws every pass
      /// instead of running updates until it is level again.
      /// </summary>
      const int MAX_FRAMESKIP = 5;
  
    /// <summary>
    /// Windows Forms needs a single-threaded apartment, and Application.DoEvents is called from the
    /// loop.
    /// </summary>
    [STAThread]
    static void Main()
    {
          res = new Resources();
          // All three paths are relative, so they resolve against the working directory.
          res.GamePath = "Game";
          res.AudioPath = "Game/sfx";
          res.MapPath = "Game/map";
          // The logical canvas is 320x180. The window is this times the scale factors, so the
          // default scale of 3 gives a 960x540 window.
          res.LogicalWidth = 320;
          res.LogicalHeight = 180;

        IniFile Ini = new IniFile("config.ini");

              SDL.SDL_WindowFlags windowFlags = SDL.SDL_WindowFlags.SDL_WINDOW_RESIZABLE;

            // Both flags must be exactly "true". FullScreenDesktop is checked second, so it wins
            // when both are set, and with neither set the window stays resizable.
            if (Ini.Read("FullScreen", "Video") == "true") {
                windowFlags = SDL.SDL_WindowFlags.SDL_WINDOW_FULLSCREEN;
            }

            if (Ini.Read("FullScreenDesktop", "Video") == "true") {
                windowFlags = SDL.SDL_WindowFlags.SDL_WINDOW_FULLSCREEN_DESKTOP;
            }

            int widthscale = 3;
            int heightscale = 3;

            // TryParse writes 0 into the variable when it fails, so the default of 3 is put back.
            // A missing key never reaches TryParse because of the short-circuit, and the value
            // stays 3.
            if (Ini.KeyExists("WidthScale","Video") && !int.TryParse(Ini.Read("WidthScale","Video"), out widthscale)) {
                widthscale = 3;
            }

            if (Ini.KeyExists("HeightScale","Video") && !int.TryParse(Ini.Read("HeightScale","Video"), out heightscale)) {
                heightscale = 3;
            }
  
            SDL2.SDL.SDL_Init(
					 SDL.SDL_INIT_TIMER
					| SDL.SDL_INIT_AUDIO
					| SDL.SDL_INIT_VIDEO
					| SDL.SDL_INIT_JOYSTICK);

            // The window is centred, and its pixel size is the logical size times the per-axis
            // scale.
            res.SDLWindow = SDL2.SDL.SDL_CreateWindow("Mr. Robot", SDL.SDL_WINDOWPOS_CENTERED, SDL.SDL_WINDOWPOS_CENTERED,
                res.LogicalWidth * widthscale, res.LogicalHeight * heightscale, windowFlags);

            // An index of -1 lets SDL pick the first driver that supports hardware acceleration.
            res.SDLRenderer = SDL2.SDL.SDL_CreateRenderer(res.SDLWindow, -1, SDL.SDL_RendererFlags.SDL_RENDERER_ACCELERATED);

          // Set the logical size of the canvas, so it stretches to the window size accordingly.
          SDL.SDL_RenderSetLogicalSize(res.SDLRenderer,res.LogicalWidth, res.LogicalHeight);

            // The sample rate comes from [Audio] Samplerate with 44100 as default. 2048 is the
            // chunk size in sample frames, and 8 mixing channels are allocated.
            int samplerate = Ini.ReadInt (44100, "Samplerate", "Audio");
            SDL2.SDL_mixer.Mix_OpenAudio (samplerate, SDL2.SDL_mixer.MIX_DEFAULT_FORMAT, SDL2.SDL_mixer.MIX_DEFAULT_CHANNELS,2048);
            SDL2.SDL_mixer.Mix_AllocateChannels (8);

            screenRect.w = res.LogicalWidth;
            screenRect.h = res.LogicalHeight;

            // The renderer and audio already exist at this point, and every subsystem field is
            // assigned before Engine is created, so Engine receives a fully populated res.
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
            

            // A joystick is opened only if SDL reports at least one. The device index comes from
            // [Input] Device, with 0 as default.
            if (SDL.SDL_NumJoysticks() > 0) {
                int joystickDeviceNumber = Ini.ReadInt (0, "Device", "Input");
                res.Joystick = SDL2.SDL.SDL_JoystickOpen (joystickDeviceNumber);
            }

            // SDL returns the number of mappings added, or -1 if the file could not be read, and
            // that count is logged.
            int result = SDL2.SDL.SDL_GameControllerAddMappingsFromFile ("gamecontrollerdb.txt");
            
            res.DebugInterface.info("{0} gamecontroller mappings loaded",result);

            // Resources.LoadTexture resolves the file under GamePath and throws if the image
            // cannot be loaded.
            res.Sprites.LoadTexture("sprites.png");

            // Blocks until a quit is requested. Cleanup below runs whether the loop ends by break
            // or by return.
            MainLoop();

            res.Dispose();
            SDL2.SDL.SDL_Quit();
        }

    private static void MainLoop() {

      // The time at which the next update is due. It advances by SKIP_TICKS per update, not to the
      // current time, so long-run timing does not drift.
      uint nextRender = SDL.SDL_GetTicks();
      int loops = 0;

      while (true) {

        // Process Input
        if (HandleInput()) {
          // Quit request from window close or Escape.
          break;
        }
        if (res.InputInterface.ExitFlag)
          return;
        // Update and render UI

        loops = 0;
        // Catch-up example: with nextRender = 1000 and ticks = 1040, updates run with nextRender
        // at 1000, 1016 and 1032 and stop at 1048, which is three updates. Anything beyond five
        // ticks behind is worked off on later frames.
        while (SDL.SDL_GetTicks() > nextRender && loops < MAX_FRAMESKIP) {
          engine.Update();
          nextRender += SKIP_TICKS;
          loops++;
        }

        // The background copy fills the whole logical canvas, so no clear is needed when a
        // background is shown.
        if (res.BackgroundTexture != IntPtr.Zero && res.BackgroundVisible) {
            SDL.SDL_RenderCopy(res.SDLRenderer, res.BackgroundTexture, ref screenRect, ref screenRect);
        } else {
          SDL.SDL_RenderClear(res.SDLRenderer);
        }

          uint now = SDL.SDL_GetTicks();
          // Fraction of the current tick already elapsed, measured from the last update time,
          // nextRender - SKIP_TICKS. Example: nextRender = 1048 and now = 1040 gives (1040 + 16 -
          // 1048) / 16 = 0.5. The double operand keeps the uint subtraction from wrapping, and
          // alpha can exceed 1 when the frame-skip cap was hit.
          double alpha = (now + (double)SKIP_TICKS - nextRender) / SKIP_TICKS;

          engine.RenderPred (alpha);

          SDL.SDL_RenderPresent(res.SDLRenderer);
          // Gives up the CPU briefly each frame instead of spinning.
          SDL.SDL_Delay(1);
          // The log window has no message loop of its own, so its messages are pumped here.
          Application.DoEvents();

        }
      }

      /// <summary>
      /// Returns true when the game should quit, and otherwise only updates the input interface
      /// bitmasks. Every write uses index 0, because inputDevice and the literal 0 are the same
      /// slot.
      /// </summary>
      private static bool HandleInput() {
        SDL.SDL_Event e;
        int inputDevice = 0;
        // Analog dead zone on SDL's signed 16-bit axis range, roughly a quarter of full
        // deflection.
        int axisThreshold = 8000;
        int hatValue;

        // Every queued event is handled each frame, so input does not fall behind.
        while (SDL.SDL_PollEvent(out e) != 0)
        switch (e.type) {
          // Quit Game
          case SDL.SDL_EventType.SDL_QUIT:
            return true;

          // Game-controller events are only logged. Movement and buttons come from the raw
          // joystick events below.
          case SDL.SDL_EventType.SDL_CONTROLLERBUTTONDOWN:
            Console.WriteLine("Controller button: {0}",e.cbutton.button);
            break;
          case SDL.SDL_EventType.SDL_CONTROLLERAXISMOTION:
            Console.WriteLine("Controller axis: {0}",e.caxis.axis);
            break;

          case SDL.SDL_EventType.SDL_JOYHATMOTION:
            // A hat event rebuilds the direction mask from zero, dropping any direction held by
            // keys or the stick. A diagonal hat sets two bits.
            res.InputInterface.Direction[0] = 0;

            hatValue = e.jhat.hatValue;

            if ((hatValue & SDL.SDL_HAT_UP) != 0) {
              res.InputInterface.Direction[0] |= LuaInputInterface.DIR_UP;
            }

            if ((hatValue & SDL.SDL_HAT_RIGHT) != 0) {
              res.InputInterface.Direction[0] |= LuaInputInterface.DIR_RIGHT;
            }

            if ((hatValue & SDL.SDL_HAT_DOWN) != 0) {
              res.InputInterface.Direction[0] |= LuaInputInterface.DIR_DOWN;
            }

            if ((hatValue & SDL.SDL_HAT_LEFT) != 0) {
              res.InputInterface.Direction[0] |= LuaInputInterface.DIR_LEFT;
            }

            break;

          case SDL.SDL_EventType.SDL_JOYAXISMOTION:
            Console.WriteLine("Axis: {0}", e.jaxis.axis);

            // Each axis clears only its own pair of bits, so X motion leaves vertical direction
            // untouched. Example: axis 0 at -20000 sets DIR_LEFT, while -5000 falls in the dead
            // zone and leaves both left and right clear.
            switch (e.jaxis.axis) {
              // X
              case 0:
                res.InputInterface.Direction[0] &= ~(LuaInputInterface.DIR_LEFT | LuaInputInterface.DIR_RIGHT);

                if ((e.jaxis.axisValue < -axisThreshold) || (e.jaxis.axisValue > axisThreshold)) {
                  res.InputInterface.Direction[inputDevice] |= (e.jaxis.axisValue < 0) ? LuaInputInterface.DIR_LEFT : LuaInputInterface.DIR_RIGHT;
                }
                break;
              // Y
              case 1:
                res.InputInterface.Direction[0] &= ~(LuaInputInterface.DIR_UP | LuaInputInterface.DIR_DOWN);

                if ((e.jaxis.axisValue < -axisThreshold) || (e.jaxis.axisValue > axisThreshold)) {
                  res.InputInterface.Direction[inputDevice] |= (e.jaxis.axisValue < 0) ? LuaInputInterface.DIR_UP : LuaInputInterface.DIR_DOWN;
                }
                break;
            }
            break;

          case SDL.SDL_EventType.SDL_JOYBUTTONDOWN:
            // Button 7 maps to BUTT_EXIT and every other button to BUTT_C1, so BUTT_C1 is one
            // shared bit for all those buttons.
            res.DebugInterface.info("Button down: {0}", e.jbutton.button);

            // Button 7 maps to exit; every other button sets BUTT_C1.
            if (e.jbutton.button == 7)
              res.InputInterface.Butt[inputDevice] |= LuaInputInterface.BUTT_EXIT;
            else
              res.InputInterface.Butt[inputDevice] |= LuaInputInterface.BUTT_C1;

            break;

          case SDL.SDL_EventType.SDL_JOYBUTTONUP:
            // Releasing any button other than 7 clears BUTT_C1, even if another such button is
            // still down.
            if (e.jbutton.button == 7)
              res.InputInterface.Butt[inputDevice] &= ~LuaInputInterface.BUTT_EXIT;
            else
              res.InputInterface.Butt[inputDevice] &= ~LuaInputInterface.BUTT_C1;

            break;

          // Keyboard input
          case SDL.SDL_EventType.SDL_KEYDOWN:
            // Key-down sets bits and key-up below clears them, so a bit stays set for as long as
            // its key is held. Escape returns at once, leaving later events queued for the next
            // call.
            switch (e.key.keysym.sym) {
              case SDL.SDL_Keycode.SDLK_ESCAPE:
                return true;

              // Directions
              case SDL.SDL_Keycode.SDLK_UP:
                res.InputInterface.Direction[inputDevice] |= LuaInputInterface.DIR_UP;
                break;
              case SDL.SDL_Keycode.SDLK_DOWN:
                res.InputInterface.Direction[inputDevice] |= LuaInputInterface.DIR_DOWN;
                break;
              case SDL.SDL_Keycode.SDLK_RIGHT:
                res.InputInterface.Direction[inputDevice] |= LuaInputInterface.DIR_RIGHT;
                break;
              case SDL.SDL_Keycode.SDLK_LEFT:
                res.InputInterface.Direction[inputDevice] |= LuaInputInterface.DIR_LEFT;
                break;

              // Buttons
              case SDL.SDL_Keycode.SDLK_z:
                res.InputInterface.Butt[inputDevice] |= LuaInputInterface.BUTT_C1;
                break;
              case SDL.SDL_Keycode.SDLK_s:
                res.InputInterface.Butt[inputDevice] |= LuaInputInterface.BUTT_C2;
                break;
              case SDL.SDL_Keycode.SDLK_a:
                res.InputInterface.Butt[inputDevice] |= LuaInputInterface.BUTT_C3;
                break;
              case SDL.SDL_Keycode.SDLK_w:
                res.InputInterface.Butt[inputDevice] |= LuaInputInterface.BUTT_C4;
                break;
              case SDL.SDL_Keycode.SDLK_BACKSPACE:
                res.InputInterface.Butt[inputDevice] |= LuaInputInterface.BUTT_PAUSE;
                break;
              case SDL.SDL_Keycode.SDLK_RETURN:
                res.InputInterface.Butt[inputDevice] |= LuaInputInterface.BUTT_EXIT;
                break;

              case SDL.SDL_Keycode.SDLK_F5:
                if(!refreshArmed) {
                  refreshArmed = true;
                }
                break;
            }
            break;

          // Keyboard up
          case SDL.SDL_EventType.SDL_KEYUP:
            // Mirrors the key-down mapping, clearing exactly the bit that key-down set.
            switch (e.key.keysym.sym) {
              // Directions
              case SDL.SDL_Keycode.SDLK_UP:
                res.InputInterface.Direction[inputDevice] &= ~LuaInputInterface.DIR_UP;
                break;
              case SDL.SDL_Keycode.SDLK_DOWN:
                res.InputInterface.Direction[inputDevice] &= ~LuaInputInterface.DIR_DOWN;
                break;
              case SDL.SDL_Keycode.SDLK_RIGHT:
                res.InputInterface.Direction[inputDevice] &= ~LuaInputInterface.DIR_RIGHT;
                break;
              case SDL.SDL_Keycode.SDLK_LEFT:
                res.InputInterface.Direction[inputDevice] &= ~LuaInputInterface.DIR_LEFT;
                break;

              // Buttons
              case SDL.SDL_Keycode.SDLK_z:
                res.InputInterface.Butt[inputDevice] &= ~LuaInputInterface.BUTT_C1;
                break;
              case SDL.SDL_Keycode.SDLK_s:
                res.InputInterface.Butt[inputDevice] &= ~LuaInputInterface.BUTT_C2;
                break;
              case SDL.SDL_Keycode.SDLK_a:
                res.InputInterface.Butt[inputDevice] &= ~LuaInputInterface.BUTT_C3;
                break;
              case SDL.SDL_Keycode.SDLK_w:
                res.InputInterface.Butt[inputDevice] &= ~LuaInputInterface.BUTT_C4;
                break;
              case SDL.SDL_Keycode.SDLK_BACKSPACE:
                res.InputInterface.Butt[inputDevice] &= ~LuaInputInterface.BUTT_PAUSE;
                break;
              case SDL.SDL_Keycode.SDLK_RETURN:
                res.InputInterface.Butt[inputDevice] &= ~LuaInputInterface.BUTT_EXIT;
                break;

              // The refresh fires on release and only if armed, so one press and release gives
              // exactly one engine.Refresh.
              case SDL.SDL_Keycode.SDLK_F5:
                if(refreshArmed) {
                    refreshArmed = false;
                    engine.Refresh();
                }
                break;
            }
            break;
        }
        // Reached once the event queue is empty and no quit was requested.
        return false;
      }
    }
}
