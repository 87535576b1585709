/*
 * Each test boots the game with Game.Start and drives the Map functions through Lua, then checks
 * the result through Lua reads, through MapHandler, or by reading pixels back from the renderer.
 * Coordinates passed to Map calls are in pixels, while Create, Fill and Copy take cells of 8 by 8
 * pixels. The boot script's map is index 0, so the first map a test creates is index 1.
 */
using System.Linq;
using Xunit;

namespace MrRobot.Tests
{
    /// Map.* from Lua, on the map the boot script loaded as map 0 (level.tmx: walls of tile 2
    /// round the edge and along row 15 from column 8 to 19, floor of tile 1 on row 20).
    public class MapTests
    {
        [Fact]
        public void MapsAreLoadedFromTiledAndEditedFromLua()
        {
            Engine engine;
            using (var res = Game.Start(out engine))
            {
                // (0, 0) is the wall round the edge; (8, 160) is column 1, row 20, on the floor.
                Assert.Equal(2, res.Num("Map.GetTile(0, 0, 0)"));
                Assert.Equal(1, res.Num("Map.GetTile(0, 8, 160)"));
                Assert.Equal("wall", res.Lua("return Map.TileProperty(2, 'Name')").String);

                // m is 4 by 3 cells filled with 1; the cell at pixel (8, 16), column 1 row 2,
                // becomes 2; every remaining 1 becomes 3. Row 2 of m, cells 0 to 2 (3, 2, 3), is
                // then copied to map 0 at column 1, row 1.
                res.Lua(@"m = Map.Create(4, 3)
                          Map.Fill(m, 1, 0, 0, 4, 3)
                          Map.SetTile(m, 8, 16, 2)
                          Map.ReplaceTile(m, 1, 3)
                          Map.Copy(m, 0, 0, 2, 3, 1, 1, 1)
                          Map.RenderOffset(m, 5, 6)
                          Map.Show(m)");
                Assert.Equal(3, res.Num("Map.GetTile(m, 0, 0)"));
                Assert.Equal(2, res.Num("Map.GetTile(m, 8, 16)"));
                // The offset is row times width plus column: 2 * 4 + 1 = 9.
                Assert.Equal(9, res.Num("Map.GetOffset(m, 8, 16)"));
                // Columns 2 and 3 of map 0's row 1 receive 2 and 3 from the copy; column 4 lies
                // past the 3 copied cells and keeps its empty 0.
                Assert.Equal(2, res.Num("Map.GetTile(0, 16, 8)"));
                Assert.Equal(3, res.Num("Map.GetTile(0, 24, 8)"));
                Assert.Equal(0, res.Num("Map.GetTile(0, 32, 8)"));
                Assert.Equal(new double[] { 4, 3, 8, 8, 5, 6 }, new[] { "Width", "Height", "TileWidth", "TileHeight", "RenderOffX", "RenderOffY" }
                    .Select(key => res.Lua("return Map.Info(m)." + key).Number));
                // m is map 1, since map 0 is the boot script's level.
                Assert.True(res.MapHandler.Get(1).Visible);

                res.Lua("Map.Hide(m) Map.Clear(m)");
                Assert.False(res.MapHandler.Get(1).Visible);
                Assert.Equal(0, res.Num("Map.GetTile(m, 8, 16)"));
            }
        }

        [Fact]
        public void VisibleMapsAndEnabledSpritesAreDrawn()
        {
            Engine engine;
            using (var res = Game.Start(out engine))
            {
                SDL2.SDL.SDL_RenderClear(res.SDLRenderer);
                // The expected colours come from the tile and sprite art: a wall pixel, a floor
                // pixel and a point sprite 0 is expected to cover. Pixel drops the alpha byte.
                engine.RenderPred(0);
                Assert.Equal(0x4060C0u, res.Pixel(0, 0));
                Assert.Equal(0x303848u, res.Pixel(8, 160));
                Assert.Equal(0xD04040u, res.Pixel(40, 120));

                res.Lua("Map.Hide(0) Sprite.Visible(0, false)");
                SDL2.SDL.SDL_RenderClear(res.SDLRenderer);
                engine.RenderPred(0);
                // With map 0 hidden and sprite 0 invisible, nothing is drawn over the cleared
                // target, which reads as black.
                Assert.Equal(0u, res.Pixel(0, 0));
                Assert.Equal(0u, res.Pixel(40, 120));
            }
        }

        [Fact]
        public void TilesetPropertiesLandOnTheirTile()
        {
            Engine engine;
            using (var res = Game.Start(out engine))
            {
                var wall = res.MapHandler.TileInfo(2);
                Assert.Equal(1, wall.Type);
                Assert.True(wall.Solid);
                Assert.Equal("wall", wall.Properties["Name"]);
                var floor = res.MapHandler.TileInfo(1);
                Assert.Equal(0, floor.Type);
                Assert.False(floor.Solid);
                Assert.Empty(floor.Properties);
                // Tile 0 stands for an empty cell and has no info entry.
                Assert.Null(res.MapHandler.TileInfo(0));
            }
        }

        [Fact]
        public void TileInfoAtAnswersTheTileOrZerosAndGetTileOutsideIsZero()
        {
            Engine engine;
            using (var res = Game.Start(out engine))
            {
                // Pixel (13, 3) is in column 1 of row 0, so X and Y are snapped to that cell's
                // corner (8, 0) and Offset is 0 * width + 1 = 1.
                var wall = res.Lua("return Map.TileInfoAt(0, 13, 3)").Table;
                Assert.Equal(new object[] { 8.0, 0.0, 2.0, 1.0, 1.0, true }, new object[] { wall["X"], wall["Y"], wall["Tile"], wall["Type"], wall["Offset"], wall["Solid"] });
                // (100, 50) is column 12, row 6, an empty cell inside the map; an empty cell gives
                // zeros and leaves Offset and Solid unset.
                var empty = res.Lua("return Map.TileInfoAt(0, 100, 50)").Table;
                Assert.Equal(new object[] { 0.0, 0.0, 0.0, 0.0, null, null }, new object[] { empty["X"], empty["Y"], empty["Tile"], empty["Type"], empty["Offset"], empty["Solid"] });
                // y 180 is row 22, below the map; x -8 is column -1, left of it.
                Assert.Equal(0, res.Num("Map.GetTile(0, 0, 180)"));
                Assert.Equal(0, res.Num("Map.GetTile(0, -8, 0)"));
            }
        }

        [Fact]
        public void CopySkipsCellsOutsideEitherMap()
        {
            Engine engine;
            using (var res = Game.Start(out engine))
            {
                // The first copy reads rows 20 to 23 of map 0; rows 22 and 23 lie below it, so
                // only the 2 by 2 block of rows 20 and 21 lands in m, giving wall, floor, then two
                // walls. The second copy targets row -1 of m and changes nothing.
                res.Lua("m = Map.Create(2, 2) Map.Copy(0, m, 0, 20, 2, 4, 0, 0) Map.Copy(0, m, 0, 0, 1, 1, 0, -1)");
                Assert.Equal(new[] { 2, 1, 2, 2 }, res.MapHandler.Get(1).Data);
            }
        }

        [Fact]
        public void SettingACellToZeroDropsItsSpotAnim()
        {
            Engine engine;
            using (var res = Game.Start(out engine))
            {
                // Writing 0 over the cell is expected to remove its spot anim, so the update that
                // follows must not write a frame back.
                res.Lua("Anim.Create('spin', { 1, 2 }) Map.SpotAnim(0, 8, 8, 0, 'spin') Map.SetTile(0, 8, 8, 0)");
                engine.Update();
                Assert.Equal(0, res.Num("Map.GetTile(0, 8, 8)"));
            }
        }
    }
}
