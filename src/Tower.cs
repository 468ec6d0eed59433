/*
 * Runs each placed tower on the game grid once per tick: build and sell progress, turret aiming,
 * paid repair, damage smoke, buffs from neighbours, and the per-action behaviour of firing
 * projectiles, stunning enemies or healing neighbours. StaticUpdate drives everything. It calls
 * Update on every tower in the shared gs.towerData list, then removes towers that finished selling
 * (refunding cash) and towers with no health left, re-sorting render lists and recomputing paths
 * after each removal. All per-level stats come from the static types table, indexed by tower type
 * and level, while names holds the display text for each type. The static gs must be assigned
 * before any Tower is constructed, because the constructor reads gs.gv for particle textures.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Invasion_Defender
{
    /// <summary>
    /// A tower sits on one grid cell. Its stats are copied out of types[typeNumber, currentLevel]
    /// at construction and again on each upgrade, so edits to the table reach a tower only when it
    /// is next built or upgraded.
    /// </summary>
    class Tower
    {
        /// <summary>
        /// Grid cell coordinates. They also serve as the world position for particles and range
        /// checks, and as indices into gridTypes and influenceMap when the tower is removed.
        /// </summary>
        public int posx, posy;
        /// <summary>
        /// Build progress from 0 to 1. Firing, stunning and healing run only when it equals exactly
        /// 1; it returns to 0 on upgrade and is held at 0 while selling.
        /// </summary>
        public float buildPercent;
        /// <summary>
        /// Sell progress, counting down from 1 toward 0 while isSelling. StaticUpdate refunds and
        /// removes the tower once it reaches 0. Neighbours count a buffing tower only while this is
        /// still at least 1, so a buff stops the moment selling starts.
        /// </summary>
        public float sellPercent;
        public bool isSelling;
        public float buildSpeed;
        /// <summary>
        /// Heading in radians chosen when the tower fires; currentAngle eases toward it every tick.
        /// </summary>
        public float turretAngle;
        public float currentAngle;
        /// <summary>
        /// Tick length in seconds, fixed at 0.01 at the top of Update rather than measured, so
        /// every timer below counts in 100 ticks per second.
        /// </summary>
        float delta;
        /// <summary>
        /// Animation offset set to 0.15 when a stun fires; it decays by delta/4 per tick back to 0.
        /// </summary>
        public float pistonPosition;
        /// <summary>
        /// Behaviour selector copied from the type table; it decides which of the action blocks in
        /// Update runs.
        /// </summary>
        public TowerType.Actions action;
        public float range;
        /// <summary>
        /// Seconds until the tower may act again. Update acts only when this is at or below 0, sets
        /// it back to reloadSpeed after acting, and subtracts delta on every tick.
        /// </summary>
        public float reloadTimer;
        public float reloadSpeed;
        public float projectileSpeed;
        /// <summary>
        /// Meaning depends on action: hit damage for DD, AOE and DOT; stun duration for SLOW;
        /// health restored per heal for HEAL; and the value neighbours read for SHIELD (multiplier)
        /// and BOOST (additive bonus).
        /// </summary>
        public float projectileDamage;
        public float maxHealth;
        public float currentHealth;
        /// <summary>
        /// Signed turn from currentAngle to turretAngle, wrapped into the range -pi to pi.
        /// </summary>
        float shortestAngle;
        public int typeNumber = 0;
        public int currentLevel = 0;
        DateTime elapsedTime;
        /// <summary>
        /// Shared game state, static so every tower reads and writes the same enemy, tower and
        /// projectile lists, cash, and grid.
        /// </summary>
        public static GameState gs;
        /// <summary>
        /// Paired by index with offsety, these list the eight cells surrounding a tower (every
        /// offset except 0,0). They are used for both the neighbour-buff scan and the heal scan.
        /// </summary>
        public static int[] offsetx = {-1,0,1,-1,1,-1,0,1};
        public static int[] offsety = {1,1,1,0,0,-1,-1,-1};
        /// <summary>
        /// Squared range, compared against squared distances so no square root is needed.
        /// </summary>
        private float preCalcRangeSq;
        /// <summary>
        /// Starting value for the nearest-enemy search. Because it is larger than any in-range
        /// squared distance, the first in-range enemy always replaces it.
        /// </summary>
        private float preCalcRangeSqDouble;
        private float testRange;
        private float distance;
        /// <summary>
        /// Nearest target from the last search. It starts as a placeholder enemy so it is never
        /// null when aiming code reads it.
        /// </summary>
        private Enemy testEnemy;
        /// <summary>
        /// Recomputed from the neighbouring cells on every tick: shieldFactor is the product of
        /// adjacent shield values, boostFactor is 1 plus the sum of adjacent boost values, and
        /// healFactor becomes 0 when an active heal tower is adjacent.
        /// </summary>
        public float shieldFactor;
        public float boostFactor;
        public float healFactor;
        /// <summary>
        /// Decays by delta/5 per tick and is clamped at 0. Only the super weapon type starts with a
        /// large value.
        /// </summary>
        public float deadliness = 0;
        private Vector2 position;
        /// <summary>
        /// Cooldown between damage-smoke puffs. It drops by delta each tick and is reset to 0.15
        /// once it goes below zero.
        /// </summary>
        private float smokeFireCounter = 0;
        Particles.ParticleDef smokeDef, fireDef;
        /// <summary>
        /// Scratch reference to a neighbouring tower, reused by both neighbour loops in Update.
        /// </summary>
        private Tower t;
        /// <summary>
        /// Shared by all towers for particle jitter and the random burst chance; seeded from the
        /// current millisecond.
        /// </summary>
        private static Random rnd = new Random(DateTime.Now.Millisecond);
        private float particleTimer = 0;
        /// <summary>
        /// While set, repair adds 5 health once per second of repairTimer and charges 1 cash each
        /// time.
        /// </summary>
        public bool isRepairing;
        public float repairTimer;
        private Particles.ParticleDef healDef;
        /// <summary>
        /// Seconds a normal sale takes: sellPercent loses delta/sellSpeed per tick, so 4 means 400
        /// ticks. While EnemyWave.currentWave is -1 the rate is eleven times that.
        /// </summary>
        public static float sellSpeed = 4;

        /// <summary>
        /// Second piston animation. It rises by delta/2 toward 0.5 while Enemy.flyingCount is
        /// positive and falls by delta/4 back to 0 otherwise.
        /// </summary>
        public float aaPistonPosition = 0;
    
        /// <summary>
        /// Loads level-0 stats for row type of the types table, so type must be a valid row index
        /// (0 to 18) or the lookup throws. Health starts full and build progress starts at 0.
        /// </summary>
        public Tower(int x, int y, int type)
        {
            typeNumber = type;
            currentLevel = 0;
            posx = x; posy = y;
            position = new Vector2(posx, posy);
            buildPercent = 0;
            turretAngle = 0;
            sellPercent = 1;
            isSelling = false;
            reloadTimer = 0;
            // Row 10 is the super weapon according to names.
            if (type == 10) deadliness = 10000000;
            pistonPosition = 0;
            aaPistonPosition = 0;
            buildSpeed = types[type, currentLevel].buildtime;
            reloadSpeed = types[type, currentLevel].reload;
            range = types[type, currentLevel].range;
            projectileSpeed = types[type, currentLevel].projSpeed;
            projectileDamage = types[type, currentLevel].damage;
            maxHealth = types[type, currentLevel].health;
            action = types[type, currentLevel].actionType;
            currentHealth = maxHealth;
            isRepairing = false;
            repairTimer = 0;
            shieldFactor = healFactor = boostFactor = 1;
            elapsedTime = DateTime.Now;
            // Cached here and recomputed in UpgradeMe whenever range changes; targeting reads only
            // these cached values.
            preCalcRangeSq = (range * range);
            preCalcRangeSqDouble = (range * range) * 2;
            // Placeholder target so testEnemy is never null before a real enemy is found.
            testEnemy = new Enemy(0, 0, new EnemyWave.type());
            smokeFireCounter = 0;
            // Particle definitions reused for the damage smoke and fire. Update mutates their
            // velocity and size before each emission, so every tower keeps its own copies.
            smokeDef = new Particles.ParticleDef(gs.gv.smoke1, new Vector3(0,0,0.2f),-0.1f, 6f, 0.05f, 6f, 0);
            fireDef = new Particles.ParticleDef(gs.gv.fire1, new Vector3(0,0,0), 0.0f, 1.5f, 0.05f, 1f, 0f);
            fireDef.displayType = 0;
        }

        /// <summary>
        /// Moves to the next level row and reloads every stat from it. currentLevel must stay below
        /// 5, since each row of types has five levels. Build progress resets to 0, so the tower
        /// rebuilds over the new level's build time and does nothing meanwhile; health is restored
        /// to the new maximum. For the super weapon it also updates the shared super weapon state,
        /// and it re-sorts the render tower lists in every case.
        /// </summary>
        public void UpgradeMe()
        {
            reloadTimer = 0;
            buildPercent = 0;
            currentLevel++;
            isRepairing = false;
            buildSpeed = types[typeNumber, currentLevel].buildtime;
            reloadSpeed = types[typeNumber, currentLevel].reload;
            range = types[typeNumber, currentLevel].range;
            // Without recomputing these, targeting and stun checks would keep the previous level's
            // radius.
            preCalcRangeSq = (range * range);
            preCalcRangeSqDouble = (range * range) * 2;
            projectileSpeed = types[typeNumber, currentLevel].projSpeed;
            projectileDamage = types[typeNumber, currentLevel].damage;
            maxHealth = types[typeNumber, currentLevel].health;
            action = types[typeNumber, currentLevel].actionType;
            currentHealth = maxHealth;
            if (typeNumber == 10)
            {
                gs.hasSuperWeapon = true;
                gs.superWeaponCharging = false;
                gs.superWeaponLevel++;
                gs.superWeaponCountDown = 0;
            }
            gs.gv.render.sortTowerLists(ref gs.towerData);
        }

        public void resetTimer()
        {
            elapsedTime = DateTime.Now;
        }

        /// <summary>
        /// Advances one fixed 0.01-second tick. Steps run in this order: turret easing, deadliness
        /// decay, build progress, super weapon countdown, selling, repair, damage smoke, neighbour
        /// buffs, pistons, then at most one action when reload allows. Called from StaticUpdate for
        /// each tower in list order.
        /// </summary>
        public void Update()
        {
            delta = 10 * 0.001f;
            particleTimer += delta;
            repairTimer += delta;
            
     
            // The C# % keeps the sign, so both angles land strictly between -2pi and 2pi before
            // the difference is taken.
            turretAngle = turretAngle % ( (float)Math.PI * 2 );
            currentAngle = currentAngle % ( (float)Math.PI * 2 );
            shortestAngle = turretAngle - currentAngle;

            // Wraps the difference to the short way round. With turretAngle 0.1 and currentAngle
            // 6.2 the raw difference is -6.1; adding 2pi gives about 0.18, so the turret turns
            // forward across zero instead of back almost a full circle.
            if (shortestAngle > MathHelper.Pi)
            {
                shortestAngle -= MathHelper.TwoPi;
            }

            if (shortestAngle < -MathHelper.Pi)
            {
                shortestAngle += MathHelper.TwoPi;
            }

            if (shortestAngle < 0)
            {
                // Each tick closes 20 percent of the remaining gap (20 * 0.01), an exponential
                // ease: a 1 rad gap becomes 0.8, then 0.64.
                currentAngle += shortestAngle * delta * 20;
            }

            if (shortestAngle > 0)
            {
                currentAngle += shortestAngle * delta * 20;
            }

            // Loses 0.002 per tick.
            deadliness -= delta / 5;
            if (deadliness < 0) deadliness = 0;

            // Progress grows by delta/buildSpeed per tick, so buildSpeed is the build time in
            // seconds; a build time of 2 takes 200 ticks. While currentWave is -1 it grows eleven
            // times as fast.
            if (buildPercent < 1)
            {
                // The super weapon stops charging while it is being built or upgraded.
                if (typeNumber == 10) gs.superWeaponCharging = false;
                buildPercent += (delta / buildSpeed);
                if (EnemyWave.currentWave == -1)
                {
                    buildPercent += (delta / buildSpeed) * 10;
                }
                // On completion progress is clamped to exactly 1, which the action blocks require.
                // A finished super weapon starts charging from 180, counted down by delta.
                if (buildPercent >= 1)
                {
                    if (typeNumber == 10)
                    {
                        gs.superWeaponCharging = true;
                        gs.superWeaponCountDown = 180;
                    }
                    buildPercent = 1;
                    if (!gs.isTutorial)
                    {
                        // Level 4 is the last column of types, so finishing it counts as a full
                        // upgrade; tutorial games are not counted.
                        if (currentLevel == 4)
                        {
                            SaveData.currentStats.fullUpgrades++;
                            SaveData.CheckStats();
                        }
                    }
                    // A finished snare tile changes movement costs, so paths are recomputed.
                    if (action == TowerType.Actions.SNARE) gs.mGame.redoPaths();
                }
            }

            if (typeNumber == 10)
            {
                if (gs.superWeaponCharging)
                {
                    gs.superWeaponCountDown -= delta;
                    if (gs.superWeaponCountDown < 0) gs.superWeaponCountDown = 0;
                }
            }


            if (isSelling == true)
            {
                // Holding build progress at 0 keeps a selling tower from firing, healing, buffing
                // neighbours or emitting damage smoke.
                buildPercent = 0;
                sellPercent -= delta / sellSpeed;
                if (EnemyWave.currentWave == -1)
                {
                    sellPercent -= (delta / sellSpeed) * 10;
                }
                if (sellPercent < 0) sellPercent = 0;
            }
			            
            smokeFireCounter -= delta;
            // Repair steps only on ticks where repairTimer has reached 1 second and cash is
            // positive: +5 health for 1 cash. Going from 50 to 100 health takes 10 seconds and 10
            // cash. Health is clamped to max, which also ends repairing.
            if (isRepairing && repairTimer >= 1 && gs.cash > 0)
            {
                currentHealth += 5;
                gs.cash -= 1;
                if (currentHealth >= maxHealth)
                {
                    currentHealth = maxHealth;
                    isRepairing = false;
                }
            }
            if (gs.cash == 0) isRepairing = false;
            // Reset after the repair check, so a repair step happens only on the tick the timer
            // crossed 1.
            if (repairTimer >= 1) repairTimer = 0;

            // Fully built towers at or below a quarter of max health emit smoke and fire. The
            // counter throttles this to roughly one puff every 16 ticks: it is reset to 0.15 and
            // then loses 0.01 per tick.
            if (buildPercent >= 1 && isSelling == false && currentHealth <= maxHealth / 4 && smokeFireCounter <= 0)
            {
                smokeDef.velocity.X = (float)(rnd.NextDouble() - 0.5) * 0.05f;
                smokeDef.velocity.Y = (float)(rnd.NextDouble() - 0.5) * 0.05f;
                Particles.Add(2, new Vector3(posx, posy, 1.1f), smokeDef, Particles.NOGEN, 0);

                // 5 percent chance per puff of an extra spark burst.
                if (rnd.NextDouble() < 0.05)
                {
                    Particles.AddBurst(3, new Vector3(posx, posy, 1.5f),new Vector3(0.8f,0.8f,0.5f), 10, 0.6f, 0.1f, false);
                }

                fireDef.size = ((float)rnd.NextDouble() * 3) + 0.1f;
                fireDef.velocity.X = (float)(rnd.NextDouble() - 0.5) * 0.05f;
                fireDef.velocity.Y = (float)(rnd.NextDouble() - 0.5) * 0.05f;
                Particles.Add(4, new Vector3((float)(posx + (rnd.NextDouble() - 0.5) * 0.4), posy - 0.05f + (float)(rnd.NextDouble() - 0.5) * 0.4f, 0.8f + (float)(rnd.NextDouble() * 0.5)), fireDef, Particles.NOGEN, 0);
            }

            if (smokeFireCounter < 0) smokeFireCounter = 0.15f;

            // Buffs are rebuilt from scratch every tick, so a neighbour that is removed or starts
            // selling stops counting at once. Two adjacent shields of 0.9 give 0.81; two boosts of
            // 0.2 give 1.4.
            shieldFactor = healFactor = boostFactor = 1;
            for (int i = 0; i < 8; i++)
            {
                // A return of -1 means the cell holds no tower. The action is read from the
                // neighbour's level-0 row, but the buff value comes from the neighbour's
                // current-level projectileDamage.
                int type = gs.mGame.whatTowerTypeIsHere(posx + offsetx[i], posy + offsety[i]);
                if (type != -1)
                {
                    t = gs.mGame.whatTowerIsHere(posx + offsetx[i], posy + offsety[i]);
                    if ((types[type, 0].actionType == TowerType.Actions.SHIELD) && 
                        (t.buildPercent >= 1) &&
                        (t.sellPercent >= 1))
                    {
                        shieldFactor *= t.projectileDamage;
                    }
                    if ((types[type, 0].actionType == TowerType.Actions.HEAL) && 
                        (t.buildPercent >= 1) &&
                        (t.sellPercent >= 1))
                    {
                        healFactor = 0;
                    }
                    if ((types[type, 0].actionType == TowerType.Actions.BOOST) && 
                        (t.buildPercent >= 1) &&
                        (t.sellPercent >= 1))
                    {
                        boostFactor += t.projectileDamage;
                    }
                }
            }

            // Decays by delta/4 per tick, so the 0.15 kick from a stun returns to 0 in 60 ticks.
            if (pistonPosition > 0)
            {
                pistonPosition -= delta / 4;
                if (pistonPosition < 0) pistonPosition = 0;
            }

            if (aaPistonPosition > 0 && Enemy.flyingCount <= 0)
            {
                aaPistonPosition -= delta/4;
                if (aaPistonPosition < 0) aaPistonPosition = 0;
            }
            if (aaPistonPosition < 0.5f && Enemy.flyingCount > 0)
            {
                aaPistonPosition += delta / 2;
                if (aaPistonPosition > 0.5f) aaPistonPosition = 0.5f;
            }

            // One reload timer gates all three action blocks below, so a tower performs at most
            // one action between reloads.
            if (reloadTimer <= 0)
            {
            if (buildPercent == 1 && isSelling == false)
            {
                if (action == TowerType.Actions.DD ||
                    action == TowerType.Actions.AOE ||
                    action == TowerType.Actions.DOT)
                {
                    // Nearest-enemy search. Candidates must be within preCalcRangeSq and closer
                    // than the best so far. After the loop, testRange at or below preCalcRangeSq
                    // means a target was found. With range 2.5 the limit is 6.25 and the search
                    // starts at 12.5; an enemy 2 units away (squared 4) becomes the target.
                    testRange = preCalcRangeSqDouble;
                    for (int i = 0; i < gs.enemyData.Count; i++)
                    {
                        if (gs.enemyData[i] != null)
                        {
                            bool attackCheck = false;
                            // An enemy is eligible only if the tower's current level can hit its
                            // kind. For example, Cannon level 0 has landAttack true and airAttack
                            // false, so it ignores flyers until upgraded.
                            if (gs.enemyData[i].type.airUnit && types[typeNumber, currentLevel].airAttack == true) attackCheck = true;
                            if (!gs.enemyData[i].type.airUnit && types[typeNumber, currentLevel].landAttack == true) attackCheck = true;
                            if (attackCheck)
                            {
                                try
                                {
                                    // Enemy position is its cell plus its sub-cell offset, so
                                    // targets are tracked between grid cells.
                                    distance = Vector2.DistanceSquared(
                                        new Vector2(gs.enemyData[i].posx + gs.enemyData[i].offsetx,
                                             gs.enemyData[i].posy + gs.enemyData[i].offsety), position);
                                    if (distance <= preCalcRangeSq)
                                        if (distance < testRange)
                                        {
                                            testEnemy = gs.enemyData[i];
                                            testRange = distance;
                                        }
                                }
                                catch
                                {

                                }
                            }
                        }
                    }

                    if (testRange <= preCalcRangeSq)
                    {
                        // Atan2 of enemy minus tower, plus pi, gives a heading pointing away from
                        // the enemy. The muzzle flash therefore subtracts cos and sin to land
                        // toward it: an enemy due east gives atan2(0,1)+pi = pi, and posx -
                        // cos(pi)*0.25 = posx + 0.25.
                        turretAngle = (float)Math.Atan2((testEnemy.posy + testEnemy.offsety) - posy,
                                        (testEnemy.posx + testEnemy.offsetx) - posx) + (float)Math.PI;

                        // Damage is scaled by boostFactor at launch, so a base hit of 35 next to
                        // two 0.2 boosts becomes 49.
                        gs.projectileData.Add(new Projectile(this, posx, posy, turretAngle, testEnemy, projectileSpeed, projectileDamage * boostFactor, typeNumber, true));
                        reloadTimer = reloadSpeed;
                        // Sound and flash depend on tower type; types without a case here fire
                        // silently.
                        switch (typeNumber)
                        {
                            case 0:
                                Sound.Play("shoot1", gs.soundVolume);
                                Particles.addFastParticle(3, 0.15f, new Vector3(posx - (float)Math.Cos(turretAngle) * 0.25f,
                                    posy - (float)Math.Sin(turretAngle) * 0.25f, 1), new Vector3(0, 0, 0), 0, 0.7f, 0);
                                break;
                            case 1:
                                Sound.Play("shoot2", gs.soundVolume);
                                break;
                            case 2:
                            case 3:
                                Sound.Play("shoot3", gs.soundVolume);
                                break;
                            case 9:
                                Sound.Play("shoot3", gs.soundVolume);
                                break;
                        }
                    }
                }
            }

            if (buildPercent == 1 && isSelling == false)
            {
                // Stuns every eligible enemy in range that is neither stunned nor immune, setting
                // both timers to projectileDamage. Reload and effects fire only if at least one
                // enemy was affected; otherwise the tower tries again next tick. Strict less-than
                // here leaves an enemy exactly on the edge unstunned, whereas the firing search
                // includes the edge.
                if (action == TowerType.Actions.SLOW)
                {
                    int insideRange = 0;
                    for (int i = 0; i < gs.enemyData.Count; i++ )
                    {
                        if (gs.enemyData[i] != null)
                        {
                            bool attackCheck = false;
                            if (gs.enemyData[i].type.airUnit && types[typeNumber, currentLevel].airAttack == true) attackCheck = true;
                            if (!gs.enemyData[i].type.airUnit && types[typeNumber, currentLevel].landAttack == true) attackCheck = true;
                            if (attackCheck)
                            {
                                if ((gs.enemyData[i].stunTimer == 0) && (gs.enemyData[i].stunImmunityTimer == 0))
                                {
                                    distance = Math.Abs(Vector2.DistanceSquared(
                                        new Vector2(gs.enemyData[i].posx + gs.enemyData[i].offsetx,
                                                    gs.enemyData[i].posy + gs.enemyData[i].offsety), position));

                                    if (distance < preCalcRangeSq)
                                    {
                                        insideRange++;
                                        gs.enemyData[i].stunTimer = projectileDamage;
                                        gs.enemyData[i].stunImmunityTimer = projectileDamage;
                                    }
                                }
                            }
                        }
                    }
                    if (insideRange > 0)
                    {
                        Particles.AddBurstType2(6, new Vector3(posx, posy, 0.7f), new Vector3(1, 1, 0), 64, 1.5f, 1.5f, true);
                        Particles.AddBurstType2(2, new Vector3(posx, posy, 0.7f), new Vector3(1, 1, 0), 64, 1.3f, 1.5f, false);
                        pistonPosition = 0.15f;
                        Sound.Play("freeze1", gs.soundVolume);
                        reloadTimer = reloadSpeed;
                    }
                }
            }

                    if (buildPercent == 1 && isSelling == false)
                    {
                        // Heals itself and each fully built, non-selling neighbour by
                        // projectileDamage, clamped to each tower's max. Level 0 restores 1 health
                        // per reload (1 second) and level 4 restores 16. Reload is consumed even
                        // when nothing needed healing.
                        if (action == TowerType.Actions.HEAL)
                        {
                            if (currentHealth < maxHealth)
                            {
                                Particles.Add(5, new Vector3(posx, posy, 1.5f), healDef, Particles.NOGEN, 0.01f);
                                currentHealth += projectileDamage;
                                if (currentHealth > maxHealth) currentHealth = maxHealth;
                            }

                            for (int i = 0; i < 8; i++)
                            {
                                t = gs.mGame.whatTowerIsHere(posx + offsetx[i], posy + offsety[i]);
                                if (t != null)
                                {
                                    if (t.currentHealth < t.maxHealth && t.isSelling == false && t.buildPercent == 1)
                                    {
                                        healDef = new Particles.ParticleDef(gs.gv.healer, new Vector3(0, 0, 0.4f), -0.1f, 4.5f, 0f, 1.4f, 0.05f);
                                        Particles.Add(5, new Vector3(t.posx, t.posy, 0.5f), healDef, Particles.NOGEN, 0);
                                        t.currentHealth += projectileDamage;
                                        if (t.currentHealth > t.maxHealth) t.currentHealth = t.maxHealth;
                                    }
                                }
                            }
                            reloadTimer = reloadSpeed;

                        }
                    }
            }
            // Decrements on every tick, so the timer goes below zero while idle; readiness is
            // tested as at or below 0.
            reloadTimer -= delta;
        }

        public static void StartTowerThread()
        {
            
        }
        public static void StopTowerThread()
        {
            
        }

        /// <summary>
        /// Per-frame driver for all towers, skipped while a tutorial message is showing. It makes
        /// three passes over gs.towerData: update each tower, remove towers whose sale finished,
        /// then remove towers with no health. The removal passes decrement i after RemoveAt, so the
        /// element that shifts into slot i is still checked.
        /// </summary>
        public static void StaticUpdate()
        {
            if (gs.isTutorial && gs.tutorial.messageShowing == true) return;
            bool redoListSort = false;
            try
            {
                for (int i = 0; i < gs.towerData.Count; i++)
                {
                    // The list is locked around each single Update call rather than the whole
                    // pass.
                    lock (gs.towerData)
                    {
                        gs.towerData[i].Update();
                    }
                }

                for (int i = 0; i < gs.towerData.Count; i++)
                {
                    // A sold super weapon clears hasSuperWeapon so another can be built.
                    if (gs.towerData[i].isSelling == true && gs.towerData[i].sellPercent <= 0)
                    {
                        if (gs.towerData[i].typeNumber == 10)
                        {
                            gs.hasSuperWeapon = false;
                        }
                        // The refund is one third, rounded up, of the build costs of every level
                        // reached; while currentWave is -1 the full sum is returned. A Cannon at
                        // level 2 cost 5 + 15 + 30 = 50 and refunds ceil(16.67) = 17.
                        int totalCosts = 0;
                        for (int k = 0; k <= gs.towerData[i].currentLevel; k++)
                        {
                            totalCosts += Tower.types[gs.towerData[i].typeNumber, k].buildCost;
                        }
                        int t = (int)Math.Ceiling(totalCosts / 3.0);
                        if (EnemyWave.currentWave == -1)
                        {
                            t = totalCosts;
                        }
                        gs.cash += t;
                        gs.gv.game.rText.Add(new RiseText (gs.gv,
                            new Vector3(gs.towerData[i].posx, gs.towerData[i].posy,1), "+" + t, Color.Yellow));
                        // Freeing the grid cell before recomputing paths lets enemies route
                        // through it.
                        gs.mGame.gridTypes[gs.towerData[i].posx, gs.towerData[i].posy] = -1;
                        gs.towerData.RemoveAt(i);
                        i--;
                        gs.gv.render.sortTowerLists(ref gs.towerData);
                        gs.mGame.redoPaths();
                    }
                }

                for (int i = 0; i < gs.towerData.Count; i++)
                {
                    // Destroyed towers return no cash. Besides freeing the grid cell, they reset
                    // the influence map at that cell to 0.
                    if (gs.towerData[i].currentHealth <= 0)
                    {
						Particles.AddBurstType2(2, 
							new Vector3(gs.towerData[i].posx ,gs.towerData[i].posy,0.5f), 
							new Vector3(1,1,1),
							25, 0.5f, 5, false);

                        gs.gv.game.rText.Add(new RiseText(gs.gv,
                            new Vector3(gs.towerData[i].posx, gs.towerData[i].posy, 1), "destroyed", Color.Red));
                        Sound.Play("destroy", gs.soundVolume);
                        gs.mGame.gridTypes[gs.towerData[i].posx, gs.towerData[i].posy] = -1;
                        Enemy.influenceMap[gs.towerData[i].posx, gs.towerData[i].posy] = 0;
                        gs.towerData.RemoveAt(i);
                        i--;
                        gs.gv.render.sortTowerLists(ref gs.towerData);
                        gs.mGame.redoPaths();
                    }
                }
                if (redoListSort) Enemy.redopaths = true;
            }
            catch
            {
                
            }
        }

        
        /// <summary>
        /// The different turret types available in the game.
        /// </summary>

        //           number, cost, build time,held,  damage, speed, range, aoe, reload, type, land, air
        public struct TowerType
        {
            public int modelNum;
            public string nonModel;
            public int buildCost;
            /// <summary>
            /// buildtime and reload are in seconds of fixed ticks; range is in grid units and
            /// compared squared; damage means different things per action (see projectileDamage).
            /// area and projSpeed are not read in this file except projSpeed, which is passed to
            /// new projectiles.
            /// </summary>
            public float buildtime, health, damage, projSpeed, range, area, reload;
            public Actions actionType;
            public bool landAttack;
            public bool airAttack;
            
            /// <summary>
            /// Update gives DD, AOE and DOT the same nearest-target projectile logic, SLOW stuns,
            /// and HEAL heals. SHIELD and BOOST act only through neighbours' factors, and SNARE
            /// triggers path recomputation when built. NONE and PBAOE have no branch in Update.
            /// </summary>
            public enum Actions
            {
                NONE, DD, AOE, PBAOE, SLOW, HEAL, SHIELD, BOOST, SNARE, DOT
            };
           
            /// <summary>
            /// Argument order matches the column order of every row in types: model number,
            /// non-model id, cost, build time, health, damage, projectile speed, range, area,
            /// reload, action, land, air.
            /// </summary>
            public TowerType(int modelNumber, string nonModelID, int cost, float buildTime, float starthealth,
                             float weapondamage, float bulletSpeed,
                             float weaponrange, float areaofeffect, float reloadspeed, Actions weaponType, bool land, bool air)
            {
                buildCost = cost;
                modelNum = modelNumber;
                nonModel = nonModelID;
                buildtime = buildTime;
                projSpeed = bulletSpeed;
                health = starthealth;
                damage = weapondamage;
                range = weaponrange;
                area = areaofeffect;
                reload = reloadspeed;
                actionType = weaponType;
                landAttack = land;
                airAttack = air;
            }
        }

        /// <summary>
        /// Rows are indexed by typeNumber, in the same order as the rows of types. Descriptions
        /// contain \n line breaks for display, and rows with empty strings have no display text.
        /// </summary>
        public static string[,] names = new string[19, 3] {
            { "Cannon", "The basic turret. Weak damage\nbut cheap to build.", "LA"}, //0
            { "Laser", "Fast firing turret. Good damage over time.", "LA"}, //1
            { "Rocket", "Slow firing rockets that do\nextra splash damage.", "L"}, //2
            { "Anti-Air", "Air only turrets that quick\nfire area effect rockets.", "A"}, //3
            { "Shield", "Reduces damage done to\nadjacent turrets.", "" }, //4 
            { "Regen", "Slowly regenerates health on\nadjacent turrets.", "" }, //5
            { "Boost", "Increases damage output of\nadjacent turrets.", ""}, //6
            { "", "", ""}, //7
            { "Stun", "Slow firing local area effect\nthat stuns enemys in range.", "L"}, //8
            { "Flamer", "Launches balls of flame that\nset the target on fire.", "L"}, //9
            { "Super Weapon", "Only one super weapon can be\nbuilt at a time.", ""}, //10
            { "", "", ""}, //11
            { "Sand", "Tile that slows land enemies. Takes damage as it is traversed.", "L"}, //12
            { "Water", "Tile that blocks non amphibious land enemies.", ""}, //13
            { "Wall", "Cheap wall that blocks land\nenemies.", ""}, //14
            { "", "", ""}, //15
            { "Wall", "Cheap wall that blocks land\nenemies.", ""}, //16
            { "Wall", "Cheap wall that blocks land\nenemies.", ""}, //17
            { "Wall", "Cheap wall that blocks land\nenemies.", ""}, //18
        };

        /// <summary>
        /// Indexed as types[typeNumber, currentLevel]: 19 rows of 5 levels each, so levels run 0 to
        /// 4 and an upgrade beyond 4 throws. The AA row has landAttack false at every level, so it
        /// never targets ground units. The super weapon row has reload 0 and action NONE, so Update
        /// gives it no attack branch.
        /// </summary>
        public static TowerType[,] types =  {
            { //Turret
               /***0***/ new TowerType(21, "", 5, 2, 100, 35, 0.05f, 2.5f, 0.00f, 2.0f, TowerType.Actions.DD, true, false),// weak
               /***1***/ new TowerType(22, "", 15, 5, 200, 50, 0.05f, 2.7f, 0.00f, 2.0f, TowerType.Actions.DD, true, true),
               /***2***/ new TowerType(23, "", 30, 15, 300, 70, 0.05f, 2.9f, 0.00f, 2.0f, TowerType.Actions.DD, true, true),
               /***3***/ new TowerType(24, "", 50, 25, 400, 95, 0.05f, 3.1f, 0.00f, 2.0f, TowerType.Actions.DD, true, true),
               /***4***/ new TowerType(25, "", 120, 40, 800, 190, 0.05f, 4.0f, 0.00f, 2.0f, TowerType.Actions.DD, true, true)
            },
            { //Laser
               /***0***/ new TowerType(31, "", 10, 2, 100, 15,  0.05f, 3.0f, 0.00f, 0.7f, TowerType.Actions.DD, true, false),
               /***1***/ new TowerType(32, "", 30, 5, 200, 25,  0.05f, 3.0f, 0.00f, 0.7f, TowerType.Actions.DD, true, false),
               /***2***/ new TowerType(33, "", 60, 15, 300, 35, 0.05f, 3.0f, 0.00f, 0.7f, TowerType.Actions.DD, true, false),
               /***3***/ new TowerType(34, "", 100, 25, 400, 45,0.05f, 3.0f, 0.00f, 0.7f, TowerType.Actions.DD, true, false),
               /***4***/ new TowerType(35, "", 250, 40, 800, 90, 0.05f, 4.0f, 0.00f, 0.7f, TowerType.Actions.DD, true, false)
            },
            { //Rockets
               /***0***/ new TowerType(41, "", 40, 2, 100, 80, 0.1f, 3.0f, 2.0f, 5.0f, TowerType.Actions.AOE, true, false), // target area effect
               /***1***/ new TowerType(42, "", 75, 5, 200, 160, 0.1f, 3.25f, 2.2f, 5.0f, TowerType.Actions.AOE, true, false),
               /***2***/ new TowerType(43, "", 110, 15, 300, 240, 0.1f, 3.5f, 2.4f, 5.0f, TowerType.Actions.AOE, true, false),
               /***3***/ new TowerType(44, "", 150, 25, 400, 320, 0.1f, 3.75f, 2.6f, 5.0f, TowerType.Actions.AOE, true, false),
               /***4***/ new TowerType(45, "", 300, 40, 800, 650, 0.1f, 4.00f, 3.0f, 5.0f, TowerType.Actions.AOE, true, false)
            },
            { //AA Rockets
               /***0***/ new TowerType(26, "", 50, 2, 100, 70, 0.1f, 3.0f, 1.5f, 1.5f, TowerType.Actions.AOE, false, true), // fast reload area effect
               /***1***/ new TowerType(27, "", 80, 5, 200, 140, 0.1f, 3.1f, 1.6f, 1.4f, TowerType.Actions.AOE, false, true),
               /***2***/ new TowerType(28, "", 140, 15, 300, 210, 0.1f, 3.25f, 1.7f, 1.3f, TowerType.Actions.AOE, false, true),
               /***3***/ new TowerType(29, "", 200, 25, 400, 280, 0.1f, 3.50f, 1.8f, 1.2f, TowerType.Actions.AOE, false, true),
               /***4***/ new TowerType(30, "", 400, 40, 800, 560, 0.1f, 3.75f, 2.0f, 1.0f, TowerType.Actions.AOE, false, true)
            },
            { //Shield
               /***0***/ new TowerType(10, "", 75, 2, 200, 0.90f, 0.2f, 0, 0.00f, 2.0f, TowerType.Actions.SHIELD, false, false), // Reduces damage
               /***1***/ new TowerType(10, "", 150, 5, 400, 0.85f, 0.2f, 0, 0.00f, 2.0f, TowerType.Actions.SHIELD, false, false),
               /***2***/ new TowerType(10, "", 250, 15, 600, 0.80f, 0.2f, 0, 0.00f, 2.0f, TowerType.Actions.SHIELD, false, false),
               /***3***/ new TowerType(10, "", 400, 25, 800, 0.70f, 0.2f, 0, 0.00f, 2.0f, TowerType.Actions.SHIELD, false, false),
               /***4***/ new TowerType(10, "", 800, 40, 1600, 0.60f, 0.2f, 0, 0.00f, 2.0f, TowerType.Actions.SHIELD, false, false)
            },
            { //Heal
               /***0***/ new TowerType(11, "", 75, 2, 150, 1.0f, 0.2f, 0, 0.00f, 1.0f, TowerType.Actions.HEAL, false, false), // Restores health
               /***1***/ new TowerType(11, "", 150, 5, 300, 2.0f, 0.2f, 0, 0.00f, 1.0f, TowerType.Actions.HEAL, false, false),
               /***2***/ new TowerType(11, "", 250, 15, 600, 4.0f, 0.2f, 0, 0.00f, 1.0f, TowerType.Actions.HEAL, false, false),
               /***3***/ new TowerType(11, "", 400, 25, 800, 8.0f, 0.2f, 0, 0.00f, 1.0f, TowerType.Actions.HEAL, false, false),
               /***4***/ new TowerType(11, "", 800, 40, 1600, 16.0f, 0.2f, 0, 0.00f, 1.0f, TowerType.Actions.HEAL, false, false)
            },
            { //Boost
               /***0***/ new TowerType(12, "", 75, 2, 200, 0.2f, 0.2f, 0, 0.00f, 2.0f, TowerType.Actions.BOOST, false, false), // Increases damage
               /***1***/ new TowerType(12, "", 150, 5, 400, 0.4f, 0.2f, 0, 0.00f, 2.0f, TowerType.Actions.BOOST, false, false),
               /***2***/ new TowerType(12, "", 250, 15, 600, 0.6f, 0.2f, 0, 0.00f, 2.0f, TowerType.Actions.BOOST, false, false),
               /***3***/ new TowerType(12, "", 400, 25, 800, 1.0f, 0.2f, 0, 0.00f, 2.0f, TowerType.Actions.BOOST, false, false),
               /***4***/ new TowerType(12, "", 800, 40, 1600, 2.0f, 0.2f, 0, 0.00f, 2.0f, TowerType.Actions.BOOST, false, false)
            },
            {
               /***0***/ new TowerType(0, "CUBE", 999,5.0f, 100, 25, 0.2f, 2.5f, 0.00f, 2.0f, TowerType.Actions.NONE, false, false),// weak
               /***1***/ new TowerType(-1, "CUBE", 5, 10.0f, 100, 50, 0.2f, 2.7f, 0.00f, 2.0f, TowerType.Actions.NONE, false, false),
               /***2***/ new TowerType(-1, "CUBE", 5, 15.0f, 100, 75, 0.2f, 2.9f, 0.00f, 2.0f, TowerType.Actions.NONE, false, false),
               /***3***/ new TowerType(-1, "CUBE", 5, 25.0f, 100, 100, 0.2f, 3.1f, 0.00f, 2.0f, TowerType.Actions.NONE, false, false),
               /***4***/ new TowerType(-1, "CUBE", 5, 40.0f, 100, 200, 0.2f, 4.0f, 0.00f, 2.0f, TowerType.Actions.NONE, false, false)
            },
            {//Stun
               /***0***/ new TowerType(46, "", 60, 2, 200, 1.0f, 0.2f, 2.5f, 0.00f, 5.0f, TowerType.Actions.SLOW, true, false), // slow
               /***1***/ new TowerType(47, "", 120, 5, 400, 1.5f, 0.2f, 2.7f, 0.00f, 4.6f, TowerType.Actions.SLOW, true, false),
               /***2***/ new TowerType(48, "", 180, 15, 600, 2.0f, 0.2f, 2.9f, 0.00f, 4.2f, TowerType.Actions.SLOW, true, false),
               /***3***/ new TowerType(49, "", 240, 25, 800, 2.5f, 0.2f, 3.1f, 0.00f, 3.8f, TowerType.Actions.SLOW, true, false),
               /***4***/ new TowerType(50, "", 400, 40, 1200, 3.0f, 0.2f, 4.0f, 0.00f, 3.4f, TowerType.Actions.SLOW, true, false)
            },
            {//Fire - DOT
               /***0***/ new TowerType(36, "", 15, 2, 100, 4.0f, 0.2f, 1.5f, 0.00f, 0.5f, TowerType.Actions.DOT, true, false), // burns enemy
               /***1***/ new TowerType(37, "", 40, 5, 200, 10.0f, 0.2f, 1.5f, 0.00f, 0.5f, TowerType.Actions.DOT, true, false),
               /***2***/ new TowerType(38, "", 80, 15, 300, 20.0f, 0.2f, 1.5f, 0.00f, 0.5f, TowerType.Actions.DOT, true, false),
               /***3***/ new TowerType(39, "", 150, 25, 400, 32.0f, 0.2f, 1.5f, 0.00f, 0.5f, TowerType.Actions.DOT, true, false),
               /***4***/ new TowerType(40, "", 250, 40, 800, 50.0f, 0.2f, 1.5f, 0.00f, 0.5f, TowerType.Actions.DOT, true, false)
            },
            {//Super Weapon - try not to go over level 3 in game design
               /***0***/ new TowerType(15, "", 500, 30, 1000, 25f, 0.2f, 0, 0.00f, 00.0f, TowerType.Actions.NONE, false, false),
               /***1***/ new TowerType(16, "", 1000, 60, 1500, 50f, 0.2f, 0, 0.00f, 00.0f, TowerType.Actions.NONE, false, false),
               /***2***/ new TowerType(17, "", 2000, 90, 2000.0f, 75f, 0.2f, 0, 0.00f, 00.0f, TowerType.Actions.NONE, false, false),
               /***3***/ new TowerType(-1, "CUBE", 5, 25.0f, 100, 100, 0.2f, 3.1f, 0.00f, 00.0f, TowerType.Actions.NONE, false, false),
               /***4***/ new TowerType(-1, "CUBE", 5, 40.0f, 100, 200, 0.2f, 4.0f, 0.00f, 00.0f, TowerType.Actions.NONE, false, false)
            },
            {// reset 
               /***0***/ new TowerType(0, "CUBE", 999,5.0f, 100, 25, 0.2f, 2.5f, 0.00f, 2.0f, TowerType.Actions.NONE, false, false),// weak
               /***1***/ new TowerType(-1, "CUBE", 5, 10.0f, 100, 50, 0.2f, 2.7f, 0.00f, 2.0f, TowerType.Actions.NONE, false, false),
               /***2***/ new TowerType(-1, "CUBE", 5, 15.0f, 100, 75, 0.2f, 2.9f, 0.00f, 2.0f, TowerType.Actions.NONE, false, false),
               /***3***/ new TowerType(-1, "CUBE", 5, 25.0f, 100, 100, 0.2f, 3.1f, 0.00f, 2.0f, TowerType.Actions.NONE, false, false),
               /***4***/ new TowerType(-1, "CUBE", 5, 40.0f, 100, 200, 0.2f, 4.0f, 0.00f, 2.0f, TowerType.Actions.NONE, false, false)
            },
            { // sand
               /***0***/ new TowerType(0, "TILESAND",25,5.0f, 100, 0.25f, 0.2f, 2.5f, 0.00f, 2.0f, TowerType.Actions.SNARE, true, false),// weak
               /***1***/ new TowerType(-1, "CUBE", 5, 10.0f, 100, 50, 0.2f, 2.7f, 0.00f, 2.0f, TowerType.Actions.NONE, false, false),
               /***2***/ new TowerType(-1, "CUBE", 5, 15.0f, 100, 75, 0.2f, 2.9f, 0.00f, 2.0f, TowerType.Actions.NONE, false, false),
               /***3***/ new TowerType(-1, "CUBE", 5, 25.0f, 100, 100, 0.2f, 3.1f, 0.00f, 2.0f, TowerType.Actions.NONE, false, false),
               /***4***/ new TowerType(-1, "CUBE", 5, 40.0f, 100, 200, 0.2f, 4.0f, 0.00f, 2.0f, TowerType.Actions.NONE, false, false)
            },
            { // water - try not to go over level 3 in game design
               /***0***/ new TowerType(0, "CUBE", 999, 5.0f, 100, 25, 0.2f, 2.5f, 0.00f, 2.0f, TowerType.Actions.NONE, false, false),// weak
               /***1***/ new TowerType(-1, "CUBE", 5, 10.0f, 100, 50, 0.2f, 2.7f, 0.00f, 2.0f, TowerType.Actions.NONE, false, false),
               /***2***/ new TowerType(-1, "CUBE", 5, 15.0f, 100, 75, 0.2f, 2.9f, 0.00f, 2.0f, TowerType.Actions.NONE, false, false),
               /***3***/ new TowerType(-1, "CUBE", 5, 25.0f, 100, 100, 0.2f, 3.1f, 0.00f, 2.0f, TowerType.Actions.NONE, false, false),
               /***4***/ new TowerType(-1, "CUBE", 5, 40.0f, 100, 200, 0.2f, 4.0f, 0.00f, 2.0f, TowerType.Actions.NONE, false, false)
            },
            { // wall
               /***0***/ new TowerType(6, "WALL", 1, 1.0f, 75, 25, 0.2f, 0, 0.00f, 0.0f, TowerType.Actions.NONE, false, false),// weak
               /***1***/ new TowerType(6, "WALL", 4, 4.0f, 150, 50, 0.2f, 0, 0.00f, 0.0f, TowerType.Actions.NONE, false, false),
               /***2***/ new TowerType(6, "WALL", 10, 8.0f, 300, 75, 0.2f, 0, 0.00f, 0.0f, TowerType.Actions.NONE, false, false),
               /***3***/ new TowerType(6, "WALL", 20, 12.0f, 600, 100, 0.2f, 0, 0.00f, 0.0f, TowerType.Actions.NONE, false, false),
               /***4***/ new TowerType(6, "WALL", 50, 20.0f, 2000, 200, 0.2f, 0, 0.00f, 0.0f, TowerType.Actions.NONE, false, false)
            },
            {
               /***0***/ new TowerType(0, "CUBE",999, 5.0f, 100, 25, 0.2f, 2.5f, 0.00f, 2.0f, TowerType.Actions.NONE, false, false),// weak
               /***1***/ new TowerType(-1, "CUBE", 5,10.0f, 100, 50, 0.2f, 2.7f, 0.00f, 2.0f, TowerType.Actions.NONE, false, false),
               /***2***/ new TowerType(-1, "CUBE", 5, 15.0f, 100, 75, 0.2f, 2.9f, 0.00f, 2.0f, TowerType.Actions.NONE, false, false),
               /***3***/ new TowerType(-1, "CUBE", 5, 25.0f, 100, 100, 0.2f, 3.1f, 0.00f, 2.0f, TowerType.Actions.NONE, false, false),
               /***4***/ new TowerType(-1, "CUBE", 5, 40.0f, 100, 200, 0.2f, 4.0f, 0.00f, 2.0f, TowerType.Actions.NONE, false, false)
            },
            { // pillar
               /***0***/ new TowerType(7, "WALL", 1, 1.0f, 75, 25, 0.2f, 0, 0.00f, 0.0f, TowerType.Actions.NONE, false, false),// weak
               /***1***/ new TowerType(7, "WALL", 4, 4.0f, 150, 50, 0.2f, 0, 0.00f, 0.0f, TowerType.Actions.NONE, false, false),
               /***2***/ new TowerType(7, "WALL", 10, 8.0f, 300, 75, 0.2f, 0, 0.00f, 0.0f, TowerType.Actions.NONE, false, false),
               /***3***/ new TowerType(7, "WALL", 20, 12.0f, 600, 100, 0.2f, 0, 0.00f, 0.0f, TowerType.Actions.NONE, false, false),
               /***4***/ new TowerType(7, "WALL", 50, 20.0f, 2000, 200, 0.2f, 0, 0.00f, 0.0f, TowerType.Actions.NONE, false, false)
            },
            { // pillar2
               /***0***/ new TowerType(8, "WALL", 1, 1.0f, 75, 25, 0.2f, 0, 0.00f, 0.0f, TowerType.Actions.NONE, false, false),// weak
               /***1***/ new TowerType(8, "WALL", 4, 4.0f, 150, 50, 0.2f, 0, 0.00f, 0.0f, TowerType.Actions.NONE, false, false),
               /***2***/ new TowerType(8, "WALL", 10, 8.0f, 300, 75, 0.2f, 0, 0.00f, 0.0f, TowerType.Actions.NONE, false, false),
               /***3***/ new TowerType(8, "WALL", 20, 12.0f, 600, 100, 0.2f, 0, 0.00f, 0.0f, TowerType.Actions.NONE, false, false),
               /***4***/ new TowerType(8, "WALL", 50, 20.0f, 2000, 200, 0.2f, 0, 0.00f, 0.0f, TowerType.Actions.NONE, false, false)
            },
            { // pillar3
               /***0***/ new TowerType(9, "WALL", 1, 1.0f, 75, 25, 0.2f, 0, 0.00f, 0.0f, TowerType.Actions.NONE, false, false),// weak
               /***1***/ new TowerType(9, "WALL", 4, 4.0f, 150, 50, 0.2f, 0, 0.00f, 0.0f, TowerType.Actions.NONE, false, false),
               /***2***/ new TowerType(9, "WALL", 10, 8.0f, 300, 75, 0.2f, 0, 0.00f, 0.0f, TowerType.Actions.NONE, false, false),
               /***3***/ new TowerType(9, "WALL", 20, 12.0f, 600, 100, 0.2f, 0, 0.00f, 0.0f, TowerType.Actions.NONE, false, false),
               /***4***/ new TowerType(9, "WALL", 50, 20.0f, 2000, 200, 0.2f, 0, 0.00f, 0.0f, TowerType.Actions.NONE, false, false)
            }
        };
        
    }
}
