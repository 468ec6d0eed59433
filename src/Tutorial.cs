/*
 * Runs a scripted gamepad tutorial as a list of stages. The constructor builds the whole script,
 * Update executes the current stage each frame and advances with NextStage, and Draw shows the
 * current message box. Some stages act at once (moving the cursor, enabling or disabling buttons,
 * setting tower costs), some wait for input or for a tower state on the grid, and some pause for a
 * time. A waiting stage that runs too long rewinds to the preceding message and undoes button
 * changes on the way. The public buttonDisables and tCosts hold the restrictions the script sets,
 * and finishing the last stage records completion and moves the game state on.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Invasion_Defender
{
  class Tutorial
  {
    private GameState gs;
    private GameView gv;
    private SpriteBatch sb;
    /// <summary>
    /// Set true by Draw while a message box is painted, and cleared in Update when the player
    /// dismisses it with A.
    /// </summary>
    public bool messageShowing;

    /// <summary>
    /// Index of currentStage in stageList; it starts at -1 so that the constructor's first
    /// NextStage loads index 0.
    /// </summary>
    public int stage;
    public List<tutorialStage> stageList;
    /// <summary>
    /// A copy of the list entry, since tutorialStage is a struct: PAUSE countdowns change only this
    /// copy, so a stage reloaded after a rewind starts again with its full time.
    /// </summary>
    public tutorialStage currentStage;
    /// <summary>
    /// Seconds spent in the current non-PAUSE stage, compared against that stage's pauseTime to
    /// detect a timeout and reset to 0 on every stage change.
    /// </summary>
    public float tutorialTimeout;
    /// <summary>
    /// One flag per value of the button enum, indexed by (int)button, so its ten entries must stay
    /// in the enum's order; true means disabled.
    /// </summary>
    public bool[] buttonDisables;
    /// <summary>
    /// Twenty per-tower cost entries, replaced as a whole by a TOWEROPTIONS stage's array; the
    /// array reference is assigned, not copied.
    /// </summary>
    public int[] tCosts;

    /// <summary>
    /// One scripted step; the constructor overload used picks stageType. Every overload assigns
    /// each field, as a struct constructor must, and pauseTime doubles as the timeout in seconds
    /// for non-PAUSE stages (7 by default).
    /// </summary>
    public struct tutorialStage
    {
      public enum button { LTRIG, RTRIG, A, B, X, Y, YAXIS, XAXIS, CURSOR, LSHOULDER };
      public enum action { CONTROL, BUILD, UPGRADE, SELL };
      public enum type { MESSAGE, ACTION, PAUSE, ENABLEBUTTON, DISABLEBUTTON, WAITBUTTON, FORCECURSOR, TOWEROPTIONS, WAITTOWER, WAITUPGRADE, BUILDTOWER };
      public type stageType;
      public action stageAction;
      public string messageTitle;
      public string messageBody;
      public button btn;
      public float pauseTime;
      public Vector2 cursor;
      public int[] towerCosts;
      public int towerType;

      public tutorialStage(string title, string body)
      {
        stageType = type.MESSAGE;
        messageTitle = title;
        messageBody = body;
        btn = button.A;
        stageAction = action.BUILD;
        pauseTime = 0.0f;
        cursor = new Vector2(); towerCosts = new int[20]; towerType = 0;
      }
      public tutorialStage(float time)
      {
        stageType = type.PAUSE;
        pauseTime = time;
        stageAction = action.BUILD;
        btn = button.A;
        messageTitle = messageBody = "";
        cursor = new Vector2(); towerCosts = new int[20]; towerType = 0;
      }
      public tutorialStage(button b, bool enable)
      {
        pauseTime = 7f;
        stageAction = action.BUILD;
        messageTitle = messageBody = "";
        btn = b;
        if (enable) stageType = type.ENABLEBUTTON; else stageType = type.DISABLEBUTTON;
        cursor = new Vector2(); towerCosts = new int[20]; towerType = 0;
      }
      public tutorialStage(button b)
      {
        stageType = type.WAITBUTTON;
        btn = b;
        pauseTime = 7f;
        stageAction = action.BUILD;
        messageTitle = messageBody = "";
        cursor = new Vector2(); towerCosts = new int[20]; towerType = 0;
      }
      /// <summary>
      /// Same as the WAITBUTTON overload above but with a caller-chosen timeout, e.g. 30 s for the
      /// left-trigger wait.
      /// </summary>
      public tutorialStage(button b, int t)
      {
        stageType = type.WAITBUTTON;
        btn = b;
        pauseTime = t;
        stageAction = action.BUILD;
        messageTitle = messageBody = "";
        cursor = new Vector2(); towerCosts = new int[20]; towerType = 0;
      }
      public tutorialStage(int x, int y)
      {
        stageType = type.FORCECURSOR;
        btn = button.A;
        pauseTime = 7f;
        stageAction = action.BUILD;
        messageTitle = messageBody = "";
        cursor = new Vector2(x,y); towerCosts = new int[20]; towerType = 0;
      }
      /// <summary>
      /// Waits until grid cell (x, y) has type tower while the cursor is on it; the selling step
      /// passes -1.
      /// </summary>
      public tutorialStage(int tower, int x, int y)
      {
        stageType = type.WAITTOWER;
        btn = button.A;
        pauseTime = 7f;
        stageAction = action.BUILD;
        messageTitle = messageBody = "";
        cursor = new Vector2(x, y); towerCosts = new int[20]; towerType = tower;
      }
      /// <summary>
      /// Waits for the tower at (x, y) to reach the given level, which is stored in towerType.
      /// </summary>
      public tutorialStage(string str, int level, int x, int y)
      {
        stageType = type.WAITUPGRADE;
        btn = button.A;
        pauseTime = 7f;
        stageAction = action.BUILD;
        messageTitle = messageBody = "";
        cursor = new Vector2(x, y); towerCosts = new int[20]; towerType = level;
      }

      /// <summary>
      /// When reached, this stage's array replaces Tutorial.tCosts.
      /// </summary>
      public tutorialStage(int[] tcost)
      {
        stageType = type.TOWEROPTIONS;
        towerCosts = tcost;
        btn = button.A;
        pauseTime = 7f;
        stageAction = action.BUILD;
        messageTitle = messageBody = "";
        cursor = new Vector2(); towerType = 0;
      }
    }

    public Tutorial(GameState s, GameView v)
    {
      gs = s; 
      gv = v;
      sb = new SpriteBatch(gv.graphics.GraphicsDevice);
      // Every button starts disabled, and the script enables them as it introduces each control.
      buttonDisables = new bool[]{true, true, true, true, true, true, true, true, true, true};
      tCosts     = new int[]{-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1};
      stageList  = new List<tutorialStage>();
      
      // Script order matters: an enable or disable stage between a message and its wait stage is
      // undone and replayed after a timeout rewind. For example, index 7 is the Camera message, 8
      // enables YAXIS and 9 waits for YAXIS.
      stageList.Add(new tutorialStage(2.5f));
      stageList.Add(new tutorialStage("Introduction", "This tutorial will show you how to play Invasion Defender. \nLets start with closing this window by pressing the 'A' button."));
      stageList.Add(new tutorialStage(0.5f));
      
      stageList.Add(new tutorialStage("Playfield", "Invasion Defender is played in the playfield you can see on the screen. \nYou can navigate around the screen using either the left thumbstick for fast movement or the directional pad for more accurate slow movement. \nTry this now."));
      stageList.Add(new tutorialStage(tutorialStage.button.CURSOR, true));
      stageList.Add(new tutorialStage(tutorialStage.button.CURSOR));
      stageList.Add(new tutorialStage(2f));
      
      stageList.Add(new tutorialStage("Camera", "You can zoom in for a better look at the action by moving the right thumbstick up or down. \n\nTry this now."));
      stageList.Add(new tutorialStage(tutorialStage.button.YAXIS, true));
      stageList.Add(new tutorialStage(tutorialStage.button.YAXIS));
      stageList.Add(new tutorialStage(2f));
      
      stageList.Add(new tutorialStage("Camera", "You can rotate the camera left or right by moving the right thumbstick left or right also. \n\nTry this now."));
      stageList.Add(new tutorialStage(tutorialStage.button.XAXIS, true));
      stageList.Add(new tutorialStage(tutorialStage.button.XAXIS));
      stageList.Add(new tutorialStage(2f));

      // FORCECURSOR stages jump the cursor to a cell just before the message that talks about that
      // spot.
      stageList.Add(new tutorialStage(1, 10));
      stageList.Add(new tutorialStage("Gameplay", "When the enemies start coming they will enter through this entrance."));
      stageList.Add(new tutorialStage(18, 10));
      stageList.Add(new tutorialStage(0.5f));
      stageList.Add(new tutorialStage("Gameplay", "And attempt to exit here. \nFor every enemy that makes it across you lose a life. When you run out of lives the game is over."));
      stageList.Add(new tutorialStage(2, 9));
      stageList.Add(new tutorialStage(0.5f));
      stageList.Add(new tutorialStage(tutorialStage.button.CURSOR, false));
      stageList.Add(new tutorialStage("Gameplay", "The aim is to stop the enemies from crossing by placing turrets in their paths to destroy them. \nPressing the right trigger button will bring up the build menu. \nBring it up now and select a cannon from the 'Basic' menu."));
      stageList.Add(new tutorialStage(tutorialStage.button.RTRIG, true));
      stageList.Add(new tutorialStage(new int[]{5,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1}));
      stageList.Add(new tutorialStage(0, 2, 9));

      stageList.Add(new tutorialStage("Upgrades", "If you have enough money you can increase the level of most things by pressing the 'X' button whilst over the tower. \nTry this now."));
      stageList.Add(new tutorialStage(tutorialStage.button.RTRIG, false));
      stageList.Add(new tutorialStage(tutorialStage.button.X, true));
      stageList.Add(new tutorialStage("UPGRADE", 1, 2, 9));

      stageList.Add(new tutorialStage(2, 10));
      stageList.Add(new tutorialStage(tutorialStage.button.CURSOR, false));
      stageList.Add(new tutorialStage("Repeat build", "Lets build another tower here and upgrade it as well. You can repeat the last tower built by pressing the 'A' button. \nThen press the 'X' button to upgrade to level 2."));
      stageList.Add(new tutorialStage(tutorialStage.button.A, true));
      stageList.Add(new tutorialStage(0, 2, 10));
      stageList.Add(new tutorialStage(tutorialStage.button.A, false));
      stageList.Add(new tutorialStage("UPGRADE", 1, 2, 10));
      stageList.Add(new tutorialStage(tutorialStage.button.X, false));

      stageList.Add(new tutorialStage("Selling", "If you are short on cash you can sell towers.\nAt this stage you get a full refund but during the enemy waves only a fraction of the cost is refunded  \nTry this now by pressing the 'B' button on this tower."));
      stageList.Add(new tutorialStage(tutorialStage.button.B, true));
      // Completes when gridTypes at (2,10) reads -1; the build-percent check is skipped for -1.
      stageList.Add(new tutorialStage(-1, 2, 10));

      stageList.Add(new tutorialStage("More towers", "Now before you send in the first wave you can spend all the cash you have on towers. \nWhen you are ready press the left trigger to start sending waves."));
      stageList.Add(new tutorialStage(new int[]{5, 10, 40, -1, -1, -1, -1, -1, -1, 15, -1, -1, -1, -1, 1, -1, -1, -1, -1, -1}));
      stageList.Add(new tutorialStage(tutorialStage.button.A, true));
      stageList.Add(new tutorialStage(tutorialStage.button.B, true));
      stageList.Add(new tutorialStage(tutorialStage.button.LTRIG, true));
      stageList.Add(new tutorialStage(tutorialStage.button.RTRIG, true));
      stageList.Add(new tutorialStage(tutorialStage.button.X, true));
      stageList.Add(new tutorialStage(tutorialStage.button.CURSOR, true));
      // This wait gives 30 s instead of 7. On timeout it rewinds through all six enable stages
      // above, disabling those buttons again, but not through the TOWEROPTIONS stage, and stops at
      // the "More towers" message.
      stageList.Add(new tutorialStage(tutorialStage.button.LTRIG, 30));
      stageList.Add(new tutorialStage(10f));


      stageList.Add(new tutorialStage("Enemies", "As the enemies come in they will take damage from your attack towers, and occasionally the enemies will attack back. \nNote that enemies become 'afraid' of areas where theres alot of damage being done."));
      stageList.Add(new tutorialStage(5f));
      stageList.Add(new tutorialStage("Enemies", "Every enemy killed will add cash to your bank. \nAny enemies that escape will deduct one of your lives, lose them all and its game over."));
      stageList.Add(new tutorialStage(10f));

      stageList.Add(new tutorialStage("Repairing", "Over time your towers will take damage from enemy fire. \nTowers can be repaired by pressing the Y button on a damaged tower, upgrading or using a regen tower next to it."));
      stageList.Add(new tutorialStage(1f));
      stageList.Add(new tutorialStage("Repairing", "You can quickly see which towers are in need of repair by pressing the Left Shoulder button at any time in game. The towers will be shaded from red to green according to their health amounts."));
      stageList.Add(new tutorialStage(10f));

      stageList.Add(new tutorialStage("Strategy", "The best strategy is to force the enemies to follow a winding path by building towers and walls to contain them. \nWalls are a very cheap way to build forced paths."));
      stageList.Add(new tutorialStage(10f));

      stageList.Add(new tutorialStage("Tower Types", "Different towers have different abilities ranging from different attack ranges, speeds and strengths to area effect weapons or ground to air missiles."));
      stageList.Add(new tutorialStage(5f));
      stageList.Add(new tutorialStage("Tower Types", "Some towers are defensive and affect towers in their proximity. \nWhen you have enough cash you can buy a single super weapon tower. This is a very powerful ability tower that takes 3 minutes to charge"));
      
      stageList.Add(new tutorialStage(15f));
      
      // NextStage increments first, so -1 makes stage 0 current.
      stage = -1;
      NextStage();
    }

    /// <summary>
    /// Loads the next stage and resets the timeout. Past the end it marks the tutorial completed in
    /// the saved stats and asks GameState to move on, leaving currentStage on the last stage.
    /// </summary>
    private void NextStage()
    {
      stage++;
      if (stage < stageList.Count)
      {
        currentStage = stageList[stage];
        tutorialTimeout = 0f;
      }
      else
      {
        SaveData.currentStats.tutorialCompleted = true;
        gs.nextGameState();
      }
    }

    public void Update(GameTime time)
    {
      // PAUSE stages count down their own pauseTime and never time out.
      if (currentStage.stageType == tutorialStage.type.PAUSE)
      {
        // Elapsed frame time in seconds (ticks / TicksPerSecond).
        currentStage.pauseTime -= time.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond;
        if (currentStage.pauseTime < 0f) NextStage();
      }
      else
      {
        tutorialTimeout += time.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond;
        // MESSAGE stages never time out, and no timeout applies while at stage 0.
        if (tutorialTimeout>currentStage.pauseTime && currentStage.stageType != tutorialStage.type.MESSAGE && stage>0)
        {
          // timeout occured
          while (currentStage.stageType != tutorialStage.type.MESSAGE && stage>0)
          {
            // Walks back to the nearest earlier MESSAGE, or to stage 0. Each ENABLEBUTTON or
            // DISABLEBUTTON passed is reversed, so button state matches that point of the script;
            // FORCECURSOR and TOWEROPTIONS stages are not reversed. E.g. a 7 s timeout while
            // waiting for YAXIS steps back to "enable YAXIS" (disabling it again) and stops on the
            // Camera message.
            stage--;
            currentStage = stageList[stage];
            tutorialTimeout = 0f;
            if (currentStage.stageType == tutorialStage.type.ENABLEBUTTON) buttonDisables[(int)currentStage.btn] = true;
            if (currentStage.stageType == tutorialStage.type.DISABLEBUTTON) buttonDisables[(int)currentStage.btn] = false;
          }
        }
      }
      // The checks below run in this order within one frame, each reading currentStage after any
      // earlier NextStage. An immediate stage can therefore chain into a later check in the same
      // frame, but a stage type tested earlier waits until the next Update.
      if (currentStage.stageType == tutorialStage.type.WAITUPGRADE)
        if (gs.cursorX == (int)currentStage.cursor.X && gs.cursorY == (int)currentStage.cursor.Y)
          if (gs.mGame.whatTowerIsHere(gs.cursorX, gs.cursorY).currentLevel == currentStage.towerType && gs.mGame.whatTowerIsHere(gs.cursorX, gs.cursorY).buildPercent == 1.0f)
            NextStage();
      if (currentStage.stageType == tutorialStage.type.WAITTOWER)
        if (gs.cursorX == (int)currentStage.cursor.X && gs.cursorY == (int)currentStage.cursor.Y)
          if (gs.mGame.gridTypes[gs.cursorX, gs.cursorY] == currentStage.towerType)
            if (currentStage.towerType == -1 || gs.mGame.whatTowerIsHere(gs.cursorX, gs.cursorY).buildPercent == 1.0f)
              NextStage();
      // Immediate stages apply their effect and advance in the same frame.
      if (currentStage.stageType == tutorialStage.type.FORCECURSOR)
      {
        gs.cursorX = (int)currentStage.cursor.X;
        gs.cursorY = (int)currentStage.cursor.Y;
        NextStage();
      }
      if (currentStage.stageType == tutorialStage.type.TOWEROPTIONS)
      {
        tCosts = currentStage.towerCosts;
        NextStage();
      }
      if (currentStage.stageType == tutorialStage.type.ENABLEBUTTON)
      {
        buttonDisables[(int)currentStage.btn] = false;
        NextStage();
      }
      if (currentStage.stageType == tutorialStage.type.DISABLEBUTTON)
      {
        buttonDisables[(int)currentStage.btn] = true;
        NextStage();
      }

      if (currentStage.stageType == tutorialStage.type.MESSAGE)
      {  // we need to exit with the A button
        GamePadState currentGameState = Microsoft.Xna.Framework.Input.GamePad.GetState(gs.playerpad);
        // Requires both A held and the game's Button_A_Released flag. Clearing the flag marks this
        // press as consumed, so the next message can only be dismissed once something sets the
        // flag true again.
        if (currentGameState.Buttons.A == ButtonState.Pressed && gs.mGame.Button_A_Released)
        {
          gs.mGame.Button_A_Released = false;
          messageShowing = false;
          NextStage();
        }
      }
      if (currentStage.stageType == tutorialStage.type.WAITBUTTON)
      {
        bool test = false;
        // Stick axes need more than 0.3 deflection, triggers pass on any pressure, and face
        // buttons pass while held. There is no release tracking here, so a button already held
        // when the stage starts passes at once.
        switch (currentStage.btn)
        {
          case tutorialStage.button.XAXIS :
            {
              GamePadState currentGameState = Microsoft.Xna.Framework.Input.GamePad.GetState(gs.playerpad);
              if (Math.Abs(currentGameState.ThumbSticks.Right.X) > 0.3f) test = true;
              break;
            }
          case tutorialStage.button.YAXIS :
            {
              GamePadState currentGameState = Microsoft.Xna.Framework.Input.GamePad.GetState(gs.playerpad);
              if (Math.Abs(currentGameState.ThumbSticks.Right.Y) > 0.3f) test = true;
              break;
            }
          case tutorialStage.button.CURSOR :
            {
              GamePadState currentGameState = Microsoft.Xna.Framework.Input.GamePad.GetState(gs.playerpad);
              // CURSOR accepts either left-stick axis past 0.3 or any d-pad direction.
              if (Math.Abs(currentGameState.ThumbSticks.Left.X) > 0.3f ||
                  Math.Abs(GamePad.GetState(gs.playerpad).ThumbSticks.Left.Y) > 0.3f ||
                  GamePad.GetState(gs.playerpad).DPad.Up == ButtonState.Pressed ||
                  GamePad.GetState(gs.playerpad).DPad.Down == ButtonState.Pressed ||
                  GamePad.GetState(gs.playerpad).DPad.Right == ButtonState.Pressed ||
                  GamePad.GetState(gs.playerpad).DPad.Left == ButtonState.Pressed) test = true; 
              break;
            }
          case tutorialStage.button.LTRIG :
            {
              GamePadState currentGameState = Microsoft.Xna.Framework.Input.GamePad.GetState(gs.playerpad);
              if (currentGameState.Triggers.Left > 0) test = true;
              break;
            }
          case tutorialStage.button.RTRIG :
            {
              GamePadState currentGameState = Microsoft.Xna.Framework.Input.GamePad.GetState(gs.playerpad);
              if (currentGameState.Triggers.Right > 0) test = true;
              break;
            }
          case tutorialStage.button.A :
            {
              GamePadState currentGameState = Microsoft.Xna.Framework.Input.GamePad.GetState(gs.playerpad);
              if (currentGameState.Buttons.A == ButtonState.Pressed) test = true;
              break;
            }
          case tutorialStage.button.B :
            {
              GamePadState currentGameState = Microsoft.Xna.Framework.Input.GamePad.GetState(gs.playerpad);
              if (currentGameState.Buttons.B == ButtonState.Pressed) test = true;
              break;
            }
          case tutorialStage.button.X :
            {
              GamePadState currentGameState = Microsoft.Xna.Framework.Input.GamePad.GetState(gs.playerpad);
              if (currentGameState.Buttons.X == ButtonState.Pressed) test = true;
              break;
            }
          case tutorialStage.button.Y :
            {
              GamePadState currentGameState = Microsoft.Xna.Framework.Input.GamePad.GetState(gs.playerpad);
              if (currentGameState.Buttons.Y == ButtonState.Pressed) test = true;
              break;
            }
        }
        if (test) NextStage();
      }

    }

    public void Draw()
    {
      // Nothing is drawn while the game is paused, and messageShowing is set only when the box is
      // actually drawn.
      if (currentStage.stageType == tutorialStage.type.MESSAGE && !gs.gamePaused)
      {
        messageShowing = true;
        DisplayMessageWindow(currentStage.messageTitle, currentStage.messageBody);
      }
    }

    /// <summary>
    /// Draws inside its own Begin/End pair on sb. Layout is relative to the safe-area centre (cx,
    /// cy): a 300x400 popup spans cx-150 to cx+150 and cy-260 to cy+140. The title is centred at
    /// cy-235, the body is wrapped to 284 px from cy-175, and an A-button icon at quarter size with
    /// "OK" sits near the bottom right.
    /// </summary>
    public void DisplayMessageWindow(string title, string message)
    {
      sb.Begin();
      sb.Draw(gv.tutorialPopup, new Rectangle(GameView.SAFEX+GameView.SWIDTH/2-150, GameView.SAFEY+GameView.SHEIGHT/2-200-60, 300, 400), Color.White);
      Vector2 TitleSize = gv.font_ingame2.MeasureString(title);
      // Each text is drawn twice: a black copy offset by 1 px as a shadow, then the coloured text
      // on top.
      sb.DrawString(gv.font_ingame2, title, new Vector2(GameView.SAFEX+GameView.SWIDTH/2-TitleSize.X/2+1, GameView.SAFEY+GameView.SHEIGHT/2-190-45+1), Color.Black);
      sb.DrawString(gv.font_ingame2, title, new Vector2(GameView.SAFEX+GameView.SWIDTH/2-TitleSize.X/2, GameView.SAFEY+GameView.SHEIGHT/2-190-45), Color.Yellow);
      gv.DrawWordWrapString(sb, gv.font_ingame2, message, new Vector2(GameView.SAFEX+GameView.SWIDTH/2-150+9,GameView.SAFEY+GameView.SHEIGHT/2-200+25), 300 - 16, Color.Black);
      gv.DrawWordWrapString(sb, gv.font_ingame2, message, new Vector2(GameView.SAFEX+GameView.SWIDTH/2-150+8,GameView.SAFEY+GameView.SHEIGHT/2-200+25-1), 300 - 16, Color.White);

      // draw ok button 
      sb.Draw(gv.control_A, new Rectangle(GameView.SAFEX+GameView.SWIDTH/2+30, GameView.SAFEY+GameView.SHEIGHT/2+200-102, gv.control_A.Width/4, gv.control_A.Height/4), Color.White);
      sb.DrawString(gv.font_ingame1, "OK", new Vector2(GameView.SAFEX+GameView.SWIDTH/2+71, GameView.SAFEY+GameView.SHEIGHT/2+200-97), Color.Black);
      sb.DrawString(gv.font_ingame1, "OK", new Vector2(GameView.SAFEX+GameView.SWIDTH/2+70, GameView.SAFEY+GameView.SHEIGHT/2+200-98), Color.Yellow);
      
      sb.End();
    }
  }
}
