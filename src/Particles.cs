/*
 * Emits particles into two fixed-size ring buffers held on gs.gv.render, one for ordinary blending
 * and one for additive blending, and asks the renderer to draw both. Each AddBurst variant builds
 * a set of start positions and velocities from a shared pattern and hands each particle to
 * addFastParticle or addFastParticleAdditive according to its Additive flag. Those two writers
 * pack every particle into a Render.VertexPosVelRandTime and overwrite the slot at the matching
 * write pointer, so the oldest particle is replaced once a buffer is full. The gs field must be
 * set before any add or Draw call, because all buffer state is reached through it.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace Invasion_Defender
{
    class Particles
    {
        public static GameState gs;
        public static Texture2D[] partSpriteList;

        // particle stuff:
        public static List<Particles> particles = new List<Particles>();
        /// <summary>
        /// Default generator with isGen false and all counts, speeds and area at zero.
        /// </summary>
        public static ParticleGenerator NOGEN = new ParticleGenerator(false, 0, 0.0f, new Vector3(0, 0, 0));


        public static void AddBurst(int sp, Vector3 pos, Vector3 constraint, int count, float power, float size, bool Additive)
        {
            System.Random r = new System.Random();
            for (int i = 0; i < count; i++)
            {
                // Each component is uniform in [-power, power): a NextDouble of 0.75 gives (0.25)
                // * 2 * power = 0.5 * power.
                Vector3 v = new Vector3((float)(r.NextDouble() - 0.5D) * 2.0f * power, (float)(r.NextDouble() - 0.5D) * 2.0f * power, (float)(r.NextDouble() - 0.5D) * 2.0f * power);
                // Componentwise scale, so a constraint of (1, 1, 0) keeps the burst flat in the XY
                // plane and a zero component removes that axis.
                v *= constraint;
                if (Additive)
                {
                    addFastParticleAdditive(sp, 2.0f, pos, v, 10.0f, size, 0.00f);

                }
                else
                {
                    // Two-second life with gravity 10 and no growth.
                    addFastParticle(sp, 2.0f, pos, v, 10.0f, size, 0.00f);

                }
            }
        }

        public static void AddBurstType2(int sp, Vector3 pos, Vector3 constraint, int count, float power, float size, bool Additive)
        {
            System.Random r = new System.Random();
            for (int i = 0; i < count; i++)
            {
                Vector3 v = new Vector3((float)(r.NextDouble() - 0.5D) * 2.0f * power, (float)(r.NextDouble() - 0.5D) * 2.0f * power, (float)(r.NextDouble() - 0.5D) * 2.0f * power);
                v *= constraint;
                // Normalizing and rescaling gives every particle a speed of exactly power, so the
                // burst forms a shell rather than a filled cloud.
                v.Normalize();
                v = Vector3.Multiply(v, power);
                if (Additive)
                {
                    // Short 0.6-second life with no gravity.
                    addFastParticleAdditive(sp, 0.6f, pos, v, 0.0f, size, 0.00f);

                }
                else
                {
                    addFastParticle(sp, 0.6f, pos, v, 0.0f, size, 0.00f);

                }
            }
        }

        public static void AddBurstType5(int sp, int sp2, Vector3 pos, int count, float power, float size, bool Additive, bool Additive2)
        {
            System.Random r = new System.Random();
            for (int i = 0; i < count; i++)
            {
                // X and Y fall in [-0.25 * power, 0.25 * power) while Z falls in [0, 1.5 * power),
                // so the spray always leans toward positive Z.
                float speedX = (float)(r.NextDouble() - 0.5D) * power * 0.5f;
                float speedY = (float)(r.NextDouble() - 0.5D) * power * 0.5f;
                float speedZ = (float)(r.NextDouble() * power * 1.5D);
                Vector3 v = new Vector3(speedX, speedY, speedZ);


                if (Additive)
                {
                    // Negative growth makes these particles shrink over their 2.6-second life.
                    addFastParticleAdditive(sp, 2.6f, pos, v, 2.0f, size, -0.20f);
                }
                else
                {
                    addFastParticle(sp, 2.6f, pos, v, 2.0f, size, -0.20f);
                }
                // Each pass emits two sp2 particles besides the sp one, so count particles per
                // kind becomes 3 * count in total.
                if (Additive2)
                {
                    // Slightly less sideways and more Z speed than the leading particle, so the
                    // two sp2 particles trail behind it along a stretched path.
                    addFastParticleAdditive(sp2, 2.6f, pos, v * new Vector3(0.95f, 0.95f, 1.05f), 3.0f, size, -0.1f);
                    addFastParticleAdditive(sp2, 2.6f, pos, v * new Vector3(0.9f, 0.9f, 1.1f), 3.0f, size, -0.1f);
                }
                else
                {
                    addFastParticle(sp2, 2.6f, pos, v * new Vector3(0.95f, 0.95f, 1.05f), 3.0f, size, -0.1f);
                    addFastParticle(sp2, 2.6f, pos, v * new Vector3(0.9f, 0.9f, 1.1f), 3.0f, size, -0.1f);
                }


            }
        }


        public static void AddBurstType4(int sp, Vector3 pos, int count, float power, float size, bool Additive)
        {
            System.Random r = new System.Random();
            for (int i = 0; i < count; i++)
            {


                // These particles start still; only their placement and the small negative gravity
                // shape the effect.
                Vector3 v = new Vector3(0.0f, 0.0f, 0.0f);


                Vector3 pos2 = pos;
                // Spaces count particles evenly on a circle of radius power around pos in the XY
                // plane; with count 4 the angles are 0, pi/2, pi and 3pi/2 plus the offset. The
                // radiusWobble term turns the whole ring between calls. A count of zero skips the
                // loop, so the division by count never runs.
                pos2.X += (float)(Math.Sin(i * MathHelper.Pi * 2.0f / count + gs.gv.game.radiusWobble / 4.0f)) * power;
                pos2.Y += (float)(Math.Cos(i * MathHelper.Pi * 2.0f / count + gs.gv.game.radiusWobble / 4.0f)) * power;
                if (Additive)
                {
                    addFastParticleAdditive(sp, 4.0f, pos2, v, -0.1f, size, 0.00f);
                }
                else
                {
                    addFastParticle(sp, 4.0f, pos2, v, -0.1f, size, 0.00f);
                }
            }
        }

        public static void AddBurstType3(int sp, Vector3 pos, Vector3 constraint, int count, float power, float size, bool Additive)
        {
            System.Random r = new System.Random();
            for (int i = 0; i < count; i++)
            {
                // Components lie in [0, power), so before the constraint every direction points
                // into the positive octant.
                Vector3 v = new Vector3((float)(r.NextDouble()) * power, (float)(r.NextDouble()) * power, (float)(r.NextDouble()) * power);
                v *= constraint;
                // As in AddBurstType2, the velocity is rescaled to length power, so only direction
                // varies.
                v.Normalize();
                v = Vector3.Multiply(v, power);
                if (Additive)
                {
                    addFastParticleAdditive(sp, 2.0f, pos, v, -0.3f, size, 0.00f);

                }
                else
                {
                    addFastParticle(sp, 2.0f, pos, v, -0.3f, size, 0.00f);

                }
            }
        }



        /// <summary>
        /// Copies life, velocity, gravity, size and growth from pd; a displayType of 0 selects the
        /// additive buffer and any other value the ordinary one.
        /// </summary>
        public static void Add(int sp, Vector3 pos, ParticleDef pd, ParticleGenerator pg, float fric)
        {
            if (pd.displayType == 0)
            {
                addFastParticleAdditive(sp, pd.life, pos, pd.velocity, pd.gravity, pd.size, pd.growth);
            }
            else
            {
                addFastParticle(sp, pd.life, pos, pd.velocity, pd.gravity, pd.size, pd.growth);
            }

        }

        /// <summary>
        /// Returns without effect while gs is null.
        /// </summary>
        public static void addFastParticle(int spriteIndex, float lifespanSeconds, Vector3 startPosition, Vector3 velocity, float gravity, float size, float growth)
        {
            if (gs == null)
            {
                return;
            }

            Render.VertexPosVelRandTime vpvrt = new Render.VertexPosVelRandTime();
            vpvrt.pos = startPosition;
            vpvrt.vel = velocity;
            // Packs the sprite index as a tenth (index 3 becomes 0.3) next to the lifespan in
            // seconds.
            vpvrt.time = new Vector2(spriteIndex / 10.0f, lifespanSeconds);
            // Records gs.gv.render.particleTimer at spawn in the third slot, so each particle's
            // age can be measured against that timer.
            vpvrt.misc = new Vector4(gravity, size, gs.gv.render.particleTimer, growth);

            // The pointer always names the next slot to write; when it reaches particleListSize it
            // wraps to 0 and the oldest particle is overwritten.
            gs.gv.render.spriteArray[gs.gv.render.particleListPointer] = vpvrt;
            gs.gv.render.particleListPointer++;
            if (gs.gv.render.particleListPointer >= gs.gv.render.particleListSize)
            {
                gs.gv.render.particleListPointer = 0;
            }
        }

        /// <summary>
        /// Same packing as addFastParticle, but it writes to spriteArray2 with its own pointer,
        /// bounded by the same particleListSize.
        /// </summary>
        public static void addFastParticleAdditive(int spriteIndex, float lifespanSeconds, Vector3 startPosition, Vector3 velocity, float gravity, float size, float growth)
        {

            Render.VertexPosVelRandTime vpvrt = new Render.VertexPosVelRandTime();
            vpvrt.pos = startPosition;
            vpvrt.vel = velocity;
            vpvrt.time = new Vector2(spriteIndex / 10.0f, lifespanSeconds);
            vpvrt.misc = new Vector4(gravity, size, gs.gv.render.particleTimer, growth);

            gs.gv.render.spriteArray2[gs.gv.render.particleListPointer2] = vpvrt;
            gs.gv.render.particleListPointer2++;
            if (gs.gv.render.particleListPointer2 >= gs.gv.render.particleListSize)
            {
                gs.gv.render.particleListPointer2 = 0;
            }
        }



        /// <summary>
        /// Per-particle settings; Add reads velocity, gravity, life, size, growth and displayType
        /// from it.
        /// </summary>
        public struct ParticleDef
        {
            public Texture2D sprite;
            public Vector3 velocity;
            public float gravity;
            public float life;
            public float alphaFade;
            public float size;
            public float growth;
            public bool isAttract;
            public Vector3 attractLocation;
            public int displayType;

            
            public ParticleDef(Texture2D pSprite, Vector3 pVelocity, float pGravity, float pLife, float pAlphaFade, float pSize, float pGrowth)
            {
                sprite = pSprite;
                velocity = pVelocity;
                gravity = pGravity;
                alphaFade = pAlphaFade;
                life = pLife; 
                size = pSize; 
                growth = pGrowth; 
                isAttract = false;
                attractLocation = new Vector3();
                // Both constructors set displayType to 1, so Add sends these to the ordinary
                // buffer unless the field is changed afterwards.
                displayType = 1;
            }

            public ParticleDef(Texture2D pSprite, Vector3 pVelocity, float pGravity, float pLife, float pAlphaFade, float pSize, float pGrowth, Vector3 attract)
            {
                sprite = pSprite;
                velocity = pVelocity;
                gravity = pGravity;
                alphaFade = pAlphaFade;
                life = pLife;
                size = pSize;
                growth = pGrowth;
                // Only this constructor sets isAttract and an attractLocation.
                isAttract = true;
                attractLocation = attract;
                displayType = 1;
            }
        }

        public struct ParticleGenerator
        {
            public bool isGen;
            public int genCount;
            public float genSpeed;
            public Vector3 genArea;
            public float genTimer;
            public ParticleGenerator(bool isG, int count, float speed, Vector3 area)
            {
                isGen = isG;
                genCount = count;
                genSpeed = speed;
                genArea = area;
                // The timer starts at the full genSpeed value.
                genTimer = genSpeed;
            }
        }

        public static void Draw()
        {
            // Draws with argument 0 first and then with argument 1.
            gs.gv.render.DrawPointSpriteArray(0);
            gs.gv.render.DrawPointSpriteArray(1);
        }




    }
}
