/*
 * Drives the main menu, the options, the statistics pages, the save file and the last menu item
 * through scripted key and pad input. Each scenario is an iterator handed to Play: every yield
 * passes a step such as a tap, a push, a wait or a condition, and the asserts after it check the
 * game once that step is done. A test that plays twice calls WaitForSave between runs so the
 * second start reads what the first wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static Invasion_Defender.Tests.Controls;
using static Invasion_Defender.Tests.GameRunner;

namespace Invasion_Defender.Tests
{
    public class MenuTests
    {
        [Fact]
        public void Arrows_move_through_the_main_menu_again_and_again_and_enter_or_the_pad_opens_its_items()
        {
            DeleteSave();
            Play(MainMenu);
        }

        /// <summary>
        /// Selection does not wrap: five Downs from 0 reach the last item 5, a sixth stays there,
        /// and two Ups then give 3. Item 3 opens menu 2 and item 4 opens menu 1, and leaving either
        /// puts selection back at 0.
        /// </summary>
        static IEnumerable<object> MainMenu(GameState gs)
        {
            yield return GameTests.ToMainMenu(gs);
            IntroView menu = gs.gv.intro;
            for (int i = 1; i <= 5; i++)
            {
                yield return Tap(Keys.Down);
                Assert.Equal(i, menu.selection);
            }
            yield return Tap(Keys.Down);
            Assert.Equal(5, menu.selection);
            yield return Tap(Keys.Up);
            yield return Tap(Keys.Up);
            Assert.Equal(3, menu.selection);
            yield return Tap(Keys.Enter);
            Assert.Equal(2, menu.menuNum);
            yield return Push(Button.B);
            Assert.Equal((0, 0), (menu.menuNum, menu.selection));
            for (int i = 0; i < 4; i++)
                yield return Tap(Keys.Down);
            yield return Tap(Keys.Enter);
            Assert.Equal((1, 0), (menu.menuNum, menu.selection));
            for (int i = 0; i < 4; i++)
                yield return Tap(Keys.Down);
            yield return Tap(Keys.Enter);
            Assert.Equal((0, 0), (menu.menuNum, menu.selection));

            // The pad repeats the route: Down steps like the arrow key and Start opens an item
            // like Enter.
            for (int i = 0; i < 4; i++)
                yield return Push(Button.Down);
            Assert.Equal(4, menu.selection);
            yield return Push(Button.Start);
            Assert.Equal(1, menu.menuNum);
            yield return Push(Button.B);
            Assert.Equal(0, menu.menuNum);
        }

        [Fact]
        public void Options_cycle_the_unlocked_styles_and_step_the_volumes_and_the_next_start_comes_up_with_them()
        {
            // 80000 passes the 75000 needed for unlock 0 but not the 300000 of unlock 3, so Enter
            // on the style item toggles between styles 0 and 1.
            WriteSave(stats => { stats.lifetimeScore = 80000; return stats; });
            Play(SetOptions);
            WaitForSave();
            Play(SavedOptions);
        }

        static IEnumerable<object> SetOptions(GameState gs)
        {
            yield return GameTests.ToMainMenu(gs);
            Assert.True(SaveData.isUnlocked(0));
            Assert.False(SaveData.isUnlocked(3));
            for (int i = 0; i < 4; i++)
                yield return Tap(Keys.Down);
            yield return Tap(Keys.Enter);
            Assert.Equal(1, gs.gv.intro.menuNum);

            // Assert.Same holds because the content manager returns the same cached object for the
            // same asset name; style 0 shows Terrain_Model3 and style 1 Terrain_Model2.
            Model canyon = gs.targetGame.Content.Load<Model>("Terrain_Model2"), countryside = gs.targetGame.Content.Load<Model>("Terrain_Model3");
            Assert.Same(countryside, gs.gv.TerrainModels[0]);
            yield return Tap(Keys.Enter);
            Assert.Equal(1, gs.gv.currentStyle);
            Assert.Same(canyon, gs.gv.TerrainModels[0]);
            yield return Tap(Keys.Enter);
            Assert.Equal(0, gs.gv.currentStyle);
            Assert.Same(countryside, gs.gv.TerrainModels[0]);
            yield return Tap(Keys.Enter);
            Assert.Equal(1, gs.gv.currentStyle);

            // Volumes step by 0.1 and wrap: sound at 1 goes to 0 and then 0.1, music from 1 needs
            // three Enters to reach 0.2, and MediaPlayer.Volume follows the music value.
            yield return Tap(Keys.Down);
            Assert.Equal(1f, gs.soundVolume);
            yield return Tap(Keys.Enter);
            Assert.Equal(0f, gs.soundVolume);
            yield return Tap(Keys.Enter);
            Assert.Equal(0.1f, gs.soundVolume, 3);
            yield return Tap(Keys.Down);
            for (int i = 0; i < 3; i++)
                yield return Tap(Keys.Enter);
            Assert.Equal(0.2f, gs.musicVolume, 3);
            Assert.Equal(0.2f, MediaPlayer.Volume, 3);
            yield return Tap(Keys.Down);
            yield return Tap(Keys.Down);
            yield return Tap(Keys.Enter);
            Assert.Equal(0, gs.gv.intro.menuNum);
        }

        /// <summary>
        /// The second start must come up with the first run's style and volumes; one Enter on music
        /// then lifts 0.2 to 0.3, and leaving with B shows the new value already in currentStats.
        /// </summary>
        static IEnumerable<object> SavedOptions(GameState gs)
        {
            yield return GameTests.ToMainMenu(gs);
            Assert.Equal(1, gs.gv.currentStyle);
            Assert.Same(gs.targetGame.Content.Load<Model>("Terrain_Model2"), gs.gv.TerrainModels[0]);
            Assert.Equal(0.1f, gs.soundVolume, 3);
            Assert.Equal(0.2f, gs.musicVolume, 3);

            for (int i = 0; i < 4; i++)
                yield return Tap(Keys.Down);
            yield return Tap(Keys.Enter);
            yield return Tap(Keys.Down);
            yield return Tap(Keys.Down);
            yield return Tap(Keys.Enter);
            yield return Push(Button.B);
            Assert.Equal(0, gs.gv.intro.menuNum);
            Assert.Equal(0.3f, SaveData.currentStats.musicVol, 3);
        }

        [Fact]
        public void Statistics_sort_and_scroll_the_badges_show_the_stats_page_and_go_back_on_the_pad()
        {
            WriteSave(stats => { stats.medalList[12].isAwarded = true; stats.enemyDestroyedCount = 42; return stats; });
            Play(Statistics);
        }

        static IEnumerable<object> Statistics(GameState gs)
        {
            yield return GameTests.ToMainMenu(gs);
            IntroView menu = gs.gv.intro;
            for (int i = 0; i < 3; i++)
                yield return Push(Button.Down);
            yield return Push(Button.A);
            // Three Downs reach item 3, which opens page 0 of the statistics with all 36 badges
            // drawn in sort mode 0.
            Assert.Equal((2, 0, 0), (menu.menuNum, menu.statPage, menu.medalSortMode));
            Assert.Equal(36, menu.medalDrawnCount);

            foreach (int mode in new[] { 1, 2, 3, 0 })
            {
                yield return Push(Button.Y);
                Assert.Equal(mode, menu.medalSortMode);
            }
            yield return Push(Button.Y);
            // A frame passes before medalDrawnCount is read so it reflects the new mode: mode 1
            // draws the one awarded badge and mode 2 the other 35, together 36.
            yield return null;
            Assert.Equal(1, menu.medalDrawnCount);
            yield return Push(Button.Y);
            yield return null;
            Assert.Equal(35, menu.medalDrawnCount);
            yield return Push(Button.Y);
            yield return Push(Button.Y);

            // Holding the stick down drives medalScrollPosition below 0 and holding it up moves it
            // back; the stick is centred each time so it stops acting.
            Move(Axis.LeftY, -1);
            yield return Seconds(0.5);
            Move(Axis.LeftY, 0);
            float scrolled = menu.medalScrollPosition;
            Assert.True(scrolled < 0);
            Move(Axis.LeftY, 1);
            yield return Seconds(0.2);
            Move(Axis.LeftY, 0);
            Assert.True(menu.medalScrollPosition > scrolled);

            // A flips statPage between 0 and 1, and B leaves for the main menu even from page 1.
            yield return Push(Button.A);
            Assert.Equal(1, menu.statPage);
            Assert.Equal(42, SaveData.currentStats.enemyDestroyedCount);
            yield return Push(Button.A);
            Assert.Equal(0, menu.statPage);
            yield return Push(Button.A);
            Assert.Equal(1, menu.statPage);
            yield return Push(Button.B);
            Assert.Equal((0, 0), (menu.menuNum, menu.selection));
        }

        [Fact]
        public void The_first_start_writes_the_save_file_and_the_next_start_reads_it_back()
        {
            DeleteSave();
            // The scenario is a single step that ends the run once the intro menu is up.
            Play(gs => new object[] { Until(() => gs.currentState == GameState.g_state.INTRO) });
            WaitForSave();
            Assert.True(File.Exists(SaveFile));
            Assert.True(SaveData.LoadStats());
            Assert.Equal(0, SaveData.currentStats.lifetimeScore);

            SaveData.currentStats.lifetimeScore = 50000;
            SaveData.currentStats.medalList[3].isAwarded = true;
            SaveData.SaveStats();
            WaitForSave();
            // currentStats is replaced before the second start, so the values asserted next can
            // only come from the file.
            SaveData.currentStats = new SerialData.Stats();
            Play(gs => new object[] { Until(() => gs.currentState == GameState.g_state.INTRO) });
            Assert.Equal(50000, SaveData.currentStats.lifetimeScore);
            Assert.True(SaveData.currentStats.medalList[3].isAwarded);
            // 50000 is under the 75000 needed for unlock 0, so it stays locked.
            Assert.False(SaveData.isUnlocked(0));

            // Contents that are not a save make LoadStats report false instead of throwing.
            File.WriteAllText(SaveFile, "not a save");
            Assert.False(SaveData.LoadStats());
            // Opening with FileShare.None throws if another handle is still open, so this shows
            // the failed load let go of the file.
            File.Open(SaveFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        [Fact]
        public void In_trial_mode_the_last_item_goes_to_sign_in_and_the_game_goes_on_and_in_the_full_version_it_exits()
        {
            DeleteSave();
            // Console.Out is captured for the run and restored in finally, so a failing run does
            // not leave later output going into this buffer.
            TextWriter console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                Play(BuyNow);
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("sign-in is not available here", printed.ToString());

            bool exitChosen = false;
            // ExitGame ends on a condition that never holds, so only the game stopping ends the
            // run; the flag, set just before Enter, shows the scenario got that far.
            PlayFullVersion(gs => ExitGame(gs, () => exitChosen = true));
            Assert.True(exitChosen);
        }

        static IEnumerable<object> BuyNow(GameState gs)
        {
            yield return GameTests.ToMainMenu(gs);
            Assert.True(Guide.IsTrialMode);
            for (int i = 0; i < 5; i++)
                yield return Tap(Keys.Down);
            yield return Tap(Keys.Enter);
            yield return Seconds(1);
            Assert.Equal(GameState.g_state.INTRO, gs.currentState);
            Assert.Equal(0, gs.gv.intro.menuNum);
        }

        static IEnumerable<object> ExitGame(GameState gs, Action chosen)
        {
            yield return GameTests.ToMainMenu(gs);
            for (int i = 0; i < 5; i++)
                yield return Tap(Keys.Down);
            chosen();
            yield return Tap(Keys.Enter);
            yield return Until(() => false);
        }
    }
}
