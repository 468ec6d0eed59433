/*
 * Acts as the central store and state machine for the game. setGameState tears down the screen
 * being left: it kills its view and, when leaving GAME, stops the enemy pathfinding and tower
 * threads. It then builds the model for the screen being entered, and on entering GAME it points
 * the static gs fields of Enemy, Particles, Projectile, Tower, EnemyWave and Astar at the new game
 * model's state. Update forwards each frame to the active model's control and update methods, then
 * re-arms per-input "released" flags once the matching button, trigger, key or mouse button is up.
 * The public play fields are read and written by the models and views.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace Invasion_Defender
{
    class GameState
    {
        /// <summary>
        /// Values must stay consecutive, because nextGameState adds one to the integer value.
        /// PRELOADER is 0, INTRO 1, GAME 2 and GAMEOVER 3.
        /// </summary>
        public enum g_state
        {
            PRELOADER = 0,
            INTRO = 1,
            GAME,
            GAMEOVER,
        }
        
        public Game targetGame;
        public GameView gv;
        public ModelIntro mIntro;
        public ModelGame mGame;
        public Tutorial tutorial;
        /// <summary>
        /// Static, so each new GameState replaces the instance every other class sees through this
        /// field.
        /// </summary>
        public static SaveData savedata;
        public ModelGameOver mGameOver;

        public long currentTime;
        
        public g_state currentState;
        public bool gamePaused = false;

        public float cameraPitch = 0;
        public float cameraRotate = 0;


        public int cursorX = 0;
        public int cursorY = 0;
        public float cursorFineX = 0;
        public float cursorFineY = 0;

        public int MAPWIDTH;
        public int MAPHEIGHT;
        
        public List<Tower> towerData;
        public List<Enemy> enemyData;
        public List<Projectile> projectileData;
        /// <summary>
        /// setGameState does not reset level, lives, cash or score when a game starts, so whoever
        /// starts a game sets them.
        /// </summary>
        public int level;
        public int lives;
        public int cash;
        public int score = 0;
        public bool hasSuperWeapon=false;
        public bool superWeaponCharging = false;
        public float superWeaponCountDown=0;
        public int superWeaponLevel;

        public SuperWeapon superWeapon;

        public int lastTower = 0;

        public static bool videoBuild = false;
        
#region Controls
        /// <summary>
        /// Chooses the pad for the A, B, Start and trigger flags in Update. The numbered flags
        /// below always read pads One to Four by fixed index, whatever this is set to.
        /// </summary>
        public PlayerIndex playerpad = PlayerIndex.One;
        public String actionForA;
        public String actionForB;
        public String actionForX;
        public String actionForY;
        public String actionForLT;
        public String actionForRT;
        /// <summary>
        /// Update only ever sets these flags to true, once their input is seen up. Any code that
        /// sets one false on a press will see it stay false until the input is released.
        /// </summary>
        public bool Button_B_Released = true;
        public bool Button_Y_Released = true;
        public bool Button_X_Released = true;
        public bool Button_RT_Released = true;
        public bool Button_LT_Released = true;
        public bool Button_Start_Released = true;
        public bool Button_A_Released = true;
        public bool Button_Start1_Released = true;
        public bool Button_A1_Released = true;
        public bool Button_Y1_Released = true;
        public bool Button_Start2_Released = true;
        public bool Button_A2_Released = true;
        public bool Button_Y2_Released = true; 
        public bool Button_Start3_Released = true;
        public bool Button_A3_Released = true;
        public bool Button_Y3_Released = true;
        public bool Button_Start4_Released = true;
        public bool Button_A4_Released = true;
        public bool Button_Y4_Released = true;
        public bool Key_Enter_Released = true;
        public bool Key_Escape_Released = true;
        public bool Key_Up_Released = true;
        public bool Key_Down_Released = true;
        public bool Key_Left_Released = true;
        public bool Key_Right_Released = true;
        public bool Left_Mouse_Released = true;
        
#endregion

#region Settings
        public float soundVolume;
        public float musicVolume;
#endregion

        public GameState(Game g, GameView v)
        {
            targetGame = g;
            gv = v;
            // The SaveData gets a reference back to this state.
            savedata = new SaveData(this);
        }

#region InitializationAndState
        public void Initialize()
        {
            // Only music volume is pushed to MediaPlayer here. soundVolume is passed to each
            // Sound.Play call instead.
            soundVolume = 0.6f;
            musicVolume = 0.5f;
            MediaPlayer.Volume = musicVolume;
        }

        public void nextGameState()
        {
            // Wraps past the end: GAMEOVER (3) + 1 gives 4, which is greater than 3, so the next
            // state becomes INTRO. PRELOADER is therefore reached only by an explicit setGameState
            // call.
            g_state state = (g_state)((int)currentState + 1);
            if ((int)state > (int)g_state.GAMEOVER)
            {
                state = g_state.INTRO;
            }
            setGameState(state);
        }

        public void setGameState(g_state state)
        {
            // This switch reads the old state, so it has to run before currentState is overwritten
            // below. Calling this with the current state tears that screen down and rebuilds it;
            // GAME to GAME stops and restarts both threads.
            switch (currentState)
            {
                case g_state.INTRO:
                    gv.intro.Kill();
                    break;
                case g_state.GAME:
                    // The worker threads are stopped before the game view is killed.
                    Enemy.StopAstarThread();
                    Tower.StopTowerThread();
                    gv.game.Kill();
                    break;
                case g_state.GAMEOVER:
                    Projectile.clearGlows();
                    gv.gameOver.Kill();
                    break;
            }
            currentState = state;
            switch (state)
            {
                case g_state.PRELOADER:
                    break;
                case g_state.INTRO:
                    // Leaving GAME does not stop the ambient loop in the teardown above, so it is
                    // stopped here before mGame is dropped.
                    if (mGame != null)
                    {
                        mGame.ambientLoop.Stop();
                    }
                    // All models are cleared so that only the intro model stays referenced.
                    mIntro = null;
                    mGame = null;
                    tutorial = null;
                    mGameOver = null;
                    mIntro = new ModelIntro(targetGame, this);
                    Particles.gs = mIntro.gs;
                    IntroView.tickerPosition = 0;
                    break;
                case g_state.GAME:

                    mGame = null;
                    mGameOver = null;
                    mGame = new ModelGame(targetGame, this);
                    // isTutorial is read only at this moment, so it must be set before entering
                    // GAME.
                    if (isTutorial)
                    {
                        tutorial = new Tutorial(this, gv);
                    }
                    
                    mGame.gs.cameraPitch = 10;
                    mGame.gs.gv.game.Pitch = 18;
                    mGame.gs.cameraRotate = 0;
                    // Super weapon state is reset on every game start. The level restarts at 1 and
                    // any previous weapon object is discarded.
                    hasSuperWeapon = false;
                    superWeaponCountDown = 0;
                    superWeaponCharging = false;
                    superWeaponLevel = 1;
                    superWeapon = null;
                    // The static gs pointers are all assigned, and the path grid reset, before the
                    // pathfinding and tower threads start below. That way those classes start on
                    // the new game's state rather than the previous one.
                    Enemy.gs = mGame.gs;
                    Enemy.flyingCount = 0;
                    Particles.gs = mGame.gs;
                    Projectile.gs = mGame.gs;
                    Tower.gs = mGame.gs;
                    EnemyWave.gs = mGame.gs;
                    // A fresh queue drops any waves left over from a previous game.
                    EnemyWave.enemyQueue = new List<EnemyWave.type>();
                    Astar.gs = mGame.gs;
                    Astar.resetPathGrid();
                    Enemy.StartAstarThread();
                    Tower.StartTowerThread();
                    gv.game.Initialize();

                    // A new HUD is built for each game and bound to the new game state.
                    gv.hud = new HudView(gv.graphics, gv, mGame.gs);
                    gv.hud.Initialize();
                    break;
                case g_state.GAMEOVER:
                    // Same cleanup as INTRO: the ambient loop is stopped and all models are
                    // cleared before the game-over model is built.
                    if (mGame != null)
                    {
                        mGame.ambientLoop.Stop();
                    }
                    mIntro = null;
                    mGame = null;
                    tutorial = null;
                    mGameOver = null;
                    mGameOver = new ModelGameOver(targetGame, this);
                    gv.gameOver.Initialize(this);
                    break;
            }
        }
        #endregion

        public void Update(GameTime gameTime)
        {
            switch (currentState)
            {
                case g_state.INTRO:
                    // Intro input is ignored while GameView.LOADING is set.
                    if (!GameView.LOADING && mIntro != null)
                    {
                      mIntro.doControl(gv.intro);
                    }
                    break;
                case g_state.GAME:
                    // While the GamerServices guide overlay is visible, the game model neither
                    // updates nor reads controls. In GAME the model updates first and then reads
                    // input.
                    if(mGame != null && !Guide.IsVisible)
                        mGame.Update(gameTime);
                    if (mGame != null && !Guide.IsVisible)
                        mGame.doControl(gameTime);
                    break;
                case g_state.GAMEOVER:
                    // In GAMEOVER the order is reversed: input is read first, then the model
                    // updates.
                    if (mGameOver != null && !Guide.IsVisible)
                        mGameOver.doControl();
                    if (mGameOver != null && !Guide.IsVisible)
                        mGameOver.Update(gameTime);
                    break;
                case g_state.PRELOADER:
                        break;
            }
            {
                // This edge-detection block runs every frame in every state, PRELOADER included. A
                // trigger counts as released only at exactly 0, so a slightly pressed trigger
                // keeps its flag false.
                if (GamePad.GetState(playerpad).Triggers.Right == 0)
                {
                    Button_RT_Released = true;
                }
                if (GamePad.GetState(playerpad).Triggers.Left == 0)
                {
                    Button_LT_Released = true;
                }
                if (GamePad.GetState(playerpad).Buttons.B == ButtonState.Released)
                {
                    Button_B_Released = true;
                }
                if (GamePad.GetState(playerpad).Buttons.Start == ButtonState.Released)
                {
                    Button_Start_Released = true;
                }
                if (GamePad.GetState(playerpad).Buttons.A == ButtonState.Released)
                {
                    Button_A_Released = true;
                }
                // These checks cover each pad by fixed index, so a flag for a pad other than
                // playerpad is still re-armed.
                if (GamePad.GetState(PlayerIndex.One).Buttons.Start == ButtonState.Released)
                {
                    Button_Start1_Released = true;
                }
                if (GamePad.GetState(PlayerIndex.One).Buttons.A == ButtonState.Released)
                {
                    Button_A1_Released = true;
                }
                if (GamePad.GetState(PlayerIndex.Two).Buttons.Start == ButtonState.Released)
                {
                    Button_Start2_Released = true;
                }
                if (GamePad.GetState(PlayerIndex.Two).Buttons.A == ButtonState.Released)
                {
                    Button_A2_Released = true;
                }
                if (GamePad.GetState(PlayerIndex.Three).Buttons.Start == ButtonState.Released)
                {
                    Button_Start3_Released = true;
                }
                if (GamePad.GetState(PlayerIndex.Three).Buttons.A == ButtonState.Released)
                {
                    Button_A3_Released = true;
                }
                if (GamePad.GetState(PlayerIndex.Four).Buttons.Start == ButtonState.Released)
                {
                    Button_Start4_Released = true;
                }
                if (GamePad.GetState(PlayerIndex.Four).Buttons.A == ButtonState.Released)
                {
                    Button_A4_Released = true;
                }
                if (GamePad.GetState(PlayerIndex.One).Buttons.Y == ButtonState.Released)
                {
                    Button_Y1_Released = true;
                }
                if (GamePad.GetState(PlayerIndex.Two).Buttons.Y == ButtonState.Released)
                {
                    Button_Y2_Released = true;
                }
                if (GamePad.GetState(PlayerIndex.Three).Buttons.Y == ButtonState.Released)
                {
                    Button_Y3_Released = true;
                }
                if (GamePad.GetState(PlayerIndex.Four).Buttons.Y == ButtonState.Released)
                {
                    Button_Y4_Released = true;
                }
                if (Mouse.GetState().LeftButton == ButtonState.Released)
                {
                    Left_Mouse_Released = true;
                }
                if (Keyboard.GetState().IsKeyUp(Keys.Enter))
                {
                    Key_Enter_Released = true;
                }
                if (Keyboard.GetState().IsKeyUp(Keys.Escape))
                {
                    Key_Escape_Released = true;
                }
                if (Keyboard.GetState().IsKeyUp(Keys.Up))
                {
                    Key_Up_Released = true;
                }
                if (Keyboard.GetState().IsKeyUp(Keys.Down))
                {
                    Key_Down_Released = true;
                }
                if (Keyboard.GetState().IsKeyUp(Keys.Left))
                {
                    Key_Left_Released = true;
                }
                if (Keyboard.GetState().IsKeyUp(Keys.Right))
                {
                    Key_Right_Released = true;
                }
            }
        }

        /// <summary>
        /// Game over happens only when lives drops below zero. For example, 1 becomes 0 and play
        /// continues; the next loss makes it -1 and switches to GAMEOVER.
        /// </summary>
        public void loseALife()
        {
            lives--;
            // The sound plays before any state change, including the losing life.
            Sound.Play("lostlife", soundVolume);
            if (lives < 0)
            {
                setGameState(g_state.GAMEOVER);
            }

        }

        /// <summary>
        /// Cash is always added. Only outside the tutorial is it also added to the saved gold
        /// statistics, followed by a stats check.
        /// </summary>
        public void earnCash(int c)
        {
            if (!isTutorial)
            {
                SaveData.currentStats.goldEarned += c;
                SaveData.CheckStats();
            }

            cash += c;

        }

        /// <summary>
        /// Read by setGameState, to create the Tutorial, and by earnCash, to skip stats.
        /// </summary>
        public bool isTutorial = false;
        public bool isHardcore = false;
        public bool isCompleted = false;
        
        /// <summary>
        /// setGameState leaves these counters and adjacentTowers untouched when a game starts.
        /// </summary>
        public int cannonCount = 0;
        public int aaCount = 0;
        public int wallCount = 0;

        public bool adjacentTowers = false;
    }
}
