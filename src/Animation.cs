/*
 * Animation steps a position through a shared KeyFrames array, moving one entry each time the
 * count of 1/60 ticks passes Speed. Animations keeps KeyFrames by name, so several animations can
 * share one array.
 */
using System;
using SDL2;

namespace MrRobot
{
    public class Animation
    {
        public KeyFrames Frames = null;    // Animation frames, = null then no animation
        private int Pos = 0;            // Current frame position
        public float Speed = 1;
        private float Count = 0;
        
        public void Reset()
        {
            Pos = 0;
            Count = 0;
        }

        public int Frame
        {
            get { return Frames.Frames[Pos]; }
        }

        /// <summary>
        /// Returns 0 when there are no frames. A -1 entry holds the frame before it: with {5,6,-1},
        /// the position reaches index 2, steps back to 1, and keeps returning 6.
        /// </summary>
        public int Update()
        {
            if (Frames == null) return 0;
            
            Count += 1f / 60f;
            if (Count > Speed)
            {
                Count = 0;
                if (Frames.Frames.Length > 1)
                {
                    if (++Pos >= Frames.Frames.Length) Pos = 0;
                }
            }

            // If frame == -1 then back up one place ready for next frame
            // allowing a single frame to be what is returned before updating
            //
            if (Frame < 0 && Pos > 0) Pos--;

            return Frame;
        }
        
    }

    public class Animations
    {
        public System.Collections.Generic.Dictionary<string, KeyFrames> Items =
            new System.Collections.Generic.Dictionary<string, KeyFrames>();
        
        /// <summary>
        /// A null result for an unknown Id means no animation.
        /// </summary>
        public KeyFrames Get(string Id)
        {
            if (!Items.ContainsKey(Id)) return null;
            else
                return Items[Id];
        }

        public KeyFrames Create(string Id, System.Collections.Generic.List<int> Frames)
        {
            var data = new KeyFrames();
            data.Frames = new int[Frames.Count];
            Frames.CopyTo(data.Frames);
            // Replacing an Id does not change animations that already hold the old KeyFrames.
            Items[Id] = data;
            return data;
        }        
    }
}
