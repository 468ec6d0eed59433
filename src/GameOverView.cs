/*
 * Runs the end-of-game screen. Initialize captures the final score, wave and tower count into a
 * precomputed total and resets shared wave and particle state. Update grows an inset around the 3D
 * scene, fades in an overlay and lets button A jump straight to the result. Draw renders the
 * shrinking scene and a staged score tally driven by gameOverStage: stages 1–6 count up score,
 * level bonus and tower bonus with timed blips and save stats, 7–8 reveal unlocks, and 9 shows the
 * START prompt and sets canEnd. Initialize must run before the first Update or Draw, since it
 * creates the SpriteBatch.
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
    class GameOverView
    {
        #region vars

        private Game targetGame;
        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;
        private GameView gv;

        /// <summary>
        /// The 3D viewport is inset by 3× this value on the left and right and 2× on the top and
        /// bottom; it grows from 0 and is capped at 75.
        /// </summary>
        private float viewportSize;
        private float fadeAlpha;

        /// <summary>
        /// Seconds spent in the current stage, zeroed at most stage changes; gameOverStage steps
        /// from 0 up to 9 and never goes back.
        /// </summary>
        private float gameOverTimer;
        private int gameOverStage;

        /// <summary>
        /// Final score computed once in Initialize; the A-button skip jumps gameScore straight to
        /// it, while the staged tally adds the same 500-per-level and 100-per-tower bonuses one
        /// step at a time.
        /// </summary>
        private int scoreTotal;

        private int gameScore;
        private int gameLevel;

        private Random rnd;

        private RasterizerState viewportClear = new RasterizerState { ScissorTestEnable = true }; //clears the viewport only, as XNA 3.1 did

        #endregion

        #region init

        /// <summary>
        /// Only stores references; no graphics resources exist until Initialize runs.
        /// </summary>
        public GameOverView(Game g, GraphicsDeviceManager gdm, GameView v)
        {
            targetGame = g;
            graphics = gdm;
            gv = v;
        }

        public void Initialize(GameState gs)
        {
            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);

            viewportSize = 0;
            fadeAlpha = 0;

            gameOverTimer = 0;
            gameOverStage = 0;

            gameScore = gs.score;
            // The wave index is zero-based, so the level shown is one higher; it must be read
            // before currentWave is set to -1 below.
            gameLevel = EnemyWave.currentWave + 1;

            // Example: score 1200 at currentWave 4 gives gameLevel 5, so 1200 + 2500, plus 3
            // towers × 100, makes scoreTotal 4000.
            scoreTotal = gameScore + gameLevel * 500;
            scoreTotal += gs.towerData.Count * 100;

            rnd = new Random();

            // Clears the static wave queue and particle list so the next game starts with no
            // queued enemies or leftover particles.
            EnemyWave.currentWave = -1;
            EnemyWave.timeToNextWave = -1;
            EnemyWave.enemyQueue = new List<EnemyWave.type>();
            Particles.particles = new List<Particles>();
        }

        public void loadContent()
        {
        }

        public void Kill()
        {

        }

        #endregion

        #region update/draw

        public void Update(GameTime gameTime, GameState gs)
        {
            SaveData.CheckStats();

            //remove projectiles
            gs.projectileData = new List<Projectile>();

            // Fixed camera at (10,-5,25) looking at (10,10,0) for the end-screen scene.
            float turnX = 10;
            float turnY = 10;
            gv.render.positionCamera(turnX, -5, 25);
            gv.render.pointCamera(turnX, turnY, 0);

            gv.render.setLightDirection(new Vector3(0.7f, -1.0f, 0.7f));
			Vector3 cameraPos = new Vector3(turnX, turnY, 0);
			Vector3 cameraPos2 = new Vector3(turnX, -2, 20);
			// campos is (0,-12,20); crossing it with Forward (0,0,-1) gives (12,0,0), and crossing
			// campos with that gives (0,240,144), which normalizes to about (0,0.857,0.514), a
			// vector perpendicular to campos.
			Vector3 campos = cameraPos2 - cameraPos;

			Vector3 side = Vector3.Cross(campos, Vector3.Forward);
			side = Vector3.Cross(campos, side);
			side.Normalize();
			gv.render.cameraNormal = side;

            //animate shrinking GAME OVER screen
            viewportSize += ((float)gameTime.ElapsedGameTime.Ticks / 50000);
            // 1 second is 10,000,000 ticks, so the inset grows by 200 per second and reaches 75 in
            // about 0.375 s (about 23 frames at 60 fps).
            if (viewportSize > 75)
            {
                //limit max scrren size
                viewportSize = 75;

                //fade in GAME OVER
                fadeAlpha += gameTime.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond;
                // fadeAlpha rises by elapsed seconds, so the overlay reaches full opacity about
                // one second after the inset stops growing.
                if (fadeAlpha > 1)
                {
                    fadeAlpha = 1;

                    // Stage 0 ends only once both the inset and the fade are complete.
                    if (gameOverStage == 0)
                    {
                        gameOverStage = 1;
                        gameOverTimer = 0;
                    }
                }

                // The timer is also advanced in Draw during stages 2–7, so both methods add to it
                // each frame.
                if (gameOverStage > 0)
                {
                    gameOverTimer += gameTime.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond;
                }
            }

            // The skip requires the button to have been released since the last press and the
            // screen fully inset; stage < 7 keeps it from running after stage 6 has already saved
            // stats.
            if( (GamePad.GetState(gs.playerpad).Buttons.A == ButtonState.Pressed) && gs.Button_A_Released == true && gameOverStage < 7 && viewportSize >= 75)
            {
                gs.Button_A_Released = false;

                // Setting gameLevel to 0 and gameScore to the total makes Draw show the final
                // values at once.
                gameScore = scoreTotal;
                gameLevel = 0;

                fadeAlpha = 1;
                viewportSize = 75;

                // Bursts particles at every tower and empties the list so the Tower Bonus line
                // reads 0.
                if (gs.towerData.Count > 0)
                {

                    for (int i = 0; i < gs.towerData.Count; i++)
                    {
                        gameOverTimer = 0;
                        Particles.AddBurstType2(2, new Vector3(gs.towerData[i].posx, gs.towerData[i].posy, 0.5f), new Vector3(1, 1, 1), 25, 0.5f, 5, false);
                    }

                    gs.towerData = new List<Tower>();
                    gs.gv.render.sortTowerLists(ref gs.towerData);
                }

                //save game stuff
                if (!Guide.IsTrialMode)
                    SaveData.currentStats.lifetimeScore += gameScore;
                // Tutorial runs do not count toward games played and are not saved here.
                if (!gs.isTutorial)
                {
                    SaveData.currentStats.totalGamesPlayed += 1;
                    SaveData.CheckStats();
                    SaveData.SaveStats();
                }
                //exit to menus
                gameOverStage = 9;
            }
        }

        public void Draw(GameState gs, GameTime time)
        {
            gv.render.createShadowPlane(gv, null, gs.towerData);

	        // Frame time in seconds, used to advance the stage timers below.
	        float elapsed = time.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond;

            spriteBatch.Begin();

            spriteBatch.Draw(gv.gameOverImage, new Rectangle(GameView.SAFEX, GameView.SAFEY, GameView.SWIDTH, GameView.SHEIGHT), Color.White);

            string str = "GAME OVER";
            // Tutorial runs replace the heading: lives left means complete, none left means
            // failed.
            if ((gs.isTutorial) && (gs.lives > 0)) { str = "TUTORIAL COMPLETE"; }
            if ((gs.isTutorial) && (gs.lives <= 0)) { str = "TUTORIAL FAILED"; }
            Vector2 headingSize = gv.font_ingameBig.MeasureString(str);
            //   ###  GAME OVER  ###
            spriteBatch.DrawString(gv.font_ingameBig, str, new Vector2((GameView.SAFEX + GameView.SWIDTH / 2) - headingSize.X / 2 + 1, (GameView.SAFEY + 31)), Color.Black);
            // Drawn over a black copy offset by 1 pixel, giving a drop shadow.
            spriteBatch.DrawString(gv.font_ingameBig, str, new Vector2((GameView.SAFEX + GameView.SWIDTH / 2) - headingSize.X / 2, (GameView.SAFEY + 30)), Color.Yellow);

            spriteBatch.End();

            //viewport setup
            Viewport oldViewport = gv.graphics.GraphicsDevice.Viewport;
            Viewport viewPortUni = new Viewport();

            // At the cap of 75 the viewport starts 225 px right of and 150 px below the safe
            // area's corner and is 450 px narrower and 300 px shorter.
            viewPortUni.X = GameView.SAFEX + (int)((viewportSize) * 3);
            viewPortUni.Y = GameView.SAFEY + (int)((viewportSize) * 2);
            viewPortUni.Width = GameView.SWIDTH - (int)((viewportSize) * 6);
            viewPortUni.Height = GameView.SHEIGHT - (int)((viewportSize) * 4);
            graphics.GraphicsDevice.Viewport = viewPortUni;

            // The scissor-enabled state limits the clear to the viewport; the previous rasterizer
            // is restored right after so later drawing is not clipped.
            RasterizerState oldRasterizer = graphics.GraphicsDevice.RasterizerState;
            graphics.GraphicsDevice.RasterizerState = viewportClear;
            graphics.GraphicsDevice.Clear(Color.Black);
            graphics.GraphicsDevice.RasterizerState = oldRasterizer;
            graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;

            //_ SETUP 3D ENV
            gv.render.resetRotateScale();

            gv.render.setLightPosition(new Vector3(10, 10, 10));

            gv.render.enableGlowLighting(true);
            gv.render.setLightAmbient(new Color(new Vector4(.3f, .3f, .3f, 1)));

            gv.render.setLightDirection(new Vector3(0.7f, -1.0f, 0.7f));

            //terrain
            gv.render.DrawTerrainModel(0, ref gs, 9.5f,9.5f, 1f, false);

            //draw towers
            gv.render.DrawTowersStateBatched(ref gs.towerData, ref gv, ref gs);

            // Advances the wobble by elapsed seconds even though the game itself is over.
            gs.gv.game.radiusWobble += time.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond;
            Projectile.Draw();

            // Particles stop drawing once the final stage is reached.
            if (gameOverStage < 9) { Particles.Draw(); }

            //reset viewport
            graphics.GraphicsDevice.Viewport = oldViewport;
            
            // Restarts sprite drawing after the 3D pass so the overlay and text sit on top of the
            // scene.
            spriteBatch.Begin();

            //dimmed HUD
            spriteBatch.Draw(gv.alphaHUD, new Rectangle(GameView.SAFEX + (int)((viewportSize) * 3), GameView.SAFEY + (int)((viewportSize) * 2), GameView.SWIDTH - (int)((viewportSize) * 6), GameView.SHEIGHT - (int)((viewportSize) * 4)), new Color(1f, 1f, 1f, fadeAlpha));

            //end 3D

            //STAT BREAKDOWN>>

            //Game Score
            if (gameOverStage >= 1)
            {
                // Drawn on every frame from stage 1 on, 10 px below the inset's top edge.
                drawOutlineString(spriteBatch, "Game Score : " + gameScore, new Vector2(GameView.SAFEX + (int)((viewportSize) * 3) + 30, GameView.SAFEY + (int)((viewportSize) * 2) + 10), Color.White);
            }

            // Stage 1 lasts a single frame: it plays the first blip and moves on.
            if (gameOverStage == 1)
            {
                gameOverStage = 2;
                gameOverTimer = 0;
                Sound.Play("blip2", gs.soundVolume);
            }

            // Stages 2, 3 and 5 are one-second pauses between tally steps.
            if (gameOverStage == 2)
            {
                gameOverTimer += elapsed;
                if (gameOverTimer > 1f)
                {
                    gameOverTimer = 0;
                    gameOverStage = 3;
                }
            }

            if (gameOverStage == 3)
            {
                gameOverTimer += elapsed;

                if (gameOverTimer > 1f)
                {
                    gameOverTimer = 0;
                    gameOverStage = 4;
                }
            }

            // Every 0.1 s one level is converted into 500 points; for example, gameLevel 5 takes
            // five ticks, adds 2500, and ends at 0.
            if (gameOverStage == 4)
            {
                gameOverTimer += elapsed;

                if (gameOverTimer > 0.1f)
                {
                    gameOverTimer = 0;
                    gameLevel -= 1;
                    Sound.Play("blip2", gs.soundVolume);
                    gameScore += 500;
                    if (gameLevel <= 0)
                    {
                        gameOverStage = 5;
                    }
                }
            }

            if (gameOverStage == 5)
            {
                gameOverTimer += elapsed;

                if (gameOverTimer > 1f)
                {
                    gameOverTimer = 0;
                    gameOverStage = 6;
                }
            }

            if (gameOverStage == 6)
            {
                // Every 0.05 s the first tower bursts, is removed and is worth 100 points; the
                // tower lists are re-sorted after each removal.
                if (gs.towerData.Count > 0)
                {
                    gameOverTimer += elapsed;

                    if (gameOverTimer > 0.05f)
                    {
                        gameOverTimer = 0;

                        Particles.AddBurstType2(2, new Vector3(gs.towerData[0].posx, gs.towerData[0].posy, 0.5f), new Vector3(1, 1, 1), 25, 0.5f, 5, false);
                        gs.towerData.RemoveAt(0);
                        gs.gv.render.sortTowerLists(ref gs.towerData);
                        gameScore += 100;

                        Sound.Play("blip2", gs.soundVolume);
                    }
                }
                else
                {
                    //save new score
                    if (!Guide.IsTrialMode)
                    {
                        // gameScore now holds the full tallied total and is added to the lifetime
                        // score only outside trial mode.
                        SaveData.currentStats.lifetimeScore += gameScore;
                    }

                    if (!gs.isTutorial)
                    {
                        SaveData.currentStats.totalGamesPlayed += 1;
                        // Stats are saved on every non-tutorial game, but CheckStats is skipped in
                        // trial mode.
                        if (!Guide.IsTrialMode)
                        {
                            SaveData.CheckStats();
                        }
                        SaveData.SaveStats();
                    }

                    gameOverStage = 7;
                }
            }

            // After one second the screen moves on to the unlock display.
            if (gameOverStage == 7)
            {
                gameOverTimer += elapsed;

                if (gameOverTimer > 1f)
                {
                    gameOverTimer = 0;
                    gameOverStage = 8;
                }

                //should the next stage occur
                if (SaveData.unlockList.Count == 0)
                {
                    // With nothing unlocked, the unlock stage is skipped and the prompt shows at
                    // once.
                    gameOverStage = 9;
                }
            }

            if (gameOverStage >= 8)
            {
                // The unlock column starts two thirds of the way across the inset area, with names
                // every 30 px beneath its heading; it keeps drawing on every later frame because
                // stage 9 also satisfies >= 8.
                if (SaveData.unlockList.Count > 0)
                {
                    drawOutlineString(spriteBatch, "Unlocks", new Vector2(GameView.SAFEX + (int)((viewportSize) * 3) + (GameView.SWIDTH-(int)((viewportSize) * 6))/1.5f, GameView.SAFEY + (int)((viewportSize) * 2) + 10), Color.Yellow);
                    for (int i = 0; i < SaveData.unlockList.Count; i++)
                    {
                        drawSmallOutlineString(spriteBatch, SaveData.currentStats.unlocks[SaveData.unlockList[i]].name, new Vector2(GameView.SAFEX + (int)((viewportSize) * 3) + (GameView.SWIDTH - (int)((viewportSize) * 6))/1.5f, GameView.SAFEY + (int)((viewportSize) * 2) + 70 + (i * 30)), Color.Yellow);
                    }
                    gameOverStage = 9;
                }
            }

            //level bonus
            if (gameOverStage >= 3)
            {
                // Rows sit 10, 90, 170 and 300 px below the inset's top; this one shows gameLevel
                // counting down during stage 4.
                drawOutlineString(spriteBatch, "Level Bonus : " + gameLevel + "  x  500", new Vector2(GameView.SAFEX + (int)((viewportSize) * 3) + 30, GameView.SAFEY + (int)((viewportSize) * 2) + 90), Color.White);
            }

            //tower bonus
            if (gameOverStage >= 5)
            {
                // Shows the live tower count, which drops as stage 6 removes towers.
                drawOutlineString(spriteBatch, "Tower Bonus : " + gs.towerData.Count + "  x  100", new Vector2(GameView.SAFEX + (int)((viewportSize) * 3) + 30, GameView.SAFEY + (int)((viewportSize) * 2) + 170), Color.White);
            }

            //lifetime score
            if (gameOverStage >= 7)
            {
                drawOutlineString(spriteBatch, "Lifetime Score : " + SaveData.currentStats.lifetimeScore, new Vector2(GameView.SAFEX + (int)((viewportSize) * 3) + 30, GameView.SAFEY + (int)((viewportSize) * 2) + 300), Color.Green);
            }

            if (gameOverStage >= 9)
            {
                // The prompt is drawn at half the button texture's size, with a 1 px black shadow
                // under the text.
                spriteBatch.Draw(gv.control_Start, new Rectangle(GameView.SAFEX + GameView.SWIDTH - 245, GameView.SAFEY + GameView.SHEIGHT - 62, gv.control_Start.Width / 2, gv.control_Start.Height / 2), new Color(1f, 1f, 1f, 1f));
                spriteBatch.DrawString(gv.font_ingame1, "Press START", new Vector2(GameView.SAFEX + GameView.SWIDTH - 179, GameView.SAFEY + GameView.SHEIGHT - 56), Color.Black);
                spriteBatch.DrawString(gv.font_ingame1, "Press START", new Vector2(GameView.SAFEX + GameView.SWIDTH - 180, GameView.SAFEY + GameView.SHEIGHT - 57), Color.Tomato);

                // Allows the game-over state to end only once the full tally has been shown.
                gs.mGameOver.canEnd = true;
            }

            spriteBatch.End();

            // Medals and borders are drawn after the sprite batch ends, on top of everything else.
            GameState.savedata.DrawMedals(spriteBatch, time);
            gs.gv.drawBorders();
        }

        /// <summary>
        /// Draws the text four times in black at diagonal 1-pixel offsets, then in the given colour
        /// on top, giving an outline.
        /// </summary>
        private void drawOutlineString(SpriteBatch sb, string str, Vector2 pos, Color c)
        {
            sb.DrawString(gv.font_ingameBig, str, pos + new Vector2(1, 1), Color.Black);
            sb.DrawString(gv.font_ingameBig, str, pos + new Vector2(-1, 1), Color.Black);
            sb.DrawString(gv.font_ingameBig, str, pos + new Vector2(1, -1), Color.Black);
            sb.DrawString(gv.font_ingameBig, str, pos + new Vector2(-1, -1), Color.Black);
            sb.DrawString(gv.font_ingameBig, str, pos, c);
        }

        /// <summary>
        /// Same outline technique as drawOutlineString, using the smaller in-game font.
        /// </summary>
        private void drawSmallOutlineString(SpriteBatch sb, string str, Vector2 pos, Color c)
        {
            sb.DrawString(gv.font_ingame1, str, pos + new Vector2(1, 1), Color.Black);
            sb.DrawString(gv.font_ingame1, str, pos + new Vector2(-1, 1), Color.Black);
            sb.DrawString(gv.font_ingame1, str, pos + new Vector2(1, -1), Color.Black);
            sb.DrawString(gv.font_ingame1, str, pos + new Vector2(-1, -1), Color.Black);
            sb.DrawString(gv.font_ingame1, str, pos, c);
        }
        #endregion
    }
}
