using System;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Loaders;
using SDL2;
using System.IO;

namespace MrRobot
{
    public class LuaAudioInterface
    {
        private Resources res;

        // Audio items
        private System.Collections.Generic.Dictionary<string, IntPtr> SFXList
            = new System.Collections.Generic.Dictionary<string, IntPtr>();
        private System.Collections.Generic.Dictionary<string, IntPtr> MusicList
            = new System.Collections.Generic.Dictionary<string, IntPtr>();

        public LuaAudioInterface(ref Resources res)
        {
            this.res = res;
        }

        public void Dispose()
        {
            // free mix chunks
            foreach (var entry in SFXList)
            {
                SDL_mixer.Mix_FreeChunk(entry.Value);
            }
            foreach (var entry in MusicList)
            {
                SDL_mixer.Mix_FreeMusic(entry.Value);
            }
        }

        public void Load(string ID, string FileName)
        {
            // Load a sound file and assign a label (ID) to it, or replace an ID
            // If it's .ogg then it's a music track, otherwise treat it as a sound effect
            //
            Unload(ID);
            Console.WriteLine("Loading sound: {0}", FileName);
            
            // Case-sensitive match, so ".OGG" loads as a sound effect.
            if (Path.GetExtension(FileName) == ".ogg")
            {
                // A failed load still stores the returned handle under ID.
                var sound = SDL_mixer.Mix_LoadMUS(Path.Combine(res.AudioPath, FileName));
                MusicList.Add(ID, sound);
            }
            else
            {
                var sound = SDL_mixer.Mix_LoadWAV(Path.Combine(res.AudioPath, FileName));
                SFXList.Add(ID, sound);
                // Every effect is set to volume 64 of SDL_mixer's 0 to 128 range.
                SDL_mixer.Mix_VolumeChunk(sound, 64);
            }
        }
        
        public void Unload(string ID)
        {
            if (MusicList.ContainsKey(ID))
            {
                SDL_mixer.Mix_FreeMusic(MusicList[ID]);
                MusicList.Remove(ID);
            }
            if (SFXList.ContainsKey(ID))
            {
                SDL_mixer.Mix_FreeChunk(SFXList[ID]);
                SFXList.Remove(ID);
            }
        }
        
        public void PlayMusic(string ID, int Loops)
        {
            // Play a music track - only allows one to play at a time.
            if (!MusicList.ContainsKey(ID))
            {
                res.DebugInterface.info("PlayMusic {0}: not found", ID);
                return;
            }

            // Starting new music replaces whatever is playing; Loops -1 repeats forever in
            // SDL_mixer.
            SDL_mixer.Mix_PlayMusic(MusicList[ID], Loops);
        }

        public void FadeMusic(int Ms)
        {
            // Fade the music out over X amount of milliseconds
            SDL_mixer.Mix_FadeOutMusic( Ms );
        }
        
        public void MusicVolume(int Volume)
        {
            SDL_mixer.Mix_VolumeMusic(Volume);
        }

        /// <summary>
        /// ID is ignored; any playing music is halted.
        /// </summary>
        public void StopMusic(string ID)
        {
            SDL_mixer.Mix_HaltMusic();
        }

        public void Play(string ID, int Channel)
        {
            // Play a sound effect on a particular channel
            if (!SFXList.ContainsKey(ID))
            {
                res.DebugInterface.info("Play {0}: no sound loaded", ID);
                return;
            }
            // Channel -1 lets SDL_mixer pick a free channel; the sound plays once.
            SDL_mixer.Mix_PlayChannel(Channel, SFXList[ID], 0);
        }

        public void PlayTimed(string ID, int Channel, int Millis)
        {
            // Play a sound effect on a particular channel
            if (!SFXList.ContainsKey(ID))
            {
                res.DebugInterface.info("PlayTimed {0}: no sound loaded", ID);
                return;
            }
            // Stops after Millis milliseconds even mid-sound; -1 means no limit.
            SDL_mixer.Mix_PlayChannelTimed(Channel, SFXList[ID], 0, Millis);
        }

        public void Stop(int Channel)
        {
            SDL_mixer.Mix_HaltChannel(Channel);
        }
    }
}
