/*
 * Holds the records kept for a player's progress: unlockable items with score targets, medals with
 * award dates, and a serializable Stats record for totals, settings and the medal and unlock
 * arrays. Awarding an unlock or medal marks it, records it through SaveData and saves right away.
 * Both award types are structs, so AwardThis changes only the instance it runs on; calling it on a
 * copy leaves the stored element unawarded.
 */
using System;
using Microsoft.Xna.Framework;

namespace Invasion_Defender
{
    public class SerialData
    {
        public SerialData()
        {
        }

        /// <summary>
        /// An unlockable item identified by idnumber, available once scoreTarget is reached, with
        /// two integer values whose meaning depends on the UnlockType.
        /// </summary>
        public struct Unlocks
        {
            public enum UnlockType
            {
                MODE,
                STYLE,
                WEAPON
            }

            public int idnumber;
            public UnlockType type;
            public bool isAwarded;
            public string name;
            public int value1;
            public int value2;
            public int scoreTarget;

            /// <summary>
            /// Every unlock starts unawarded.
            /// </summary>
            public Unlocks(int id, UnlockType t, string nm, int score, int val1, int val2)
            {
                idnumber = id;
                type = t;
                name = nm;
                value1 = val1;
                value2 = val2;
                isAwarded = false;
                scoreTarget = score;
            }

            /// <summary>
            /// Adds idnumber to SaveData.unlockList and saves at once, so a repeated call adds the
            /// id again.
            /// </summary>
            public void AwardThis()
            {
                isAwarded = true;
                
                SaveData.unlockList.Add(idnumber);
                SaveData.SaveStats();
            }
        }


        public struct Medal
        {
            public enum MedalType
            {
                GOLD,
                SILVER,
                BRONZE
            }

            public int idnumber;

            public MedalType type;
            public bool isAwarded;

            public string name;
            public string description;

            public DateTime awardDate;

            /// <summary>
            /// awardDate starts as creation time and is overwritten when the medal is awarded.
            /// </summary>
            public Medal(int id, MedalType t, string nm, string desc)
            {
                idnumber = id;
                type = t;

                name = nm;
                description = desc;

                isAwarded = false;
                awardDate = DateTime.Now;
            }

            /// <summary>
            /// Queues a copy of this medal, taken after the flag and date are set, for display with
            /// a timer starting at 0. The two SaveData lists grow together, so matching indexes
            /// pair a medal with its timer.
            /// </summary>
            public void AwardThis()
            {
                isAwarded = true;
                awardDate = DateTime.Now;

                SaveData.medalDisplayList.Add(this);
                SaveData.medalDisplayTimers.Add(0);

                SaveData.SaveStats();

            }
        }

        /// <summary>
        /// Aggregate record for player totals, display and audio settings, and the medal and unlock
        /// arrays.
        /// </summary>
        [Serializable]
        public struct Stats
        {
            public int totalGamesPlayed;

            public int enemyWavesSent;

            public int enemyDestroyedCount;
            public int towerBuiltCount;
            public int fullUpgrades;
            public int goldEarned;

            /// <summary>
            /// Stored as a long, since the unit is not shown here and an int total could overflow.
            /// </summary>
            public long totalTimePlayed;

            public int lifetimeScore;

            public int airStrikeCount;
            public int carpetBombCount;
            public int tacticalNukeCount;

            public bool tutorialCompleted;

            public Rectangle screenSize;
            public int styleNumber;
            public float musicVol;
            public float soundVol;

            public Medal[] medalList;
            public Unlocks[] unlocks;
        }

       
    }
}
