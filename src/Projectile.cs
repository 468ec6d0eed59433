/*
 * Moves, resolves and draws in-flight shots exchanged between towers and enemies, all held in the
 * shared GameState gs. StaticUpdate advances every projectile in gs.projectileData; each Update
 * homes either on its target enemy or back on its shooter tower, applies damage on arrival and
 * flags isDead, and a second pass then drops flagged, null or NaN entries. Draw rebuilds the
 * 50-slot glow light arrays from glowing projectiles and three tower types, hands them to the
 * renderer, then draws each projectile by id. gs must be assigned before any static method runs.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Invasion_Defender
{
    class Projectile
    {
        /// <summary>
        /// Acts as a divisor of elapsed time, so a larger value means a slower shot; zero would
        /// make each step infinite.
        /// </summary>
        public float speed;
        public Enemy target;
        public float posx;
        public float posy;
        public float posz;
        /// <summary>
        /// Captured before the id 9 height override, then compared with posz in Draw to tilt stock
        /// rounds that have climbed toward an air unit.
        /// </summary>
        public float oldposz;
        /// <summary>
        /// Fixed at construction and used only to orient the rocket (id 2) model in Draw; homing
        /// does not change it.
        /// </summary>
        public float pangle;
        public float damage;
        public Tower shooter;
        /// <summary>
        /// True sends the shot homing on its enemy target and damaging it; false sends it back
        /// toward the shooter tower and damages that tower instead.
        /// </summary>
        public bool wasFiredByTower;
        public int     id;
        public bool    isDead;
        private Vector2 direction;
        public static GameState gs;
        /// <summary>
        /// Parallel 50-entry arrays of glow positions and colours; unused slots are parked at
        /// (-1,-1,-10) with black colour.
        /// </summary>
        public static Vector3[] lightGlows;
        public static Vector3[] lightCols;
        /// <summary>
        /// Instance fields reused only during AOE splash; areasq lets distances be compared without
        /// a square root.
        /// </summary>
        float area;
        float areasq;
        float delta;

        static Random rnd;

        public Projectile(Tower theShooter, float x, float y, float angle, Enemy e, float s, float d, int projectileID, bool wasTower)
        {
            speed = s;
            target = e;
            posx = x;
            posy = y;

            // Start height: enemy shots 0.8, tower shots 1.5, and burn shots (id 9) 0.8 whoever
            // fired them.
            posz = 0.8f;

            if (wasTower)
            {
                posz = 1.5f;
            }
            oldposz = posz;
            damage = d;
            isDead = false;
            id = projectileID;
            if (id == 9)
                posz = 0.8f;
            pangle = angle;
            shooter = theShooter;

            wasFiredByTower = wasTower;

        }

        public void Update(GameTime gameTime)
        {
            // Ticks are 100-nanosecond units, so ticks * 1e-7 is elapsed seconds and delta is that
            // divided by speed. Example: at 60 frames per second about 166667 ticks pass, giving
            // 0.0167 s; with speed 0.05, delta is about 0.333 units this frame.
            delta = gameTime.ElapsedGameTime.Ticks * 0.0000001f / speed;
            int i;
            float dx;
            float dy;
            
            float dismod;
            
            
            if (wasFiredByTower)
            {
                // Recomputed each frame from the target's current position plus offset, which
                // makes the shot home; normalising to unit length makes each step exactly delta
                // long. A zero-length vector here can yield NaN positions, which StaticUpdate and
                // Draw test for.
                direction = new Vector2(target.posx + target.offsetx - posx, target.posy + target.offsety - posy);
                direction.Normalize();
                posx += ((direction.X) * delta);
                posy += ((direction.Y) * delta);




                // Against air units the shot also climbs 2 units of height per unit of travel,
                // capped at 4.5; with delta 0.333 it gains about 0.667 per frame, so from 1.5 it
                // reaches the cap in about five frames.
                if (wasFiredByTower && target.type.airUnit == true)
                {                  
                    posz+=2f*delta;                 
                    if (posz >4.5f)
                        posz = 4.5f;                    
                }
                // Counts as a hit once the shot reaches or passes the target along any axis it is
                // moving on, so a step that overshoots still lands. Example: moving +X at posx 9.8
                // toward a target at 10 with delta 0.333 gives posx 10.13, which is at least 10,
                // so it hits.
                if ((direction.X > 0 && posx >= target.posx + target.offsetx) || 
                    (direction.X < 0 && posx <= target.posx + target.offsetx) || 
                    (direction.Y > 0 && posy >= target.posy + target.offsety) || 
                    (direction.Y < 0 && posy <= target.posy + target.offsety) || 
                    target == null)
                {
                    
                    // Only rocket ids 2 and 3 spawn an impact burst; stock and cannon hits show no
                    // effect here.
                    switch (id)
                    {


                        case 2: // rocket hit
                        case 3: // rocket aoe hit
                            Particles.AddBurstType2(4, new Vector3(posx, posy, posz), new Vector3(1f, 1f, 1f), 17, 0.75f, 0.3f, true);
                            break;


                        case 0://stock hit
                            break;
                        case 1://cannon hit
                            break;
                    }
                    // Burn shots (id 9) hand their damage to DoDOT on the target instead of
                    // removing health at once.
                    if (id != 9)
                    {
                        target.loseHealth(damage, shooter);
                    }
                    else
                    {
                        target.DoDOT(damage);
                    }

                    // Splash depends on the shooter's action, not the projectile id; the radius
                    // comes from the tower type table at the shooter's type number and current
                    // level.
                    if (shooter.action == Tower.TowerType.Actions.AOE)
                    {
                        area = Tower.types[shooter.typeNumber, shooter.currentLevel].area;
                        areasq = area * area;
                        
                        for (i = 0; i < gs.enemyData.Count; i++)
                        {
                            dx = gs.enemyData[i].posx + gs.enemyData[i].offsetx - posx;
                            dy = gs.enemyData[i].posy + gs.enemyData[i].offsety - posy;

                            if (dx * dx + dy * dy < areasq)
                            {
                                // Dying enemies and the primary target, already damaged above, are
                                // skipped so none is hit twice.
                                if (!gs.enemyData[i].isDying && gs.enemyData[i] != target)
                                {
                                    // Tower type 2 splashes only ground units and type 3 only air
                                    // units; any other AOE tower damages nothing beyond the
                                    // primary target.
                                    if ((shooter.typeNumber == 2 && !gs.enemyData[i].type.airUnit) ||
                                        (shooter.typeNumber == 3 && gs.enemyData[i].type.airUnit))
                                    {
                                        // Damage falls off with squared distance: dismod = 1 -
                                        // d²/r². Example: radius 2 (areasq 4) and an enemy at dx
                                        // 1, dy 0 gives dismod 0.75, so 75% damage; near the edge
                                        // it approaches zero.
                                        dismod = 1f - ((Math.Abs(dx * dx) + Math.Abs(dy * dy)) / areasq);
                                        gs.enemyData[i].loseHealth(damage * dismod, shooter);
                                    }
                                }
                            }
                        }
                    }
                    // Only flagged here; the projectile stays in the list until the removal pass
                    // in StaticUpdate.
                    isDead = true;
                }//hit check if
            }
            else
            {
                // Enemy shots aim at the shooter tower's position with no offset, homing each
                // frame like tower shots.
                direction = new Vector2(shooter.posx - posx, shooter.posy - posy);
                direction.Normalize();
                posx += ((direction.X) * delta);
                posy += ((direction.Y) * delta);


                if ((direction.X > 0 && posx >= shooter.posx) ||
                    (direction.X < 0 && posx <= shooter.posx) ||
                    (direction.Y > 0 && posy >= shooter.posy) ||
                    (direction.Y < 0 && posy <= shooter.posy) ||
                    shooter == null)
                {
                    switch (id)
                    {


                        case 0://stock hit
                            break;
                        case 1://cannon hit
                            break;
                    }
                    // Tower damage is scaled by its shieldFactor and raised by half in hardcore:
                    // damage 10 with shieldFactor 0.5 removes 5, or 7.5 in hardcore. Health is not
                    // clamped here.
                    shooter.currentHealth -=  gs.isHardcore ? (shooter.shieldFactor * damage * 1.5f) : (shooter.shieldFactor * damage);
                    isDead = true;
                }
            }


        }

        public static void StaticUpdate(GameTime gameTime)
        {
            int i;

            // Every projectile updates before any is removed, so removals cannot shift indices
            // while this loop runs.
            for (i = 0; i < gs.projectileData.Count; i++)
            {
                if (gs.projectileData[i] != null)
                {
                    gs.projectileData[i].Update(gameTime);
                }
            }
            // Any exception in the removal pass is swallowed, leaving the remaining entries to be
            // checked on the next frame.
            try
            {
                // After RemoveAt, i is stepped back so the element that slid into slot i is also
                // tested: with two dead entries at 0 and 1, the first removal moves the second to
                // 0 and it is removed next.
                for (i = 0; i < gs.projectileData.Count; i++)
                {
                    if (gs.projectileData[i] == null ||
                        float.IsNaN(gs.projectileData[i].posx) ||
                        float.IsNaN(gs.projectileData[i].posy) ||
                        gs.projectileData[i].isDead)
                    {
                        gs.projectileData.RemoveAt(i);
                        i--;
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Parks all 50 glow slots with black colour and pushes them to the renderer, turning every
        /// projectile and tower glow off.
        /// </summary>
        public static void clearGlows()
        {
            
                lightGlows = new Vector3[50];
                lightCols = new Vector3[50];
                for (int i = 0; i < 50; i++)
                {
                    lightGlows[i] = new Vector3(-1, -1, -10);
                    lightCols[i] = new Vector3(0, 0, 0);
                }
                gs.gv.render.setGlowLightPositions(lightGlows, lightCols);
        }
        public static void Draw()
        {
            rnd = new Random(DateTime.Now.Millisecond);
            lightGlows = new Vector3[50];
            lightCols = new Vector3[50];
            int i;
            
            // Every slot is reset each frame, so lights from projectiles that have gone do not
            // linger.
            for (i = 0; i < 50; i++)
            {
                lightGlows[i] = new Vector3(-1, -1, -10);
                lightCols[i] = new Vector3(0, 0, 0);
            }
            // j is the next free light slot, shared by all four passes: projectiles fill up to
            // slot 7, type 4 towers up to 17, type 5 up to 33 and type 6 up to 49. Each pass
            // starts where the last stopped, so with 3 glowing projectiles type 4 towers get slots
            // 3 to 17.
            int j = 0;
            i = 0;            
            while (j < 8 && i < gs.projectileData.Count)
            {
                if (gs.projectileData[i] != null)
                {
                    // Only cannon (id 1, red) and stock (id 0, orange) shots glow; an id cannot
                    // match both tests, so j grows by at most one per iteration.
                    if (gs.projectileData[i].id == 1 && !float.IsNaN(gs.projectileData[i].posx) && !float.IsNaN(gs.projectileData[i].posy))
                    {
                        lightGlows[j] = new Vector3(gs.projectileData[i].posx, gs.projectileData[i].posy, 1.2f);
                        lightCols[j] = new Vector3(1f, 0f, 0f);
                        j++;
                    }
                    if (gs.projectileData[i].id == 0 && !float.IsNaN(gs.projectileData[i].posx) && !float.IsNaN(gs.projectileData[i].posy))
                    {
                        lightGlows[j] = new Vector3(gs.projectileData[i].posx, gs.projectileData[i].posy, 1.2f);
                        lightCols[j] = new Vector3(0.5f, 0.2f, 0f);
                        j++;
                    }
                }
                i++;
            }
            i = 0;
            while (j < 18 && i < gs.towerData.Count)
            {
                if (gs.towerData[i] != null)
                {
                    if (gs.towerData[i].typeNumber == 4 && 
                        !float.IsNaN(gs.towerData[i].posx) && 
                        !float.IsNaN(gs.towerData[i].posy))
                    {
                        // Tower glows sit lower, at height 0.6, than projectile glows at 1.2.
                        lightGlows[j] = new Vector3(gs.towerData[i].posx, gs.towerData[i].posy, 0.6f);
                        lightCols[j] = new Vector3(1f, 1f, 0f);
                        j++;
                    }
                }
                i++;
            }
            i = 0;
            while (j < 34 && i < gs.towerData.Count)
            {
                if (gs.towerData[i] != null)
                {
                    if (gs.towerData[i].typeNumber == 5 &&
                        !float.IsNaN(gs.towerData[i].posx) &&
                        !float.IsNaN(gs.towerData[i].posy))
                    {
                        lightGlows[j] = new Vector3(gs.towerData[i].posx, gs.towerData[i].posy, 0.6f);
                        lightCols[j] = new Vector3(1f, 0f, 0f);
                        j++;
                    }
                }
                i++;
            }
            i = 0;
            while (j < 50 && i < gs.towerData.Count)
            {
                if (gs.towerData[i] != null)
                {
                    if (gs.towerData[i].typeNumber == 6 &&
                        !float.IsNaN(gs.towerData[i].posx) &&
                        !float.IsNaN(gs.towerData[i].posy))
                    {
                        lightGlows[j] = new Vector3(gs.towerData[i].posx, gs.towerData[i].posy, 0.6f);
                        lightCols[j] = new Vector3(0f, 0f, 1f);
                        j++;
                    }
                }
                i++;
            }
            

            gs.gv.render.setGlowLightPositions(lightGlows, lightCols);
                        



            // The renderer keeps its tint, scale, effect and rotation between calls, so each case
            // sets all it needs before drawing; ids with no case draw nothing.
            for (i = 0; i < gs.projectileData.Count; i++)
            {
                if (gs.projectileData[i] != null)
                { 
                    Projectile p = gs.projectileData[i];
                    float currentz=gs.projectileData[i].posz;
                    float angle = 0;
                    switch (p.id)
                    {
                        case 0://stock
                            gs.gv.render.setTextureTint(Color.Orange);
                            gs.gv.render.setScale(0.6f, 0.02f, 0.02f);
                            gs.gv.render.setEffect("Colored");                            
                            // The heading is recomputed from current positions just as Update
                            // computes its direction, so the model points where the shot is
                            // moving.
                            if (p.wasFiredByTower)
                            {
                                Vector2 direction = new Vector2(p.target.posx + p.target.offsetx - p.posx, p.target.posy + p.target.offsety - p.posy);
                                angle = (float)Math.Atan2(direction.Y, direction.X);
                            }
                            else
                            {
                                Vector2 direction = new Vector2(p.shooter.posx - p.posx, p.shooter.posy - p.posy);
                                angle = (float)Math.Atan2(direction.Y, direction.X);
                            }
                            // The 0.4 tilt applies whenever the height differs from the start
                            // height, which for stock rounds happens while climbing toward an air
                            // target.
                            gs.gv.render.setRotation(((currentz==p.oldposz ? 0f :0.4f)), 0f, angle);
                            gs.gv.render.DrawCube(p.posx, p.posy, currentz, false);

                            break;
                        case 1://cannon

                            gs.gv.render.setRotation(0f, 0f, 0f);
                            gs.gv.render.setTextureTint(Color.Red);
                            gs.gv.render.setScale(0.6f, 0.04f, 0.04f);
                            gs.gv.render.setEffect("Colored");
                            
                            
                              if (p.wasFiredByTower)
                            {
                                Vector2 direction = new Vector2(p.target.posx + p.target.offsetx - p.posx, p.target.posy + p.target.offsety - p.posy);
                                angle = (float)Math.Atan2(direction.Y, direction.X);
                            }
                            else
                            {
                                Vector2 direction = new Vector2(p.shooter.posx - p.posx, p.shooter.posy - p.posy);
                                angle = (float)Math.Atan2(direction.Y, direction.X);
                            }
                            gs.gv.render.setRotation(0f, 0f, angle);
                            gs.gv.render.DrawCube(p.posx, p.posy, currentz, false);
                            break;
                        case 2://rocket

                            gs.gv.render.setRotation(0f, 0f, 0f);
                            gs.gv.render.setTextureTint(Color.White);
                            gs.gv.render.setScale(0.3f, 0.02f, 0.02f);
                            gs.gv.render.setEffect("Colored");
                            
                                gs.gv.render.setRotation(0f, 0f, p.pangle);
                            gs.gv.render.DrawCube(p.posx, p.posy, currentz, false);
                            // A smoke particle is added at the rocket's position every frame it is
                            // drawn, which leaves a trail behind it.
                            Particles.ParticleDef pds1 = new Particles.ParticleDef(gs.gv.smoke1, new Vector3(0, 0, 0), -0.1f, 2, 0, 2.2f, 0.5f);
                            Particles.Add(2,new Vector3(p.posx, p.posy, currentz),pds1, Particles.NOGEN, 0f);
                            break;
                        case 3://rocket aoe
                            
                            // The AOE rocket draws no model, only its smoke particles.
                            Particles.ParticleDef pds2 = new Particles.ParticleDef(gs.gv.smoke1, new Vector3(0, 0, 0), -0.1f, 2, 0, 2.4f, 0.5f);
                            pds2.displayType = 0;
                            Particles.Add(2, new Vector3(p.posx, p.posy, currentz), pds2, Particles.NOGEN, 0f);
                            break;
                        case 9://burn
                            
                            // Burn shots appear only as fire particles, with no model drawn.
                            Particles.ParticleDef pds3 = new Particles.ParticleDef(gs.gv.fire1, new Vector3(0, 0, 0), -0.0f, 0.6f, 0, 0.9f, 0.5f);
                            
                            pds3.displayType = 0;
                            Particles.Add(4, new Vector3(p.posx, p.posy, currentz), pds3, Particles.NOGEN, 0f);
                            break;


                    }
                }
            }
        }
    }
}
