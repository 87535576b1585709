using MoonSharp.Interpreter;
using System;

namespace MrRobot
{
    /// <summary>
    /// Exposes the sprite engine to Lua.
    /// </summary>
    public class LuaSpriteInterface
    {
        private Resources res;

        public LuaSpriteInterface(ref Resources res)
        {
            this.res = res;
        }
        
        /// <summary>
        /// Shifts every sprite's render position together, not one sprite.
        /// </summary>
        public void RenderOffset(int X, int Y) { res.Sprites.OffsetX = X;  res.Sprites.OffsetY = Y; }
        public void Disable() { res.Sprites.Disable(); }
        public void Enable() { res.Sprites.Enable(); }
        /// <summary>
        /// Indexes Items directly, so an unknown sprite number throws rather than being ignored.
        /// </summary>
        public void Visible(int Sprite, bool Visible) { res.Sprites.Items[Sprite].Visible = Visible; }
        public void Enable(int Sprite, bool Enabled) { res.Sprites.Items[Sprite].Enabled = Enabled; }
        public void VelX(int Sprite, float Vx) { res.Sprites.Items[Sprite].VelX = Vx; }
        public void VelY(int Sprite, float Vy) { res.Sprites.Items[Sprite].VelY = Vy; }

        public void Move(int Sprite, int X, int Y)
        {
            res.Sprites.Move(Sprite, X, Y);
            // Logs to the console on every move.
            Console.WriteLine("Sprite {0} to {1},{2}", Sprite, X, Y);
        }

        public void ClampX(int Sprite, int Pos)
        {
            // Clamp X pos to nearest multiple of Pos
            var sprite = res.Sprites.Get(Sprite);
            // Rounds down, not to nearest: with Pos 16, X 37.9 becomes 32. Pos 0 throws a
            // divide-by-zero.
            sprite.X = ((int) (Math.Floor(sprite.X) / Pos)) * Pos;
        }

        public void ClampY(int Sprite, int Pos)
        {
            // Clamp Y pos to nearest multiple of Pos
            var sprite = res.Sprites.Get(Sprite);
            sprite.Y = ((int) (Math.Floor(sprite.Y) / Pos)) * Pos;
        }

        public int GetX(int Sprite) { return (int) res.Sprites.Get(Sprite).X; }
        public int GetY(int Sprite) { return (int) res.Sprites.Get(Sprite).Y; }
        /// <summary>
        /// The cast binds before the division, so this is the floored column for non-negative X.
        /// </summary>
        public int TileX(int sprite) { return (int) res.Sprites.Get(sprite).X / res.MapHandler.TileWidth; }
        public int TileY(int sprite) { return (int) res.Sprites.Get(sprite).Y / res.MapHandler.TileHeight; }
        
        public void Size(int Sprite, float Width, float Height)
        {
            var entry = res.Sprites.Items[Sprite];
            
            // Change size of destination/source rects
            entry.srcRect.w = entry.dstRect.w = (int) Width;
            entry.srcRect.h = entry.dstRect.h = (int) Height;
        }
        
        public void FlipX(int Sprite, bool Flip)
        {
            res.Sprites.Get(Sprite).FlipX = Flip;
        }
        
        public void Anim(int Sprite, float Speed, string Id)
        {
            // Attach animation frames to a sprite.
            var entry = res.Sprites.Get(Sprite);
            entry.anim.Speed = Speed;
            var frames = res.Animations.Get(Id);
            // Unknown ids give null, which turns the animation off.
            if (entry.anim.Frames != frames)
            {
                // change in animation
                entry.anim.Frames = frames;
                entry.anim.Reset();
            }
        
        }

        public int AnimFrame(int Sprite)
        {
            // Return the current animation frame
            var entry = res.Sprites.Get(Sprite);
            return entry.anim.Frame;
        }

        public void Hotspot(int Sprite, string Id, int x, int y, int w, int h)
        {
            res.Sprites.SetHotSpot(Sprite, Id, x, y, w, h);
        }

        public Table Test(int Sprite, int mapid, string Id)
        {
            // Test for collision of a sprite hotspot with the current map
            // If collision then return information about the tile
            var entry = res.Sprites.Get(Sprite);
            var hotspot = entry.GetHotSpot(Id);

            // Starting position for tests
            var x1 = (int) entry.X + hotspot.X;
            var y1 = (int) entry.Y + hotspot.Y;
         
            // Set up a lua table for return data
            var tbl = new Table(res.Script);
            tbl["X"] = tbl["Y"] = tbl["Tile"] = tbl["Type"] = 0;
            
            var tile = 0;
            
            // Test all positions within hotspot area
            for (var y = y1; y < y1 + hotspot.Height; y++)
            {
                for (var x = x1; x < x1 + hotspot.Width; x++)
                {
                    // Dont check -ve space... this means the Y hotspot symbol can go off the top of the map.
                    if (y >= 0)
                    {
                        tile = res.MapInterface.GetTile(mapid, x, y);
                        if (tile > 0) return res.MapInterface.TileInfoAt(mapid, x, y);
                    }
                }
            }
            
            // With no hit this returns zeros, with no Offset or Solid keys.
            return tbl;
        }
        
        public bool Collision(int Sprite1, string Hotspot1, int Sprite2, string Hotspot2)
        {
            // Basic hotspot collision - test for collisions with other sprite hot spots
            var entry1 = res.Sprites.Get(Sprite1);
            var hotspot1 = entry1.GetHotSpot(Hotspot1);
            
            var entry2 = res.Sprites.Get(Sprite2);
            var hotspot2 = entry2.GetHotSpot(Hotspot2);
       
            // Starting position for tests
            var x1 = (int) entry1.X + hotspot1.X;
            var x2 = (int) entry2.X + hotspot2.X;
            
            // Test for no collision
            if (x1 + hotspot1.Width < x2) return false;
            if (x1 > x2 + hotspot2.Width) return false;

            var y1 = (int) entry1.Y + hotspot1.Y;
            var y2 = (int) entry2.Y + hotspot2.Y;

            if (y1 + hotspot1.Height < y2) return false;
            if (y1 > y2 + hotspot2.Height) return false;
         
            // Still here mean there's an overlap
            return true;
        }
        
        public void Clone(int Sprite1, int Sprite2)
        {
            // Clone position and velocity from sprite2 to sprite1
            var entry1 = res.Sprites.Get(Sprite1);
            var entry2 = res.Sprites.Get(Sprite2);
            // Position and velocity only; animation, size and hotspots are not copied.
            entry1.X = entry2.X;
            entry1.Y = entry2.Y;
            entry1.VelX = entry2.VelX;
            entry1.VelY = entry2.VelY;
        }

        public void Offset(int Sprite, int X, int Y)
        {
            // Offset position of defined sprite
            var entry = res.Sprites.Get(Sprite);
            entry.X = entry.X + X;
            entry.Y = entry.Y + Y;
        }

        public int HotOffset(int Sprite, string Id, int MapId)
        {
            // Get map offset of a particular sprite hotspot (top left as that's the sprite position)
            var entry = res.Sprites.Get(Sprite);
            var hotspot = entry.GetHotSpot(Id);
            var x = (int) entry.X + hotspot.X;
            var y = (int) entry.Y + hotspot.Y;
            // Only the hotspot's top-left corner is used, not its whole area.
            return res.MapInterface.GetOffset(MapId, x, y);
        }
        
        public int HotX(int Sprite, string Id)
        {
            return res.Sprites.GetHotSpotX(Sprite, Id);
        }

        public int HotY(int Sprite, string Id)
        {
            return res.Sprites.GetHotSpotY(Sprite, Id);
        }
        
    }
}
