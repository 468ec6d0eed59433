/*
 * Plays short effects by name from a static registry. Callers add named SoundEffect entries to fx,
 * then Play searches the list and fires every match at the given volume.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Invasion_Defender
{
    //class for playing simple sound fx in game
    class Sound
    {

        /// <summary>
        /// Pairs a loaded SoundEffect with the name Play searches for and a numeric id.
        /// </summary>
        public struct effect
        {
            //sound effect
            public SoundEffect snd;
            //sound effect name
            public string name;

            public int id;

            public effect(string n, SoundEffect s, int i)
            {
                name = n;
                snd = s;
                id = i;
            }


        }

        
        /// <summary>
        /// Scans the whole list without stopping at the first match, so duplicate names each play.
        /// </summary>
        static public void Play(String name, float vol)
        {
            //try-catch to make sure not to crash
            for (int i = 0; i < fx.Count; i++)
            {
                if (fx[i].name == name)
                {
                    try
                    {
                        // Pitch and pan are fixed at 0, so only the volume changes between calls.
                        fx[i].snd.Play(vol, 0, 0);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Shared by all callers; while it is empty, Play does nothing.
        /// </summary>
        public static List<effect> fx = new List<effect>();





    }
}
