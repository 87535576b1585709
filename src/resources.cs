/*
 * Shared state passed by reference to every subsystem: SDL handles, the logical canvas size, asset
 * paths, the subsystem objects and the Lua script. LoadTexture turns an image file under GamePath
 * into a renderer texture, and Dispose tears the subsystems down before closing audio, the
 * renderer, the window and the joystick.
 */
using System;
using System.IO;

namespace MrRobot
{
  public class Resources : IDisposable
  {
    public bool BackgroundVisible = false;

    public IntPtr SDLWindow = IntPtr.Zero;
    public IntPtr SDLRenderer = IntPtr.Zero;
    public IntPtr Joystick = IntPtr.Zero;
    public IntPtr BackgroundTexture = IntPtr.Zero;

    public int LogicalWidth, LogicalHeight;

    public string GamePath;
    public string AudioPath;
    public string MapPath;

    public MapHandler MapHandler;
    public Sprites Sprites;
    public Animations Animations;
    public LuaInputInterface InputInterface;
    public LuaMapInterface MapInterface;
    public LuaSpriteInterface SpriteInterface;
    public LuaAnimInterface AnimInterface;
    public LuaGraphicsInterface GraphicsInterface;
    public LuaDebugInterface DebugInterface;
    public LuaAudioInterface AudioInterface;
    
    public MoonSharp.Interpreter.Script Script;

    /// <summary>
    /// Delegates to Animations, so Animations must be assigned before any spot animation is
    /// created.
    /// </summary>
    public KeyFrames GetKeyFrames(string id) {
      return this.Animations.Get(id);
    }

    /// <summary>
    /// Sprite and map textures belong to the renderer, so they are destroyed before it.
    /// AudioInterface and DebugInterface are used without a null check.
    /// </summary>
    public void Dispose()
    {
      if (Sprites != null)
      {
        Sprites.Dispose();
      }

      if (MapHandler != null)
      {
        MapHandler.Dispose();
      }

      AudioInterface.Dispose();
      SDL2.SDL_mixer.Mix_CloseAudio();

      SDL2.SDL.SDL_DestroyRenderer(SDLRenderer);
      SDL2.SDL.SDL_DestroyWindow(SDLWindow);

      SDL2.SDL.SDL_JoystickClose(Joystick);

      DebugInterface.Dispose();
    }

    public IntPtr LoadTexture(string FileName)
    {

        if (FileName == null) {
            return IntPtr.Zero;
        }
            // Only the file name part is kept. For example "../art/sheet.png" loads from
            // GamePath/sheet.png, so image paths written relative to other folders, as in a .tsx,
            // still resolve.
            string TexturePath = Path.Combine(GamePath, Path.GetFileName(FileName));

            DebugInterface.info("Loading texture: {0}", TexturePath);

            IntPtr newImage = SDL2.SDL_image.IMG_Load(TexturePath);
            if (newImage == IntPtr.Zero)
            {
                throw new Exception("Texture not found");
            }

            IntPtr newTexture = SDL2.SDL.SDL_CreateTextureFromSurface(SDLRenderer, newImage);           
            // The pixels now live in the texture, so the surface is no longer needed.
            SDL2.SDL.SDL_FreeSurface(newImage); // Destroy as copied to texture memory

            return newTexture;
    }

     public void FreeTexture (IntPtr texture)
     {
       SDL2.SDL.SDL_DestroyTexture(texture);
     }
  }
}
