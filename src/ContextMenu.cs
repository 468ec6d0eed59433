/*
 * Shows a four-button build menu anchored at a world position, with icons that slide out from the
 * projected point and can be picked by gamepad face buttons or the W/A/S/D keys. Show resets it to
 * the root level and starts the slide; each Draw call renders the current level and also polls
 * input, so choices only register while Draw is being called. A pick either switches to the
 * submenu named by the entry, which replays the slide, or passes a tower type code to
 * callMenuReturn. callMenuReturn checks cash, tutorial limits and the cursor cell, builds the
 * tower and hides the menu. The slide timing and the release flags persist between Draw calls.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Invasion_Defender
{
    class ContextMenu
    {
        /// <summary>
        /// Shared game state that supplies cash, tutorial limits, the cursor cell, sound volume,
        /// the gamepad index and the game object that builds towers.
        /// </summary>
        public GameState gs;
        /// <summary>
        /// Set by Show and cleared by Hide; Show resets level and animation only when this is
        /// false.
        /// </summary>
        public bool isOpen;
        /// <summary>
        /// Index into menus for the level being shown; 0 is the root, and valid values are 0 to 4.
        /// </summary>
        public int menuLevel;
        /// <summary>
        /// Slide progress from 0 to 1; icons move out in proportion, and labels are drawn only once
        /// it reaches 1.
        /// </summary>
        public float openPercent;
        /// <summary>
        /// Fraction of the slide completed per second, so 10 opens fully in a tenth of a second.
        /// </summary>
        public float openSpeed;
        /// <summary>
        /// DateTime ticks at the previous Draw, used to turn real elapsed time into slide progress.
        /// </summary>
        public long lastUpdateTime;
        /// <summary>
        /// World-space anchor that Draw projects to the screen each frame.
        /// </summary>
        public Vector3 position;

        public SoundEffect menuBlip;

        /// <summary>
        /// One entry per level; the nextMenu values stored in the entries index this array.
        /// </summary>
        MenuInfo[] menus = new MenuInfo[5];

        /// <summary>
        /// Gamepad edge flags: cleared when a button makes a pick and set again only after that
        /// button reads released, so one held press cannot fire twice or fall through into the next
        /// submenu.
        /// </summary>
        private bool releaseA;
        private bool releaseB;
        private bool releaseX;
        private bool releaseY;

        /// <summary>
        /// Each MenuInfo takes label, next level and return code for A, B, X and Y in that order.
        /// Root entries lead to a level and carry return code -1, while submenu entries carry next
        /// level -1 and a tower type index.
        /// </summary>
        public ContextMenu(GameState state)
        {
            gs = state;

            isOpen = false;

            menuLevel = 0;
            openPercent = 0;
            openSpeed = 10;
            releaseA = releaseB = releaseX = releaseY = true;

            // Root: A opens level 1, B level 2, X level 3; the Y slot has an empty label, so it is
            // neither drawn nor selectable.
            menus[0] = new MenuInfo("Basic", 1, -1, "Protect", 2, -1, "Advanced", 3, -1, "", 4, -1);

            // The return codes index the first dimension of Tower.types, so picking Cannon here
            // tries to build type 0.
            menus[1] = new MenuInfo("Cannon", -1, 0, "Laser", -1, 1, "Rocket", -1, 2, "Flamer", -1, 9);

            menus[2] = new MenuInfo("Shield", -1, 4, "Regen", -1, 5, "Boost", -1, 6, "Wall", -1, 14);

            menus[3] = new MenuInfo("Stun", -1, 8, "Anti-Air", -1, 3, "Super Weapon", -1, 10, "", -1, 11);

            menus[4] = new MenuInfo("", -1, 14, "", -1, 12, "", -1, 13, "", -1, 15);

            menuBlip = gs.targetGame.Content.Load<SoundEffect>("MenuBlip1");


            // Locked options are hidden by blanking their labels, since an empty label both skips
            // drawing and blocks selection. Array elements are variables, so these assignments
            // change the stored struct rather than a copy.
            if (SaveData.isUnlocked(6) == false)
            {
                menus[2].labelX = "";
            }
            if (SaveData.isUnlocked(1) == false)
            {
                menus[3].labelA = "";
            }
            if (SaveData.isUnlocked(4) == false)
            {
                menus[2].labelA = "";
            }
        }

        /// <summary>
        /// Calling this while already open keeps the current level and slide, only confirming
        /// isOpen.
        /// </summary>
        public void Show(Vector3 p)
        {
            if (isOpen == false)
            {
                position = p;
                menuLevel = 0;
                openPercent = 0;
                // Restarting the clock keeps the first Draw from counting the time the menu spent
                // closed, which would otherwise snap the slide fully open.
                lastUpdateTime = DateTime.Now.Ticks;
                menuBlip.Play(gs.soundVolume, 0, 0);
            }
            isOpen = true;
        }

        /// <summary>
        /// Reached from callMenuReturn after a tower is placed; it closes the menu and clears
        /// mGame's RT release flag before calling getAndSetPlayerActions.
        /// </summary>
        public void Hide()
        {
            isOpen = false;
            gs.mGame.Button_RT_Released = false;
            gs.mGame.getAndSetPlayerActions();
        }

        /// <summary>
        /// Per slot, A sits below the anchor, Y above, B to the right and X to the left. Icons are
        /// drawn at a quarter of their texture size and pushed out by 32 pixels times openPercent.
        /// An icon is grey when its label is empty, its tower costs more than gs.cash, or the
        /// tutorial marks that type with cost -1. The slot with return code 10 is skipped entirely
        /// while gs.hasSuperWeapon is set.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, GameView gv)
        {
            
            // The identity world matrix treats position as already in world space; the -16 and -32
            // shifts then move the anchor before the slot offsets are added.
            Vector3 drawPosition = gv.graphics.GraphicsDevice.Viewport.Project(position, gv.render.projectionMatrix, gv.render.viewMatrix, Matrix.Identity);
            drawPosition.X -= 16;
            drawPosition.Y -= 32;

            float maxDisplace = 32;

            Vector2 firstSize;
            Color drawColor;

            drawColor = (menus[menuLevel].labelA != "") ? Color.White : new Color(0.3f, 0.3f, 0.3f);
            // Only codes of 0 or more index Tower.types and tCosts; root entries use -1 and so
            // skip the cost checks. For example, with a build cost of 50 and cash of 40 the icon
            // turns grey.
            if (menus[menuLevel].returnCodeA >= 0)
                if (Tower.types[menus[menuLevel].returnCodeA, 0].buildCost > gs.cash)
                    drawColor = new Color(0.3f,0.3f,0.3f);
            if (menus[menuLevel].returnCodeA >= 0 && gs.isTutorial)
                if (gs.tutorial.tCosts[menus[menuLevel].returnCodeA] == -1)
                    drawColor = new Color(0.3f, 0.3f, 0.3f);
            if (menus[menuLevel].labelA != "")
                if (menus[menuLevel].returnCodeA != 10 || !gs.hasSuperWeapon)
                    spriteBatch.Draw(gv.control_A,
                        new Rectangle((int)drawPosition.X, (int)(drawPosition.Y + maxDisplace * openPercent),
                            gv.control_A.Width / 4, gv.control_A.Height / 4),
                            drawColor);

            // Labels appear only once the slide is complete, and a level change hides them again
            // until it finishes.
            if (openPercent >= 1)
            {
                if (menus[menuLevel].labelA != "")
                    if (menus[menuLevel].returnCodeA != 10 || !gs.hasSuperWeapon)
                    {
                        // Red marks a label whose tower cannot be built now, either because it
                        // costs more than the cash or because the tutorial blocks it; every other
                        // shown label is white.
                        drawColor = menus[menuLevel].returnCodeA >= 0 && (Tower.types[menus[menuLevel].returnCodeA, 0].buildCost > gs.cash || (gs.isTutorial && gs.tutorial.tCosts[menus[menuLevel].returnCodeA] == -1)) ? Color.Red : Color.White;
                        // Because the icon is a quarter of the texture wide, Width/8 is half the
                        // icon, which centres the text under it; Height/4 is the full icon height,
                        // so the text starts 5 pixels below the icon's bottom at full slide.
                        float extraOff = gv.control_A.Width / 8;
                        float extraOff2 = gv.control_A.Height / 4; 


                        string labelText = menus[menuLevel].labelA;
                        // The price is appended in parentheses, for example "Cannon(50)", unless
                        // the tutorial blocks that type.
                        if (menus[menuLevel].returnCodeA >= 0)
                            if (!gs.isTutorial || gs.tutorial.tCosts[menus[menuLevel].returnCodeA] != -1)
                                if (menus[menuLevel].returnCodeA >= 0)
                                    labelText += "("+Tower.types[menus[menuLevel].returnCodeA, 0].buildCost+")";

                        firstSize = gv.font_ingame1.MeasureString(labelText);

                        // The black copy one pixel down and right forms a drop shadow beneath the
                        // coloured text drawn next.
                        spriteBatch.DrawString(gv.font_ingame1, labelText,
                            new Vector2(drawPosition.X - firstSize.X / 2 + extraOff + 1, drawPosition.Y + maxDisplace + 5 + extraOff2 + 1),
                            Color.Black);

                        spriteBatch.DrawString(gv.font_ingame1, labelText,
                            new Vector2(drawPosition.X - firstSize.X / 2 + extraOff, drawPosition.Y + maxDisplace + 5 + extraOff2),
                            drawColor);
                    }
            }
           

            drawColor = menus[menuLevel].labelY != "" ? Color.White : new Color(0.3f, 0.3f, 0.3f);
            if (menus[menuLevel].returnCodeY >= 0)
                if (Tower.types[menus[menuLevel].returnCodeY, 0].buildCost > gs.cash)
                    drawColor = new Color(0.3f, 0.3f, 0.3f);
            if (menus[menuLevel].returnCodeY >= 0 && gs.isTutorial)
                if (gs.tutorial.tCosts[menus[menuLevel].returnCodeY] == -1)
                    drawColor = new Color(0.3f, 0.3f, 0.3f);

            if (menus[menuLevel].labelY != "")
                if (menus[menuLevel].returnCodeY != 10 || !gs.hasSuperWeapon)
                    spriteBatch.Draw(gv.control_Y,
                        new Rectangle((int)drawPosition.X, (int)(drawPosition.Y - maxDisplace * openPercent),
                            gv.control_Y.Width / 4, gv.control_Y.Height / 4),
                            drawColor);
            if (openPercent >= 1)
            {
                if (menus[menuLevel].labelY != "")
                    if (menus[menuLevel].returnCodeY != 10 || !gs.hasSuperWeapon)
                    {
                        // Same colour rule as the A slot.
                        drawColor = menus[menuLevel].returnCodeY >= 0 && (Tower.types[menus[menuLevel].returnCodeY, 0].buildCost > gs.cash || (gs.isTutorial && gs.tutorial.tCosts[menus[menuLevel].returnCodeY] == -1)) ? Color.Red : Color.White;
                        float extraOff = gv.control_Y.Width / 8;
                        float extraOff2 = gv.control_Y.Height / 4;

                        string labelText = menus[menuLevel].labelY;
                        if (menus[menuLevel].returnCodeY >= 0)
                            if (!gs.isTutorial || gs.tutorial.tCosts[menus[menuLevel].returnCodeY] != -1)
                                if (menus[menuLevel].returnCodeY >= 0)
                                    labelText += "(" + Tower.types[menus[menuLevel].returnCodeY, 0].buildCost + ")";

                        firstSize = gv.font_ingame1.MeasureString(labelText);

                        // Subtracting the text height places the label's bottom 5 pixels above the
                        // icon's top at full slide.
                        spriteBatch.DrawString(gv.font_ingame1, labelText,
                            new Vector2(drawPosition.X - firstSize.X / 2 + extraOff+1, drawPosition.Y- maxDisplace - 5 - firstSize.Y+1),
                            Color.Black);

                        spriteBatch.DrawString(gv.font_ingame1, labelText,
                            new Vector2(drawPosition.X - firstSize.X / 2 +extraOff, drawPosition.Y- maxDisplace - 5 - firstSize.Y),
                            drawColor);
                    }
            }

            drawColor = menus[menuLevel].labelB != "" ? Color.White : new Color(0.3f, 0.3f, 0.3f);
            if (menus[menuLevel].returnCodeB >= 0)
                if (Tower.types[menus[menuLevel].returnCodeB, 0].buildCost > gs.cash)
                    drawColor = new Color(0.3f, 0.3f, 0.3f);
            if (menus[menuLevel].returnCodeB >= 0 && gs.isTutorial)
                if (gs.tutorial.tCosts[menus[menuLevel].returnCodeB] == -1)
                    drawColor = new Color(0.3f, 0.3f, 0.3f);
            if (menus[menuLevel].labelB != "")
                if (menus[menuLevel].returnCodeB != 10 || !gs.hasSuperWeapon)
                    spriteBatch.Draw(gv.control_B,
                        new Rectangle((int)(drawPosition.X + maxDisplace * openPercent), (int)drawPosition.Y,
                            gv.control_B.Width / 4, gv.control_B.Height / 4),
                            drawColor);
            if (openPercent >= 1)
            {
                if (menus[menuLevel].labelB != "")
                    if (menus[menuLevel].returnCodeB != 10 || !gs.hasSuperWeapon)
                    {
                        drawColor = menus[menuLevel].returnCodeB >= 0 && (Tower.types[menus[menuLevel].returnCodeB, 0].buildCost > gs.cash || (gs.isTutorial && gs.tutorial.tCosts[menus[menuLevel].returnCodeB] == -1)) ? Color.Red : Color.White;
                        // For the side slots the offsets swap: Width/4 is the whole icon width, so
                        // the label starts 5 pixels right of the icon, and Height/8 is half the
                        // icon height, which centres the text vertically.
                        float extraOff = gv.control_B.Width / 4;
                        float extraOff2 = gv.control_B.Height / 8;

                        string labelText = menus[menuLevel].labelB;
                        if (menus[menuLevel].returnCodeB >= 0)
                            if (!gs.isTutorial || gs.tutorial.tCosts[menus[menuLevel].returnCodeB] != -1)
                                if (menus[menuLevel].returnCodeB >= 0)
                                    labelText += "(" + Tower.types[menus[menuLevel].returnCodeB, 0].buildCost + ")";

                        firstSize = gv.font_ingame1.MeasureString(labelText);

                        spriteBatch.DrawString(gv.font_ingame1, labelText,
                            new Vector2(drawPosition.X  + maxDisplace + extraOff + 5+1, drawPosition.Y + extraOff2 - firstSize.Y / 2 + 1),
                            Color.Black);

                        spriteBatch.DrawString(gv.font_ingame1, labelText,
                            new Vector2(drawPosition.X + maxDisplace + extraOff + 5, drawPosition.Y  + extraOff2 - firstSize.Y / 2),
                            drawColor);
                    }
            }
            drawColor = menus[menuLevel].labelX != "" ? Color.White : new Color(0.3f, 0.3f, 0.3f);
            if (menus[menuLevel].returnCodeX >= 0)
                if (Tower.types[menus[menuLevel].returnCodeX, 0].buildCost > gs.cash)
                    drawColor = new Color(0.3f, 0.3f, 0.3f);
            if (menus[menuLevel].returnCodeX >= 0 && gs.isTutorial)
                if (gs.tutorial.tCosts[menus[menuLevel].returnCodeX] == -1)
                    drawColor = new Color(0.3f, 0.3f, 0.3f);

            if (menus[menuLevel].labelX != "")
                if (menus[menuLevel].returnCodeX != 10 || !gs.hasSuperWeapon)
                    spriteBatch.Draw(gv.control_X,
                        new Rectangle((int)(drawPosition.X - maxDisplace * openPercent), (int)drawPosition.Y,
                            gv.control_X.Width / 4, gv.control_X.Height / 4),
                            drawColor);
            if (openPercent >= 1)
            {
                if (menus[menuLevel].labelX != "")
                    if (menus[menuLevel].returnCodeX != 10 || !gs.hasSuperWeapon)
                    {
                        drawColor = menus[menuLevel].returnCodeX >= 0 && (Tower.types[menus[menuLevel].returnCodeX, 0].buildCost > gs.cash || (gs.isTutorial && gs.tutorial.tCosts[menus[menuLevel].returnCodeX] == -1)) ? Color.Red : Color.White;
                        float extraOff = gv.control_X.Width / 4;
                        float extraOff2 = gv.control_X.Height / 8;

                        string labelText = menus[menuLevel].labelX;
                        if (menus[menuLevel].returnCodeX >= 0)
                            if (!gs.isTutorial || gs.tutorial.tCosts[menus[menuLevel].returnCodeX] != -1)
                                if (menus[menuLevel].returnCodeX >= 0)
                                    labelText += "(" + Tower.types[menus[menuLevel].returnCodeX, 0].buildCost + ")";

                        firstSize = gv.font_ingame1.MeasureString(labelText);

                        // Subtracting the full text width right-aligns the label so it ends 5
                        // pixels left of the icon, whose left edge is 32 pixels left of the
                        // anchor.
                        spriteBatch.DrawString(gv.font_ingame1, labelText,
                            new Vector2(drawPosition.X - maxDisplace - firstSize.X - 5+1, drawPosition.Y + extraOff2-firstSize.Y / 2+1),
                            Color.Black);

                        spriteBatch.DrawString(gv.font_ingame1, labelText,
                            new Vector2(drawPosition.X - maxDisplace - firstSize.X - 5, drawPosition.Y + extraOff2-firstSize.Y / 2),
                            drawColor);
                    }
            }
            // && binds tighter than ||, so the S key needs Game1.AllKeysUp while the gamepad A
            // button does not. Both paths still need releaseA, a non-empty label and the
            // superweapon check.
            if (Game1.AllKeysUp && Keyboard.GetState().IsKeyDown(Keys.S) || GamePad.GetState(gs.playerpad).Buttons.A == ButtonState.Pressed)
            {
                if (releaseA && menus[menuLevel].labelA != "" && (menus[menuLevel].returnCodeA != 10 || !gs.hasSuperWeapon))
                {
                        // Clearing AllKeysUp stops a held key from re-firing. Each key also clears
                        // a matching gs flag: S clears Down, D clears Right, A clears Left and W
                        // clears Up.
                        Game1.AllKeysUp = false;

                        gs.Key_Down_Released = false;
                        releaseA = false;

                        // For a root entry the return code is -1, so callMenuReturn does nothing
                        // and only the level changes. For a tower entry the next level is -1, so
                        // only the build attempt happens.
                        int returnLevel = menus[menuLevel].nextMenuA;

                        callMenuReturn(menus[menuLevel].returnCodeA);

                        if (returnLevel >= 0)
                        {
                            menuLevel = returnLevel;
                            // Resetting the slide replays the open animation for the new level and
                            // hides its labels until it completes.
                            openPercent = 0;
                            menuBlip.Play(gs.soundVolume, 0, 0);
                        }
                }
            }
            if (Game1.AllKeysUp && Keyboard.GetState().IsKeyDown(Keys.D) || GamePad.GetState(gs.playerpad).Buttons.B == ButtonState.Pressed)
            {
                if (releaseB && menus[menuLevel].labelB != "" && (menus[menuLevel].returnCodeB != 10 || !gs.hasSuperWeapon))
                {
                    Game1.AllKeysUp = false;

                    releaseB = false;
                    gs.Key_Right_Released = false;

                    int returnLevel = menus[menuLevel].nextMenuB;

                    callMenuReturn(menus[menuLevel].returnCodeB);

                    if (returnLevel >= 0)
                    {
                        menuLevel = returnLevel;
                        openPercent = 0;
                        menuBlip.Play(gs.soundVolume, 0, 0);
                    }
                }
            }
            if (Game1.AllKeysUp && Keyboard.GetState().IsKeyDown(Keys.A) || GamePad.GetState(gs.playerpad).Buttons.X == ButtonState.Pressed)
            {
                if (releaseX && menus[menuLevel].labelX != "" && (menus[menuLevel].returnCodeX != 10 || !gs.hasSuperWeapon))
                {
                    Game1.AllKeysUp = false;

                    releaseX = false;
                    gs.Key_Left_Released = false;

                    int returnLevel = menus[menuLevel].nextMenuX;

                    callMenuReturn(menus[menuLevel].returnCodeX);

                    if (returnLevel >= 0)
                    {
                        menuLevel = returnLevel;
                        openPercent = 0;
                        menuBlip.Play(gs.soundVolume, 0, 0);
                    }
                }
            }

            if (Game1.AllKeysUp && Keyboard.GetState().IsKeyDown(Keys.W) || GamePad.GetState(gs.playerpad).Buttons.Y == ButtonState.Pressed)
            {
                if (releaseY && menus[menuLevel].labelY != "" && (menus[menuLevel].returnCodeY != 10 || !gs.hasSuperWeapon))
                {
                    Game1.AllKeysUp = false;

                    releaseY = false;
                    gs.Key_Up_Released = false;

                    int returnLevel = menus[menuLevel].nextMenuY;

                    callMenuReturn(menus[menuLevel].returnCodeY);

                    if (returnLevel >= 0)
                    {
                        menuLevel = returnLevel;
                        openPercent = 0;
                        menuBlip.Play(gs.soundVolume, 0, 0);
                    }
                }
            }
            

            // Flags re-arm only when the pad reports the button released; picks made by keyboard
            // also wait on these flags.
            if (GamePad.GetState(gs.playerpad).Buttons.A == ButtonState.Released)
            {
                releaseA = true;
            }
            if (GamePad.GetState(gs.playerpad).Buttons.B == ButtonState.Released)
            {
                releaseB = true;
            }
            if (GamePad.GetState(gs.playerpad).Buttons.X == ButtonState.Released)
            {
                releaseX = true;
            }
            if (GamePad.GetState(gs.playerpad).Buttons.Y == ButtonState.Released)
            {
                releaseY = true;
            }

            // Progress grows by elapsed seconds times openSpeed; a 16 ms frame adds 0.016 × 10 =
            // 0.16, so the menu opens in about seven frames. It may pass 1 for one call before
            // being clamped to 1 on the next.
            if (openPercent < 1)
            {
                openPercent += ((DateTime.Now.Ticks - lastUpdateTime) / (float)TimeSpan.TicksPerSecond) * openSpeed;
            }
            else
                openPercent = 1;


            lastUpdateTime = DateTime.Now.Ticks;
        }

        /// <summary>
        /// Any failed guard returns quietly and leaves the menu open at the same level. These cases
        /// are a negative code, a cost above cash, a tutorial cost of -1, or an occupied cursor
        /// cell.
        /// </summary>
        public void callMenuReturn(int rCode)
        {
            if (rCode < 0) return;
            if (Tower.types[rCode, 0].buildCost > gs.cash) return;

            if (gs.isTutorial)
                if (gs.tutorial.tCosts[rCode] == -1)
                    return;
            

            if (gs.mGame.isSpaceOccupied(gs.cursorX, gs.cursorY, true) == false)
            {
                // The tower goes at the shared cursor cell, not at the menu's anchor position.
                gs.mGame.addTower(gs.cursorX, gs.cursorY, rCode);

                Hide();
            }

        }

        /// <summary>
        /// Per face button: the label (empty disables the slot), the next level (-1 for none) and
        /// the tower type code (-1 for none).
        /// </summary>
        struct MenuInfo
        {
            public string labelA;
            public string labelB;
            public string labelX;
            public string labelY;

            public int nextMenuA;
            public int nextMenuB;
            public int nextMenuX;
            public int nextMenuY;

            public int returnCodeA;
            public int returnCodeB;
            public int returnCodeX;
            public int returnCodeY;

            public MenuInfo(string la, int na, int ra, string lb, int nb, int rb, string lx, int nx, int rx, string ly, int ny, int ry)
            {
                labelA = la;
                nextMenuA = na;
                returnCodeA = ra;

                labelB = lb;
                nextMenuB = nb;
                returnCodeB = rb;

                labelX = lx;
                nextMenuX = nx;
                returnCodeX = rx;

                labelY = ly;
                nextMenuY = ny;
                returnCodeY = ry;
            }
        }
    }
}
