/*
 * Keeps the game's XNA drawing state in one place and issues its draw calls. This covers the
 * camera and mirrored reflection view, a light pushed into a shared Effect, a world transform
 * built from rotation and scale fields, and prebuilt vertex buffers for a unit cube and two quads.
 * The constructor only stores the game and device manager. Initialize builds the geometry,
 * particle arrays and camera, and loadContent then sets the light, material and render targets;
 * `effect` must already be assigned, because the light setters write its parameters. LoadModel and
 * LoadTerrainModel give each mesh part a clone of `effect` and pick its technique by mesh name.
 * DrawModel and the batched enemy and tower draws then animate meshes by name and sample the two
 * shadow layers that createShadowPlane renders each frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Invasion_Defender
{
    /// <summary>
    /// Fields such as i, j, worldMatrix, worldMatrix2, mod and modTransforms are scratch state that
    /// every draw method overwrites. Draw calls on one instance therefore must not be interleaved
    /// or nested, apart from the nested calls the code itself makes.
    /// </summary>
    class Render
    {
        /// <summary>
        /// A vertex for one point sprite: a position plus a per-vertex size, 16 bytes in all.
        /// DrawPointSprite uploads it through spriteDec.
        /// </summary>
        private struct VertexPointSprite
        {
            Vector3 position;
            float pointSize;
            public VertexPointSprite(Vector3 position, float pointSize)
            {
                this.position = position;
                this.pointSize = pointSize;
            }
            /// <summary>
            /// The offsets follow field order: position takes floats 0-2, so the size starts at
            /// sizeof(float) * 3 = 12 bytes.
            /// </summary>
            public static readonly VertexElement[] VertexElements = new VertexElement[]
            {
                new VertexElement(
                    0,
                    VertexElementFormat.Vector3,
                    VertexElementUsage.Position,
                    0
                ),
                new VertexElement(
                    sizeof(float) *3,
                    VertexElementFormat.Single,
                    VertexElementUsage.PointSize,
                    0
                ),
            };
            /// <summary>
            /// 3 position floats plus 1 size float = 16 bytes, the stride matching VertexElements.
            /// </summary>
            public static int SizeInBytes = (3 + 1) * sizeof(float);
        }

        /// <summary>
        /// A lit, normal-mapped vertex of 14 floats (56 bytes). The fields are declared as
        /// position, uv, normal, tangent, binormal, so the struct's memory layout matches the
        /// offsets in VertexElements.
        /// </summary>
        private struct VertexPosTexNormalTanBitan
        {
            public Vector3 pos;
            public Vector2 tex;
            public Vector3 normal;
            public Vector3 tan;
            public Vector3 bitan;

            /// <summary>
            /// The arguments come in the order position, normal, uv, while the struct stores uv
            /// before normal. The cube and plane set-up code depends on this argument order.
            /// </summary>
            public VertexPosTexNormalTanBitan(Vector3 position, Vector3 normal, Vector2 uv, Vector3 tan, Vector3 bitan)
            {
                pos = position;
                tex = uv;
                this.normal = normal;
                this.tan = tan;
                this.bitan = bitan;
            }

            /// <summary>
            /// Byte offsets come from cumulative float counts. Position at 0 (3 floats), uv at 12
            /// (2 floats), normal at 20, tangent at 32 and binormal at 44 end at 56 bytes, which
            /// equals SizeInBytes.
            /// </summary>
            public static readonly VertexElement[] VertexElements =
            new VertexElement[]
            {
                new VertexElement(
                    0,
                    VertexElementFormat.Vector3,
                    VertexElementUsage.Position,
                    0),
                new VertexElement(
                    sizeof(float) * 3,
                    VertexElementFormat.Vector2,
                    VertexElementUsage.TextureCoordinate,
                    0),
                new VertexElement(
                    sizeof(float) * 5,
                    VertexElementFormat.Vector3,
                    VertexElementUsage.Normal,
                    0),
                new VertexElement(
                    sizeof(float) * 8,
                    VertexElementFormat.Vector3,
                    VertexElementUsage.Tangent,
                    0),
                 new VertexElement(
                    sizeof(float) * 11,
                    VertexElementFormat.Vector3,
                    VertexElementUsage.Binormal,
                    0),
            };

            /// <summary>
            /// Equality is decided only by GetHashCode below; the fields are not compared one by
            /// one.
            /// </summary>
            public static bool operator !=(VertexPosTexNormalTanBitan left, VertexPosTexNormalTanBitan right)
            {
                return left.GetHashCode() != right.GetHashCode();
            }

            public static bool operator ==(VertexPosTexNormalTanBitan left, VertexPosTexNormalTanBitan right)
            {
                return left.GetHashCode() == right.GetHashCode();
            }

            /// <summary>
            /// obj is unboxed with a direct cast, so null throws NullReferenceException and any
            /// other type throws InvalidCastException.
            /// </summary>
            public override bool Equals(object obj)
            {
                return (this == (VertexPosTexNormalTanBitan)obj);
            }

            public Vector3 Position
            {
                get { return pos; }
                set { pos = value; }
            }

            public Vector3 Normal
            {
                get { return normal; }
                set { normal = value; }
            }

            public Vector2 Tex
            {
                get { return tex; }
                set { tex = value; }
            }

            public Vector3 Tan
            {
                get { return tan; }
                set { tan = value; }
            }

            public Vector3 Bitan
            {
                get { return bitan; }
                set { bitan = value; }
            }

            /// <summary>
            /// 3 + 2 + 3 + 3 + 3 = 14 floats = 56 bytes. The cube and plane draws pass it as the
            /// stream stride to SetSource.
            /// </summary>
            public static int SizeInBytes
            {
                get { return (3 + 2 + 3 + 3 + 3) * sizeof(float); }
            }

            /// <summary>
            /// Combines the five field hashes with bitwise OR, and == and != compare only this
            /// value.
            /// </summary>
            public override int GetHashCode()
            {
                return pos.GetHashCode() | tex.GetHashCode() | normal.GetHashCode() | tan.GetHashCode() | bitan.GetHashCode();
            }

            /// <summary>
            /// Prints the position only, as "x,y,z"; texture and lighting vectors are left out.
            /// </summary>
            public override string ToString()
            {
                return string.Format("{0},{1},{2}", this.pos.X, this.pos.Y, this.pos.Z);
            }
        }

        /// <summary>
        /// Source of the ContentManager that LoadModel and LoadTerrainModel load assets through.
        /// </summary>
        Game targetGame;
        /// <summary>
        /// Gives access to the GraphicsDevice, its render states and the preferred back buffer size
        /// used to size the reflection target.
        /// </summary>
        GraphicsDeviceManager graphics;

        /// <summary>
        /// The main shader. It must be assigned before loadContent or any camera or light setter
        /// runs, since those write its parameters. LoadModel and LoadTerrainModel clone it for
        /// every mesh part they load.
        /// </summary>
        public Effect effect;
        /// <summary>
        /// Shader for the particle point lists; setSpriteArrayTextures and DrawPointSpriteArray set
        /// its parameters.
        /// </summary>
        public Effect particleEffect;

        /// <summary>
        /// Rebuilt by positionCamera, pointCamera and setCameraNormal from the three camera vectors
        /// below.
        /// </summary>
        public Matrix viewMatrix;
        /// <summary>
        /// Looks from refCameraPos toward cameraTarget. It is rebuilt only in positionCamera and is
        /// used for reflected terrain draws and as the water's xReflectionView.
        /// </summary>
        public Matrix reflectionViewMatrix;
        /// <summary>
        /// Set by SetUpCameraProjection: a 45 degree field of view, the viewport aspect ratio, a
        /// near plane at 1 and a far plane at the range passed in.
        /// </summary>
        public Matrix projectionMatrix;

        /// <summary>
        /// Writing the camera fields directly does not rebuild viewMatrix. Use positionCamera,
        /// pointCamera or setCameraNormal so the matrices and shader parameters stay in step.
        /// </summary>
        public Vector3 cameraPosition;
        public Vector3 cameraTarget;
        public Vector3 cameraNormal;
        /// <summary>
        /// cameraPosition mirrored through the z = 0 plane by positionCamera; for example, (3, 4,
        /// 15) becomes (3, 4, -15).
        /// </summary>
        public Vector3 refCameraPos;

        //Lightsss
         public struct Light
        {
            /// <summary>
            /// Colours are stored as Vector4 RGBA values in 0..1, converted from Color by the
            /// setters.
            /// </summary>
            public Vector4 globalAmbient;
            public Vector3 dir;
            public Vector3 pos;
            public Vector4 ambient;
            public Vector4 diffuse;
            public Vector4 specular;
            /// <summary>
            /// The cone angles are in radians; loadContent converts 20 and 30 degrees with
            /// MathHelper.ToRadians.
            /// </summary>
            public float spotInnerCone;
            public float spotOuterCone;
            public float radius;
        }

        /// <summary>
        /// A value-type field, so each setter changes it in place and then re-sends ambient and
        /// direction to the effect through setLightStruct.
        /// </summary>
        public Light light;

        //Rendering stuffs
        public Texture2D diffuseTexture;
        /// <summary>
        /// Set together with the effect's "envMap" parameter by setMap.
        /// </summary>
        public Texture2D normalTexture;
        public Texture2D modelDiffuseTexture;
        /// <summary>
        /// Mirrors the value last sent as xTint by setTextureTint. DrawModel re-sends it to every
        /// mesh effect it draws.
        /// </summary>
        public Color tintColor;
        /// <summary>
        /// matShine and matSpec are only stored by setMaterialShine; no effect parameter is written
        /// from them here.
        /// </summary>
        public float matShine;
        public float matSpec;

        /// <summary>
        /// Rotations are in radians and are applied after scaling, in Z, then Y, then X order (see
        /// getWorldMatrix). resetRotateScale returns them to 0 and the scales to 1.
        /// </summary>
        public float rotationX;
        public float rotationY;
        public float rotationZ;
        /// <summary>
        /// The batched enemy, tower and terrain draws call setScale and leave it set. Any later
        /// draw that relies on these values must set or reset them first.
        /// </summary>
        public float scaleX;
        public float scaleY;
        public float scaleZ;

        //Shadows
        public Plane shadowPlane;
        public bool shadowsEnabled = false;
        public float pistonOffset = 0.0f;

        //Render Targets

        public RenderTarget2D reflectionRenderTarget;
        /// <summary>
        /// Both shadow targets are 1024x512 with no depth buffer. createShadowPlane maps world x in
        /// [-5.5, 34.5) onto the 1024 columns (x 25.6) and world y in [-5.5, 34.5) onto the 512
        /// rows (x 12.8).
        /// </summary>
        public RenderTarget2D shadowRenderTarget;
        public RenderTarget2D shadowRenderTargetLayerTwo;
        /// <summary>
        /// Sampled by meshes using the "Water" technique as xReflectionMap; it is assigned from
        /// outside this class.
        /// </summary>
        public Texture2D reflectionMap;
        /// <summary>
        /// The texture resolved from shadowRenderTarget after createShadowPlane draws dark ellipses
        /// under enemies and towers.
        /// </summary>
        public Texture2D shadowMap;
        /// <summary>
        /// The texture resolved from shadowRenderTargetLayerTwo, holding the coloured glow spots
        /// from Projectile.lightGlows.
        /// </summary>
        public Texture2D shadowMap2;
        public Texture2D waterBumpMap;
        /// <summary>
        /// LoadTerrainModel binds this texture to waterfall meshes when they are loaded, so it must
        /// be set before that call; changing it later does not reach those meshes.
        /// </summary>
        public Texture2D waterFallDiff1;

        //Particle stuffs

        public Particles.ParticleDef sprayDef;
        /// <summary>
        /// Second operand of the cross product that forms the reflection camera's up vector in
        /// positionCamera. It must be set to a vector not parallel to refCameraPos - cameraTarget
        /// before positionCamera runs; a zero or parallel vector gives a zero up vector.
        /// </summary>
        public Vector3 hNormal;

        //Rendering Methods - Points

        #region points

        private VertexDeclaration vertexPosColDecl;

        #endregion

        //Rendering Methods - Cubes

        #region cube

        private VertexDeclaration cubeVertexDec;
        /// <summary>
        /// Holds the 36 cube vertices on the GPU; it is filled once by SetUpCubeVertices and never
        /// rewritten.
        /// </summary>
        private VertexBuffer cubeVertexBuffer;
        /// <summary>
        /// The CPU copy of the cube vertices; the GPU buffer is WriteOnly.
        /// </summary>
        VertexPosTexNormalTanBitan[] cubeVertices;
        /// <summary>
        /// Scratch world transform, overwritten by every draw method before it is sent to an
        /// effect.
        /// </summary>
        private Matrix worldMatrix;
        /// <summary>
        /// Second scratch world transform; DrawModel and the batched draws use it for meshes that
        /// turn with the whole model.
        /// </summary>
        private Matrix worldMatrix2;
        
        #endregion

        //Rendering Methods - Planes

        #region plane

        private VertexDeclaration planeVertexDec;
        private VertexBuffer planeVertexBuffer;
        /// <summary>
        /// The six vertices of one 1x1 quad: two triangles sharing a diagonal.
        /// </summary>
        private VertexPosTexNormalTanBitan[] planeVertices;

        /// <summary>
        /// The X4 quad is 2x2 units, four times the area of the plain quad, and sits at the same z
        /// = 0.5.
        /// </summary>
        private VertexDeclaration planeX4VertexDec;
        private VertexBuffer planeX4VertexBuffer;
        private VertexPosTexNormalTanBitan[] planeX4Vertices;

        #endregion

        //Rendering Methods - Sprite Points

        #region spritePoints
        private VertexDeclaration spriteDec;

        

        /// <summary>
        /// Both pointers and the timer are set back to 0 by setUpPointListSpriteArray.
        /// DrawPointSpriteArray always submits the full arrays, whatever the pointers hold.
        /// </summary>
        public int particleListPointer = 0;
        public int particleListPointer2 = 0;
        /// <summary>
        /// Length of both sprite arrays; Initialize sets it to 800.
        /// </summary>
        public int particleListSize;
        /// <summary>
        /// Particle vertex of 12 floats (48 bytes). Velocity goes to the shader under the Normal
        /// usage, misc under Color usage index 1 and time under Color usage index 0.
        /// </summary>
        public struct VertexPosVelRandTime
        {
            public Vector3 pos;
            public Vector3 vel;
            public Vector4 misc;
            public Vector2 time;
            public VertexPosVelRandTime(Vector3 p, Vector3 v, Vector4 c, Vector2 t)
            {
                pos = p;
                vel = v;
                misc = c;
                time = t;
            }
            /// <summary>
            /// 3 + 3 + 4 + 2 = 12 floats = 48 bytes.
            /// </summary>
            public static int SizeInBytes { get { return (3 + 3 + 4 + 2) * sizeof(float); } }
            /// <summary>
            /// Offsets 0, 12, 24 and 40 bytes follow the field order pos, vel, misc, time.
            /// </summary>
            public static readonly VertexElement[] VertexElements =
            new VertexElement[] {
                new VertexElement(
                    0,
                    VertexElementFormat.Vector3,
                    VertexElementUsage.Position,
                    0),
                new VertexElement(
                    sizeof(float) * (3),
                    VertexElementFormat.Vector3,
                    VertexElementUsage.Normal,
                    0),
                new VertexElement(
                    sizeof(float) * (6),
                    VertexElementFormat.Vector4,
                    VertexElementUsage.Color,
                    1),
                 new VertexElement(
                    sizeof(float) * (10),
                    VertexElementFormat.Vector2,
                    VertexElementUsage.Color,
                    0),
           };
        }

        /// <summary>
        /// Drawn with alpha blending by DrawPointSpriteArray when its index is not 0.
        /// </summary>
        public VertexPosVelRandTime[] spriteArray;
        /// <summary>
        /// Drawn with additive blending by DrawPointSpriteArray when its index is 0.
        /// </summary>
        public VertexPosVelRandTime[] spriteArray2;
        public VertexDeclaration spriteListDec;
        /// <summary>
        /// Sent to particleEffect as "timer" on every DrawPointSpriteArray call; it is reset only
        /// by setUpPointListSpriteArray.
        /// </summary>
        public float particleTimer = 0;

        #endregion

        //Rendering terrain methods

        #region terrain

        private int terrainWidth;
        /// <summary>
        /// Grid size in vertices, which is half the heightmap's pixel size in each direction (see
        /// LoadHeightData).
        /// </summary>
        private int terrainLength;
        /// <summary>
        /// Indexed [x, y] across the terrain grid. After LoadHeightData each value lies between 0
        /// and the height multiplier.
        /// </summary>
        private float[,] heightData;

        /// <summary>
        /// Terrain vertex of 12 floats (48 bytes). TexWeights holds four blend weights that sum to
        /// 1 and is passed as texture coordinate index 1.
        /// </summary>
        public struct VertexMultitextured
        {
            public Vector3 Position;
            public Vector2 TextureCoordinate;
            public Vector4 TexWeights;
            public Vector3 Normal;

            /// <summary>
            /// 3 + 2 + 4 + 3 = 12 floats = 48 bytes.
            /// </summary>
            public static int SizeInBytes = (3 + 2 + 4 + 3) * sizeof(float);
            /// <summary>
            /// Offsets 0, 12, 20 and 36 bytes follow the field order Position, TextureCoordinate,
            /// TexWeights, Normal.
            /// </summary>
            public static VertexElement[] VertexElements = new VertexElement[]
             {
                new VertexElement(
                    0,
                    VertexElementFormat.Vector3,
                    VertexElementUsage.Position,
                    0
                ),
                 new VertexElement(
                    sizeof(float) * 3,
                    VertexElementFormat.Vector2,
                    VertexElementUsage.TextureCoordinate,
                    0
                ),
                 new VertexElement(
                    sizeof(float) * 5,
                    VertexElementFormat.Vector4,
                    VertexElementUsage.TextureCoordinate,
                    1
                ),
                 new VertexElement(
                    sizeof(float) * 9,
                    VertexElementFormat.Vector3,
                    VertexElementUsage.Normal,
                    0
                ),
            };
        }

        /// <summary>
        /// The terrain buffers are built by CopyToTerrainBuffers and use 32-bit indices.
        /// </summary>
        private VertexBuffer terrainVertexBuffer;
        private IndexBuffer terrainIndexBuffer;
        private VertexDeclaration terrainVertexDeclaration;

        #endregion Rendering Methods

        /// <summary>
        /// Absolute bone transforms for the model being drawn. It is reallocated and refilled
        /// whenever a bone Transform changes, so it always matches the current bones.
        /// </summary>
        Matrix[] modTransforms;
        /// <summary>
        /// Shared random source for the spray particle offsets, velocity and life in
        /// DrawTerrainModel.
        /// </summary>
        public System.Random rnd = new System.Random();

        /// <summary>
        /// Scale followed by Z rotation, cached once per batched draw. It is combined later with a
        /// per-instance Y rotation and matRX.
        /// </summary>
        private Matrix scaleMatRZ;
        /// <summary>
        /// X rotation plus 90 degrees. With no extra X rotation this maps a model's +Y axis onto
        /// world +Z, the axis the terrain uses for height.
        /// </summary>
        private Matrix matRX;
        /// <summary>
        /// Towers with isRepairing set, refilled on every DrawTowersStateBatched call for the
        /// spanner pass.
        /// </summary>
        private List<Tower> repairingTowers;
        private Model mod;
        /// <summary>
        /// The four neighbours of the wall being processed; whatTowerIsHere returns null for an
        /// empty cell.
        /// </summary>
        private Tower tNorth;
        private Tower tSouth;
        private Tower tEast;
        private Tower tWest;
        private Tower tower;

        /// <summary>
        /// Class-level loop counters shared by several methods. sortTowerListsNow resets both, so
        /// it must not run while a caller's loop is using them; DrawTowersStateBatched calls it
        /// before its own loop starts.
        /// </summary>
        private int i;
        private int j;

        #region Initialization Code

        /// <summary>
        /// Stores references only; no graphics resources exist until Initialize and loadContent
        /// run.
        /// </summary>
        public Render(Game g, GraphicsDeviceManager gdm)
        {
            targetGame = g;
            graphics = gdm;
        }

        /// <summary>
        /// Builds the GPU geometry first, since each SetUp method needs the graphics device. It
        /// then places the camera at (0, 0, 15) looking at the origin with +Y up, and sets a
        /// 300-unit far plane.
        /// </summary>
        public void Initialize()
        {


            SetUpCubeVertices();
            SetUpPlaneVertices();
            SetUpPlaneX4Vertices();
            SetUpSpriteVertices();

            // Gives 800 slots each to spriteArray and spriteArray2, all zero-initialised.
            setUpPointListSpriteArray(800);

            cameraPosition = new Vector3(0.0f, 0.0f, 15.0f);
            cameraTarget = new Vector3(0.0f, 0.0f, 0.0f);
            cameraNormal = Vector3.Up;
            viewMatrix = Matrix.CreateLookAt(cameraPosition, cameraTarget, cameraNormal);

            SetUpCameraProjection(300.0f);

            resetRotateScale();
        }

        /// <summary>
        /// Must run after `effect` has been assigned: every light setter ends in setLightStruct,
        /// which writes effect parameters.
        /// </summary>
        public void loadContent()
        {
            //Initial Light set up
            light = new Light();
            // A direction of (0, 0, -1) points down the Z axis; setLightStruct normalizes it
            // before sending.
            setLightDirection(new Vector3(0.0f, 0.0f, -1.0f));
            setLightPosition(new Vector3(10.0f, 7.0f, 5.0f));
            setLightGlobalAmbient(new Color(new Vector4(0.0f, 0.0f, 0.0f, 1.0f)));
            setLightAmbient(new Color(new Vector4(0.2f, 0.2f, 0.2f, 1.0f)));
            setLightDiffuse(new Color(new Vector4(0.5f, 0.5f, 0.5f, 1.0f)));
            setLightSpecular(new Color(new Vector4(0.5f, 0.5f, 0.5f, 1.0f)));
            // Inner cone of 20 degrees, outer cone of 30 degrees, radius 10, all stored in the
            // light struct.
            setLightCone(MathHelper.ToRadians(20.0f), MathHelper.ToRadians(30.0f), 10.0f);

            //Initial Material Set up
            setMaterialShine(0.5f, 32);

            //Initial Effect Setup
            effect.Parameters["xEnableShadow"].SetValue(false);

            //Initial Render Target Set up
            vertexPosColDecl = VertexPositionColor.VertexDeclaration;
            // A quarter of the preferred back buffer size in each direction (for example, 1280x720
            // gives 320x180), using the display format and a 24-bit depth buffer.
            reflectionRenderTarget = new RenderTarget2D(graphics.GraphicsDevice, graphics.PreferredBackBufferWidth / 4, graphics.PreferredBackBufferHeight / 4, false, graphics.GraphicsDevice.DisplayMode.Format, DepthFormat.Depth24);
            // The colour format has an alpha channel; createShadowPlane clears these targets to
            // transparent black before drawing.
            shadowRenderTarget = new RenderTarget2D(graphics.GraphicsDevice, 1024, 512, false, SurfaceFormat.Color, DepthFormat.None);
            shadowRenderTargetLayerTwo = new RenderTarget2D(graphics.GraphicsDevice, 1024, 512, false, SurfaceFormat.Color, DepthFormat.None);
        }

        /// <summary>
        /// Besides the projection, this turns on alpha blending as a side effect, and later draws
        /// inherit it.
        /// </summary>
        private void SetUpCameraProjection(float range)
        {
            projectionMatrix = Matrix.CreatePerspectiveFieldOfView((float)Math.PI / 4.0f, graphics.GraphicsDevice.Viewport.AspectRatio, 1.0f, range);
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
        }

        #endregion

        #region Position/Direction stuffs

        /// <summary>
        /// Rebuilds both the normal and the mirrored view. It uses the current cameraTarget and
        /// cameraNormal, so when the target changes too, call pointCamera first: pointCamera does
        /// not refresh reflectionViewMatrix, xEyeVec or refCameraPos.
        /// </summary>
        public void positionCamera(float x, float y, float z)
        {
            cameraPosition = new Vector3(x, y, z);
            // Negating z mirrors the camera through the z = 0 plane; for example, (0, 5, 15)
            // becomes (0, 5, -15).
            refCameraPos = (cameraPosition * new Vector3(1, 1, -1)) + new Vector3(0, 0, 0);

            viewMatrix = Matrix.CreateLookAt(cameraPosition, cameraTarget, cameraNormal);
            // The cross product is perpendicular both to the mirrored viewing direction and to
            // hNormal, and CreateLookAt uses it as the up vector.
            Vector3 refUp = Vector3.Cross(refCameraPos - cameraTarget, hNormal);

            reflectionViewMatrix = Matrix.CreateLookAt(refCameraPos, cameraTarget, refUp);

            effect.Parameters["xCameraPos"].SetValue(cameraPosition);
            // xEyeVec is left unnormalized; its length is the camera-to-target distance.
            effect.Parameters["xEyeVec"].SetValue(cameraPosition - cameraTarget);
        }

        /// <summary>
        /// Only the normal view is rebuilt; the reflection view keeps its up vector from hNormal.
        /// </summary>
        public void setCameraNormal(Vector3 cNorm)
        {
            cameraNormal = cNorm;
            viewMatrix = Matrix.CreateLookAt(cameraPosition, cameraTarget, cameraNormal);
        }

        public void pointCamera(float x, float y, float z)
        {
            cameraTarget = new Vector3(x, y, z);
            viewMatrix = Matrix.CreateLookAt(cameraPosition, cameraTarget, cameraNormal);
        }

        #endregion

        #region Light stuffs

        /// <summary>
        /// Sends the light as two values: xAmbient is the mean of the ambient RGB (0.2 grey gives
        /// 0.2, white gives 1.0), and xLightDirection is dir normalized, so a zero direction gives
        /// NaN components. Model draws set their own xLightDirection on each cloned mesh effect
        /// straight from light.dir.
        /// </summary>
        private void setLightStruct()
        {
            effect.Parameters["xAmbient"].SetValue((light.ambient.X + light.ambient.Y + light.ambient.Z) / 3);

            effect.Parameters["xLightDirection"].SetValue(Vector3.Normalize(light.dir));
        }

        public void setLightDirection(Vector3 ldir)
        {
            light.dir = ldir;
            setLightStruct();
        }

        /// <summary>
        /// Toggles the shader's glow-light term, whose positions and colours come from
        /// setGlowLightPositions.
        /// </summary>
        public void enableGlowLighting(bool e)
        {
            effect.Parameters["xEnableGlowLighting"].SetValue(e);
        }

        /// <summary>
        /// Stores the position; setLightStruct then re-sends only the ambient and direction values.
        /// </summary>
        public void setLightPosition(Vector3 pos)
        {
            light.pos = pos;
            setLightStruct();
        }

        public void setLightAmbient(Color col)
        {
            light.ambient = col.ToVector4();
            setLightStruct();
        }

        public void setLightDiffuse(Color col)
        {
            light.diffuse = col.ToVector4();
            setLightStruct();
        }

        public void setLightSpecular(Color col)
        {
            light.specular = col.ToVector4();
            setLightStruct();
        }

        public void setLightCone(float innerAngle, float outerAngle, float radius)
        {
            light.spotInnerCone = innerAngle;
            light.spotOuterCone = outerAngle;
            light.radius = radius;
            setLightStruct();
        }

        public void setLightGlobalAmbient(Color col)
        {
            light.globalAmbient = col.ToVector4();
            setLightStruct();
        }

        /// <summary>
        /// p and c are sent as parallel arrays of positions and colours; DrawTerrainModel passes
        /// Projectile.lightGlows and lightCols to mesh effects the same way.
        /// </summary>
        public void setGlowLightPositions(Vector3[] p, Vector3[] c)
        {
            effect.Parameters["xLightPos"].SetValue(p);
            effect.Parameters["xLightCol"].SetValue(c);
        }
        #endregion 

        #region Material Stuffs

        /// <summary>
        /// Stores the values only; no shader parameter is changed here.
        /// </summary>
        public void setMaterialShine(float shininess, float specular)
        {
            matShine = shininess;
            matSpec = specular;
        }

        #endregion

        #region Model Effect Calc stuffs

        public void resetRotateScale()
        {
            rotationX = rotationY = rotationZ = 0.0f;
            scaleX = scaleY = scaleZ = 1.0f;
        }

        public void setRotation(float rx, float ry, float rz)
        {
            rotationX = rx;
            rotationY = ry;
            rotationZ = rz;
        }
        /// <summary>
        /// Adds to the current angles without wrapping, so repeated calls can grow them past 2 pi.
        /// </summary>
        public void addRotation(float rx, float ry, float rz)
        {
            rotationX += rx;
            rotationY += ry;
            rotationZ += rz;
        }

        public void setScale(float sx, float sy, float sz)
        {
            scaleX = sx;
            scaleY = sy;
            scaleZ = sz;
        }



        /// <summary>
        /// XNA uses row vectors, so the product applies scale, then Z, Y and X rotations, then
        /// translation. For example, scale 2 with rotationZ of 90 degrees at (1, 0, 0) takes local
        /// (0.5, 0, 0) to (1, 0, 0), then (0, 1, 0), then (1, 1, 0).
        /// </summary>
        public Matrix getWorldMatrix(float x, float y, float z)
        {
            return Matrix.CreateScale(new Vector3(scaleX, scaleY, scaleZ)) * Matrix.CreateRotationZ(rotationZ) * Matrix.CreateRotationY(rotationY) * Matrix.CreateRotationX(rotationX) * Matrix.CreateTranslation(new Vector3(x, y, z));
        }

        /// <summary>
        /// Selects a technique by name on the main effect only; cloned model effects keep the
        /// technique chosen at load time.
        /// </summary>
        public void setEffect(String fx)
        {
            effect.CurrentTechnique = effect.Techniques[fx];
        }

        public void setColoredEffect()
        {
            effect.CurrentTechnique = effect.Techniques["Colored"];
        }

        public void setTexturedEffect()
        {
            effect.CurrentTechnique = effect.Techniques["Textured_2_0"];
        }

        public void setTexturedAlphaEffect()
        {
            effect.CurrentTechnique = effect.Techniques["Textured_Alpha"];
        }

        /// <summary>
        /// Updates the shader parameter and keeps diffuseTexture in step with it.
        /// </summary>
        public void setTexture(Texture2D tex1)
        {
            effect.Parameters["xTexture"].SetValue(tex1);
            diffuseTexture = tex1;
        }

        public void setMap(Texture2D tex1)
        {
            effect.Parameters["envMap"].SetValue(tex1);
            normalTexture = tex1;
        }

        /// <summary>
        /// Stores the texture only; no shader parameter is set.
        /// </summary>
        public void setModelTextures(Texture2D tex1)
        {
            modelDiffuseTexture = tex1;
        }

        /// <summary>
        /// Sent as an RGBA Vector4 in 0..1; for example, Color.Red becomes (1, 0, 0, 1).
        /// </summary>
        public void setTextureTint(Color c)
        {
            effect.Parameters["xTint"].SetValue(c.ToVector4());
            tintColor = c;
        }

        public void setPointAlpha(float a)
        {
            effect.Parameters["xAlpha"].SetValue(a);
        }

        #endregion

        #region Rendering Methods - Sprites

        /// <summary>
        /// Creates the declaration DrawPointSprite assigns to the device before drawing.
        /// </summary>
        private void SetUpSpriteVertices()
        {
            spriteDec = new VertexDeclaration(VertexPointSprite.VertexElements);
        }

        /// <summary>
        /// Calling this again replaces both arrays with fresh zeroed ones, which discards every
        /// particle, and resets the pointers and timer.
        /// </summary>
        private void setUpPointListSpriteArray(int number)
        {
            spriteListDec = new VertexDeclaration(VertexPosVelRandTime.VertexElements);
            particleListSize = number;
            particleListPointer = 0;
            particleListPointer2 = 0;
            particleTimer = 0.0f;
            spriteArray = new VertexPosVelRandTime[particleListSize];
            spriteArray2 = new VertexPosVelRandTime[particleListSize];
        }

        /// <summary>
        /// The nine textures go in argument order to spriteTex0 through spriteTex8 on
        /// particleEffect.
        /// </summary>
        public void setSpriteArrayTextures(Texture2D t1, Texture2D t2, Texture2D t3, Texture2D t4, Texture2D t5, Texture2D t6, Texture2D t7, Texture2D t8, Texture2D t9)
        {
            particleEffect.Parameters["spriteTex0"].SetValue(t1);
            particleEffect.Parameters["spriteTex1"].SetValue(t2);
            particleEffect.Parameters["spriteTex2"].SetValue(t3);
            particleEffect.Parameters["spriteTex3"].SetValue(t4);
            particleEffect.Parameters["spriteTex4"].SetValue(t5);
            particleEffect.Parameters["spriteTex5"].SetValue(t6);
            particleEffect.Parameters["spriteTex6"].SetValue(t7);
            particleEffect.Parameters["spriteTex7"].SetValue(t8);
            particleEffect.Parameters["spriteTex8"].SetValue(t9);
        }

        #endregion

        #region Rendering Methods - Cubes

        /// <summary>
        /// Builds a unit cube centred on the origin, with corners at +/-0.5. p0-p3 lie on the z =
        /// +0.5 face and p4-p7 on z = -0.5. Each face is two triangles (a, b, c) and (c, d, a) with
        /// UVs u0..u3 at the corners, and all six of a face's vertices share one normal, tangent
        /// and binormal.
        /// </summary>
        private void SetUpCubeVertices()
        {
            float f = 0.5f;
            Vector3 p0 = new Vector3(-f, f, f);
            Vector3 p1 = new Vector3(f, f, f);
            Vector3 p2 = new Vector3(f, -f, f);
            Vector3 p3 = new Vector3(-f, -f, f);
            Vector3 p4 = new Vector3(-f, f, -f);
            Vector3 p5 = new Vector3(f, f, -f);
            Vector3 p6 = new Vector3(f, -f, -f);
            Vector3 p7 = new Vector3(-f, -f, -f);

            Vector2 u0 = new Vector2(0.0f, 0.0f);
            Vector2 u1 = new Vector2(1.0f, 0.0f);
            Vector2 u2 = new Vector2(1.0f, 1.0f);
            Vector2 u3 = new Vector2(0.0f, 1.0f);

            // 6 faces x 2 triangles x 3 vertices = 36; DrawCube draws 12 triangles from it.
            cubeVertices = new VertexPosTexNormalTanBitan[36];
            cubeVertices[0] = new VertexPosTexNormalTanBitan(p0, Vector3.Forward, u0, Vector3.Up, Vector3.Right);
            cubeVertices[1] = new VertexPosTexNormalTanBitan(p1, Vector3.Forward, u1, Vector3.Up, Vector3.Right);
            cubeVertices[2] = new VertexPosTexNormalTanBitan(p2, Vector3.Forward, u2, Vector3.Up, Vector3.Right);
            cubeVertices[3] = new VertexPosTexNormalTanBitan(p2, Vector3.Forward, u2, Vector3.Up, Vector3.Right);
            cubeVertices[4] = new VertexPosTexNormalTanBitan(p3, Vector3.Forward, u3, Vector3.Up, Vector3.Right);
            cubeVertices[5] = new VertexPosTexNormalTanBitan(p0, Vector3.Forward, u0, Vector3.Up, Vector3.Right);
            cubeVertices[6] = new VertexPosTexNormalTanBitan(p5, Vector3.Backward, u0, Vector3.Down, Vector3.Right);
            cubeVertices[7] = new VertexPosTexNormalTanBitan(p4, Vector3.Backward, u1, Vector3.Down, Vector3.Right);
            cubeVertices[8] = new VertexPosTexNormalTanBitan(p7, Vector3.Backward, u2, Vector3.Down, Vector3.Right);
            cubeVertices[9] = new VertexPosTexNormalTanBitan(p7, Vector3.Backward, u2, Vector3.Down, Vector3.Right);
            cubeVertices[10] = new VertexPosTexNormalTanBitan(p6, Vector3.Backward, u3, Vector3.Down, Vector3.Right);
            cubeVertices[11] = new VertexPosTexNormalTanBitan(p5, Vector3.Backward, u0, Vector3.Down, Vector3.Right);
            cubeVertices[12] = new VertexPosTexNormalTanBitan(p4, Vector3.Up, u0, Vector3.Backward, Vector3.Right);
            cubeVertices[13] = new VertexPosTexNormalTanBitan(p5, Vector3.Up, u1, Vector3.Backward, Vector3.Right);
            cubeVertices[14] = new VertexPosTexNormalTanBitan(p1, Vector3.Up, u2, Vector3.Backward, Vector3.Right);
            cubeVertices[15] = new VertexPosTexNormalTanBitan(p1, Vector3.Up, u2, Vector3.Backward, Vector3.Right);
            cubeVertices[16] = new VertexPosTexNormalTanBitan(p0, Vector3.Up, u3, Vector3.Backward, Vector3.Right);
            cubeVertices[17] = new VertexPosTexNormalTanBitan(p4, Vector3.Up, u0, Vector3.Backward, Vector3.Right);
            cubeVertices[18] = new VertexPosTexNormalTanBitan(p3, Vector3.Down, u0, Vector3.Forward, Vector3.Right);
            cubeVertices[19] = new VertexPosTexNormalTanBitan(p2, Vector3.Down, u1, Vector3.Forward, Vector3.Right);
            cubeVertices[20] = new VertexPosTexNormalTanBitan(p6, Vector3.Down, u2, Vector3.Forward, Vector3.Right);
            cubeVertices[21] = new VertexPosTexNormalTanBitan(p6, Vector3.Down, u2, Vector3.Forward, Vector3.Right);
            cubeVertices[22] = new VertexPosTexNormalTanBitan(p7, Vector3.Down, u3, Vector3.Forward, Vector3.Right);
            cubeVertices[23] = new VertexPosTexNormalTanBitan(p3, Vector3.Down, u0, Vector3.Forward, Vector3.Right);
            cubeVertices[24] = new VertexPosTexNormalTanBitan(p1, Vector3.Right, u0, Vector3.Up, Vector3.Backward);
            cubeVertices[25] = new VertexPosTexNormalTanBitan(p5, Vector3.Right, u1, Vector3.Up, Vector3.Backward);
            cubeVertices[26] = new VertexPosTexNormalTanBitan(p6, Vector3.Right, u2, Vector3.Up, Vector3.Backward);
            cubeVertices[27] = new VertexPosTexNormalTanBitan(p6, Vector3.Right, u2, Vector3.Up, Vector3.Backward);
            cubeVertices[28] = new VertexPosTexNormalTanBitan(p2, Vector3.Right, u3, Vector3.Up, Vector3.Backward);
            cubeVertices[29] = new VertexPosTexNormalTanBitan(p1, Vector3.Right, u0, Vector3.Up, Vector3.Backward);
            cubeVertices[30] = new VertexPosTexNormalTanBitan(p4, Vector3.Left, u0, Vector3.Up, Vector3.Forward);
            cubeVertices[31] = new VertexPosTexNormalTanBitan(p0, Vector3.Left, u1, Vector3.Up, Vector3.Forward);
            cubeVertices[32] = new VertexPosTexNormalTanBitan(p3, Vector3.Left, u2, Vector3.Up, Vector3.Forward);
            cubeVertices[33] = new VertexPosTexNormalTanBitan(p3, Vector3.Left, u2, Vector3.Up, Vector3.Forward);
            cubeVertices[34] = new VertexPosTexNormalTanBitan(p7, Vector3.Left, u3, Vector3.Up, Vector3.Forward);
            cubeVertices[35] = new VertexPosTexNormalTanBitan(p4, Vector3.Left, u0, Vector3.Up, Vector3.Forward);

            cubeVertexDec = new VertexDeclaration(VertexPosTexNormalTanBitan.VertexElements);
            // A WriteOnly buffer cannot be read back, so cubeVertices stays the CPU copy.
            cubeVertexBuffer = new VertexBuffer(graphics.GraphicsDevice, cubeVertexDec, cubeVertices.Length, BufferUsage.WriteOnly);
            cubeVertexBuffer.SetData(cubeVertices);
        }

        /// <summary>
        /// The z = +0.5 face of the cube on its own: a 1x1 quad built from the same corner and UV
        /// pattern.
        /// </summary>
        private void SetUpPlaneVertices()
        {
            float f = 0.5f;
            Vector3 p0 = new Vector3(-f, f, f);
            Vector3 p1 = new Vector3(f, f, f);
            Vector3 p2 = new Vector3(f, -f, f);
            Vector3 p3 = new Vector3(-f, -f, f);

            Vector2 u0 = new Vector2(0.0f, 0.0f);
            Vector2 u1 = new Vector2(1.0f, 0.0f);
            Vector2 u2 = new Vector2(1.0f, 1.0f);
            Vector2 u3 = new Vector2(0.0f, 1.0f);

            planeVertices = new VertexPosTexNormalTanBitan[6];
            planeVertices[0] = new VertexPosTexNormalTanBitan(p0, Vector3.Forward, u0, Vector3.Up, Vector3.Right);
            planeVertices[1] = new VertexPosTexNormalTanBitan(p1, Vector3.Forward, u1, Vector3.Up, Vector3.Right);
            planeVertices[2] = new VertexPosTexNormalTanBitan(p2, Vector3.Forward, u2, Vector3.Up, Vector3.Right);
            planeVertices[3] = new VertexPosTexNormalTanBitan(p2, Vector3.Forward, u2, Vector3.Up, Vector3.Right);
            planeVertices[4] = new VertexPosTexNormalTanBitan(p3, Vector3.Forward, u3, Vector3.Up, Vector3.Right);
            planeVertices[5] = new VertexPosTexNormalTanBitan(p0, Vector3.Forward, u0, Vector3.Up, Vector3.Right);

            planeVertexDec = new VertexDeclaration(VertexPosTexNormalTanBitan.VertexElements);
            planeVertexBuffer = new VertexBuffer(graphics.GraphicsDevice, planeVertexDec, planeVertices.Length, BufferUsage.WriteOnly);
            planeVertexBuffer.SetData(planeVertices);
        }

        /// <summary>
        /// Same layout as SetUpPlaneVertices, but with corners at +/-1, so the quad is 2x2 at z =
        /// 0.5.
        /// </summary>
        private void SetUpPlaneX4Vertices()
        {
            float f = 1;
            Vector3 p0 = new Vector3(-f, f, 0.5f);
            Vector3 p1 = new Vector3(f, f, 0.5f);
            Vector3 p2 = new Vector3(f, -f, 0.5f);
            Vector3 p3 = new Vector3(-f, -f, 0.5f);

            Vector2 u0 = new Vector2(0.0f, 0.0f);
            Vector2 u1 = new Vector2(1.0f, 0.0f);
            Vector2 u2 = new Vector2(1.0f, 1.0f);
            Vector2 u3 = new Vector2(0.0f, 1.0f);

            planeX4Vertices = new VertexPosTexNormalTanBitan[6];
            planeX4Vertices[0] = new VertexPosTexNormalTanBitan(p0, Vector3.Forward, u0, Vector3.Up, Vector3.Right);
            planeX4Vertices[1] = new VertexPosTexNormalTanBitan(p1, Vector3.Forward, u1, Vector3.Up, Vector3.Right);
            planeX4Vertices[2] = new VertexPosTexNormalTanBitan(p2, Vector3.Forward, u2, Vector3.Up, Vector3.Right);
            planeX4Vertices[3] = new VertexPosTexNormalTanBitan(p2, Vector3.Forward, u2, Vector3.Up, Vector3.Right);
            planeX4Vertices[4] = new VertexPosTexNormalTanBitan(p3, Vector3.Forward, u3, Vector3.Up, Vector3.Right);
            planeX4Vertices[5] = new VertexPosTexNormalTanBitan(p0, Vector3.Forward, u0, Vector3.Up, Vector3.Right);

            planeX4VertexDec = new VertexDeclaration(VertexPosTexNormalTanBitan.VertexElements);
            planeX4VertexBuffer = new VertexBuffer(graphics.GraphicsDevice, planeX4VertexDec, planeX4Vertices.Length, BufferUsage.WriteOnly);
            planeX4VertexBuffer.SetData(planeX4Vertices);
        }

        #endregion

        #region Rendering Methods - Terrain

        /// <summary>
        /// The order is required. LoadHeightData sets terrainWidth, terrainLength and heightData,
        /// which the vertex and index builders read. Normals need both vertices and indices, and
        /// only the finished arrays are copied to the GPU.
        /// </summary>
        public void LoadTerrainVertices(Texture2D heightMap, float heightMultiplier)
        {
            LoadHeightData(heightMap, heightMultiplier);
            VertexMultitextured[] vertices = SetUpTerrainVertices();
            int[] indices = SetUpTerrainIndices();

            vertices = CalculateNormals(vertices, indices);

            CopyToTerrainBuffers(vertices, indices);
            terrainVertexDeclaration = new VertexDeclaration(VertexMultitextured.VertexElements);
        }

        /// <summary>
        /// The index buffer uses 32-bit ints, so grids above 65535 vertices (for example 512x512)
        /// can still be indexed.
        /// </summary>
        private void CopyToTerrainBuffers(VertexMultitextured[] vertices, int[] indices)
        {
            terrainVertexBuffer = new VertexBuffer(graphics.GraphicsDevice, new VertexDeclaration(VertexMultitextured.VertexElements), vertices.Length, BufferUsage.WriteOnly);
            terrainVertexBuffer.SetData(vertices);

            terrainIndexBuffer = new IndexBuffer(graphics.GraphicsDevice, typeof(int), indices.Length, BufferUsage.WriteOnly);
            terrainIndexBuffer.SetData(indices);
        }

        /// <summary>
        /// Reads the heightmap's red channel from every second pixel in x and y, halving the
        /// resolution: a 256x256 map gives a 128x128 grid. It then rescales every sample so the
        /// lowest becomes 0 and the highest becomes hm.
        /// </summary>
        public void LoadHeightData(Texture2D heightMap, float hm)
        {
            float minimumHeight = Single.MaxValue;
            float maximumHeight = Single.MinValue;
            terrainWidth = heightMap.Width / 2;
            terrainLength = heightMap.Height / 2;
            

            // terrainWidth * terrainLength * 4 equals the texture's pixel count only when both
            // dimensions are even.
            Color[] heightMapColors = new Color[terrainWidth * terrainLength * 4];
            heightMap.GetData(heightMapColors);

            heightData = new float[terrainWidth, terrainLength];
            int x, z;
            for (x = 0; x < terrainWidth*2; x+=2)
            {
                for (z = 0; z < terrainLength*2; z+=2)
                {
                    // Pixel rows are terrainWidth * 2 wide. For example, on a 256-wide map, pixel
                    // (4, 2) is index 4 + 2 * 256 = 516 and is stored in heightData[2, 1].
                    heightData[x/2, z/2] = heightMapColors[x + z * (terrainWidth*2)].R;
                    if (heightData[x/2, z/2] < minimumHeight) minimumHeight = heightData[x/2, z/2];
                    if (heightData[x/2, z/2] > maximumHeight) maximumHeight = heightData[x/2, z/2];
                }
            }

            int zz, xx;
            // zz walks the first dimension (width) and xx the second (length), matching the
            // heightData[x, z] layout filled above.
            for (zz = 0; zz < terrainWidth; zz++)
            {
                for (xx = 0; xx < terrainLength; xx++)
                {
                    // For example, min 10, max 210, sample 110 and hm 30 give (100 / 200) * 30 =
                    // 15. The sampled pixels need at least two distinct red values, otherwise the
                    // divisor is zero.
                    heightData[zz, xx] = (heightData[zz, xx] - minimumHeight) / (maximumHeight - minimumHeight) * hm;
                }
            }
        }

        /// <summary>
        /// Lays the grid out centred on the origin with 0.5-unit spacing in x and y, and puts
        /// height into z scaled by 0.45. With width 128, x runs from -32 to 31.5. Texture
        /// coordinates repeat every 8 vertices, which is 4 world units.
        /// </summary>
        private VertexMultitextured[] SetUpTerrainVertices()
        {
            VertexMultitextured[] terrainVertices = new VertexMultitextured[terrainWidth * terrainLength];

            for (int x = 0; x < terrainWidth; x++)
            {
                for (int y = 0; y < terrainLength; y++)
                {
                        terrainVertices[x + y * terrainWidth].Position = new Vector3((x - terrainWidth / 2) * 0.5f, (y - terrainLength / 2) * 0.5f, heightData[x, y] * 0.45f);
                        terrainVertices[x + y * terrainWidth].TextureCoordinate.X = x / 8.0f;
                        terrainVertices[x + y * terrainWidth].TextureCoordinate.Y = y / 8.0f;

                        // Each weight is a tent centred on one height: 0 (half-width 0.01), 4 (4),
                        // 6 (4) and 21 (15), clamped to 0..1. For example, height 5 gives X 0, Y
                        // 0.75, Z 0.75, W 0, and after normalising Y = Z = 0.5.
                        terrainVertices[x + y * terrainWidth].TexWeights.X = MathHelper.Clamp(1.0f - Math.Abs(heightData[x, y] - 0) / 0.01f, 0, 1);
                        terrainVertices[x + y * terrainWidth].TexWeights.Y = MathHelper.Clamp(1.0f - Math.Abs(heightData[x, y] - 4) / 4f, 0, 1);
                        terrainVertices[x + y * terrainWidth].TexWeights.Z = MathHelper.Clamp(1.0f - Math.Abs(heightData[x, y] - 6) / 4f, 0, 1);
                        terrainVertices[x + y * terrainWidth].TexWeights.W = MathHelper.Clamp(1.0f - Math.Abs(heightData[x, y] - 21) / 15f, 0, 1);

                        // The total is above zero only for heights below 36, where the W tent
                        // ends, so a heightMultiplier under 36 keeps this division finite for
                        // every vertex.
                        float total = terrainVertices[x + y * terrainWidth].TexWeights.X;
                        total += terrainVertices[x + y * terrainWidth].TexWeights.Y;
                        total += terrainVertices[x + y * terrainWidth].TexWeights.Z;
                        total += terrainVertices[x + y * terrainWidth].TexWeights.W;

                        terrainVertices[x + y * terrainWidth].TexWeights.X /= total;
                        terrainVertices[x + y * terrainWidth].TexWeights.Y /= total;
                        terrainVertices[x + y * terrainWidth].TexWeights.Z /= total;
                        terrainVertices[x + y * terrainWidth].TexWeights.W /= total;
                }
            }
            return terrainVertices;
        }

        /// <summary>
        /// Each grid cell becomes two triangles, (topLeft, lowerRight, lowerLeft) and (topLeft,
        /// topRight, lowerRight), so a 128x128 grid needs 127 * 127 * 6 = 96774 indices.
        /// </summary>
        private int[] SetUpTerrainIndices()
        {
            int[] indices = new int[(terrainWidth - 1) * (terrainLength - 1) * 6];
            int counter = 0;
            for (int y = 0; y < terrainLength - 1; y++)
            {
                for (int x = 0; x < terrainWidth - 1; x++)
                {
                    int lowerLeft = x + y * terrainWidth;
                    int lowerRight = (x + 1) + y * terrainWidth;
                    int topLeft = x + (y + 1) * terrainWidth;
                    int topRight = (x + 1) + (y + 1) * terrainWidth;

                    indices[counter++] = topLeft;
                    indices[counter++] = lowerRight;
                    indices[counter++] = lowerLeft;

                    indices[counter++] = topLeft;
                    indices[counter++] = topRight;
                    indices[counter++] = lowerRight;
                }
            }
            return indices;
        }

        /// <summary>
        /// Averages face normals onto vertices. Each triangle's normal is added unnormalized to its
        /// three corners, so larger faces count more, and each sum is normalized at the end. The
        /// negated cross product sets which side of the winding the normal faces.
        /// </summary>
        private VertexMultitextured[] CalculateNormals(VertexMultitextured[] vertices, int[] indices)
        {
            for (int i = 0; i < vertices.Length; i++)
                vertices[i].Normal = new Vector3(0, 0, 0);
            // indices.Length / 3 is the triangle count; every three consecutive indices form one
            // triangle.
            for (int i = 0; i < indices.Length / 3; i++)
            {
                int index1 = indices[i * 3];
                int index2 = indices[i * 3 + 1];
                int index3 = indices[i * 3 + 2];

                Vector3 side1 = vertices[index1].Position - vertices[index3].Position;
                Vector3 side2 = vertices[index1].Position - vertices[index2].Position;
                Vector3 normal = Vector3.Cross(side1, side2) * -1;

                vertices[index1].Normal += normal;
                vertices[index2].Normal += normal;
                vertices[index3].Normal += normal;
            }
            for (int i = 0; i < vertices.Length; i++)
                vertices[i].Normal.Normalize();

            return vertices;
        }

        
        #endregion

        #region Shadow Calculation

        /// <summary>
        /// Builds a plane from a normal and a d value (height), then moves it into clip space with
        /// the inverse-transpose of view * projection, the matrix that transforms plane
        /// coefficients. The world matrix is taken as identity. clipSide negates all four
        /// coefficients, which flips the kept side. For example, normal (0, 0, 1) with height 0 is
        /// the z = 0 plane. A zero normal normalizes to NaN.
        /// </summary>
        public Plane CreatePlane(float height, Vector3 planeNormalDirection, bool clipSide)
        {
            Matrix o2w = viewMatrix;
            planeNormalDirection.Normalize();
            Vector4 planeCoeffs = new Vector4(planeNormalDirection, height);
            if (clipSide) planeCoeffs *= -1;
            Matrix worldViewProjection = o2w * projectionMatrix;
            Matrix wvpInv = Matrix.Invert(worldViewProjection);
            wvpInv = Matrix.Transpose(wvpInv);
            planeCoeffs = Vector4.Transform(planeCoeffs, wvpInv);
            Plane finalPlane = new Plane(planeCoeffs);
            return finalPlane;
        }

        #endregion
        #region More Rendering

        /// <summary>
        /// Parameters are set before effect.Begin, so each pass sees them without CommitChanges.
        /// The device declaration and stream are set inside the pass loop, and the 36-vertex buffer
        /// is drawn as 12 triangles with a 56-byte stride.
        /// </summary>
        public void DrawCube(float x, float y, float z, bool shadows)
        {
            worldMatrix = getWorldMatrix(x, y, z);
            effect.Parameters["xView"].SetValue(viewMatrix);
            effect.Parameters["xWorld"].SetValue(worldMatrix);
            effect.Parameters["xProjection"].SetValue(projectionMatrix);

            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                graphics.GraphicsDevice.VertexDeclaration = cubeVertexDec;
                graphics.GraphicsDevice.Vertices[0].SetSource(cubeVertexBuffer, 0, VertexPosTexNormalTanBitan.SizeInBytes);
                graphics.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, 12);
                pass.End();
            }
            effect.End();
        }

        /// <summary>
        /// Builds the same matrix as getWorldMatrix inline, then draws the six-vertex quad as 6 / 3
        /// = 2 triangles.
        /// </summary>
        public void DrawPlane(float x, float y, float z)
        {
            worldMatrix = Matrix.CreateScale(new Vector3(scaleX, scaleY, scaleZ)) * Matrix.CreateRotationZ(rotationZ) * Matrix.CreateRotationY(rotationY) * Matrix.CreateRotationX(rotationX) * Matrix.CreateTranslation(new Vector3(x, y, z));
            effect.Parameters["xView"].SetValue(viewMatrix);
            effect.Parameters["xWorld"].SetValue(worldMatrix);
            effect.Parameters["xProjection"].SetValue(projectionMatrix);

            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                graphics.GraphicsDevice.VertexDeclaration = planeVertexDec;
                graphics.GraphicsDevice.Vertices[0].SetSource(planeVertexBuffer, 0, VertexPosTexNormalTanBitan.SizeInBytes);
                graphics.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, planeVertices.Length / 3);
                pass.End();
            }
            effect.End();

        }

        /// <summary>
        /// Same as DrawPlane, but uses the 2x2 quad's buffer and declaration.
        /// </summary>
        public void DrawPlaneX4(float x, float y, float z)
        {
            worldMatrix = Matrix.CreateScale(new Vector3(scaleX, scaleY, scaleZ)) * Matrix.CreateRotationZ(rotationZ) * Matrix.CreateRotationY(rotationY) * Matrix.CreateRotationX(rotationX) * Matrix.CreateTranslation(new Vector3(x, y, z));
            effect.Parameters["xView"].SetValue(viewMatrix);
            effect.Parameters["xWorld"].SetValue(worldMatrix);
            effect.Parameters["xProjection"].SetValue(projectionMatrix);

            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                graphics.GraphicsDevice.VertexDeclaration = planeX4VertexDec;
                graphics.GraphicsDevice.Vertices[0].SetSource(planeX4VertexBuffer, 0, VertexPosTexNormalTanBitan.SizeInBytes);
                graphics.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, planeX4Vertices.Length / 3);
                pass.End();
            }
            effect.End(); 
        }

        

        /// <summary>
        /// The world matrix is identity, so x, y and z are world coordinates. A one-element array
        /// is built on each call and sent with DrawUserPrimitives, so no vertex buffer is involved.
        /// </summary>
        public void DrawPointSprite(float x, float y, float z, float size)
        {
            worldMatrix = Matrix.Identity;
            effect.Parameters["xView"].SetValue(viewMatrix);

            effect.Parameters["xWorld"].SetValue(worldMatrix);
            effect.Parameters["xProjection"].SetValue(projectionMatrix);

            VertexPointSprite[] sprite = new VertexPointSprite[1];
            sprite[0] = new VertexPointSprite(new Vector3(x, y, z), size);

            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                graphics.GraphicsDevice.VertexDeclaration = spriteDec;
                graphics.GraphicsDevice.DrawUserPrimitives<VertexPointSprite>(PrimitiveType.PointList, sprite, 0, 1);
                pass.End();
            }
            effect.End();
        }

        /// <summary>
        /// Uses standard alpha blending with depth writes off, so overlapping transparent points do
        /// not hide each other. Afterwards it turns point sprites off and depth writes back on but
        /// leaves alpha blending enabled.
        /// </summary>
        public void DrawPointSpriteList(VertexPositionColor[] spriteArray)
        {
            graphics.GraphicsDevice.RenderState.PointSpriteEnable = true;
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            graphics.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;

            graphics.GraphicsDevice.VertexDeclaration = vertexPosColDecl;
            // With an identity world the points' positions are already world space, so only view
            // and projection are combined.
            Matrix wvp = Matrix.Identity * viewMatrix * projectionMatrix;
            effect.Parameters["WVPMatrix"].SetValue(wvp);

            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                graphics.GraphicsDevice.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.PointList, spriteArray, 0, spriteArray.Length);
                pass.End();
            }
            effect.End();

            graphics.GraphicsDevice.RenderState.PointSpriteEnable = false;
            graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
        }

        /// <summary>
        /// Index 0 draws spriteArray2 with additive blending (One, One); any other index draws
        /// spriteArray with alpha blending. Point sprites stay enabled and depth writes stay off
        /// afterwards, so callers must restore them.
        /// </summary>
        public void DrawPointSpriteArray(int index)
        {
            

            if (index == 0)
            {
                  graphics.GraphicsDevice.RenderState.PointSpriteEnable = true;
                  graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                  graphics.GraphicsDevice.RenderState.SourceBlend = Blend.One;
                  graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.One;
                  graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
            }
            else
            {
                graphics.GraphicsDevice.RenderState.PointSpriteEnable = true;
                graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                graphics.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
                graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
            }


            // Base point size sent to the device; the particle shader gets its own data from the
            // vertex fields.
            graphics.GraphicsDevice.RenderState.PointSize = 1.0f;

            graphics.GraphicsDevice.VertexDeclaration = spriteListDec;
            Matrix wvp = Matrix.Identity * viewMatrix * projectionMatrix;
            // The vertices carry start position, velocity, misc values and time, and the shader
            // receives the current timer with each draw.
            particleEffect.Parameters["timer"].SetValue(particleTimer);
            particleEffect.Parameters["WVPMatrix"].SetValue(wvp);
            // 1 - index gives 1 for the additive list (index 0) and 0 for index 1; any other index
            // yields a value outside 0..1.
            particleEffect.Parameters["Additive"].SetValue(1-index);

            particleEffect.CurrentTechnique = particleEffect.Techniques["PointSprites_GPUPS"];

            if (index == 0)
            {
                particleEffect.Begin();
                foreach (EffectPass pass2 in particleEffect.CurrentTechnique.Passes)
                {
                    pass2.Begin();
                    graphics.GraphicsDevice.DrawUserPrimitives<VertexPosVelRandTime>(PrimitiveType.PointList, spriteArray2, 0, spriteArray2.Length);
                    pass2.End();
                }
                particleEffect.End();
            }
            else
            {
                particleEffect.Begin();
                foreach (EffectPass pass in particleEffect.CurrentTechnique.Passes)
                {
                    pass.Begin();
                    graphics.GraphicsDevice.DrawUserPrimitives<VertexPosVelRandTime>(PrimitiveType.PointList, spriteArray, 0, spriteArray.Length);
                    pass.End();
                }
                particleEffect.End();
            }
            
        }

        /// <summary>
        /// Passes null for the other textures, so meshes named with "Map1".."Map4" get a null
        /// mTexture from this overload.
        /// </summary>
        public Model LoadModel(string assetName, Texture2D tex1)
        {
            return LoadModel(assetName, tex1, null, null, null, null);
        }

        public Model LoadModel(string assetName, Texture2D tex1, Texture2D tex2, Texture2D tex3)
        {
            return LoadModel(assetName, tex1, tex2, tex3, null, null);
        }

        /// <summary>
        /// ContentManager caches by asset name, so loading the same asset twice returns the same
        /// Model, and its mesh effects are replaced again. Each mesh part gets its own clone of
        /// `effect`, so parameters set on one part do not reach the others.
        /// </summary>
        public Model LoadModel(string assetName, Texture2D tex1, Texture2D tex2, Texture2D tex3, Texture2D tex4, Texture2D tex5)
        {
            System.Console.WriteLine("LOAD MODEL - " + assetName);

            Model newModel = targetGame.Content.Load<Model>(assetName);
            Texture2D t = tex1;

            foreach (ModelMesh mesh in newModel.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {

                    // Matched with Contains in order, so the first hit wins; a mesh named "Map12"
                    // matches "Map1" and gets tex2.
                    if (mesh.Name.Contains("Map1"))
                        t = tex2;
                    else
                    if (mesh.Name.Contains("Map2"))
                        t = tex3;
                    else
                    if (mesh.Name.Contains("Map3"))
                        t = tex4;
                    else
                    if (mesh.Name.Contains("Map4"))
                        t = tex5;
                    else
                        t = tex1;

                    System.Console.WriteLine(mesh.Name);

                        // The technique is chosen on the clone, so the shared `effect` keeps its
                        // current technique.
                        meshPart.Effect = effect.Clone(graphics.GraphicsDevice);
                        meshPart.Effect.CurrentTechnique = meshPart.Effect.Techniques["Textured_Model"];
                        meshPart.Effect.Parameters["mTexture"].SetValue(t);
                    
                }
            }

            System.Console.WriteLine("");

            return newModel;
        }

        /// <summary>
        /// texList needs an entry for every "MapN" suffix the meshes use, up to index 7, with index
        /// 0 as the default. Technique names follow the mesh names: FXWater uses "Water",
        /// FXPlainLight uses "Textured_Terrain_Lit", Waterfall1/2/3 use
        /// "Waterfall1"/"Waterfall3"/"Waterfall4" with waterFallDiff1, and anything else uses
        /// "Textured_Terrain".
        /// </summary>
        public Model LoadTerrainModel(string assetName, Texture2D[] texList)
        {
            Model newModel = targetGame.Content.Load<Model>(assetName);
            Texture2D t = texList[0];
            foreach (ModelMesh mesh in newModel.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {

                    System.Console.WriteLine(mesh.Name);

                    if (mesh.Name.Contains("Map1"))
                        t = texList[1];
                    else
                    if (mesh.Name.Contains("Map2"))
                        t = texList[2];
                    else
                    if (mesh.Name.Contains("Map3"))
                        t = texList[3];
                    else
                    if (mesh.Name.Contains("Map4"))
                        t = texList[4];
                    else
                    if (mesh.Name.Contains("Map5"))
                        t = texList[5];
                    else
                    if (mesh.Name.Contains("Map6"))
                        t = texList[6];
                    else
                    if (mesh.Name.Contains("Map7"))
                        t = texList[7];
                    else
                        t = texList[0];

                    meshPart.Effect = effect.Clone(graphics.GraphicsDevice);
                    // The checks run in order, so a mesh whose name contains both "FXWater" and
                    // "Waterfall1" gets the "Water" technique.
                    if (mesh.Name.Contains("FXWater"))
                    {
                        meshPart.Effect.CurrentTechnique = meshPart.Effect.Techniques["Water"];
                        meshPart.Effect.Parameters["mTexture"].SetValue(t);
                    }
                    else
                        if (mesh.Name.Contains("FXPlainLight"))
                        {
                            meshPart.Effect.CurrentTechnique = meshPart.Effect.Techniques["Textured_Terrain_Lit"];
                            meshPart.Effect.Parameters["mTexture"].SetValue(t);
                        }
                        else
                            if (mesh.Name.Contains("Waterfall1"))
                            {
                                meshPart.Effect.CurrentTechnique = meshPart.Effect.Techniques["Waterfall1"];
                                meshPart.Effect.Parameters["mTexture"].SetValue(waterFallDiff1);
                            }
                            else
                                if (mesh.Name.Contains("Waterfall2"))
                                {
                                    meshPart.Effect.CurrentTechnique = meshPart.Effect.Techniques["Waterfall3"];
                                    meshPart.Effect.Parameters["mTexture"].SetValue(waterFallDiff1);
                                }
                                else
                                    if (mesh.Name.Contains("Waterfall3"))
                                    {
                                        meshPart.Effect.CurrentTechnique = meshPart.Effect.Techniques["Waterfall4"];
                                        meshPart.Effect.Parameters["mTexture"].SetValue(waterFallDiff1);
                                    }
                                    else
                                    {
                                        meshPart.Effect.CurrentTechnique = meshPart.Effect.Techniques["Textured_Terrain"];
                                        meshPart.Effect.Parameters["mTexture"].SetValue(t);
                                    }


                }
            }
            return newModel;
        }

        /// <summary>
        /// Draws one model at (x, y, z - 0.5) using the current scale and rotation fields. Static
        /// meshes also turn about the model's Y axis by radiusWobble / 2. Meshes named Base,
        /// Rotator, Piston or Shimmer are animated through their bones instead. Culling and fill
        /// mode end up solid and counter-clockwise.
        /// </summary>
        public void DrawModel(float x, float y, float z, ref Model mod, bool colored, bool shadows, ref GameState gs, bool wireframe)
        {
            if (mod == null) return;

            // worldMatrix leaves out rotationY, and the animated branch below uses it;
            // worldMatrix2 includes rotationY but is replaced per mesh in the static branch.
            worldMatrix = Matrix.CreateScale(new Vector3(scaleX, scaleY, scaleZ)) * Matrix.CreateRotationZ(rotationZ) * Matrix.CreateRotationX(rotationX + MathHelper.ToRadians(90)) * Matrix.CreateTranslation(new Vector3(x, y, z-0.5f));
            worldMatrix2 = Matrix.CreateScale(new Vector3(scaleX, scaleY, scaleZ)) * Matrix.CreateRotationZ(rotationZ) * Matrix.CreateRotationY(rotationY) * Matrix.CreateRotationX(rotationX + MathHelper.ToRadians(90)) * Matrix.CreateTranslation(new Vector3(x, y, z-0.5f));
            scaleMatRZ = Matrix.CreateScale(new Vector3(scaleX, scaleY, scaleZ)) * Matrix.CreateRotationZ(rotationZ);
            matRX = Matrix.CreateRotationX(rotationX + MathHelper.ToRadians(90));

            graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            graphics.GraphicsDevice.RenderState.FillMode = FillMode.Solid;

            modTransforms = new Matrix[mod.Bones.Count];
            mod.CopyAbsoluteBoneTransformsTo(modTransforms);

                foreach (ModelMesh mesh in mod.Meshes)
                {
                    // Here `effect` is the mesh part's cloned effect, which hides the class field
                    // of the same name.
                    foreach (Effect effect in mesh.Effects)
                    {
                        if (!mesh.Name.Contains("Base")
                            && !mesh.Name.Contains("Shimmer1")
                            && !mesh.Name.Contains("Shimmer2")
                            && !mesh.Name.Contains("Shimmer3")
                            && !mesh.Name.Contains("Shimmer4")
                            && !mesh.Name.Contains("Rotator1")
                            && !mesh.Name.Contains("Rotator2")
                            && !mesh.Name.Contains("Rotator3")
                            && !mesh.Name.Contains("Rotator4")
                            && !mesh.Name.Contains("Piston1")
                            && !mesh.Name.Contains("Piston2")
                            && !mesh.Name.Contains("Piston3")
                            && !mesh.Name.Contains("Piston4"))
                        {
                            // For example, radiusWobble = 2 turns the static meshes by 1 radian
                            // about the model's Y axis.
                            worldMatrix2 = scaleMatRZ * Matrix.CreateRotationY(gs.gv.game.radiusWobble / 2) * matRX * Matrix.CreateTranslation(new Vector3(x, y, z - 0.5f));
                            modTransforms = new Matrix[mod.Bones.Count];
                            mod.CopyAbsoluteBoneTransformsTo(modTransforms);
                            effect.Parameters["xWorld"].SetValue(modTransforms[mesh.ParentBone.Index] * worldMatrix2);
                        }
                        else
                        {
                            // amt is a spin about the bone's Y axis and amt2 a vertical offset.
                            // Rotator3 and Rotator4 bob by sin or cos of radiusWobble * 0.5,
                            // divided by 5, within +/-0.2. Piston2 moves by (cos(radiusWobble) +
                            // 1) / 16, within 0..0.125. Base and Piston1/3/4 keep 0 for both.
                            float amt = 0, amt2 = 0;
                            if (mesh.Name.Contains("Rotator1"))
                                amt = gs.gv.game.radiusWobble;
                            if (mesh.Name.Contains("Rotator2"))
                                amt = gs.gv.game.radiusWobble * -1;
                            if (mesh.Name.Contains("Rotator3"))
                            {
                                amt = gs.gv.game.radiusWobble * -0.5f;
                                amt2 = (float)Math.Sin(gs.gv.game.radiusWobble * 0.5f) / 5;
                            }
                            if (mesh.Name.Contains("Rotator4"))
                            {
                                amt = gs.gv.game.radiusWobble * 0.6f;
                                amt2 = (float)Math.Cos(gs.gv.game.radiusWobble * 0.5f) / 5;
                            }
                            if (mesh.Name.Contains("Piston2"))
                            {
                                amt2 = ((float)Math.Cos(gs.gv.game.radiusWobble * 1f) + 1) / 16;
                            }

                            worldMatrix = scaleMatRZ * matRX * Matrix.CreateTranslation(new Vector3(x, y, z - 0.5f + amt2));

                            // This overwrites the bone's Transform on the shared Model with a pure
                            // rotation, replacing whatever the asset stored. The change persists
                            // and affects every later draw of this Model.
                            mod.Bones[mesh.ParentBone.Index].Transform = Matrix.CreateRotationY(amt);
                            modTransforms = new Matrix[mod.Bones.Count];
                            mod.CopyAbsoluteBoneTransformsTo(modTransforms);
                            effect.Parameters["xWorld"].SetValue(modTransforms[mesh.ParentBone.Index] * worldMatrix);
                        }

                        effect.Parameters["xView"].SetValue(viewMatrix);
                        effect.Parameters["xProjection"].SetValue(projectionMatrix);
                        // The light direction is negated for model lighting here, and xAmbient is
                        // fixed at 0.3 unless wireframe raises it.
                        effect.Parameters["xLightDirection"].SetValue(light.dir * -1);
                        effect.Parameters["xAmbient"].SetValue(0.3f);
                        effect.Parameters["xShadowMap"].SetValue(shadowMap);
                        effect.Parameters["xShadowMap2"].SetValue(shadowMap2);

                        // Colored models also get the wobble value and shimmer mode 3, which stays
                        // set for their normal draw below.
                        if (!colored)
                        {
                            effect.Parameters["xTint"].SetValue(tintColor.ToVector4());
                        }
                        else
                        {
                            effect.Parameters["xSin"].SetValue(gs.gv.game.radiusWobble);
                            effect.Parameters["xShimmer"].SetValue(3);
                            effect.Parameters["xTint"].SetValue(tintColor.ToVector4());
                        }

                        // Wireframe mode forces a light green tint, full ambient, build percent 0
                        // and special model mode 2.
                        if (wireframe)
                        {
                            graphics.GraphicsDevice.RenderState.FillMode = FillMode.WireFrame;
                            effect.Parameters["xTint"].SetValue(Color.LightGreen.ToVector4());
                            effect.Parameters["xAmbient"].SetValue(1.0f);
                            effect.Parameters["xBuildPercent"].SetValue(0);
                            effect.Parameters["xSpecialModel"].SetValue(2);
                        }
                        else
                        {
                            
                            graphics.GraphicsDevice.RenderState.FillMode = FillMode.Solid;
                            effect.Parameters["xSpecialModel"].SetValue(0);
                        }

                        // Shimmer meshes are skipped in the normal draw and drawn only with their
                        // own xShimmer value. It is reset to 0 afterwards so the effect starts
                        // clean on the next call.
                        if (!mesh.Name.Contains("Shimmer1") && !mesh.Name.Contains("Shimmer2") && !mesh.Name.Contains("Shimmer3") && !mesh.Name.Contains("Shimmer4"))
                            mesh.Draw();

                        if (mesh.Name.Contains("Shimmer1"))
                        {
                            effect.Parameters["xShimmer"].SetValue(3);
                            mesh.Draw();
                            effect.Parameters["xShimmer"].SetValue(0);
                        }
                        if (mesh.Name.Contains("Shimmer2"))
                        {
                            effect.Parameters["xShimmer"].SetValue(2);
                            mesh.Draw();
                            effect.Parameters["xShimmer"].SetValue(0);
                        }
                        if (mesh.Name.Contains("Shimmer3"))
                        {
                            effect.Parameters["xShimmer"].SetValue(1);
                            mesh.Draw();
                            effect.Parameters["xShimmer"].SetValue(0);
                        }
                        if (mesh.Name.Contains("Shimmer4"))
                        {
                            effect.Parameters["xShimmer"].SetValue(4);
                            mesh.Draw();
                            effect.Parameters["xShimmer"].SetValue(0);
                        }


                    }
                }

            

            // Restores fill mode, since a wireframe draw may have changed it.
            graphics.GraphicsDevice.RenderState.FillMode = FillMode.Solid;
            graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;

        }

        /// <summary>
        /// Draws all enemies grouped by model number 0..19, so each model's effects are set up once
        /// for its whole group. Each group draws non-rotator meshes first, then rotators. The
        /// global scale is left at 0.025 and the main effect's ambient at white.
        /// </summary>
        public void DrawEnemiesStateBatched(ref List<Enemy> elist, ref GameView gv, ref GameState gs)
        {

            setScale(0.025f, 0.025f, 0.025f);

            // setLightAmbient changes xAmbient on the main effect only; the enemy mesh effects get
            // 0.6 below.
            setLightAmbient(new Color(new Vector4(1f, 1f, 1f, 1f)));

            List<Enemy> specificList;
            Model mod;
            for (j = 0; j < 20; j++)
            {
                // FindAll runs the lambda at once, so it reads the field j for this iteration.
                // Enemies with modelNum 20 or higher are never selected.
                specificList = elist.FindAll(e => e.type.modelNum == j);

                if (specificList.Count > 0)
                {
                    mod = gv.enemyModels[specificList[0].type.modelNum];
                    // A missing model skips this group without affecting the others.
                    if (mod == null) continue;

                    // Pass 0 takes every mesh without a Rotator1..5 name and pass 1 only those
                    // with one, so rotating parts draw after the body.
                    for (int loop = 0; loop < 2; loop++)
                    {

                        foreach (ModelMesh mesh in mod.Meshes)
                        {
                            if ((loop == 0 && !mesh.Name.Contains("Rotator1")
                                && !mesh.Name.Contains("Rotator2")
                                && !mesh.Name.Contains("Rotator3")
                                && !mesh.Name.Contains("Rotator4")
                                && !mesh.Name.Contains("Rotator5"))
                                ||
                                (loop == 1 && (mesh.Name.Contains("Rotator1")
                                || mesh.Name.Contains("Rotator2")
                                || mesh.Name.Contains("Rotator3")
                                || mesh.Name.Contains("Rotator4")
                                || mesh.Name.Contains("Rotator5"))))
                            {


                                foreach (Effect effect in mesh.Effects)
                                {
                                    effect.Parameters["xView"].SetValue(viewMatrix);
                                    effect.Parameters["xProjection"].SetValue(projectionMatrix);
                                    effect.Parameters["xLightDirection"].SetValue(light.dir);
                                    effect.Parameters["xTint"].SetValue(Color.White.ToVector4());
                                    effect.Parameters["xAmbient"].SetValue(0.6f);
                                    effect.Parameters["xShadowMap"].SetValue(shadowMap);
                                    effect.Parameters["xShadowMap2"].SetValue(shadowMap2);

                                    // Per enemy, the world transform is rebuilt and the mesh drawn
                                    // once, plus a second shimmer draw while the enemy is stunned.
                                    for (i = 0; i < specificList.Count; i++)
                                    {
                                        // Dying enemies spin faster as deathCycle grows:
                                        // deathCycle 0.25 adds 2 radians to currentAngle.
                                        float amt = specificList[i].currentAngle + (specificList[i].deathCycle * 8);

                                        float spinAmt = 0, morph = 0, piston = 0;
                                        if (mesh.Name.Contains("Rotator1"))
                                        {
                                            spinAmt = gs.gv.game.radiusWobble * 4;
                                            // Every enemy in the group gets the same bone
                                            // rotation, because it depends only on the global
                                            // radiusWobble.
                                            mod.Bones[mesh.ParentBone.Index].Transform = Matrix.CreateRotationY(spinAmt) ;
                                        }

                                        if (mesh.Name.Contains("Rotator2"))
                                        {
                                            spinAmt = gs.gv.game.radiusWobble * -4;
                                            mod.Bones[mesh.ParentBone.Index].Transform = Matrix.CreateRotationY(spinAmt);
                                        }

                                        if (mesh.Name.Contains("Rotator3"))
                                        {
                                            spinAmt = gs.gv.game.radiusWobble * -0.5f;
                                            morph = (float)Math.Sin(gs.gv.game.radiusWobble * 0.5f) / 5;
                                            mod.Bones[mesh.ParentBone.Index].Transform = Matrix.CreateRotationY(spinAmt);
                                        }

                                        if (mesh.Name.Contains("Rotator4"))
                                        {
                                            spinAmt = gs.gv.game.radiusWobble * 0.6f;
                                            morph = (float)Math.Cos(gs.gv.game.radiusWobble * 0.5f) / 5;
                                            mod.Bones[mesh.ParentBone.Index].Transform = Matrix.CreateRotationY(spinAmt);
                                        }

                                        if (mesh.Name.Contains("Rotator5"))
                                        {
                                            spinAmt = gs.gv.game.radiusWobble * 0.6f;
                                            mod.Bones[mesh.ParentBone.Index].Transform = Matrix.CreateRotationX(spinAmt);
                                        }

                                        if (mesh.Name.Contains("Piston2"))
                                        {
                                            morph = (((float)Math.Cos(gs.gv.game.radiusWobble * 1f) + 1) / 16);
                                        }

                                        // Here j is the model number of the group being drawn, and
                                        // it indexes tp.
                                        if (mesh.Name.Contains("Piston3") && j < tp.Count)
                                        {
                                            piston = tp[j].pistonPosition;
                                        }

                                        if (mesh.Name.Contains("Piston4") && j < tp.Count)
                                        {
                                            piston = tp[j].pistonPosition * -1;
                                        }

                                        // Height is 0.5 - deathCycle, plus 4 for air units, plus
                                        // morph. For example, a ground enemy with deathCycle 0
                                        // sits at z 0.5 and an air unit at 4.5. offsetx and
                                        // offsety shift the unit within its position.
                                        worldMatrix2 = Matrix.CreateScale(new Vector3(scaleX, scaleY, scaleZ)) * Matrix.CreateRotationZ(0) * Matrix.CreateRotationY(amt) * Matrix.CreateRotationX(MathHelper.ToRadians(90)) * Matrix.CreateTranslation(new Vector3(specificList[i].posx + specificList[i].offsetx, specificList[i].posy + specificList[i].offsety + piston, 1 - specificList[i].deathCycle - 0.5f + (specificList[i].type.airUnit ? 4 : 0) + morph));
                                        // Recomputed per instance because the bone transforms may
                                        // have just been rewritten above.
                                        modTransforms = new Matrix[mod.Bones.Count];
                                        mod.CopyAbsoluteBoneTransformsTo(modTransforms);
                                        effect.Parameters["xWorld"].SetValue(modTransforms[mesh.ParentBone.Index] * worldMatrix2);

                                        mesh.Draw();

                                        if (specificList[i].stunTimer > 0)
                                        {
                                            effect.Parameters["xSin"].SetValue(gs.gv.game.radiusWobble);
                                            effect.Parameters["xShimmer"].SetValue(3);
                                            mesh.Draw();
                                            effect.Parameters["xShimmer"].SetValue(0);
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only sets a flag. The list passed here is not stored; the next DrawTowersStateBatched
        /// call rebuilds the buckets from its own tlist.
        /// </summary>
        public void sortTowerLists(ref List<Tower> tlist)
        {
            needToSortLists = true;
        }

        private bool needToSortLists = false;

        /// <summary>
        /// Rebuilds towersByType from scratch by typeNumber; towers with typeNumber outside 0..19
        /// are left out of every bucket.
        /// </summary>
        public void sortTowerListsNow(ref List<Tower> tlist)
        {
            for (i = 0; i < 20; i++)
            {
                towersByType[i] = new List<Tower>();
                for (j = 0; j < tlist.Count; j++)
                {
                    if (tlist[j].typeNumber == i)
                        towersByType[i].Add(tlist[j]);
                }
            }

            needToSortLists = false;
        }
        /// <summary>
        /// Every slot is null until sortTowerListsNow first runs, and DrawTowersStateBatched reads
        /// each slot's Count. sortTowerLists must therefore be called before the first tower draw.
        /// </summary>
        public List<Tower>[] towersByType = new List<Tower>[20];
        /// <summary>
        /// Half-widths in pixels of enemy shadow ellipses, indexed by enemy modelNum; each ellipse
        /// is drawn size * 2 wide and size tall, so 48 gives 96x48. createShadowPlane needs every
        /// enemy's modelNum to be below 10.
        /// </summary>
        private int[] shadowSizes = new int[] { 48, 48, 16, 24, 48, 48, 16, 48, 24, 16};

        /// <summary>
        /// Read by DrawEnemiesStateBatched for the Piston3 and Piston4 offsets, indexed by the
        /// enemy model number.
        /// </summary>
        List<Tower> tp = new List<Tower>();

        /// <summary>
        /// First reshapes walls from their neighbours, then draws towers by type and level, and
        /// finally draws a spanner over each repairing tower. The global scale is left at 0.017.
        /// </summary>
        public void DrawTowersStateBatched(ref List<Tower> tlist, ref GameView gv, ref GameState gs)
        {
            setScale(0.017f, 0.017f, 0.017f);
            scaleMatRZ = Matrix.CreateScale(new Vector3(scaleX, scaleY, scaleZ)) * Matrix.CreateRotationZ(rotationZ);
            matRX = Matrix.CreateRotationX(rotationX + MathHelper.ToRadians(90));

            //Map Walls
            try
            {
                // Any exception in this pass is caught and ignored by the empty catch, so walls
                // not yet reached keep their previous shape for this frame.
                for(i = 0; i < gs.towerData.Count; i++)
                {
                    tower = gs.towerData[i];
                    if (Tower.types[tower.typeNumber, 0].nonModel == "WALL")
                    {
                        // Any tower in the neighbouring cell counts, not only walls. Note the
                        // naming: tEast is the cell at posx - 1 and tWest the cell at posx + 1.
                        tNorth = gs.mGame.whatTowerIsHere(tower.posx, tower.posy + 1);
                        tSouth = gs.mGame.whatTowerIsHere(tower.posx, tower.posy - 1);
                        tEast = gs.mGame.whatTowerIsHere(tower.posx - 1, tower.posy);
                        tWest = gs.mGame.whatTowerIsHere(tower.posx + 1, tower.posy);

                        bool n = false;
                        bool s = false;
                        bool e = false;
                        bool w = false;

                        if (tNorth != null) n = true;
                        if (tSouth != null) s = true;
                        if (tEast != null) e = true;
                        if (tWest != null) w = true;

                        // A straight piece faces 90 degrees with north or south neighbours and 0
                        // with east or west ones; when both apply, the later line wins, so 0.
                        if ((n) || (s)) tower.turretAngle = MathHelper.ToRadians(90);
                        if ((e) || (w)) tower.turretAngle = MathHelper.ToRadians(0);

                        // 14 is the default piece, and an isolated wall keeps it with its turret
                        // angle unchanged. The blocks below pick 16 for three neighbours, 17 for
                        // all four, or 18 for two adjacent neighbours, turned to match.
                        tower.typeNumber = 14;

                        // Example: north, south and east neighbours without west give piece 16 at
                        // -90 degrees.
                        if (n)
                        {
                            if (s)
                            {
                                if (e && !w)
                                {
                                    tower.typeNumber = 16;
                                    tower.turretAngle = MathHelper.ToRadians(-90);
                                }
                            }
                        }

                        if (n)
                        {
                            if (s)
                            {
                                if (w && !e)
                                {
                                    tower.typeNumber = 16;
                                    tower.turretAngle = MathHelper.ToRadians(90);
                                }
                            }
                        }

                        // South, west and east without north give piece 16, keeping the 0 degrees
                        // set above.
                        if (!n)
                        {
                            if (s)
                            {
                                if (w)
                                {
                                    if (e)
                                    {
                                        tower.typeNumber = 16;
                                    }
                                }
                            }
                        }

                        // North, west and east without south give piece 16 at 180 degrees.
                        if (n && !s)
                        {
                            if (w)
                            {
                                if (e)
                                {
                                    tower.typeNumber = 16;
                                    tower.turretAngle = MathHelper.ToRadians(180);
                                }
                            }
                        }


                        // All four neighbours give piece 17; its angle stays at 0 from the
                        // east/west rule.
                        if (n)
                        {
                            if (s)
                            {
                                if (w)
                                {
                                    if (e)
                                    {
                                        tower.typeNumber = 17;
                                    }
                                }
                            }
                        }

                        // Each piece-18 corner needs exactly two adjacent neighbours: north+west
                        // at -90, west+south at 180, south+east at 90, and east+north at 0.
                        if (n)
                        {
                            if (w && !s && !e)
                            {
                                tower.turretAngle = MathHelper.ToRadians(-90);
                                tower.typeNumber = 18;
                            }
                        }

                        if (w)
                        {
                            if (s && !n && !e)
                            {
                                tower.turretAngle = MathHelper.ToRadians(180);
                                tower.typeNumber = 18;
                            }
                        }

                        if (s)
                        {
                            if (e && !n && !w)
                            {
                                tower.turretAngle = MathHelper.ToRadians(90);
                                tower.typeNumber = 18;
                            }
                        }

                        if (e)
                        {
                            if (n && !s && !w)
                            {
                                tower.typeNumber = 18;
                            }
                        }
                    }
                }
            }
            catch
            {

            }

            // Wall reshaping changes typeNumber, but a tower moves to its new bucket only when a
            // sort has been requested.
            if (needToSortLists) sortTowerListsNow(ref tlist);

            for (i = 0; i < 20; i++)
            {
                if (towersByType[i].Count > 0)
                {
                    // Each type is drawn level by level, and only towers whose currentLevel
                    // matches use that level's model. A negative modelNum skips that level; a null
                    // model stops the remaining levels of the type.
                    for (int level = 0; level < 5; level++)
                    {
                        if (Tower.types[i, level].modelNum >= 0)
                        {

                            mod = gv.towerModels[Tower.types[i, level].modelNum];
                            if (mod == null) break;

                            // Computed once per model; the animated branch refreshes it after
                            // changing a bone.
                            modTransforms = new Matrix[mod.Bones.Count];
                            mod.CopyAbsoluteBoneTransformsTo(modTransforms);

                            foreach (ModelMesh mesh in mod.Meshes)
                            {
                                foreach (Effect effect in mesh.Effects)
                                {

                                    effect.Parameters["xView"].SetValue(viewMatrix);
                                    effect.Parameters["xProjection"].SetValue(projectionMatrix);
                                    effect.Parameters["xLightDirection"].SetValue(light.dir);
                                    effect.Parameters["xSin"].SetValue(gs.gv.game.radiusWobble);

                                    effect.Parameters["xShadowMap"].SetValue(shadowMap);
                                    effect.Parameters["xShadowMap2"].SetValue(shadowMap2);

                                    for (j = 0; j < towersByType[i].Count; j++)
                                    {


                                        if (towersByType[i][j].currentLevel == level)
                                        {
                                            if (!mesh.Name.Contains("Base")
                                                && !mesh.Name.Contains("Shimmer1")
                                                && !mesh.Name.Contains("Shimmer2")
                                                && !mesh.Name.Contains("Shimmer3")
                                                && !mesh.Name.Contains("Shimmer4")
                                                && !mesh.Name.Contains("Rotator1")
                                                && !mesh.Name.Contains("Rotator2")
                                                && !mesh.Name.Contains("Rotator3")
                                                && !mesh.Name.Contains("Rotator4")
                                                && !mesh.Name.Contains("Piston1")
                                                && !mesh.Name.Contains("Piston2")
                                                && !mesh.Name.Contains("Piston3")
                                                && !mesh.Name.Contains("Piston4")
                                                && !mesh.Name.Contains("Piston5"))
                                            {
                                                // Static meshes turn by the tower's currentAngle and
                                                // sit at z 0.5.
                                                worldMatrix2 = scaleMatRZ * Matrix.CreateRotationY(towersByType[i][j].currentAngle) * matRX * Matrix.CreateTranslation(new Vector3(towersByType[i][j].posx, towersByType[i][j].posy, 0.5f));                                               
                                                effect.Parameters["xWorld"].SetValue(modTransforms[mesh.ParentBone.Index] * worldMatrix2);
                                            }
                                            else
                                            {
                                                // moveAmt spins the part about its bone's Y axis,
                                                // moveAmt2 lifts it and moveAmt3 slides it along y.
                                                // Piston3 and Piston4 slide in opposite directions
                                                // by pistonPosition, and Piston5 rises by
                                                // aaPistonPosition - 0.5, so aaPistonPosition 0.5
                                                // gives 0.
                                                float moveAmt = 0, moveAmt2 = 0, moveAmt3 = 0;
                                                if (mesh.Name.Contains("Rotator1"))
                                                    moveAmt = gs.gv.game.radiusWobble * 1f;
                                                if (mesh.Name.Contains("Rotator2"))
                                                    moveAmt = gs.gv.game.radiusWobble * -1;
                                                if (mesh.Name.Contains("Rotator3"))
                                                {
                                                    moveAmt = gs.gv.game.radiusWobble * -0.5f;
                                                    moveAmt2 = (float)Math.Sin(gs.gv.game.radiusWobble * 0.5f) / 5;
                                                }
                                                if (mesh.Name.Contains("Rotator4"))
                                                {
                                                    moveAmt = gs.gv.game.radiusWobble * 0.6f;
                                                    moveAmt2 = (float)Math.Cos(gs.gv.game.radiusWobble * 0.5f) / 5;
                                                }
                                                if (mesh.Name.Contains("Piston1"))
                                                {
                                                    moveAmt2 = ((float)Math.Cos(gs.gv.game.radiusWobble * 1f) + 1) / 16;
                                                }
                                                if (mesh.Name.Contains("Piston2"))
                                                {
                                                    moveAmt2 = ((float)Math.Cos(gs.gv.game.radiusWobble * 1f) + 1) / 16;
                                                }

                                                if (mesh.Name.Contains("Piston3"))
                                                {
                                                    moveAmt3 = towersByType[i][j].pistonPosition * -1;
                                                }

                                                if (mesh.Name.Contains("Piston4"))
                                                {
                                                    moveAmt3 = towersByType[i][j].pistonPosition * 1;
                                                }

                                                if (mesh.Name.Contains("Piston5"))
                                                {
                                                    moveAmt2 = towersByType[i][j].aaPistonPosition - 0.5f;
                                                }

                                                // Animated parts leave out the tower's currentAngle;
                                                // only their bone rotation turns them.
                                                worldMatrix = scaleMatRZ * matRX * Matrix.CreateTranslation(new Vector3(towersByType[i][j].posx, towersByType[i][j].posy + moveAmt3, 0.5f + moveAmt2));


                                                // As in DrawModel, this replaces the shared model's
                                                // bone Transform, and the change carries over to
                                                // later towers and frames.
                                                mod.Bones[mesh.ParentBone.Index].Transform = Matrix.CreateRotationY(moveAmt);
                                                modTransforms = new Matrix[mod.Bones.Count];
                                                mod.CopyAbsoluteBoneTransformsTo(modTransforms);
                                                effect.Parameters["xWorld"].SetValue(modTransforms[mesh.ParentBone.Index] * worldMatrix);
                                            }


                                            Color futureColor = Color.White;
                                            // The tower under the cursor is tinted red, except
                                            // when GameState.videoBuild is set.
                                            if ((gs.cursorX == towersByType[i][j].posx) && (towersByType[i][j].posy == gs.cursorY) && !GameState.videoBuild) futureColor = Color.Red;

                                            if (GamePad.GetState(PlayerIndex.One).Buttons.LeftShoulder == ButtonState.Pressed)
                                            {
                                                // While the left shoulder on pad one is held, the
                                                // tint shows health: r = 0.25 gives (0.75, 0.25, 0),
                                                // mostly red.
                                                float r = towersByType[i][j].currentHealth / towersByType[i][j].maxHealth;
                                                futureColor = new Color(1.0f - r, r, 0);
                                            }

                                            effect.Parameters["xSpecialModel"].SetValue(0);


                                            // Finished towers draw solid. Towers still being built
                                            // draw a light green wireframe pass, then a second
                                            // solid pass with special model mode 1 and the build
                                            // percent.
                                            if (towersByType[i][j].buildPercent >= 1)
                                            {
                                                if (!mesh.Name.Contains("Shimmer1") && !mesh.Name.Contains("Shimmer2") && !mesh.Name.Contains("Shimmer3") && !mesh.Name.Contains("Shimmer4"))
                                                {
                                                    effect.Parameters["xAmbient"].SetValue(0.6f);
                                                    effect.Parameters["xTint"].SetValue(futureColor.ToVector4());
                                                    effect.Parameters["xSpecialModel"].SetValue(0);

                                                    mesh.Draw();
                                                }
                                            }
                                            else
                                            {
                                                // The fill mode is switched back to solid straight
                                                // after the wireframe draw, so the next tower starts
                                                // solid.
                                                graphics.GraphicsDevice.RenderState.FillMode = FillMode.WireFrame;
                                                effect.Parameters["xTint"].SetValue(Color.LightGreen.ToVector4());
                                                effect.Parameters["xAmbient"].SetValue(1.0f);
                                                effect.Parameters["xBuildPercent"].SetValue(towersByType[i][j].buildPercent);
                                                effect.Parameters["xSpecialModel"].SetValue(2);
                                                mesh.Draw();
                                                graphics.GraphicsDevice.RenderState.FillMode = FillMode.Solid;

                                                effect.Parameters["xAmbient"].SetValue(0.3f);
                                                effect.Parameters["xTint"].SetValue(futureColor.ToVector4());
                                                effect.Parameters["xBuildPercent"].SetValue(towersByType[i][j].buildPercent);
                                                effect.Parameters["xSpecialModel"].SetValue(1);
                                                if (!mesh.Name.Contains("Shimmer1") && !mesh.Name.Contains("Shimmer2") && !mesh.Name.Contains("Shimmer3") && !mesh.Name.Contains("Shimmer4"))
                                                {
                                                    mesh.Draw();
                                                }

                                            }
                                            // Overlay priority for non-wall, non-Base meshes is
                                            // boostFactor above 1 (shimmer 3), then healFactor
                                            // below 1 (shimmer 1), then shieldFactor below 1
                                            // (shimmer 4). alreadyDone lets only the first match
                                            // draw, while meshes named Shimmer1, Shimmer3 or
                                            // Shimmer4 always draw with their own value.
                                            bool alreadyDone = false;

                                            if (mesh.Name.Contains("Shimmer1") || (!mesh.Name.Contains("Base") && (towersByType[i][j].boostFactor > 1.0f) && (Tower.types[towersByType[i][j].typeNumber, 0].nonModel != "WALL")))
                                            {
                                                effect.Parameters["xShimmer"].SetValue(3);
                                                mesh.Draw();
                                                effect.Parameters["xShimmer"].SetValue(0);
                                                alreadyDone = true;
                                            }
                                            if (mesh.Name.Contains("Shimmer3") || (!mesh.Name.Contains("Base") && (towersByType[i][j].healFactor < 1.0f) && !alreadyDone && (Tower.types[towersByType[i][j].typeNumber, 0].nonModel != "WALL")))
                                            {
                                                effect.Parameters["xShimmer"].SetValue(1);
                                                mesh.Draw();
                                                effect.Parameters["xShimmer"].SetValue(0);
                                                alreadyDone = true;
                                            }
                                            if (mesh.Name.Contains("Shimmer4") || (!mesh.Name.Contains("Base") && (towersByType[i][j].shieldFactor < 1.0f) && !alreadyDone && (Tower.types[towersByType[i][j].typeNumber, 0].nonModel != "WALL")))
                                            {
                                                effect.Parameters["xShimmer"].SetValue(4);
                                                mesh.Draw();
                                                effect.Parameters["xShimmer"].SetValue(0);
                                                alreadyDone = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //Spanner!
            repairingTowers = tlist.FindAll(t => t.isRepairing);
            // The spanner hovers at z 1.5 over each repairing tower, spinning with radiusWobble at
            // a fixed 0.017 scale; it uses xTexture rather than the mTexture of loaded models.
            if (repairingTowers.Count > 0)
            {
                mod = gv.spanner;
                modTransforms = new Matrix[mod.Bones.Count];
                mod.CopyAbsoluteBoneTransformsTo(modTransforms);
                foreach (ModelMesh mesh in mod.Meshes)
                {
                    foreach (Effect effect in mesh.Effects)
                    {
                        effect.Parameters["xView"].SetValue(viewMatrix);
                        effect.Parameters["xProjection"].SetValue(projectionMatrix);
                        effect.Parameters["xTexture"].SetValue(gv.spannerDiff);
                        effect.Parameters["xLightDirection"].SetValue(light.dir * -1);
                        effect.Parameters["xTint"].SetValue(Color.White.ToVector4());
                        effect.Parameters["xAmbient"].SetValue(0.3f);


                        for (j = 0; j < repairingTowers.Count; j++)
                        {
                            worldMatrix = Matrix.CreateScale(new Vector3(0.017f, 0.017f, 0.017f)) * Matrix.CreateRotationY(gv.game.radiusWobble) * Matrix.CreateRotationX(rotationX + MathHelper.ToRadians(90)) * Matrix.CreateTranslation(new Vector3(repairingTowers[j].posx, repairingTowers[j].posy, 1.5f));

                            effect.Parameters["xWorld"].SetValue(modTransforms[mesh.ParentBone.Index] * worldMatrix);

                            mesh.Draw();
                        }
                    }
                }
            }
        }


        #endregion

        #region Shadows etc.

        /// <summary>
        /// Renders two screen-space layers for the model shaders: dark ellipses under enemies and
        /// towers into shadowMap, and coloured glow spots into shadowMap2. The target is set back
        /// to the back buffer before each GetTexture.
        /// </summary>
        public void createShadowPlane(GameView gv, List<Enemy> elist, List<Tower> tlist)
        {
            // Clearing to transparent black leaves areas with no shadow fully transparent.
            graphics.GraphicsDevice.SetRenderTarget(0, shadowRenderTarget);
            graphics.GraphicsDevice.Clear(new Color(0, 0, 0, 0));

            SpriteBatch sbS = new SpriteBatch(graphics.GraphicsDevice);
            sbS.Begin();
                 if(elist != null)
                 for (i = 0; i < elist.Count; i++)
                 {
                     // shadowSizes has 10 entries, so enemy modelNum must be below 10 here.
                     int size = shadowSizes[elist[i].type.modelNum];
                     // World-to-pixel mapping is (x + 5.5) * 25.6 across and (y + 5.5) * 12.8
                     // down. Example: an enemy at (0, 0) with size 48 centres at (140, 70), giving
                     // the rectangle (92, 46, 96, 48).
                     sbS.Draw(gv.shadow1, new Rectangle((int)((elist[i].posx + elist[i].offsetx + 5.5f) * 25.6f) - size, (int)((elist[i].posy + elist[i].offsety + 5.5f) * 12.8f) - (size/2), size*2, size), new Color(0, 0, 0, 1.0f));
                 }

                 if (tlist != null)
                 {
                     for (i = 0; i < tlist.Count; i++)
                     {
                         // Towers use a fixed 64x64 ellipse at 0.9 alpha. Example: a tower at (2,
                         // 3) maps to the rectangle (160, 76, 64, 64).
                         sbS.Draw(gv.shadow1, new Rectangle((int)((tlist[i].posx + 5.5f) * 25.6f) - (32), (int)((tlist[i].posy + 5.5f) * 12.8f) - (32), 64,64), new Color(0, 0, 0, 0.9f));
                     }
                 }
            sbS.End();
            sbS.Dispose();
            // SpriteBatch.Begin disables depth testing, so depth reads and writes are switched
            // back on here.
            graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
            graphics.GraphicsDevice.SetRenderTarget(0, null);
            shadowMap = shadowRenderTarget.GetTexture();

            graphics.GraphicsDevice.SetRenderTarget(0, shadowRenderTargetLayerTwo);
            graphics.GraphicsDevice.Clear(new Color(0, 0, 0, 0));

             sbS = new SpriteBatch(graphics.GraphicsDevice);
            sbS.Begin();
             // Always walks exactly 50 entries, so lightGlows and lightCols need at least 50
             // elements; entries with Z of 0 or less are skipped.
             if(Projectile.lightGlows != null)
            for (i = 0; i < 50; i++)
            {
                if (Projectile.lightGlows[i].Z > 0)
                {
                    int size = 64;
                    // Glow alpha pulses between 0.175 and 0.325 with sin(radiusWobble / 2).
                    sbS.Draw(gv.shadow1, new Rectangle((int)((Projectile.lightGlows[i].X + 5.5f) * 25.6f) - size, (int)((Projectile.lightGlows[i].Y + 5.5f) * 12.8f) - (size / 2), size * 2, size), new Color(Projectile.lightCols[i].X, Projectile.lightCols[i].Y, Projectile.lightCols[i].Z, 0.25f + (float)Math.Sin(gv.game.radiusWobble / 2.0f) * 0.075f));
                }
            }
            sbS.End();
            sbS.Dispose();
            graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
            graphics.GraphicsDevice.SetRenderTarget(0, null);
            shadowMap2 = shadowRenderTargetLayerTwo.GetTexture();
        }
        #endregion

        #region Terrain Models - lit etc

        /// <summary>
        /// Draws one terrain model at (x, y, z - 0.5) with scale 0.0625, which stays set
        /// afterwards. When reflected is true it uses the mirrored camera and skips water meshes.
        /// </summary>
        public void DrawTerrainModel(int num, ref GameState gs, float x, float y, float z, bool reflected)
        {

            setScale(0.0625f, 0.0625f, 0.0625f);
            Model mod = gs.gv.TerrainModels[num];
            if (mod == null) return;
            modTransforms = new Matrix[mod.Bones.Count];
            mod.CopyAbsoluteBoneTransformsTo(modTransforms);

            // Pass 0 draws every mesh except Waterfall1 and pass 1 only Waterfall1, so that
            // waterfall goes last.
            for (int loop = 0; loop < 2; loop++)
            {
                foreach (ModelMesh mesh in mod.Meshes)
                {
                    if
                    ((loop == 0 && !mesh.Name.Contains("Waterfall1")) ||
                    (loop == 1 && mesh.Name.Contains("Waterfall1")))
                    {

                        // Spray emitter meshes are never drawn; instead, on roughly half of the
                        // non-reflected calls, one spray particle is spawned.
                        if (mesh.Name.Contains("EmitterSpray"))
                        {
                            // A new unseeded Random is made on each call, separate from rnd, and
                            // Next(0, 2) returns 0 or 1.
                            int rr = new System.Random().Next(0, 2);
                            if(rr == 0 && !reflected)
                            {
                                float off = (float)rnd.NextDouble()*2;
                                sprayDef.velocity.X = (float)rnd.NextDouble() / 8.0f;
                                sprayDef.life = 3 + (float)rnd.NextDouble();
                                sprayDef.size = 2;
                                sprayDef.gravity = -0.07f;
                                sprayDef.displayType = 0;
                                // The spawn point is fixed at (-0.5, 13.5 + off, -2), with off in
                                // [0, 2), whatever x, y and z were passed. sprayDef is changed in
                                // place before being handed over.
                                Particles.Add(2, new Vector3(-0.5f, 13.5f + off, -2f), sprayDef, Particles.NOGEN, 0.0f);
                            }
                        }
                        else
                        {
                            // Meshes whose name lacks "alpha" draw in pass 0 and those with it in
                            // pass 1.
                            for (int loop2 = 0; loop2 < 2; loop2++)
                            {
                                if ((loop2 == 0 && !mesh.Name.Contains("alpha")) ||
                                (loop2 == 1 && mesh.Name.Contains("alpha")))
                                {
                                    foreach (Effect effect in mesh.Effects)
                                    {
                                        effect.Parameters["xProjection"].SetValue(projectionMatrix);
                                        effect.Parameters["xLightDirection"].SetValue(light.dir);
                                        effect.Parameters["xView"].SetValue(viewMatrix);

                                        effect.Parameters["xShadowMap"].SetValue(shadowMap);
                                        effect.Parameters["xShadowMap2"].SetValue(shadowMap2);

                                        // Only the normal pass sets the cull mode; a reflected
                                        // pass keeps whatever cull mode the device already has.
                                        if (!reflected)
                                        {
                                            effect.Parameters["xView"].SetValue(viewMatrix);
                                            effect.Parameters["xCameraPos"].SetValue(cameraPosition);
                                            effect.Parameters["xEyeVec"].SetValue(cameraPosition - cameraTarget);
                                            graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                                        }
                                        else
                                        {
                                            // The mirrored camera from positionCamera also
                                            // supplies the eye position and eye vector for
                                            // lighting.
                                            effect.Parameters["xView"].SetValue(reflectionViewMatrix);
                                            effect.Parameters["xCameraPos"].SetValue(refCameraPos);
                                            effect.Parameters["xEyeVec"].SetValue(refCameraPos - cameraTarget);
                                        }
                                        // Glow lights are sent only once Projectile.lightGlows
                                        // exists; until then the effect keeps its previous values.
                                        if (Projectile.lightGlows != null)
                                        {
                                            effect.Parameters["xLightPos"].SetValue(Projectile.lightGlows);
                                            effect.Parameters["xLightCol"].SetValue(Projectile.lightCols);
                                        }

                                        effect.Parameters["xTint"].SetValue(Color.White.ToVector4());
                                        effect.Parameters["xAmbient"].SetValue(0.5f);
                                        effect.Parameters["xWobble"].SetValue(gs.gv.game.radiusWobble / 100);
                                        // rotationX is added to the fixed 90 degree turn;
                                        // rotationY and rotationZ are ignored for terrain.
                                        worldMatrix = Matrix.CreateScale(new Vector3(scaleX, scaleY, scaleZ)) * Matrix.CreateRotationX(rotationX + MathHelper.ToRadians(90)) * Matrix.CreateTranslation(new Vector3(x, y, z - 0.5f));

                                        effect.Parameters["xWorld"].SetValue(modTransforms[mesh.ParentBone.Index] * worldMatrix);

                                        // In the reflected pass water meshes are skipped; every
                                        // other mesh draws with the mirrored view.
                                        if (!reflected || effect.CurrentTechnique.Name != "Water")
                                        {
                                            
                                                if (effect.CurrentTechnique.Name == "Water")
                                                {
                                                    effect.Parameters["xReflectionMap"].SetValue(reflectionMap);
                                                    effect.Parameters["xReflectionView"].SetValue(reflectionViewMatrix);
                                                    effect.Parameters["xWaterBumpMap"].SetValue(waterBumpMap);
                                                    effect.Parameters["xWaveLength"].SetValue(0.15f);
                                                    effect.Parameters["xWaveHeight"].SetValue(0.3f);
                                                    // Water time runs at twice radiusWobble, while
                                                    // xWobble above gets radiusWobble / 100.
                                                    effect.Parameters["xTime"].SetValue(gs.gv.game.radiusWobble / 0.5f);
                                                    effect.Parameters["xWindForce"].SetValue(0.002f);
                                                    effect.Parameters["xWindDirection"].SetValue(new Vector3(1, 0, 1));
                                                }
                                                mesh.Draw();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }
        #endregion


    }
}
