/*
 * Runs the title screen: an animated menu drawn over a 3D scene, a loading splash, and the badge
 * and statistics pages. Initialize must run before Update or Draw because it creates the sprite
 * batches, the random plasma and cloud data, and the menu tables. Update reads four gamepads and
 * the keyboard to change the selection, eases the camera toward the chosen item and advances the
 * drifting effects. Draw renders the scene and then the 2D layers in order: menu labels or the
 * badge/stat pages, the scrolling ticker, the score panel, then medals and borders. Update limits
 * scrolling using the row count that DrawMedalList recorded on its latest call.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;

namespace Invasion_Defender
{
    /// <summary>
    /// Holds the state of every title-screen page. The menu page, selection and camera fields are
    /// public, so callers can read or set them between frames.
    /// </summary>
    class IntroView
    {
        /// <summary>
        /// Upper limit of each plasma sprite's random alpha. Initialize multiplies a random 0..1
        /// value by it, so at 0.5 no single sprite is drawn more than half opaque.
        /// </summary>
        public static float PLASMABRIGHT = 0.5f;
        /// <summary>
        /// Multiplier that turns elapsed seconds into plasma movement per frame. At 60 fps a frame
        /// is about 1/60 s, which gives 2.5.
        /// </summary>
        public static float PLASMASPEED = 150;

        public Game targetGame;
        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;
        private SpriteBatch maskBatch;
        GameView gv;
        /// <summary>
        /// Parallel arrays of 80 entries: one index describes one additive plasma sprite through
        /// its velocity, position, scale and colour.
        /// </summary>
        private float[] dirx;
        private float[] diry;
        private float[] posx;
        private float[] posy;
        private float[] scalex;
        private float[] scaley;
        private Color[] colors;

        public float deltaAngle;

        /// <summary>
        /// Index of the highlighted entry within row menuNum of selectionString. Up/down input
        /// keeps it at 0 or above and stops it before the first empty string in that row.
        /// </summary>
        public int selection;
        /// <summary>
        /// 0 and 1 choose a row of selectionString for the 3D menu. 2 hides that menu and shows the
        /// badge or statistics page selected by statPage.
        /// </summary>
        public int menuNum;
        /// <summary>
        /// Used only while menuNum is 2: 0 draws the badge list and 1 draws the statistics page.
        /// </summary>
        public int statPage;
        /// <summary>
        /// World-space anchor of each menu label. The camera target is derived from the selected
        /// entry, and Draw projects each anchor to the screen.
        /// </summary>
        public Vector3[] selectionPos;
        /// <summary>
        /// Rows are menus and columns are entries. An empty string marks the end of a row's usable
        /// entries.
        /// </summary>
        public string[,] selectionString;
        public string[,] selectionDescString;
        public float camTargetX;
        public float camTargetY;
        public float camActualX;
        public float camActualY;
        /// <summary>
        /// Per-entry animation value from 0 to 1. It rises while the entry is selected and falls
        /// otherwise, and drives the label's lift and drop shadow.
        /// </summary>
        public float[] selectionRise;
        /// <summary>
        /// One flag per gamepad. A flag becomes true once that pad's stick and D-pad are back at
        /// rest, and every move clears all four, so holding a direction moves the selection only
        /// one step.
        /// </summary>
        public bool direction1Released;
        public bool direction2Released;
        public bool direction3Released;
        public bool direction4Released;
        /// <summary>
        /// 50 rows of four values. Column 0 is x, which drifts and wraps. Column 1 is a y in [-10,
        /// 20). Column 2 is a speed factor in [0, 4). Column 3 is a value in [5, 15).
        /// </summary>
        public float[,] cloudPos;
        /// <summary>
        /// Static, so every instance shares one ticker offset. The constructor and Initialize both
        /// set it back to 0.
        /// </summary>
        public static float tickerPosition;

        /// <summary>
        /// Vertical offset of the badge list in pixels. Update keeps it at 0 or below, and a
        /// negative value moves rows upward.
        /// </summary>
        public float medalScrollPosition;
        /// <summary>
        /// Index into sortmodeStringList and the sort argument of DrawMedalList: 0 awarded then
        /// unawarded, 1 awarded only, 2 unawarded only, 3 gold, silver, bronze.
        /// </summary>
        public int medalSortMode;
        public string[] sortmodeStringList;


        /// <summary>
        /// Alpha of the splash logo. PreloaderDraw raises it from 0 to 1 and later lowers it again.
        /// </summary>
        private float splashFade;
        private float splashTimer;
        /// <summary>
        /// Step of the loading splash sequence, from 0 to 5; see PreloaderDraw.
        /// </summary>
        private int splashStage;

        /// <summary>
        /// Number of rows the most recent DrawMedalList call drew. Update uses it to limit how far
        /// the badge list can scroll.
        /// </summary>
        public int medalDrawnCount;

        



        /// <summary>
        /// Saves the game, graphics manager and view references and builds the localized sort
        /// labels. No GPU resources are created here; Initialize does that.
        /// </summary>
        public IntroView(Game g, GraphicsDeviceManager gdm, GameView v)
        {
            targetGame = g;
            graphics = gdm;
            gv = v;

            // The order must match the sort codes DrawMedalList handles, because medalSortMode
            // indexes both.
            sortmodeStringList = new string[] { Language.getPhrase("medalsortall"), Language.getPhrase("medalsortawarded"), Language.getPhrase("medalsortnotawarded"), Language.getPhrase("medalsortcolor") };

            tickerPosition = 0;
        }

        /// <summary>
        /// Creates the sprite batches, rolls the random plasma and cloud layouts, builds the menu
        /// tables and puts the camera straight onto the first entry. Call it again to reset the
        /// screen.
        /// </summary>
        public void Initialize()
        {
            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
            maskBatch = new SpriteBatch(graphics.GraphicsDevice);

            dirx = new float[80];
            diry = new float[80];
            posx = new float[80];
            posy = new float[80];
            scalex = new float[80];
            scaley = new float[80];
            colors = new Color[80];
            Random r;
            int i;
            int j;
            DateTime d = DateTime.Now;
            // The seed is the current millisecond (0..999), so at most 1000 different starting
            // layouts can occur.
            r = new Random(d.Millisecond);
            for (i = 0; i < 80; i++)
            {
                scalex[i] = ((float)r.NextDouble() * 5) + 1;
                scaley[i] = ((float)r.NextDouble() * 5) + 1;
                // Random sign times a random magnitude below 4, plus 1, gives a value in (-3, 5),
                // so drift leans toward positive x and y.
                dirx[i] = (((float)r.NextDouble()-0.5f)*2) * ((float)(r.NextDouble() * 4))+1;
                diry[i] = (((float)r.NextDouble()-0.5f)*2) * ((float)(r.NextDouble() * 4))+1;
                // Start positions are whole pixels between the negative screen height and the
                // screen width or height, so some sprites start partly off screen.
                posx[i] = r.Next(-GameView.SHEIGHT, GameView.SWIDTH);
                posy[i] = r.Next(-GameView.SHEIGHT, GameView.SHEIGHT);
                // Random RGB with alpha in [0, PLASMABRIGHT). Because drawPlasma blends
                // additively, low alpha keeps the overlaps from saturating to white.
                colors[i] = new Color((float)r.NextDouble(), (float)r.NextDouble(), (float)r.NextDouble(),(float)r.NextDouble()*PLASMABRIGHT);
            }



            // Row 0 is the main menu (six entries) and row 1 is the options menu (five entries).
            // The trailing "" entries are the stop markers the down-input check looks for.
            selectionString = new string[2, 7]
            {
            {Language.getPhrase("Normal"),Language.getPhrase("Hardcore"),Language.getPhrase("Tutorial"),Language.getPhrase("Medals"),Language.getPhrase("Options"),Language.getPhrase("Exit"),"" },
            {Language.getPhrase("Style"),Language.getPhrase("Sound"),Language.getPhrase("Music"),Language.getPhrase("ScreenSize"),Language.getPhrase("Back"),"",""}
            };
            selectionDescString = new string[2, 7]
            {
            {Language.getPhrase("descnormal"),Language.getPhrase("deschardcore"),Language.getPhrase("desctutorial"),Language.getPhrase("descmedals"), Language.getPhrase("descoptions"),Language.getPhrase("descexit"),""},
            {Language.getPhrase("descstyle"),Language.getPhrase("descvolume1"),Language.getPhrase("descvolume2"),Language.getPhrase("descscreensize") ,Language.getPhrase("descmainmenu"),"",""}
            };
            
            
            // Each anchor steps 2 units along x and a shrinking amount down y. Only indices 0..5
            // are read by the menus, because selection stops before an empty string.
            selectionPos = new Vector3[]
            {
                new Vector3(1,18,0),
                new Vector3(3,16,0),
                new Vector3(5,14.2f,0),
                new Vector3(7,12.6f,0),
                new Vector3(9,11.2f,0),
                new Vector3(11,10,0),
                new Vector3(0,0,0)
            };

            selectionRise = new float[7] { 0, 0, 0, 0, 0, 0, 0 };

            selection = 0;
            menuNum = 0;
            // Target and actual start out equal, so the camera does not glide in on the first
            // frame. The +4 x offset matches the one Update uses for the target.
            camTargetX = camActualX = selectionPos[0].X + 4;
            camTargetY = camActualY = selectionPos[0].Y;

            cloudPos = new float[50, 4];

            for (j = 0; j < 50; j++)
            {
                // x spans [-20, 60), the same band the wrap in Update keeps it within.
                cloudPos[j, 0] = ((float)r.NextDouble()) * 80 - 20;
                cloudPos[j, 1] = ((float)r.NextDouble()) * 30 - 10;
                cloudPos[j, 2] = (float)r.NextDouble() * 4;
                cloudPos[j, 3] = (float)r.NextDouble() * 10 + 5;
            }

            deltaAngle = 0;


            tickerPosition = 0;

        }

        public void loadContent()
        {
        }

        /// <summary>
        /// Stops MediaPlayer, including the main theme that PreloaderDraw starts when loading ends.
        /// </summary>
        public void Kill()
        {
            MediaPlayer.Stop();
        }



        /// <summary>
        /// Calls SaveData.CheckStats, then moves the plasma and selection highlights, handles menu
        /// or badge-list input, updates the per-pad release flags, eases the camera and advances
        /// the clouds, camera orbit and wobble.
        /// </summary>
        public void Update(GameTime gameTime, GameState gs)
        {
            SaveData.CheckStats();

            float deltaSeconds;
            // Frame time in seconds scaled by PLASMASPEED. For example, 166,667 ticks / 10,000,000
            // * 150 is about 2.5.
            deltaSeconds = gameTime.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond * PLASMASPEED ;

            int i;

            // Only entries 0..29 move and bounce here. Entries 30..79 stay where Initialize put
            // them but are still drawn by drawPlasma.
            for (i = 0; i < 30; i++)
            {

                posx[i] += dirx[i] * deltaSeconds;
                posy[i] += diry[i] * deltaSeconds;

                // The four checks keep each sprite's midpoint, posx + width*scale/2, inside
                // 0..SWIDTH (and 0..SHEIGHT for y). On a hit the position is clamped to the bound
                // and that velocity component is reversed.
                if (posx[i] < 0 - (gv.cloud.Width * scalex[i] / 2))
                {
                    posx[i] = 0 - (gv.cloud.Width * scalex[i] / 2);
                    dirx[i] *= -1;
                }
                if (posx[i] > GameView.SWIDTH - (gv.cloud.Width * scalex[i] / 2))
                {
                    posx[i] = GameView.SWIDTH - (gv.cloud.Width * scalex[i] / 2);
                    dirx[i] *= -1;
                }
                if (posy[i] < 0 - (gv.cloud.Height * scaley[i] / 2))
                {
                    posy[i] = 0 - (gv.cloud.Height * scaley[i] / 2);
                    diry[i] *= -1;
                }
                if (posy[i] > GameView.SHEIGHT - (gv.cloud.Height * scaley[i] / 2))
                {
                    posy[i] = GameView.SHEIGHT - (gv.cloud.Height * scaley[i] / 2);
                    diry[i] *= -1;
                }
                
            }


            // A step of Ticks / 1,000,000 takes 0.1 s to go from 0 to 1. At 60 fps that is about
            // 0.167 per frame, so full rise in 6 frames.
            for (i = 0; i < 6; i++)
            {
                if (selection == i)
                {
                    selectionRise[i] += gameTime.ElapsedGameTime.Ticks / (float)1000000;
                    if (selectionRise[i] > 1)
                    {
                        selectionRise[i] = 1;
                    }
                }
                else
                {
                    selectionRise[i] -= gameTime.ElapsedGameTime.Ticks / (float)1000000;
                    if (selectionRise[i] < 0)
                    {
                        selectionRise[i] = 0;
                    }
                }


            }

          
                // Menu navigation and scrolling are ignored while the system guide overlay is
                // open, but the release flags below are still updated.
                if (!Guide.IsVisible)
                {

                    //moves the selection forwards

                    if (menuNum != 2)
                    {
                        // Any of the four pads (stick pushed down or D-pad down, with that pad
                        // released since the last move) or the Down key (with all keys up and Down
                        // released) moves the selection forward one step.
                        if ((GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y < 0 && direction1Released) ||
                            (GamePad.GetState(PlayerIndex.One).DPad.Down == ButtonState.Pressed && direction1Released) ||
                            (GamePad.GetState(PlayerIndex.Two).ThumbSticks.Left.Y < 0 && direction2Released) ||
                            (GamePad.GetState(PlayerIndex.Two).DPad.Down == ButtonState.Pressed && direction2Released) ||
                            (GamePad.GetState(PlayerIndex.Three).ThumbSticks.Left.Y < 0 && direction3Released) ||
                            (GamePad.GetState(PlayerIndex.Three).DPad.Down == ButtonState.Pressed && direction3Released) ||
                            (GamePad.GetState(PlayerIndex.Four).ThumbSticks.Left.Y < 0 && direction4Released) ||
                            (GamePad.GetState(PlayerIndex.Four).DPad.Down == ButtonState.Pressed && direction4Released) ||
                           ((Game1.AllKeysUp && Game1.AllKeysUp) && (Keyboard.GetState().IsKeyDown(Keys.Down) && gs.Key_Down_Released)))
                        {
                            selection++;
                            // Stepping onto an empty label means the row has ended, so the step is
                            // undone and no sound plays. In row 0, selection therefore stops at 5.
                            if (selectionString[menuNum, selection] == "")
                            {
                                selection--;
                            }
                            else
                            {
                                Sound.Play("blip1", gs.soundVolume);
                            }
                            direction1Released = direction2Released = direction3Released = direction4Released = false;
                            gs.Key_Down_Released = false;
                        }
                        //moves the selection backwards
                        if ((GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y > 0 && direction1Released) ||
                            (GamePad.GetState(PlayerIndex.One).DPad.Up == ButtonState.Pressed && direction1Released) ||
                            (GamePad.GetState(PlayerIndex.Two).ThumbSticks.Left.Y > 0 && direction2Released) ||
                            (GamePad.GetState(PlayerIndex.Two).DPad.Up == ButtonState.Pressed && direction2Released) ||
                            (GamePad.GetState(PlayerIndex.Three).ThumbSticks.Left.Y > 0 && direction3Released) ||
                            (GamePad.GetState(PlayerIndex.Three).DPad.Up == ButtonState.Pressed && direction3Released) ||
                            (GamePad.GetState(PlayerIndex.Four).ThumbSticks.Left.Y > 0 && direction4Released) ||
                            (GamePad.GetState(PlayerIndex.Four).DPad.Up == ButtonState.Pressed && direction4Released) ||
                            ((Game1.AllKeysUp) && (Keyboard.GetState().IsKeyDown(Keys.Up) && gs.Key_Up_Released)))
                        {
                            selection--;
                            // The first entry is the lower limit. At 0 the step is undone without
                            // a sound.
                            if (selection == -1)
                            {
                                selection = 0;
                            }
                            else
                            {
                                Sound.Play("blip1", gs.soundVolume);
                            }
                            direction1Released = direction2Released = direction3Released = direction4Released = false;
                            gs.Key_Up_Released = false;
                        }
                    }
                    else
                    {
                        //scrolling through the medal list

                        if (GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y < 0 ||
                                GamePad.GetState(PlayerIndex.Two).ThumbSticks.Left.Y < 0 ||
                                GamePad.GetState(PlayerIndex.Three).ThumbSticks.Left.Y < 0 ||
                                GamePad.GetState(PlayerIndex.Four).ThumbSticks.Left.Y < 0)
                        {


                            // Scrolling happens only when the rows are taller than the visible
                            // panel (SHEIGHT - 135). Each frame moves 10 pixels regardless of
                            // frame time.
                            if ((85 * medalDrawnCount) > GameView.SHEIGHT - 135)
                            {
                                medalScrollPosition -= 10;

                                // The lowest offset puts the last row at the panel bottom. With 10
                                // rows and a 585-pixel panel, the limit is -850 + 585 = -265.
                                if (medalScrollPosition < (-85 * medalDrawnCount) + (GameView.SHEIGHT - 135))
                                {
                                    medalScrollPosition = (-85 * medalDrawnCount) + (GameView.SHEIGHT - 135);
                                }

                            }
                        }
                        // Stick up moves the list back toward the top, clamped at 0, so the first
                        // row never moves below the panel top.
                        if (GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y > 0 ||
                            GamePad.GetState(PlayerIndex.Two).ThumbSticks.Left.Y > 0 ||
                            GamePad.GetState(PlayerIndex.Three).ThumbSticks.Left.Y > 0 ||
                            GamePad.GetState(PlayerIndex.Four).ThumbSticks.Left.Y > 0)
                        {
                            medalScrollPosition += 10;
                            if (medalScrollPosition > 0)
                            {
                                medalScrollPosition = 0;
                            }
                        }
                    }
                }


                    //checks to make sure the player has finally let go of the forwards/backwards keys
                    //before allowing another selection move 
                    if (GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y == 0)
                    {
                        // A pad counts as released only when its stick Y is exactly 0 and both
                        // D-pad up and down are up. A stick resting slightly off centre keeps that
                        // pad's flag false.
                        if (GamePad.GetState(PlayerIndex.One).DPad.Down == ButtonState.Released)
                        {
                            if (GamePad.GetState(PlayerIndex.One).DPad.Up == ButtonState.Released)
                            {
                                direction1Released = true;
                            }
                        }
                    }
                    if (GamePad.GetState(PlayerIndex.Two).ThumbSticks.Left.Y == 0)
                    {
                        if (GamePad.GetState(PlayerIndex.Two).DPad.Down == ButtonState.Released)
                        {
                            if (GamePad.GetState(PlayerIndex.Two).DPad.Up == ButtonState.Released)
                            {
                                direction2Released = true;
                            }
                        }
                    }
                    if (GamePad.GetState(PlayerIndex.Three).ThumbSticks.Left.Y == 0)
                    {
                        if (GamePad.GetState(PlayerIndex.Three).DPad.Down == ButtonState.Released)
                        {
                            if (GamePad.GetState(PlayerIndex.Three).DPad.Up == ButtonState.Released)
                            {
                                direction3Released = true;
                            }
                        }
                    }
                    if (GamePad.GetState(PlayerIndex.Four).ThumbSticks.Left.Y == 0)
                    {
                        if (GamePad.GetState(PlayerIndex.Four).DPad.Down == ButtonState.Released)
                        {
                            if (GamePad.GetState(PlayerIndex.Four).DPad.Up == ButtonState.Released)
                            {
                                direction4Released = true;
                            }
                        }
                    }

                    //moves the selection smoothly
                    camActualX -= (camActualX - camTargetX) * (gameTime.ElapsedGameTime.Ticks / (float)5000000);
                    // Each frame closes Ticks / 5,000,000 of the gap between actual and target. At
                    // 60 fps that is about 3.3% per frame, an exponential ease.
                    camActualY -= (camActualY - camTargetY) * (gameTime.ElapsedGameTime.Ticks / (float)5000000);

                    // The target is recomputed after easing, so a new selection starts moving the
                    // camera on the next Update.
                    camTargetX = selectionPos[selection].X + 4;
                    // Adding the index raises the aim point further for later entries. For
                    // example, selection 2 gives 14.2 + 2 = 16.2.
                    camTargetY = selectionPos[selection].Y + selection;

                    // The eye follows camActualX, with a one-unit sine sway applied equally to x,
                    // y and z around (x, -2, 20), while looking at the eased target on the z = 0
                    // plane.
                    gv.render.positionCamera((camActualX + (float)(Math.Sin(deltaAngle) * 1)), -2 + (float)(Math.Sin(deltaAngle) * 1), 20 + (float)(Math.Sin(deltaAngle) * 1));
                    gv.render.pointCamera(camActualX, camActualY, 0);
                    gv.render.setLightDirection(new Vector3(0.7f, -1, 0.7f));


                    Vector3 c1;
                    Vector3 c2;
                    Vector3 c3;

                    c1 = new Vector3(camActualX, camActualY, 0);
                    // c2 is the vector from the look-at point to the eye. It is built from the
                    // same expressions passed to positionCamera, so the two must change together.
                    c2 = new Vector3(camActualX + (float)(Math.Sin(deltaAngle) * 1), -2 + (float)(Math.Sin(deltaAngle) * 1), 20 + (float)(Math.Sin(deltaAngle) * 1)) - c1;
                    c3 = Vector3.Cross(c2, Vector3.Forward);
                    // Crossing c2 with its cross product with Forward gives a vector perpendicular
                    // to the view direction. After normalizing, it is handed to the renderer as
                    // cameraNormal.
                    c3 = Vector3.Cross(c2, c3);


                    c3.Normalize();

                    gv.render.cameraNormal = c3;


                    

                    //moves the plasma of the menu
                    for (i = 0; i < 50; i++)
                    {
                        // Each cloud moves left at (speed*0.5 + 0.1) units per 1.2 s of game time,
                        // so faster-factored clouds pull ahead.
                        cloudPos[i, 0] -= (cloudPos[i, 2] * 0.5f + .1f) * (gameTime.ElapsedGameTime.Ticks / ((float)12000000));
                        // Adding 80 moves a cloud that passed -20 to the right-hand end of its
                        // [-20, 60) band, so the 50 clouds loop endlessly.
                        if (cloudPos[i, 0] < -20) { cloudPos[i, 0] += 80; ; }
                    }
                    //rotates the camera
                    deltaAngle += (gameTime.ElapsedGameTime.Ticks / (float)42000000);

                    //advances the wobble radius
                    gv.game.radiusWobble += (gameTime.ElapsedGameTime.Ticks / (float)2000000);

           
        }

        /// <summary>
        /// Draws all 80 plasma sprites in one additive batch using the positions, scales and
        /// colours Update and Initialize maintain.
        /// </summary>
        public void drawPlasma()
        {
            // With additive blending, overlapping sprites brighten instead of covering each other,
            // and draw order does not matter.
            spriteBatch.Begin(SpriteBlendMode.Additive);
            for (int i = 0; i < 80; i++)
            {
                spriteBatch.Draw(gv.cloud, new Vector2(posx[i], posy[i]), null, colors[i], 0f, new Vector2(0, 0), new Vector2(scalex[i], scaley[i]), SpriteEffects.None, 1);
            }
            spriteBatch.End();

        }

        /// <summary>
        /// Draws the loading screen and advances the splash sequence from gv.loadCounter and
        /// elapsed time. At the end it hands control to the next game state and starts the looping
        /// main theme.
        /// </summary>
        public void PreloaderDraw(GameState gs, SpriteBatch sb, GameTime time)
        {
            graphics.GraphicsDevice.Clear(Color.White);
            sb.Begin();





            // Once loadCounter passes 6, the splash logo and a small pulsing label are drawn.
            // Before that, only a large "Loading..." string is drawn.
            if (gv.loadCounter > 6)
            {
                sb.Draw(gv.splashLogo, new Rectangle(GameView.SAFEX, GameView.SAFEY, GameView.SWIDTH, GameView.SHEIGHT), new Color(1.0f, 1.0f, 1.0f, splashFade));

                string str = "Loading...";
                Vector2 v = gv.font_ingame2.MeasureString(str);

                // Alpha is (milliseconds / 5) / 200, which ramps from 0 to about 0.995 each second
                // and then jumps back. At 500 ms it is 100/200 = 0.5.
                sb.DrawString(gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - v.X - 20, GameView.SHEIGHT - v.Y - 20 + GameView.SAFEY), new Color(0.0f, 0.0f, 0.0f, (float)((time.TotalGameTime.Milliseconds / 5) % 256) / 200));
            }
            else
            {
                string str = "Loading...";
                Vector2 v = gv.font_ingameBig.MeasureString(str);

                sb.DrawString(gv.font_ingameBig, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - v.X - 20, GameView.SHEIGHT - v.Y - 20 + GameView.SAFEY), Color.White);
            }








            sb.End();

            // The stages run in order: 0 waits for loadCounter > 6, 1 fades in over 1 s, 2 waits
            // for loadCounter >= 100, 3 holds for 5 s, 4 fades out over 1 s, 5 finishes. The logo
            // drawn above uses the previous frame's fade value.
            if (gv.loadCounter > 6 && splashStage == 0)
            {

                splashFade = 0;
                splashStage = 1;
            }

            if (splashStage == 1)
            {

                // The fade increases by elapsed seconds and is clamped at exactly 1 on entering
                // stage 2.
                splashFade += time.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond;
                if (splashFade >= 1f)
                {
                    splashFade = 1;
                    splashStage = 2;
                }
            }
            // The hold timer does not start until loading reports 100.
            if (splashStage == 2 && gv.loadCounter >= 100)
            {
                splashStage = 3;
            }
            if (splashStage == 3)
            {
                splashTimer += time.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond;
                // splashTimer is reset to 0 on leaving stage 3, so a later run of the sequence
                // holds for the full 5 s again.
                if (splashTimer > 5 && gv.loadCounter >= 100)
                {
                    splashTimer = 0;
                    splashStage = 4;
                }
            }
            if (splashStage == 4)
            {
                // The fade decreases by elapsed seconds and may end slightly below 0 on the frame
                // that enters stage 5.
                splashFade -= time.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond;
                if (splashFade <= 0)
                {
                    splashStage = 5;
                }
            }
            if (splashStage == 5)
            {
                // The stage stays at 5, so these steps run on every call made while the stage
                // remains 5.
                GameView.LOADING = false;
                gs.nextGameState();
                MediaPlayer.Play(gs.gv.mainTheme);
                MediaPlayer.IsRepeating = true;
            }



        }

        /// <summary>
        /// Renders the 3D terrain and particles, then the 2D layers in separate sprite batches, in
        /// this order: menu labels or badge/stat page, ticker and logo, score panel, medals,
        /// borders.
        /// </summary>
        public void Draw(GameState gs, GameTime time)
        {

            graphics.GraphicsDevice.Clear(Color.Black);
            // Depth testing is needed for the terrain and particles drawn before the 2D pass.
            graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;

            gv.render.resetRotateScale();
            gv.render.setLightPosition(new Vector3(10, 10, 10));

            gv.render.enableGlowLighting(true);
            gv.render.setLightAmbient(new Color(new Vector4(0.5f, 0.5f, 0.5f, 1.0f)));
            gv.render.setLightDirection(new Vector3(0.7f, -1, 0.7f));


            gv.render.createShadowPlane(gv, null, null);


            gv.render.DrawTerrainModel(0, ref gs, 9.5f, 9.5f, 1.0f, false);

            gv.render.setMaterialShine(0.5f, 16);

            //draws plasma
            Particles.Draw();



            //draws the buttons in the outside game loop
            if (menuNum != 2)
            {
                
                // Depth is turned off so the projected labels draw over the terrain instead of
                // being hidden by it.
                graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
                graphics.GraphicsDevice.RenderState.DepthBufferEnable = false;
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                int i;
                for (i = 0; i < 6; i++)
                {
                    string s = selectionString[menuNum, i];

                    bool grey = false;
                    // The second main entry is shown grey, with an unlock hint instead of its
                    // description, until SaveData reports unlock 2.
                    if (i == 1 && menuNum == 0
                        && !SaveData.isUnlocked(2))
                    {
                        grey = true;
                    }

                    // In trial mode the last main entry is relabelled, and its description below
                    // is replaced too.
                    if (menuNum == 0 && Guide.IsTrialMode && i == 5)
                        s = "Buy Now";
                    if (i == 0 && menuNum == 1)
                    {
                        s += " - " + gv.styleNames[gv.currentStyle];
                    }
                    if (i == 1 && menuNum == 1)
                    {
                        s += " - " + (int)(gs.soundVolume * 100) + "%";
                    }
                    if (i == 2 && menuNum == 1)
                    {
                        s += " - " + (int)(gs.musicVolume * 100) + "%";
                    }

                    Vector3 pos = selectionPos[i];
                    Vector2 size = gv.font_ingameBig.MeasureString(s);

                    // The shadow appears only while the entry is rising. It slides right by rise*8
                    // and down by rise*16 pixels from the projected anchor, at 35% black.
                    if (selectionRise[i] > 0)
                    {
                        float offsetx=8;

                        Viewport v = gv.graphics.GraphicsDevice.Viewport;
                        Vector3 projected = v.Project(pos, gv.render.projectionMatrix,
                            gv.render.viewMatrix, Matrix.Identity);

                        spriteBatch.DrawString(gv.font_ingameBig, s,
                            new Vector2(projected.X - 2 + selectionRise[i] * offsetx,
                                projected.Y - 2 - size.Y / 2 + (selectionRise[i] * offsetx*2)),
                            new Color(0.0f, 0.0f, 0.0f, 0.35f));
                    }
                    // Moving the anchor up to 1 unit along +z, toward the eye near z = 20, lifts
                    // the selected label on screen against its shadow.
                    pos.Z += selectionRise[i] * 1;

                    {
                        Viewport v = gv.graphics.GraphicsDevice.Viewport;
                        Vector3 projected = v.Project(pos, gv.render.projectionMatrix,
                            gv.render.viewMatrix, Matrix.Identity);

                        
                        
                        // Four black copies at ±2 pixels form an outline before the coloured text
                        // is drawn on top. All five are vertically centred on the projected point.
                        spriteBatch.DrawString(gv.font_ingameBig, s, new Vector2(projected.X - 2,
                            projected.Y + 2 - size.Y / 2), Color.Black);
                        spriteBatch.DrawString(gv.font_ingameBig, s, new Vector2(projected.X + 2,
                            projected.Y + 2 - size.Y / 2), Color.Black);
                        spriteBatch.DrawString(gv.font_ingameBig, s, new Vector2(projected.X + 2, 
                            projected.Y - 2 - size.Y / 2), Color.Black);
                        spriteBatch.DrawString(gv.font_ingameBig, s, new Vector2(projected.X - 2, 
                            projected.Y - 2 - size.Y / 2), Color.Black);
                        // Grey overrides the selection colour, so a locked entry never turns white
                        // even when selected.
                        spriteBatch.DrawString(gv.font_ingameBig, s, new Vector2(projected.X,     
                            projected.Y - size.Y / 2), grey? Color.Gray : (i == selection ? Color.White : Color.Purple));



                        if (i == selection)
                        {
                            s = selectionDescString[menuNum, i];
                            if (menuNum == 0 && Guide.IsTrialMode && i == 5)
                                s = "Purchase the full game";
                            if(grey)
                            {
                                s = Language.getPhrase("earntounlock1");
                            }

                            // The description is centred under the label's centre, shifted 10
                            // pixels right, with black copies at ±1 pixel around that point.
                            float halfDescWidth = gv.font_ingame3.MeasureString(s).X / 2;

                            spriteBatch.DrawString(gv.font_ingame3, s,
                                new Vector2(projected.X + size.X / 2 - halfDescWidth
                                    + 11, projected.Y + size.Y / 2 + 1), Color.Black);

                            spriteBatch.DrawString(gv.font_ingame3, s,
                                new Vector2(projected.X + size.X / 2 - halfDescWidth
                                    + 11, projected.Y + size.Y / 2 - 1), Color.Black);

                            spriteBatch.DrawString(gv.font_ingame3, s,
                                new Vector2(projected.X + size.X / 2 - halfDescWidth
                                    + 9, projected.Y + size.Y / 2 + 1), Color.Black);

                            spriteBatch.DrawString(gv.font_ingame3, s,
                                new Vector2(projected.X + size.X / 2 - halfDescWidth
                                    + 9, projected.Y + size.Y / 2 - 1), Color.Black);

                            spriteBatch.DrawString(gv.font_ingame3, s,
                                new Vector2(projected.X + size.X / 2 - halfDescWidth
                                    + 10, projected.Y + size.Y / 2 ), Color.Yellow);
                        }
                    }
                }
                spriteBatch.End();

            }



            int y;
            int x;

           

          

            // Badge page: three translucent panels (header, list area, control hints). The list
            // area uses the same rectangle DrawMedalList clips to.
            if (menuNum == 2 && statPage == 0)
            {
                x = GameView.SWIDTH - 10;
                spriteBatch.Begin();
                spriteBatch.Draw(gv.alphaHUD, new Rectangle(GameView.SAFEX + 5, GameView.SAFEY + 5, x, 40), Color.White);
                spriteBatch.Draw(gv.alphaHUD, new Rectangle(GameView.SAFEX + 5, GameView.SAFEY + 50, x, GameView.SHEIGHT - 135), Color.White);
                spriteBatch.Draw(gv.alphaHUD, new Rectangle(GameView.SAFEX + 5, GameView.SAFEY + GameView.SHEIGHT - 80, x, 55), Color.White);

                String tempstring = "";
                // Indices 0..2 count all bronze, silver and gold medals, and 3..5 count the
                // awarded ones of each type. Medals of any other type are not counted.
                int[] medalArray = new int[6] { 0,0,0,0,0,0 };
                int t;
                for (t = 0; t < SaveData.currentStats.medalList.Length; t++)
                {
                    switch (SaveData.currentStats.medalList[t].type)
                    {
                        case SerialData.Medal.MedalType.BRONZE:
                            medalArray[0]++;
                            if (SaveData.currentStats.medalList[t].isAwarded)
                            {
                                medalArray[3]++;
                            }
                            break;
                        case SerialData.Medal.MedalType.SILVER:
                            medalArray[1]++;
                            if (SaveData.currentStats.medalList[t].isAwarded)
                            {
                                medalArray[4]++;
                            }
                            break;
                        case SerialData.Medal.MedalType.GOLD:
                            medalArray[2]++;
                            if (SaveData.currentStats.medalList[t].isAwarded)
                            {
                                medalArray[5]++;
                            }
                            break;
                    }
                }

              
                // Shown as awarded/total per tier. For example, 1 of 3 gold awarded gives "Triple
                // 1/3".
                tempstring = "Triple " + medalArray[5] + "/" + medalArray[2] + 
                    "     Double " + medalArray[4] + "/"+medalArray[1]
                    + "     Single " + medalArray[3] + "/"+ medalArray[0];

                

                spriteBatch.DrawString(gv.font_ingameBig, "Badges", new Vector2(GameView.SAFEX + 33, GameView.SAFEY + 5), Color.Black);
                spriteBatch.DrawString(gv.font_ingameBig, "Badges", new Vector2(GameView.SAFEX + 32, GameView.SAFEY + 4), Color.White);

                spriteBatch.DrawString(gv.font_ingame1, tempstring, new Vector2(GameView.SAFEX + x - gv.font_ingame1.MeasureString(tempstring).X - 15, GameView.SAFEY + 16), Color.Black);
                spriteBatch.DrawString(gv.font_ingame1, tempstring, new Vector2(GameView.SAFEX + x - gv.font_ingame1.MeasureString(tempstring).X - 16, GameView.SAFEY + 15), Color.White);

                //medals



                tempstring = "Sort : "+ sortmodeStringList[medalSortMode];

                // Control hints sit 250 pixels apart, starting 30 pixels in, each with an icon at
                // quarter size and a label 40 pixels to its right.
                x = 30;
                spriteBatch.Draw(gv.control_ThumbLeft, new Rectangle(GameView.SAFEX + x + 5, GameView.SAFEY + GameView.SHEIGHT - 67, gv.control_ThumbLeft.Width / 4, gv.control_ThumbLeft.Height / 4), Color.White);
                spriteBatch.DrawString(gv.font_ingame1, "Scroll", new Vector2(GameView.SAFEX + x + 45, GameView.SAFEY + GameView.SHEIGHT - 65), Color.White);
                x += 250;
                spriteBatch.Draw(gv.control_A, new Rectangle(GameView.SAFEX + x + 5, GameView.SAFEY + GameView.SHEIGHT - 67, gv.control_A.Width / 4, gv.control_A.Height / 4), Color.White);
                spriteBatch.DrawString(gv.font_ingame1, "View Stats", new Vector2(GameView.SAFEX + x + 45, GameView.SAFEY + GameView.SHEIGHT - 65), Color.White);
                x += 250;

                spriteBatch.Draw(gv.control_Y, new Rectangle(GameView.SAFEX + x + 5, GameView.SAFEY + GameView.SHEIGHT - 67, gv.control_Y.Width / 4, gv.control_B.Height / 4), Color.White);
                spriteBatch.DrawString(gv.font_ingame1, tempstring, new Vector2(GameView.SAFEX + x + 45, GameView.SAFEY + GameView.SHEIGHT - 65), Color.White);
                x += 250;
                spriteBatch.Draw(gv.control_B, new Rectangle(GameView.SAFEX + x + 5, GameView.SAFEY + GameView.SHEIGHT - 67, gv.control_B.Width / 4, gv.control_B.Height / 4), Color.White);
                spriteBatch.DrawString(gv.font_ingame1, "Back", new Vector2(GameView.SAFEX + x + 45, GameView.SAFEY + GameView.SHEIGHT - 65), Color.White);

                spriteBatch.End();

                // Called after End because DrawMedalList changes the viewport and opens its own
                // batch.
                DrawMedalList(medalScrollPosition, medalSortMode);

            }



            // Statistics page: the same three panels, a column of labelled totals, and a strip of
            // eight unlock tiles above the hints.
            if (menuNum == 2 && statPage == 1)
            {
                x = GameView.SWIDTH - 10;
                spriteBatch.Begin();
                spriteBatch.Draw(gv.alphaHUD, new Rectangle(GameView.SAFEX + 5, GameView.SAFEY + 5, x, 40), Color.White);
                spriteBatch.Draw(gv.alphaHUD, new Rectangle(GameView.SAFEX + 5, GameView.SAFEY + 50, x, GameView.SHEIGHT - 135), Color.White);
                spriteBatch.Draw(gv.alphaHUD, new Rectangle(GameView.SAFEX + 5, GameView.SAFEY + GameView.SHEIGHT - 80, x, 55), Color.White);
                spriteBatch.DrawString(gv.font_ingameBig, "Statistics", new Vector2(GameView.SAFEX + 33, GameView.SAFEY + 5), Color.Black);
                spriteBatch.DrawString(gv.font_ingameBig, "Statistics", new Vector2(GameView.SAFEX + 32, GameView.SAFEY + 4), Color.White);

                y = 60;
                int deltaY = 28;
                String statString = "";
                String valueString = "";
                // Splits total seconds into whole hours, minutes and seconds. For example, 3725
                // gives 1 h, 2 min, 5 s.
                int hours = (int)(SaveData.currentStats.totalTimePlayed / 3600);
                int minutes = (int)((SaveData.currentStats.totalTimePlayed - (3600 * hours)) / 60);
                int seconds = (int)((SaveData.currentStats.totalTimePlayed - (3600 * hours) - (60 * minutes)));
                statString = "Time Played";
                valueString = "" + hours + " hrs  " + minutes + " mins  " + seconds + " secs";
                spriteBatch.DrawString(gv.font_ingame1, statString, new Vector2(GameView.SAFEX + 51, GameView.SAFEY + y + 1), Color.Black);
                // Rows alternate between a yellowish tint and white. Each text gets a black copy
                // offset by one pixel, and values start at half the screen width.
                spriteBatch.DrawString(gv.font_ingame1, statString, new Vector2(GameView.SAFEX + 50, GameView.SAFEY + y), new Color(200, 200, 100));
                spriteBatch.DrawString(gv.font_ingame1, valueString, new Vector2(GameView.SAFEX + 51 + (GameView.SWIDTH / 2), GameView.SAFEY + y + 1), Color.Black);
                spriteBatch.DrawString(gv.font_ingame1, valueString, new Vector2(GameView.SAFEX + 50 + (GameView.SWIDTH / 2), GameView.SAFEY + y), new Color(200, 200, 100));
                y += deltaY;
                statString = "Lifetime Score";
                valueString = "" + SaveData.currentStats.lifetimeScore;
                spriteBatch.DrawString(gv.font_ingame1, statString, new Vector2(GameView.SAFEX + 51, GameView.SAFEY + y + 1), Color.Black);
                spriteBatch.DrawString(gv.font_ingame1, statString, new Vector2(GameView.SAFEX + 50, GameView.SAFEY + y), Color.White);
                spriteBatch.DrawString(gv.font_ingame1, valueString, new Vector2(GameView.SAFEX + 51 + (GameView.SWIDTH / 2), GameView.SAFEY + y + 1), Color.Black);
                spriteBatch.DrawString(gv.font_ingame1, valueString, new Vector2(GameView.SAFEX + 50 + (GameView.SWIDTH / 2), GameView.SAFEY + y), Color.White);
                y += deltaY;
                statString = "Gold Earned";
                valueString = "" + SaveData.currentStats.goldEarned;
                spriteBatch.DrawString(gv.font_ingame1, statString, new Vector2(GameView.SAFEX + 51, GameView.SAFEY + y + 1), Color.Black);
                spriteBatch.DrawString(gv.font_ingame1, statString, new Vector2(GameView.SAFEX + 50, GameView.SAFEY + y), new Color(200, 200, 100));
                spriteBatch.DrawString(gv.font_ingame1, valueString, new Vector2(GameView.SAFEX + 51 + (GameView.SWIDTH / 2), GameView.SAFEY + y + 1), Color.Black);
                spriteBatch.DrawString(gv.font_ingame1, valueString, new Vector2(GameView.SAFEX + 50 + (GameView.SWIDTH / 2), GameView.SAFEY + y), new Color(200, 200, 100));
                y += deltaY;
                statString = "Games Played";
                valueString = "" + SaveData.currentStats.totalGamesPlayed;
                spriteBatch.DrawString(gv.font_ingame1, statString, new Vector2(GameView.SAFEX + 51, GameView.SAFEY + y + 1), Color.Black);
                spriteBatch.DrawString(gv.font_ingame1, statString, new Vector2(GameView.SAFEX + 50, GameView.SAFEY + y), Color.White);
                spriteBatch.DrawString(gv.font_ingame1, valueString, new Vector2(GameView.SAFEX + 51 + (GameView.SWIDTH / 2), GameView.SAFEY + y + 1), Color.Black);
                spriteBatch.DrawString(gv.font_ingame1, valueString, new Vector2(GameView.SAFEX + 50 + (GameView.SWIDTH / 2), GameView.SAFEY + y), Color.White);
                y += deltaY;
                statString = "Enemy Waves Sent";
                valueString = "" + SaveData.currentStats.enemyWavesSent;
                spriteBatch.DrawString(gv.font_ingame1, statString, new Vector2(GameView.SAFEX + 51, GameView.SAFEY + y + 1), Color.Black);
                spriteBatch.DrawString(gv.font_ingame1, statString, new Vector2(GameView.SAFEX + 50, GameView.SAFEY + y), new Color(200, 200, 100));
                spriteBatch.DrawString(gv.font_ingame1, valueString, new Vector2(GameView.SAFEX + 51 + (GameView.SWIDTH / 2), GameView.SAFEY + y + 1), Color.Black);
                spriteBatch.DrawString(gv.font_ingame1, valueString, new Vector2(GameView.SAFEX + 50 + (GameView.SWIDTH / 2), GameView.SAFEY + y), new Color(200, 200, 100));
                y += deltaY;
                statString = "Enemies Destroyed";
                valueString = "" + SaveData.currentStats.enemyDestroyedCount;
                spriteBatch.DrawString(gv.font_ingame1, statString, new Vector2(GameView.SAFEX + 51, GameView.SAFEY + y + 1), Color.Black);
                spriteBatch.DrawString(gv.font_ingame1, statString, new Vector2(GameView.SAFEX + 50, GameView.SAFEY + y), Color.White);
                spriteBatch.DrawString(gv.font_ingame1, valueString, new Vector2(GameView.SAFEX + 51 + (GameView.SWIDTH / 2), GameView.SAFEY + y + 1), Color.Black);
                spriteBatch.DrawString(gv.font_ingame1, valueString, new Vector2(GameView.SAFEX + 50 + (GameView.SWIDTH / 2), GameView.SAFEY + y), Color.White);
                y += deltaY;
                statString = "Towers Built";
                valueString = "" + SaveData.currentStats.towerBuiltCount;
                spriteBatch.DrawString(gv.font_ingame1, statString, new Vector2(GameView.SAFEX + 51, GameView.SAFEY + y + 1), Color.Black);
                spriteBatch.DrawString(gv.font_ingame1, statString, new Vector2(GameView.SAFEX + 50, GameView.SAFEY + y), new Color(200, 200, 100));
                spriteBatch.DrawString(gv.font_ingame1, valueString, new Vector2(GameView.SAFEX + 51 + (GameView.SWIDTH / 2), GameView.SAFEY + y + 1), Color.Black);
                spriteBatch.DrawString(gv.font_ingame1, valueString, new Vector2(GameView.SAFEX + 50 + (GameView.SWIDTH / 2), GameView.SAFEY + y), new Color(200, 200, 100));
                y += deltaY;
                statString = "Towers Upgraded To 5th Level";
                valueString = "" + SaveData.currentStats.fullUpgrades;
                spriteBatch.DrawString(gv.font_ingame1, statString, new Vector2(GameView.SAFEX + 51, GameView.SAFEY + y + 1), Color.Black);
                spriteBatch.DrawString(gv.font_ingame1, statString, new Vector2(GameView.SAFEX + 50, GameView.SAFEY + y), Color.White);
                spriteBatch.DrawString(gv.font_ingame1, valueString, new Vector2(GameView.SAFEX + 51 + (GameView.SWIDTH / 2), GameView.SAFEY + y + 1), Color.Black);
                spriteBatch.DrawString(gv.font_ingame1, valueString, new Vector2(GameView.SAFEX + 50 + (GameView.SWIDTH / 2), GameView.SAFEY + y), Color.White);
                y += deltaY;
                statString = "Air Strikes Used";
                valueString = "" + SaveData.currentStats.airStrikeCount;
                spriteBatch.DrawString(gv.font_ingame1, statString, new Vector2(GameView.SAFEX + 51, GameView.SAFEY + y + 1), Color.Black);
                spriteBatch.DrawString(gv.font_ingame1, statString, new Vector2(GameView.SAFEX + 50, GameView.SAFEY + y), new Color(200, 200, 100));
                spriteBatch.DrawString(gv.font_ingame1, valueString, new Vector2(GameView.SAFEX + 51 + (GameView.SWIDTH / 2), GameView.SAFEY + y + 1), Color.Black);
                spriteBatch.DrawString(gv.font_ingame1, valueString, new Vector2(GameView.SAFEX + 50 + (GameView.SWIDTH / 2), GameView.SAFEY + y), new Color(200, 200, 100));
                y += deltaY;
                statString = "Carpet Bombs Used";
                valueString = "" + SaveData.currentStats.carpetBombCount;
                spriteBatch.DrawString(gv.font_ingame1, statString, new Vector2(GameView.SAFEX + 51, GameView.SAFEY + y + 1), Color.Black);
                spriteBatch.DrawString(gv.font_ingame1, statString, new Vector2(GameView.SAFEX + 50, GameView.SAFEY + y), Color.White);
                spriteBatch.DrawString(gv.font_ingame1, valueString, new Vector2(GameView.SAFEX + 51 + (GameView.SWIDTH / 2), GameView.SAFEY + y + 1), Color.Black);
                spriteBatch.DrawString(gv.font_ingame1, valueString, new Vector2(GameView.SAFEX + 50 + (GameView.SWIDTH / 2), GameView.SAFEY + y), Color.White);
                y += deltaY;
                statString = "Tactical Nukes Used";
                valueString = "" + SaveData.currentStats.tacticalNukeCount;
                spriteBatch.DrawString(gv.font_ingame1, statString, new Vector2(GameView.SAFEX + 51, GameView.SAFEY + y + 1), Color.Black);
                spriteBatch.DrawString(gv.font_ingame1, statString, new Vector2(GameView.SAFEX + 50, GameView.SAFEY + y), new Color(200, 200, 100));
                spriteBatch.DrawString(gv.font_ingame1, valueString, new Vector2(GameView.SAFEX + 51 + (GameView.SWIDTH / 2), GameView.SAFEY + y + 1), Color.Black);
                spriteBatch.DrawString(gv.font_ingame1, valueString, new Vector2(GameView.SAFEX + 50 + (GameView.SWIDTH / 2), GameView.SAFEY + y), new Color(200, 200, 100));
                y += deltaY;



                // Eight tiles share the width, and height follows a 16:9 ratio with integer
                // division. A 160-pixel tile gives (160/16)*9 - 6 = 84.
                int tileWidth = (GameView.SWIDTH - 10) / 8;
                int tileHeight;
                tileHeight = (tileWidth / 16) * 9 - 6;

                for (int uu = 0; uu < 8; uu++)
                {
                    Rectangle r = new Rectangle((GameView.SAFEX + 12) + (tileWidth * uu), (GameView.SAFEY + GameView.SHEIGHT - 85) - tileHeight-5, tileWidth-10, tileHeight);
                    Vector2 v = new Vector2((GameView.SAFEX + 12) +  (tileWidth * uu) + ((tileWidth-10) / 2), ((GameView.SAFEY + GameView.SHEIGHT - 85) - tileHeight-5) + (tileHeight / 2));

                    String descstr = "LOCKED";
                    bool locked = false;

                    // Tiles for unlocks not yet awarded are drawn dark with a red "LOCKED" label.
                    // Awarded ones show the unlock's name in white.
                    locked = !SaveData.currentStats.unlocks[uu].isAwarded;

                    if(!locked){
                        descstr = SaveData.currentStats.unlocks[uu].name;
                    }

                    spriteBatch.Draw(gv.unlockImages[uu], r,
                        locked ? new Color(65,65,65) : Color.White);
                    Color c = locked ? Color.Red : Color.White;
                    // The label is centred horizontally on the tile and pushed down by a third of
                    // its height. The black copy sits one pixel right and down.
                    spriteBatch.DrawString(gv.font_ingame1, descstr,
                        v - new Vector2(gv.font_ingame1.MeasureString(descstr).X / 2 - 1,
                                                                            -1 * gv.font_ingame1.MeasureString(descstr).Y / 3 - 1), Color.Black);
                    spriteBatch.DrawString(gv.font_ingame1, descstr,
                        v - new Vector2(gv.font_ingame1.MeasureString(descstr).X / 2,
                                                                            -1*gv.font_ingame1.MeasureString(descstr).Y/3), c);
                }
     
                x = 30;
                spriteBatch.Draw(gv.control_A, new Rectangle(GameView.SAFEX + x + 5, GameView.SAFEY + GameView.SHEIGHT - 67, gv.control_A.Width / 4, gv.control_A.Height / 4), Color.White);
                spriteBatch.DrawString(gv.font_ingame1, "View Badges", new Vector2(GameView.SAFEX + x + 45, GameView.SAFEY + GameView.SHEIGHT - 65), Color.White);
                x += 250;
                spriteBatch.Draw(gv.control_B, new Rectangle(GameView.SAFEX + x + 5, GameView.SAFEY + GameView.SHEIGHT - 67, gv.control_B.Width / 4, gv.control_B.Height / 4), Color.White);
                spriteBatch.DrawString(gv.font_ingame1, "Back", new Vector2(GameView.SAFEX + x + 45, GameView.SAFEY + GameView.SHEIGHT - 65), Color.White);

                spriteBatch.End();
            }

            // This batch draws the logo (hidden on the badge and stat pages) and the ticker over
            // everything drawn before it.
            spriteBatch.Begin();
            spriteBatch.Draw(gv.backdrop1, new Rectangle(GameView.SAFEX, GameView.SWIDTH, GameView.SAFEY, GameView.SHEIGHT), Color.White);


            if (menuNum != 2)
            {
                spriteBatch.Draw(gv.logo, new Vector2(GameView.SAFEX + GameView.SWIDTH - 420, GameView.SAFEY + 5), Color.White);
            }

            //draws ticker
            String s1 = Language.getPhrase("copyright1");

            Vector2 mesSize = gv.font_ingame1.MeasureString(s1);

            spriteBatch.DrawString(gv.font_ingame1, s1,
                new Vector2(GameView.SAFEX + GameView.SWIDTH - tickerPosition + 1,
                  GameView.SHEIGHT - mesSize.Y + 4 + GameView.SAFEY), Color.Black);
            spriteBatch.DrawString(gv.font_ingame1, s1,
                new Vector2(GameView.SAFEX + GameView.SWIDTH - tickerPosition,
                  GameView.SHEIGHT - mesSize.Y + 3 + GameView.SAFEY), Color.White);

            // The ticker moves about 143 pixels per second (10,000,000 / 70,000) and is drawn at
            // SAFEX + SWIDTH - tickerPosition, so it scrolls leftward from the right edge.
            tickerPosition += time.ElapsedGameTime.Ticks / 70000.0f;
            // The reset happens once the text's right end has passed the left edge, so the whole
            // string has left the screen before it restarts.
            if (tickerPosition >= GameView.SAFEX + GameView.SWIDTH + mesSize.X)
            {
                tickerPosition = 0;
            }

            spriteBatch.End();

            if (menuNum != 2)
            {
                //draws the lifetime score and the next unlock in the top left corner
                int nextMedalScore = -1;
                int nextMedalNum = -1;
                // Picks the unlock with a positive score target above the lifetime score that has
                // the smallest remaining gap. With a score of 1000 and targets 500, 2000 and 1500,
                // 500 is skipped and 1500 wins with a gap of 500.
                for (int i = 0; i < SaveData.currentStats.unlocks.Length; i++)
                {
                    if (SaveData.currentStats.unlocks[i].scoreTarget > 0 &&
                        SaveData.currentStats.unlocks[i].scoreTarget > SaveData.currentStats.lifetimeScore)
                    {
                        if (nextMedalScore == -1 || (SaveData.currentStats.unlocks[i].scoreTarget -
                            SaveData.currentStats.lifetimeScore < nextMedalScore))
                        {
                            nextMedalScore = SaveData.currentStats.unlocks[i].scoreTarget -
                                SaveData.currentStats.lifetimeScore;
                            nextMedalNum = i;
                        }
                    }
                }



                spriteBatch.Begin();
                String tstring;
                tstring = "Lifetime Score : " + SaveData.currentStats.lifetimeScore;

                spriteBatch.DrawString(gv.font_ingame1, tstring,
                        new Vector2(GameView.SAFEX + 11, GameView.SAFEY + 11), Color.Black);
                spriteBatch.DrawString(gv.font_ingame1, tstring,
                        new Vector2(GameView.SAFEX + 10, GameView.SAFEY + 10), Color.White);

                // -1 is left only when no unlock has a target still ahead of the score, which also
                // leaves nextMedalNum at -1 and unused.
                if (nextMedalScore == -1)
                {
                    tstring = "Next Unlock    : None (all unlocks complete)";
                }
                else
                {
                    tstring = "Next Unlock    : " + SaveData.currentStats.unlocks[nextMedalNum].name
                      + "  (" + SaveData.currentStats.unlocks[nextMedalNum].scoreTarget + ")";
                }
                spriteBatch.DrawString(gv.font_ingame1, tstring,
                        new Vector2(GameView.SAFEX + 11, GameView.SAFEY + 36), Color.Black);
                spriteBatch.DrawString(gv.font_ingame1, tstring,
                        new Vector2(GameView.SAFEX + 10, GameView.SAFEY + 35), Color.White);



                spriteBatch.End();
            }



            //draws medals
            GameState.savedata.DrawMedals(spriteBatch, time);

            //draws borders
            gs.gv.drawBorders();


        }

        /// <summary>
        /// Draws the filtered badge rows in up to three passes into a viewport clipped to the list
        /// panel. It records the row count in medalDrawnCount and restores the previous viewport at
        /// the end.
        /// </summary>
        private void DrawMedalList(float pos, int sort)
        {

            Viewport oldV = gv.graphics.GraphicsDevice.Viewport;
            Viewport newV = new Viewport();
            newV.X = GameView.SAFEX + 5;
            newV.Y = GameView.SAFEY + 50;
            newV.Width = GameView.SWIDTH - 10;
            newV.Height = GameView.SHEIGHT - 135;

            // Sprite coordinates are now relative to the panel's top-left corner, and anything
            // outside the panel is clipped. That is what lets scrolled rows disappear at the
            // edges.
            gv.graphics.GraphicsDevice.Viewport = newV;




            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);


            // Each drawn row advances 85 pixels. Update's scroll limits use the same 85.
            int rowSpacing = 85;

            int yy = 0;

            bool drawthis = false;

            //loop to get each type in pieces
            medalDrawnCount = 0;


            for (int i = 0; i < SaveData.currentStats.medalList.Length; i++)
            {
                SerialData.Medal m = SaveData.currentStats.medalList[i];

                // | ALL                  | 0
                // | AWARDED              | 1
                // | NOT AWARDED          | 2
                // | BY COLORS            | 3

                drawthis = false;
                // First pass: sorts 0 and 1 take awarded medals, 2 takes unawarded ones, and 3
                // takes gold. Together with the later passes, sort 0 lists awarded medals before
                // unawarded ones.
                switch (sort)
                {
                    case 0:
                    if (m.isAwarded == true)
                    {
                        drawthis = true;
                    }
                    break;

                    case 1:
                    if (m.isAwarded == true)
                    {
                        drawthis = true;
                    }
                    break;
                    case 2:
                    if (m.isAwarded == false)
                    {
                        drawthis = true;
                    }
                    break;
                    case 3:
                    if (m.type == SerialData.Medal.MedalType.GOLD)
                    {
                        drawthis = true;
                    }
                    break;
                }

                if (drawthis)
                {
                    medalDrawnCount++;
                    // Unawarded medals are drawn at 0.4 alpha, awarded ones at full alpha, 305
                    // pixels from the panel's left edge.
                    GameState.savedata.DrawSingleMedal(spriteBatch, 305, pos + yy + 5, m, (m.isAwarded == true) ? 1 : 0.4f);
                    
                 

                    // The date text is built for every drawn row but shown only for awarded
                    // medals, as a black four-way outline under a white copy.
                    String s1 = m.awardDate.Date.ToLongDateString()+"   "+m.awardDate.ToShortTimeString();
                    if (m.isAwarded == true)
                    {
                        spriteBatch.DrawString(gv.font_ingame2, s1, new Vector2(651, pos + yy + 36), Color.Black);
                        spriteBatch.DrawString(gv.font_ingame2, s1, new Vector2(651, pos + yy + 34), Color.Black);
                        spriteBatch.DrawString(gv.font_ingame2, s1, new Vector2(649, pos + yy + 36), Color.Black);
                        spriteBatch.DrawString(gv.font_ingame2, s1, new Vector2(649, pos + yy + 34), Color.Black);
                        spriteBatch.DrawString(gv.font_ingame2, s1, new Vector2(650, pos + yy + 35), Color.White);
                    }
                    yy += rowSpacing;
                }


            }

            // Second pass: sort 0 adds the unawarded medals and sort 3 adds silver. Sorts 1 and 2
            // draw nothing here. Dates in this pass use the big font in yellow.
            for (int i = 0; i < SaveData.currentStats.medalList.Length; i++)
            {
                SerialData.Medal m = SaveData.currentStats.medalList[i];

                // | ALL                  | 0
                // | AWARDED              | 1
                // | NOT AWARDED          | 2
                // | BY COLORS            | 3

                drawthis = false;
                switch (sort)
                {
                    case 0:
                    if (m.isAwarded == false)
                    {
                        drawthis = true;
                    }
                    break;

                    case 3:
                    if (m.type == SerialData.Medal.MedalType.SILVER)
                    {
                        drawthis = true;
                    }
                    break;
                }

                if (drawthis)
                {
                    medalDrawnCount++;
                    GameState.savedata.DrawSingleMedal(spriteBatch, 305, pos + yy + 5, m, (m.isAwarded == true) ? 1 : 0.4f);
                   

                    String s1 = m.awardDate.Date.ToLongDateString() + "   " + m.awardDate.ToShortTimeString();
                    if (m.isAwarded == true)
                    {
                        spriteBatch.DrawString(gv.font_ingameBig, s1, new Vector2(651, pos + yy + 36), Color.Black);
                        spriteBatch.DrawString(gv.font_ingameBig, s1, new Vector2(651, pos + yy + 34), Color.Black);
                        spriteBatch.DrawString(gv.font_ingameBig, s1, new Vector2(649, pos + yy + 36), Color.Black);
                        spriteBatch.DrawString(gv.font_ingameBig, s1, new Vector2(649, pos + yy + 34), Color.Black);
                        spriteBatch.DrawString(gv.font_ingameBig, s1, new Vector2(650, pos + yy + 35), Color.Yellow);
                    }
                    yy += rowSpacing;
                }




            }

            // Third pass: only sort 3 draws here, adding bronze medals after gold and silver.
            for (int i = 0; i < SaveData.currentStats.medalList.Length; i++)
            {
                SerialData.Medal m = SaveData.currentStats.medalList[i];

                // | ALL                  | 0
                // | AWARDED              | 1
                // | NOT AWARDED          | 2
                // | BY COLORS            | 3

                drawthis = false;
                switch (sort)
                {
                    case 3:
                        if (m.type == SerialData.Medal.MedalType.BRONZE)
                    {
                        drawthis = true;
                    }
                    break;
                }

                if (drawthis)
                {
                    medalDrawnCount++;
                    GameState.savedata.DrawSingleMedal(spriteBatch, 305, pos + yy + 5, m, (m.isAwarded == true) ? 1 : 0.4f);
                 
                    String s1 = m.awardDate.Date.ToLongDateString() + "   " + m.awardDate.ToShortTimeString();
                    if (m.isAwarded == true)
                    {
                        spriteBatch.DrawString(gv.font_ingameBig, s1, new Vector2(651, pos + yy + 36), Color.Black);
                        spriteBatch.DrawString(gv.font_ingameBig, s1, new Vector2(651, pos + yy + 34), Color.Black);
                        spriteBatch.DrawString(gv.font_ingameBig, s1, new Vector2(649, pos + yy + 36), Color.Black);
                        spriteBatch.DrawString(gv.font_ingameBig, s1, new Vector2(649, pos + yy + 34), Color.Black);
                        spriteBatch.DrawString(gv.font_ingameBig, s1, new Vector2(650, pos + yy + 35), Color.Yellow);
                    }
                    yy += rowSpacing;
                }



            }



          
            spriteBatch.End();


            // Restores the viewport saved on entry so that later 2D and 3D drawing uses the full
            // screen again.
            gv.graphics.GraphicsDevice.Viewport = oldV;
        }







    }
}
