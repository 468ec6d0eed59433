/*
 * Sets up a numbered level on the shared GameView. One static call loads the level's song and
 * ambient loop through the Game's content manager, builds the terrain model from a slot-indexed
 * texture array, and writes four entrance squares, four exit squares and twenty grid row strings
 * into gv. The grid and square arrays are replaced before the switch runs. A level number without
 * a case is left with those fresh, empty arrays and loads no assets.
 */
using System.Dynamic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Invasion_Defender
{
    class LevelData
    {
        /// <summary>
        /// Only levels 0, 1 and 2 have cases. gv.ingameSongs and gv.TerrainModels must already
        /// exist, because only their first slot is assigned here, which overwrites whatever the
        /// previous level stored there.
        /// </summary>
        public static void loadLevel(int levelNum, GameView gv, Game g)
        {
            // Each level fills slots by fixed index, and not every slot is set. Slot 0 is never
            // loaded, slot 2 stays null in level 2, and slot 7 stays null in level 0, so the array
            // handed to LoadTerrainModel can hold nulls at those positions.
            Texture2D[] textures = new Texture2D[8];
            // These arrays are newly allocated on every call, so nothing from the previous level
            // survives. The grid ends up as 20 row strings of 20 characters each, a 20 by 20
            // layout.
            gv.gridBlockData = new string[20];
            gv.entranceSquares = new Vector2[4];
            gv.exitSquares = new Vector2[4];

            // The cases appear in the order 2, 1, 0, but only the value matters. There is no
            // default, so any other number skips all loading.
            switch (levelNum)
            {
                case 2:

                    gv.ingameSongs[0] = g.Content.Load<Song>("gameTheme1a");
                    gv.ambience = g.Content.Load<SoundEffect>("DockAmbience");

                    textures[6] = g.Content.Load<Texture2D>("lvl1_container_cranes_diff");
                    textures[1] = g.Content.Load<Texture2D>("lvl1_container_terrain");
                    textures[4] = g.Content.Load<Texture2D>("lvl1_container_vicles_diff");
                    textures[3] = g.Content.Load<Texture2D>("lvl1_containerport_container_diff");
                    textures[5] = g.Content.Load<Texture2D>("lvl1_container_enviro_diff");
                    textures[7] = g.Content.Load<Texture2D>("superweapon_diff");


                    gv.TerrainModels[0] = gv.render.LoadTerrainModel("Terrain_Model1", textures);


                    // Entrances sit at x = -1, one column left of column 0, so they lie just off
                    // the grid on the left, in the four adjacent rows 11 down to 8.
                    gv.entranceSquares[0] = new Vector2(-1, 11);
                    gv.entranceSquares[1] = new Vector2(-1, 10);
                    gv.entranceSquares[2] = new Vector2(-1, 9);
                    gv.entranceSquares[3] = new Vector2(-1, 8);

                    // Exits mirror the entrances at x = 20, one past the last column index of 19,
                    // in the same rows 11 to 8.
                    gv.exitSquares[0] = new Vector2(20, 11);
                    gv.exitSquares[1] = new Vector2(20, 10);
                    gv.exitSquares[2] = new Vector2(20, 9);
                    gv.exitSquares[3] = new Vector2(20, 8);




                    // Rows are written from index 19 down to 0. Every row in this level is all
                    // 'X', so this grid contains no other cell character.
                    gv.gridBlockData[19] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[18] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[17] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[16] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[15] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[14] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[13] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[12] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[11] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[10] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[9] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[8] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[7] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[6] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[5] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[4] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[3] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[2] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[1] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[0] = "XXXXXXXXXXXXXXXXXXXX";


                    break;

                case 1:


                    gv.ingameSongs[0] = g.Content.Load<Song>("GameTheme2a");
                    gv.ambience = g.Content.Load<SoundEffect>("CanyonAmbience");

                    // ContentManager caches assets by name, so textures shared between levels,
                    // such as lvl1_container_cranes_diff, come back as the same cached object when
                    // loaded again.
                    textures[6] = g.Content.Load<Texture2D>("lvl1_container_cranes_diff");
                    textures[1] = g.Content.Load<Texture2D>("lvl2_canyon_terrain");
                    textures[2] = g.Content.Load<Texture2D>("lvl2_canyon_enviroment1_texture");
                    textures[4] = g.Content.Load<Texture2D>("lvl1_container_vicles_diff");
                    textures[3] = g.Content.Load<Texture2D>("lvl1_containerport_container_diff");
                    textures[5] = g.Content.Load<Texture2D>("lvl2_canyon-rocks_diff");
                    textures[7] = g.Content.Load<Texture2D>("lvl2_canyon_enviroment2");


                    gv.TerrainModels[0] = gv.render.LoadTerrainModel("Terrain_Model2", textures);


                    // Unlike level 2, entry and exit rows differ here: entrances are at rows 6 to
                    // 3 on the left and exits at rows 14 to 11 on the right, so crossing the grid
                    // also means shifting vertically.
                    gv.entranceSquares[0] = new Vector2(-1, 6);
                    gv.entranceSquares[1] = new Vector2(-1, 5);
                    gv.entranceSquares[2] = new Vector2(-1, 4);
                    gv.entranceSquares[3] = new Vector2(-1, 3);

                    gv.exitSquares[0] = new Vector2(20, 14);
                    gv.exitSquares[1] = new Vector2(20, 13);
                    gv.exitSquares[2] = new Vector2(20, 12);
                    gv.exitSquares[3] = new Vector2(20, 11);


                    // Each string is indexed by column. For example, the 'P' at position 3 of
                    // gridBlockData[16] is the cell at column 3 of row 16. In this level 'B' and
                    // 'P' cells are scattered through the 'X' background.
                    gv.gridBlockData[19] = "XBBBXXBBBXXXXXXXBBBB";
                    gv.gridBlockData[18] = "BXXXXXXXXXXXXXXXBBBB";
                    gv.gridBlockData[17] = "BXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[16] = "BXXPXXXXXXXXBXXXXXXX";
                    gv.gridBlockData[15] = "BBBPBXXXXXXXXXXXBXXX";
                    gv.gridBlockData[14] = "BBBPBXXXXXXXXXXXXXXX";
                    gv.gridBlockData[13] = "BBBPBBBXPXXXBXXXXXXX";
                    gv.gridBlockData[12] = "BBBPBBBBPBXXXXXXXXXX";
                    gv.gridBlockData[11] = "BBBPBBBBPBBBXXXBXXXX";
                    gv.gridBlockData[10] = "BXBPBBBBPBBBXXXXXXXX";
                    gv.gridBlockData[9] = "BXBPBBBBPBBBBXXXXXXX";
                    gv.gridBlockData[8] = "BXXPBBBBPBBBBXXXPXXX";
                    gv.gridBlockData[7] = "XXXPXXXBPBBBBBBBPBBB";
                    gv.gridBlockData[6] = "XXXXXXXXXXXBBBBBPBBB";
                    gv.gridBlockData[5] = "XXXXXXXXXXBBBBBBPBBX";
                    gv.gridBlockData[4] = "XXXXXXXXXXXBBBBBPBXX";
                    gv.gridBlockData[3] = "XXXXXBXXXXXXXXXPPPXX";
                    gv.gridBlockData[2] = "XXXXXXXXXXXXXXXXPXXB";
                    gv.gridBlockData[1] = "BXXXXBBBXXXXXXXXXXXB";
                    gv.gridBlockData[0] = "BBBBBBBBBBBBBBBBBBBB";

                    break;

                case 0:


                    gv.ingameSongs[0] = g.Content.Load<Song>("dancy2");
                    gv.ambience = g.Content.Load<SoundEffect>("FarmAmbience");

                    // The same asset can land in different slots per level:
                    // lvl2_canyon_enviroment2 goes to slot 6 here but to slot 7 in level 1.
                    textures[6] = g.Content.Load<Texture2D>("lvl2_canyon_enviroment2");
                    textures[1] = g.Content.Load<Texture2D>("lvl3_countryside_terrain_texture");
                    textures[4] = g.Content.Load<Texture2D>("lvl1_container_vicles_diff");
                    textures[3] = g.Content.Load<Texture2D>("lvl3_countryside_foilage");
                    textures[2] = g.Content.Load<Texture2D>("lvl3_countryside_wheattiled");
                    textures[5] = g.Content.Load<Texture2D>("lvl2_canyon_enviroment1_texture");

                    gv.TerrainModels[0] = gv.render.LoadTerrainModel("Terrain_Model3", textures);

                    // All four entrances share (-1, 10) and all four exits share (20, 10), so
                    // whichever index is used, the same square is returned.
                    gv.entranceSquares[0] = new Vector2(-1, 10);
                    gv.entranceSquares[1] = new Vector2(-1, 10);
                    gv.entranceSquares[2] = new Vector2(-1, 10);
                    gv.entranceSquares[3] = new Vector2(-1, 10);

                    gv.exitSquares[0] = new Vector2(20, 10);
                    gv.exitSquares[1] = new Vector2(20, 10);
                    gv.exitSquares[2] = new Vector2(20, 10);
                    gv.exitSquares[3] = new Vector2(20, 10);

                    gv.gridBlockData[19] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[18] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[17] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[16] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[15] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[14] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[13] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[12] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[11] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[10] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[9] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[8] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[7] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[6] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[5] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[4] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[3] = "XXXXXXXXXXXXXXXXXXXX";
                    gv.gridBlockData[2] = "XXXXXXXXXXXXXXXXXXXX";
                    // Only the bottom two rows contain 'B' cells: columns 4 to 7 of row 0, and
                    // columns 18 and 19 of rows 0 and 1.
                    gv.gridBlockData[1] = "XXXXXXXXXXXXXXXXXXBB";
                    gv.gridBlockData[0] = "XXXXBBBBXXXXXXXXXXBB";

                    break;
            }

        }
    }
}
