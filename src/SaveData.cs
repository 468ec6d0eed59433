/*
 * Keeps the player's lasting statistics, medals and score unlocks, and shows newly queued medals
 * on screen. A storage device is chosen through the Guide's asynchronous selector, and its
 * callback stores the device in saveDevice. Every later load, save or delete first asks
 * checkSaveStatus, which warns once when no device is set. LoadStats replaces currentStats with
 * the XML file from the device's container, and SaveStats writes it back on a new background
 * thread that deletes the old file and serializes under a lock. CheckStats adds elapsed play time
 * to the totals, then awards the medals and unlocks whose thresholds the totals or the running
 * GameState meet, and DrawMedals plays the first queued medal through a timed grow, show and
 * shrink animation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Threading = System.Threading;

namespace Invasion_Defender
{
    /// <summary>
    /// Nearly everything here is static. The constructor only fills the shared display lists and
    /// the GameState reference, so it must run before the static methods that read gs and before
    /// the draw methods that read the lists.
    /// </summary>
    class SaveData
    {
        public static bool gameDataLoaded=false;
        /// <summary>
        /// Null until the selector callback returns a device. A non-null device can still be
        /// disconnected, which is why each file operation also checks IsConnected.
        /// </summary>
        public static StorageDevice saveDevice = null;
        /// <summary>
        /// True from the moment the device selector is started until its callback runs.
        /// </summary>
        public static bool waitingOnResult = false;
        /// <summary>
        /// Name of the file inside the storage container named by folderSaveName. Loading, saving
        /// and deleting all build the same path from these two values, so changing either one makes
        /// earlier saves invisible to the game.
        /// </summary>
        public static String savename = "stats113.sav";
        public static String folderSaveName = "Invasion Defender";
        /// <summary>
        /// Medals waiting to be shown, paired by index with medalDisplayTimers. DrawMedals only
        /// works on index 0 and removes from both lists together, so entries must also be added to
        /// both lists together.
        /// </summary>
        public static List<SerialData.Medal> medalDisplayList;
        /// <summary>
        /// Seconds each queued medal has been on screen. An entry of exactly 0 makes DrawMedals
        /// play the medal sound on that medal's first frame.
        /// </summary>
        public static List<float> medalDisplayTimers;
        public static List<int> unlockList;
        /// <summary>
        /// Gate for the storage warning in checkSaveStatus. It is cleared after one attempt to show
        /// the warning and set again by GetStorageDevice, so each new selection round can warn once
        /// more.
        /// </summary>
        public static bool notDisplayed;
        /// <summary>
        /// Shared by the loader, the background saver and the award checks. LoadStats replaces it
        /// whole, while LoadMedals and LoadUnlocks rebuild its medal and unlock arrays.
        /// </summary>
        public static SerialData.Stats currentStats;
        private static object m_lock=new object(); //for locking save file down while it saves
        public static GameState gs;
        private static Threading.Thread savingThread; //thread for saving data

        /// <summary>
        /// Stores the game state in a static field and replaces the three static lists, so creating
        /// another instance discards any medals still queued for display.
        /// </summary>
        public SaveData(GameState state){
            gs=state;
            medalDisplayList = new List<SerialData.Medal>();
            unlockList = new List<int>();
            medalDisplayTimers = new List<float>();
        }

        /// <summary>
        /// Resets the warning gate, then opens the asynchronous storage selector only when the
        /// Guide is hidden and no connected device is held. Returns whether a selection request is
        /// pending at that moment. It returns false when a connected device already exists or the
        /// Guide is showing. It also returns false when starting the selector throws, and in that
        /// case the device is cleared as well.
        /// </summary>
        public static bool GetStorageDevice()
        {
            notDisplayed = true;
            waitingOnResult = false;
            if(!Guide.IsVisible && !waitingOnResult){
            // A device that is still connected is kept, so repeated calls do not reopen the
            // selector.
            if(saveDevice==null || !saveDevice.IsConnected){
                        try
                        {
                            // Raised before the call, so the flag reads true until
                            // GotStorageDevice clears it.
                            waitingOnResult = true;

                            Guide.BeginShowStorageDeviceSelector(GotStorageDevice, null);
                        }
                        catch
                        {
                            waitingOnResult = false;
                            saveDevice = null;
                        }
                }
            }
            return waitingOnResult;
        }

        /// <summary>
        /// Callback for the device selector. Any exception from ending the request leaves
        /// saveDevice null, so the next checkSaveStatus call shows its warning.
        /// </summary>
        public static void GotStorageDevice(IAsyncResult result)
        {
            try
            {
                // Get the selected storage device.

                saveDevice = Guide.EndShowStorageDeviceSelector(result);
            }
            catch{
                saveDevice=null;
            }
            // Cleared whether or not a device came back, which ends the pending state that
            // GetStorageDevice reports.
            waitingOnResult = false;
        }

        /// <summary>
        /// Removes the save file if it is present. When no device is set or the device is
        /// disconnected, it returns quietly and leaves the file alone. With no device it may also
        /// trigger the one-time storage warning. SaveThread calls it first so the new file is
        /// written from empty.
        /// </summary>
        public static void DeleteSave()
        {

            if (!checkSaveStatus())
                return;

            if (!saveDevice.IsConnected)
                return;

                        // Open a storage container.
                        StorageContainer container = saveDevice.OpenContainer(folderSaveName);
            // Get the path to the save game
            string filename = Path.Combine(container.Path, savename);

            // Check to see whether the save exists.
            if (File.Exists(filename))
                // Delete it so that we can create one fresh.
                File.Delete(filename);

            // Dispose the container.
            container.Dispose();
        }
         
        /// <summary>
        /// Returns at once, and each call starts a fresh thread running SaveThread. Two quick calls
        /// give two threads, which m_lock makes write one after the other. The later thread writes
        /// currentStats as it stands when that thread gets the lock.
        /// </summary>
        public static void SaveStats()
        {
            
                savingThread = new Threading.Thread(new Threading.ThreadStart(SaveThread));
                savingThread.Priority = Threading.ThreadPriority.Normal;
            savingThread.Start();
        }

        private static void SaveThread()
        {
            if (!checkSaveStatus())
                return;

            // Held across both the delete and the write, so two saving threads never touch the
            // file at the same time.
            lock (m_lock)
            {
                // Pins this thread to hardware thread 4 through the XNA threading extension before
                // any file work starts.
                Threading.Thread.CurrentThread.SetProcessorAffinity(new[] { 4 });
                    if (saveDevice.IsConnected)
                    {
                        // The delete must come first because FileMode.OpenOrCreate does not
                        // truncate. Writing shorter XML over a longer old file would leave stale
                        // bytes at the end. Any exception in these steps is caught and dropped, so
                        // the caller gets no sign of how the save went.
                        try
                        {
                            // Delete Previously Saved
                            DeleteSave();

                            // Open a storage container.
                            using StorageContainer container = saveDevice.OpenContainer(folderSaveName);

                            // Get the path to the save game
                            string filename = Path.Combine(container.Path, savename);

                            //copy all the data
                            using Stream stream = File.Open(filename, FileMode.OpenOrCreate);
                            // XmlSerializer writes the public members of SerialData.Stats,
                            // including the medal and unlock arrays. Those members must therefore
                            // stay XML-serializable for saving and loading to match.
                            XmlSerializer serializer =
                            new XmlSerializer(typeof(SerialData.Stats));
                            serializer.Serialize(stream, SaveData.currentStats);
                            stream.Close();
                            // Dispose the container.
                            container.Dispose();
                        }
                        catch
                        {
                        }
                    }
            }
        }

        /// <summary>
        /// Returns whether a device has been chosen. It does not test IsConnected, which callers
        /// check next. When no device is set and the gate is open, it asks the Guide to show a
        /// one-button warning and closes the gate. If the Guide is already visible, the warning is
        /// skipped but the gate still closes, so the warning is not retried until GetStorageDevice
        /// reopens the gate.
        /// </summary>
        public static bool checkSaveStatus()
        {
            if (saveDevice == null && notDisplayed)
            {
                if (!Guide.IsVisible)
                {
                    String message = "No storage device was selected or the storage device has been removed. All progress from this point will not be saved.";

                    Guide.BeginShowMessageBox(
                        title: "Storage Error",
                        text: message,
                        buttons: new String[] { "Ok" },
                        focusButton: 0,
                        icon: MessageBoxIcon.Warning,
                        callback: confirmwarning,
                        state: null);
                }
                notDisplayed = false;
            }
            
            return saveDevice != null;
        }
        /// <summary>
        /// Completes the asynchronous message box; which button was pressed is not used.
        /// </summary>
        private static void confirmwarning(IAsyncResult result)
        {
            Guide.EndShowMessageBox(result);
        }

        /// <summary>
        /// Replaces currentStats with the deserialized file and returns true only when the file
        /// existed and was read without error. It returns false, leaving currentStats as it was, in
        /// four cases: no device is set, the device is disconnected, no file exists, or opening or
        /// parsing throws.
        /// </summary>
        public static bool LoadStats()
        {
            if (!checkSaveStatus())
                return false;

            if (saveDevice.IsConnected)
            {
                try
                {
                    Boolean exists=false;

                    // Open a storage container.
                    using StorageContainer container = saveDevice.OpenContainer(folderSaveName);

                    // Get the path to the save game
                    String filename = Path.Combine(container.Path, savename);

                    // Check to see whether the save exists.
                    if (File.Exists(filename))
                    {
                        // Open the file
                        using Stream stream = File.Open(filename, FileMode.Open);
                        // Deserialization builds a new Stats object, so any references to the
                        // previous currentStats held elsewhere keep the old values.
                        XmlSerializer serializer =
                            new XmlSerializer(typeof(SerialData.Stats));
                        SaveData.currentStats = (SerialData.Stats)serializer.Deserialize(stream);
                        stream.Close();
                        exists = true;
                    }
                        // Dispose the container.
                        container.Dispose();
                    return exists;
                }
                catch
                {
                    return false;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Animates only the first queued medal, advancing its timer by the frame's elapsed
        /// seconds. With timer t: below 0.5 the holder grows with percent = 2t, so t = 0.25 gives
        /// 0.5. From 0.5 to 5 the full holder shows the medal. From 5 to 6 the holder shrinks with
        /// percent = 6 − t, so t = 5.5 gives 0.5. At 6 or more the medal and its timer are dropped,
        /// nothing is drawn that frame, and the next medal starts on the following call.
        /// </summary>
        public void DrawMedals(SpriteBatch sb, GameTime gt)
        {
            Vector2 middleScreen;
            float percent;

            if (medalDisplayList.Count == 0)
                return;

            // Checked before the timer advances, so the sound plays once, on the first frame of
            // each medal whose timer was queued as 0.
            if (medalDisplayTimers[0] == 0)
            {
                Sound.Play("medalsound", gs.soundVolume);
            }
            // Converts the frame's ticks to seconds. For example, 166,667 ticks divided by
            // 10,000,000 ticks per second gives about 0.0167 s for a 60 Hz frame.
            medalDisplayTimers[0] = medalDisplayTimers[0] + gt.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond;

            // Anchors the display at the horizontal centre of the safe area, on its top edge.
            middleScreen = new Vector2(GameView.SAFEX + GameView.SWIDTH / 2, GameView.SAFEY);
            sb.Begin(SpriteBlendMode.AlphaBlend);
            if (medalDisplayTimers[0] < 0.5f)
            {
                percent = medalDisplayTimers[0] * 2;
                DrawMedalHolder(sb, middleScreen.X, middleScreen.Y, percent,1f);
            }
            else if (medalDisplayTimers[0] >= 0.5f && medalDisplayTimers[0] < 5f)
            {
                DrawSingleMedal(sb, middleScreen.X, middleScreen.Y, medalDisplayList[0], 1f);
            }
            else if (medalDisplayTimers[0] >= 5f && medalDisplayTimers[0] < 6f)
            {
                percent = 6 - medalDisplayTimers[0];
                DrawMedalHolder(sb, middleScreen.X, middleScreen.Y, percent, 1f);
            }
            else
            {
                // Both lists lose index 0 together, so the remaining medals stay paired with their
                // own timers.
                medalDisplayTimers.RemoveAt(0);
                medalDisplayList.RemoveAt(0);
            }
            sb.End();
        }

        /// <summary>
        /// Draws the full-width holder first. It then draws the centred name, with a black copy 2
        /// pixels down and right as a shadow. Below that comes the description, wrapped at 450
        /// pixels, and then one to three stars by medal type. The description's left edge comes
        /// from its unwrapped width, so a long description starts further left than a short one.
        /// </summary>
        public void DrawSingleMedal(SpriteBatch sb, float x, float y, SerialData.Medal medal, float alpha)
        {
            String name = medal.name;
            String description = medal.description;

            DrawMedalHolder(sb, x, y, 1f, alpha);

            var size = gs.gv.font_ingame1.MeasureString(name);
            sb.DrawString(gs.gv.font_ingame1, name, new Vector2(x - size.X / 2 + 2, y + 2f), new Color(0f, 0f, 0f, alpha));
            sb.DrawString(gs.gv.font_ingame1, name, new Vector2(x - size.X / 2, y), new Color(1f, 1f, 1f, alpha));

            size = gs.gv.font_ingame2.MeasureString(description);
            gs.gv.DrawWordWrapString(sb,gs.gv.font_ingame2, description, new Vector2(x - size.X / 2, y+24), 450, new Color(0.56f, 0.93f, 0.56f, alpha));

            // Star offsets are measured from the centre. Gold uses x−96, x−16 and x+64, 80 pixels
            // apart. Silver uses x−46 and x+14, 60 apart. Bronze uses the single x−16 that gold's
            // middle star also uses. Any other type draws no stars.
            switch(medal.type){
                case SerialData.Medal.MedalType.GOLD:
                    sb.Draw(gs.gv.AwardStar, new Vector2(x -96, y + 45), new Color(0.56f, 0.93f, 0.56f, alpha));
                    sb.Draw(gs.gv.AwardStar, new Vector2(x -16, y + 45), new Color(0.56f, 0.93f, 0.56f, alpha));
                    sb.Draw(gs.gv.AwardStar, new Vector2(x +64, y + 45), new Color(0.56f, 0.93f, 0.56f, alpha));
                    break;
                case SerialData.Medal.MedalType.SILVER:
                    sb.Draw(gs.gv.AwardStar, new Vector2(x -46, y + 45), new Color(0.56f, 0.93f, 0.56f, alpha));
                    sb.Draw(gs.gv.AwardStar, new Vector2(x + 14, y + 45), new Color(0.56f, 0.93f, 0.56f, alpha));
                    break;
                case SerialData.Medal.MedalType.BRONZE:
                    sb.Draw(gs.gv.AwardStar, new Vector2(x -16, y + 45), new Color(0.56f, 0.93f, 0.56f, alpha));
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Stretches HUDScreen outward from the centre by percent. The left edge is x − 25 −
        /// 225·percent and the width is 450·percent + 50. At percent 1 it spans x − 250 to x + 250;
        /// at percent 0 it leaves a 50-pixel stub from x − 25 to x + 25. The left cap sits on the
        /// left edge and the right cap starts at x + 225·percent. The height stays 80 throughout.
        /// </summary>
        public void DrawMedalHolder(SpriteBatch sb, float x, float y,float percent, float alpha)
        {
            sb.Draw(gs.gv.HUDScreen, new Rectangle((int)(x - 25 - 225 * percent), (int)y, ((int)(450 * percent))+50, 80), new Color(new Vector4(1f,1f,1f,alpha)));
            sb.Draw(gs.gv.CapLeft, new Vector2(x - 25 - 225 * percent, y), new Color(new Vector4(1f,1f,1f,alpha)));
            sb.Draw(gs.gv.CapRight, new Vector2(x  + 225 * percent, y), new Color(new Vector4(1f,1f,1f,alpha)));
        }

        /// <summary>
        /// Builds a fresh 20-slot unlock table, discarding any award state already held. Every slot
        /// is first marked awarded, so slots 8 to 19, which are never replaced, count as unlocked
        /// in isUnlocked and are skipped by CheckStats. Slots 0 to 7 are then overwritten with
        /// their real entries. Each entry's first argument repeats its slot index, and score
        /// targets rise with the index, from 75,000 at slot 0 to 1,500,000 at slot 7.
        /// </summary>
        public static void LoadUnlocks()
        {
            currentStats.unlocks = new SerialData.Unlocks[20];

            for (int i = 0; i < 20; i++)
            {
                currentStats.unlocks[i].isAwarded = true;
            }
            currentStats.unlocks[2] = new SerialData.Unlocks(2, SerialData.Unlocks.UnlockType.MODE, "Hardcore", 225000, 0, 0);
            currentStats.unlocks[5] = new SerialData.Unlocks(5, SerialData.Unlocks.UnlockType.WEAPON, "C.Bomb", 750000, 0, 0);
            currentStats.unlocks[7] = new SerialData.Unlocks(7, SerialData.Unlocks.UnlockType.WEAPON, "Nuke", 1500000, 0, 0);
            currentStats.unlocks[6] = new SerialData.Unlocks(6, SerialData.Unlocks.UnlockType.WEAPON, "Boost", 1150000, 0, 0);

            currentStats.unlocks[1] = new SerialData.Unlocks(1, SerialData.Unlocks.UnlockType.WEAPON, "Stun", 150000, 0, 0);
            currentStats.unlocks[4] = new SerialData.Unlocks(4, SerialData.Unlocks.UnlockType.WEAPON, "Shield", 540000, 0, 0);

            currentStats.unlocks[0] = new SerialData.Unlocks(0, SerialData.Unlocks.UnlockType.STYLE, "Canyon", 75000, 1, 0);
            currentStats.unlocks[3] = new SerialData.Unlocks(3, SerialData.Unlocks.UnlockType.STYLE, "Docks", 300000, 2, 0);
            
        }

        /// <summary>
        /// Reads the award flag straight from the table. An index outside 0 to 19 throws, as does
        /// calling this before the unlock table has been built or loaded.
        /// </summary>
        public static bool isUnlocked(int i)
        {
            return currentStats.unlocks[i].isAwarded;
        }

        /// <summary>
        /// Rebuilds all 36 medals, discarding any award state already in currentStats. Each slot
        /// index equals the medal's id, which CheckStats switches on, so a new medal needs both an
        /// entry here with a matching id and a case there. Most medals come in bronze, silver and
        /// gold tiers of one statistic. Ids 28 to 35 pair a silver Normal entry with a gold
        /// Hardcore one.
        /// </summary>
        public static void LoadMedals()
        {
            currentStats.medalList = new SerialData.Medal[36];//create medal list
            
            currentStats.medalList[0] = new SerialData.Medal(0, SerialData.Medal.MedalType.BRONZE, "Repeat player", "Complete 5 games");
            currentStats.medalList[1] = new SerialData.Medal(1, SerialData.Medal.MedalType.SILVER, "Can't get enough", "Complete 25 games");
            currentStats.medalList[2] = new SerialData.Medal(2, SerialData.Medal.MedalType.GOLD, "Must be hooked", "Complete 100 games");

            currentStats.medalList[3] = new SerialData.Medal(3, SerialData.Medal.MedalType.BRONZE, "Wave rider", "Send in 100 enemy waves");
            currentStats.medalList[4] = new SerialData.Medal(4, SerialData.Medal.MedalType.SILVER, "Wave surfer", "Send in 1,000 enemy waves");
            currentStats.medalList[5] = new SerialData.Medal(5, SerialData.Medal.MedalType.GOLD, "Wave master", "Send in 10,000 enemy waves");

            currentStats.medalList[6] = new SerialData.Medal(6, SerialData.Medal.MedalType.BRONZE, "Enemy of the enemy", "Destroy 100 enemies");
            currentStats.medalList[7] = new SerialData.Medal(7, SerialData.Medal.MedalType.SILVER, "Archenemy of the enemy", "Destroy 1,000 enemies");
            currentStats.medalList[8] = new SerialData.Medal(8, SerialData.Medal.MedalType.GOLD, "Enemy annihilator", "Destroy 10,000 enemies");

            currentStats.medalList[9] = new SerialData.Medal(9, SerialData.Medal.MedalType.BRONZE, "Novice constructor", "Build 50 Towers");
            currentStats.medalList[10] = new SerialData.Medal(10, SerialData.Medal.MedalType.SILVER, "Master constructor", "Build 300 Towers");
            currentStats.medalList[11] = new SerialData.Medal(11, SerialData.Medal.MedalType.GOLD, "Turret architect", "Build 1,500 Towers");

            currentStats.medalList[12] = new SerialData.Medal(12, SerialData.Medal.MedalType.BRONZE, "Educated player", "Complete the tutorial");
            currentStats.medalList[13] = new SerialData.Medal(13, SerialData.Medal.MedalType.BRONZE, "Maximum power", "Fully upgrade a tower");
            currentStats.medalList[14] = new SerialData.Medal(14, SerialData.Medal.MedalType.SILVER, "Maximum master", "Fully upgrade 25 towers");
            currentStats.medalList[15] = new SerialData.Medal(15, SerialData.Medal.MedalType.GOLD, "Full power tower", "Fully upgrade 100 towers");
            currentStats.medalList[16] = new SerialData.Medal(16, SerialData.Medal.MedalType.BRONZE, "Bread winner", "Earned 10,000 gold");
            currentStats.medalList[17] = new SerialData.Medal(17, SerialData.Medal.MedalType.SILVER, "Rags to riches", "Earned 250,000 gold");
            currentStats.medalList[18] = new SerialData.Medal(18, SerialData.Medal.MedalType.GOLD, "Millionaire", "Earned 1,000,000 gold");

            currentStats.medalList[19] = new SerialData.Medal(19, SerialData.Medal.MedalType.BRONZE, "Impenetrable", "Reach wave 10 without losing a life");
            currentStats.medalList[20] = new SerialData.Medal(20, SerialData.Medal.MedalType.SILVER, "Invincible", "Reach wave 25 without losing a life");
            currentStats.medalList[21] = new SerialData.Medal(21, SerialData.Medal.MedalType.GOLD, "Unstoppable", "Reach wave 50 without losing a life");

            currentStats.medalList[22] = new SerialData.Medal(22, SerialData.Medal.MedalType.BRONZE, "Air Struck", "Use the air strike super weapon");
            currentStats.medalList[23] = new SerialData.Medal(23, SerialData.Medal.MedalType.SILVER, "Carpet Layer", "Use the carpet bomb super weapon");
            currentStats.medalList[24] = new SerialData.Medal(24, SerialData.Medal.MedalType.GOLD, "Kaboom!", "Use the tactical nuke super weapon");

            currentStats.medalList[25] = new SerialData.Medal(25, SerialData.Medal.MedalType.BRONZE, "Good Times", "Play for a total of 1 hour");
            currentStats.medalList[26] = new SerialData.Medal(26, SerialData.Medal.MedalType.SILVER, "Best Times", "Play for a total of 8 hours");
            currentStats.medalList[27] = new SerialData.Medal(27, SerialData.Medal.MedalType.GOLD, "Too Many Times!", "Play for a total of 24 hours");

            currentStats.medalList[28] = new SerialData.Medal(28, SerialData.Medal.MedalType.SILVER, "No Cannon, No Bother", "Reach wave 50 without any cannon on Normal");
            currentStats.medalList[29] = new SerialData.Medal(29, SerialData.Medal.MedalType.GOLD, "No Cannon, No Bother II", "Reach wave 50 without any cannon on Hardcore");
            currentStats.medalList[30] = new SerialData.Medal(30, SerialData.Medal.MedalType.SILVER, "Who needs AA anyway", "Reach wave 50 without any anti-air on Normal");
            currentStats.medalList[31] = new SerialData.Medal(31, SerialData.Medal.MedalType.GOLD, "Seriously I need AA!", "Reach wave 50 without any anti-air on Hardcore");
            currentStats.medalList[32] = new SerialData.Medal(32, SerialData.Medal.MedalType.SILVER, "Without walls", "Reach wave 50 without any wall on Normal");
            currentStats.medalList[33] = new SerialData.Medal(33, SerialData.Medal.MedalType.GOLD, "Walls are for wimps", "Reach wave 50 without any wall on Hardcore");
            currentStats.medalList[34] = new SerialData.Medal(34, SerialData.Medal.MedalType.SILVER, "What! Even Diagonally?", "Reach 50 on Normal without adjacent towers");
            currentStats.medalList[35] = new SerialData.Medal(35, SerialData.Medal.MedalType.GOLD, "Haha, Yeah Right Buddy!", "Reach 50 on Hardcore without adjacent towers");
           }

        /// <summary>
        /// Moves whole seconds from gs.currentTime into totalTimePlayed and keeps the leftover
        /// ticks. With integer tick counts, 25,000,000 ticks adds 2 seconds and leaves 5,000,000,
        /// so the fraction carries into the next call instead of being lost.
        /// </summary>
        public static void addGameTime()
        {
            currentStats.totalTimePlayed=currentStats.totalTimePlayed+gs.currentTime/TimeSpan.TicksPerSecond;
            gs.currentTime = gs.currentTime - gs.currentTime/TimeSpan.TicksPerSecond*TimeSpan.TicksPerSecond;
        }

        /// <summary>
        /// Needs both arrays built before it runs. Time is added first so the play-time medals see
        /// the current total. Each unawarded medal is tested by its id rather than its slot. Every
        /// medal whose condition holds is awarded in the same pass, so a total that jumps past
        /// several tiers earns all of them at once.
        /// </summary>
        public static void CheckStats()
        {
            addGameTime();
            for (int i = 0; i < currentStats.medalList.Length; i++)
            {
                if (!currentStats.medalList[i].isAwarded)
                {
                    switch (currentStats.medalList[i].idnumber)
                    {
                        case 0:
                            if (currentStats.totalGamesPlayed >= 5)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 1:
                            if (currentStats.totalGamesPlayed >= 25)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 2:
                            if (currentStats.totalGamesPlayed >= 100)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 3:
                            if (currentStats.enemyWavesSent >= 100)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 4:
                            if (currentStats.enemyWavesSent >= 1000)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 5:
                            if (currentStats.enemyWavesSent >= 10000)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 6:
                            if (currentStats.enemyDestroyedCount >= 100)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 7:
                            if (currentStats.enemyDestroyedCount >= 1000)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 8:
                            if (currentStats.enemyDestroyedCount >= 10000)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 9:
                            if (currentStats.towerBuiltCount >= 50)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 10:
                            if (currentStats.towerBuiltCount >= 300)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 11:
                            if (currentStats.towerBuiltCount >= 1500)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 12:
                            if (currentStats.tutorialCompleted)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 13:
                            if (currentStats.fullUpgrades >= 1)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 14:
                            if (currentStats.fullUpgrades >= 25)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 15:
                            if (currentStats.fullUpgrades >= 100)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 16:
                            if (currentStats.goldEarned >= 10000)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 17:
                            if (currentStats.goldEarned >= 250000)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 18:
                            if (currentStats.goldEarned >= 1000000)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 19:
                            // Lives still at 20 counts as no life lost. The wave tests use 9, 24
                            // and 49, one below the wave numbers in the descriptions.
                            if (gs.lives == 20 && EnemyWave.currentWave >= 9)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 20:
                            if(gs.lives==20 && EnemyWave.currentWave >= 24){
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 21:
                            if (gs.lives == 20 && EnemyWave.currentWave >= 49)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 22:
                            if (currentStats.airStrikeCount >= 1)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 23:
                            if (currentStats.carpetBombCount >= 1)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 24:
                            if (currentStats.tacticalNukeCount >= 1)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 25:
                            if (currentStats.totalTimePlayed >= 3600)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 26:
                            if (currentStats.totalTimePlayed >= 28800)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 27:
                            if (currentStats.totalTimePlayed >= 86400)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 28:
                            // The even ids from 28 to 34 check no mode flag. A qualifying Hardcore
                            // run therefore meets them too and earns both the silver and the gold
                            // entry in one pass.
                            if (gs.cannonCount == 0 && EnemyWave.currentWave >= 49)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 29:
                            if (gs.cannonCount == 0 && EnemyWave.currentWave >= 49 && gs.isHardcore)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 30:
                            if (gs.aaCount == 0 && EnemyWave.currentWave >= 49)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 31:
                            if (gs.aaCount == 0 && EnemyWave.currentWave >= 49 && gs.isHardcore)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 32:
                            if (gs.wallCount == 0 && EnemyWave.currentWave >= 49)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 33:
                            if (gs.wallCount == 0 && EnemyWave.currentWave >= 49 && gs.isHardcore)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 34:
                            if (!gs.adjacentTowers && EnemyWave.currentWave >= 49)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        case 35:
                            if (!gs.adjacentTowers && EnemyWave.currentWave >= 49 && gs.isHardcore)
                            {
                                currentStats.medalList[i].AwardThis();
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            // Each unlock is awarded once lifetimeScore reaches its target. For example, a
            // lifetime score of 320,000 awards slots 0 to 3 together, whose targets are 75,000,
            // 150,000, 225,000 and 300,000. Slots preset as awarded are passed over.
            for (int i = 0; i < currentStats.unlocks.Length; i++)
            {
                if (!currentStats.unlocks[i].isAwarded)
                {
                    if (currentStats.unlocks[i].scoreTarget <= currentStats.lifetimeScore)
                    {
                        currentStats.unlocks[i].AwardThis();
                    }
                }
            }
        }
    }
}
