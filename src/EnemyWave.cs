/*
 * Schedules enemy waves from a fixed table. nextWave takes the next row of waveDef, queues one
 * copy of it per unit with staggered spawn countdowns and restarts the wave timer. Update runs
 * each frame: it counts those timers down, turns due entries into Enemy objects on the game state,
 * and starts a new wave when the timer expires. All state is static and shared by both methods,
 * and Update reads gs and enemyQueue, so both must be assigned first. When the last row has been
 * queued and spawned and no enemies remain, Update marks the game completed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace Invasion_Defender {
    //STATIC VARIABLES
    internal class EnemyWave {
        /// <summary>
        /// Index into waveDef of the wave most recently queued; -1 means no wave has started yet.
        /// </summary>
        public static int currentWave;
        /// <summary>
        /// Seconds left before Update calls nextWave on its own; any positive remainder when
        /// nextWave is called earns an early bonus.
        /// </summary>
        public static float timeToNextWave;
        /// <summary>
        /// The game state read by Update, while nextWave uses the one passed to it.
        /// </summary>
        public static GameState gs;

        /// <summary>
        /// Units waiting to spawn, possibly from several waves at once, each carrying its own
        /// countdown.
        /// </summary>
        public static List<type> enemyQueue;

        /// <summary>
        /// All data and behaviour are static, so an instance carries no state.
        /// </summary>
        public EnemyWave() {
            
        }

        /// <summary>
        /// Restores the before-first-wave counters. A timer of -1 means the first nextWave call
        /// pays no bonus. enemyQueue, gs and waveReadyDisplay are left as they are.
        /// </summary>
        public static void Init()
        {          
            currentWave = -1;
            timeToNextWave = -1;           
                    
        }

        public static void nextWave(GameState gs)
        {
            //  Add to score if wave if calls earlier.
            if (timeToNextWave > 0) {
                // The cast applies to timeToNextWave alone, so fractions are dropped first: 12.7 s
                // left during wave index 2 gives 12 * 5 * 3 = 180. The bonus is added even when
                // the early return below fires.
                gs.score += (int)timeToNextWave * 5 * (currentWave + 1);
            }


            // waveDef has 51 rows, so nothing more is queued once currentWave is 50. Update keeps
            // calling here every frame after that, but the timer is then negative and no bonus is
            // added.
            if (currentWave + 1 == waveDef.Length) {
                return; //this is the last wave
            }

            currentWave++;
            waveReadyDisplay = 5;
            Sound.Play("nextwave", gs.soundVolume);


            if (!gs.isTutorial)
            {
                SaveData.currentStats.enemyWavesSent++;
                SaveData.CheckStats();
            }


            // type is a struct, so this and each copy below are independent values, and per-unit
            // changes never reach waveDef.
            type wave = waveDef[currentWave];
            for (int j = 0; j < wave.number; j++) {
                type temp = wave;

                temp.waveNumber = currentWave;
                // Countdowns are in seconds from the moment of queuing: 15 units with spawntime
                // 0.8 start at 0.8, 1.6, up to 12.0.
                temp.spawnMilli = wave.spawntime * (j + 1);

                // Hardcore applies to each queued copy, turning 100 health into 150.
                if (gs.isHardcore)
                    temp.health *= 1.5f;

                enemyQueue.Add(temp);
            }


            // The timer restarts regardless of units still queued, so waves can overlap.
            timeToNextWave = wave.waveTime;
        }

        public static int secondsRemain = 0;
        /// <summary>
        /// Set to 5 by nextWave and lowered by two per second in Update, so it reaches 0 after 2.5
        /// seconds.
        /// </summary>
        public static float waveReadyDisplay = 0;

        public static void Update(GameTime gameTime)
        {
            // Ticks divided by ticks per second gives the frame time in seconds, about 0.0167 for
            // a 60 Hz frame.
            timeToNextWave -= gameTime.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond;
            waveReadyDisplay -= gameTime.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond * 2;
            //set GameState level
            gs.level = currentWave + 1;

            //Random class for entrance selection

            Random ran = new Random(DateTime.Now.Millisecond);

            // The cast truncates toward zero, so -0.5 seconds shows as 0.
            secondsRemain = (int)timeToNextWave;


            //========enemy scheduler=========
            for (int i = 0; i < enemyQueue.Count; i++) {
                // The list indexer returns a copy of the struct, so the entry is read, decremented
                // and written back; changing only the copy would leave the queue unchanged.
                type temp = enemyQueue[i];
                temp.spawnMilli -= gameTime.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond;
                enemyQueue[i] = temp;


                // A unit spawns on the first frame its countdown drops below zero.
                if (enemyQueue[i].spawnMilli < 0) {
                    //spawn the enemies

                    int x = -3;
                    // The spawn column is fixed at -3. The row is the Y of one of the first four
                    // entrance squares, since ran.Next(4) returns 0 to 3.
                    int y = (int)gs.gv.entranceSquares[ran.Next(4)].Y;
                    Enemy e = new Enemy(x, y, enemyQueue[i]);

                    gs.enemyData.Add(e);
                    // Removal shifts later entries down one place, so i steps back to visit the
                    // entry now at this index.
                    enemyQueue.RemoveAt(i);
                    i--;

                    //if the enemy queue is empty, we can trigger a new wave
                    if (gs.isHardcore && enemyQueue.Count == 0 && currentWave % 5 != 4) {
                        // In hardcore the next wave starts as soon as the last queued unit spawns,
                        // except after indices 4, 9, 14 and so on, the rows with one to five
                        // units, where the timer decides. The new units are appended and reached
                        // later in this same loop because Count is re-read on each pass.
                        nextWave(gs);
                    }
                }

            }




            //=========wave scheduler=========
            //when wave is over

            if (currentWave != -1 && timeToNextWave < 0) {
                // Skipped while currentWave is -1, so the first wave has to be started by another
                // call to nextWave.
                nextWave(gs); //goi next wave
            }

            //We reach the end of wave game complete
            if (currentWave >= waveDef.Length - 1 && enemyQueue.Count == 0 && gs.enemyData.Count == 0) {
                // Reached only once index 50, the last row, has been queued, every queued unit has
                // spawned and no enemy is alive.
                gs.isCompleted = true;
                gs.nextGameState();
                //finishedGame
            }
        }



        /// <summary>
        /// Rows follow the constructor order: model, name, count, seconds between units, wave
        /// duration, speed, reward, health, weapon, projectile, range, fire rate, fire probability,
        /// damage, splash area, air flag. The first row sends 15 units 0.8 s apart, so the last
        /// appears at 12 s, inside its 30 s timer. The last row sends 100 units 0.5 s apart, 50 s
        /// within its 100 s.
        /// </summary>
        public static type[] waveDef = new type[] {
            new type( 3,"Jeeps",           15,  0.8f, 30, 2.5f,  5, 100,  Weapon.DD, 0, 3 , 2, 0.07f , 1, 0, false),
            new type( 0,"APC1",            15,  0.8f, 30, 1.5f,  7, 130,  Weapon.DD, 0, 3 , 2, 0.1f , 1, 0, false),
            new type( 3,"Jeeps",           15,  0.8f, 30, 2.5f,  9, 140,  Weapon.DD, 0, 3 , 2, 0.15f , 2, 0, false),
            new type( 0,"APC1",            15,  0.8f, 30, 1.5f, 11, 220,  Weapon.DD, 0, 3 , 2, 0.15f , 2, 0, false),
            new type( 8,"Hummers(boss)" ,   1,  2.0f, 60, 2.0f, 40, 900  , Weapon.DD, 1, 5 , 2, 0.2f  , 10, 0, false),
            new type( 0,"APC1",            16,  0.8f, 40, 1.5f, 13, 360,  Weapon.DD, 0, 3 , 1.5f, 0.15f , 3, 0, false),
            new type( 8,"Hummers",         16,  0.8f, 40, 2.0f, 13, 380,  Weapon.DD, 0, 3 , 1.5f, 0.15f , 3, 0, false),
            new type( 0,"APC1",            16,  0.8f, 40, 1.5f, 15, 430,  Weapon.DD, 0, 3 , 1, 0.15f , 3, 0, false),
            new type( 9,"Blackhawks",      16,  0.8f, 40, 1.4f, 15, 350, Weapon.DD, 0, 3 , 1.5f, 0.15f , 3, 0, true),
            new type( 1,"APC2 (boss)",      1,  2.0f, 60, 1.4f, 60, 2250, Weapon.DD, 1, 5 , 2, 0.2f , 15, 0, false),
            new type( 8,"Hummers",         18,  0.8f, 40, 2.0f, 17, 630,  Weapon.DD, 0, 3 , 1, 0.15f , 5, 0, false),
            new type( 0,"APC1",            18,  0.8f, 40, 1.5f, 17, 770,  Weapon.DD, 0, 3 , 2, 0.15f , 5, 0, false),
            new type( 3,"Jeeps",           18,  0.8f, 40, 2.5f, 19, 790,  Weapon.DD, 0, 3 , 1, 0.15f , 5, 0, false),
            new type( 1,"APC2",            18,  0.8f, 40, 1.4f, 19, 900,  Weapon.DD, 0, 3 , 1, 0.10f , 5, 0, false),
            new type( 0,"APC1 (boss)",      2,  2.0f, 60, 1.4f, 80,4500,  Weapon.DD, 1, 5 , 2, 0.25f , 20, 0, false),
            new type( 1,"APC2",            20,  0.8f, 45, 1.5f, 21,1080,  Weapon.DD, 0, 3 , 1, 0.15f , 8, 0, false),
            new type( 9,"Blackhawks",      20,  1.0f, 45, 1.4f, 21, 850, Weapon.DD, 0, 3 , 2, 0.15f , 13, 2, true),
            new type( 8,"Hummers",         20,  0.8f, 45, 2.0f, 23, 1260,  Weapon.DD, 0, 3 , 1, 0.15f , 8, 0, false),
            new type( 0,"APC1",            20,  0.8f, 45, 1.5f, 23,1400,  Weapon.DD, 0, 3 , 1, 0.10f , 8, 0, false),
            new type( 4,"APC3 (boss)",      2,  2.0f, 60, 1.3f, 100,6300,  Weapon.DD, 1, 5 , 2, 0.30f , 30, 0, false),
            new type( 0,"APC1",            22,  0.8f, 45, 1.5f, 25,1440,  Weapon.DD, 0, 3 , 1, 0.15f , 10, 0, false),
            new type( 1,"APC2",            22,  0.8f, 45, 1.4f, 25,1620,  Weapon.DD, 0, 3 , 2, 0.15f , 10, 0, false),
            new type( 3,"Jeeps",           22,  0.8f, 45, 2.5f, 30,1710,  Weapon.DD, 0, 3 , 1, 0.15f , 10, 0, false),
            new type( 4,"APC3",            22,  0.8f, 45, 1.3f, 30,1800,  Weapon.DD, 0, 3 , 1, 0.10f , 10, 0, false),
            new type( 5,"Shilka(boss)",     3,  2.0f, 60,1.2f, 120,9900, Weapon.DD, 1, 5 , 2, 0.3f , 40, 0, false),
            new type( 0,"APC1",            25,  0.8f, 50, 1.5f, 35,1935,  Weapon.DD, 0, 3 , 2, 0.08f , 13, 0, false),
            new type( 4,"APC3",            25,  0.8f, 50, 1.3f, 35,1950,  Weapon.DD, 0, 3 , 2, 0.15f , 13, 0, false),
            new type( 8,"Hummers",         25,  0.8f, 50, 2.0f, 40,2030,  Weapon.DD, 0, 3 , 2, 0.15f , 15, 0, false),
            new type( 1,"APC2",            25,  0.8f, 50, 1.4f, 40,2088,  Weapon.DD, 0, 3 , 2, 0.10f , 15, 0, false),
            new type( 6,"UAVs",             3,  4.0f, 60, 1.4f, 140,7000, Weapon.DD, 1, 5 , 2, 0.3f , 50, 0, true),
            new type( 3,"APC2",            26,  0.8f, 50, 1.5f, 45,2160,  Weapon.DD, 0, 3 , 1.5f, 0.25f , 18, 0, false),
            new type( 5,"Shilka",          26,  0.8f, 50, 1.2f, 45,2196,  Weapon.DD, 0, 3 , 1.5f, 0.25f , 18, 0, false),
            new type( 4,"APC3",            26,  0.8f, 50, 1.3f, 50,2230,  Weapon.DD, 0, 3 , 1, 0.25f , 18, 0, false),
            new type( 2,"Raptors",         26,  1.0f, 50, 2.0f, 50,1900, Weapon.DD, 0, 3 , 1.5f, 0.25f , 18, 0, true),
            new type( 7,"Tanks (Boss)",     4,  2.0f, 60, 1.1f, 160,13500, Weapon.DD, 1, 5 , 2, 0.35f , 65, 0, false),
            new type( 1,"APC2",            28,  0.8f, 60, 1.4f, 55,2187,  Weapon.DD, 0, 3 , 1, 0.35f , 20, 0, false),
            new type( 4,"APC3",            28,  0.8f, 60, 1.3f, 55,2480,  Weapon.DD, 0, 3 , 2, 0.35f , 20, 0, false),
            new type( 8,"Hummers",         28,  0.8f, 60, 2.0f, 60,2520,  Weapon.DD, 0, 3 , 1, 0.35f , 20, 0, false),
            new type( 7,"Tanks",           28,  0.8f, 60, 1.1f, 60,2700,  Weapon.DD, 0, 3 , 1, 0.3f , 20, 0, false),

            new type( 5,"Shilka(boss)",     4,  2.0f, 60, 1.2f, 200,16830, Weapon.DD, 1, 5 , 2, 0.65f , 70, 0, false),
            new type( 0,"APC1",            30,  0.8f, 60, 1.5f, 65,2880,  Weapon.DD, 0, 3 , 1, 0.35f , 28, 0, false),
            new type( 1,"APC2",            30,  0.8f, 60, 1.4f, 70,2970,  Weapon.DD, 0, 3 , 2, 0.35f , 28, 0, false),
            new type( 2,"Raptors",         30,  1.5f, 60, 2.0f, 70,2500, Weapon.DD, 0, 3 , 1, 0.35f , 28, 0, true),
            new type( 7,"Tanks",           30,  0.8f, 60, 1.1f, 75,3150,  Weapon.DD, 0, 3 , 1, 0.3f , 28, 0, false),
            new type( 4,"APC3 (boss)",      5,  2.0f, 60,1.3f, 240,18810, Weapon.DD, 1, 5 , 2, 0.65f , 80, 0, false),
            new type( 8,"Hummer",          32,  0.8f, 70, 2.0f, 80,3240,  Weapon.DD, 0, 3 , 1, 0.35f , 40, 0, false),
            new type( 0,"APC1",            32,  0.8f, 70, 1.5f, 80,3420, Weapon.DD, 0, 3 , 2, 0.35f , 40, 0, false),
            new type( 3,"Jeeps",           32,  0.8f, 70, 2.5f, 85,3600, Weapon.DD, 0, 3 , 1, 0.35f , 40, 0, false),
            new type( 5,"Sheilka",         32,  0.8f, 70, 1.2f, 85,3960, Weapon.DD, 0, 3 , 1, 0.3f , 40, 0, false),


            new type( 7,"Tanks (boss)",     5,  2.0f, 70, 1.1f, 250,21780, Weapon.DD, 1, 5 , 2, 0.65f , 90, 0, false),
            new type( 1,"APC2",           100,  0.5f,100, 1.2f, 100,5000,  Weapon.DD, 1, 5 , 2, 0.4f , 25, 0, false),

        };




        /// <summary>
        /// Holds one wave row and, once copied into enemyQueue, one pending unit.
        /// </summary>
        public struct type {
            public int modelNum;
            public string name;
            public int number;
            public float spawntime;
            public float waveTime;
            public float speed;
            public int reward;
            /// <summary>
            /// Scaled by 1.5 per queued copy in hardcore.
            /// </summary>
            public float health;
            /// <summary>
            /// Per-unit countdown in seconds, set by nextWave and reduced by Update.
            /// </summary>
            public float spawnMilli;
            public bool airUnit;
            /// <summary>
            /// Index of the wave that queued this unit, stamped by nextWave.
            /// </summary>
            public int waveNumber;

            public Weapon weaponId;
            public int projectileId;
            public float range;
            public float rateOfFire;
            public float fireProbability;
            public float damage;
            public float area;

            /// <summary>
            /// Assigns every field; spawnMilli and waveNumber start at 0 and nextWave fills them in
            /// for each unit.
            /// </summary>
            public type (int model, string waveName, int quantity, float timetospawn,
                         float totalWaveTime, float enemySpeed, int killReward, float maxHealth, Weapon weapID, int projectileType, float weapRange, float fireRate, float probability, float dmg, float splashArea, bool isAirUnit) {
                this.modelNum = model;
                this.name = waveName;
                this.number = quantity;
                this.spawntime = timetospawn;
                this.waveTime = totalWaveTime;
                this.speed = enemySpeed;
                this.reward = killReward;
                this.health = maxHealth;
                this.spawnMilli = 0;
                this.waveNumber = 0;
                this.weaponId = weapID;
                this.rateOfFire = fireRate;
                this.fireProbability = probability;
                this.damage = dmg;
                this.area = splashArea;
                this.range = weapRange;
                this.projectileId = projectileType;
                this.airUnit = isAirUnit;
            }
    }




        /// <summary>
        /// DD is the only member used by waveDef rows; NONE is 0, so a default type has weapon
        /// NONE.
        /// </summary>
        public enum Weapon {
            NONE = 0, DD, AOE, PBAOE
        }
    }
}
