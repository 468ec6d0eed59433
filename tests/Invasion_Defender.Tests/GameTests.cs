/*
 * Drives the real game through scripted play: each test writes or deletes the save, then hands an
 * iterator scenario to Play or PlayFullVersion, which steps it once per update. Scenarios yield
 * waits (Until, Seconds, Frames) or nested step sequences (ToNewGame, Build, Push, Tap), and
 * assert on the shared GameState between yields. Input reaches the game only through the virtual
 * pad and pushed SDL key events, so each press yields frames before its effect is checked. Tests
 * run one at a time in one process and share static game state such as EnemyWave and SaveData,
 * which is why each one starts from a save it sets up itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static Invasion_Defender.Tests.Controls;
using static Invasion_Defender.Tests.GameRunner;

namespace Invasion_Defender.Tests
{
    public class GameTests
    {
        // From the start to the main menu, with a controller plugged in.
        internal static IEnumerable<object> ToMainMenu(GameState gs)
        {
            // The pad is attached only once the game is running and showing its intro, since it is
            // plugged into that running game.
            yield return Until(() => gs.currentState == GameState.g_state.INTRO);
            AttachPad();
            yield return Seconds(0.5);
        }

        // From the start to a new game, the menu item chosen with A, until the first wave can be sent (the last game's
        // wave banner holds it back for a moment).
        internal static IEnumerable<object> ToNewGame(GameState gs, int item = 0)
        {
            // A yielded sequence runs in place, so ToMainMenu's steps finish before the loop below
            // starts.
            yield return ToMainMenu(gs);
            // Item counts Down presses from the first entry: Hardcore passes 1 and expects a
            // hardcore game once that entry is unlocked.
            for (int i = 0; i < item; i++)
                yield return Push(Button.Down);
            yield return Push(Button.A);
            yield return Until(() => gs.currentState == GameState.g_state.GAME);
            // A non-empty LT action means the HUD offers to send a wave; tutorial games are not
            // held here.
            yield return Until(() => gs.actionForLT != "" || gs.isTutorial);
        }

        // The cursor to a tile, on the D-pad.
        internal static IEnumerable<object> CursorTo(GameState gs, int x, int y)
        {
            // X is fixed first, then Y; Up raises cursorY. A tile the cursor never reaches keeps
            // this loop going until the runner's timeout.
            while (gs.cursorX != x || gs.cursorY != y)
                yield return Push(gs.cursorX < x ? Button.Right : gs.cursorX > x ? Button.Left : gs.cursorY < y ? Button.Up : Button.Down);
        }

        internal static IEnumerable<object> Build(GameState gs, Button menu, Button entry)
        {
            // RT is held for two frames before the buttons, so the game sees it down when the menu
            // button is pressed, and released only after the entry. Build(gs, A, B), for example,
            // puts tower type 1 on the cursor's tile.
            Move(Axis.RightTrigger, 1);
            yield return Frames(2);
            yield return Push(menu);
            yield return Push(entry);
            Move(Axis.RightTrigger, 0);
            yield return Frames(2);
        }

        // LT: the next wave.
        internal static IEnumerable<object> NextWave()
        {
            // Full trigger maps to 1*2-1 = 1 in Move, raw 32767; 0.2 s held is long enough for the
            // game to read it across several frames.
            Move(Axis.LeftTrigger, 1);
            yield return Seconds(0.2);
            Move(Axis.LeftTrigger, 0);
        }

        // Until the tower is built, and a frame more for the HUD to offer what can be done with it.
        internal static IEnumerable<object> UntilBuilt(Tower tower)
        {
            // Exact equality on buildPercent; the null yield that follows matches no wait kind, so
            // it only costs one more update.
            yield return Until(() => tower.buildPercent == 1);
            yield return null;
        }

        internal static IEnumerable<object> KeyboardBuild(Keys menu, Keys entry)
        {
            // The keyboard path: LeftShift stands for RT and keys for buttons. The Waves scenario
            // shows S then D building the same type 1 as pad A then B, and D then W the type 14 of
            // B then Y.
            KeyDown(Keys.LeftShift);
            yield return Frames(2);
            yield return Tap(menu);
            yield return Tap(entry);
            KeyUp(Keys.LeftShift);
            yield return Frames(2);
        }

        [Fact]
        public void Every_tower_is_built_from_the_build_menu_where_the_rules_allow_and_repeated_upgraded_sold_and_repaired()
        {
            // The save gets a lifetime score of 2000000 before the game loads it; the scenario
            // then expects every build entry below to succeed.
            WriteSave(stats => { stats.lifetimeScore = 2000000; return stats; });
            Play(Towers);
        }

        static IEnumerable<object> Towers(GameState gs)
        {
            yield return ToNewGame(gs);
            // A fresh normal game is expected to start with 20 lives, 80 cash and the cursor on
            // (5, 5).
            Assert.Equal((20, 80, false), (gs.lives, gs.cash, gs.isHardcore));
            Assert.Equal((5, 5), (gs.cursorX, gs.cursorY));
            // Pad Right and keyboard Up each move one tile: (5, 5) becomes (6, 6).
            yield return Push(Button.Right);
            yield return Tap(Keys.Up);
            Assert.Equal((6, 6), (gs.cursorX, gs.cursorY));
            // The left stick, held fully left, moves the cursor repeatedly until x reaches 2; the
            // pause after release keeps the stick's motion out of the key taps below.
            Move(Axis.LeftX, -1);
            yield return Until(() => gs.cursorX == 2);
            Move(Axis.LeftX, 0);
            yield return Seconds(0.3);
            // The bound reads cursorY once, so this taps 14 - y times to reach row 14.
            for (int i = gs.cursorY; i < 14; i++)
                yield return Tap(Keys.Up);
            Assert.Equal(14, gs.cursorY);

            // A then A builds type 0 for 5 cash: 80 becomes 75.
            yield return Build(gs, Button.A, Button.A);
            Assert.Equal(0, gs.mGame.gridTypes[gs.cursorX, 14]);
            Assert.Equal(75, gs.cash);

            gs.cash = 5000; // as if earned
            // Each tuple is menu button, entry button and the tower type expected in gridTypes;
            // the cash drop is checked against that type's level-0 buildCost.
            var entries = new[]
            {
                (Button.A, Button.B, 1), (Button.A, Button.X, 2), (Button.A, Button.Y, 9),
                (Button.B, Button.A, 4), (Button.B, Button.B, 5), (Button.B, Button.X, 6), (Button.B, Button.Y, 14),
                (Button.X, Button.A, 8), (Button.X, Button.B, 3), (Button.X, Button.X, 10),
            };
            foreach (var (menu, entry, type) in entries)
            {
                // Each tower goes one tile further right along row 14, so no entry lands on an
                // occupied tile.
                yield return Push(Button.Right);
                int cash = gs.cash;
                yield return Build(gs, menu, entry);
                Assert.Equal(type, gs.mGame.gridTypes[gs.cursorX, 14]);
                Assert.Equal(cash - Tower.types[type, 0].buildCost, gs.cash);
            }
            // The last entry, X then X, builds type 10, the super weapon, which sets
            // hasSuperWeapon.
            Assert.True(gs.hasSuperWeapon);
            Assert.Equal(-1, gs.lastTower);

            // On row 13 with only 30 cash, A then X and another X then X both leave the tile empty
            // (-1) and the cash untouched; back on the super weapon's tile, RT and A offer
            // nothing.
            yield return Tap(Keys.Down);
            gs.cash = 30;
            yield return Build(gs, Button.A, Button.X);
            Assert.Equal(-1, gs.mGame.gridTypes[gs.cursorX, 13]);
            Assert.Equal(30, gs.cash);
            yield return Build(gs, Button.X, Button.X);
            Assert.Equal(-1, gs.mGame.gridTypes[gs.cursorX, 13]);
            yield return Tap(Keys.Up);
            Assert.Equal("", gs.actionForRT);
            Assert.Equal("", gs.actionForA);

            // Builds a cannon on row 13, then on the empty tile to its left A offers to repeat
            // that build at its cost of 5 and builds a second type 0.
            gs.cash = 5000;
            yield return Tap(Keys.Down);
            yield return Build(gs, Button.A, Button.A);
            yield return Tap(Keys.Left);
            Assert.Equal("repeat build (5)", gs.actionForA);
            yield return Push(Button.A);
            Assert.Equal(0, gs.mGame.gridTypes[gs.cursorX, 13]);

            Tower cannon = gs.mGame.whatTowerIsHere(gs.cursorX, 13);
            // The third projectile has NaN as its second argument; after one update none of the
            // three may remain in projectileData.
            var shots = new[] { new Projectile(cannon, 0, 0, 0, null, 1, 0, 0, false), new Projectile(cannon, 0, 0, 0, null, 1, 0, 0, false), new Projectile(cannon, float.NaN, 0, 0, null, 1, 0, 0, false) };
            shots[0].isDead = shots[1].isDead = true; // as if both hit in one frame
            gs.projectileData.AddRange(shots);
            yield return null;
            Assert.DoesNotContain(gs.projectileData, p => shots.Contains(p));

            Model model = gs.gv.towerModels[Tower.types[0, 0].modelNum];
            // Drawn records the renamed mesh's bone transform and the game's radiusWobble after
            // each draw. A rotation about Y by angle w has M11 = cos w and M31 = sin w, checked to
            // three decimal places.
            model.Meshes[0].Name = "Rotator1"; // as if the art had a spinning part
            Matrix spun = Matrix.Identity;
            float wobble = 0;
            Drawn = () => (spun, wobble) = (model.Bones[model.Meshes[0].ParentBone.Index].Transform, gs.gv.game.radiusWobble);
            yield return Frames(3);
            Drawn = null;
            Assert.Equal(Math.Cos(wobble), spun.M11, 3);
            Assert.Equal(Math.Sin(wobble), spun.M31, 3);
            // Each upgrade waits for the previous build to finish; X raises currentLevel by one
            // and charges that level's buildCost. After level 4, X offers nothing.
            for (int level = 1; level <= 4; level++)
            {
                yield return UntilBuilt(cannon);
                int cash = gs.cash;
                yield return Push(Button.X);
                Assert.Equal(level, cannon.currentLevel);
                Assert.Equal(cash - Tower.types[0, level].buildCost, gs.cash);
            }
            yield return UntilBuilt(cannon);
            Assert.Equal("", gs.actionForX);

            // At 300 health Y offers repair; repairing for 2.5 s must raise health and spend cash,
            // and a second Y stops it.
            cannon.currentHealth = 300; // as if hit
            yield return null;
            Assert.Equal("repair", gs.actionForY);
            int before = gs.cash;
            yield return Push(Button.Y);
            Assert.True(cannon.isRepairing);
            yield return Seconds(2.5);
            Assert.True(cannon.currentHealth > 300);
            Assert.True(gs.cash < before);
            yield return Push(Button.Y);
            Assert.False(cannon.isRepairing);

            // NextWave sends wave 0; a new game starts at wave -1, as the Waves test asserts.
            yield return NextWave();
            Assert.Equal(0, EnemyWave.currentWave);
            yield return Tap(Keys.Right);
            // Right moves back onto the first cannon of row 13, which was never upgraded and sells
            // for 2.
            Tower fresh = gs.mGame.whatTowerIsHere(gs.cursorX, 13);
            yield return UntilBuilt(fresh);
            Assert.Equal("sell (2)", gs.actionForB);
            // Kills during the wave add cash, so cash minus goldEarned is compared before and
            // after to isolate the sale.
            before = gs.cash - SaveData.currentStats.goldEarned;
            yield return Push(Button.B);
            // The tower leaves its tile some updates after B, so the check waits for it.
            yield return Until(() => gs.mGame.whatTowerIsHere(gs.cursorX, 13) == null);
            Assert.Equal(before + 2, gs.cash - SaveData.currentStats.goldEarned);

        }

        [Fact]
        public void Waves_cross_the_field_round_the_towers_pay_for_kills_cost_lives_and_end_in_game_over_then_a_new_game_and_quit()
        {
            DeleteSave();
            // Waves hands back the pathfinding and tower threads; each must end within 2 seconds
            // after the game closes.
            List<Thread> threads = null;
            Play(gs => Waves(gs, t => threads = t));
            Assert.All(threads, t => Assert.True(t.Join(2000)));
        }

        static IEnumerable<object> Waves(GameState gs, Action<List<Thread>> gameThreads)
        {
            // Builds type 1 at (4, 9), (4, 11), (6, 11) and (6, 9), and type 14 at (7, 9), mixing
            // keyboard, pad and the repeat build on A.
            yield return ToNewGame(gs);
            yield return Tap(Keys.Left);
            for (int i = 0; i < 4; i++)
                yield return Tap(Keys.Up);
            Assert.Equal((4, 9), (gs.cursorX, gs.cursorY));
            yield return KeyboardBuild(Keys.S, Keys.D);
            yield return Push(Button.Up);
            yield return Push(Button.Up);
            yield return Build(gs, Button.A, Button.B);
            yield return Push(Button.Right);
            yield return Push(Button.Right);
            yield return Push(Button.A);
            yield return Tap(Keys.Down);
            yield return Tap(Keys.Down);
            yield return KeyboardBuild(Keys.S, Keys.D);
            yield return Tap(Keys.Right);
            yield return KeyboardBuild(Keys.D, Keys.W);
            Assert.Equal(new[] { 1, 1, 1, 1, 14 }, new[] { (4, 9), (4, 11), (6, 11), (6, 9), (7, 9) }.Select(p => gs.mGame.gridTypes[p.Item1, p.Item2]));
            Assert.Equal(39, gs.cash);

            gs.gv.enemyModels[EnemyWave.waveDef[0].modelNum].Meshes[0].Name = "Piston3"; // as if the art had a piston
            // Space sends wave 0: its 15 enemies are split between the queue and the field.
            yield return Tap(Keys.Space);
            Assert.Equal(0, EnemyWave.currentWave);
            Assert.Equal(15, EnemyWave.enemyQueue.Count + gs.enemyData.Count);
            // Tower tiles are fixed before the wave. The Until runs every update and latches
            // onTower if any ground unit stands on one, until a kill scores and a life is lost.
            var towers = gs.towerData.Select(t => (t.posx, t.posy)).ToList();
            bool onTower = false;
            yield return Until(() =>
            {
                onTower |= gs.enemyData.Any(e => !e.type.airUnit && towers.Contains((e.posx, e.posy)));
                return gs.score > 0 && gs.lives < 20;
            });
            Assert.False(onTower);
            Assert.True(gs.cash > 39);
            Assert.True(SaveData.currentStats.enemyDestroyedCount > 0);

            // Sends a wave roughly every 3.2 s while the game lasts; the state must end in
            // GAMEOVER with lives below zero.
            while (gs.currentState == GameState.g_state.GAME)
            {
                yield return NextWave();
                yield return Seconds(3);
            }
            Assert.Equal(GameState.g_state.GAMEOVER, gs.currentState);
            Assert.True(gs.lives < 0);
            // Start works only once canEnd is set, and leads back to the intro; A then starts a
            // game with 20 lives, 80 cash, wave -1 and no towers.
            yield return Until(() => gs.mGameOver.canEnd);
            yield return Push(Button.Start);
            Assert.Equal(GameState.g_state.INTRO, gs.currentState);

            yield return Seconds(0.5);
            yield return Push(Button.A);
            Assert.Equal(GameState.g_state.GAME, gs.currentState);
            Assert.Equal((20, 80, -1), (gs.lives, gs.cash, EnemyWave.currentWave));
            Assert.Empty(gs.towerData);
            yield return Until(() => gs.actionForLT != "");
            yield return Tap(Keys.Space);
            yield return Until(() => gs.enemyData.Count > 0);

            // The private static threads are read while enemies are on the field. Quit then pushes
            // SDL's quit event, and the never-true wait keeps the scenario from exiting the game
            // itself, so the quit path is what ends the run.
            gameThreads(new[] { "PathFindThread", "TheTowerThread" }.Select(name => (Thread)typeof(Enemy).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).ToList());
            Quit();
            yield return Until(() => false);
        }

        [Fact]
        public void The_super_weapon_is_built_once_charges_and_fires_an_air_strike_a_carpet_bomb_and_a_nuke_by_its_level()
        {
            // The same high lifetime score as the tower test, before the game loads the save.
            WriteSave(stats => { stats.lifetimeScore = 2000000; return stats; });
            Play(SuperWeapons);
        }

        static IEnumerable<object> SuperWeapons(GameState gs)
        {
            yield return ToNewGame(gs);
            gs.cash = 5000; // as if earned
            // X then X builds type 10 at (5, 5); a second one at (6, 5) is refused.
            yield return Build(gs, Button.X, Button.X);
            Tower weapon = gs.mGame.whatTowerIsHere(5, 5);
            Assert.Equal(10, weapon.typeNumber);
            Assert.True(gs.hasSuperWeapon);
            yield return Push(Button.Right);
            yield return Build(gs, Button.X, Button.X);
            Assert.Null(gs.mGame.whatTowerIsHere(6, 5));
            yield return Push(Button.Left);

            // Indexed by weapon level; slot 0 stays unused and is skipped in the check below.
            int[] fired = new int[4];
            for (int level = 1; level <= 3; level++)
            {
                // Firing while charging must leave the current SuperWeapon instance in place.
                yield return Until(() => gs.superWeaponCharging);
                Assert.Equal(level, gs.superWeaponLevel);
                Assert.True(gs.superWeaponCountDown > 170);
                SuperWeapon last = gs.superWeapon;
                yield return Push(Button.RightShoulder);
                Assert.Same(last, gs.superWeapon);
                // The nuke needs at least three enemies on the field (posx >= 0) so its effect can
                // be checked afterwards.
                if (level == 3)
                {
                    yield return NextWave();
                    yield return Until(() => gs.enemyData.Count(e => e.posx >= 0) >= 3);
                }
                // Forcing the countdown to 0 skips the charge; waiting until it still reads 0 on
                // an update lets the game see it charged before RB fires.
                gs.superWeaponCountDown = 0; // charged
                yield return Until(() => gs.superWeaponCountDown == 0);
                yield return Push(Button.RightShoulder);
                Assert.NotSame(last, gs.superWeapon);
                Assert.Equal(level, gs.superWeapon.weaponLevel);
                Assert.True(gs.superWeaponCountDown > 170);
                // Each level must raise its own counter by one: air strike, carpet bomb, then
                // nuke.
                fired[level] = level == 1 ? SaveData.currentStats.airStrikeCount : level == 2 ? SaveData.currentStats.carpetBombCount : SaveData.currentStats.tacticalNukeCount;
                if (level < 3)
                {
                    yield return UntilBuilt(weapon);
                    Assert.StartsWith("upgrade", gs.actionForX);
                    yield return Push(Button.X);
                }
            }
            Assert.Equal(new[] { 1, 1, 1 }, fired.Skip(1));
            // Every enemy on the field when the nuke fires must have no health left once nukeTimer
            // starts; afterwards the weapon clears and the timer is back at 0.
            var onField = gs.enemyData.ToList();
            yield return Until(() => SuperWeapon.nukeTimer > 0);
            Assert.All(onField, e => Assert.True(e.curHealth <= 0));
            yield return Until(() => gs.superWeapon == null);
            Assert.Equal(0, SuperWeapon.nukeTimer);
        }

        [Fact]
        public void Start_pauses_with_its_menu_the_right_stick_moves_the_camera_and_the_left_bumper_shows_the_overlay()
        {
            DeleteSave();
            Play(Pause);
        }

        static IEnumerable<object> Pause(GameState gs)
        {
            yield return ToNewGame(gs);
            // The right stick's Y sets the pitch: 0.5 s up gives 8, 0.6 s down gives 15. X turns
            // the camera to 90, which returns towards 0 once released.
            Move(Axis.RightY, 1);
            yield return Seconds(0.5);
            Assert.Equal(8, gs.cameraPitch);
            Move(Axis.RightY, -1);
            yield return Seconds(0.6);
            Assert.Equal(15, gs.cameraPitch);
            Move(Axis.RightY, 0);
            Move(Axis.RightX, 1);
            yield return Seconds(1);
            Assert.Equal(90, gs.cameraRotate);
            Move(Axis.RightX, 0);
            yield return Seconds(1);
            Assert.InRange(gs.cameraRotate, 0, 10);
            yield return Until(() => gs.cameraRotate < 0.5f);

            // B then Y builds a type-14 tower at (5, 5) and halves its health; the cursor then
            // moves off it.
            yield return Build(gs, Button.B, Button.Y);
            Tower wall = gs.mGame.whatTowerIsHere(5, 5);
            wall.currentHealth = wall.maxHealth / 2; // as if hit
            yield return Push(Button.Down);
            yield return Push(Button.Down);
            var blocked = new Color[1];
            // After each draw, the world point (5, 0, 0.02) is projected to the screen and that
            // back-buffer pixel read. Without LB it must be dark red; with LB held, red above 40
            // and green below 20, and the tower's xTint (0.5, 0.5, 0).
            Drawn = () =>
            {
                Vector3 at = gs.gv.graphics.GraphicsDevice.Viewport.Project(new Vector3(5, 0, 0.02f), gs.gv.render.projectionMatrix, gs.gv.render.viewMatrix, Matrix.Identity);
                gs.gv.graphics.GraphicsDevice.GetBackBufferData(new Rectangle((int)at.X, (int)at.Y, 1, 1), blocked, 0, 1);
            };
            yield return Frames(2);
            Assert.True(blocked[0].R < 20);
            Press(Button.LeftShoulder);
            yield return Frames(3);
            Assert.True(blocked[0].R > 40 && blocked[0].G < 20);
            Vector4 tint = gs.gv.towerModels[Tower.types[wall.typeNumber, 0].modelNum].Meshes[0].Effects[0].Parameters["xTint"].GetValueVector4();
            Assert.Equal(0.5f, tint.X, 2);
            Assert.Equal(0.5f, tint.Y, 2);
            Assert.Equal(0f, tint.Z);
            Release(Button.LeftShoulder);
            Drawn = null;

            HudView pause = gs.gv.hud;
            // Start pauses with the selection at 0. Down and A sets sound to 0, A again to 0.1,
            // and the next entry sets music and MediaPlayer to 0; Up twice then A resumes.
            yield return Push(Button.Start);
            Assert.True(gs.gamePaused);
            Assert.Equal(0, pause.selection);
            yield return Push(Button.Down);
            yield return Push(Button.A);
            Assert.Equal(0f, gs.soundVolume);
            yield return Push(Button.A);
            Assert.Equal(0.1f, gs.soundVolume, 3);
            yield return Push(Button.Down);
            yield return Push(Button.A);
            Assert.Equal(0f, gs.musicVolume);
            Assert.Equal(0f, MediaPlayer.Volume);
            yield return Push(Button.Up);
            yield return Push(Button.Up);
            yield return Push(Button.A);
            Assert.False(gs.gamePaused);
            yield return Push(Button.Start);
            Assert.True(gs.gamePaused);
            yield return Push(Button.Start);
            Assert.False(gs.gamePaused);
            // Selection 4 leaves to the intro unpaused; the saving thread is joined before the
            // save is read back for the 0.1 sound volume.
            yield return Push(Button.Start);
            for (int i = 0; i < 4; i++)
                yield return Push(Button.Down);
            Assert.Equal(4, pause.selection);
            yield return Push(Button.A);
            Assert.Equal(GameState.g_state.INTRO, gs.currentState);
            Assert.False(gs.gamePaused);
            WaitForSave();
            Assert.True(SaveData.LoadStats());
            Assert.Equal(0.1f, SaveData.currentStats.soundVol, 3);
        }

        [Fact]
        public void Hardcore_is_locked_until_its_unlock_and_then_plays_with_its_cash_health_and_waves()
        {
            // With no save, the second menu entry leaves the game at the intro; saving unlocks[2]
            // as awarded makes it start hardcore with 1200 cash.
            DeleteSave();
            Play(LockedHardcore);
            WriteSave(stats => { stats.unlocks[2].isAwarded = true; return stats; });
            Play(Hardcore);
        }

        static IEnumerable<object> LockedHardcore(GameState gs)
        {
            yield return ToMainMenu(gs);
            yield return Push(Button.Down);
            yield return Push(Button.A);
            yield return Seconds(0.5);
            Assert.Equal(GameState.g_state.INTRO, gs.currentState);
        }

        static IEnumerable<object> Hardcore(GameState gs)
        {
            yield return ToNewGame(gs, 1);
            Assert.True(gs.isHardcore);
            Assert.Equal((20, 1200), (gs.lives, gs.cash));
            // From wave 2, Space sends wave 3, whose enemies must have 1.5 times the wave's
            // defined health.
            EnemyWave.currentWave = 2; // as if two waves had passed
            yield return Tap(Keys.Space);
            Assert.Equal(3, EnemyWave.currentWave);
            yield return Until(() => gs.enemyData.Count > 0);
            Assert.Equal(EnemyWave.waveDef[3].health * 1.5f, gs.enemyData[0].maxHealth);
            // Once wave 4 starts by itself no wave-3 enemy is left queued; 2 s after the queue
            // empties, wave 4 is still current with over 50 left before the next.
            yield return Until(() => EnemyWave.currentWave == 4);
            Assert.DoesNotContain(EnemyWave.enemyQueue, e => e.waveNumber == 3);
            yield return Until(() => EnemyWave.enemyQueue.Count == 0);
            yield return Seconds(2);
            Assert.Equal(4, EnemyWave.currentWave);
            Assert.True(EnemyWave.timeToNextWave > 50);
        }

        [Fact]
        public void Clearing_the_last_wave_ends_the_game_with_the_tally_and_its_level_bonus()
        {
            DeleteSave();
            // PlayFullVersion turns the trial check off for this game only.
            PlayFullVersion(Victory);
        }

        static IEnumerable<object> Victory(GameState gs)
        {
            yield return ToNewGame(gs);
            // The build lowers cash, and the score is read after it, so the tally is measured from
            // this score.
            yield return Build(gs, Button.A, Button.A);
            int score = gs.score;
            EnemyWave.currentWave = EnemyWave.waveDef.Length - 1; // as if the last wave had been sent
            yield return Until(() => gs.currentState == GameState.g_state.GAMEOVER);
            Assert.True(gs.isCompleted);
            yield return Until(() => gs.mGameOver.canEnd);
            // The tally adds 500 per wave and 100: a score of 40 with 25 waves gives 40 + 12500 +
            // 100 = 12640. One game played, since the save was deleted first.
            Assert.Equal(score + EnemyWave.waveDef.Length * 500 + 100, SaveData.currentStats.lifetimeScore);
            Assert.Equal(1, SaveData.currentStats.totalGamesPlayed);
        }
    }
}
