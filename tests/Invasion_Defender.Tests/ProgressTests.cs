/*
 * Follows progress across games: the tutorial run to its end or its loss, the game over tally that
 * adds the score to the lifetime total, badges with their banners and dates, and the unlocks that
 * gate styles and towers. Most scenarios start a game through GameTests and step it with pad
 * input; the last test calls SaveData.CheckStats directly on a GameState with no running game to
 * probe each threshold one point below and at its value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using static Invasion_Defender.Tests.Controls;
using static Invasion_Defender.Tests.GameRunner;
using Stage = Invasion_Defender.Tutorial.tutorialStage;

namespace Invasion_Defender.Tests
{
    public class ProgressTests
    {
        [Fact]
        public void The_tutorial_walks_through_every_step_to_TUTORIAL_COMPLETE_and_its_badge_and_fails_when_its_lives_run_out()
        {
            DeleteSave();
            Play(gs => Tutorial(gs, true));
            WaitForSave();
            Assert.True(SaveData.LoadStats());
            Assert.True(SaveData.currentStats.tutorialCompleted);
            Assert.True(SaveData.currentStats.medalList[12].isAwarded);

            DeleteSave();
            Play(gs => Tutorial(gs, false));
            Assert.False(SaveData.currentStats.tutorialCompleted);
        }

        static IEnumerable<object> Tutorial(GameState gs, bool defend)
        {
            yield return GameTests.ToNewGame(gs, 2);
            Tutorial t = gs.tutorial;
            Assert.True(gs.isTutorial);
            if (defend)
            {
                // A word wider than the message box stands on a line of its own.
                var sb = new SpriteBatch(gs.gv.graphics.GraphicsDevice);
                sb.Begin();
                string text = "Build " + new string('W', 40) + " then " + new string('W', 40);
                // The draw runs on a task that must finish within five seconds, so a wrap loop
                // that stops advancing fails the test instead of stalling it; the width is 300 -
                // 16 = 284.
                Assert.True(Task.Run(() => gs.gv.DrawWordWrapString(sb, gs.gv.font_ingame2, text, Vector2.Zero, 300 - 16, Color.White)).Wait(5000));
                sb.End();
                sb.Dispose();
            }

            // Waits for a showing message, checks its title and, when cursorX is given, the square
            // it moved the cursor to, then dismisses it with A and requires the stage counter to
            // move on; the default -1 skips the cursor check.
            IEnumerable<object> Message(string title, int cursorX = -1, int cursorY = -1)
            {
                yield return Until(() => t.currentStage.stageType == Stage.type.MESSAGE && t.messageShowing);
                Assert.Equal(title, t.currentStage.messageTitle);
                if (cursorX >= 0)
                    Assert.Equal((cursorX, cursorY), (gs.cursorX, gs.cursorY));
                int stage = t.stage;
                yield return Push(Button.A);
                Assert.True(t.stage > stage);
            }

            // Holds one stick axis fully over while the wait stage lasts, then centres it so the
            // stick does not keep acting in later stages.
            IEnumerable<object> Hold(Axis axis)
            {
                yield return Until(() => t.currentStage.stageType == Stage.type.WAITBUTTON);
                Move(axis, 1);
                yield return Until(() => t.currentStage.stageType != Stage.type.WAITBUTTON);
                Move(axis, 0);
            }

            yield return Message("Introduction");
            yield return Message("Playfield");
            yield return Until(() => t.currentStage.stageType == Stage.type.WAITBUTTON);
            yield return Push(Button.Right);
            yield return Message("Camera");
            yield return Hold(Axis.RightY);
            yield return Message("Camera");
            yield return Hold(Axis.RightX);
            yield return Message("Gameplay", 1, 10);
            yield return Message("Gameplay", 18, 10);
            yield return Message("Gameplay", 2, 9);
            // The tower the tutorial asks for goes on (2, 9), where the last message left the
            // cursor.
            yield return GameTests.Build(gs, Button.A, Button.A);
            yield return Message("Upgrades");
            yield return Push(Button.X);
            yield return Message("Repeat build", 2, 10);
            yield return Push(Button.A);
            // The ?. keeps the condition false while no tower stands on (2, 10); the extra frame
            // follows the finished build before X is pushed.
            yield return Until(() => gs.mGame.whatTowerIsHere(2, 10)?.buildPercent == 1);
            yield return null;
            yield return Push(Button.X);
            yield return Message("Selling");
            yield return Push(Button.B);
            yield return Message("More towers");
            Assert.Null(gs.mGame.whatTowerIsHere(2, 10));
            Assert.Equal(60, gs.cash);

            if (defend)
            {
                // Five more towers, one from the menu and four repeated with A, take cash from 60
                // to 10; with the tower kept on (2, 9) that makes six.
                yield return GameTests.CursorTo(gs, 16, 9);
                yield return GameTests.Build(gs, Button.A, Button.B);
                foreach (var (x, y) in new[] { (16, 11), (18, 11), (18, 9), (14, 11) })
                {
                    yield return GameTests.CursorTo(gs, x, y);
                    yield return Push(Button.A);
                }
                Assert.Equal(10, gs.cash);
                Assert.Equal(6, gs.towerData.Count);
            }
            else
                gs.lives = 0; // as if lost
            // The wave call is the wait stage that offers an LT action; calling it starts wave 0,
            // the first.
            yield return Until(() => t.currentStage.stageType == Stage.type.WAITBUTTON && gs.actionForLT != "");
            yield return GameTests.NextWave();
            Assert.Equal(0, EnemyWave.currentWave);
            if (!defend)
            {
                // With no lives, messages are dismissed as they come and single frames pass
                // otherwise until the game leaves GAME; lives end below 0.
                while (gs.currentState == GameState.g_state.GAME)
                    yield return t.messageShowing ? Push(Button.A) : null;
                Assert.True(gs.isTutorial && gs.lives < 0);
                yield break;
            }

            // A defended wave leads through these messages in this order before the game over.
            foreach (string title in new[] { "Enemies", "Enemies", "Repairing", "Repairing", "Strategy", "Tower Types", "Tower Types" })
                yield return Message(title);
            yield return Until(() => gs.currentState == GameState.g_state.GAMEOVER);
            Assert.True(gs.isTutorial && gs.lives > 0);
            Assert.True(SaveData.currentStats.tutorialCompleted);
            // The badge may land after tutorialCompleted is set, so it is waited for, and its
            // banner leads the display list.
            yield return Until(() => SaveData.currentStats.medalList[12].isAwarded);
            Assert.Equal("Educated player", SaveData.medalDisplayList[0].name);
            yield return Until(() => gs.mGameOver.canEnd);
            yield return Push(Button.Start);
            Assert.Equal(GameState.g_state.INTRO, gs.currentState);
        }

        [Fact]
        public void The_game_over_tally_adds_the_bonuses_tower_by_tower_lists_new_unlocks_and_keeps_a_trial_s_score_out_even_when_skipped()
        {
            // 74500 is 500 short of the 75000 for unlock 0.
            WriteSave(stats => { stats.lifetimeScore = 74500; return stats; });
            Play(gs => Tally(gs, true));
            Assert.Equal(74500, SaveData.currentStats.lifetimeScore);

            PlayFullVersion(gs => Tally(gs, false));
            WaitForSave();
            Assert.True(SaveData.LoadStats());
            // The full-version game pushes the total over 75000, and both games count as played.
            Assert.True(SaveData.currentStats.lifetimeScore > 75000);
            Assert.Equal(2, SaveData.currentStats.totalGamesPlayed);
        }

        static IEnumerable<object> Tally(GameState gs, bool skip)
        {
            yield return GameTests.ToNewGame(gs);
            yield return GameTests.Build(gs, Button.A, Button.A);
            yield return Push(Button.Right);
            yield return Push(Button.A);
            Assert.Equal(2, gs.towerData.Count);
            yield return GameTests.NextWave();
            gs.lives = 0; // as if lost
            yield return Until(() => gs.currentState == GameState.g_state.GAMEOVER);
            int score = gs.score, lifetime = SaveData.currentStats.lifetimeScore;
            yield return Seconds(1);
            var heading = new Color[GameView.SWIDTH * 20];
            // Drawn is set for one frame to copy a 20-pixel strip, 30 pixels under the safe area's
            // top, from the drawn back buffer, then cleared.
            Drawn = () => gs.gv.graphics.GraphicsDevice.GetBackBufferData(new Rectangle(GameView.SAFEX, GameView.SAFEY + 30, GameView.SWIDTH, 20), heading, 0, heading.Length);
            yield return Frames(1);
            Drawn = null;
            Assert.Contains(Color.Yellow, heading); // GAME OVER, above the 3D view's cleared viewport

            if (skip)
            {
                // A skips the tally: the towers go at once, ending is allowed straight away and
                // the trial score stays out.
                yield return Push(Button.A);
                Assert.Empty(gs.towerData);
                Assert.True(gs.mGameOver.canEnd);
                Assert.Equal(lifetime, SaveData.currentStats.lifetimeScore);
            }
            else
            {
                // Without skipping, towers leave one at a time and the total is untouched until
                // the tally ends.
                yield return Until(() => gs.towerData.Count == 1);
                Assert.Equal(lifetime, SaveData.currentStats.lifetimeScore);
                yield return Until(() => gs.mGameOver.canEnd);
                // The tally adds the game score, 500 and 100 for each of the two towers: 74500 +
                // score + 700 is at least 75200, so unlock 0 opens and is listed as new.
                Assert.Equal(lifetime + score + 500 + 2 * 100, SaveData.currentStats.lifetimeScore);
                Assert.Equal(new[] { 0 }, SaveData.unlockList);
                Assert.True(SaveData.isUnlocked(0));
            }
            yield return Push(Button.Start);
            Assert.Equal(GameState.g_state.INTRO, gs.currentState);
            Assert.Empty(SaveData.unlockList);
        }

        [Fact]
        public void Badges_are_awarded_by_their_rules_shown_in_a_banner_for_six_seconds_listed_with_their_date_and_saved()
        {
            // Each stat sits one below a badge: one tower built makes 50 and awards medal 9, one
            // wave sent makes 100 and awards medal 3.
            WriteSave(stats => { stats.towerBuiltCount = 49; stats.enemyWavesSent = 99; return stats; });
            Play(Badges);
            WaitForSave();
            Assert.True(SaveData.LoadStats());
            Assert.True(SaveData.currentStats.medalList[9].isAwarded && SaveData.currentStats.medalList[3].isAwarded);
        }

        static IEnumerable<object> Badges(GameState gs)
        {
            yield return GameTests.ToNewGame(gs);
            DateTime start = DateTime.Now;
            yield return GameTests.Build(gs, Button.A, Button.A);
            SerialData.Medal built = SaveData.currentStats.medalList[9];
            Assert.True(built.isAwarded);
            Assert.InRange(built.awardDate, start, DateTime.Now);
            Assert.Equal("Novice constructor", SaveData.medalDisplayList.Single().name);
            yield return GameTests.NextWave();
            Assert.True(SaveData.currentStats.medalList[3].isAwarded);
            Assert.Equal(new[] { "Novice constructor", "Wave rider" }, SaveData.medalDisplayList.Select(m => m.name));
            Assert.False(SaveData.currentStats.medalList[6].isAwarded);
            // Five seconds on both banners remain; the first, shown at the build, goes between 5.5
            // and 10 seconds after the start, bracketing its six seconds.
            yield return Seconds(5);
            Assert.Equal(2, SaveData.medalDisplayList.Count);
            yield return Until(() => SaveData.medalDisplayList.Count == 1);
            Assert.InRange(DateTime.Now - start, TimeSpan.FromSeconds(5.5), TimeSpan.FromSeconds(10));

            // Start pauses, item 4 of the pause menu returns to the intro, and item 3 there opens
            // the statistics, where sort mode 1 must draw the two new badges.
            yield return Push(Button.Start);
            for (int i = 0; i < 4; i++)
                yield return Push(Button.Down);
            yield return Push(Button.A);
            Assert.Equal(GameState.g_state.INTRO, gs.currentState);
            for (int i = 0; i < 3; i++)
                yield return Push(Button.Down);
            yield return Push(Button.A);
            yield return Push(Button.Y);
            yield return null;
            Assert.Equal(1, gs.gv.intro.medalSortMode);
            Assert.Equal(2, gs.gv.intro.medalDrawnCount);
        }

        [Fact]
        public void Unlocks_open_what_they_gate_and_no_more()
        {
            // 800000 passes 750000 for unlock 5 but not 1150000 for unlock 6, so unlocks 0 to 5
            // are open.
            WriteSave(stats => { stats.lifetimeScore = 800000; return stats; });
            Play(Unlocks);
        }

        static IEnumerable<object> Unlocks(GameState gs)
        {
            yield return GameTests.ToMainMenu(gs);
            Assert.Equal(new[] { true, true, true, true, true, true, false, false }, Enumerable.Range(0, 8).Select(SaveData.isUnlocked));
            for (int i = 0; i < 4; i++)
                yield return Push(Button.Down);
            yield return Push(Button.A);
            var styles = new List<int>();
            for (int i = 0; i < 3; i++)
            {
                yield return Push(Button.A);
                styles.Add(gs.gv.currentStyle);
            }
            Assert.Equal(new[] { 1, 2, 0 }, styles);
            yield return Push(Button.B);
            // B resets the selection to 0, so one Down lands on Hardcore.
            yield return Push(Button.Down);
            yield return Push(Button.A);
            Assert.True(gs.isHardcore);
            gs.cash = 5000; // as if earned
            var built = new List<int>();
            // Each pair is the build menu button and then the entry button; gridTypes at the
            // cursor records what was built, -1 meaning nothing, so the first pairing stays shut
            // while the others build types 4, 8 and 10.
            foreach (var (menu, entry) in new[] { (Button.B, Button.X), (Button.B, Button.A), (Button.X, Button.A), (Button.X, Button.X) })
            {
                yield return GameTests.Build(gs, menu, entry);
                built.Add(gs.mGame.gridTypes[gs.cursorX, gs.cursorY]);
                yield return Push(Button.Right);
            }
            Assert.Equal(new[] { -1, 4, 8, 10 }, built);

            // Back on the type 10 tower, one upgrade costs 1000 and takes it to level 1, after
            // which X offers nothing.
            yield return Push(Button.Left);
            Tower weapon = gs.mGame.whatTowerIsHere(gs.cursorX, gs.cursorY);
            yield return GameTests.UntilBuilt(weapon);
            Assert.Equal("upgrade (1000)", gs.actionForX);
            yield return Push(Button.X);
            Assert.Equal(1, weapon.currentLevel);
            yield return GameTests.UntilBuilt(weapon);
            Assert.Equal("", gs.actionForX);
        }

        [Fact]
        public void Badges_and_unlocks_are_awarded_at_their_thresholds_and_not_a_point_before()
        {
            // No game runs here: GameState gets nulls and the statics are reset so earlier tests
            // leave no awards or wave behind.
            var gs = new GameState(null, null);
            EnemyWave.currentWave = -1;
            SaveData.currentStats = new SerialData.Stats();
            SaveData.LoadMedals();
            SaveData.LoadUnlocks();
            // Values set for earlier rules stay in place, so pairs on one stat, such as 5 and 25
            // games, are checked in rising order.
            var rules = new (Action<int> set, int threshold, int medal)[]
            {
                (v => SaveData.currentStats.totalGamesPlayed = v, 5, 0), (v => SaveData.currentStats.totalGamesPlayed = v, 25, 1),
                (v => SaveData.currentStats.enemyWavesSent = v, 100, 3), (v => SaveData.currentStats.enemyWavesSent = v, 10000, 5),
                (v => SaveData.currentStats.enemyDestroyedCount = v, 1000, 7), (v => SaveData.currentStats.towerBuiltCount = v, 300, 10),
                (v => SaveData.currentStats.fullUpgrades = v, 25, 14), (v => SaveData.currentStats.goldEarned = v, 10000, 16),
                (v => SaveData.currentStats.totalTimePlayed = v, 28800, 26), (v => SaveData.currentStats.carpetBombCount = v, 1, 23),
            };
            foreach (var (set, threshold, medal) in rules)
            {
                set(threshold - 1);
                SaveData.CheckStats();
                Assert.False(SaveData.currentStats.medalList[medal].isAwarded);
                set(threshold);
                SaveData.CheckStats();
                Assert.True(SaveData.currentStats.medalList[medal].isAwarded);
            }

            // With 20 lives, wave index 9, the tenth wave, awards medal 19 and index 8 does not;
            // the wave then goes back to -1.
            gs.lives = 20;
            EnemyWave.currentWave = 8;
            SaveData.CheckStats();
            Assert.False(SaveData.currentStats.medalList[19].isAwarded);
            EnemyWave.currentWave = 9;
            SaveData.CheckStats();
            Assert.True(SaveData.currentStats.medalList[19].isAwarded);
            EnemyWave.currentWave = -1;

            // The list is cleared so it holds only the unlocks reached in this loop, which must
            // come in order 0 to 7.
            SaveData.unlockList.Clear();
            foreach (var (unlock, target) in new[] { (0, 75000), (1, 150000), (2, 225000), (3, 300000), (4, 540000), (5, 750000), (6, 1150000), (7, 1500000) })
            {
                SaveData.currentStats.lifetimeScore = target - 1;
                SaveData.CheckStats();
                Assert.False(SaveData.isUnlocked(unlock));
                SaveData.currentStats.lifetimeScore = target;
                SaveData.CheckStats();
                Assert.True(SaveData.isUnlocked(unlock));
            }
            Assert.Equal(Enumerable.Range(0, 8), SaveData.unlockList);
            WaitForSave();
        }
    }
}
