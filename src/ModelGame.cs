/*
 * Runs one match on a 20 by 20 tower-defence grid. The constructor resets the shared GameState
 * (camera, cursor, lists, cash, lives), points Enemy's static references at this model, starts
 * music and ambience and clears the tower grid. Each frame, doControl reads gamepad and keyboard
 * and moves a fractional cursor that carries into whole cells. It then rebuilds the per-button
 * action labels in getAndSetPlayerActions and acts only on presses whose label is non-empty.
 * Update advances projectiles, enemies, waves, the super weapon and the tutorial unless the game
 * is paused. Placement runs addTower, which passes its arguments through static fields to
 * addTowerAfterCheck once Astar allows the square.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Invasion_Defender
{
    /// <summary>
    /// Holds the grid occupancy and input edge state for the match; most game values live in the
    /// shared GameState gs.
    /// </summary>
    class ModelGame
    {
        /// <summary>
        /// Indexed [x, y]; -1 means no tower, any other value is the tower type number stored by
        /// addTowerAfterCheck.
        /// </summary>
        public int[,] gridTypes = new int[20, 20];
        public Game targetGame;
		public GameState gs;
        /// <summary>
        /// Absolute DateTime tick count; stick movement and DPad auto-repeat are ignored until the
        /// clock passes it.
        /// </summary>
        long controlDelayTimer;
        /// <summary>
        /// Base repeat delay in milliseconds, converted to ticks where the timer is rearmed.
        /// </summary>
        long controlDelay;
        /// <summary>
        /// Every assignment in this class sets this to false.
        /// </summary>
        public bool blockSquare;
        public ContextMenu contextMenu;
        public Tower currentHighlightTower;
        public int currentSong;
        /// <summary>
        /// Edge flags: an action fires only when its button is pressed while the flag is true, then
        /// clears the flag, so a held button acts once until it is seen released.
        /// </summary>
        public bool Button_A_Released, Button_B_Released, Button_Y_Released, Button_X_Released, Button_RT_Released, Button_LT_Released, Button_RS_Released, Button_Start_Released;
        public bool Dpad_released;
        /// <summary>
        /// One row per cloud: x, y and z offsets and a scale, filled randomly in the constructor.
        /// </summary>
        public float[,] cloudPos;
        public int updateThreadCounter;
        public SoundEffectInstance ambientLoop;
        public List<Vector3> decalList;
        /// <summary>
        /// Tower under the cursor, refreshed on each getAndSetPlayerActions call; null on an empty
        /// cell.
        /// </summary>
        Tower squareTower;

        public ModelGame(Game g, GameState state)
        {
            targetGame = g;
            gs = state;
            Button_A_Released = Button_B_Released = Button_X_Released = Button_Y_Released = true;
            Dpad_released = true;
            Button_LT_Released = Button_RT_Released = Button_RS_Released = true;
            // Start begins un-armed, so a Start press still held when the match is created cannot
            // pause it until Start is seen released.
            Button_Start_Released = false;
            controlDelayTimer = 0;
            // 50 ms between cursor steps; quadrupled to 200 ms while a DPad direction stays held.
            controlDelay = 50;
            blockSquare = false;
            gs.cameraPitch = 12;
            gs.cameraRotate = 0;
            gs.cursorX = 5;
            gs.cursorY = 5;
            gs.cursorFineX = 0;
            gs.cursorFineY = 0;
            gs.MAPHEIGHT = 20;
            gs.MAPWIDTH = 20;
            gs.towerData = new List<Tower>();
            gs.enemyData = new List<Enemy>();
            gs.projectileData = new List<Projectile>();
			decalList = new List<Vector3>();

            // The tutorial loads level 0 before the rest of the state is reset.
            if (gs.isTutorial)
            {
                // tutorial
                LevelData.loadLevel(0, gs.gv, g);
            }

            // Enemy reads these statics during Enemy.StaticUpdate, so they must be set before the
            // first Update; creating another ModelGame repoints them.
            Enemy.gs = gs; // static reference
            Enemy.model = this; // static reference
            Enemy.resetInfluence();
			EnemyWave.Init();
            // Seeded from the current millisecond, so only 1000 different seeds, and so 1000 cloud
            // layouts, are possible.
            Random r = new Random(DateTime.Now.Millisecond);
            contextMenu = new ContextMenu(gs);

            gs.level = 1;
            gs.lives = 20;
            gs.cash = 80;
            // Hardcore starts with 1200 cash instead of 80; videoBuild then overrides both cash
            // and lives.
            if (gs.isHardcore)
            {
                gs.cash = 1200;
            }
			if(GameState.videoBuild)
			{
				gs.cash = 1000000;
				gs.lives = 99999;
			}
            gs.score = 0;
            gs.lastTower = -1;
            gs.actionForA = "";
            gs.actionForX = "";
            gs.actionForY = "";
            gs.actionForB = "";
            gs.actionForLT = "";
            gs.actionForRT = "";
            currentSong = 1;
            
            cloudPos = new float[50, 4];
            
            // Ranges per cloud: x in [-20, 60), y in [-10, 20), z in [0, 4), scale in [5, 15).
            for (int i = 0; i < 50; i++)
            {
                // x, y, z offsets, scale
                cloudPos[i, 0] = (float)r.NextDouble() * 80 - 20;
                cloudPos[i, 1] = (float)r.NextDouble() * 30 - 10;
                cloudPos[i, 2] = (float)r.NextDouble() * 4;
                cloudPos[i, 3] = (float)r.NextDouble() * 10 + 5;

            }

            // Playback starts with song index 0, while currentSong is set to 1.
            MediaPlayer.Play(gs.gv.ingameSongs[0]);
            // Ambience plays as a looping instance at the current sound volume and is kept in
            // ambientLoop.
            ambientLoop = gs.gv.ambience.CreateInstance();
            ambientLoop.IsLooped = true;
            ambientLoop.Volume = gs.soundVolume;
            ambientLoop.Play();
            gs.currentTime = 0;
            updateThreadCounter = 0;
            // A new int array is all zeros, which would read as tower type 0 in every cell, so
            // clearGridTypes must follow to mark each cell -1.
            gridTypes = new int[20, 20];
            clearGridTypes();
            gs.cannonCount = gs.aaCount = gs.wallCount = 0;
            gs.adjacentTowers = false;

            // Called here on the still-empty list; addTowerAfterCheck calls it again after each
            // build.
            gs.gv.render.sortTowerLists(ref gs.towerData);
        }

        /// <summary>
        /// Runs instead of normal control while paused: an armed Start press saves stats, unpauses
        /// and resets each tower's timer.
        /// </summary>
        public void doPauseControl()
        {
            GamePadState padState = GamePad.GetState(gs.playerpad);

            // The start button resumes the game.
            if (padState.Buttons.Start == ButtonState.Pressed && Button_Start_Released)
            {
                Button_Start_Released = false;
                
                SaveData.SaveStats();
                gs.gamePaused = false;

                foreach (Tower t in gs.towerData)
                {
                    t.resetTimer();
                }
            }

            // Start is re-armed only after it is seen up, so the press that resumed cannot
            // immediately pause again in doControl.
            GamePadState state = GamePad.GetState(gs.playerpad);
            if (state.Buttons.Start == ButtonState.Released)
            {
                Button_Start_Released = true;
            }

        }

        /// <summary>
        /// Order matters: edge flags are refreshed first, then pause, the tutorial message block,
        /// camera, cursor, action labels, and finally the button actions that read those labels.
        /// </summary>
        public void doControl(GameTime gameTime)
        {
            DateTime t = DateTime.Now;
            // Frame time in seconds; at 60 frames per second dT is about 0.0167.
            float dT = gameTime.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond;

                        
            if (GamePad.GetState(gs.playerpad).Triggers.Right == 0)
            {
                Button_RT_Released = true;
            }
            if (GamePad.GetState(gs.playerpad).Triggers.Left == 0)
            {
                Button_LT_Released = true;
            }
            if (GamePad.GetState(gs.playerpad).Buttons.A == ButtonState.Released)
            {
                Button_A_Released = true;
            }
            if (GamePad.GetState(gs.playerpad).Buttons.B == ButtonState.Released)
            {
                Button_B_Released = true;
            }
            if (GamePad.GetState(gs.playerpad).Buttons.X == ButtonState.Released)
            {
                Button_X_Released = true;
            }
            if (GamePad.GetState(gs.playerpad).Buttons.Y == ButtonState.Released)
            {
                Button_Y_Released = true;
            }
            if (GamePad.GetState(gs.playerpad).Buttons.RightShoulder == ButtonState.Released)
            {
                Button_RS_Released = true;
            }
            if (GamePad.GetState(gs.playerpad).Buttons.Start == ButtonState.Released)
            {
                Button_Start_Released = true;
            }
            // The DPad counts as released when no direction is held, or once the repeat timer has
            // expired, which turns a held DPad into auto-repeat.
            if (GamePad.GetState(gs.playerpad).DPad.Right != ButtonState.Pressed &&
                GamePad.GetState(gs.playerpad).DPad.Left != ButtonState.Pressed &&
                GamePad.GetState(gs.playerpad).DPad.Up != ButtonState.Pressed &&
                GamePad.GetState(gs.playerpad).DPad.Down != ButtonState.Pressed)
            {
                Dpad_released = true;
            }
            else if (t.Ticks > controlDelayTimer)
            {
                Dpad_released = true;
            }

            
            // While paused only Start is handled; the edge flags above are still kept current.
            if (gs.gamePaused)
            {
                doPauseControl();
                return;
            }
            
            // Pausing clears the Start flag, and doPauseControl needs it true, so the same press
            // cannot also unpause.
            if (GamePad.GetState(gs.playerpad).Buttons.Start == ButtonState.Pressed && Button_Start_Released)
            {
                Button_Start_Released = false;
                gs.gamePaused = true;
            }

            // A tutorial message blocks all further input, though Start can still pause.
            if (gs.isTutorial && gs.tutorial.messageShowing)
            {
                return;
            }

            if (Math.Abs(GamePad.GetState(gs.playerpad).ThumbSticks.Right.Y) > 0.3f && !contextMenu.isOpen)
            {
                if (!gs.isTutorial || gs.tutorial.buttonDisables[(int)Tutorial.tutorialStage.button.YAXIS] == false)
                {
                    // Pitch moves 20 units per second at full stick; e.g. stick Y 1.0 with dT
                    // 0.0167 lowers it by about 0.33. It is clamped to 8–15, or to 6–20 in
                    // videoBuild.
                    gs.cameraPitch -= GamePad.GetState(gs.playerpad).ThumbSticks.Right.Y * dT * 20;

					if (!GameState.videoBuild)
					{
						if (gs.cameraPitch < 8)
						{
							gs.cameraPitch = 8;
						}
						if (gs.cameraPitch > 15)
						{
							gs.cameraPitch = 15;
						}
					}
					else
					{
						if (gs.cameraPitch < 6)
						{
							gs.cameraPitch = 6;
						}
						if (gs.cameraPitch > 20)
						{
							gs.cameraPitch = 20;
						}
					}
                }
            }

            // 0.3 is the stick dead zone; smaller deflections leave the camera alone.
            if (Math.Abs(GamePad.GetState(gs.playerpad).ThumbSticks.Right.X) > 0.3f && !contextMenu.isOpen &&
                (!gs.isTutorial || gs.tutorial.buttonDisables[(int)Tutorial.tutorialStage.button.XAXIS] == false))
            {
				if (!GameState.videoBuild || (GameState.videoBuild && IngameView.videoBuildCameraMode == 0))
				{
					// Rotation turns 120 degrees per second at full stick and, outside videoBuild,
					// is clamped to ±90.
					gs.cameraRotate += GamePad.GetState(gs.playerpad).ThumbSticks.Right.X * dT * 120;

					if (!GameState.videoBuild)
					{
						if (gs.cameraRotate < -90)
						{
							gs.cameraRotate = -90;
						}
						if (gs.cameraRotate > 90)
						{
							gs.cameraRotate = 90;
						}
					}
				}
            }
			else
			{
				if (!GameState.videoBuild)
				{
					// Without stick input the rotation eases back toward 0 by 5% per call, e.g.
					// 90, 85.5, 81.2; the decay is per call and not scaled by dT.
					gs.cameraRotate *= 0.95f;
				}
			}

            bool keyBeingTouched = false;
            float moveX = 0;
            float moveY = 0;

            // && binds tighter than ||, so a direction fires on any stick push once the repeat
            // timer has expired, on the arrow key while Game1.AllKeysUp is set, or on the DPad
            // while Dpad_released.
            if (GamePad.GetState(gs.playerpad).ThumbSticks.Left.Y > 0 && t.Ticks > controlDelayTimer || (Keyboard.GetState().IsKeyDown(Keys.Up) && Game1.AllKeysUp) || GamePad.GetState(gs.playerpad).DPad.Up == ButtonState.Pressed && Dpad_released)
            {
                if (!gs.isTutorial || gs.tutorial.buttonDisables[(int)Tutorial.tutorialStage.button.CURSOR] == false)
                {
                    if (!contextMenu.isOpen)
                    {
                        Game1.AllKeysUp = false;
                        keyBeingTouched = true;
                        // The stick value is used as an analog speed. DPad or key input overrides
                        // it with 1.1 and zeroes the fine offsets, so at zero camera rotation one
                        // press crosses exactly one cell boundary.
                        moveY = GamePad.GetState(gs.playerpad).ThumbSticks.Left.Y;
                        
                        if (GamePad.GetState(gs.playerpad).DPad.Up == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Up))
                        {
                            moveY = 1.1f;
                            gs.cursorFineY = 0;
                            gs.cursorFineX = 0;
                            Dpad_released = false;
                        }
                    }
                }
            }
            if (GamePad.GetState(gs.playerpad).ThumbSticks.Left.Y < 0 && t.Ticks > controlDelayTimer || (Keyboard.GetState().IsKeyDown(Keys.Down) && Game1.AllKeysUp) || GamePad.GetState(gs.playerpad).DPad.Down == ButtonState.Pressed && Dpad_released)
            {
                if (!gs.isTutorial || gs.tutorial.buttonDisables[(int)Tutorial.tutorialStage.button.CURSOR] == false)
                {
                    if (!contextMenu.isOpen)
                    {
                        Game1.AllKeysUp = false;
                        keyBeingTouched = true;
                        // Same as up, mirrored: a digital press sets -1.1 and zeroes the fine
                        // offsets.
                        moveY = GamePad.GetState(gs.playerpad).ThumbSticks.Left.Y;
                        if (GamePad.GetState(gs.playerpad).DPad.Down == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Down))
                        {
                            moveY = -1.1f;
                            gs.cursorFineY = 0;
                            gs.cursorFineX = 0;
                            Dpad_released = false;
                        }
                    }
                }
            }
            if (GamePad.GetState(gs.playerpad).ThumbSticks.Left.X > 0 && t.Ticks > controlDelayTimer || (Keyboard.GetState().IsKeyDown(Keys.Right) && Game1.AllKeysUp) || GamePad.GetState(gs.playerpad).DPad.Right == ButtonState.Pressed && Dpad_released)
            {
                if (!gs.isTutorial || gs.tutorial.buttonDisables[(int)Tutorial.tutorialStage.button.CURSOR] == false)
                {
                    if (!contextMenu.isOpen)
                    {
                        Game1.AllKeysUp = false;
                        keyBeingTouched = true;
                        // Horizontal steps follow the same rule, with the stick X value or +1.1
                        // for a digital press.
                        moveX = GamePad.GetState(gs.playerpad).ThumbSticks.Left.X;
                        if (GamePad.GetState(gs.playerpad).DPad.Right == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Right))
                        {
                            moveX = 1.1f;
                            gs.cursorFineY = 0;
                            gs.cursorFineX = 0;
                            Dpad_released = false;
                        }
                    }
                }
            }
            if (GamePad.GetState(gs.playerpad).ThumbSticks.Left.X < 0 && t.Ticks > controlDelayTimer || (Keyboard.GetState().IsKeyDown(Keys.Left) && Game1.AllKeysUp) || GamePad.GetState(gs.playerpad).DPad.Left == ButtonState.Pressed && Dpad_released)
            {
                if (!gs.isTutorial || gs.tutorial.buttonDisables[(int)Tutorial.tutorialStage.button.CURSOR] == false)
                {
                    if (!contextMenu.isOpen)
                    {
                        Game1.AllKeysUp = false;
                        keyBeingTouched = true;
                        // Leftward steps set -1.1 for a digital press.
                        moveX = GamePad.GetState(gs.playerpad).ThumbSticks.Left.X;
                        if (GamePad.GetState(gs.playerpad).DPad.Left == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Left))
                        {
                            moveX = -1.1f;
                            gs.cursorFineY = 0;
                            gs.cursorFineX = 0;
                            Dpad_released = false;
                        }
                    }
                }
            }


            // Rotates the input by the negated camera angle so the cursor moves relative to the
            // view. At rotate 90, cos is 0 and sin is -1, so pushing up (moveY 1) adds 1 to fineX
            // and pushing right subtracts from fineY.
            gs.cursorFineX += moveX * (float)Math.Cos(MathHelper.ToRadians(gs.cameraRotate) * -1) - moveY * (float)Math.Sin(MathHelper.ToRadians(gs.cameraRotate) * -1);
            gs.cursorFineY += moveX * (float)Math.Sin(MathHelper.ToRadians(gs.cameraRotate) * -1) + moveY * (float)Math.Cos(MathHelper.ToRadians(gs.cameraRotate) * -1);

            // Carry: when a fine offset reaches ±1 it loses one unit and the cell index steps
            // once, clamped to 0..MAPWIDTH-1 or 0..MAPHEIGHT-1; at an edge the fine offset is
            // still reduced.
            if (gs.cursorFineX <= -1)
            {
                gs.cursorFineX++;
                if (gs.cursorX > 0)
                {
                    gs.cursorX--;
                }
            }
            if (gs.cursorFineX >= 1)
            {
                gs.cursorFineX--;
                if (gs.cursorX < gs.MAPWIDTH - 1)
                {
                    gs.cursorX++;
                }
            }
            if (gs.cursorFineY <= -1)
            {
                gs.cursorFineY++;
                if (gs.cursorY > 0)
                {
                    gs.cursorY--;
                }
            }
            if (gs.cursorFineY >= 1)
            {
                gs.cursorFineY--;
                if (gs.cursorY < gs.MAPHEIGHT - 1)
                {
                    gs.cursorY++;
                }
            }

            // The repeat timer is rearmed only when a direction was accepted: 50 ms is 500,000
            // ticks, and 2,000,000 ticks while the DPad is held.
            if (keyBeingTouched)
            {
                long delay = controlDelay * TimeSpan.TicksPerMillisecond;
                if (!Dpad_released)
                {
                    // holding down
                    delay *= 4;
                }
                controlDelayTimer = t.Ticks + delay;
                blockSquare = false;
            }

            // Labels are rebuilt before the buttons are read; an empty label means the action is
            // unavailable, so the strings double as gates below.
            getAndSetPlayerActions();

            if (GamePad.GetState(gs.playerpad).Buttons.A == ButtonState.Pressed &&
                Button_A_Released &&
                gs.actionForA != "" && !contextMenu.isOpen)
            {
                Button_A_Released = false;

                gs.Key_Enter_Released = false;
                // A builds gs.lastTower, the repeat-build type, and only on a cell free of towers,
                // blocks and ground enemies.
                if (!isSpaceOccupied(gs.cursorX, gs.cursorY, true))
                {
                    addTower(gs.cursorX, gs.cursorY, gs.lastTower);
                }
            }

            if (GamePad.GetState(gs.playerpad).Buttons.B == ButtonState.Pressed &&
                Button_B_Released &&
                gs.actionForB != "" && !contextMenu.isOpen)
            {
                Button_B_Released = false;
                
                Sound.Play("sell", gs.soundVolume);
                // The B label is set only when a tower is under the cursor, so
                // currentHighlightTower is that tower here; the actual sale follows from
                // isSelling.
                currentHighlightTower.isSelling = true;
            }

            if (GamePad.GetState(gs.playerpad).Buttons.X == ButtonState.Pressed &&
                Button_X_Released &&
                gs.actionForX != "" && !contextMenu.isOpen)
            {
                // The X label requires currentLevel below 4, so this index is at most 4; the label
                // does not check cash, which is why cash is tested again here.
                int potentialCost = Tower.types[currentHighlightTower.typeNumber, currentHighlightTower.currentLevel + 1].buildCost;

                Button_X_Released = false;
                
                if (gs.cash >= potentialCost)
                {
                    gs.cash -= potentialCost;
                    gs.gv.game.rText.Add(new RiseText(gs.gv, new Vector3(gs.cursorX, gs.cursorY, 1), "-" + potentialCost, Color.Orange));

                    currentHighlightTower.UpgradeMe();
                    Sound.Play("upgrade", gs.soundVolume);
                    Particles.AddBurstType2(2, new Vector3(gs.cursorX, gs.cursorY, 0.5f), new Vector3(1,1,1), 25, 0.5f, 5f, false);
                }
            }

            if (GamePad.GetState(gs.playerpad).Buttons.Y == ButtonState.Pressed &&
                Button_Y_Released &&
                gs.actionForY != "" && !contextMenu.isOpen)
            {
                Button_Y_Released = false;

                // Y toggles repairing on or off.
                if (currentHighlightTower.isRepairing)
                {
                    currentHighlightTower.isRepairing = false;
                }
                else
                {
                    currentHighlightTower.isRepairing = true;
                }
            }

            // Any left-trigger pressure counts; Space is accepted only while Game1.AllKeysUp is
            // set. The LT label is blanked during a wave alert or a tutorial lock.
            if (GamePad.GetState(gs.playerpad).Triggers.Left > 0 || (Keyboard.GetState().IsKeyDown(Keys.Space) && Game1.AllKeysUp))
            {
                if (gs.actionForLT != "" && Button_LT_Released)
                {
                    EnemyWave.nextWave(gs);
                    Button_LT_Released = false;

                }
            }

            // The menu stays shown while RT or LeftShift is held, with Show called on every frame;
            // releasing, or an empty RT label, hides it.
            if (GamePad.GetState(gs.playerpad).Triggers.Right > 0 || Keyboard.GetState().IsKeyDown(Keys.LeftShift))
            {
                if (gs.actionForRT != "")
                {
                    contextMenu.Show(new Vector3(gs.cursorX, gs.cursorY, 0));
                    Button_RT_Released = false;
                }
                else
                {
                    contextMenu.Hide();
                }
            }
            else
            {
                contextMenu.Hide();
            }

            // The super weapon fires only when owned, charging is true and the countdown is 0;
            // firing sets the countdown to 180 and creates a SuperWeapon at the current level.
            if (GamePad.GetState(gs.playerpad).Buttons.RightShoulder == ButtonState.Pressed && Button_RS_Released)
            {
                if (gs.hasSuperWeapon)
                {
                    if (gs.superWeaponCharging)
                    {
                        if (gs.superWeaponCountDown == 0)
                        {
                            Button_RS_Released = false;

                            gs.superWeaponCountDown = 180;

                            gs.superWeapon = new SuperWeapon(gs.superWeaponLevel, gs);

                            if (!gs.isTutorial)
                            {
                                // Usage stats are counted per level 1 to 3, outside the tutorial
                                // only.
                                switch (gs.superWeaponLevel)
                                {
                                    case 1: SaveData.currentStats.airStrikeCount++; break;
                                    case 2: SaveData.currentStats.carpetBombCount++; break;
                                    case 3: SaveData.currentStats.tacticalNukeCount++; break;
                                }
                                SaveData.CheckStats();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears Astar's path grid after the map changes, as after each build.
        /// </summary>
        public void redoPaths()
        {
			Astar.resetPathGrid();
        }

        // Update is called once per frame
		public void Update(GameTime gameTime)
        {

            // While paused nothing in the simulation advances.
            if (gs.gamePaused)
            {
                return;
            }

            // In the tutorial the simulation freezes while a message shows, but the super weapon
            // and the tutorial itself keep updating.
            if (!gs.isTutorial)
            {
                Projectile.StaticUpdate(gameTime);
                Enemy.StaticUpdate(gameTime);
				EnemyWave.Update(gameTime);
            }
            else if (!gs.tutorial.messageShowing)
            {
                Projectile.StaticUpdate(gameTime);
                Enemy.StaticUpdate(gameTime);
				EnemyWave.Update(gameTime);
            }

            if (gs.superWeapon != null)
            {
                gs.superWeapon.Update(gs, gameTime);

                // A finished weapon is dropped so a new one can be created by the next fire.
                if (gs.superWeapon.weaponComplete)
                {
                    gs.superWeapon = null;
                }
            }

            if (gs.isTutorial && gs.tutorial != null)
            {
                gs.tutorial.Update(gameTime);
            }

            // Gives up the rest of this thread's time slice.
            Thread.Sleep(0);
        }

        /// <summary>
        /// Overload without the enemy check; map 'P' cells then count as free.
        /// </summary>
        public bool isSpaceOccupied(int x, int y)
        {
            return isSpaceOccupied(x, y, false);
        }

        /// <summary>
        /// Returns true when a tower cannot go at (x, y). Column -1 or less is free only on a row
        /// matching one of the four entrance squares, and columns past the width only on an exit
        /// row. Rows outside the map are always occupied.
        /// </summary>
        public bool isSpaceOccupied(int x, int y, bool includeEnemyCheck)
        {
            if (x <= -1)
            {
                // check for entrances
                for (int i = 0; i < 4; i++)
                {
                    if ((int)gs.gv.entranceSquares[i].Y == y)
                    {
                        return false;
                    }
                }
                return true;
            }
            if (x >= gs.MAPWIDTH)
            {
                for (int i = 0; i < 4; i++)
                {
                    if ((int)gs.gv.exitSquares[i].Y == y)
                    {
                        return false;
                    }
                }
                return true;
            }
            if (y < 0 || y >= gs.MAPHEIGHT)
            {
                return true;
            }

            // for rubble and precise buildings
            if (gs.gv.gridBlockData[y].Substring(x, 1) == "B")
            {
                return true;
            }

            if (gs.gv.gridBlockData[y].Substring(x, 1) == "P")
            {
                if (includeEnemyCheck)
                {
                    return true;
                }
            }

            
            if (includeEnemyCheck)
            {
                // Ground enemies occupy both their current cell and the next one along their
                // direction; air units never block.
                for (int i = 0; i < gs.enemyData.Count; i++)
                {
                    if (!gs.enemyData[i].type.airUnit)
                    {
                        if (gs.enemyData[i].posx == x && gs.enemyData[i].posy == y)
                        {
                            return true;
                        }
                        
                        if (gs.enemyData[i].posx + gs.enemyData[i].dirx == x && gs.enemyData[i].posy + gs.enemyData[i].diry == y)
                        {
                            return true;
                        }
                    }
                }
            }
            
            // Finally, any tower type stored in gridTypes blocks the cell.
            if (gridTypes[x, y] != -1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// Path cost is 1 plus the truncated influence at the cell, e.g. influence 2.7 gives 3;
        /// cells off the map cost 1.
        /// </summary>
        public int getSquareCostMultiplier(int x, int y)
        {
            int cost = 1;

            if (x >= 0 && x < gs.MAPWIDTH && y >= 0 && y < gs.MAPHEIGHT)
            {
                cost += (int)Enemy.influenceMap[x,y];
            }

            return cost;
        }

        /// <summary>
        /// Linear scan returning the first tower at the cell, skipping null entries; null when
        /// none.
        /// </summary>
        public Tower whatTowerIsHere(int x, int y)
        {
            for (int i = 0; i < gs.towerData.Count; i++)
            {
                if (gs.towerData[i] != null)
                {
                    if (gs.towerData[i].posx == x && gs.towerData[i].posy == y)
                    {
                        return gs.towerData[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Bounds are fixed at 0..19 to match the array size; off-map returns -1, the same value as
        /// an empty cell.
        /// </summary>
        public int whatTowerTypeIsHere(int x, int y)
        {
            if (x < 0 || x > 19 || y < 0 || y > 19)
            {
                return -1;
            }

            return gridTypes[x, y];
        }

        public void clearGridTypes()
        {
            for (int a = 0; a < 20; a++)
            {
                for (int b = 0; b < 20; b++)
                {
                    gridTypes[a, b] = -1;
                }
            }
        }

        /// <summary>
        /// Static, so these are shared by all ModelGame instances, and addTowerAfterCheck uses
        /// whatever values were stored last.
        /// </summary>
        static int addTowerX, addTowerY, addTowerType;
        public void addTower(int x, int y, int towerType)
        {
            addTowerX = x;
            addTowerY = y;
            addTowerType = towerType;

            // Astar decides whether blocking this square is allowed; if not, nothing is built or
            // charged.
            if (Astar.isNotBlocked(x, y))
            {
                addTowerAfterCheck();

            }
            else
            {
                blockSquare = false;
            }

            
        }

        public void addTowerAfterCheck()
        {
            // No cash check here; the A label is only offered when the type is affordable.
            Tower t = new Tower(addTowerX, addTowerY, addTowerType);
            
            gridTypes[addTowerX, addTowerY] = addTowerType;
            
            gs.towerData.Add(t);

            // The cost text and particle burst use the cursor cell rather than
            // addTowerX/addTowerY; from doControl these are the same square.
            gs.gv.game.rText.Add(new RiseText(gs.gv, new Vector3(gs.cursorX, gs.cursorY, 1), "-" + Tower.types[addTowerType, 0].buildCost, Color.Orange));

            gs.cash -= Tower.types[addTowerType, 0].buildCost;

            Sound.Play("placement", gs.soundVolume);
            Particles.AddBurstType2(2, new Vector3(gs.cursorX, gs.cursorY, 0.5f), new Vector3(1, 1, 0), 25, 0.15f, 3, false);

            // The grid changed, so paths are reset after the tower is recorded.
            redoPaths();

            blockSquare = false;
            gs.lastTower = addTowerType;
            gs.gv.render.sortTowerLists(ref gs.towerData);

            // Building type 10 grants the super weapon at level 1, not yet charging, and clears
            // lastTower so A cannot repeat it.
            if (addTowerType == 10)
            {
                // superweapon
                gs.hasSuperWeapon = true;
                gs.superWeaponCharging = false;
                gs.superWeaponLevel = 1;
                gs.lastTower = -1; // no repeat build
            }

            // adjacent
            if (!gs.adjacentTowers)
            {
                // Sets the flag once any of the eight neighbouring cells holds a tower; the bounds
                // checks keep every index within 0..19.
                if (addTowerX > 0 && gridTypes[addTowerX-1, addTowerY] != -1)
                {
                    gs.adjacentTowers = true;
                }
                if (addTowerX < (20 - 1) && gridTypes[addTowerX + 1, addTowerY] != -1)
                {
                    gs.adjacentTowers = true;
                }
                if (addTowerY > 0 && gridTypes[addTowerX, addTowerY - 1] != -1)
                {
                    gs.adjacentTowers = true;
                }
                if (addTowerY < (20 - 1) && gridTypes[addTowerX, addTowerY + 1] != -1)
                {
                    gs.adjacentTowers = true;
                }
                if (addTowerY > 0 && addTowerX > 0 && gridTypes[addTowerX - 1, addTowerY - 1] != -1)
                {
                    gs.adjacentTowers = true;
                }
                if (addTowerY > 0 && addTowerX < (20 - 1) && gridTypes[addTowerX + 1, addTowerY - 1] != -1)
                {
                    gs.adjacentTowers = true;
                }
                if (addTowerY < (20 - 1) && addTowerX < (20 -1) && gridTypes[addTowerX + 1, addTowerY + 1] != -1)
                {
                    gs.adjacentTowers = true;
                }
                if (addTowerY < (20 - 1) && addTowerX > 0 && gridTypes[addTowerX - 1, addTowerY + 1] != -1)
                {
                    gs.adjacentTowers = true;
                }
            }

            // counts
            if (addTowerType == 0)
            {
                // Type 0 counts toward cannonCount, type 3 toward aaCount, and types 14 and above
                // toward wallCount.
                gs.cannonCount++;
            }
            if (addTowerType == 3)
            {
                gs.aaCount++;
            }
            if (addTowerType >= 14)
            {
                gs.wallCount++;
            }

            if (!gs.isTutorial && Tower.types[addTowerType, 0].nonModel == "")
            {
                // The built-tower stat counts only outside the tutorial and for types whose
                // nonModel is empty.
                SaveData.currentStats.towerBuiltCount++;
                SaveData.CheckStats();
            }
        }

        /// <summary>
        /// Rebuilds every action label from scratch on each call; LT defaults to "next wave" and is
        /// cleared below when unavailable.
        /// </summary>
        public void getAndSetPlayerActions()
        {
            gs.actionForA = "";
            gs.actionForX = "";
            gs.actionForY = "";
            gs.actionForB = "";
            
            gs.actionForRT = "";

            gs.actionForLT = "next wave";

           
            
            squareTower = whatTowerIsHere(gs.cursorX, gs.cursorY);
            
            if (squareTower == null)
            {
                // On an empty cell, repeat build is offered only when a previous type exists and
                // its level-0 cost is within cash; the cell can still be blocked, which is checked
                // when A is pressed.
                if (gs.lastTower != -1 && Tower.types[gs.lastTower, 0].buildCost <= gs.cash)
                {
                    gs.actionForA = "repeat build (" + Tower.types[gs.lastTower, 0].buildCost + ")";
                }


                gs.actionForRT = "build menu";
                
            }

            if (squareTower != null)
            {
                // Only fully built towers that are not being sold get upgrade, sell or repair
                // labels.
                if (squareTower.buildPercent == 1)
                {
                    if (squareTower.isSelling == false)
                    {

                        // try upgrade
                        if (squareTower.currentLevel < 4 && Tower.types[squareTower.typeNumber, squareTower.currentLevel + 1].modelNum > -1)
                        {
                            
                            // An upgrade is offered below level 4 when the next level has a model.
                            // Type 10's first and second upgrades also need unlocks 5 and 7.
                            gs.actionForX = "upgrade (" + Tower.types[squareTower.typeNumber, squareTower.currentLevel + 1].buildCost + ")";

                            if (squareTower.typeNumber == 10 && SaveData.isUnlocked(5) == false && squareTower.currentLevel == 0)
                            {
                                // next level not unlocked
                                gs.actionForX = "";
                            }
                            if (squareTower.typeNumber == 10 && SaveData.isUnlocked(7) == false && squareTower.currentLevel == 1)
                            {
                                // next level not unlocked
                                gs.actionForX = "";
                            }
                        }

                        // try sell
                        int towerCost = 0;
                        // Sums the build cost of every level reached. E.g. costs 20 and 30 give
                        // 50, and ceil(50 / 3) is 17; before the first wave (currentWave -1) the
                        // full 50 is refunded.
                        for (int i = 0; i <= squareTower.currentLevel; i++)
                        {
                            towerCost += Tower.types[squareTower.typeNumber,i].buildCost;
                        }

                        int sellValue = (int)Math.Ceiling(towerCost / 3.0);

                        if (EnemyWave.currentWave == -1)
                        {
                            sellValue = towerCost;
                        }


                        gs.actionForB = "sell ("+ sellValue + ")";


                        // try repair
                        if (squareTower.currentHealth < squareTower.maxHealth && squareTower.isRepairing == false && gs.cash > 0)
                        {
                            gs.actionForY = "repair";
                        }
                        if (squareTower.currentHealth < squareTower.maxHealth && squareTower.isRepairing == true)
                        {
                            gs.actionForY = "stop repair";
                        }
                    }
                }

                // Updated only when a tower is under the cursor; on an empty cell it keeps the
                // previous tower.
                currentHighlightTower = squareTower;
            }


            // Tutorial locks blank LT, RT, A, B and X labels; the Y label has no lock here.
            if (gs.isTutorial)
            {
                if (gs.tutorial.buttonDisables[(int)Tutorial.tutorialStage.button.LTRIG])
                {
                    gs.actionForLT = "";
                }
                if (gs.tutorial.buttonDisables[(int)Tutorial.tutorialStage.button.RTRIG])
                {
                    gs.actionForRT = "";
                }
                if (gs.tutorial.buttonDisables[(int)Tutorial.tutorialStage.button.A])
                {
                    gs.actionForA = "";
                }
                if (gs.tutorial.buttonDisables[(int)Tutorial.tutorialStage.button.B])
                {
                    gs.actionForB = "";
                }
                if (gs.tutorial.buttonDisables[(int)Tutorial.tutorialStage.button.X])
                {
                    gs.actionForX = "";
                }
            }
            // While the wave alert shows, LT cannot start the next wave.
            if (EnemyWave.waveReadyDisplay > 0)
            {
                // wave alert is blocking it...no cheating
                gs.actionForLT = "";
            }
        }

    }
}
