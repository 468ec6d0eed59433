/*
 * Runs one of three timed attacks, chosen by level: 1 drops 40 staggered strikes on random grid
 * cells, 2 drops a row of 20 strikes that each damage one column of enemies for two seconds, and 3
 * is a single blast that hits every enemy and then counts down. The constructor places the
 * strikes, Update moves them by elapsed seconds, and Draw spawns particles and applies the
 * impacts, so impact damage lands only when Draw runs. Each level's Draw sets weaponComplete when
 * its strikes are finished. nukeTimer is static, so every instance shares it and each new weapon
 * resets it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace Invasion_Defender
{
    class SuperWeapon
    {
	    Random rnd;
	    Vector3[] strikeLocations;
	    public int weaponLevel;
        float[] weaponEffectTimer;
	    public bool weaponComplete;
	    public static float nukeTimer;
	    float weaponTimer;
	    int weaponStage;
	    public SuperWeapon(int level, GameState gs)
	    {
		    rnd = new Random(DateTime.Now.Millisecond);
		    weaponLevel = level;
		    weaponComplete = false;
		    nukeTimer = 0;
		    switch(level){
			    case 1: //Angel Storm
				    strikeLocations = new Vector3[40];
				    //create potential strike locations
				    for(int s = 0; s < 40; s ++){
					    int px;
					    int py;
					    do{
						    px = rnd.Next(0,20);
						    py = rnd.Next(0,20);
					    }while(gs.gv.gridBlockData[py].Substring(px,1)=="B");
					    // Strike s starts 10+8s above and beside its cell on every axis, and all
					    // three axes fall at the same rate, so it lands near (px, py). For
					    // example, s=0 lands after about 0.6 s and s=39 after about 20 s at 16
					    // units per second.
					    strikeLocations[s] = new Vector3(px+10+s*8,py+10+s*8,10+s*8);
				    }
				    break;
			    case 2: //Carpet Bomb
				    strikeLocations = new Vector3[20];
                    weaponEffectTimer = new float[20];
				    //create potential strike locations
				    for(int a = 0; a < 20; a ++){
					    // X reduces to 28+a and Z to 10+2a. Because X and Z fall together, strike
					    // a lands near X = 18.5-a, Y = 10, and each strike lands about 1/6 s after
					    // the previous one.
					    strikeLocations[a] = new Vector3(18-a+10+a*2,10,10+a*2);
				    }
				    break;
			    case 3: //Tactical Nuke
				    strikeLocations = new Vector3[1];
				    strikeLocations[0] = new Vector3(10,10,20);
				    weaponTimer = 0;
				    weaponStage = 0;
				    break;
		    }
	    }
	    public void Update(GameState gs, GameTime time){
		    // Converts elapsed ticks to seconds, e.g. 166667 ticks gives about 0.0167 at 60 frames
		    // per second.
		    float delta = (float)(time.ElapsedGameTime.Ticks / (double)TimeSpan.TicksPerSecond);
		    switch(weaponLevel){
			    case 1:
				    UpdateAS(gs, delta);
				    break;
			    case 2:
				    UpdateCB(gs, delta);
				    break;
			    case 3:
				    UpdateTN(gs, delta);
				    break;
		    }
	    }
	    void UpdateAS(GameState gs, float delta){
		    for(int a = 0; a < 40; a ++){
			    // A Z of -100 means Draw has already detonated this strike, which stops its
			    // movement.
			    if(strikeLocations[a].Z>-100){
				    strikeLocations[a].Z -= delta * 16;
				    strikeLocations[a].Y -= delta * 16;
				    strikeLocations[a].X -= delta * 16;
			    }
		    }
	    }
	    void UpdateCB(GameState gs, float delta){
		    for(int a = 0; a < 20; a ++){
			    if(strikeLocations[a].Z>-100){
				    strikeLocations[a].Z -= delta * 12;
				    strikeLocations[a].X -= delta * 12;
			    }
                else
                {
                    // After landing, each enemy whose truncated X equals the strike's truncated X
                    // loses 1250 health per second, for two seconds.
                    if (weaponEffectTimer[a] < 2.0f)
                    {
                        for (int b = 0; b < gs.enemyData.Count; b++)
                        {
                            if ((int)(gs.enemyData[b].posx + gs.enemyData[b].offsetx) == (int)strikeLocations[a].X)
                            {
                                gs.enemyData[b].loseHealth(1250 * delta, null);
                            }
                        }
                    }
                    weaponEffectTimer[a] += delta;
                }
		    }
	    }
	    void UpdateTN(GameState gs, float delta){
		    if(weaponStage==0){
			    // The nuke falls from Z=20 at 12 per second, about 1.6 s. After Draw detonates it,
			    // only weaponTimer advances.
			    strikeLocations[0].Z -= delta * 12;
			    return;
		    }
		    weaponTimer += delta;
	    }
	    public void Draw(GameState gs, GameView gv){
		    switch(weaponLevel){
			    case 1:
				    DrawAS(gs, gv);
				    break;
			    case 2:
				    DrawCB(gs, gv);
				    break;
			    case 3:
				    DrawTN(gs, gv);
				    break;
		    }
	    }
	    void DrawAS(GameState gs, GameView gv){
		    int c = 0;
		    for(int a = 0; a < 40; a ++){
			    if(strikeLocations[a].Z > -100){
				    Particles.addFastParticleAdditive(2,1,strikeLocations[a],new Vector3(0,0,0),-0.1f,6,0);
				    if(strikeLocations[a].Z<0.5f){
					    Particles.AddBurstType2(4,strikeLocations[a], new Vector3(0.05f,0.05f,0.2f), 15,1,3,true);
					    Particles.AddBurstType5(8,2,strikeLocations[a],12,0.7f,2,true,false);
					    strikeLocations[a].Z = -100;
					    // The decal's Z holds a random rotation angle between 0 and 2π.
					    gs.mGame.decalList.Add(new Vector3(strikeLocations[a].X,strikeLocations[a].Y,(float)new Random(DateTime.Now.Millisecond).NextDouble()*(float)Math.PI*2));
					    Sound.Play("explode1",gs.soundVolume);
					    HudView.hudShakeTime = 0.25f;
					    int b;
					    // The blast radius is about 3.46. Damage falls off linearly: at the center
					    // it is 1000, and an enemy at dx=2, dy=0 takes 1000×(1-4/12) ≈ 667. Dying
					    // enemies are skipped.
					    float distSqr = 12;
					    float dx;
					    float dy;
					    float factor;
                        for (b = 0; b < gs.enemyData.Count; b++)
                        {
                            dx = (gs.enemyData[b].posx + gs.enemyData[b].offsetx) - strikeLocations[a].X;
                            dy = (gs.enemyData[b].posy + gs.enemyData[b].offsety) - strikeLocations[a].Y;
						    if((dx*dx+dy*dy<distSqr) && !gs.enemyData[b].isDying){
							    factor = 1-(Math.Abs(dx*dx)+Math.Abs(dy*dy))/distSqr;
							    gs.enemyData[b].loseHealth(1000*factor,null);
						    }
					    }
				    }
			    }else{
				    c ++;
			    }
		    }
		    weaponComplete = c == strikeLocations.Length;
	    }
	    void DrawCB(GameState gs, GameView gv){
		    int c = 0;
		    for(int a = 0; a < 20; a ++){
			    if(strikeLocations[a].Z > -100){
				    Particles.addFastParticleAdditive(2,1,strikeLocations[a],new Vector3(0,0,0),-0.1f,6,0);
				    if(strikeLocations[a].Z<0.5f){
					    strikeLocations[a].Z = -100;
					    Sound.Play("explode1",gs.soundVolume);
					    HudView.hudShakeTime = 0.5f;
					    weaponEffectTimer[a] = 0;
				    }
			    }else{
				    if(weaponEffectTimer[a] < 2){
					    // The strike's Z is -100 here, so adding 100.5 draws the fire at ground
					    // height 0.5.
					    Particles.AddBurstType2(rnd.Next(2)==0?2:4,strikeLocations[a] + new Vector3(0,0,100.5f),new Vector3(0,1,0),2,5.7f,8, true);
				    }else{
					    c ++;
				    }
			    }
		    }
		    // Finished only when all 20 strikes have burned for their full two seconds.
		    weaponComplete = c == strikeLocations.Length;
	    }
	    void DrawTN(GameState gs, GameView gv){
		    if(weaponStage==0){
			    Particles.addFastParticleAdditive(2,1,strikeLocations[0],new Vector3(0,0,0),-0.1f,8,0);
			    if(strikeLocations[0].Z<0.5f){
				    // Clamping Z keeps the blast on the ground. Moving to stage 1 stops the
				    // descent and starts weaponTimer.
				    strikeLocations[0].Z = 0.5f;
				    Particles.AddBurstType2(4,strikeLocations[0],new Vector3(0.2f,0.2f,0.2f),20,0.7f,6,true);
				    Particles.AddBurstType2(2,strikeLocations[0],new Vector3(0.05f,0.05f,0f),35,1.5f,8,false);
				    Sound.Play("explode1",gs.soundVolume);
				    HudView.hudShakeTime = 0.5f;
				    Particles.AddBurstType2(2,strikeLocations[0],new Vector3(1,1,0),120,6.7f,10,false);
				    weaponStage = 1;
			    }
		    }
		    if(weaponStage==1){
			    int color = rnd.Next(2)==0?2:4;
			    Particles.AddBurstType2(color,strikeLocations[0],new Vector3(1,1,0),120,7.7f,10,true);
			    // The last argument grows from 0 to 1.5 as weaponTimer reaches 1 s.
			    Particles.addFastParticleAdditive(color,10,strikeLocations[0], new Vector3(0,0,0),-0.2f,20,1.5f*weaponTimer);
			    // The main hit happens once: every enemy gets 20 ticks of 250 damage over time
			    // plus 6000 damage at once.
			    if(weaponTimer>1.0f){
				    Sound.Play("explode1",gs.soundVolume);
				    HudView.hudShakeTime = 6f;
				    Particles.AddBurstType2(2,strikeLocations[0]+new Vector3(0,0,2.5f),new Vector3(1,1,1),60,0.7f,6,true);
				    nukeTimer = 7.0f;
				    weaponStage++;
				    int b;
				    for(b = 0; b < gs.enemyData.Count; b++){
					    gs.enemyData[b].dotTimer = 0;
					    gs.enemyData[b].dotTicks = 20;
					    gs.enemyData[b].dotDamage = 250;
					    gs.enemyData[b].loseHealth(6000,null);
				    }
			    }
		    }
		    if(weaponStage==2){
			    // nukeTimer counts down from about 7 to 0 while weaponTimer goes from 1 to 8 s,
			    // then the weapon is marked complete.
			    nukeTimer = 8-weaponTimer;
			    if(weaponTimer>8){
				    nukeTimer = 0;
				    weaponStage++;
				    weaponComplete = true;
			    }
		    }
	    }
    }
}
