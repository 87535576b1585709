/*
 * Lets scripts load, free and toggle the single background texture held in Resources.
 */
using SDL2;
using System;

namespace MrRobot
{
    /// <summary>
    /// Exposes the lua engine to the graphics system
    /// </summary>
    public class LuaGraphicsInterface
    {
        private Resources res;

        public LuaGraphicsInterface(ref Resources res)
        {
            this.res = res;
        }

        public void LoadBackground(string FileName)
        {
            // Loading hides the background until ShowBackground(true) is called; call
            // ClearBackground first to release the old texture.
            res.BackgroundVisible = false;
            res.BackgroundTexture = res.LoadTexture(FileName);
        }
        public void ClearBackground()
        {
            // This guard makes a second clear do nothing.
            if (res.BackgroundTexture != IntPtr.Zero)
            {
                res.FreeTexture(res.BackgroundTexture);
                res.BackgroundTexture = IntPtr.Zero;
                res.BackgroundVisible = false;
            }
        }
        public void ShowBackground(bool OnOff) { res.BackgroundVisible = OnOff;}    
    }
}
