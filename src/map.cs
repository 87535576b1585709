/*
 * Holds tile maps as flat row-major arrays of 1-based tile numbers, where 0 is empty and tile n is
 * described by Tiles[n - 1], and renders them from one 8x8-tile sheet 32 tiles wide. Maps are
 * addressed by their index in MapList, so Create has to come before Load, Get or any tile access.
 * Load reads tileset.tsx for the texture and per-tile type, solid flag and extra properties, then
 * fills the map from a Tiled .tmx layer. Tile getters and setters take pixel coordinates and
 * divide them by the tile size. Update advances tile animations and writes spot-animation frames
 * into map cells, and Render draws every visible map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using SDL2;

namespace MrRobot
{
    public class MapHandler : IDisposable
    {
        public class Map
        {
            public int ID = 0;
            public bool Visible = false;
            public int Width;
            public int Height;
            public int OffsetX;
            public int OffsetY;
            /// <summary>
            /// Row-major, Width * Height cells, each holding a 1-based tile number.
            /// </summary>
            public int[] Data;

            /// <summary>
            /// Keyed by flat cell offset. Each Update writes the animation's current frame + 1 into
            /// that cell.
            /// </summary>
            public Dictionary<int, Animation> SpotAnims = new Dictionary<int, Animation>();
            public string FileName = string.Empty;

            public void Clear()
            {
                // Needs Data to be allocated first. Create and LoadTMX both allocate it before
                // calling Clear.
                Array.Clear(Data, 0, Data.Length);
                SpotAnims.Clear();
            }
        }

        public class Tile
        {
          public Animation Anim = null;

          public int Type = 0;
          public bool Solid = false;
          public Dictionary<string, string> Properties = new Dictionary<string, string>();
        }

        public int TileWidth;
        public int TileHeight;

        /// <summary>
        /// Indexed by tile number minus one. Stays null until a tileset has been loaded.
        /// </summary>
        Tile[] Tiles = null;
        public List<Map> MapList = new List<Map>();
        IntPtr texture = IntPtr.Zero;

        SDL2.SDL.SDL_Rect srcRect = new SDL2.SDL.SDL_Rect();
        SDL2.SDL.SDL_Rect dstRect = new SDL2.SDL.SDL_Rect();

        Resources res;

      public MapHandler(ref Resources res)
        {
            this.res = res;
            // Tiles are 8x8 pixels. The two rectangles are reused for every tile drawn, with only
            // x and y changing.
            TileWidth = TileHeight = 8;
            srcRect.w = dstRect.w = TileWidth;
            srcRect.h = dstRect.h = TileHeight;
        }

        /// <summary>
        /// Only the tileset texture is destroyed. MapList is left as it is.
        /// </summary>
        public void Dispose()
        {
          // Actually we want to keep the maps for Refresh!

          Console.WriteLine("Disposing map");
            Console.WriteLine("Destroying map texture");
            SDL.SDL_DestroyTexture(texture);
        }

        public Map Get(int id) {
            // An id that has not been created throws ArgumentOutOfRangeException.
            return MapList[id];
        }

        /// <summary>
        /// Copies a rectangle of cells. All arguments are in cells, not pixels.
        /// </summary>
        public void Copy(int SrcId, int DstId, int SrcX, int SrcY, int Width, int Height, int DstX, int DstY)
        {
            Map srcMap = Get(SrcId);
            Map dstMap = Get(DstId);

            for (int y = 0; y < Height; y++)
            {
                int sourceOffset = ((y + SrcY) * srcMap.Width);
                int destOffset = ((y + DstY) * dstMap.Width);

                for (int x = 0; x < Width; x++)
                {
                    int sx = sourceOffset + (SrcX + x);
                    int dx = destOffset + (DstX + x);

                    // Bounds are checked on the flat index only, so a column past the row's width
                    // lands in the next row rather than being skipped.
                    if (dx >= 0 && dx <= dstMap.Data.Length - 1 && sx >= 0 && sx <= srcMap.Data.Length - 1)
                    {
                        dstMap.Data[dx] = srcMap.Data[sx];
                    }
                }
            }
        }

        public int Create(int Width, int Height)
        {
            Map newMap = new Map();
            newMap.Data = new int[Width * Height];
            newMap.Width = Width;
            newMap.Height = Height;
            newMap.Clear();
            // The id equals the list index. Ids count up from 0 and start over after Refresh
            // empties the list.
            newMap.ID = MapList.Count;
            MapList.Add(newMap);
            return newMap.ID;
        }

        public void RenderOffset(int MapId, int X, int Y)
        {
            Map m = Get(MapId);
            // Pixel offsets that RenderMap adds to every tile position.
            m.OffsetX = X;
            m.OffsetY = Y;
        }

        public int GetTile(int MapId, int x, int y)
        {
            Map m = Get(MapId);
            // Pixel to cell example: x = 20, y = 17 on a 40-wide map gives (17 / 8) * 40 + 20 / 8
            // = 2 * 40 + 2 = 82. Out-of-range offsets read as 0, meaning empty.
            int offset = ((y / TileHeight) * m.Width + x / TileWidth);
            if (offset > m.Data.Length - 1 || offset < 0) {
                return 0;
            }
            return m.Data[offset];
        }

        public void SetTile(int MapId, int x, int y, int newTile)
        {
            Map m = Get(MapId);
            int offset = ((y / TileHeight) * m.Width + x / TileWidth);
            if (offset < m.Data.Length)
            {
                m.Data[offset] = newTile;
                if (newTile < 0)
                    throw new Exception("newtile < 0");
                // Clearing a cell also drops its spot animation, because Update would otherwise
                // write a frame back into it on the next tick.
                if (newTile == 0 && m.SpotAnims.ContainsKey(offset))
                    m.SpotAnims.Remove(offset);
            }
        }

        public int GetOffset(int MapId, int x, int y)
        {
            Map m = Get(MapId);
            // Same pixel-to-cell formula as GetTile, with no bounds check.
            return (y / TileHeight) * m.Width + x / TileWidth;
        }

        public Tile TileInfo(int tile)
        {
            // 0 or a negative number means empty, so no tile info is returned.
            if (tile <= 0)
              return null;

            return Tiles[tile - 1];
        }

        public int TileType(int tile)
        {
            if (tile <= 0)
              return 0;

            return Tiles[tile - 1].Type;
        }

        public string TileProperty(int Tile, string Prop)
        {
            Tile t = TileInfo(Tile);
            // Returns null both when the cell is empty and when the tile lacks the property.
            if (t != null && t.Properties.ContainsKey(Prop))
            {
                return t.Properties[Prop];
            }
            return null;
        }

        public void SetSpotAnim(int MapId, int x, int y, float speed, string id)
        {
            Map m = Get(MapId);

            Animation anim = new Animation();
            anim.Speed = speed;
            // The frames come from the shared Animations store by id. An existing spot animation
            // on the same cell is replaced.
            anim.Frames = res.GetKeyFrames(id);
            int offset = GetOffset (MapId, x, y);

            if (m.SpotAnims.ContainsKey(offset)) {
                m.SpotAnims[offset] = anim;
            } else {
                m.SpotAnims.Add(offset, anim);
            }
            
            Console.WriteLine("Spot Anim at map {5} {0},{1} ({2}) speed {3} id {4}", x, y, offset, speed, id, MapId);
        }

        public void RemoveSpotAnim(int mapid, int offset)
        {
            Map m = Get(mapid);

            if (m.SpotAnims.ContainsKey(offset))
            {
                m.SpotAnims.Remove(offset);
            }
        }

        public void ClearSpotAnims(int mapid)
        {
            Map m = Get(mapid);
            m.SpotAnims.Clear();
        }

        /// <summary>
        /// Advances each tileset animation once per tick, shared by every cell using that tile,
        /// then every spot animation on every map.
        /// </summary>
        public void Update()
        {
            if (Tiles != null) {
              foreach (Tile t in Tiles)
              {
                if (t.Anim != null)
                {
                  t.Anim.Update ();
                }
              }
            }

            foreach (Map m in MapList)
            {
                foreach (KeyValuePair<int, Animation> entry in m.SpotAnims)
                {
                    // The returned frame is 0-based, so it is stored as frame + 1 to match the
                    // 1-based map data. A negative result leaves the cell unchanged.
                    int num = entry.Value.Update ();
                    if (num >= 0 )
                    {
                      m.Data[entry.Key] = num+1;
                    }
                }
            }
        }

        public void Clear(int mapid)
        {
            Map m = Get(mapid);
            m.Clear();            
        }

        public void Render()
        {
          foreach (Map map in MapList)
            {
                if (map.Visible)
                {
                    RenderMap(map);
                }
            }
        }

    /// <summary>
    /// Draws each non-empty cell. An animated tile shows its animation's current frame instead of
    /// its own number.
    /// </summary>
    void RenderMap(Map map) {

          for (int y = 0; y < map.Height; y++) {

            dstRect.y = y * TileHeight + map.OffsetY;

            for (int x = 0; x < map.Width; x++) {

              int offset = y * map.Width + x;

              int num = map.Data[offset] - 1;
              if (num >= 0) {

                Tile t = Tiles[num];

                if (t.Anim != null) {
                  num = t.Anim.Frame;
                }

                // Whoa watch those source rectangles, they are different to the ones in the .tmx

                srcRect.x = (num % 32) * TileWidth;
                // The sheet is 32 tiles wide. Example: index 70 gives srcRect x = (70 % 32) * 8 =
                // 48 and y = (70 / 32) * 8 = 16.
                srcRect.y = (num / 32) * TileHeight;

                dstRect.x = (x * TileWidth) + map.OffsetX;

                SDL.SDL_RenderCopy(res.SDLRenderer, texture, ref srcRect, ref dstRect);
              }
            }
          }
        }

    public void Load(int mapid, string FileName) {

      Map map = Get(mapid);
      // Clears the map, then reloads the tileset on every call, which replaces the texture and the
      // Tiles array for all maps.
      map.Clear();
      map.FileName = FileName;

      string TileSetFile = Path.Combine(res.MapPath, "tileset.tsx");

      LoadTSX(TileSetFile);

      string MapFile = Path.Combine(res.MapPath, FileName);
      // The extension is compared case-sensitively, so only a ".tmx" file is parsed. Any other
      // file leaves the map empty.
      if (Path.GetExtension(MapFile) == ".tmx") {
        LoadTMX(MapFile, map);
      }
    }

        public void Refresh()
        {
            // Drops the texture and every map. Maps must be created again, and their ids restart
            // at 0.
            SDL.SDL_DestroyTexture(texture);
            texture = IntPtr.Zero;

            MapList.Clear();
            Console.WriteLine("Map refreshed");
        }

        /// <summary>
        /// Reads the first tileset element. tilecount sizes Tiles, image replaces the texture, and
        /// each tile element's id chooses the tile that the following property elements apply to.
        /// Properties before any tile element go to tile 0.
        /// </summary>
        void LoadTSX(string FilePath)
        {
            res.DebugInterface.info("Loading tileset '{0}'",FilePath);

			using (StreamReader Stream = File.OpenText(FilePath)) {

				using (XmlReader reader = XmlReader.Create(Stream)) {
				while (reader.Read()) {
					if (reader.NodeType == XmlNodeType.Element && reader.Name == "tileset") {

						Tiles = new Tile[Convert.ToInt32(reader["tilecount"])];

            res.DebugInterface.info("{0} tiles",Tiles.Length);

						for (int i = 0; i < Tiles.Length; i++) {
							Tiles[i] = new Tile();
						}

						int tileIndex = 0;

						while (reader.Read()) {

							if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "tileset")
								break;

							if (reader.NodeType == XmlNodeType.Element) {
								switch (reader.Name)
								{
									// In tags
									case "image":
										SDL.SDL_DestroyTexture(texture);
										texture = res.LoadTexture(reader["source"]);
										break;
									case "tile":
										tileIndex = Convert.ToInt32(reader["id"]);
										break;
									case "property":
                                      Tile tile = Tiles[tileIndex];
									// Type and Solid are matched case-insensitively. Other names
									// are stored with their original case, and a repeated name on
									// one tile makes Dictionary.Add throw.
									switch (reader["name"].ToLowerInvariant ())
									{
									case "type":
											tile.Type = Convert.ToInt32(reader["value"]);
											break;
									case "solid":
											tile.Solid = Convert.ToBoolean(reader["value"]);
											break;
									default:
											tile.Properties.Add(reader["name"], reader["value"]);
											break;
										}
										break;
								}
							} 
						}
					}

				}
				}
               }
        }

        //.tmx is a tile map that is output by tiled
        void LoadTMX(string FilePath, Map map)
        {
            res.DebugInterface.info("Loading tmx '{0}'",FilePath);

			using (StreamReader Stream = File.OpenText(FilePath)) {
 				using (XmlReader reader = XmlReader.Create(Stream)) {
				while (reader.Read()) {
					if (reader.NodeType == XmlNodeType.Element) {
						switch (reader.Name)
						{
							case "map":
								//this si just a wrapper so do nothing
								break;
							// Each layer element reallocates and clears Data at the layer's size,
							// so with several layers the last one read is what remains.
							case "layer":
								// we do not support multiple layers
								map.Width = Convert.ToInt32 (reader ["width"]);
								map.Height = Convert.ToInt32 (reader ["height"]);
								map.Data = new int[map.Width * map.Height];
								map.Clear ();
                                Console.WriteLine("Loading layer {0} - {1}x{2}", reader["name"], map.Width, map.Height);
								break;
							case "tileset":
                                //we use the tileset defined in tileset.tsx because that enables us to use Type and Solid parameters
                                //git is our friend here, we aren't devolping the map maker
                                res.DebugInterface.info("Note: Ignoring tileset in tmx");
                                break;
							case "data":
                                {
                                    // Reads tile elements in order into consecutive cells. Each
                                    // gid is stored directly as the tile number and later looked
                                    // up in tileset.tsx. More tiles than Width * Height cells
                                    // throws IndexOutOfRangeException.
                                    int offset = 0;
                                    int num;
                                    Console.WriteLine("Reading tile data");
                                    while (reader.Read())
                                    {
                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "data") break;
                                        if (reader.NodeType == XmlNodeType.Element && reader.Name == "tile")
                                        {
                                            num = Convert.ToInt32(reader["gid"]);
                                            if (num < 0)
                                                throw new Exception ("what");
                                            map.Data[offset++] = num;
                                        }
                                    }  
                                }
                                break;
						}
					}
				}
				}
               }

        }
    }
}
