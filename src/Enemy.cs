/*
 * Moves enemy units across the grid map, has them fire at towers, and keeps a shared map of where
 * damage was dealt. StaticUpdate runs once per frame: it updates each enemy, removes those that
 * leave the map or have finished dying, then decays the influence map. Ground units take each step
 * from Astar.pathGrid, while air units fly a straight slope from the entrance row toward the exit
 * row. StartAstarThread runs two background loops, one for path-grid updates and one for tower
 * updates, and both share the static gs. gs, model and resetInfluence must be set up before
 * enemies are built or hurt.
 */
using System;
using System.Threading;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace Invasion_Defender
{
	class Enemy
	{
		/// <summary>
		/// Shared by every enemy; used for tower lookup at a cell, the tower list when firing, and
		/// redoPaths on death.
		/// </summary>
		public static ModelGame model;

		// position
		public int posx, posy;
		/// <summary>
		/// Fractional progress from the current cell toward the next one; the drawn position is pos
		/// + offset.
		/// </summary>
		public float offsetx;
		public float offsety;

		/// <summary>
		/// Step toward the next cell: ground units copy it from the path grid, while air units use
		/// dirx = 1 and a diry slope.
		/// </summary>
		public float dirx;
		public float diry;

		// what it does
		public static int flyingCount;
		public EnemyWave.type type;
		public float speed;
		/// <summary>
		/// Fraction of health left, scaling the health bar; for example 30 of 120 gives 0.25, and
		/// it goes below zero on overkill.
		/// </summary>
		public float health
		{
			get { return (curHealth / maxHealth); }
		}
		public float curHealth;
		public float maxHealth;

		/// <summary>
		/// Seconds until the next firing attempt; it resets to rateOfFire even when the probability
		/// roll skips the shot.
		/// </summary>
		public float reloadTimer;
		public int reward;

		/// <summary>
		/// Squared range avoids a square root per tower; the doubled value only seeds the
		/// nearest-distance bound in UpdateFiring.
		/// </summary>
		public float preCalcRangeSq;
		public float preCalcRangeSqDouble;

		public bool isDying;
		/// <summary>
		/// Rises by 1 on each update while dying, so StaticUpdate removes the enemy on the first
		/// update after its death.
		/// </summary>
		public float deathCycle;
		/// <summary>
		/// A nonzero stunTimer stops movement and firing; stunImmunityTimer counts down only once
		/// the stun has ended.
		/// </summary>
		public float stunTimer, stunImmunityTimer;

		public float currentAngle, targetAngle;

		public static GameState gs;
		public float dotTimer;
		public int dotTicks;
		public float dotDamage;

		public float smokeFireCounter;

		private static Thread	PathFindThread;
		private static Thread   TheTowerThread;
		public static bool redopaths = false;
		private static int processorAffinity;
		/// <summary>
		/// Each loop keeps running only while its static Thread field still refers to itself.
		/// </summary>
		public static void StartAstarThread()
		{
				processorAffinity = 3;

			PathFindThread = new Thread(AstarThread);
			PathFindThread.Priority = ThreadPriority.Normal;
			PathFindThread.Start();

			TheTowerThread = new Thread(TowerThread);
			TheTowerThread.Priority = ThreadPriority.Normal;
			TheTowerThread.Start();


		}
		/// <summary>
		/// Nulling the fields is the stop signal; each loop exits at its next check, and nothing
		/// waits for it here.
		/// </summary>
		public static void StopAstarThread()
		{
			if (PathFindThread != null)
			{
				PathFindThread = null;
			}
			if (TheTowerThread != null)
			{
				TheTowerThread = null;
			}
		}
		/// <summary>
		/// Pinned to hardware thread 5, it runs Tower.StaticUpdate about every 10 ms while the game
		/// is not paused.
		/// </summary>
		public static void TowerThread()
		{
			Thread.CurrentThread.SetProcessorAffinity(new int[] { 5 });

			while (TheTowerThread == Thread.CurrentThread)
			{
				if (!gs.gamePaused)
				{
					Tower.StaticUpdate();
					
				}

				Thread.Sleep(10);
				
			}
		}

		/// <summary>
		/// Sleep(0) only yields, so path-grid updates repeat as fast as the scheduler allows.
		/// </summary>
		public static void AstarThread()
		{


			Thread.CurrentThread.SetProcessorAffinity(new int[] { processorAffinity });
			
			while (PathFindThread == Thread.CurrentThread)
			{
				if (!gs.gamePaused)
				{
					Astar.updatePathGrid();
				}
				Thread.Sleep(0);
			}
		}

		/// <summary>
		/// Each row holds dx, dy and a divisor: orthogonal neighbours get half the damage and
		/// diagonal ones a third.
		/// </summary>
		static int[,] falloff = {
			{-1, 1, 3},
			{0, 1, 2},
			{1, 1, 3},
			{-1, 0, 2},
			{1, 0, 2},
			{-1, -1, 3},
			{0, -1, 2},
			{1, -1, 3},
								
		};
		static private object m_lock = new object();

		public static float[,] influenceMap;
		
		public static float DAMAGE_INFLUENCE = 1f;
		/// <summary>
		/// Init must come after type and position are set, because setNextDirection reads both.
		/// </summary>
		public Enemy(int x, int y, EnemyWave.type etype)
		{

			this.posx = x;
			this.posy = y;
			
			offsetx = 0;
			offsety = 0;
			this.dirx = 0f;
			this.diry = 0f;
			this.type = etype;
			if (type.airUnit)
			{
				// Random.Next excludes its upper bound, so the row ranges from
				// entranceSquares[3].Y - 1 to entranceSquares[0].Y.
				posy = (new Random()).Next((int) gs.gv.entranceSquares[3].Y - 1, (int) gs.gv.entranceSquares[0].Y + 1);
 
			
				// Counts live air units; it goes down on the first lethal hit or when the unit
				// exits the map.
				flyingCount++;
			}
	

			this.speed = type.speed;
			this.reward = type.reward;
			this.maxHealth = type.health;
			this.reloadTimer = 0f;
			this.stunTimer = this.stunImmunityTimer = 0f;
			this.isDying = false;
			this.deathCycle = 0f;
			this.curHealth = maxHealth;
			
			this.preCalcRangeSq = type.range * type.range;
			this.preCalcRangeSqDouble = this.preCalcRangeSq * 2f;

			 
			dotTimer = dotTicks = 0;
			dotDamage = 0;
			smokeFireCounter = 0;
			

			Init();
		}

		public Random rnd = new Random();
		private float delta;
		private void Init()
		{
			this.setNextDirection();
		}
		
		public void setNextDirection()
		{
			if (type.airUnit)
			{
				dirx = 1;
				diry = 0f;
				// Slope per unit of x: entrance row 4 and exit row 14 give diry = 0.5.
				diry = (gs.gv.exitSquares[0].Y -gs.gv.entranceSquares[0].Y) / 20f;
                targetAngle = (float)Math.Atan2(diry, dirx);
				
				return;
			}

			// The path-grid column for map x is x + 5.
			dirx = Astar.pathGrid[posx + 5, posy].bestDirX;
			diry = Astar.pathGrid[posx + 5, posy].bestDirY;
			// When an axis has no movement, its offset is cleared so the unit sits on that axis's
			// cell line.
			if (dirx == 0f)
				offsetx = 0f;

			if (diry == 0f)
				offsety = 0f;

			targetAngle = (float)Math.Atan2(diry, dirx);

		}
		float shortestAngle;
		
		/// <summary>
		/// Adds the damage to the influence map (only while inside the map), credits the shooter's
		/// deadliness, and at zero health or less plays the death effects.
		/// </summary>
		public void loseHealth(float amount, Tower shooter)
		{
			this.curHealth -= amount;
			int posx = this.posx;
			int posy = this.posy;
			if (posx >= 0 && posx < gs.MAPWIDTH && posy >= 0 && posy < gs.MAPHEIGHT)
			{

			// For example, amount 6 adds 6 to the cell, 3 to orthogonal neighbours and 2 to
			// diagonal ones.
			influenceMap[posx, posy] += amount * DAMAGE_INFLUENCE;
			for (int a = 0; a < 8; a++)
			{
				if (posx + falloff[a, 0] >= 0 && posx + falloff[a, 0] < gs.MAPWIDTH && posy + falloff[a, 1] >= 0 && posy + falloff[a, 1] < gs.MAPHEIGHT)
					influenceMap[posx + falloff[a, 0], posy + falloff[a, 1]] += ((amount * DAMAGE_INFLUENCE) / falloff[a, 2]);
			}
			}

			if (shooter != null)
			{
				shooter.deadliness += amount * DAMAGE_INFLUENCE;
			}


			// kill them?
			if (this.curHealth <= 0f)
			{

				Particles.AddBurstType2(2, new Vector3(this.posx + this.offsetx, this.posy + this.offsety, type.airUnit ? 4.7f : 1.0f), new Vector3(0.05f, 0.05f, 0f), 12, 0.7f, 2f, false);
				Particles.AddBurstType5(8, 2, new Vector3(this.posx + this.offsetx, this.posy + this.offsety, type.airUnit ? 4.7f : 1.0f), 12, 0.7f, 2f, true, false);

				if (!type.airUnit)
					gs.mGame.decalList.Add(new Vector3(this.posx + this.offsetx, this.posy + this.offsety, (float)new Random(DateTime.Now.Millisecond).NextDouble() * MathHelper.Pi * 2));
				else
				{
					// The isDying check keeps repeated hits on a dying air unit from counting it
					// down twice; the effects and redoPaths still repeat.
					if (!isDying)
						flyingCount--;
				}
				this.isDying = true;
				try
				{
					Sound.Play("explode1", gs.soundVolume);
				}
				catch
				{
				}
				model.redoPaths();
			}
		}

		/// <summary>
		/// Deals 3x at once, then 15 ticks of amount: the first after 0.5 s, then one each second.
		/// Amount 2 gives 6 now plus 30 over time. A new call restarts the ticks.
		/// </summary>
		public void DoDOT(float amount)
		{
			loseHealth(amount * 3, null);
			dotTicks = 15;
			dotTimer = 1f / 2f;
			dotDamage = amount;
		}

		/// <summary>
		/// Each cell decays by 0.5 per second of game time, clamped at zero, so a cell at 6 empties
		/// in 12 s.
		/// </summary>
		public static void updateInfluenceMap(GameTime gameTime)
		{
			for (int x = 0; x < gs.MAPWIDTH; x++)
				for (int y = 0; y < gs.MAPHEIGHT; y++)
				{
					influenceMap[x, y] -= (gameTime.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond) / 2f;
					if (influenceMap[x, y] < 0)
					{
						influenceMap[x, y] = 0;
					}
				}
		}

		/// <summary>
		/// Must run before loseHealth or updateInfluenceMap, since both index this array.
		/// </summary>
		public static void resetInfluence()
		{

			influenceMap = new float[gs.MAPWIDTH, gs.MAPHEIGHT];
			for (int x = 0; x < gs.MAPWIDTH; x++)
				for (int y = 0; y < gs.MAPHEIGHT; y++)
				{
					influenceMap[x, y] = 0;
				}

		}

		/// <summary>
		/// Debug overlay: path-grid info, then each cell's truncated influence and each tower's
		/// deadliness, each drawn over a black copy offset by one pixel.
		/// </summary>
		public static void drawInfluenceValues(GameView gv, SpriteBatch sb)
		{
			Astar.drawPathGridInfo(gv);
			for (int x = 0; x < gs.MAPWIDTH; x++)
				for (int y = 0; y < gs.MAPHEIGHT; y++)
				{
					string t = ((int)influenceMap[x, y]).ToString();
					Vector3 zz = gv.graphics.GraphicsDevice.Viewport.Project(new Vector3(x - 0.2f, y + 0.2f, 0.5f), gv.render.projectionMatrix, gv.render.viewMatrix, Matrix.Identity);
					sb.DrawString(gv.font_ingame3, t, new Vector2(zz.X + 1, zz.Y + 1), Color.Black);
					sb.DrawString(gv.font_ingame3, t, new Vector2(zz.X, zz.Y), Color.White);
				}
			foreach (Tower tower in gs.towerData)
			{
				string t = ((int)tower.deadliness).ToString();
				Vector3 zz = gv.graphics.GraphicsDevice.Viewport.Project(new Vector3(tower.posx - 0.2f, tower.posy + 0.5f, 0.5f), gv.render.projectionMatrix, gv.render.viewMatrix, Matrix.Identity);
				sb.DrawString(gv.font_ingame3, t, new Vector2(zz.X + 1, zz.Y + 1), Color.Black);
				sb.DrawString(gv.font_ingame3, t, new Vector2(zz.X, zz.Y), Color.Yellow);
			}
		}

		private void DyingUpdate(GameTime time)
		{
			this.deathCycle += 1f;
		}
		public void Update(GameTime time)
		{
			if (this.isDying)
			{
				DyingUpdate(time);
				return;
			}

			// Frame time in seconds; every timer below counts down in seconds.
			delta = time.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond;
			smokeFireCounter -= delta;
			// The difference is wrapped into about [-pi, pi] so the turn goes the short way, and
			// the turn is 10 x difference x delta. A 1 rad gap at 1/60 s turns about 0.167 rad.
			targetAngle = targetAngle % MathHelper.TwoPi;
			currentAngle = currentAngle % MathHelper.TwoPi;
			shortestAngle = targetAngle - currentAngle;
			if (shortestAngle > MathHelper.Pi)
				shortestAngle = shortestAngle - MathHelper.TwoPi;
			if (shortestAngle < -MathHelper.Pi)
				shortestAngle = shortestAngle + MathHelper.TwoPi;

			if (shortestAngle < 0)
				currentAngle += shortestAngle * delta * 10;

			if (shortestAngle > 0)
				currentAngle += shortestAngle * delta * 10;


			if (stunTimer == 0f)
			{
				float mod = 1;

				// A finished snare tower not being sold, on this cell or the next, scales speed by
				// its projectileDamage and loses 0.5 health per second. The next cell's tower wins
				// if both exist.
				Tower src = model.whatTowerIsHere(posx, posy);
				Tower dst = model.whatTowerIsHere(posx + (int)dirx, posy + (int)diry);

				if (src != null && src.action == Tower.TowerType.Actions.SNARE && !src.isSelling && src.buildPercent == 1)
				{
					mod = src.projectileDamage;
					src.currentHealth -= (time.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond) * .5f;
				}
				if (dst != null && dst.action == Tower.TowerType.Actions.SNARE && !dst.isSelling && dst.buildPercent == 1)
				{
					mod = dst.projectileDamage;
					dst.currentHealth -= (time.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond) * .5f;
				}

				this.offsetx += (time.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond) * this.speed * this.dirx * mod;
				this.offsety += (time.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond) * this.speed * this.diry * mod;

				if (!type.airUnit)
				{
					// A ground unit steps when its offset passes the direction on each moving axis
					// (both axes for diagonals), or at once when it has no direction, so an idle
					// unit asks again each frame. Subtracting dir keeps any overshoot.
					if (dirx != 0 && diry == 0 && (Math.Abs(offsetx) > Math.Abs(dirx)) ||
					  diry != 0 && dirx == 0 && (Math.Abs(offsety) > Math.Abs(diry)) ||
					  diry != 0 && dirx != 0 && (Math.Abs(offsety) > Math.Abs(diry)) && (Math.Abs(offsetx) > Math.Abs(dirx)) ||
					  (dirx == 0 && diry == 0))
					{
						posx += (int)dirx;
						posy += (int)diry;
						offsetx -= dirx;
						offsety -= diry;
						setNextDirection();
					}
				}
				else
				{
					// Air units step one cell each time an offset passes plus or minus 1, and
					// recompute their slope after each step.
					if (offsetx >= 1f)
					{
						posx += 1;
						offsetx -= 1;
						setNextDirection();
					}
					if (offsetx <= -1f)
					{
						posx -= 1;
						offsetx += 1;
						setNextDirection();
					}
					if (offsety >= 1f)
					{
						posy += 1;
						offsety -= 1;
						setNextDirection();
					}
					if (offsety <= -1f)
					{
						posy -= 1;
						offsety += 1;
						setNextDirection();
					}
				}

				this.UpdateFiring(time);
			}
			else
			{
				this.stunTimer -= time.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond;
				if (this.stunTimer < 0f)
				{
					this.stunTimer = 0f;
				}
			}
			if (this.stunTimer == 0f && this.stunImmunityTimer > 0f)
			{
				this.stunImmunityTimer -= time.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond;
				if (this.stunImmunityTimer < 0f)
				{
					this.stunImmunityTimer = 0f;
				}
			}

			// DOT damage ticks even while stunned.
			if (dotTicks > 0)
			{
				dotTimer -= delta;
				if (dotTimer < 0)
				{
					dotTimer = 1f;
					dotTicks--;
					loseHealth(dotDamage,null);
				}

				// Emits fire particles only while DOT is active; the counter is reset to 0.05 s
				// below, capping the rate at about 20 per second.
				if (smokeFireCounter <= 0)
				{
					Particles.ParticleDef d = new Particles.ParticleDef(gs.gv.fire1, new Vector3(0f, 0f, 0.3f), -0.85f, 0.3f, 0.05f, 2.5f, 0f);
					d.displayType = 0;
					Particles.Add(4, new Vector3(posx + offsetx, posy + offsety, type.airUnit ? 3.2f : 0.9f), d, Particles.NOGEN, 0);
				}
			}
			if (smokeFireCounter < 0)
			{
				smokeFireCounter = .05f;
			}

		}
		/// <summary>
		/// Picks the in-range tower with the highest deadliness divided by health fraction, with
		/// ties going to the nearer tower. Deadliness 10 scores 10 at full health and 20 at half
		/// health. A zero score still beats the initial -1.
		/// </summary>
		public void UpdateFiring(GameTime gameTime)
		{
			this.reloadTimer -= gameTime.ElapsedGameTime.Ticks / (float)TimeSpan.TicksPerSecond;
			if (this.reloadTimer > 0f)
			{
				return;
			}
			this.reloadTimer = this.type.rateOfFire;
			if (rnd.NextDouble() > this.type.fireProbability)
			{
				return;
			}

			int i=0;
			float furthestDistanceSq = preCalcRangeSqDouble;
			float highestScore = -1f;
			Tower bestTower = null;
			for (i = 0; i < model.gs.towerData.Count; i++)
			{
				float distanceSq = Vector2.DistanceSquared(new Vector2(model.gs.towerData[i].posx, model.gs.towerData[i].posy), new Vector2(posx + offsetx, posy + offsety));
				float score = model.gs.towerData[i].deadliness / (model.gs.towerData[i].currentHealth / model.gs.towerData[i].maxHealth);
				if ((((score > highestScore)
					  && (distanceSq <= preCalcRangeSq))
				   || ((score == highestScore)
					  && (distanceSq <= preCalcRangeSq) && (distanceSq < furthestDistanceSq))))
				{
					bestTower = model.gs.towerData[i];
					furthestDistanceSq = distanceSq;
					highestScore = score;
				}

			}
			if (bestTower == null)
			{
				return;
			}

			if (bestTower != null)
			{
				// atan2 points from the enemy to the tower; adding pi gives the opposite
				// direction.
				float angle = (float)Math.Atan2(bestTower.posy - (posy + offsety), bestTower.posx - (posx + offsetx)) + MathHelper.Pi;
				int projType = this.type.projectileId;
				model.gs.projectileData.Add(new Projectile(bestTower, this.posx, this.posy, angle, this, 0.05f, this.type.damage, projType, false));
				// Projectile type 0 plays shoot1, type 1 plays shoot2, and other types play no
				// sound.
				switch (projType)
				{
					case 0:
						Sound.Play("shoot1", gs.soundVolume);
						return;
					case 1:
						break;
					default:
						return;
				}
				Sound.Play("shoot2", gs.soundVolume);
			}
		}

		/// <summary>
		/// Enemies that pass MAPWIDTH + 3 cost a life and take their projectiles with them. Enemies
		/// that finished dying pay their reward and add (waveNumber + 1) x 10, or x 15 in hardcore,
		/// so wave index 2 gives 30 or 45. Exceptions for one enemy are swallowed.
		/// </summary>
		public static void StaticUpdate(GameTime gameTime)
		{
		
			for (int i = 0; i < gs.enemyData.Count; i++)
			{
				try
				{
					gs.enemyData[i].Update(gameTime);

					if (gs.enemyData[i].posx >= gs.MAPWIDTH + 3)
					{
						gs.gv.game.rText.Add(new RiseText(gs.gv, new Vector3(gs.enemyData[i].posx, gs.enemyData[i].posy, 1f), "-1", Color.Red));


						gs.loseALife();
						if (gs.enemyData[i].type.airUnit)
							flyingCount--;
						for (int j = 0; j < gs.projectileData.Count; j++)
						{
							if (gs.projectileData[j].target == gs.enemyData[i])
							{
								gs.projectileData.RemoveAt(j);
								j--;
							}
						}
						gs.enemyData.Remove(gs.enemyData[i]);
						// Steps the index back because the list shifted left.
						i--;
					}
					else if (gs.enemyData[i].isDying && (gs.enemyData[i].deathCycle >= 1f))
					{
						gs.gv.game.rText.Add(new RiseText(gs.gv, new Vector3(gs.enemyData[i].posx, gs.enemyData[i].posy, 1f), "+" + gs.enemyData[i].reward, Color.Yellow));
						gs.earnCash(gs.enemyData[i].reward);
						gs.score += (gs.enemyData[i].type.waveNumber + 1) * (gs.isHardcore ? 15 : 10);
						gs.enemyData.RemoveAt(i);
						i--;

						// achievements
						if (!gs.isTutorial)
						{
							SaveData.currentStats.enemyDestroyedCount++;
							SaveData.CheckStats();
						}
					}
				}
				catch
				{
				}
			}
			// Decay runs once per frame, after every enemy has added its damage.
			updateInfluenceMap(gameTime);
		}


		/// <summary>
		/// Draws the batched enemy models, then, outside the shadow pass, a red bar 0.6 x
		/// health-fraction wide above each live enemy, turned against the camera rotation.
		/// </summary>
		public static void Draw(GameState gs, bool shadow)
		{

		

			gs.gv.render.setLightDirection(new Vector3(0.7f, -1f, 0.7f));
			
			gs.gv.render.DrawEnemiesStateBatched(ref gs.enemyData, ref gs.gv, ref gs ); 
			

			
			for (int z = 0; z < gs.enemyData.Count; z++)
			{
				if (!gs.enemyData[z].isDying && !shadow)
				{
						
					gs.gv.render.setEffect("Colored");
					gs.gv.render.setLightAmbient(new Color(new Vector4(1, 1, 1, 1)));
					gs.gv.render.setLightDirection(new Vector3(0.7f, -1, 0.7f));

					
					float percentHealth = gs.enemyData[z].health;
					gs.gv.render.setScale(0.6f * percentHealth, 0.05f, 0.05f);
					gs.gv.render.setRotation(0, 0, MathHelper.ToRadians(gs.cameraRotate) * -1);
					gs.gv.render.setTextureTint(Color.Red);
					gs.gv.render.DrawCube(gs.enemyData[z].posx + gs.enemyData[z].offsetx, gs.enemyData[z].posy + gs.enemyData[z].offsety, gs.enemyData[z].type.airUnit ? 5.0f : 1.7f, false);
				}
			}


			
			
		}
	}
}
