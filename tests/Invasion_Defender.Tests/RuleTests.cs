/*
 * Checks two game rules away from the menus: how paths lead round towers and how waves are queued,
 * the second on a GameState with no running game.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;
using static Invasion_Defender.Tests.GameRunner;

namespace Invasion_Defender.Tests
{
    public class RuleTests
    {
        [Fact]
        public void The_path_grid_leads_round_a_wall_of_towers_a_build_closing_its_last_gap_is_refused_and_aircraft_fly_straight_over()
        {
            DeleteSave();
            Play(Wall);
        }

        static IEnumerable<object> Wall(GameState gs)
        {
            yield return GameTests.ToNewGame(gs);
            // Type 14 towers fill column 10 from row 0 to 18, leaving row 19 as the only gap.
            for (int y = 0; y < 19; y++)
                gs.mGame.addTower(10, y, 14);
            Assert.Equal(19, gs.towerData.Count);
            // needPathRedo is private and static, so it is read by reflection; waiting, resetting
            // and waiting again makes the grid reflect the whole wall.
            FieldInfo redo = typeof(Astar).GetField("needPathRedo", BindingFlags.NonPublic | BindingFlags.Static);
            yield return Until(() => !(bool)redo.GetValue(null));
            Astar.resetPathGrid();
            yield return Until(() => !(bool)redo.GetValue(null));

            var route = new List<(int x, int y)>();
            (int x, int y) at = ((int)gs.gv.entranceSquares[0].X, (int)gs.gv.entranceSquares[0].Y);
            while (at.x < 20 && route.Count < 100)
            {
                // pathGrid columns sit 5 over from board columns; the 100-step cap keeps a
                // circling route from hanging.
                Astar.GridItem next = Astar.pathGrid[at.x + 5, at.y];
                at = (at.x + next.bestDirX, at.y + next.bestDirY);
                route.Add(at);
            }
            Assert.Equal(((int)gs.gv.exitSquares[0].X, (int)gs.gv.exitSquares[0].Y), route.Last());
            Assert.Contains((10, 19), route);
            Assert.DoesNotContain(route, p => p.x == 10 && p.y < 19);

            // A tower on (10, 19) would close the last gap, so addTower refuses it: the count
            // stays 19 and the square stays -1.
            Assert.False(Astar.isNotBlocked(10, 19));
            gs.mGame.addTower(10, 19, 14);
            Assert.Equal(19, gs.towerData.Count);
            Assert.Equal(-1, gs.mGame.gridTypes[10, 19]);
            Assert.True(Astar.isNotBlocked(15, 5));

            // An air enemy from waveDef[8], placed off the board at (-3, 10), heads straight right
            // instead of along the path.
            var helicopter = new Enemy(-3, 10, EnemyWave.waveDef[8]);
            Assert.True(helicopter.type.airUnit);
            Assert.Equal((1f, 0f), (helicopter.dirx, helicopter.diry));
        }

        [Fact]
        public void A_wave_queues_its_enemies_a_spawn_time_apart_an_early_call_scores_the_time_left_hardcore_adds_half_their_health_and_the_last_wave_is_the_last()
        {
            var gs = new GameState(null, null);
            SaveData.currentStats = new SerialData.Stats();
            SaveData.LoadMedals();
            SaveData.LoadUnlocks();
            EnemyWave.gs = gs;
            EnemyWave.enemyQueue = new List<EnemyWave.type>();
            EnemyWave.Init();

            // The first call starts wave 0 with 30 seconds to the next and queues 15 Jeeps 0.8
            // seconds apart, at 0.8, 1.6 and so on to 12.0.
            EnemyWave.nextWave(gs);
            Assert.Equal(0, EnemyWave.currentWave);
            Assert.Equal(30, EnemyWave.timeToNextWave);
            Assert.Equal(Enumerable.Range(1, 15).Select(j => 0.8f * j), EnemyWave.enemyQueue.Select(e => e.spawnMilli));
            Assert.All(EnemyWave.enemyQueue, e => Assert.Equal(("Jeeps", 100f, 0, false), (e.name, e.health, e.waveNumber, e.airUnit)));
            Assert.Equal(1, SaveData.currentStats.enemyWavesSent);

            EnemyWave.enemyQueue.Clear();
            // Calling early with 10.5 seconds left scores 10 * 5 * 1 = 50, and hardcore raises the
            // APC's 130 health by half to 195.
            EnemyWave.timeToNextWave = 10.5f;
            gs.isHardcore = true;
            EnemyWave.nextWave(gs);
            Assert.Equal(10 * 5 * 1, gs.score);
            Assert.Equal(15, EnemyWave.enemyQueue.Count);
            Assert.All(EnemyWave.enemyQueue, e => Assert.Equal(("APC1", 130f * 1.5f, 1), (e.name, e.health, e.waveNumber)));

            EnemyWave.currentWave = EnemyWave.waveDef.Length - 1;
            EnemyWave.enemyQueue.Clear();
            EnemyWave.nextWave(gs);
            Assert.Equal(EnemyWave.waveDef.Length - 1, EnemyWave.currentWave);
            Assert.Empty(EnemyWave.enemyQueue);
            EnemyWave.currentWave = -1; // the next game's menu would award the last wave's badges
        }
    }
}
