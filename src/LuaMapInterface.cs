/*
 * Gives Lua scripts access to the map engine: loading and creating maps, reading and writing
 * tiles, and attaching animations to tile numbers or to single map cells. Most calls pass straight
 * to MapHandler. Fill and ReplaceTile write the map Data arrays directly, and Info and TileInfoAt
 * return new Lua tables built on res.Script. Maps are addressed by an integer id, and each map's
 * tiles form a row-major array that is Width cells wide.
 */
using MoonSharp.Interpreter;

namespace MrRobot
{
    
    /// <summary>
    /// Exposes the map engine to Lua
    /// </summary>
    public class LuaMapInterface
    {
        private Resources res;

        public LuaMapInterface(ref Resources res)
        {
            this.res = res;
        }

        public void Load(int MapId, string MapName)
        {
            // The .tmx extension is added here, so scripts pass the map name without it.
            res.MapHandler.Load(MapId, MapName + ".tmx");
        }
        
        public void Show(int MapId) { res.MapHandler.Get(MapId).Visible = true; }
        public void Hide(int MapId) { res.MapHandler.Get(MapId).Visible = false; }
        public void RenderOffset(int MapId, int x, int y) { res.MapHandler.RenderOffset(MapId, x, y); }
        
        /// <summary>
        /// Width and Height come from the map itself, while tile size comes from the handler and is
        /// shared by all maps.
        /// </summary>
        public Table Info(int MapId)
        {
            var info = res.MapHandler.Get(MapId);
            var tbl = new Table(res.Script);
            tbl["Width"] = info.Width;
            tbl["Height"] = info.Height;
            tbl["TileWidth"] = res.MapHandler.TileWidth;
            tbl["TileHeight"] = res.MapHandler.TileHeight;
            tbl["RenderOffX"] = info.OffsetX;
            tbl["RenderOffY"] = info.OffsetY;
            return tbl;
        }

        
        public int Create(int Width, int Height)
        {
            // Returns the id of the new map, which is also logged.
            var mapid = res.MapHandler.Create(Width, Height);
            res.DebugInterface.info("Map created: {0}", mapid);
            return mapid;
        }
        public void Clear(int mapid) { res.MapHandler.Clear(mapid); }
        public void Copy(int SrcId, int MapId, int X, int Y, int W, int H, int DX, int DY)
        {
            res.MapHandler.Copy(SrcId, MapId, X, Y, W, H, DX, DY);
        }

        public void Fill(int MapId, int Value, int X, int Y, int W, int H)
        {
            // Fill the map with a tile
            var mapinfo = res.MapHandler.Get(MapId);
            
            // X, Y, W and H are in tiles, and cell (col, row) sits at row*Width+col; for example,
            // Width 20 with X 2 and Y 3 starts at index 62. The area must lie inside the map,
            // because a W past the row edge wraps into the next row.
            for (var row = Y; row < Y + H; row++)
            {
                var offset = row * mapinfo.Width;
                for (var col = X; col < X + W; col++)
                {
                    mapinfo.Data[offset + col] = Value;
                }
            }
        }
        
        public int GetTile(int MapId, int X, int Y)
        {
            return res.MapHandler.GetTile(MapId, X, Y);
        }
        
        public void SetTile(int MapId, int X, int Y, int Tile)
        {
            res.MapHandler.SetTile(MapId, X, Y, Tile);
        }
        
        public void ReplaceTile(int MapId, int Tile, int NewTile)
        {
            var mapinfo = res.MapHandler.Get(MapId);
            // Scans every cell of the Width*Height array and swaps all matches.
            for (var i = 0; i < mapinfo.Width * mapinfo.Height; i++)
            {
                if (mapinfo.Data[i] == Tile) mapinfo.Data[i] = NewTile;
            }
        }
        
        public void Anim(int TileNum, float Speed, string Id)
        {
            // Attach animation frames to a tile.
            var entry = res.MapHandler.TileInfo(TileNum);
            // Unknown tile numbers are ignored, and a null Id detaches the animation.
            if (entry == null) return;
            if (Id == null)
            {
                entry.Anim = null;
                return;
            }
                                               
            // Reset runs only when the KeyFrames change, so repeating the same call each frame
            // keeps the animation running; Speed is updated either way.
            if (entry.Anim == null) entry.Anim = new Animation();
            entry.Anim.Speed = Speed;
            var frames = res.GetKeyFrames(Id);
            if (entry.Anim.Frames != frames)
            {
                // change in animation
                entry.Anim.Frames = frames;
                entry.Anim.Reset();
            }
        }
        
        public void SpotAnim(int MapId, int x, int y, float speed, string id)
        {
            res.MapHandler.SetSpotAnim(MapId, x, y, speed, id);
        }
        
        public void RemoveSpotAnim(int MapId, int Offset)
        {
            res.MapHandler.RemoveSpotAnim(MapId, Offset);
        }

        public void ClearSpotAnims(int MapId) { res.MapHandler.Get(MapId).SpotAnims.Clear(); }

        public Table TileInfoAt(int MapId, int x, int y)
        {
            var mapinfo = res.MapHandler.Get(MapId);
            var tbl = new Table(res.Script);
            // These defaults are returned for an empty cell (tile 0); Offset and Solid are set
            // only for occupied cells.
            tbl["X"] = tbl["Y"] = tbl["Tile"] = tbl["Type"] = 0;
            
            var tile = GetTile(MapId, x, y);
            if (tile > 0)
            {
                var tileinfo = res.MapHandler.TileInfo(tile);
        
                var ofs = res.MapHandler.GetOffset(MapId, x, y);
                tbl["Offset"] = ofs;
                // x and y are pixel positions snapped down to the tile corner; for example, x 37
                // with TileWidth 16 gives 32.
                tbl["X"] = (x / res.MapHandler.TileWidth) * res.MapHandler.TileWidth;
                tbl["Y"] = (y / res.MapHandler.TileHeight) * res.MapHandler.TileHeight;
                tbl["Tile"] = tile;
                tbl["Type"] = tileinfo.Type;
                if (tileinfo.Solid) tbl["Solid"] = true;
            }
            
            return tbl;
        }
        
        public int GetOffset(int MapId, int x, int y)
        {
            return res.MapHandler.GetOffset(MapId, x, y);
        }

        public string TileProperty(int tile, string prop)
        {
            return res.MapHandler.TileProperty(tile, prop);
        }
    }    
    
}
