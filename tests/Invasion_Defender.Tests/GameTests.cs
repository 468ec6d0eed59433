using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Invasion_Defender.Tests.Controls;
using static Invasion_Defender.Tests.GameRunner;

namespace Invasion_Defender.Tests
{
    public class GameTests
    {
        // From the start to a new game, the menu item chosen with A, until the first wave can be sent (the last game's
        // wave banner holds it back for a moment).
        internal static IEnumerable<object> ToNewGame(GameState gs, int item = 0)
        {
            yield return Until(() => gs.currentState == GameState.g_state.INTRO);
            AttachPad();
            yield return Seconds(0.5);
            for (int i = 0; i < item; i++)
                yield return Push(Button.Down);
            yield return Push(Button.A);
            yield return Until(() => gs.currentState == GameState.g_state.GAME);
            yield return Until(() => gs.actionForLT != "");
        }

        static IEnumerable<object> Build(GameState gs, Button menu, Button entry)
        {
            Move(Axis.RightTrigger, 1);
            yield return Frames(2);
            yield return Push(menu);
            yield return Push(entry);
            Move(Axis.RightTrigger, 0);
            yield return Frames(2);
        }

        static IEnumerable<object> KeyboardBuild(Keys menu, Keys entry)
        {
            KeyDown(Keys.LeftShift);
            yield return Frames(2);
            yield return Tap(menu);
            yield return Tap(entry);
            KeyUp(Keys.LeftShift);
            yield return Frames(2);
        }

        static int Price(string action) => int.Parse(action.Substring(action.IndexOf('(') + 1).TrimEnd(')'));

        [Fact]
        public void Every_tower_is_built_from_the_build_menu_where_the_rules_allow_and_repeated_upgraded_sold_and_repaired()
        {
            WriteSave(stats => { stats.lifetimeScore = 2000000; return stats; });
            Play(Towers);
        }

        static IEnumerable<object> Towers(GameState gs)
        {
            yield return ToNewGame(gs);
            Assert.Equal((20, 80, false), (gs.lives, gs.cash, gs.isHardcore));
            Assert.Equal((5, 5), (gs.cursorX, gs.cursorY));
            yield return Push(Button.Right);
            yield return Tap(Keys.Up);
            Assert.Equal((6, 6), (gs.cursorX, gs.cursorY));
            Move(Axis.LeftX, -1);
            yield return Until(() => gs.cursorX == 2);
            Move(Axis.LeftX, 0);
            yield return Seconds(0.3);
            for (int i = gs.cursorY; i < 14; i++)
                yield return Tap(Keys.Up);
            Assert.Equal(14, gs.cursorY);

            yield return Build(gs, Button.A, Button.A);
            Assert.Equal(0, gs.mGame.gridTypes[gs.cursorX, 14]);
            Assert.Equal(75, gs.cash);

            gs.cash = 5000; // as if earned
            var entries = new[]
            {
                (Button.A, Button.B, 1), (Button.A, Button.X, 2), (Button.A, Button.Y, 9),
                (Button.B, Button.A, 4), (Button.B, Button.B, 5), (Button.B, Button.X, 6), (Button.B, Button.Y, 14),
                (Button.X, Button.A, 8), (Button.X, Button.B, 3), (Button.X, Button.X, 10),
            };
            foreach (var (menu, entry, type) in entries)
            {
                yield return Push(Button.Right);
                int cash = gs.cash;
                yield return Build(gs, menu, entry);
                Assert.Equal(type, gs.mGame.gridTypes[gs.cursorX, 14]);
                Assert.Equal(cash - Tower.types[type, 0].buildCost, gs.cash);
            }
            Assert.True(gs.hasSuperWeapon);
            Assert.Equal(-1, gs.lastTower);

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

            gs.cash = 5000;
            yield return Tap(Keys.Down);
            yield return Build(gs, Button.A, Button.A);
            yield return Tap(Keys.Left);
            Assert.Equal("repeat build (5)", gs.actionForA);
            yield return Push(Button.A);
            Assert.Equal(0, gs.mGame.gridTypes[gs.cursorX, 13]);

            Tower cannon = gs.mGame.whatTowerIsHere(gs.cursorX, 13);
            for (int level = 1; level <= 4; level++)
            {
                yield return Until(() => cannon.buildPercent == 1);
                yield return null;
                int cash = gs.cash;
                yield return Push(Button.X);
                Assert.Equal(level, cannon.currentLevel);
                Assert.Equal(cash - Tower.types[0, level].buildCost, gs.cash);
            }
            yield return Until(() => cannon.buildPercent == 1);
            yield return null;
            Assert.Equal("", gs.actionForX);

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

            Move(Axis.LeftTrigger, 1);
            yield return Seconds(0.2);
            Move(Axis.LeftTrigger, 0);
            Assert.Equal(0, EnemyWave.currentWave);
            yield return Tap(Keys.Right);
            Tower fresh = gs.mGame.whatTowerIsHere(gs.cursorX, 13);
            yield return Until(() => fresh.buildPercent == 1);
            yield return null;
            Assert.Equal("sell (2)", gs.actionForB);
            before = gs.cash - SaveData.currentStats.goldEarned;
            yield return Push(Button.B);
            yield return Until(() => gs.mGame.whatTowerIsHere(gs.cursorX, 13) == null);
            Assert.Equal(before + 2, gs.cash - SaveData.currentStats.goldEarned);

        }

        [Fact]
        public void Waves_cross_the_field_round_the_towers_pay_for_kills_cost_lives_and_end_in_game_over_then_a_new_game_and_quit()
        {
            DeleteSave();
            List<Thread> threads = null;
            Play(gs => Waves(gs, t => threads = t));
            Assert.All(threads, t => Assert.True(t.Join(2000)));
        }

        static IEnumerable<object> Waves(GameState gs, Action<List<Thread>> gameThreads)
        {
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

            yield return Tap(Keys.Space);
            Assert.Equal(0, EnemyWave.currentWave);
            Assert.Equal(15, EnemyWave.enemyQueue.Count + gs.enemyData.Count);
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

            while (gs.currentState == GameState.g_state.GAME)
            {
                Move(Axis.LeftTrigger, 1);
                yield return Seconds(0.2);
                Move(Axis.LeftTrigger, 0);
                yield return Seconds(3);
            }
            Assert.Equal(GameState.g_state.GAMEOVER, gs.currentState);
            Assert.True(gs.lives < 0);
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

            gameThreads(new[] { "PathFindThread", "TheTowerThread" }.Select(name => (Thread)typeof(Enemy).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).ToList());
            Quit();
            yield return Until(() => false);
        }
    }
}
