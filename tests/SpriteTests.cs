/*
 * Tests drive the sprite API through Lua strings with `res.Lua` and `res.Num`, then read results
 * back from Lua or from `res.Sprites.Items`. Each test starts its own game, and `engine.Update()`
 * advances one frame between script calls.
 */
using System.Linq;
using Xunit;

namespace MrRobot.Tests
{
    /// Sprite.* from Lua; the boot script put sprite 0 at 32,112 over level.tmx.
    public class SpriteTests
    {
        [Fact]
        public void SpritesMoveAndAreDrawnAheadByTheFrameFraction()
        {
            Engine engine;
            using (var res = Game.Start(out engine))
            {
                res.Lua("Sprite.Enable(1, true) Sprite.Move(1, 10, 20) Sprite.VelX(1, 2) Sprite.VelY(1, -1) Sprite.RenderOffset(3, 4)");
                engine.Update();
                Assert.Equal(12, res.Num("Sprite.GetX(1)"));
                Assert.Equal(19, res.Num("Sprite.GetY(1)"));
                // Half a frame ahead: x is 12 plus half of velocity 2, plus render offset 3,
                // giving 16.
                res.Sprites.RenderPred(0.5);
                Assert.Equal(16, res.Sprites.Items[1].dstRect.x);
                Assert.Equal(22, res.Sprites.Items[1].dstRect.y);

                res.Lua("Sprite.Offset(1, 5, 6) Sprite.Clone(2, 1) Sprite.ClampX(1, 8) Sprite.ClampY(1, 16) Sprite.Size(1, 16, 24) Sprite.FlipX(1, true)");
                // The clone copies sprite 1's offset position (12+5, 19+6), giving 17,25. Clamping
                // then moves sprite 1 to 16,16.
                Assert.Equal(new double[] { 17, 25, 16, 16, 2, 2 },
                    new[] { res.Num("Sprite.GetX(2)"), res.Num("Sprite.GetY(2)"), res.Num("Sprite.GetX(1)"), res.Num("Sprite.GetY(1)"), res.Num("Sprite.TileX(1)"), res.Num("Sprite.TileY(1)") });
                Assert.Equal(16, res.Sprites.Items[1].srcRect.w);
                Assert.Equal(24, res.Sprites.Items[1].dstRect.h);
                Assert.True(res.Sprites.Items[1].FlipX);

                // With no argument, `Disable` halts movement for all sprites, so velocity 2 leaves
                // x at 16.
                res.Lua("Sprite.Disable()");
                engine.Update();
                Assert.Equal(16, res.Num("Sprite.GetX(1)"));
                // Global movement is back on, but sprite 1 alone is off, so x still stays at 16.
                res.Lua("Sprite.Enable() Sprite.Enable(1, false)");
                engine.Update();
                Assert.Equal(16, res.Num("Sprite.GetX(1)"));
            }
        }

        [Fact]
        public void HotspotsTestTheMapAndCollide()
        {
            Engine engine;
            using (var res = Game.Start(out engine))
            {
                res.Lua("Sprite.Move(0, 48, 96) Sprite.Hotspot(0, 'feet', 8, 24, 16, 8) hit = Sprite.Test(0, 0, 'feet')");
                Assert.Equal(new object[] { 64.0, 120.0, 2.0, 1.0, true, 608.0 }, new[] { "X", "Y", "Tile", "Type", "Solid", "Offset" }
                    .Select(key => res.Lua("return hit." + key).ToObject()));
                // The hotspot origin is the sprite position plus the hotspot offset: 48+8 and
                // 96+24.
                Assert.Equal(new double[] { 56, 120, 607 }, new[] { res.Num("Sprite.HotX(0, 'feet')"), res.Num("Sprite.HotY(0, 'feet')"), res.Num("Sprite.HotOffset(0, 'feet', 0)") });

                res.Lua("Sprite.Move(0, 64, 40) clear = Sprite.Test(0, 0, 'feet')");
                // Over an empty tile the test result has zero tile and position, and `Solid` is
                // nil.
                Assert.Equal(new object[] { 0.0, 0.0, null }, new[] { "Tile", "X", "Solid" }.Select(key => res.Lua("return clear." + key).ToObject()));

                res.Lua("Sprite.Hotspot(0, 'body', 0, 0, 16, 16) Sprite.Hotspot(1, 'body', 0, 0, 16, 16)");
                // The body boxes are 16×16 and sprite 0 is at 64,40. An x of 90 passes 80 and a y
                // of 60 passes 56, so those cases miss.
                Assert.True(Collide(res, 70, 50));
                Assert.False(Collide(res, 90, 50));
                Assert.False(Collide(res, 70, 60));
            }
        }

        /// <summary>
        /// Moves sprite 1 before each check, so the calls keep changing its position.
        /// </summary>
        static bool Collide(Resources res, int x, int y)
        {
            return res.Lua(string.Format("Sprite.Move(1, {0}, {1}) return Sprite.Collision(0, 'body', 1, 'body')", x, y)).Boolean;
        }
    }
}
