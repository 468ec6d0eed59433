/*
 * Runs the in-game screen once per frame. Update eases the camera toward the cursor and toward the
 * game state's pitch and rotation, ages the rising text, updates the HUD and handles the
 * video-build camera modes. Draw renders the scene only when the game is not paused: a water
 * reflection pass, terrain, projectiles, build tint, towers, range circle, decals, enemies,
 * cursor, particles, superweapon and rising text. When paused it draws the options screen instead,
 * and it draws the HUD, tutorial, medals and borders in both cases. Initialize must run before
 * Update or Draw, because it creates the SpriteBatch and the rising-text list they use.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;

namespace Invasion_Defender
{
    class IngameView
    {
        /// <summary>
        /// These are static, so each new IngameView replaces them for every instance.
        /// </summary>
        public static GraphicsDeviceManager graphics;
        public static GameView gv;

        /// <summary>
        /// camx and camy are the smoothed look-at point; targetcamx and targetcamy are reset to the
        /// cursor each Update.
        /// </summary>
        public float camx, camy, targetcamx, targetcamy;
        public List<RiseText> rText;

        /// <summary>
        /// Fifty rows of four random values, filled in the constructor.
        /// </summary>
        public float[,] cloudPos;

        SpriteBatch spriteBatch;
        Game targetGame;

        /// <summary>
        /// Draw runs the reflection pass only when the counter is zero, and then sets the counter
        /// to the delay.
        /// </summary>
        public int waterUpdateDelay;
        public int waterUpdateCounter;

        //video build camera mode, cycles 0-2
        public static int videoBuildCameraMode;
        /// <summary>
        /// Edge detection for the Back button, so that holding it advances the video camera mode
        /// only once.
        /// </summary>
        public bool backReleased;

        /// <summary>
        /// Grows with elapsed time and is fed through a sine, so the tower range circle pulses.
        /// </summary>
        public float radiusWobble;

        public IngameView( Game g, GraphicsDeviceManager gdm, GameView v)
        {
            targetGame = g;
            graphics = gdm;
            gv = v;

            // Seeding from the current millisecond allows only 1000 distinct cloud layouts.
            Random r = new Random(DateTime.Now.Millisecond);
            cloudPos = new float[50,4];
            for (int i = 0; i < 50; i++)
            {
                // The four values fall in these ranges: x in [-20, 60), y in [-10, 20), then [0,
                // 4) and [10, 20).
                cloudPos[i, 0] = (float)r.NextDouble() * 80.0f - 20.0f;
                cloudPos[i, 1] = (float)r.NextDouble() * 30.0f - 10.0f;
                cloudPos[i, 2] = (float)r.NextDouble()*4;
                cloudPos[i, 3] = (float)r.NextDouble() * 10 +10;
            }

            waterUpdateCounter = 0;
            waterUpdateDelay = 1;

            backReleased = true;
            videoBuildCameraMode = 0;
        }

        public void Initialize()
        {
            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
            targetcamx = targetcamy = camx = camy = 0.0f;
            rText = new List<RiseText>();

            radiusWobble = 0;

            // A normal of (0,0,1) with D of -0.5 gives the plane z = 0.5.
            gv.render.shadowPlane = new Microsoft.Xna.Framework.Plane(new Vector4(0f,0f,1f,-0.5f));
        }

        public void loadContent()
        {
        }

        public void Kill()
        {
            MediaPlayer.Stop();
        }

        /// <summary>
        /// camAngles is the camera's offset from the look-at point; cameraPoint, cameraDirection
        /// and newNormal are rebuilt each Update.
        /// </summary>
        public Vector3 camAngles;
        Vector3 cameraPoint;
        Vector3 cameraDirection;
        Vector3 newNormal;

        public float Pitch;

        /// <summary>
        /// Scratch reference that Draw reuses while it scans towers for the one under the cursor.
        /// </summary>
        Tower tower;

        public void Update(GameTime gameTime, ref GameState gs)
        {
            // While the Guide is open nothing is updated, not even the HUD.
            if (Guide.IsVisible)           // dont update during loading container!
                return;

            // When paused only the HUD updates, so the camera and rising text freeze.
            if (gs.gamePaused)
            {
                gv.hud.Update(gameTime);
                return;
            }

            ////////////////////////////
            /// Camera Stuff
            ////////////////////////////

            Pitch += (gs.cameraPitch - Pitch) * (gameTime.ElapsedGameTime.Ticks / 5000000f);

            // Pitch has just moved toward gs.cameraPitch by elapsed seconds times 2, which is
            // about 3% of the gap per frame at 60 fps. Adding 180 degrees puts the camera opposite
            // the rotate angle, and the height equals the horizontal distance. For example, with a
            // rotate of 0 and a Pitch of 12, sin(180) is 0 and cos(180) is -1, which gives (0,
            // -12, 12).
            camAngles = new Vector3(
                (float)Math.Sin(MathHelper.ToRadians(gs.cameraRotate+180)) * Pitch,
                (float)Math.Cos(MathHelper.ToRadians(gs.cameraRotate+180)) * Pitch,
                Pitch);

            cameraPoint = new Vector3(0f,0f,0f);
            cameraDirection = camAngles - cameraPoint;
            // The cross product with Vector3.Forward gives a horizontal vector across the view.
            // Crossing again gives a unit vector perpendicular to both the view and that vector.
            newNormal = Vector3.Cross(cameraDirection, Vector3.Forward);
            gv.render.hNormal = newNormal;


            newNormal = Vector3.Cross(cameraDirection, newNormal);
            newNormal.Normalize();
            gv.render.cameraNormal = newNormal;

            targetcamx = gs.cursorX;
            targetcamy = gs.cursorY;

            // This is an exponential follow at a rate of 4 per second: at 60 fps the camera closes
            // about 6.7% of the remaining gap each frame.
            camx += ((targetcamx - camx) * 4) * (gameTime.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond);
            camy += ((targetcamy - camy) * 4) * (gameTime.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond);

            // The camera height is Z²/10, so a Pitch of 12 puts it at 14.4. The top-down video
            // mode adds 4 to that. The shake, divided by 20, goes into both the position and the
            // target, so the view shifts without tilting.
            if (GameState.videoBuild && videoBuildCameraMode == 1) // video mode = top down :/
                gv.render.positionCamera(camx + camAngles.X + HudView.shakeX / 20, camy + camAngles.Y + HudView.shakeY / 20, camAngles.Z * camAngles.Z / 10 + 4);
            else
                gv.render.positionCamera(camx + camAngles.X + HudView.shakeX / 20, camy + camAngles.Y + HudView.shakeY / 20, (camAngles.Z * camAngles.Z / 10));
            gv.render.pointCamera(cameraPoint.X + camx + HudView.shakeX / 20, cameraPoint.Y + camy + HudView.shakeY / 20, cameraPoint.Z);

            ////////

            for (int i = 0; i < rText.Count; i++)
            {
                // RemoveAt(i--) steps back one place so that the item moved into slot i is not
                // skipped. Update returning true means the text is finished.
                if (rText[i].Update(gameTime))
                    rText.RemoveAt(i--);
            }

            gv.hud.Update(gameTime);

            // At 2,000,000 ticks per radian this advances 5 radians per second.
            radiusWobble += gameTime.ElapsedGameTime.Ticks / 2000000f;

            //VIDEOBUILD CAMERA STUFF
            if (GameState.videoBuild) // video build :/
            {
                GamePadState gamePadState = GamePad.GetState(PlayerIndex.One);
                GamePadButtons buttons;
                buttons = gamePadState.Buttons;

                //check for back release
                if (buttons.Back == ButtonState.Released)
                    backReleased = true;

                // Each fresh press advances the mode and resets rotation to 0 and pitch to 12. The
                // wrap at 3 cycles the mode through 0, 1 and 2.
                if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed && backReleased)
                {
                    backReleased = false;
                    videoBuildCameraMode++;
                  
                    gs.cameraRotate = 0;
                    gs.cameraPitch = 12;


                    if (videoBuildCameraMode == 3)
                        videoBuildCameraMode = 0;
                }

                //tower focused camera
                if (videoBuildCameraMode == 1)
                {
                    // Tower-focused mode turns the camera to follow the facing of the tower under
                    // the cursor. 57.29578 converts radians to degrees, so an angle of 0 gives a
                    // rotation of 270.
                    Tower t = gs.mGame.whatTowerIsHere(gs.cursorX,gs.cursorY);

                    if (t != null)
                    {
                        gs.cameraRotate = (360f-(t.currentAngle) * 57.29578f - 90f);
                        gs.cameraPitch = 4;
                    }
                }
            }
        }

        public void Draw(ref GameState gs, GameTime time)
        {
            graphics.GraphicsDevice.Clear(Color.Black);

            ///////////////////
            //GAME STUFF
            ///////////////////

            if (!gs.gamePaused)
            {
                ////VARIOUS RENDER STATES
                graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
                // The depth, blend and clip states are set again each frame, because the HUD and
                // other passes may have changed them.
                graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
                gv.render.resetRotateScale();

                gv.render.enableGlowLighting(true);
                graphics.GraphicsDevice.ClipPlanes[0].IsEnabled = false;
                graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                graphics.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

                //LIGHTING AND REFLECTION
                gv.render.setLightAmbient(new Color(new Vector4(0.35f, 0.35f, 0.35f, 1f)));

                gv.render.setLightDirection(new Vector3(0.7f, -1.0f, 0.7f));

                gv.render.reflectionMap = gv.skyTexture;

                //WATER REFLECTION STUFF!
                if (waterUpdateCounter == 0)
                {
                    // The reflection pass clips against a plane with normal Backward and D of 64.
                    // It draws the sky full-screen into the reflection target, then the terrain
                    // with its reflection flag set. After that it restores the back buffer and
                    // turns the clip plane off.
                    Plane reflectionPlane = new Plane(Vector3.Backward, 64);

                    graphics.GraphicsDevice.ClipPlanes[0].Plane = reflectionPlane;
                    graphics.GraphicsDevice.ClipPlanes[0].IsEnabled = (true);

                    graphics.GraphicsDevice.SetRenderTarget(0, gv.render.reflectionRenderTarget);

                    graphics.GraphicsDevice.Clear(Color.Black);

                    // A SpriteBatch is created and disposed on each reflection pass, separate from
                    // the one made in Initialize.
                    SpriteBatch skySpriteBatch = new SpriteBatch(graphics.GraphicsDevice);
                    skySpriteBatch.Begin();
                    skySpriteBatch.Draw(gv.skyTexture, new Rectangle(0, 0, graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight), Color.White);
                    skySpriteBatch.End();
                    skySpriteBatch.Dispose();

                    graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
                    graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;

                    gv.render.DrawTerrainModel(0, ref gs, 9.5f, 9.5f, 1f, true);


                    graphics.GraphicsDevice.SetRenderTarget(0, (RenderTarget2D)null);
                    gv.render.reflectionMap = gv.skyTexture;
                    graphics.GraphicsDevice.ClipPlanes[0].IsEnabled = (false);
                    waterUpdateCounter = waterUpdateDelay;
                }

                // Clears again, because switching back from the render target leaves the back
                // buffer contents undefined.
                graphics.GraphicsDevice.Clear(Color.Black);

                //DRAW MAP
                gv.render.createShadowPlane(gv, gs.enemyData, gs.towerData);

                gv.render.DrawTerrainModel(0, ref gs, 9.5f, 9.5f, 1f, false);

                //draw projectiles
                Projectile.Draw();

                gv.render.setScale(1f, 1f, 1f);
                gv.render.setRotation(0f, 0f, 0f);

                gv.render.setColoredEffect();
                gv.render.setLightAmbient(new Color(new Vector4(0.5f, 0.5f, 0.5f, 1f)));

                // draw possible build location
                if (!Astar.isNotBlocked(gs.cursorX, gs.cursorY) || gs.mGame.blockSquare || gs.mGame.isSpaceOccupied(gs.cursorX, gs.cursorY, true))
                {
                    //red, cant build here :(
                    gs.mGame.blockSquare = true;
                    // Red shows when building at the cursor would leave no route from entrance to
                    // exit, the square is already flagged, or the square is occupied. Setting
                    // blockSquare here lets the second tint check later in this frame also see
                    // red, even though that check does not call isNotBlocked.
                    gv.render.setTextureTint(new Color(1f, 0f, 0f, 0.25f));
                }
                else
                {
                    //green!
                    gv.render.setTextureTint(new Color(0f, 1f, 0f, 0.25f));
                }

                // The ground tint is hidden in video builds.
                if (!GameState.videoBuild)
                    gv.render.DrawPlane(gs.cursorX, gs.cursorY, 0.02f);


                //draw towers

                gv.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                gv.render.DrawTowersStateBatched(ref gs.towerData, ref gv, ref gs);

                ////////////////////
                //Tower radius

                for (int i = 0; i < gs.towerData.Count; i++)
                {
                    // The circle's diameter is range*2 minus up to 0.4 as |sin| pulses, so a range
                    // of 3 gives a width between 5.6 and 6. In video builds it shows only while
                    // the left shoulder is held.
                    tower = gs.towerData[i];

                    if (gs.cursorX == tower.posx && gs.cursorY == tower.posy)
                    {
                        gv.render.setTexturedEffect();
                        gv.render.setLightAmbient(new Color(new Vector4(1f, 1f, 1f, 1f)));
                        gv.render.setScale((tower.range * 2) - Math.Abs(0.4f * (float)Math.Sin(radiusWobble)), (tower.range * 2) - Math.Abs(0.4f * (float)Math.Sin(radiusWobble)), 1f);
                        gv.render.setTextureTint(Color.White);
                        gv.render.setTexture(gv.towerRadius);

                        if (GameState.videoBuild)
                        {
                            GamePadState gamePadState = GamePad.GetState(PlayerIndex.One);
                            GamePadButtons buttons;
                            buttons = gamePadState.Buttons;

                            if (buttons.LeftShoulder == ButtonState.Pressed)
                            {

                                gv.render.DrawPlane(tower.posx, tower.posy, 0.002f);

                            }

                        }
                        else
                        {
                            gv.render.DrawPlane(tower.posx, tower.posy, 0.002f);

                        }
                    }

                }

                ////////////////////

                //DRAW DECALS
                if (gs.mGame.decalList.Count > 0)
                {
                    // Only one decal is removed per frame, so a larger list shrinks back toward 30
                    // over several frames.
                    if (gs.mGame.decalList.Count > 30)
                        gs.mGame.decalList.RemoveAt(0);

                    gv.render.setTextureTint(Color.White);
                    gv.render.setTexturedAlphaEffect();
                    gv.render.setLightAmbient(new Color(new Vector4(1f, 1f, 1f, 0.2f)));
                    gv.render.setScale(1f,1f,1f);
                    gv.render.setTexture(gv.explodedecal);
                    for (int i = 0; i < gs.mGame.decalList.Count; i++)
                    {
                        gv.render.setRotation(0, 0, gs.mGame.decalList[i].Z);
                        // Each decal sits 0.001 higher than the one before it, so newer decals
                        // draw over older ones.
                        gv.render.DrawPlane(gs.mGame.decalList[i].X, gs.mGame.decalList[i].Y, 0.005f+i*0.001f);
                    }

                }

                gv.render.setLightDiffuse(new Color(new Vector4(0.5f, 0.5f, 0.5f, 1f)));
                //draw enemies
                Enemy.Draw(gs,false);

                // The blend state is set again after drawing enemies, before the cursor outline.
                gv.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                gv.graphics.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                gv.graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
              
                // reset diffuse light for small bouncing cursor arrow
                gv.render.setLightDiffuse(new Color(new Vector4(0.5f, 0.5f, 0.5f, 1f)));

                gv.render.setScale(1f, 1f, 1f);
                gv.render.setRotation(0f, 0f, 0f);

                // This second tint is for the cursor outline and reuses the blockSquare flag set
                // earlier.
                gv.render.setColoredEffect();
                gv.render.setLightAmbient(new Color(new Vector4(0.5f, 0.5f, 0.5f, 1f)));

                // draw possible build location
                if (gs.mGame.blockSquare || gs.mGame.isSpaceOccupied(gs.cursorX, gs.cursorY, true))
                {
                    //red, cant build here :(
                    gv.render.setTextureTint(new Color(1f, 0f, 0f, 0.25f));
                }
                else
                {
                    //green!
                    gv.render.setTextureTint(new Color(0f, 1f, 0f, 0.25f));
                }

                gv.render.setTexturedEffect();
                gv.render.setTexture(gv.cursorOutline);


                // With depth testing off, the outline and grid overlay draw over towers and
                // enemies.
                graphics.GraphicsDevice.RenderState.DepthBufferEnable = false;
                //VIDEOBUILD CAMERA STUFF
                if (GameState.videoBuild)
                {
                    GamePadState gamePadState = GamePad.GetState(PlayerIndex.One);
                    GamePadButtons buttons;
                    buttons = gamePadState.Buttons;

                    if (buttons.LeftShoulder == ButtonState.Pressed)
                    {
                        gv.render.DrawPlane(gs.cursorX, gs.cursorY, 0.02f);
                    }
                }
                else
                    gv.render.DrawPlane(gs.cursorX, gs.cursorY, 0.02f);

                // Holding the left shoulder on the player's pad marks every "B" square of the
                // 20x20 block grid in red. k is the row string and j is the column within it.
                if (GamePad.GetState(gs.playerpad).Buttons.LeftShoulder == ButtonState.Pressed)
                {
                    gv.render.setTextureTint(new Color(1f, 0f, 0f, 0.25f));
                    
                    for (int j = 0; j < 20; j++)
                        for (int k = 0; k < 20; k++)
                            if (gv.gridBlockData[k].Substring(j, 1) == "B")
                                gv.render.DrawPlane(j, k, 0.02f);
                }

                //set to 3D view for enemies
                graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;

                //draw particles (on top!)
                Particles.Draw();

                //DRAW SUPERWEAPON EFFECTS
                if (gs.superWeapon != null)
                    gs.superWeapon.Draw(gs, gv);

                //DRAW 2D 'SPRITE' STUFF
                spriteBatch.Begin();

                // Draw risetext
                for (int i = 0; i < rText.Count; i++)
                    rText[i].Draw(spriteBatch);

                spriteBatch.End();

            }
            else
            {
                // When paused, the options screen replaces the scene and projectile glows are
                // cleared.
                gv.hud.DrawOptions(gs,time);
                Projectile.clearGlows();
            }

            //draw HUD
            gv.hud.Draw(time);


            //DRAW TUTORIAL MSG
            if (gs.isTutorial == true)
                gs.tutorial.Draw();

            // The medals and borders are drawn last, on top of the HUD, whether or not the game is
            // paused.
            GameState.savedata.DrawMedals(spriteBatch,time);

            gs.gv.drawBorders();
        }
    }
}
