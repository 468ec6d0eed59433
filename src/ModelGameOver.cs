/*
 * Handles input on the game-over screen. Once canEnd is true, pressing Start on the player's
 * gamepad switches the game state to INTRO, replaces SaveData's unlock list with an empty one and
 * sets all five Start release flags to false.
 */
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
    class ModelGameOver
    {
	    Game targetGame;
        GameState gs;

        public bool canEnd;
        public ModelGameOver(Game g, GameState state)
        {
            targetGame = g;
            gs = state;

            // canEnd starts false, so doControl ignores Start until other code sets it.
            canEnd = false;
        }

        public void doControl()
        {
            if (GamePad.GetState(gs.playerpad).Buttons.Start == ButtonState.Pressed && canEnd)
            {
                gs.setGameState(GameState.g_state.INTRO);
                SaveData.unlockList = new List<int>();
                gs.Button_Start_Released = gs.Button_Start1_Released = gs.Button_Start2_Released=gs.Button_Start3_Released=gs.Button_Start4_Released=false;
            }
        }
        public void Update(GameTime gameTime)
        {

        }
    }
}
