/*
 * Each test boots the game through Game.Start, or for the settings reads IniFile directly, then
 * checks the Misc, Audio and Debug Lua functions through Resources fields, SDL_mixer's channel
 * state, the captured console log and the open WinForms windows. Files the game reads, the test
 * WAV and config.ini, are written into the working directory first.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace MrRobot.Tests
{
    /// Background, sound, the debug log and the settings.
    public class MiscTests
    {
        [Fact]
        public void BackgroundIsLoadedShownAndCleared()
        {
            Engine engine;
            using (var res = Game.Start(out engine))
            {
                // Loading a background sets its texture but leaves it hidden until ShowBackground.
                res.Lua("Misc.LoadBackground('sprites.png')");
                Assert.NotEqual(IntPtr.Zero, res.BackgroundTexture);
                Assert.False(res.BackgroundVisible);
                res.Lua("Misc.ShowBackground(true)");
                Assert.True(res.BackgroundVisible);
                res.Lua("Misc.ClearBackground()");
                Assert.Equal(IntPtr.Zero, res.BackgroundTexture);
                Assert.False(res.BackgroundVisible);
            }
        }

        /// <summary>
        /// Mix_Playing is imported here because the binding does not declare it; with -1 it counts
        /// all playing channels.
        /// </summary>
        [DllImport("libSDL2_mixer-2.0.so.0")]
        static extern int Mix_Playing(int channel);

        [Fact]
        public void SoundsLoadFromTheSfxFolderAndPlay()
        {
            Directory.CreateDirectory("Game/sfx");
            using (var wav = new BinaryWriter(File.Create("Game/sfx/beep.wav")))
            {
                // One second of silence, 16-bit mono at 44100 Hz.
                wav.Write(Encoding.ASCII.GetBytes("RIFF"));
                // The RIFF size counts what follows its own field: 36 bytes of "WAVE", the fmt
                // chunk and the data header, plus the 88200 data bytes.
                wav.Write(36 + 88200);
                wav.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                // The fmt body as four-byte little-endian values: chunk size 16; format 1 (PCM)
                // with 1 channel; 44100 samples a second; 88200 bytes a second (44100 * 2); block
                // align 2 with 16 bits a sample.
                foreach (int field in new[] { 16, 0x10001, 44100, 88200, 0x100002 }) wav.Write(field);
                wav.Write(Encoding.ASCII.GetBytes("data"));
                wav.Write(88200);
                wav.Write(new byte[88200]);
            }
            Engine engine;
            using (var res = Game.Start(out engine))
            {
                var log = Game.CaptureLog();
                // Play uses channel 1 and PlayTimed channel 2, with a 500 ms limit; both must be
                // playing right after the call.
                res.Lua("Audio.Load('beep', 'beep.wav') Audio.Play('beep', 1) Audio.PlayTimed('beep', 2, 500)");
                Assert.Equal(1, Mix_Playing(1));
                Assert.Equal(1, Mix_Playing(2));
                res.Lua("Audio.Stop(-1) Audio.Load('tune', 'tune.ogg') Audio.PlayMusic('tune', 1) Audio.MusicVolume(64) Audio.FadeMusic(10) Audio.StopMusic('tune')");
                // Stop(-1) is expected to halt every channel, so no channel is playing.
                Assert.Equal(0, Mix_Playing(-1));
                Assert.DoesNotContain("no sound loaded", log.ToString());
                Assert.DoesNotContain("not found", log.ToString());

                // Once 'beep' is unloaded, playing it must log an error, as must playing music
                // under a name that was never loaded.
                res.Lua("Audio.Unload('beep') Audio.Play('beep', 0) Audio.PlayMusic('other', 1)");
                Assert.Contains("Play beep: no sound loaded", log.ToString());
                Assert.Contains("PlayMusic other: not found", log.ToString());
            }
        }

        [Fact]
        public void DebugLogWindowShowsTheLinesLogged()
        {
            Engine engine;
            using (var res = Game.Start(out engine))
            {
                // Debug.info fills {0} as string.Format does, and Panic is expected to log its
                // text with a PANIC prefix; enabling is expected to show a LoggerForm.
                res.Lua("Debug.Enable(true) Debug.Clear() Debug.info('score {0}', 10) Debug.Panic('low fuel')");
                var form = Application.OpenForms.OfType<LoggerForm>().Single(f => f.Visible);
                // Cast is lazy, so each later read of lines enumerates the list box again and sees
                // its current items.
                var lines = ((ListBox) form.Controls[0]).Items.Cast<string>();
                Assert.Equal(new[] { "score 10", "PANIC: low fuel" }, lines);

                res.Lua("Debug.Clear() Debug.Enable(false)");
                Assert.Empty(lines);
                Assert.False(form.Visible);
            }
        }

        [Fact]
        public void SettingsReadFromConfigIni()
        {
            // The ";" line is skipped; "video" and "widthscale" match "Video" and "WidthScale"
            // whatever the case; "tall" is not a number; Level is set twice under Game and never
            // under Video.
            File.WriteAllText("config.ini", "; settings\n[video]\nwidthscale = 2\nHeightScale=tall\n\n[Game]\nLevel=3\nLevel=4\n");
            var ini = new IniFile("config.ini");
            Assert.Equal("2", ini.Read("WidthScale", "Video"));
            Assert.Equal(2, ini.ReadInt(3, "WidthScale", "Video"));
            // "tall" fails int.TryParse, so ReadInt returns the default 3.
            Assert.Equal(3, ini.ReadInt(3, "HeightScale", "Video"));
            // No Level exists under Video, so the default comes back even though Game has one.
            Assert.Equal(3, ini.ReadInt(3, "Level", "Video"));
            Assert.False(ini.KeyExists("Level", "Video"));
            Assert.Equal("", ini.Read("Level", "Video"));
            Assert.False(new IniFile("missing.ini").KeyExists("Level", "Game"));

            Engine engine;
            using (var res = Game.Start(out engine))
            {
                // The game is expected to read the same config.ini and give the first Level, 3,
                // not the later 4.
                Assert.Equal("3", res.Lua("return Debug.ConfigValue('Level')").String);
            }
        }
    }
}
