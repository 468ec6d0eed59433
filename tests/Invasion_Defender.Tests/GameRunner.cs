using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Invasion_Defender.Tests
{
    // Runs the real game, as Program does, on the one thread that every game of this process runs on (MonoGame keeps
    // the first thread that touches it as its UI thread), with a scenario stepped once a frame. The tests' saves go to
    // an XDG data folder of their own.
    static class GameRunner
    {
        public static readonly string SaveFile;
        /// <summary>
        /// Each queued game runs to its end before the next one starts, all on this one thread.
        /// </summary>
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        static GameRunner()
        {
            string home = Path.Combine(Path.GetTempPath(), "invasion-defender-tests-" + Environment.ProcessId);
            // On Unix .NET takes LocalApplicationData from XDG_DATA_HOME, so the storage stub's
            // SavedGames lands here. It is set in the static constructor, before any game runs.
            // The process id keeps concurrent test runs apart.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            SaveFile = Path.Combine(home, "SavedGames", SaveData.folderSaveName, SaveData.savename);
            new Thread(() => { foreach (Action a in work.GetConsumingEnumerable()) a(); }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The condition itself is the step; Scenario recognises a Func&lt;bool&gt;.
        /// </summary>
        public static object Until(Func<bool> condition) => condition;

        // Until the game has drawn n more frames: input that the game reads while drawing, or that is pressed and
        // released within one frame's run of updates, needs them.
        public static object Frames(int n)
        {
            int until = draws + n;
            return Until(() => draws >= until);
        }

        /// <summary>
        /// Static, so the count carries across games; Frames only compares against it relatively.
        /// </summary>
        static int draws;

        // Called once a frame after the game has drawn it, before it is shown.
        public static Action Drawn;

        public static object Seconds(double seconds) => TimeSpan.FromSeconds(seconds);

        // Writes the save file through the game's own SaveData, as an earlier session would have left it.
        public static void WriteSave(Func<SerialData.Stats, SerialData.Stats> change)
        {
            SaveData.GetStorageDevice();
            SaveData.currentStats = new SerialData.Stats { screenSize = new Rectangle(0, 0, 1280, 780), musicVol = 1, soundVol = 1 };
            SaveData.LoadMedals();
            SaveData.LoadUnlocks();
            SaveData.currentStats = change(SaveData.currentStats);
            SaveData.SaveStats();
            // SaveStats writes on SaveData's savingThread; waiting makes sure the file is complete
            // before a game reads it.
            WaitForSave();
        }

        public static void WaitForSave()
        {
            ((Thread)typeof(SaveData).GetField("savingThread", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))?.Join();
        }

        public static void DeleteSave()
        {
            if (File.Exists(SaveFile))
                File.Delete(SaveFile);
        }

        // One game as the full version: a test's own call, the only one that sets the trial check off.
        public static void PlayFullVersion(Func<GameState, IEnumerable<object>> scenario)
        {
            Guide.SimulateTrialMode = false;
            try
            {
                Play(scenario);
            }
            finally
            {
                // Put back even when the scenario fails, so later games run in trial mode.
                Guide.SimulateTrialMode = true;
            }
        }

        // Each yield ends a frame; a Func<bool> yielded holds the scenario until it answers true, a TimeSpan for that
        // long, and a sequence of steps runs in its place.
        public static void Play(Func<GameState, IEnumerable<object>> scenario, int timeoutSeconds = 240)
        {
            Exception failure = null;
            var done = new ManualResetEventSlim();
            work.Add(() =>
            {
                try
                {
                    using (Game1 game = new Game1())
                    {
                        game.Components.Add(new Scenario(game, scenario(SaveData.gs).GetEnumerator(), TimeSpan.FromSeconds(timeoutSeconds), e => failure = e));
                        game.Run();
                    }
                    // MonoGame deletes a disposed game's GL context in the next game's loop, after SDL has closed
                    // the display it belonged to, and crashes: forget it instead.
                    ((IList)typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
                }
                catch (Exception e)
                {
                    // A failure reported by the scenario wins over one from shutting the game
                    // down.
                    failure = failure ?? e;
                }
                // So a frame hook set by one test does not fire in the next test's game.
                Drawn = null;
                done.Set();
            });
            done.Wait();
            if (failure != null)
                throw new Exception("The game scenario failed", failure);
        }

        class Scenario : DrawableGameComponent
        {
            /// <summary>
            /// Nested step sequences; the top one is running.
            /// </summary>
            readonly Stack<IEnumerator<object>> steps = new Stack<IEnumerator<object>>();
            readonly Stopwatch clock = Stopwatch.StartNew();
            readonly TimeSpan timeout;
            readonly Action<Exception> fail;
            Func<bool> waitFor;

            public Scenario(Game game, IEnumerator<object> steps, TimeSpan timeout, Action<Exception> fail) : base(game)
            {
                this.steps.Push(steps);
                this.timeout = timeout;
                this.fail = fail;
            }

            public override void Draw(GameTime gameTime)
            {
                // Counted on every game's frames.
                draws++;
                Drawn?.Invoke();
            }

            public override void Update(GameTime gameTime)
            {
                if (steps.Count == 0)
                    return;
                try
                {
                    // Measured from when the Scenario was created, and checked only while updates
                    // run.
                    if (clock.Elapsed > timeout)
                        throw new TimeoutException("The scenario did not finish in " + timeout);
                    if (waitFor != null && !waitFor())
                        return;
                    waitFor = null;
                    // Finished sequences are dropped. When the outermost one ends, the game exits.
                    while (!steps.Peek().MoveNext())
                    {
                        steps.Pop();
                        if (steps.Count == 0)
                        {
                            Game.Exit();
                            return;
                        }
                    }
                    object step = steps.Peek().Current;
                    if (step is IEnumerable<object> sequence)
                    {
                        steps.Push(sequence.GetEnumerator());
                        // A nested sequence takes its first step in the same update, so entering
                        // it costs no frame. Any other step, null included, just ends the frame.
                        Update(gameTime);
                    }
                    else if (step is Func<bool> condition)
                        waitFor = condition;
                    else if (step is TimeSpan wait)
                    {
                        TimeSpan until = clock.Elapsed + wait;
                        waitFor = () => clock.Elapsed >= until;
                    }
                }
                catch (Exception e)
                {
                    // Later updates, before the exit takes effect, do nothing.
                    steps.Clear();
                    fail(e);
                    Game.Exit();
                }
            }
        }
    }
}
