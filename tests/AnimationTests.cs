/*
 * Each test boots the game through Game.Start, sets animations up with Lua calls on Anim, Map and
 * Sprite, then steps engine.Update and reads the result back through the tile info of MapHandler,
 * the map cells and the sprite list. Map cells are addressed in pixels, eight to a tile, so (8, 8)
 * is column 1, row 1. The Resources object is disposed at the end of each using block, so every
 * test starts from a fresh boot.
 */
using Xunit;

namespace MrRobot.Tests
{
    /// Anim.* frame lists played on tiles, map cells and sprites. Speed 0 advances every update.
    public class AnimationTests
    {
        [Fact]
        public void AnimationsPlayOnTilesCellsAndSprites()
        {
            Engine engine;
            using (var res = Game.Start(out engine))
            {
                // One list, 'blink', drives tile 1, three cells of map 0 and sprite 0. The cell at
                // (16, 8) loses its spot anim again through its offset before any update runs.
                res.Lua(@"Anim.Create('blink', { 3, 4 })
                          Map.Anim(1, 0, 'blink')
                          Map.SpotAnim(0, 8, 8, 0, 'blink')
                          Map.SpotAnim(0, 16, 8, 0, 'blink')
                          Map.SpotAnim(0, 24, 8, 0, 'blink')
                          Map.RemoveSpotAnim(0, Map.GetOffset(0, 16, 8))
                          Sprite.Anim(0, 0, 'blink')");
                engine.Update();
                Assert.Equal(3, res.MapHandler.TileInfo(1).Anim.Frame);
                // The cell at (8, 8) is empty in level.tmx, so reading a frame of 'blink' there
                // shows the spot anim writes into the map itself; (16, 8) stays at its loaded 0
                // because its spot anim was removed first.
                Assert.Equal(4.0, res.Lua("return Map.GetTile(0, 8, 8)").Number);
                Assert.Equal(0.0, res.Lua("return Map.GetTile(0, 16, 8)").Number);
                Assert.Equal(3.0, res.Lua("return Sprite.AnimFrame(0)").Number);

                // After the spot anims are cleared, the next update must leave the 1 written here
                // in place.
                res.Lua("Map.ClearSpotAnims(0) Map.SetTile(0, 8, 8, 1)");
                engine.Update();
                Assert.Equal(1.0, res.Lua("return Map.GetTile(0, 8, 8)").Number);
                Assert.Equal(2, res.MapHandler.TileInfo(1).Anim.Frame);
            }
        }

        [Fact]
        public void FrameZeroHoldsTheFrameBeforeAndOneFrameNeverAdvances()
        {
            Engine engine;
            using (var res = Game.Start(out engine))
            {
                // 'once' ends in a 0 entry and 'still' has a single entry; both sprites are
                // enabled so their animations are updated, and four updates step each list more
                // times than it has entries.
                res.Lua("Anim.Create('once', { 5, 6, 0 }) Anim.Create('still', { 7 }) Sprite.Anim(1, 0, 'once') Sprite.Anim(2, 0, 'still') Sprite.Enable(1, true) Sprite.Enable(2, true)");
                for (int i = 0; i < 4; i++) engine.Update();
                Assert.Equal(5, res.Sprites.Items[1].anim.Frame);
                Assert.Equal(6, res.Sprites.Items[2].anim.Frame);
            }
        }

        [Fact]
        public void TileAnimWithTheSameIdDoesNotRestart()
        {
            Engine engine;
            using (var res = Game.Start(out engine))
            {
                // One update starts 'a' on tile 2 before the same id is applied again.
                res.Lua("Anim.Create('a', { 3, 4, 5 }) Anim.Create('b', { 6, 7 }) Map.Anim(2, 0, 'a')");
                engine.Update();
                // Applying 'a' again must leave the frame the first update reached, 3, rather than
                // starting the list over.
                res.Lua("Map.Anim(2, 0, 'a')");
                Assert.Equal(3, res.MapHandler.TileInfo(2).Anim.Frame);
                // A different id is expected to replace the animation, so the frame changes from
                // 3.
                res.Lua("Map.Anim(2, 0, 'b')");
                Assert.Equal(5, res.MapHandler.TileInfo(2).Anim.Frame);
            }
        }
    }
}
