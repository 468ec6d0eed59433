/*
 * Draws the in-game HUD and runs the pause-options menu, using the game view for fonts, textures
 * and renderer, and the game state for values and input flags. Update eases the pause-menu camera,
 * animates the highlighted entry, moves the selection with the gamepad and applies the chosen
 * option while the game is paused. When the game is not paused, Update instead copies the
 * renderer's current view so the next pause eases from there. DrawOptions renders the paused 3D
 * scene with the menu labels projected onto it, and Draw renders the bottom panel, stats,
 * super-weapon bar, button prompts, hovered-tower preview and wave banner. Initialize must run
 * before any draw method, because it creates the SpriteBatch they all share.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Invasion_Defender
{
	// Draws the HUD to the screen of the relevant information
	// such as life, money, and score.
	class HudView
	{
		#region Variables

		//Game data
		public static float PLASMASPEED = 150;
		/// <summary>
		/// Stays null until Initialize runs; every draw path below begins and ends batches on it.
		/// </summary>
		SpriteBatch spriteBatch;
		GraphicsDeviceManager graphics;
		GameView gv;
		GameState gs;
		
		/// <summary>
		/// Accumulates elapsed game time in seconds and is passed as the rotation of the
		/// hovered-tower preview, so the model turns steadily for as long as the game runs.
		/// </summary>
		float hudRotate;

		// HUD shake upon attacked variables
		public static float hudShakeTime;
		/// <summary>
		/// Pixel offsets added to almost every HUD draw position; they random-walk while shaking
		/// and stay clamped to the range -5 to 5.
		/// </summary>
		public static int shakeX;
		public static int shakeY;

		// Various strings used
		string strCash = "Cash";
		/// <summary>
		/// Pieces joined into HUD labels. For example, the leading spaces in strLevel separate the
		/// mode from the level, as in "Normal Mode    Level 3".
		/// </summary>
		string strBlank = "   ";
		string strShielded = "% shielded";
		string strNextWave = " wave due in ";
		string strSeconds = " seconds";
		string strWave = "WAVE ";
		string strNormal = "Normal Mode";
		string strHardcore = "Hardcore Mode";
		string strTutorial = "Tutorial Mode";
		string strLevel = "    Level ";

		/// <summary>
		/// Grows only while paused, by ticks / 42,000,000. With 10,000,000 ticks per second that is
		/// about 0.24 per second.
		/// </summary>
		public float deltaAngle = 0f;
		/// <summary>
		/// Index of the highlighted menu entry in row menuNum of the label tables. Update keeps it
		/// at 0 or above and stops it before the first empty label.
		/// </summary>
		public int selection = 0;
		/// <summary>
		/// Row of the label tables in use; Update acts on confirmed options only when this is 0.
		/// </summary>
		public int menuNum = 0;
		/// <summary>
		/// World-space anchors for each menu entry, stepping right and down the list. DrawOptions
		/// projects them to screen positions, and Update derives the camera target from them.
		/// </summary>
		public Vector3[] selectionPos = new Vector3[]
		{
			new Vector3(1.0f, 18.0f, 0.0f),
			new Vector3(3.0f, 16.0f, 0.0f),
			new Vector3(5.0f, 14.2f, 0.0f),
			new Vector3(7.0f, 12.6f, 0.0f),
			new Vector3(9.0f, 11.2f, 0.0f),
			new Vector3(11.0f, 10.0f, 0.0f),
			new Vector3(0.0f, 0.0f, 0.0f)
		};
		/// <summary>
		/// An empty label marks the end of a menu. Down-navigation refuses to move onto one, so row
		/// 0 lets the selection range from 0 to 4.
		/// </summary>
		public string[,] selectionString =
		{
			{ "Resume", "Sound", "Music", "Screen Size", "Quit", "", "" },
			{ "", "", "", "", "", "", "" },
		};
		/// <summary>
		/// Description drawn under the highlighted entry, indexed the same way as selectionString.
		/// </summary>
		public string[,] selectionDescString =
		{
			{
				"Continue the game in progress",
				"Adjust sound effect volume",
				"Adjust music volume",
				"Adjust the viewable screen size",
				"Quit the current game",
				"", ""
			},
			{ "", "", "", "", "", "", "" },
		};
		/// <summary>
		/// Target is where the pause camera should look; actual eases toward it each paused frame
		/// and is what the camera really uses.
		/// </summary>
		public float camTargetX = 0f;
		public float camTargetY = 0f;
		public float camActualX = 0f;
		public float camActualY = 0f;
		/// <summary>
		/// Per-entry lift from 0 to 1 that raises the highlighted label and offsets its shadow.
		/// Only the first six slots are animated and drawn.
		/// </summary>
		public float[] selectionRise = new float[7];
		/// <summary>
		/// Edge detector for the stick and D-pad, so a held direction moves the selection one step
		/// and not one step per frame.
		/// </summary>
		public bool direction1Released = false;

		//HUD flicker animation, [0] = on/off, [1] = y position, [2] = speed
		int[,] flicker;
		string modeString;
		string str;
		/// <summary>
		/// Pitch used by the pause camera; it eases toward 15 while paused and is resynced from the
		/// game when unpaused.
		/// </summary>
		private float Pitch;

		#endregion

		/// <summary>
		/// Stores the shared view and state, clears shake and flicker, and starts the pause camera
		/// on entry 0. For example, both the target and the actual X become 1 + 4 = 5, and Y
		/// becomes 18.
		/// </summary>
		public HudView(GraphicsDeviceManager gdm, GameView v, GameState s)
		{
			gs = s;
			graphics = gdm;
			gv = v;
			hudRotate = 0;
			flicker = new int[16, 3];
			for (int i = 0; i < 16; i++)
			{
				flicker[i, 0] = 0;
				flicker[i, 1] = 0;
				flicker[i, 2] = 0;
			}
			shakeX = 0;
			shakeY = 0;
			hudShakeTime = 0;
			camTargetX = camActualX = selectionPos[0].X + 4.0f;
			camTargetY = camActualY = selectionPos[0].Y;
		}

		public void Update(GameTime gameTime)
		{
			// Ticks divided by TicksPerSecond gives elapsed seconds, such as about 0.0167 at 60
			// fps.
			hudRotate += gameTime.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond;
			if (hudShakeTime > 0)
			{
				hudShakeTime -= gameTime.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond;
			}
			if (gs.gamePaused)
			{
				// Exponential easing: each frame closes the fraction ticks / 5,000,000 of the gap.
				// At 60 fps, about 166,667 ticks gives 0.033, so roughly 3% of the remaining
				// distance is covered per frame.
				camActualX -= (camActualX - camTargetX) * (gameTime.ElapsedGameTime.Ticks / 5000000.0f);
				camActualY -= (camActualY - camTargetY) * (gameTime.ElapsedGameTime.Ticks / 5000000.0f);

				// The target is set after the easing step, so a selection change starts moving the
				// camera on the next frame. Y also adds the selection index; for entry 2 that
				// gives 14.2 + 2 = 16.2.
				camTargetX = selectionPos[selection].X + 4.0f;
				camTargetY = selectionPos[selection].Y + selection;

				// Pitch eases toward 15 at the same rate and is pushed to the game, so the value
				// carries over when the menu closes.
				Pitch += (15.0f - Pitch) * (gameTime.ElapsedGameTime.Ticks / 5000000.0f);
				gv.game.Pitch = Pitch;

				// Offset from the camera centre that orbits opposite the current camera rotation
				// at radius Pitch. Its height is Pitch² / 10, which is 22.5 once Pitch reaches 15.
				Vector3 rel = new Vector3((float)Math.Sin(MathHelper.ToRadians(gs.cameraRotate + 180)) * Pitch,
								(float)Math.Cos(MathHelper.ToRadians(gs.cameraRotate + 180)) * Pitch,
								Pitch);
				gv.render.positionCamera(gv.game.camx + rel.X, gv.game.camy + rel.Y, rel.Z * rel.Z / 10.0f);
				gv.render.pointCamera(camActualX, camActualY, 0);

				gv.render.setLightDirection(new Vector3(0.7f, -1.0f, 0.7f));

				// The lift changes by ticks / 1,000,000, which is 10 units per second. A newly
				// highlighted entry therefore reaches full height in 0.1 s, and the others sink
				// just as fast.
				for (int i = 0; i < 6; i++)
				{
					if (selection == i)
					{
						selectionRise[i] += gameTime.ElapsedGameTime.Ticks / 1000000.0f;
						if (selectionRise[i] > 1)
							selectionRise[i] = 1;
					}
					else
					{
						selectionRise[i] -= gameTime.ElapsedGameTime.Ticks / 1000000.0f;
						if (selectionRise[i] < 0)
							selectionRise[i] = 0;
					}
				}
				// Moves down only on a fresh push. If the next label is empty, the step is undone;
				// for example, from entry 4 the step to entry 5 is reverted. The blip sounds only
				// when the selection actually moved.
				if ((GamePad.GetState(gs.playerpad).ThumbSticks.Left.Y < 0
				 || GamePad.GetState(gs.playerpad).DPad.Down == ButtonState.Pressed)
				 && direction1Released)
				{
					selection++;
					if (selectionString[menuNum, selection] == "")
						selection--;
					else
						Sound.Play("blip1", gs.soundVolume);
					direction1Released = false;
					// Also clears the shared down-key flag in the game state, so the key reads as
					// consumed there too.
					gs.Key_Down_Released = false;
				}
				// Moving up below entry 0 is undone and plays no sound.
				if ((GamePad.GetState(gs.playerpad).ThumbSticks.Left.Y > 0
				 || GamePad.GetState(gs.playerpad).DPad.Up == ButtonState.Pressed)
				 && direction1Released)
				{
					selection--;
					if (selection == -1)
						selection = 0;
					else
						Sound.Play("blip1", gs.soundVolume);
					direction1Released = false;
					gs.Key_Up_Released = false;
				}
				// The direction is re-armed only when the stick's Y is exactly 0 and neither D-pad
				// direction is held.
				if (GamePad.GetState(gs.playerpad).ThumbSticks.Left.Y == 0
				 && GamePad.GetState(gs.playerpad).DPad.Down == ButtonState.Released
				 && GamePad.GetState(gs.playerpad).DPad.Up == ButtonState.Released)
				{
					direction1Released = true;
				}
				deltaAngle += gameTime.ElapsedGameTime.Ticks / 42000000.0f;
				// Writes the eased look-at point back into the game's camera centre;
				// positionCamera above used the previous frame's value.
				gs.gv.game.camx = camActualX;
				gs.gv.game.camy = camActualY;
				// Acts only when A is down and the shared A-released flag is still set, which is
				// cleared below once the press is handled.
				if (GamePad.GetState(gs.playerpad).Buttons.A == ButtonState.Pressed && gs.Button_A_Released)
				{
					if (menuNum == 0)
					{
						switch (selection)
						{
							case 0: //Resume
								// Resume unpauses and writes the stats to storage.
								gs.gamePaused = false;
								SaveData.SaveStats();
								break;
							case 1: //Sound
								// Volume cycles in 0.1 steps and wraps after full. For example,
								// 0.9 becomes 1.0, then the next press gives 1.1, which resets to
								// 0. The second check clamps any float result between 1 and 1.1 to
								// exactly 1.
								gs.soundVolume += 0.1f;
								if (gs.soundVolume >= 1.1f)
									gs.soundVolume = 0;
								if (gs.soundVolume > 1)
									gs.soundVolume = 1;
								// Applies the new level to the ambient loop at once, and records
								// it in the current stats so it is saved.
								gs.mGame.ambientLoop.Volume = gs.soundVolume;
								SaveData.currentStats.soundVol = gs.soundVolume;
								break;
							case 2: //Music
								gs.musicVolume += 0.1f;
								if (gs.musicVolume >= 1.1f)
									gs.musicVolume = 0;
								if (gs.musicVolume > 1)
									gs.musicVolume = 1;
								SaveData.currentStats.musicVol = gs.musicVolume;
								// Applies music volume to the platform media player immediately.
								MediaPlayer.Volume = gs.musicVolume;
								break;
							case 3: //Zoom Out
								// Grows the used area by one fifth of the safe-area inset and
								// moves its origin back by one tenth, so it widens equally on both
								// sides. For example, with inset 64 the width grows by 12 and
								// SAFEX drops by 6, giving 64, 58, and so on down to 4. The next
								// press would reach -2, so the area resets.
								GameView.SWIDTH += gs.gv.graphics.GraphicsDevice.Viewport.TitleSafeArea.X/5;
								GameView.SAFEX -= gs.gv.graphics.GraphicsDevice.Viewport.TitleSafeArea.X/10;
								GameView.SHEIGHT += gs.gv.graphics.GraphicsDevice.Viewport.TitleSafeArea.Y/5;
								GameView.SAFEY -= gs.gv.graphics.GraphicsDevice.Viewport.TitleSafeArea.Y/10;
								// Once the origin would leave the screen, the area snaps back to
								// the title-safe rectangle, so repeated presses cycle through the
								// sizes.
								if (GameView.SAFEX < 0 || GameView.SAFEY < 0)
								{
									GameView.SWIDTH = gs.gv.graphics.GraphicsDevice.Viewport.TitleSafeArea.Width;
									GameView.SHEIGHT = gs.gv.graphics.GraphicsDevice.Viewport.TitleSafeArea.Height;
									GameView.SAFEX = gs.gv.graphics.GraphicsDevice.Viewport.TitleSafeArea.X;
									GameView.SAFEY = gs.gv.graphics.GraphicsDevice.Viewport.TitleSafeArea.Y;
								}
								// The chosen area is stored in the current stats for saving.
								SaveData.currentStats.screenSize = new Rectangle(GameView.SAFEX, GameView.SAFEY, GameView.SWIDTH, GameView.SHEIGHT);
								break;
							case 4: //Quit
								// Quit returns to the intro state and unpauses. CheckStats runs
								// before SaveStats so the checked values are the ones written.
								gs.setGameState(GameState.g_state.INTRO);
								gs.gamePaused = false;
								SaveData.CheckStats();
								SaveData.SaveStats();
								break;
						}
					}
					// Marks the press as consumed by clearing every player's Start and A released
					// flags and the Enter flag. The blip plays for every confirmed option, Resume
					// and Quit included.
					gs.Button_Start_Released = gs.Button_Start1_Released = gs.Button_Start2_Released = gs.Button_Start3_Released = gs.Button_Start4_Released = false;
					gs.Button_A_Released = gs.Button_A1_Released = gs.Button_A2_Released = gs.Button_A3_Released = gs.Button_A4_Released = false;
					gs.Key_Enter_Released = false;
					Sound.Play("blip1", gs.soundVolume);
				}
			}
			else
			{
				// While unpaused, mirror the renderer target and the game pitch, so the next pause
				// starts easing from the current view without a jump.
				camActualX = gv.render.cameraTarget.X;
				camActualY = gv.render.cameraTarget.Y;
				Pitch = gv.game.Pitch;
			}
		}

		/// <summary>
		/// Must run after the graphics device exists and before any Draw or DrawOptions call.
		/// </summary>
		public void Initialize()
		{
			spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
		}

		/// <summary>
		/// Draws the pause screen: terrain and particles with depth testing on, then the menu text
		/// as 2D sprites with depth off so the labels never get hidden by geometry.
		/// </summary>
		public void DrawOptions(GameState gs, GameTime time)
		{
			graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
			graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;

			gv.render.resetRotateScale();

			gv.render.setLightPosition(new Vector3(10, 10, 10));
			gv.render.enableGlowLighting(true);
			gv.render.setLightAmbient(new Color(new Vector4(0.5f, 0.5f, 0.5f, 1.0f)));
			gv.render.setLightDirection(new Vector3(0.7f, -1.0f, 0.7f));

			gv.render.createShadowPlane(gv, null, null);
			gv.render.DrawTerrainModel(0, ref gs, 9.5f, 9.5f, 1.0f, false);

			Particles.Draw();

			graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
			graphics.GraphicsDevice.RenderState.DepthBufferEnable = false;
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
			// Six entries are drawn. The Sound and Music labels append the volume as a whole
			// percent, so 0.3 shows as "Sound - 30%".
			for (int i = 0; i < 6; i++)
			{
				str = selectionString[menuNum, i];
				if (i == 1 && menuNum == 0)
				{
					str = str + " - " + (int)(gs.soundVolume * 100) + "%";
				}
				if (i == 2 && menuNum == 0)
				{
					str = str + " - " + (int)(gs.musicVolume * 100) + "%";
				}
				Vector3 position = selectionPos[i];
				Vector2 size = gv.font_ingameBig.MeasureString(str);
				// The shadow is projected from the unraised anchor and slides 8 px right and 16 px
				// down per unit of lift at 35% opacity. At full lift it sits 8, 16 px away from
				// its start.
				if (selectionRise[i] > 0)
				{
					float diff = 8;
					Vector3 projectedPosition1 = gv.graphics.GraphicsDevice.Viewport.Project(position, gv.render.projectionMatrix, gv.render.viewMatrix, Matrix.Identity);
					spriteBatch.DrawString(gv.font_ingameBig, str, new Vector2(projectedPosition1.X - 2f + selectionRise[i] * diff, projectedPosition1.Y - 2f - size.Y / 2f + selectionRise[i] * diff * 2), new Color(0f, 0f, 0f, 0.35f));
				}
				// The label itself rises in world Z by its lift before projection. Four black
				// copies at ±2 px diagonals form an outline, and then the white (selected) or
				// purple face is drawn, centred vertically on the projected point.
				position.Z += selectionRise[i];
				Vector3 projectedPosition = gv.graphics.GraphicsDevice.Viewport.Project(position, gv.render.projectionMatrix, gv.render.viewMatrix, Matrix.Identity);
				spriteBatch.DrawString(gv.font_ingameBig, str, new Vector2(projectedPosition.X - 2f, projectedPosition.Y + 2f - size.Y / 2f), Color.Black);
				spriteBatch.DrawString(gv.font_ingameBig, str, new Vector2(projectedPosition.X + 2f, projectedPosition.Y + 2f - size.Y / 2f), Color.Black);
				spriteBatch.DrawString(gv.font_ingameBig, str, new Vector2(projectedPosition.X + 2f, projectedPosition.Y - 2f - size.Y / 2f), Color.Black);
				spriteBatch.DrawString(gv.font_ingameBig, str, new Vector2(projectedPosition.X - 2f, projectedPosition.Y - 2f - size.Y / 2f), Color.Black);
				spriteBatch.DrawString(gv.font_ingameBig, str, new Vector2(projectedPosition.X, projectedPosition.Y - size.Y / 2f), i == selection ? Color.White : Color.Purple);
				if (i == selection)
				{
					// The description is centred under the label, about 10 px right of the label's
					// centre. Four black copies 1 px around the yellow text give it an outline.
					float halfDescWidth = gv.font_ingame3.MeasureString(selectionDescString[menuNum, i]).X / 2f;
					spriteBatch.DrawString(gv.font_ingame3, selectionDescString[menuNum, i], new Vector2(projectedPosition.X + size.X / 2f - halfDescWidth + 11, projectedPosition.Y + size.Y / 2f + 1f), Color.Black);
					spriteBatch.DrawString(gv.font_ingame3, selectionDescString[menuNum, i], new Vector2(projectedPosition.X + size.X / 2f - halfDescWidth + 11, projectedPosition.Y + size.Y / 2f - 1f), Color.Black);
					spriteBatch.DrawString(gv.font_ingame3, selectionDescString[menuNum, i], new Vector2(projectedPosition.X + size.X / 2f - halfDescWidth + 9, projectedPosition.Y + size.Y / 2f + 1f), Color.Black);
					spriteBatch.DrawString(gv.font_ingame3, selectionDescString[menuNum, i], new Vector2(projectedPosition.X + size.X / 2f - halfDescWidth + 9, projectedPosition.Y + size.Y / 2f - 1f), Color.Black);
					spriteBatch.DrawString(gv.font_ingame3, selectionDescString[menuNum, i], new Vector2(projectedPosition.X + size.X / 2f - halfDescWidth + 10, projectedPosition.Y + size.Y / 2f), Color.Yellow);
				}
			}
			spriteBatch.End();
		}

		/// <summary>
		/// Draws outlined green text: four dark-green copies shifted 2 px up, down, left and right,
		/// then the light-green face. The caller must already have begun the batch.
		/// </summary>
		private void DrawHUDString(SpriteBatch sb, SpriteFont sf, string st, Vector2 vec)
		{
			sb.DrawString(sf, st, vec + new Vector2(0, 2), Color.DarkGreen);
			sb.DrawString(sf, st, vec + new Vector2(0, -2), Color.DarkGreen);
			sb.DrawString(sf, st, vec + new Vector2(2, 0), Color.DarkGreen);
			sb.DrawString(sf, st, vec + new Vector2(-2, 0), Color.DarkGreen);
			sb.DrawString(sf, st, vec, Color.LightGreen);
		}

		private void DrawHUDOverlay(SpriteBatch sb)
		{
			// A new Random is created on every call.
			Random r = new Random();
			// if HUD Shake Time is greater than zero, then HUD will shake
			if (hudShakeTime>0)
			{
				// Each frame while shaking adds a step from -3 to 3 to each offset, since the
				// upper bound of Next is exclusive. The clamps keep the panel within 5 px of its
				// place, and the offsets return to zero when the timer runs out.
				shakeX += r.Next(-3, 4);
				shakeY += r.Next(-3, 4);
				if (shakeX > 5)
					shakeX = 5;
				if (shakeX < -5)
					shakeX = -5;
				if (shakeY > 5)
					shakeY = 5;
				if (shakeY < -5)
					shakeY = -5;
			}
			else
			{
				shakeX = 0;
				shakeY = 0;
			}
			// In a video build, the overlay appears only while player one holds the left shoulder.
			// The shake state above still updates either way.
			if (GameState.videoBuild == true)
			{
				GamePadState p1gpState = GamePad.GetState(PlayerIndex.One);
				if (p1gpState.Buttons.LeftShoulder != ButtonState.Pressed)
					return;
			}
			sb.Begin();

			//Background panel
			sb.Draw(gv.HUD2, new Rectangle(GameView.SAFEX+shakeX, GameView.SAFEY+GameView.SHEIGHT - 150 + shakeY,
				GameView.SWIDTH, 150), Color.White);

			//Flicker
			for (int i = 0; i < 1; i++)
			{
				// An idle line starts with a 1-in-200 chance per frame. It begins 146 px into the
				// panel and rises 1 or 2 px per frame.
				if (flicker[i,0]==0 && r.Next(200)==1)
				{
					flicker[i, 0] = 1;
					flicker[i, 1] = 146;
					flicker[i, 2] = r.Next(2) + 1;
				}

				if (flicker[i, 0] != 0)
				{
					// A 1-px line is drawn across the whole panel at a random opacity from 0.3 to
					// 0.5, between the background and foreground layers. A line at speed 2 stops
					// after 71 frames, when its y falls below 5.
					sb.Draw(gv.HUD3, new Rectangle(GameView.SAFEX+shakeX, GameView.SAFEY+GameView.SHEIGHT - 150 + flicker[i, 1] + shakeY, GameView.SWIDTH, 1),
						new Color(1f, 1f, 1f, ((float)r.NextDouble() / 5.0f) + 0.3f));
					flicker[i, 1] -= flicker[i, 2];
					if (flicker[i, 1] < 5)
					{
						flicker[i, 0] = 0;
					}
				}
			}

			//Foreground text and borders
			sb.Draw(gv.HUD1, new Rectangle(GameView.SAFEX+shakeX, GameView.SAFEY+GameView.SHEIGHT - 150 + shakeY,
				GameView.SWIDTH, 150), Color.White);

			sb.End();
		}

		/// <summary>
		/// Draws the gameplay HUD. The order of the sections here is the on-screen stacking order.
		/// </summary>
		public void Draw(GameTime time)
		{
			if (SuperWeapon.nukeTimer > 0)
			{
				spriteBatch.Begin();
				// Flash over the whole play area at opacity nukeTimer / 4, so a timer of 2 gives
				// half-white.
				spriteBatch.Draw(gv.whiteOut, new Rectangle(GameView.SAFEX, GameView.SAFEY, GameView.SWIDTH, GameView.SHEIGHT),
					new Color(1, 1, 1, SuperWeapon.nukeTimer/4.0f));
				spriteBatch.End();
			}

			DrawHUDOverlay(spriteBatch);

			Vector2 sz;

			// The same video-build gate as the overlay: without the shoulder held, nothing past
			// this point is drawn.
			if (GameState.videoBuild == true)
			{
				GamePadState p1gpState = GamePad.GetState(PlayerIndex.One);
				if (p1gpState.Buttons.LeftShoulder != ButtonState.Pressed)
					return;
			}

			spriteBatch.Begin();

			// Score, lives and cash sit on one row 75 px above the bottom edge of the area, at x
			// offsets 78, 258 and 438.
			DrawHUDString(spriteBatch, gv.font_ingame1, "Score : " + (gs.score), new Vector2(GameView.SAFEX + 78 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 75 + shakeY));
			DrawHUDString(spriteBatch, gv.font_ingame1, "Lives : " + (gs.lives), new Vector2(GameView.SAFEX + 258 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 75 + shakeY));
			DrawHUDString(spriteBatch, gv.font_ingame1, strCash + " : " + (gs.cash), new Vector2(GameView.SAFEX + 438 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 75 + shakeY));
			// Tutorial takes precedence over hardcore, which takes precedence over normal; the
			// level is appended only when above 0.
			modeString = strNormal;
			if (gs.isHardcore)
				modeString = strHardcore;
			if (gs.isTutorial)
				modeString = strTutorial;
			if (gs.level > 0)
				modeString = modeString + strLevel + gs.level;
			DrawHUDString(spriteBatch, gv.font_ingameBig, modeString, new Vector2(GameView.SAFEX + 78 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 146 + shakeY));
			// The next-wave countdown needs a following wave to exist, because it names wave
			// currentWave + 1. In hardcore it appears only when currentWave % 5 is 4, for example
			// on waves 4, 9 and 14.
			if (EnemyWave.currentWave >= 0 && EnemyWave.currentWave < EnemyWave.waveDef.Length - 1)
			{
				if (!gs.isHardcore || EnemyWave.currentWave % 5 == 4)
				{
					DrawHUDString(spriteBatch, gv.font_ingame2, EnemyWave.waveDef[EnemyWave.currentWave + 1].name + strNextWave + EnemyWave.secondsRemain + strSeconds, new Vector2(GameView.SAFEX + 78 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 106 + shakeY));
				}
			}
			spriteBatch.End();

			// Fraction of a 1280-px width left after the left and right insets. For example, SAFEX
			// 64 gives (1280 - 128) / 1280 = 0.9, which scales the fill bar's 138-px left inset
			// and its 276-px total inset.
			float scaleFac = (1280-GameView.SAFEX*2)/1280f;

			//Super charge bar
			if (gs.superWeaponCharging)
			{
				spriteBatch.Begin();
				if (gs.superWeaponCountDown > 0)
				{
					// Fill width is the inner bar width times (1 - countdown / 180), so a
					// countdown of 180 draws nothing and 0 draws the full bar.
					spriteBatch.Draw(gv.SuperFill, new Rectangle((int)(GameView.SAFEX + 138f*scaleFac) + shakeX, GameView.SAFEY + GameView.SHEIGHT - 174 + shakeY,
						(int)((GameView.SWIDTH - (int)(276f*scaleFac)) * (1 - gs.superWeaponCountDown / 180)), 27), Color.White);
				}
				else
				{
					// When charged, the full fill pulses at opacity sin(radiusWobble) / 4 + 0.75,
					// which ranges from 0.5 to 1.
					spriteBatch.Draw(gv.SuperFill, new Rectangle((int)(GameView.SAFEX + 138f*scaleFac) + shakeX, GameView.SAFEY + GameView.SHEIGHT - 174 + shakeY,
						(int)((GameView.SWIDTH - (int)(276f*scaleFac)) * (1 - gs.superWeaponCountDown / 180)), 27), new Color(1, 1, 1, (float)Math.Sin(gs.gv.game.radiusWobble) / 4f + 0.75f));
				}
				// The frame is drawn after the fill, so it sits on top of it.
				spriteBatch.Draw(gv.SuperBar, new Rectangle(GameView.SAFEX + shakeX, GameView.SAFEY + GameView.SHEIGHT - 173 + shakeY,
					GameView.SWIDTH, 27), Color.White);
				//Output text for super bar
				if (gs.superWeaponCountDown > 0)
				{
					// Each caption is drawn twice, black then white offset by 1 px, for a drop
					// shadow.
					spriteBatch.DrawString(gv.font_ingame3, "Charging " + (int)((1 - gs.superWeaponCountDown / 180) * 100) + "%",
						new Vector2(GameView.SAFEX + 601 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 169 + shakeY), Color.Black);
					spriteBatch.DrawString(gv.font_ingame3, "Charging " + (int)((1 - gs.superWeaponCountDown / 180) * 100) + "%",
					new Vector2(GameView.SAFEX + 600 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 168 + shakeY), Color.White);
				}
				else
				{
					// The ready state shows the right-bumper icon at a quarter of its texture size
					// next to the caption.
					spriteBatch.Draw(gv.control_BumperR, new Rectangle(GameView.SAFEX + 720 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 167 + shakeY, gv.control_BumperR.Width / 4, gv.control_BumperR.Height / 4), Color.White);
					spriteBatch.DrawString(gv.font_ingame3, "Ready to fire",
						new Vector2(GameView.SAFEX + 601 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 169 + shakeY), Color.Black);
					spriteBatch.DrawString(gv.font_ingame3, "Ready to fire",
					new Vector2(GameView.SAFEX + 600 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 168 + shakeY), Color.White);
				}
				// swName is indexed from superWeaponLevel - 1, so this path expects the level to
				// be at least 1 while charging.
				spriteBatch.DrawString(gv.font_ingame3, "Super Weapon - " + gv.swName[gs.superWeaponLevel-1],
					new Vector2(GameView.SAFEX + 201 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 169 + shakeY), Color.Black);
				spriteBatch.DrawString(gv.font_ingame3, "Super Weapon - " + gv.swName[gs.superWeaponLevel - 1],
					new Vector2(GameView.SAFEX + 200 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 169 + shakeY), Color.White);
				spriteBatch.End();
			}
			#region TowerInfo
			if (!gs.gamePaused)
			{
				// The tower data lock stays held for the whole block: the prompts, the
				// hovered-tower preview and stats, and the wave banner.
				lock (gs.towerData)
				{
					spriteBatch.Begin();
					if (!gs.mGame.contextMenu.isOpen)
					{
						//Input handling
						int xpt = 62;
						if (gs.actionForA != "")
						{
							spriteBatch.Draw(gv.control_A, new Rectangle(GameView.SAFEX + xpt + shakeX, GameView.SAFEY + GameView.SHEIGHT - 32 + shakeY, gv.control_A.Width / 4, gv.control_A.Height / 4), Color.White);
							DrawHUDString(spriteBatch, gv.font_ingame2, gs.actionForA, new Vector2(GameView.SAFEX + xpt + 40 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 30 + shakeY));
							xpt += 70 + (int)gv.font_ingame2.MeasureString(gs.actionForA).X;
						}
						if (gs.actionForX != "")
						{
							spriteBatch.Draw(gv.control_X, new Rectangle(GameView.SAFEX + xpt + shakeX, GameView.SAFEY + GameView.SHEIGHT - 32 + shakeY, gv.control_X.Width / 4, gv.control_X.Height / 4), Color.White);
							DrawHUDString(spriteBatch, gv.font_ingame2, gs.actionForX, new Vector2(GameView.SAFEX + xpt + 40 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 30 + shakeY));
							xpt += 70 + (int)gv.font_ingame2.MeasureString(gs.actionForX).X;
						}
						if (gs.actionForY != "")
						{
							spriteBatch.Draw(gv.control_Y, new Rectangle(GameView.SAFEX + xpt + shakeX, GameView.SAFEY + GameView.SHEIGHT - 32 + shakeY, gv.control_Y.Width / 4, gv.control_Y.Height / 4), Color.White);
							DrawHUDString(spriteBatch, gv.font_ingame2, gs.actionForY, new Vector2(GameView.SAFEX + xpt + 40 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 30 + shakeY));
							xpt += 70 + (int)gv.font_ingame2.MeasureString(gs.actionForY).X;
						}
						if (gs.actionForB != "")
						{
							spriteBatch.Draw(gv.control_B, new Rectangle(GameView.SAFEX + xpt + shakeX, GameView.SAFEY + GameView.SHEIGHT - 32 + shakeY, gv.control_B.Width / 4, gv.control_B.Height / 4), Color.White);
							DrawHUDString(spriteBatch, gv.font_ingame2, gs.actionForB, new Vector2(GameView.SAFEX + xpt + 40 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 30 + shakeY));
							xpt += 70 + (int)gv.font_ingame2.MeasureString(gs.actionForB).X;
						}
						if (gs.actionForLT != "")
						{
							spriteBatch.Draw(gv.control_TriggerL, new Rectangle(GameView.SAFEX + xpt + shakeX, GameView.SAFEY + GameView.SHEIGHT - 32 + shakeY, gv.control_TriggerL.Width / 4, gv.control_TriggerL.Height / 4), Color.White);
							DrawHUDString(spriteBatch, gv.font_ingame2, gs.actionForLT, new Vector2(GameView.SAFEX + xpt + 40 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 30 + shakeY));
							xpt += 70 + (int)gv.font_ingame2.MeasureString(gs.actionForLT).X;
						}
						if (gs.actionForRT != "")
						{
							spriteBatch.Draw(gv.control_TriggerR, new Rectangle(GameView.SAFEX + xpt + shakeX, GameView.SAFEY + GameView.SHEIGHT - 32 + shakeY, gv.control_TriggerR.Width / 4, gv.control_TriggerR.Height / 4), Color.White);
							DrawHUDString(spriteBatch, gv.font_ingame2, gs.actionForRT, new Vector2(GameView.SAFEX + xpt + 40 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 30 + shakeY));
							xpt += 70 + (int)gv.font_ingame2.MeasureString(gs.actionForRT).X;
						}
					}
					else
					{
						// Draw context menu for selecting towers
						gs.mGame.contextMenu.Draw(spriteBatch, gv);
					}

					spriteBatch.End();

					// Saves the main camera and aims a fixed camera from (0, -2, 1) at the origin
					// for the preview model. The camera is restored after the tower block.
					Vector3 camPos = gv.render.cameraPosition;
					Vector3 camTarg = gv.render.cameraTarget;
					gv.render.cameraNormal = Vector3.Up;
					gv.render.positionCamera(0, -2, 1);
					gv.render.pointCamera(0, 0, 0);

					Tower t = gs.mGame.whatTowerIsHere(gs.cursorX, gs.cursorY);

					// The preview renders into a 160×80 viewport placed 446 px left of and 120 px
					// above the area's bottom-right corner. The full viewport is put back right
					// after drawing. MaxDepth is set to 1 so the new viewport has a usable depth
					// range.
					Viewport vp = gv.graphics.GraphicsDevice.Viewport;
					Viewport vpN = new Viewport();
					vpN.X = GameView.SAFEX + GameView.SWIDTH - 446 + shakeX;
					vpN.Y = GameView.SAFEY + GameView.SHEIGHT - 120 + shakeY;
					vpN.Width = 160;
					vpN.Height = 80;
					vpN.MaxDepth = 1;

					gv.graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
					gv.graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;

					if (t != null)
					{
						// Type data is looked up per tower type and current level.
						Tower.TowerType towerType = Tower.types[t.typeNumber, t.currentLevel];

						// Only a positive model number gets a 3D preview; the text stats below are
						// drawn regardless.
						if (towerType.modelNum > 0)
						{
							gv.graphics.GraphicsDevice.Viewport = vpN;

							gv.render.setLightAmbient(new Color(new Vector4(0.4f, 0.4f, 0.4f, 1.0f)));
							gv.render.setScale(0.017f, 0.017f, 0.017f);
							gv.render.setRotation(0, hudRotate, 0);
							gv.render.setModelTextures(gv.towerMaps[towerType.modelNum, 0]);
							gv.render.setTextureTint(Color.LightGreen);

							// The model is drawn in wireframe, tinted light green and spun by
							// hudRotate. Solid fill is restored immediately so later geometry is
							// unaffected.
							graphics.GraphicsDevice.RenderState.FillMode = FillMode.WireFrame;
							gv.render.DrawModel(0f, 0f, 0f, ref gv.towerModels[towerType.modelNum], false, false, ref gs, true);
							graphics.GraphicsDevice.RenderState.FillMode = FillMode.Solid;

							gv.graphics.GraphicsDevice.Viewport = vp;
						}
						spriteBatch.Begin();
						// Name plus three spaces plus the 1-based level, such as "name   2",
						// centred on x = right edge - 364.
						str = Tower.names[t.typeNumber, 0] + strBlank + (t.currentLevel + 1);
						sz = gv.font_ingame2.MeasureString(str);
						DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 364 - sz.X / 2f + shakeX, GameView.SAFEY + GameView.SHEIGHT - 135 + shakeY));
						// Current health is truncated to an integer before being shown against the
						// maximum.
						str = (int)t.currentHealth + "/" + t.maxHealth;
						sz = gv.font_ingame2.MeasureString(str);
						DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 364 - sz.X / 2f + shakeX, GameView.SAFEY + GameView.SHEIGHT - 30 + shakeY));
						// A shield factor below 1 is shown as the blocked share, so 0.75 reads
						// "25% shielded".
						if (t.shieldFactor < 1)
						{
							str = (int)((1 - t.shieldFactor) * 100) + strShielded;
							sz = gv.font_ingame2.MeasureString(str);
							DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 200 - sz.X / 2f + shakeX, GameView.SAFEY + GameView.SHEIGHT - 30 + shakeY));
						}

						//Attack type icons
						if (Tower.types[t.typeNumber, t.currentLevel].airAttack)
						{
							spriteBatch.Draw(gv.airicon, new Vector2(GameView.SAFEX + GameView.SWIDTH - 306 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 98 + shakeY), Color.LightGreen);
						}
						if (Tower.types[t.typeNumber, t.currentLevel].landAttack)
						{
							spriteBatch.Draw(gv.tankicon, new Vector2(GameView.SAFEX + GameView.SWIDTH - 306 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 61 + shakeY), Color.LightGreen);
						}

						//Tower stats
						switch (t.action)
						{
							case Tower.TowerType.Actions.DD:
								if (!t.isSelling && t.buildPercent == 1)
								{
									//Range
									str = "Range = " + t.range;
									DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 260 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 106 + shakeY));
									if (t.currentLevel < 4 && Tower.types[t.typeNumber, t.currentLevel + 1].modelNum >= 0)
									{
										str = "(" + Tower.types[t.typeNumber, t.currentLevel + 1].range + ")";
										sz = gv.font_ingame2.MeasureString(str);
										DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 90 - sz.X + shakeX, GameView.SAFEY + GameView.SHEIGHT - 106 + shakeY));
									}
									//Damage
									str = "Damage = " + (int)(t.projectileDamage * t.boostFactor);
									// Both the current and the next-level damage are multiplied by
									// the tower's boost factor.
									DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 260 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 90 + shakeY));
									if (t.currentLevel < 4 && Tower.types[t.typeNumber, t.currentLevel + 1].modelNum >= 0)
									{
										str = "(" + (int)(Tower.types[t.typeNumber, t.currentLevel + 1].damage * t.boostFactor) + ")";
										sz = gv.font_ingame2.MeasureString(str);
										DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 90 - sz.X + shakeX, GameView.SAFEY + GameView.SHEIGHT - 90 + shakeY));
									}
									//Reload Speed
									str = "Reload = " + t.reloadSpeed;
									DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 260 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 74 + shakeY));
									if (t.currentLevel < 4 && Tower.types[t.typeNumber, t.currentLevel + 1].modelNum >= 0)
									{
										str = "(" + Tower.types[t.typeNumber, t.currentLevel + 1].reload + ")";
										sz = gv.font_ingame2.MeasureString(str);
										DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 90 - sz.X + shakeX, GameView.SAFEY + GameView.SHEIGHT - 74 + shakeY));
									}
								}
								break;
							case Tower.TowerType.Actions.AOE:
								if (!t.isSelling && t.buildPercent == 1)
								{
									//Range
									str = "Range = " + t.range;
									DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 260 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 106 + shakeY));
									if (t.currentLevel < 4 && Tower.types[t.typeNumber, t.currentLevel + 1].modelNum >= 0)
									{
										str = "(" + Tower.types[t.typeNumber, t.currentLevel + 1].range + ")";
										sz = gv.font_ingame2.MeasureString(str);
										DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 90 - sz.X + shakeX, GameView.SAFEY + GameView.SHEIGHT - 106 + shakeY));
									}
									//Damage
									str = "Damage = " + (int)(t.projectileDamage * t.boostFactor);
									DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 260 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 90 + shakeY));
									if (t.currentLevel < 4 && Tower.types[t.typeNumber, t.currentLevel + 1].modelNum >= 0)
									{
										str = "(" + (int)(Tower.types[t.typeNumber, t.currentLevel + 1].damage * t.boostFactor) + ")";
										sz = gv.font_ingame2.MeasureString(str);
										DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 90 - sz.X + shakeX, GameView.SAFEY + GameView.SHEIGHT - 90 + shakeY));
									}
									//Area
									str = "Area = " + Tower.types[t.typeNumber, t.currentLevel].area;
									DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 260 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 74 + shakeY));
									if (t.currentLevel < 4 && Tower.types[t.typeNumber, t.currentLevel + 1].modelNum >= 0)
									{
										str = "(" + Tower.types[t.typeNumber, t.currentLevel + 1].area + ")";
										sz = gv.font_ingame2.MeasureString(str);
										DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 90 - sz.X + shakeX, GameView.SAFEY + GameView.SHEIGHT - 74 + shakeY));
									}
									//Reload Speed
									str = "Reload = " + t.reloadSpeed;
									DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 260 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 58 + shakeY));
									if (t.currentLevel < 4 && Tower.types[t.typeNumber, t.currentLevel + 1].modelNum >= 0)
									{
										str = "(" + Tower.types[t.typeNumber, t.currentLevel + 1].reload + ")";
										sz = gv.font_ingame2.MeasureString(str);
										DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 90 - sz.X + shakeX, GameView.SAFEY + GameView.SHEIGHT - 58 + shakeY));
									}
								}
								break;
							case Tower.TowerType.Actions.DOT:
								if (!t.isSelling && t.buildPercent == 1)
								{
									//Range
									str = "Range = " + t.range;
									DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 260 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 106 + shakeY));
									if (t.currentLevel < 4 && Tower.types[t.typeNumber, t.currentLevel + 1].modelNum >= 0)
									{
										str = "(" + Tower.types[t.typeNumber, t.currentLevel + 1].range + ")";
										sz = gv.font_ingame2.MeasureString(str);
										DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 90 - sz.X + shakeX, GameView.SAFEY + GameView.SHEIGHT - 106 + shakeY));
									}
									//Damage
									str = "Damage = " + (int)(t.projectileDamage * t.boostFactor);
									DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 260 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 90 + shakeY));
									if (t.currentLevel < 4 && Tower.types[t.typeNumber, t.currentLevel + 1].modelNum >= 0)
									{
										str = "(" + (int)(Tower.types[t.typeNumber, t.currentLevel + 1].damage * t.boostFactor) + ")";
										sz = gv.font_ingame2.MeasureString(str);
										DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 90 - sz.X + shakeX, GameView.SAFEY + GameView.SHEIGHT - 90 + shakeY));
									}
								}
								break;
							case Tower.TowerType.Actions.SHIELD:
								if (!t.isSelling && t.buildPercent == 1)
								{
									//Percentage
									str = "Shield = " + (int)((1 - t.projectileDamage) * 100) + "%";
									DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 260 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 106 + shakeY));
									if (t.currentLevel < 4 && Tower.types[t.typeNumber, t.currentLevel + 1].modelNum >= 0)
									{
										str = "(" + (int)((1 - Tower.types[t.typeNumber, t.currentLevel + 1].damage) * 100) + ")";
										sz = gv.font_ingame2.MeasureString(str);
										DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 90 - sz.X + shakeX, GameView.SAFEY + GameView.SHEIGHT - 106 + shakeY));
									}
								}
								break;
							case Tower.TowerType.Actions.BOOST:
								if (!t.isSelling && t.buildPercent == 1)
								{
									//Percentage
									str = "Boost = " + (int)(t.projectileDamage * 100) + "%";
									DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 260 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 106 + shakeY));
									if (t.currentLevel < 4 && Tower.types[t.typeNumber, t.currentLevel + 1].modelNum >= 0)
									{
										str = "(" + (int)(Tower.types[t.typeNumber, t.currentLevel + 1].damage * 100) + ")";
										sz = gv.font_ingame2.MeasureString(str);
										DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 90 - sz.X + shakeX, GameView.SAFEY + GameView.SHEIGHT - 106 + shakeY));
									}
								}
								break;
							case Tower.TowerType.Actions.HEAL:
								if (!t.isSelling && t.buildPercent == 1)
								{
									//Amount healed
									str = "Heal = " + (int)(t.projectileDamage) + " per tick";
									DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 260 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 106 + shakeY));
									if (t.currentLevel < 4 && Tower.types[t.typeNumber, t.currentLevel + 1].modelNum >= 0)
									{
										str = "(" + (int)Tower.types[t.typeNumber, t.currentLevel + 1].damage + ")";
										sz = gv.font_ingame2.MeasureString(str);
										DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 90 - sz.X + shakeX, GameView.SAFEY + GameView.SHEIGHT - 106 + shakeY));
									}
								}
								break;
							case Tower.TowerType.Actions.SLOW:
								if (!t.isSelling && t.buildPercent == 1)
								{
									//Range
									str = "Range = " + t.range;
									DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 260 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 106 + shakeY));
									if (t.currentLevel < 4 && Tower.types[t.typeNumber, t.currentLevel + 1].modelNum >= 0)
									{
										str = "(" + Tower.types[t.typeNumber, t.currentLevel + 1].range + ")";
										sz = gv.font_ingame2.MeasureString(str);
										DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 90 - sz.X + shakeX, GameView.SAFEY + GameView.SHEIGHT - 106 + shakeY));
									}
									//Duration
									str = "Time = " + (int)t.projectileDamage + "s";
									DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 260 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 90 + shakeY));
									if (t.currentLevel < 4 && Tower.types[t.typeNumber, t.currentLevel + 1].modelNum >= 0)
									{
										str = "(" + (int)Tower.types[t.typeNumber, t.currentLevel + 1].damage + ")";
										sz = gv.font_ingame2.MeasureString(str);
										DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 90 - sz.X + shakeX, GameView.SAFEY + GameView.SHEIGHT - 90 + shakeY));
									}
									//ReloadSpeed
									str = "Reload = " + t.reloadSpeed;
									DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 260 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 74 + shakeY));
									if (t.currentLevel < 4 && Tower.types[t.typeNumber, t.currentLevel + 1].modelNum >= 0)
									{
										str = "(" + Tower.types[t.typeNumber, t.currentLevel + 1].reload + ")";
										sz = gv.font_ingame2.MeasureString(str);
										DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 90 - sz.X + shakeX, GameView.SAFEY + GameView.SHEIGHT - 74 + shakeY));
									}
								}
								break;
							case Tower.TowerType.Actions.NONE:
								break;
						}

						//Selling and building progress bars
						if (t.isSelling || t.buildPercent < 1)
						{
							if (t.isSelling)
							{
								str = "Selling " + (100 - (int)(t.sellPercent * 100)) + "%";
							}
							else
							{
								if (t.currentLevel == 0)
								{
									str = "Building " + (int)(t.buildPercent * 100) + "%";
								}
								else
								{
									str = "Upgrading " + (int)(t.buildPercent * 100) + "%";
								}
							}
							sz = gv.font_ingame2.MeasureString(str);
							DrawHUDString(spriteBatch, gv.font_ingame2, str, new Vector2(GameView.SAFEX + GameView.SWIDTH - 240 + shakeX, GameView.SAFEY + GameView.SHEIGHT - 90 + shakeY));
						}
						spriteBatch.End();
					}

					// Restores the main camera position and target saved before the preview.
					gv.render.positionCamera(camPos.X, camPos.Y, camPos.Z);
					gv.render.pointCamera(camTarg.X, camTarg.Y, camTarg.Z);

					spriteBatch.Begin();
					spriteBatch.End();
					#endregion
					#region WaveAlert
					if (EnemyWave.waveReadyDisplay > 0 && EnemyWave.currentWave >= 0)
					{
						spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

						// waveReadyDisplay drives the banner. Opacity is the value clamped to 0–1,
						// so the text fades as it goes below 1. The excess over 4 sets a zoom of
						// scale × 4 + 1 and a lift of scale × 400 px. For example, at 4.5 the text
						// is 3× size and 200 px higher; at 4 or below it sits at normal size near
						// the centre.
						float alpha = EnemyWave.waveReadyDisplay;
						float scale = EnemyWave.waveReadyDisplay - 4.0f;
						if (scale < 0)
							scale = 0;
						if (alpha < 0)
							alpha = 0;
						if (alpha > 1)
							alpha = 1;

						// The number shown is 1-based. Width is measured after scaling so the text
						// stays centred. Four black copies at ±2 px outline the yellow face, and
						// the wave name is drawn the same way about 40 px lower.
						str = strWave + (EnemyWave.currentWave + 1);
						sz = gv.font_ingameBig.MeasureString(str);
						sz *= scale * 4 + 1;
						spriteBatch.DrawString(gv.font_ingameBig, str, new Vector2(GameView.SAFEX + GameView.SWIDTH / 2 - sz.X / 2 - 2, (GameView.SAFEY + GameView.SHEIGHT / 2 - 38) - (scale * 400)), new Color(Color.Black, alpha), 0, new Vector2(0, 0), scale * 4 + 1, SpriteEffects.None, 0);
						spriteBatch.DrawString(gv.font_ingameBig, str, new Vector2(GameView.SAFEX + GameView.SWIDTH / 2 - sz.X / 2 + 2, (GameView.SAFEY + GameView.SHEIGHT / 2 - 38) - (scale * 400)), new Color(Color.Black, alpha), 0, new Vector2(0, 0), scale * 4 + 1, SpriteEffects.None, 0);
						spriteBatch.DrawString(gv.font_ingameBig, str, new Vector2(GameView.SAFEX + GameView.SWIDTH / 2 - sz.X / 2 - 2, (GameView.SAFEY + GameView.SHEIGHT / 2 - 42) - (scale * 400)), new Color(Color.Black, alpha), 0, new Vector2(0, 0), scale * 4 + 1, SpriteEffects.None, 0);
						spriteBatch.DrawString(gv.font_ingameBig, str, new Vector2(GameView.SAFEX + GameView.SWIDTH / 2 - sz.X / 2 + 2, (GameView.SAFEY + GameView.SHEIGHT / 2 - 42) - (scale * 400)), new Color(Color.Black, alpha), 0, new Vector2(0, 0), scale * 4 + 1, SpriteEffects.None, 0);
						spriteBatch.DrawString(gv.font_ingameBig, str, new Vector2(GameView.SAFEX + GameView.SWIDTH / 2 - sz.X / 2, (GameView.SAFEY + GameView.SHEIGHT / 2 - 40) - (scale * 400)), new Color(Color.Yellow, alpha), 0, new Vector2(0, 0), scale * 4 + 1, SpriteEffects.None, 0);

						str = EnemyWave.waveDef[EnemyWave.currentWave].name;
						sz = gv.font_ingameBig.MeasureString(str);
						sz *= scale * 4 + 1;
						spriteBatch.DrawString(gv.font_ingameBig, str, new Vector2(GameView.SAFEX + GameView.SWIDTH / 2 - sz.X / 2 - 2, (GameView.SAFEY + GameView.SHEIGHT / 2 + 2) - (scale * 400)), new Color(Color.Black, alpha), 0, new Vector2(0, 0), scale * 4 + 1, SpriteEffects.None, 0);
						spriteBatch.DrawString(gv.font_ingameBig, str, new Vector2(GameView.SAFEX + GameView.SWIDTH / 2 - sz.X / 2 + 2, (GameView.SAFEY + GameView.SHEIGHT / 2 + 2) - (scale * 400)), new Color(Color.Black, alpha), 0, new Vector2(0, 0), scale * 4 + 1, SpriteEffects.None, 0);
						spriteBatch.DrawString(gv.font_ingameBig, str, new Vector2(GameView.SAFEX + GameView.SWIDTH / 2 - sz.X / 2 - 2, GameView.SAFEY + GameView.SHEIGHT / 2 - 2 - (scale * 400)), new Color(Color.Black, alpha), 0, new Vector2(0, 0), scale * 4 + 1, SpriteEffects.None, 0);
						spriteBatch.DrawString(gv.font_ingameBig, str, new Vector2(GameView.SAFEX + GameView.SWIDTH / 2 - sz.X / 2 + 2, GameView.SAFEY + GameView.SHEIGHT / 2 - 2 - (scale * 400)), new Color(Color.Black, alpha), 0, new Vector2(0, 0), scale * 4 + 1, SpriteEffects.None, 0);
						spriteBatch.DrawString(gv.font_ingameBig, str, new Vector2(GameView.SAFEX + GameView.SWIDTH / 2 - sz.X / 2, GameView.SAFEY + GameView.SHEIGHT / 2 - (scale * 400)), new Color(Color.Yellow, alpha), 0, new Vector2(0, 0), scale * 4 + 1, SpriteEffects.None, 0);

						spriteBatch.End();
					}
					#endregion
				}
			}
		}
	}
}
