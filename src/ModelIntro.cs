/*
 * Handles controller and keyboard input for the title menus: menu 0 is the main menu, 1 is options
 * and 2 is the stats screen, and the view's selection picks the item. doControl reads the pads and
 * keyboard on each call and checks them against per-button released flags held in GameState. Once
 * a press is acted on it clears those flags, so the same press is not handled again while they
 * stay false. Main-menu items set up and advance the game state, open a sub-menu, or exit or show
 * purchase prompts. Options items change style, volumes and screen area, and the settings are
 * saved on leaving. The constructor starts the looping main theme if one is loaded.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Invasion_Defender
{
    class ModelIntro
    {

        Game targetGame;

        /// <summary>
        /// Shared game state; it supplies the view, the volumes and the button flags, and
        /// nextGameState advances it.
        /// </summary>
        public GameState gs=null;

        public ModelIntro(Game g, GameState state)
        {
            targetGame = g;
            gs = state;
            // Music starts only when the view has loaded a main theme; otherwise the menu runs
            // without music.
            if (gs.gv.mainTheme != null)
            {
                MediaPlayer.Play(gs.gv.mainTheme);
                MediaPlayer.IsRepeating = true;
            }
        }

        /// <summary>
        /// Completion callback for the permissions message box; it ends the asynchronous call
        /// started in the exit case.
        /// </summary>
        private void confirmwarning(IAsyncResult result)
        {
            Guide.EndShowMessageBox(result);
        }

        /// <summary>
        /// Processes one frame of menu input against the given view, changing its menu number,
        /// selection, stats page, sort mode and scroll position.
        /// </summary>
        public void doControl(IntroView iv)
        {

            // While the system guide overlay is open, all menu input is ignored.
            if (Guide.IsVisible)
                return;
            PlayerIndex controllingPlayer;
            SignedInGamer gamer;

            //---------------- stats screen stuff
            if (iv.menuNum == 2)
            {
                // Y pressed on any controller
                if ((GamePad.GetState(PlayerIndex.One).Buttons.Y == ButtonState.Pressed && gs.Button_Y1_Released)
                    || (GamePad.GetState(PlayerIndex.Two).Buttons.Y == ButtonState.Pressed && gs.Button_Y2_Released)
                    || (GamePad.GetState(PlayerIndex.Three).Buttons.Y == ButtonState.Pressed && gs.Button_Y3_Released)
                    || (GamePad.GetState(PlayerIndex.Four).Buttons.Y == ButtonState.Pressed && gs.Button_Y4_Released))
                {
                    // Sort mode can only change on the first stats page; on page 1 the Y press is
                    // ignored and its flags stay set.
                    if (iv.statPage == 0)
                    {
                        iv.medalSortMode++;
                        // Wraps past the last sort label back to 0; with three labels the modes
                        // run 0, 1, 2, 0.
                        if (iv.medalSortMode > iv.sortmodeStringList.Length - 1)
                            iv.medalSortMode = 0;
                        // Clearing every Y flag means this press is handled once, not again while
                        // the flags stay false.
                        gs.Button_Y_Released = gs.Button_Y1_Released = gs.Button_Y2_Released = gs.Button_Y3_Released = gs.Button_Y4_Released = false;
                        // Scroll restarts at the top because the list order has changed.
                        iv.medalScrollPosition = 0.0f;
                        Sound.Play("blip1", gs.soundVolume);
                        gs.Key_Escape_Released = false;
                    }
                }

                // A pressed on any controller
                if ((GamePad.GetState(PlayerIndex.One).Buttons.A == ButtonState.Pressed && gs.Button_A1_Released)
                    || (GamePad.GetState(PlayerIndex.Two).Buttons.A == ButtonState.Pressed && gs.Button_A2_Released)
                    || (GamePad.GetState(PlayerIndex.Three).Buttons.A == ButtonState.Pressed && gs.Button_A3_Released)
                    || (GamePad.GetState(PlayerIndex.Four).Buttons.A == ButtonState.Pressed && gs.Button_A4_Released))
                {
                    // Clearing the A flags here also keeps the start detection below from treating
                    // the same press as a menu confirm.
                    gs.Button_A_Released = gs.Button_A1_Released = gs.Button_A2_Released = gs.Button_A3_Released = gs.Button_A4_Released = false;
                    // Toggles between page 0 and page 1: 1 - 0 = 1 and 1 - 1 = 0.
                    iv.statPage = 1 - iv.statPage;
                    Sound.Play("blip1", gs.soundVolume);
                    iv.medalScrollPosition = 0.0f;
                }
            }

            // B pressed on any controller, to escape
            if ((GamePad.GetState(PlayerIndex.One).Buttons.B == ButtonState.Pressed
                    || GamePad.GetState(PlayerIndex.Two).Buttons.B == ButtonState.Pressed
                    || GamePad.GetState(PlayerIndex.Three).Buttons.B == ButtonState.Pressed
                    || GamePad.GetState(PlayerIndex.Four).Buttons.B == ButtonState.Pressed))
            {
                // B is not gated by a released flag, so it acts on every frame it is held. From
                // options, the settings are saved before returning, in the same way as the options
                // exit item.
                if (iv.menuNum == 1)
                {
                    SaveData.currentStats.musicVol = gs.musicVolume;
                    SaveData.currentStats.soundVol = gs.soundVolume;
                    SaveData.currentStats.styleNumber = gs.gv.currentStyle;
                    SaveData.currentStats.screenSize = new Rectangle(GameView.SAFEX, GameView.SAFEY, GameView.SWIDTH, GameView.SHEIGHT);
                    SaveData.SaveStats();
                }
                    // Every B press lands on the main menu with the first item selected, whatever
                    // menu was open.
                    iv.selection = 0;
                    iv.menuNum = 0;
                    gs.Key_Escape_Released = false;

            }


            // A pad counts only if its Start or A released flag is set. The keyboard path needs
            // Enter's released flag and Game1.AllKeysUp, which Game1.Update restores only when the
            // movement and action keys are all up.
            if ((GamePad.GetState(PlayerIndex.One).Buttons.Start == ButtonState.Pressed && gs.Button_Start1_Released) ||
                (GamePad.GetState(PlayerIndex.One).Buttons.A == ButtonState.Pressed && gs.Button_A1_Released) ||
                (GamePad.GetState(PlayerIndex.Two).Buttons.Start == ButtonState.Pressed && gs.Button_Start2_Released) ||
                (GamePad.GetState(PlayerIndex.Two).Buttons.A == ButtonState.Pressed && gs.Button_A2_Released) ||
                (GamePad.GetState(PlayerIndex.Three).Buttons.Start == ButtonState.Pressed && gs.Button_Start3_Released) ||
                (GamePad.GetState(PlayerIndex.Three).Buttons.A == ButtonState.Pressed && gs.Button_A3_Released) ||
                (GamePad.GetState(PlayerIndex.Four).Buttons.Start == ButtonState.Pressed && gs.Button_Start4_Released) ||
                (GamePad.GetState(PlayerIndex.Four).Buttons.A == ButtonState.Pressed && gs.Button_A4_Released) ||
                (Game1.AllKeysUp  && (
                Keyboard.GetState().IsKeyDown(Keys.Enter) && gs.Key_Enter_Released ))
                )
            {
                // Blocks further keyboard confirms until Game1 sees every listed key released.
                Game1.AllKeysUp = false;
                gs.Key_Enter_Released = false;
                gs.Left_Mouse_Released = false;

                // Defaults to pad One, which is what an Enter press leaves in place. The checks
                // below run in order, so if several pads hold Start or A, the highest-numbered one
                // wins.
                controllingPlayer = PlayerIndex.One;
                if (GamePad.GetState(PlayerIndex.One).Buttons.Start == ButtonState.Pressed ||
                    GamePad.GetState(PlayerIndex.One).Buttons.A == ButtonState.Pressed)
                    controllingPlayer = PlayerIndex.One;
                if (GamePad.GetState(PlayerIndex.Two).Buttons.Start == ButtonState.Pressed ||
                    GamePad.GetState(PlayerIndex.Two).Buttons.A == ButtonState.Pressed)
                    controllingPlayer = PlayerIndex.Two;
                if (GamePad.GetState(PlayerIndex.Three).Buttons.Start == ButtonState.Pressed ||
                    GamePad.GetState(PlayerIndex.Three).Buttons.A == ButtonState.Pressed)
                    controllingPlayer = PlayerIndex.Three;
                if (GamePad.GetState(PlayerIndex.Four).Buttons.Start == ButtonState.Pressed ||
                    GamePad.GetState(PlayerIndex.Four).Buttons.A == ButtonState.Pressed)
                    controllingPlayer = PlayerIndex.Four;

                if (iv.menuNum == 0)
                {
                    switch (iv.selection)
                    {
                        case 0: // normal game
                            {
                                // Each game-start case records which pad owns the game and sets
                                // the mode flags before advancing the state.
                                gs.playerpad = controllingPlayer;
                                gs.isTutorial = false;
                                gs.isHardcore = false;
                                gs.isCompleted = false;
                                Sound.Play("blip1", gs.soundVolume);
                                gs.nextGameState();
                                break;
                            }
                        case 1: // hard
                            {
                                // Hard mode needs unlock 2; without it only an error sound plays
                                // and the menu stays where it is.
                                if (SaveData.isUnlocked(2))
                                {
                                    gs.playerpad = controllingPlayer;
                                    gs.isTutorial = false;
                                    gs.isHardcore = true;
                                    gs.isCompleted = false;
                                    Sound.Play("blip1", gs.soundVolume);
                                    gs.nextGameState();
                                }
                                else
                                {
                                    Sound.Play("blipbad", gs.soundVolume);
                                }
                                break;
                            }
                        case 2: // tutorial
                            {
                                gs.playerpad = controllingPlayer;
                                gs.isTutorial = true;
                                gs.isHardcore = false;
                                gs.isCompleted = false;
                                Sound.Play("blip1", gs.soundVolume);
                                gs.nextGameState();
                                break;
                            }
                        case 3: // stats screen
                            {
                                // Opening stats resets page, scroll and sort mode, so the screen
                                // always opens on the first page, at the top, in the first sort
                                // order.
                                iv.selection = 0;
                                iv.menuNum = 2;
                                iv.statPage = 0; // set back to first
                                iv.medalScrollPosition = 0.0f;
                                iv.medalSortMode = 0;

                                Sound.Play("blip1", gs.soundVolume);
                                break;
                            }
                        case 4: // options
                            {
                                iv.selection = 0;
                                iv.menuNum = 1;
                                Sound.Play("blip1", gs.soundVolume);
                                break;
                            }
                        case 5: // exit
                            {


                                // Null when no profile is signed in on the controlling pad, which
                                // leads to the sign-in prompt below.
                                gamer = Gamer.SignedInGamers[controllingPlayer];
                                // In trial mode the exit item does not quit. Depending on the
                                // profile, it offers the marketplace, a permissions warning or a
                                // sign-in.
                                if (Guide.IsTrialMode)
                                {
                                    if (gamer != null)
                                             {
                                        // Only a profile allowed to buy content is sent to the
                                        // marketplace; other profiles get a warning box, which
                                        // confirmwarning closes.
                                        if (gamer.Privileges.AllowPurchaseContent)
                                        {
                                            // Each Guide call is skipped while the guide is
                                            // already visible.
                                            if (Guide.IsVisible)
                                                break;
                                            Guide.ShowMarketplace(controllingPlayer);
                                        }
                                        else
                                        {

                                            if (Guide.IsVisible)
                                                break;

                                            Guide.BeginShowMessageBox(controllingPlayer,
                                                "Profile Permissions",
                                                "Premium content is blocked for this profile",
                                                new string[] { "Ok" },
                                                0, MessageBoxIcon.Warning,
                                                new AsyncCallback(
                                                    confirmwarning), null);
                                        }
                                        break;
                                    }
                                    else
                                    {
                                        if (Guide.IsVisible)
                                            break;
                                        // Asks for a sign-in with one pane, online profiles only.
                                        Guide.ShowSignIn(1, true);
                                    }
                                }
                                else
                                {

                                    Sound.Play("blip1", gs.soundVolume);
                                    // Outside trial mode the exit item quits the game directly.
                                    targetGame.Exit();
                                    break;
                                }
                                break;
                            }

                    } //end menu selection switch
                }

                //------------------------------------extra switch for options screen
                else if (iv.menuNum == 1)
                {
                    // Maps each style number to the unlock it needs: style 0 needs unlock 10,
                    // style 1 needs unlock 0 and style 2 needs unlock 3. There must be one entry
                    // for each style name.
                    int[] styleIndex = { 10, 0, 3 };

                    switch (iv.selection)
                    {
                        case 0:
                            {

                                // Advances to the next style, wrapping to 0 after the last name,
                                // and skips locked styles unless this is a video build. With three
                                // styles, starting from style 1 with style 2 locked, it moves to
                                // 2, skips it, and lands on 0 if unlock 10 is set.
                                do
                                {
                                    gs.gv.currentStyle++;
                                    if (gs.gv.currentStyle + 1 > gs.gv.styleNames.Length)
                                        gs.gv.currentStyle = 0;
                                }
                                while (!SaveData.isUnlocked(styleIndex[gs.gv.currentStyle]) && !GameState.videoBuild);


                                // Reloads the level data with the chosen style.
                                LevelData.loadLevel(gs.gv.currentStyle, gs.gv, gs.targetGame);

                                Sound.Play("blip1", gs.soundVolume);
                                break;
                            }
                        case 1:
                            {
                                // Steps the volume by 0.1 and cycles: from 1.0 the sum reaches 1.1
                                // and wraps to 0.0. A sum left just above 1.0 by float rounding is
                                // clamped to 1.0.
                                gs.soundVolume = gs.soundVolume + 0.1f;
                                if (gs.soundVolume >= 1.1f)
                                    gs.soundVolume = 0.0f;
                                if (gs.soundVolume > 1.0f)
                                    gs.soundVolume = 1.0f;
                                Sound.Play("blip1", gs.soundVolume);
                                break;
                            }
                        case 2:
                            {
                                // Same cycle as the sound volume, applied to the media player at
                                // once.
                                gs.musicVolume = gs.musicVolume + 0.1f;
                                if (gs.musicVolume >= 1.1f)
                                    gs.musicVolume = 0.0f;
                                if (gs.musicVolume > 1.0f)
                                    gs.musicVolume = 1.0f;
                                MediaPlayer.Volume = gs.musicVolume;
                                Sound.Play("blip1", gs.soundVolume);
                                break;
                            }
                        case 3:
                            {
                                // Grows the screen area by a fifth of the title-safe offset on
                                // each axis and moves its origin back by a tenth, which keeps it
                                // centred. With a safe X of 64, integer division makes the width
                                // grow by 12 and X drop by 6.
                                GameView.SWIDTH = GameView.SWIDTH + gs.gv.graphics.GraphicsDevice.Viewport.TitleSafeArea.X / 5;
                                GameView.SAFEX = GameView.SAFEX - gs.gv.graphics.GraphicsDevice.Viewport.TitleSafeArea.X / 10;
                                GameView.SHEIGHT = GameView.SHEIGHT + gs.gv.graphics.GraphicsDevice.Viewport.TitleSafeArea.Y / 5;
                                GameView.SAFEY = GameView.SAFEY - gs.gv.graphics.GraphicsDevice.Viewport.TitleSafeArea.Y / 10;

                                // Once the origin goes negative, the area snaps back to the
                                // title-safe rectangle, so repeated presses step outward toward
                                // full screen and then back.
                                if (GameView.SAFEX < 0 || GameView.SAFEY < 0)
                                {
                                    GameView.SWIDTH = gs.gv.graphics.GraphicsDevice.Viewport.TitleSafeArea.Width;
                                    GameView.SHEIGHT = gs.gv.graphics.GraphicsDevice.Viewport.TitleSafeArea.Height;
                                    GameView.SAFEX = gs.gv.graphics.GraphicsDevice.Viewport.TitleSafeArea.X;
                                    GameView.SAFEY = gs.gv.graphics.GraphicsDevice.Viewport.TitleSafeArea.Y;

                                }
                                break;
                            }
                        case 4:
                            {
                                // Leaving options returns to the main menu and saves the volumes,
                                // style and screen area.
                                iv.selection = 0;
                                iv.menuNum = 0;

                                Sound.Play("blip1", gs.soundVolume);

                                SaveData.currentStats.musicVol = gs.musicVolume;
                                SaveData.currentStats.soundVol = gs.soundVolume;
                                SaveData.currentStats.styleNumber = gs.gv.currentStyle;
                                SaveData.currentStats.screenSize = new Rectangle(GameView.SAFEX, GameView.SAFEY, GameView.SWIDTH, GameView.SHEIGHT);
                                SaveData.SaveStats();

                                break;
                            }
                    } //end second switch

                }// end option screen select
                //------------------------------------***************------end options screen switch


                //------------------------------------stats screen keeps its button state
                else if (iv.menuNum == 2)
                {
                    return;
                }

                // Clearing every Start and A flag and the Enter flag means this press is not acted
                // on again while they stay false.
                gs.Button_Start_Released = gs.Button_Start1_Released = gs.Button_Start2_Released = gs.Button_Start3_Released = gs.Button_Start4_Released = false;
                gs.Button_A_Released = gs.Button_A1_Released = gs.Button_A2_Released = gs.Button_A3_Released = gs.Button_A4_Released = false;
                gs.Key_Enter_Released = false;
            } // end start detection
        }

    }
}
