/*
 * Fixed pool of 32 sprites, each drawn 32x32 from one sprite sheet. Frame n selects the cell at x
 * = n * 32 with y always 0, so the sheet is read as a single row. Update moves every enabled
 * sprite by its velocity and sets its frame from its animation. RenderPred draws enabled, visible
 * sprites at a position projected ahead by alpha times velocity, plus the global offset. Hotspots
 * are named rectangles stored relative to a sprite's position.
 */
using System;
using System.Collections.Generic;
using SDL2;

namespace MrRobot
{
  public class HotSpot
  {
    public int X = 0;
    public int Y = 0;
    public int Width = 0;
    public int Height = 0;
  }

    public class Sprite
    {
        public double X = 0.0;
        public double Y = 0.0;
        public double VelX = 0.0;
        public double VelY = 0.0;

        public bool Enabled = false;
        public bool Visible = true;
        public bool FlipX = false;

        public int Frame = 0;

        /// <summary>
        /// Keyed by id, with positions relative to the sprite's top-left corner.
        /// </summary>
        public Dictionary<string, HotSpot> hotSpots = new Dictionary<string, HotSpot>();
        
        public Animation anim = new Animation ();

        // So we don't have to allocate one
        public SDL.SDL_Rect srcRect = new SDL.SDL_Rect ();
        public SDL.SDL_Rect dstRect = new SDL.SDL_Rect ();

        public HotSpot GetHotSpot(string id) {
          if (!hotSpots.ContainsKey (id))
            return null;
          return hotSpots [id];
        }
    }

    public class Sprites : IDisposable
    {
        Resources res;

        bool Enabled = true;

        IntPtr Texture = IntPtr.Zero;
        string FileName;

        public int OffsetX = 0;
        public int OffsetY = 0;

        /// <summary>
        /// Indices outside 0 to 31 throw IndexOutOfRangeException.
        /// </summary>
        public Sprite[] Items = new Sprite[32];

        public Sprites (ref Resources res)
        {
            this.res = res;
            for (int n = 0; n < Items.Length; n++)
            {
                Sprite newSprite = new Sprite();
                // Source and destination sizes are fixed at 32x32, and srcRect.y stays 0.
                newSprite.srcRect.w = newSprite.dstRect.w = 32;
                newSprite.srcRect.h = newSprite.dstRect.h = 32;
                Items[n] = newSprite;
            }
        }

        public void Dispose()
        {
            SDL.SDL_DestroyTexture(Texture);
        }

        public void Enable() {
            Enabled = true;
        }

        public void Disable() {
            Enabled = false;
        }

        public Sprite Get(int Num) {
            return Items [Num];
        }

        public void LoadTexture(string FileName) {
            this.FileName = FileName;
            SDL.SDL_DestroyTexture(Texture);
            Texture = res.LoadTexture(FileName);
        }

        public void Refresh() {
            SDL.SDL_DestroyTexture(Texture);
            // Reloads whatever file the last LoadTexture used. Without one, FileName is null and
            // the texture becomes IntPtr.Zero.
            Texture = res.LoadTexture (FileName);
        }

        public void Frame(int Sprite, int Frame) {
            Sprite s = Items[Sprite];
            s.Frame = Frame;
            // Frame 3 selects x = 3 * 32 = 96. For an enabled sprite, Update overwrites this from
            // its animation on the next tick.
            s.srcRect.x = Frame * s.srcRect.w;
        }

        public void Move(int Sprite, int X, int Y) {
            Sprite s = Items[Sprite];
            s.X = X;
            s.Y = Y;
        }

        public void SetHotSpot(int Sprite, string Id, int x, int y, int Width, int Height)
        {
            Sprite s = Items[Sprite];
            HotSpot hotSpot = s.GetHotSpot(Id);

            if (hotSpot == null) {
                hotSpot = new HotSpot();
            }

            hotSpot.X = x;
            hotSpot.Y = y;
            hotSpot.Width = Width;
            hotSpot.Height = Height;
            // The indexer adds a new hotspot or overwrites the existing one.
            s.hotSpots [Id] = hotSpot;
        }

      public int GetHotSpotX (int sprite, string id) {

        Sprite s = Items[sprite];
        // The id must have been set, since GetHotSpot returns null for unknown ids. The position
        // is truncated toward zero before adding.
        return s.GetHotSpot(id).X+(int)s.X;
      }

      public int GetHotSpotY (int sprite, string Id) {

        Sprite s = Items[sprite];
        return s.GetHotSpot(Id).Y+(int)s.Y;
      }

      public void Update () {

        if (!Enabled) {
          return;
        }

        foreach (Sprite it in Items)
        {
          if (it.Enabled) {
            it.X += it.VelX;
            it.Y += it.VelY;

            it.srcRect.x = it.anim.Update() * it.srcRect.w;

          }
        }
      }

      public void RenderPred (double alpha) {

        if (!Enabled) {
          return;
        }

        // Rotation is 0, so the centre point has no effect.
        SDL.SDL_Point center = new SDL.SDL_Point ();

        foreach (Sprite it in Items)
        {
          if (it.Enabled) {

            // Projects the position ahead by the elapsed part of the tick. Example: X = 100, VelX
            // = 2 and alpha = 0.5 give 101 + OffsetX.
            it.dstRect.x = (int)(it.X + (it.VelX * alpha)) + OffsetX;
            it.dstRect.y = (int)(it.Y + (it.VelY * alpha)) + OffsetY;

            if (it.Visible) {
              SDL2.SDL.SDL_RenderCopyEx (res.SDLRenderer, Texture, ref it.srcRect, ref it.dstRect, 0,
                ref center, it.FlipX ? SDL.SDL_RendererFlip.SDL_FLIP_HORIZONTAL : SDL.SDL_RendererFlip.SDL_FLIP_NONE);
            }
          }
        }
      }
    }
}
