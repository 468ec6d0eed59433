/*
 * Owns the graphics device setup, the shared assets and the per-state update and draw dispatch for
 * the game's screens. The constructor sizes the back buffer, reads the title-safe area and builds
 * the render helper and the intro, in-game and game-over views. loadContent loads two fonts on the
 * calling thread, then starts a background thread that loads every other texture, model, effect,
 * song and sound, raising loadCounter as it goes. That thread ends by calling finishLoading, which
 * reads saved data, loads the saved level style and applies the saved volumes and screen area.
 * Update and Draw then switch on the GameState's current state to reach the matching view.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using System.Threading;
using System.Text;


namespace Invasion_Defender
{    
    class GameView
    {
        const float waterHeight = 5.0f;
        /// <summary>
        /// Width, height and top-left offset of the usable screen area. The constructor first sets
        /// them from the title-safe area, and finishLoading later replaces them with the saved
        /// screen size; drawBorders and the trial-mode text position everything from them.
        /// </summary>
        public static int SWIDTH;
        public static int SHEIGHT;
        public static int SAFEX;
        public static int SAFEY;

        /// <summary>
        /// Loading progress marker written only by the loading thread. It is raised in steps (1, 6,
        /// 9 … 90) and reaches 100 once every asset and sound has been loaded.
        /// </summary>
        public int loadCounter = 0;

        public GraphicsDeviceManager graphics;
        /// <summary>
        /// Must be assigned before the loading thread reaches the particle sprite list and
        /// finishLoading, because both dereference gs and gs.gv.
        /// </summary>
        public GameState gs;

        SpriteBatch spriteBatch;
        public Microsoft.Xna.Framework.Game targetGame;
        /// <summary>
        /// Raised by Initialize and by loadContent.
        /// </summary>
        public static bool LOADING = false;
        public Random rnd = new Random();

        public Render render;
        public HudView hud;
        public IntroView intro;
        public IngameView game;
        public GameOverView gameOver;

        // Sprite fonts
        public SpriteFont font_arial_14;
        public SpriteFont font_ingame1;
        public SpriteFont font_ingame2;
        public SpriteFont font_ingame3;
        public SpriteFont font_ingameBig;

        // XBOX Control icons
        public Texture2D control_A;
        public Texture2D control_B;
        public Texture2D control_X;
        public Texture2D control_Y;
        public Texture2D control_BumperL;
        public Texture2D control_BumperR;
        public Texture2D control_TriggerL;
        public Texture2D control_TriggerR;
        public Texture2D control_Start;
        public Texture2D control_Back;
        public Texture2D control_Dpad;
        public Texture2D control_ThumbLeft;
        public Texture2D control_ThumbRight;
        
        // 2D sprites
        public Texture2D alphaHUD;
        public Texture2D blackBar;
        public Texture2D HUD1;
        public Texture2D HUD2;
        public Texture2D HUD3;
        public Texture2D CapLeft;
        public Texture2D CapRight;
        public Texture2D HUDScreen;
        public Texture2D AwardStar;
        public Texture2D SuperBar;
        public Texture2D SuperFill;
        public Texture2D tutorialPopup;
        public Texture2D alpha001;
        public Texture2D cloud;
        public Texture2D arrowtile;
        public Texture2D spannerDiff;
        public Texture2D logo;
        public Texture2D backdrop1;
        public Texture2D splashLogo;
        public Texture2D lifeCounter;
        public Texture2D towerRadius;

        public Texture2D gameOverImage;
        
        public Texture2D shadow1;
        public Texture2D bullet1;
        public Texture2D bullet2;
        public Texture2D smoke1;
        public Texture2D fire1;
        public Texture2D healer;
        public Texture2D cursorOutline;
        public Texture2D mflash;
        public Texture2D explodedecal;
        public Texture2D plasma1;
        public Texture2D snow1;
        public Texture2D sprayTex;
        public Texture2D airicon;
        public Texture2D tankicon;
        /// <summary>
        /// Eight unlock pictures, indexed 0 to 7 in the order they are loaded.
        /// </summary>
        public Texture2D[] unlockImages;

        /// <summary>
        /// Display names indexed by style number 0 to 2; currentStyle and the saved styleNumber
        /// index into the same range.
        /// </summary>
        public string[] styleNames;
        public string[] gridBlockData;
        public Vector2[] entranceSquares, exitSquares;
        public int currentStyle;

        // Models
        public Texture2D skyTexture;
        public Texture2D whiteOut;
        public Model spanner;

        /// <summary>
        /// Sparse table of 75 slots indexed by tower id; only the ids loaded in LoadingThread are
        /// filled and the rest stay null. Tower types with levels use five consecutive ids, one per
        /// level.
        /// </summary>
        public Model[] towerModels;
        /// <summary>
        /// Diffuse textures indexed by [tower id, slot]; only slot 0 is filled here, and only for
        /// the base id of each tower family.
        /// </summary>
        public Texture2D[,] towerMaps;

        /// <summary>
        /// Twenty model slots, of which ids 0 to 9 are filled. enemyMaps holds textures shared
        /// across several enemy models rather than one per model.
        /// </summary>
        public Model[] enemyModels;
        public Texture2D[,] enemyMaps;

        // Superwepaon names
        public String[] swName;

        // Model references - Terrain
        public Model[] TerrainModels;
        
        // Sounds
        public Song mainTheme;
        /// <summary>
        /// Created in LoadingThread with two slots that are left null there.
        /// </summary>
        public Song[] ingameSongs;

        public SoundEffect ambience;

        /// <summary>
        /// Requests a 1280x780 windowed back buffer with no multisampling and a 24-bit depth /
        /// 8-bit stencil buffer, then builds the render helper and the three screen views. No
        /// content is loaded here; that waits for loadContent.
        /// </summary>
        public GameView(Microsoft.Xna.Framework.Game g)
        {
            this.targetGame = g;
            graphics = new GraphicsDeviceManager(targetGame);
            graphics.IsFullScreen = false;
            graphics.PreferredBackBufferHeight = 780;
            graphics.PreferredBackBufferWidth = 1280;
            
            // Set the default screen size
            GameView.SWIDTH = 1280;
            GameView.SHEIGHT = 780;

            // Don't use 4xMSAA - causes black lines to appear along the tiles
            graphics.PreferMultiSampling = false;

            // Use 24-bit depth stencil
            graphics.PreferredDepthStencilFormat = Microsoft.Xna.Framework.Graphics.DepthFormat.Depth24Stencil8;

            // The settings must be applied before the viewport is read below, otherwise
            // TitleSafeArea would describe the previous buffer.
            graphics.ApplyChanges();

            // These overwrite the 1280x780 defaults set just above with the title-safe rectangle
            // of the applied viewport.
            GameView.SWIDTH = graphics.GraphicsDevice.Viewport.TitleSafeArea.Width;
            GameView.SHEIGHT = graphics.GraphicsDevice.Viewport.TitleSafeArea.Height;
            GameView.SAFEX = graphics.GraphicsDevice.Viewport.TitleSafeArea.X;
            GameView.SAFEY = graphics.GraphicsDevice.Viewport.TitleSafeArea.Y;

            // All views share the game and the device manager, and the three screen views also get
            // this object so they can reach the shared assets once loading fills them.
            this.render = new Render(g, graphics);
            this.intro = new IntroView(g, graphics, this);
            this.game = new IngameView(g, graphics, this);
            this.gameOver = new GameOverView(g, graphics, this);
        }

        /// <summary>
        /// Paints blackBar over the four margins outside the safe area: left and right strips SAFEX
        /// wide and full height, top and bottom strips SAFEY high and full width. For example, with
        /// SAFEX 64 and SWIDTH 1152 the right strip starts at x 1216 and is 64 wide.
        /// </summary>
        public void drawBorders()
        {
            this.spriteBatch.Begin();
            spriteBatch.Draw(blackBar, new Rectangle(0, 0, SAFEX, SHEIGHT + SAFEY * 2), Color.White);
            spriteBatch.Draw(blackBar, new Rectangle(SAFEX + SWIDTH, 0, SAFEX, SHEIGHT + SAFEY * 2), Color.White);
            spriteBatch.Draw(blackBar, new Rectangle(0, 0, SAFEX * 2 + SWIDTH, SAFEY), Color.White);
            spriteBatch.Draw(blackBar, new Rectangle(0, SAFEY + SHEIGHT, SAFEX * 2 + SWIDTH, SAFEY), Color.White);
            spriteBatch.End();
        }

        // called once to initialize things before running    
        public void Initialize()
        {            
            // Only the render helper is initialized here; the screen views are initialized later
            // on the loading thread.
            LOADING = true;

            System.Console.WriteLine("VIEW INITIALIZE");

            render.Initialize();           
        }

        // this is called once to load content
        public void loadContent()
        {
            // Returns as soon as the background thread is started; the assets other than the two
            // fonts below are not yet available when this method returns.
            LOADING = true;

            // 2D sprites
            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);

            // These two fonts are loaded on the calling thread so they exist before the background
            // thread starts; the thread loads the same assets again later.
            graphics.GraphicsDevice.Clear(Color.Black);
            font_ingameBig = targetGame.Content.Load<SpriteFont>("PericlesVBIG");
            font_ingame2 = targetGame.Content.Load<SpriteFont>("PericlesSmall");
            
            // Start background load
            preloader = new Thread(LoadingThread);
            // The thread runs LoadingThread, which ends by calling finishLoading itself, so
            // nothing here waits for it.
            preloader.Priority = ThreadPriority.Normal;
            preloader.Start();
            // The thread will call finishLoading() when its done

        }

        /// <summary>
        /// Loads all remaining content in a fixed order: effects, fonts, UI textures, particle
        /// textures, models, unlock images, water and sky textures, view content and sounds.
        /// Textures are always loaded before any model or particle definition that takes them as an
        /// argument. loadCounter is raised between groups, and the last step hands over to
        /// finishLoading on this same thread.
        /// </summary>
        void LoadingThread()
        {
            // Pins this thread to hardware thread 5 through the XNA Xbox 360 thread affinity call.
            Thread.CurrentThread.SetProcessorAffinity(new int[] { 5 });           
        
            // The effects are loaded first, before any model is loaded through render.
            render.effect = targetGame.Content.Load<Effect>("effects");
            render.particleEffect = targetGame.Content.Load<Effect>("partEffect");
            loadCounter = 1;

            font_arial_14 = targetGame.Content.Load<SpriteFont>("Arial14");
            font_ingame1 = targetGame.Content.Load<SpriteFont>("Pericles");
            font_ingame2 = targetGame.Content.Load<SpriteFont>("PericlesSmall");
            font_ingame3 = targetGame.Content.Load<SpriteFont>("PericlesVSmall");
            font_ingameBig = targetGame.Content.Load<SpriteFont>("PericlesVBIG");

            splashLogo = targetGame.Content.Load<Texture2D>("splash1");

            loadCounter = 6;
            // Xbox Controls Icons
            control_A = targetGame.Content.Load<Texture2D>("large_face_a");
            control_B = targetGame.Content.Load<Texture2D>("large_face_b");
            control_X = targetGame.Content.Load<Texture2D>("large_face_x");
            control_Y = targetGame.Content.Load<Texture2D>("large_face_y");
            control_TriggerL = targetGame.Content.Load<Texture2D>("large_trigger_left");
            control_TriggerR = targetGame.Content.Load<Texture2D>("large_trigger_right");
            control_BumperL = targetGame.Content.Load<Texture2D>("large_bumper_left");
            control_BumperR = targetGame.Content.Load<Texture2D>("large_bumper_right");
            control_Dpad = targetGame.Content.Load<Texture2D>("large_dpad");
            control_ThumbLeft = targetGame.Content.Load<Texture2D>("large_thumbstick_left");
            control_ThumbRight = targetGame.Content.Load<Texture2D>("large_thumbstick_right");
            control_Back = targetGame.Content.Load<Texture2D>("large_back");
            control_Start = targetGame.Content.Load<Texture2D>("large_start");

            loadCounter = 9;
            // Ingame hud
            alphaHUD = targetGame.Content.Load<Texture2D>("alphaHUD");
            HUD1 = targetGame.Content.Load<Texture2D>("Hud_panel");
            HUD2 = targetGame.Content.Load<Texture2D>("Hud_panel_Back");
            HUD3 = targetGame.Content.Load<Texture2D>("Hud_Flicker");
            CapLeft = targetGame.Content.Load<Texture2D>("CapLeft");
            CapRight = targetGame.Content.Load<Texture2D>("CapRight");
            HUDScreen = targetGame.Content.Load<Texture2D>("HUDScreen");
            AwardStar = targetGame.Content.Load<Texture2D>("Star");
            SuperBar = targetGame.Content.Load<Texture2D>("SuperBar");
            SuperFill = targetGame.Content.Load<Texture2D>("SuperFill");

            loadCounter = 10;

            shadow1 = targetGame.Content.Load<Texture2D>("shadow1");
            tutorialPopup = targetGame.Content.Load<Texture2D>("tutorialpopup");
            alpha001 = targetGame.Content.Load<Texture2D>("alpha001");
            blackBar = targetGame.Content.Load<Texture2D>("blackbar");
            cloud = targetGame.Content.Load<Texture2D>("cloud");
            arrowtile = targetGame.Content.Load<Texture2D>("arrowtile");
            airicon = targetGame.Content.Load<Texture2D>("airicon");
            tankicon = targetGame.Content.Load<Texture2D>("tankicon");

            loadCounter = 12;

            whiteOut = targetGame.Content.Load<Texture2D>("whiteOut");
            towerRadius = targetGame.Content.Load<Texture2D>("radius");

            // particles
            bullet1 = targetGame.Content.Load<Texture2D>("bullet1");
            bullet2 = targetGame.Content.Load<Texture2D>("bullet2");
            snow1 = targetGame.Content.Load<Texture2D>("snow1");
            smoke1 = targetGame.Content.Load<Texture2D>("smoke1");
            mflash = targetGame.Content.Load<Texture2D>("mflash");
            fire1 = targetGame.Content.Load<Texture2D>("fire1");
            explodedecal = targetGame.Content.Load<Texture2D>("explodedecal");
            healer = targetGame.Content.Load<Texture2D>("healer");
            plasma1 = targetGame.Content.Load<Texture2D>("plasma1");
            sprayTex = targetGame.Content.Load<Texture2D>("explosionNew");
            cursorOutline = targetGame.Content.Load<Texture2D>("cursorOutline");

            // Passed only once all nine particle textures above have been loaded.
            render.setSpriteArrayTextures(bullet1, bullet2, smoke1, mflash, fire1, healer, plasma1, snow1, sprayTex);
            loadCounter = 15;

            // Music         
            mainTheme = targetGame.Content.Load<Song>("Toxicity");

            // Ingame Song Refs
            ingameSongs = new Song[2];

            // The game-over image, unlock images and sounds are loaded further down.
            loadCounter = 20;
            // Command file graphic
            logo = targetGame.Content.Load<Texture2D>("logo");
            backdrop1 = targetGame.Content.Load<Texture2D>("Backdrop1");

            // Ingame hud graphics
            lifeCounter = targetGame.Content.Load<Texture2D>("lifeCounter");
            spannerDiff = targetGame.Content.Load<Texture2D>("spanner_diff");
            // Depends on spannerDiff from the previous line.
            spanner = render.LoadModel("spanner", spannerDiff);

            loadCounter = 22;

            swName = new String[3];

            swName[0] = "Air strike";
            swName[1] = "Carpet Bomb";
            swName[2] = "Tactical Nuke";

            loadCounter = 25;

            // All diffuse textures are loaded before any tower model, because LoadModel takes them
            // as arguments.
            towerModels = new Model[75];
            towerMaps = new Texture2D[75, 2];

            towerMaps[21, 0] = targetGame.Content.Load<Texture2D>("Guntower_diff");
            towerMaps[31, 0] = targetGame.Content.Load<Texture2D>("Lasertower_diff");
            towerMaps[26, 0] = targetGame.Content.Load<Texture2D>("SAMtower_diff");
            towerMaps[10, 0] = targetGame.Content.Load<Texture2D>("superweapon_diff");
            towerMaps[6, 0] = targetGame.Content.Load<Texture2D>("wall_diff");
            towerMaps[12, 0] = targetGame.Content.Load<Texture2D>("boosttower_diff");
            towerMaps[13, 0] = targetGame.Content.Load<Texture2D>("Flametower_diff");
            towerMaps[14, 0] = targetGame.Content.Load<Texture2D>("missiletower_diff");
            towerMaps[11, 0] = targetGame.Content.Load<Texture2D>("stuntower_diff");

            // Gun tower levels 1 to 5 occupy ids 21 to 25, all using texture slot 21; the laser,
            // flame, missile and stun families follow the same five-id pattern at 31, 36, 41 and
            // 46.
            towerModels[21] = render.LoadModel("Guntower_lvl1_X", towerMaps[21, 0]);
            towerModels[22] = render.LoadModel("Guntower_lvl2_X", towerMaps[21, 0]);
            towerModels[23] = render.LoadModel("Guntower_lvl3_X", towerMaps[21, 0]);
            towerModels[24] = render.LoadModel("Guntower_lvl4_X", towerMaps[21, 0]);
            towerModels[25] = render.LoadModel("Guntower_lvl5_X", towerMaps[21, 0]);

            // This overload takes three textures; the laser models get their own diffuse, the gun
            // tower diffuse and null in the last slot.
            towerModels[31] = render.LoadModel("Lasertower_lvl1_X", towerMaps[31, 0], towerMaps[21, 0], null);
            towerModels[32] = render.LoadModel("Lasertower_lvl2_X", towerMaps[31, 0], towerMaps[21, 0], null);
            towerModels[33] = render.LoadModel("Lasertower_lvl3_X", towerMaps[31, 0], towerMaps[21, 0], null);
            towerModels[34] = render.LoadModel("Lasertower_lvl4_X", towerMaps[31, 0], towerMaps[21, 0], null);
            towerModels[35] = render.LoadModel("Lasertower_lvl5_X", towerMaps[31, 0], towerMaps[21, 0], null);

            towerModels[36] = render.LoadModel("flametower_lvl1_X", towerMaps[13, 0], towerMaps[12, 0], null);
            towerModels[37] = render.LoadModel("flametower_lvl2_X", towerMaps[13, 0], towerMaps[12, 0], null);
            // Flame tower levels 1 and 2 take the boost tower texture as their second map, while
            // levels 3 to 5 take the gun tower texture.
            towerModels[38] = render.LoadModel("flametower_lvl3_X", towerMaps[13, 0], towerMaps[21, 0], null);
            towerModels[39] = render.LoadModel("flametower_lvl4_X", towerMaps[13, 0], towerMaps[21, 0], null);
            towerModels[40] = render.LoadModel("flametower_lvl5_X", towerMaps[13, 0], towerMaps[21, 0], null);

            towerModels[41] = render.LoadModel("Missiletower_lvl1_X", towerMaps[14, 0], towerMaps[21, 0], null);
            towerModels[42] = render.LoadModel("Missiletower_lvl2_X", towerMaps[14, 0], towerMaps[21, 0], null);
            towerModels[43] = render.LoadModel("Missiletower_lvl3_X", towerMaps[14, 0], towerMaps[21, 0], null);
            towerModels[44] = render.LoadModel("Missiletower_lvl4_X", towerMaps[14, 0], towerMaps[21, 0], null);
            towerModels[45] = render.LoadModel("Missiletower_lvl5_X", towerMaps[14, 0], towerMaps[21, 0], null);

            towerModels[46] = render.LoadModel("Stuntower_lvl1_X", towerMaps[11, 0], towerMaps[21, 0], null);
            towerModels[47] = render.LoadModel("Stuntower_lvl2_X", towerMaps[11, 0], towerMaps[21, 0], null);
            towerModels[48] = render.LoadModel("Stuntower_lvl3_X", towerMaps[11, 0], towerMaps[21, 0], null);
            towerModels[49] = render.LoadModel("Stuntower_lvl4_X", towerMaps[11, 0], towerMaps[21, 0], null);
            towerModels[50] = render.LoadModel("Stuntower_lvl5_X", towerMaps[11, 0], towerMaps[21, 0], null);
                      
            // Ids 15 to 17 hold the three superweapon models, all using the superweapon diffuse
            // together with the SAM tower diffuse.
            towerModels[15] = render.LoadModel("Superweapon_bomb", towerMaps[10, 0], towerMaps[26, 0], null);
            towerModels[16] = render.LoadModel("Superweapon_carpbomb", towerMaps[10, 0], towerMaps[26, 0], null);
            towerModels[17] = render.LoadModel("Superweapon_nuke", towerMaps[10, 0], towerMaps[26, 0], null);

            towerModels[26] = render.LoadModel("SAMtower_lvl1_X", towerMaps[26, 0]);
            towerModels[27] = render.LoadModel("SAMtower_lvl2_X", towerMaps[26, 0]);
            towerModels[28] = render.LoadModel("SAMtower_lvl3_X", towerMaps[26, 0]);
            towerModels[29] = render.LoadModel("SAMtower_lvl4_X", towerMaps[26, 0]);
            towerModels[30] = render.LoadModel("SAMtower_lvl5_X", towerMaps[26, 0]);
                       
            loadCounter = 30;

            // The shield, health and boost towers have one model each, at ids 10 to 12, all using
            // the boost tower diffuse.
            towerModels[10] = render.LoadModel("Sheildtower_X", towerMaps[12, 0]);
            towerModels[11] = render.LoadModel("Healthtower_X", towerMaps[12, 0]);
            towerModels[12] = render.LoadModel("Boosttower_X", towerMaps[12, 0]);

            // The four wall pieces sit at ids 6 to 9 and all share the wall diffuse.
            towerModels[6] = render.LoadModel("Wall_lvl5", towerMaps[6, 0]);
            towerModels[7] = render.LoadModel("Wall_lvl5_T", towerMaps[6, 0]);
            towerModels[8] = render.LoadModel("Wall_lvl5_X", towerMaps[6, 0]);
            towerModels[9] = render.LoadModel("Wall_lvl5_L", towerMaps[6, 0]);            

            loadCounter = 35;

            // Enemy textures live at [n, 0], plus one extra at [0, 1]; indices 2 and 6 to 19 are
            // left empty.
            enemyModels = new Model[20];
            enemyMaps = new Texture2D[20, 2];

            enemyMaps[0, 0] = targetGame.Content.Load<Texture2D>("APC_diff");
            enemyMaps[0, 1] = targetGame.Content.Load<Texture2D>("soldier_diff");
            enemyMaps[1, 0] = targetGame.Content.Load<Texture2D>("tanktrack_diff");
            enemyMaps[3, 0] = targetGame.Content.Load<Texture2D>("JEEP_diff");
            enemyMaps[4, 0] = targetGame.Content.Load<Texture2D>("enemyair_diff");
            enemyMaps[5, 0] = targetGame.Content.Load<Texture2D>("tanks_diff");

            // LoadModel takes one to five textures; models reuse one another's maps, and null
            // fills texture slots that are skipped.
            enemyModels[0] = render.LoadModel("enemy_apc1", enemyMaps[0, 0], enemyMaps[1, 0], enemyMaps[0, 1]);
            enemyModels[1] = render.LoadModel("enemy_apc2", enemyMaps[0, 0], null, enemyMaps[1, 0]);
            enemyModels[2] = render.LoadModel("enemy_raptor", enemyMaps[4, 0]);
            enemyModels[3] = render.LoadModel("enemy_jeep", enemyMaps[3, 0], enemyMaps[0, 1], null);
            enemyModels[4] = render.LoadModel("enemy_lighttank", enemyMaps[0, 0], null, enemyMaps[1, 0]);
            enemyModels[5] = render.LoadModel("enemy_shilka", enemyMaps[5, 0], enemyMaps[1, 0], enemyMaps[0, 0], enemyMaps[0, 1], enemyMaps[3, 0]);
            enemyModels[6] = render.LoadModel("enemy_UAV", enemyMaps[4, 0]);
            enemyModels[7] = render.LoadModel("enemy_tank", enemyMaps[5, 0], enemyMaps[0, 0], enemyMaps[0, 1], enemyMaps[3, 0], enemyMaps[1, 0]);
            enemyModels[8] = render.LoadModel("enemy_humvee", enemyMaps[5, 0], enemyMaps[3, 0], enemyMaps[0, 1]);
            enemyModels[9] = render.LoadModel("enemy_Blackhawk", enemyMaps[4, 0], enemyMaps[0, 1], null);

            unlockImages = new Texture2D[8];

            unlockImages[0] = targetGame.Content.Load<Texture2D>("canyonUnlock");
            unlockImages[1] = targetGame.Content.Load<Texture2D>("stunUnlock");
            unlockImages[2] = targetGame.Content.Load<Texture2D>("hardcoreUnlock");
            unlockImages[3] = targetGame.Content.Load<Texture2D>("dockUnlock");
            unlockImages[4] = targetGame.Content.Load<Texture2D>("shieldUnlock");
            unlockImages[5] = targetGame.Content.Load<Texture2D>("carpetUnlock");
            unlockImages[6] = targetGame.Content.Load<Texture2D>("boostUnlock");
            unlockImages[7] = targetGame.Content.Load<Texture2D>("nukeUnlock");
                
            render.waterBumpMap = targetGame.Content.Load<Texture2D>("waterbump");
            render.waterFallDiff1 = targetGame.Content.Load<Texture2D>("water001");

            // Built from smoke1, so it must come after the particle textures are loaded.
            render.sprayDef = new Particles.ParticleDef(smoke1, new Vector3(0, 0, 0), -1.1f, 1.5f, 0.05f, 1.0f, 1.21f);

            // Sky texture for environment mapping
            skyTexture = targetGame.Content.Load<Texture2D>("sky");

            // ingame Level Model             
            TerrainModels = new Model[3];

            styleNames = new String[3];
            styleNames[2] = "Docks";
            styleNames[1] = "Canyon";
            styleNames[0] = "Countryside";

            loadCounter = 42;

            currentStyle = 0;

            loadCounter = 75;

            // The intro and render content loads only after every shared asset above exists, and
            // intro.Initialize runs after intro.loadContent.
            intro.loadContent();
            render.loadContent();
            intro.Initialize();
 
            loadCounter = 85;
            gameOverImage = targetGame.Content.Load<Texture2D>("Command");

            loadCounter = 90;

            // Add all my sound effects to the array
            Sound.fx.Add(new Sound.effect("blip2", targetGame.Content.Load<SoundEffect>("blip1"), 1));
            Sound.fx.Add(new Sound.effect("shoot1", targetGame.Content.Load<SoundEffect>("shoot1"), 2));
            Sound.fx.Add(new Sound.effect("shoot2", targetGame.Content.Load<SoundEffect>("shoot2"), 3));
            Sound.fx.Add(new Sound.effect("shoot3", targetGame.Content.Load<SoundEffect>("shoot3"), 4));
            Sound.fx.Add(new Sound.effect("freeze1", targetGame.Content.Load<SoundEffect>("freezeray"), 5));
            Sound.fx.Add(new Sound.effect("explode1", targetGame.Content.Load<SoundEffect>("explode1"), 6));
            Sound.fx.Add(new Sound.effect("upgrade", targetGame.Content.Load<SoundEffect>("upgrade"), 7));
            Sound.fx.Add(new Sound.effect("destroy", targetGame.Content.Load<SoundEffect>("destroy"), 8));
            Sound.fx.Add(new Sound.effect("sell", targetGame.Content.Load<SoundEffect>("sell"), 9));
            Sound.fx.Add(new Sound.effect("nextwave", targetGame.Content.Load<SoundEffect>("nextwave"), 10));
            Sound.fx.Add(new Sound.effect("lostlife", targetGame.Content.Load<SoundEffect>("lostlife"), 11));
            Sound.fx.Add(new Sound.effect("blip1", targetGame.Content.Load<SoundEffect>("menublip1"), 12));
            Sound.fx.Add(new Sound.effect("blipbad", targetGame.Content.Load<SoundEffect>("menublip2"), 13));
            Sound.fx.Add(new Sound.effect("medalsound", targetGame.Content.Load<SoundEffect>("medal"), 14));
            Sound.fx.Add(new Sound.effect("placement", targetGame.Content.Load<SoundEffect>("placement"), 15));

            loadCounter = 100;

            // Reads the textures back through gs.gv, so gs must already be assigned and its gv
            // must be this object for the eight entries to be the loaded textures.
            Particles.partSpriteList = new Microsoft.Xna.Framework.Graphics.Texture2D[]
            {                                   
                gs.gv.fire1,
                gs.gv.smoke1,
                gs.gv.mflash,
                gs.gv.bullet1,
                gs.gv.bullet2,
                gs.gv.healer,
                gs.gv.plasma1,
                gs.gv.snow1, 
            };
            
            // Ensure that the storage device has been initialized            
            if (SaveData.GetStorageDevice() == true)
            {                
                finishLoading(true);                
            }
            else
            {
                finishLoading(false);
            }
        }

        /// <summary>
        /// Runs on the loading thread at the end of LoadingThread. It loads medals, unlocks and
        /// stats, seeds and saves default stats when none load, then loads the saved style's level
        /// and applies the saved volumes, style and screen area.
        /// </summary>
        public void finishLoading(bool waitingOnGuide)
        {
            if (waitingOnGuide)
            {
                // Busy-waits, yielding the rest of its time slice on each pass, until SaveData
                // clears waitingOnResult.
                while (SaveData.waitingOnResult == true)
                    Thread.Sleep(0);
            }

            // The save is deleted before anything is loaded from it, so the loads below start from
            // an empty save.
            if (GameState.videoBuild == true) // if this is the video trailer build, clear save data
            {
                SaveData.DeleteSave();
            }

            SaveData.LoadMedals();
            SaveData.LoadUnlocks();

            // A false result is treated as a new save: every counter starts at zero, both volumes
            // at 1, style 0, and the current title-safe area becomes the stored screen size. The
            // defaults are written back straight away.
            if (SaveData.LoadStats() == false)
            {
                // New save
                SaveData.currentStats.totalGamesPlayed = 0;
                SaveData.currentStats.enemyWavesSent = 0;
                SaveData.currentStats.enemyDestroyedCount = 0;
                SaveData.currentStats.towerBuiltCount = 0;
                SaveData.currentStats.tutorialCompleted = false;
                SaveData.currentStats.lifetimeScore = 0;
                if (GameState.videoBuild == true)
                    SaveData.currentStats.lifetimeScore = 99999999;
                SaveData.currentStats.airStrikeCount = 0;
                SaveData.currentStats.carpetBombCount = 0;
                SaveData.currentStats.tacticalNukeCount = 0;
                SaveData.currentStats.totalTimePlayed = 0;
                SaveData.currentStats.styleNumber = 0;
                SaveData.currentStats.screenSize = gs.gv.graphics.GraphicsDevice.Viewport.TitleSafeArea;
                SaveData.currentStats.musicVol = 1;
                SaveData.currentStats.soundVol = 1;

                SaveData.SaveStats();
            }
                      
            // Whatever style was saved, or 0 for a new save, becomes the loaded level and the
            // current style below.
            LevelData.loadLevel(SaveData.currentStats.styleNumber, this, targetGame); //  Load the latest style - traditionally defaults to 0                                                

            gs.musicVolume = SaveData.currentStats.musicVol;
            gs.soundVolume = SaveData.currentStats.soundVol;
            // The music player volume follows the saved music volume right away; the sound volume
            // is only stored on gs.
            MediaPlayer.Volume = gs.musicVolume;

            gs.gv.currentStyle = SaveData.currentStats.styleNumber;

            // Apply the saved screensize
            GameView.SWIDTH = SaveData.currentStats.screenSize.Width;
            GameView.SHEIGHT = SaveData.currentStats.screenSize.Height;
            GameView.SAFEX = SaveData.currentStats.screenSize.X;
            GameView.SAFEY = SaveData.currentStats.screenSize.Y;

        }

        /// <summary>
        /// Seconds accumulated while in the GAME state; it is reset to zero each time it passes a
        /// tenth of a second.
        /// </summary>
        float partTimer;
        Thread preloader;
        string fps;

        /// <summary>
        /// Every state except PRELOADER delegates to its view. The particle clock advances in every
        /// state unless the game is paused.
        /// </summary>
        public void Update(Microsoft.Xna.Framework.GameTime gameTime, GameState gs)  // This is the only routine that has access to the entire game state
        {
            if (gs.gamePaused == false)
            {                
                // Converts the frame's ticks to seconds; a 1/60 s frame is 166,666 ticks, which
                // adds about 0.0167.
                gs.gv.render.particleTimer += gameTime.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond;
            }

            switch (gs.currentState)
            {
                 case GameState.g_state.INTRO:
                    intro.Update(gameTime, gs);
                    break;
                case GameState.g_state.PRELOADER:
                    break;
                case GameState.g_state.GAME:
                    // Once more than 0.1 s has accumulated, the timer is set back to zero.
                    partTimer += gameTime.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond;
                    if (partTimer > 1 / 10.0f)
                    {
                        partTimer = 0;
                    }

                    if (gs.gamePaused == false)
                    {
                        // currentTime counts raw ticks (10,000,000 per second), not seconds, and
                        // stops while paused.
                        gs.currentTime += gameTime.ElapsedGameTime.Ticks;                                                
                    }

                    // The game state is passed by reference to the in-game view.
                    game.Update(gameTime, ref gs);
                    break;
                case GameState.g_state.GAMEOVER:
                    gameOver.Update(gameTime, gs);
                    break;                
            }
        }
        /// <summary>
        /// Working state for DrawWordWrapString, kept as fields and reset at the start of each
        /// call.
        /// </summary>
        StringBuilder outStr, outStr2;
        int sPos, lastSpace, printedCount;
        String chr;

        /// <summary>
        /// Draws the view for the current state, then overlays "TRIAL MODE" on both sides of the
        /// screen in every state except INTRO while the game runs as a trial.
        /// </summary>
        public void Draw(Microsoft.Xna.Framework.GameTime gameTime, ref GameState gs)
        {                     
            switch (gs.currentState)
            {
                case GameState.g_state.PRELOADER:
                    // While the loading thread runs, the preloader screen is drawn with this
                    // object's sprite batch, reached through gs.gv.
                    intro.PreloaderDraw(gs, gs.gv.spriteBatch, gameTime);
                    break;
                case GameState.g_state.INTRO:
                    intro.Draw(gs, gameTime);
                    break;
                case GameState.g_state.GAME:
                    game.Draw(ref gs, gameTime);

                    fps = "";

                    spriteBatch.Begin();
                    spriteBatch.DrawString(gs.gv.font_ingame2, fps, new Vector2(10,10), Color.White);
                    spriteBatch.End();
                    break;
                case GameState.g_state.GAMEOVER:
                    // Only the game-over state clears the screen here before its view draws.
                    graphics.GraphicsDevice.Clear(Color.Black);
                    gameOver.Draw(gs, gameTime);
                    break;
            }

            if (Guide.IsTrialMode == true)
            {
                if (gs.currentState != GameState.g_state.INTRO)
                {
                    String text = "TRIAL MODE";
                    // The text size is used to centre it vertically and to right-align the second
                    // copy 20 pixels in from the right edge of the safe area.
                    Vector2 loc = font_ingame2.MeasureString(text);

                    spriteBatch.Begin();
                    // A half-transparent black copy offset by one pixel down and right is drawn
                    // first, as a shadow under the white text. For example, with SAFEY 39, SHEIGHT
                    // 702 and a text height of 20, the white text's y is 39 + 351 − 10 = 380.
                    spriteBatch.DrawString(font_ingame2, text, new Vector2(GameView.SAFEX + 20 + 1, GameView.SAFEY + GameView.SHEIGHT / 2 - loc.Y / 2 + 1), new Color(0f, 0f, 0f, 0.5f));
                    spriteBatch.DrawString(font_ingame2, text, new Vector2(GameView.SAFEX + GameView.SWIDTH - 20 - loc.X + 1, GameView.SAFEY + GameView.SHEIGHT / 2 - loc.Y / 2 + 1), new Color(0f, 0f, 0f, 0.5f));

                    spriteBatch.DrawString(font_ingame2, text, new Vector2(GameView.SAFEX + 20, GameView.SAFEY + GameView.SHEIGHT / 2 - loc.Y / 2), new Color(1f, 1f, 1f, 0.5f));
                    spriteBatch.DrawString(font_ingame2, text, new Vector2(GameView.SAFEX + GameView.SWIDTH - 20 - loc.X, GameView.SAFEY + GameView.SHEIGHT / 2 - loc.Y / 2), new Color(1f, 1f, 1f, 0.5f));
                    
                    spriteBatch.End();
                }
            }
        }

        /// <summary>
        /// Draws text word-wrapped to a pixel width, one DrawString per line. Characters are
        /// collected into outStr; at each space the collected line is measured, and if it is
        /// already wider than width, it is cut at the previous space, drawn, and scanning restarts
        /// just after that space. With a monospaced width of 4 characters, "aa bb cc" draws "aa",
        /// then the final split draws "bb " and "cc". A word with no earlier space on its line is
        /// never broken.
        /// </summary>
        public void DrawWordWrapString(SpriteBatch sb, SpriteFont font, string text, Vector2 pos, float width, Color c)
        {
            outStr = new StringBuilder();
            sPos = 0;
            lastSpace = 0;
            printedCount = 0;

            while (sPos < text.Length)
            {
                // Grab a charackter
                chr = text.Substring(sPos, 1);

                // If its a space, mark as the last found space
                if (chr == " ")
                {
                    Vector2 cLen = font.MeasureString(outStr);

                    // The width is checked only when a space is reached and before that space is
                    // appended, so a line can grow past width by one word until the next space. It
                    // can only be split when a space has been seen since the last printed line.
                    if (cLen.X > width && lastSpace > printedCount)
                    {                        
                        // Split at the space last seen
                        outStr = new StringBuilder(outStr.ToString(0, lastSpace - printedCount));
                        
                        // Scanning resumes at the last space, and the sPos++ below steps past it,
                        // so the next line starts with the dropped word.
                        sPos = lastSpace;

                        sb.DrawString(font, outStr, pos, c);
                        
                        printedCount += outStr.Length;
                        // The next line moves down by the measured line height less 3 pixels.
                        pos.Y += (cLen.Y - 3);
                        
                        outStr = new StringBuilder();
                        // Clearing chr stops this space from being appended to the new, empty
                        // line.
                        chr = "";
                    }
                    else
                    {
                        // Records the position in text of the latest space that still fits, as the
                        // break point for a later split.
                        lastSpace = sPos;
                    }
                }


                outStr.Append(chr);
                sPos++;
            }

            // The remaining text after the loop gets one last check; it can be split at most once
            // more, so it ends in one or two lines.
            Vector2 cLen2 = font.MeasureString(outStr);

            if (cLen2.X > width && lastSpace > printedCount)
            {

                // outStr2 takes the part from the last space onward, and outStr keeps the part
                // before it.
                outStr2 = new StringBuilder(outStr.ToString(lastSpace - printedCount, outStr.Length - (lastSpace - printedCount)));
                outStr = new StringBuilder(outStr.ToString(0, lastSpace - printedCount));

                sPos = lastSpace;
                
                sb.DrawString(font, outStr, pos, c);
                // The last line steps down by the line height less 2 pixels, unlike the 3 used
                // inside the loop.
                pos.Y += (cLen2.Y - 2);
                sb.DrawString(font, outStr2, pos, c);
            }
            else
            {
                sb.DrawString(font, outStr, pos, c);
            }
        }
    }
}
