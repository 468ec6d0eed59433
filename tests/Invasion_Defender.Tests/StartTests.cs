/*
 * Starts the game from no save and follows it from the splash to the main menu, then checks the
 * menu items, the moving ticker and the theme song playing.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static Invasion_Defender.Tests.GameRunner;

namespace Invasion_Defender.Tests
{
    public class StartTests
    {
        [Fact]
        public void The_game_loads_behind_its_splash_and_comes_to_the_main_menu_with_its_ticker_and_theme()
        {
            DeleteSave();
            Play(Start);
        }

        static IEnumerable<object> Start(GameState gs)
        {
            Assert.Equal(GameState.g_state.PRELOADER, gs.currentState);
            // Loading passes step 6 while the splash is still up and reaches 100 by the time the
            // intro is shown.
            yield return Until(() => gs.gv.loadCounter > 6);
            Assert.Equal(GameState.g_state.PRELOADER, gs.currentState);
            yield return Until(() => gs.currentState == GameState.g_state.INTRO);
            yield return Seconds(1);
            Assert.False(GameView.LOADING);
            Assert.Equal(100, gs.gv.loadCounter);
            Assert.Equal(new[] { "Normal", "Hardcore", "Tutorial", "Statistics", "Options", "Exit" }, Enumerable.Range(0, 6).Select(i => gs.gv.intro.selectionString[0, i]));
            Assert.Equal(0, gs.gv.intro.menuNum);
            Assert.True(IntroView.tickerPosition > 0);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            Assert.Same(gs.gv.mainTheme, MediaPlayer.Queue.ActiveSong);
        }
    }
}
