/*
 * Hosts the XNA game loop and hands each stage to a GameView and a GameState. The view is built
 * first because the state's constructor takes it. The state is linked back into the view only
 * after both are initialized. Each frame updates the state, then the view, and draws through the
 * view. A static flag records when all movement and action keys are up, so keyboard menu input
 * elsewhere is acted on once per press.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Invasion_Defender
{
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        SpriteBatch spriteBatch;

        GameState gs;

        GameView gv;



        /// <summary>
        /// Menu code sets this false when it accepts a key press; Update sets it true again only
        /// once none of the nine listed keys is held.
        /// </summary>
        public static bool AllKeysUp = true;

        public Game1()
        {
            Components.Add(new GamerServicesComponent(this));

            Content.RootDirectory = "Content";

            gv = new GameView(this);
            gs = new GameState(this, gv);

        }


        protected override void Initialize()
        {

            gv.Initialize();
            gs.Initialize();
            gv.gs = gs;
            base.Initialize();
        }



        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);


            gv.loadContent();

            // The first state is entered only after the view has loaded its content.
            gs.setGameState(GameState.g_state.PRELOADER);


        }


        protected override void UnloadContent()
        {
            Enemy.StopAstarThread();
            Tower.StopTowerThread();
        }


        protected override void Update(GameTime gameTime)
        {


            // Enter is not in this list, so holding Enter does not stop the flag being reset;
            // repeats of Enter are guarded by a separate released flag in the state.
            if (!Keyboard.GetState().IsKeyDown(Keys.Space) && !Keyboard.GetState().IsKeyDown(Keys.Up)
                && !Keyboard.GetState().IsKeyDown(Keys.Down) && !Keyboard.GetState().IsKeyDown(Keys.Left)
                && !Keyboard.GetState().IsKeyDown(Keys.Right) && !Keyboard.GetState().IsKeyDown(Keys.A)
                && !Keyboard.GetState().IsKeyDown(Keys.S) && !Keyboard.GetState().IsKeyDown(Keys.D)
                && !Keyboard.GetState().IsKeyDown(Keys.W))
            {
                if (Game1.AllKeysUp == false)
                {
                    Game1.AllKeysUp = true;
                }

            }

            gs.Update(gameTime);
            gv.Update(gameTime, gs);

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);

            gv.Draw(gameTime, ref gs);


            base.Draw(gameTime);
        }
    }
}
