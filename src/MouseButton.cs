/*
 * Stores a button's id, screen position and up, over and down textures from its constructor,
 * beside a static buttonList shared by all instances. The checkButton, RenderButtons and
 * ClearButtons methods return at once without reading or changing any of that state.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;


namespace Invasion_Defender
{
    class MouseButton
    {
        private int x;
        private int y;

        private Texture2D upGfx;
        private Texture2D dnGfx;
        private Texture2D ovGfx;

        private string id;

        /// <summary>
        /// One list for the whole program; the constructor does not add the new button to it.
        /// </summary>
        public static List<MouseButton> buttonList = new List<MouseButton>();

        public MouseButton(string ID, int xpos, int ypos, Texture2D up, Texture2D over, Texture2D down)
        {
            id = ID;

            upGfx = up;
            dnGfx = down;
            ovGfx = over;

            x = xpos;
            y = ypos;
        }

        public void checkButton()
        {
            return;
        }

        public static void RenderButtons()
        {
            return;
        }

        public static void ClearButtons()
        {
            return;
        }
    }
}
