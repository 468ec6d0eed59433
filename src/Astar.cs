using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Invasion_Defender
{
    /// <summary>
    /// Static A* helpers: a reachability check for tower placement and a per-cell direction grid
    /// (pathGrid) that sends every cell toward an exit.
    /// </summary>
    sealed class Astar
    {
        public static GameState gs = null;

        /// <summary>
        /// Offsets for the eight neighbours. For any index, |offx| + |offy| is 1 for straight moves
        /// and 2 for diagonals.
        /// </summary>
        static int[] offx = { -1, 0, 1, -1, 1, -1, 0, 1 };
        static int[] offy = { -1, -1, -1, 0, 0, 1, 1, 1 };
        /// <summary>
        /// Indexed by |dx| + |dy| - 1, so a straight step costs 10 and a diagonal costs 14, roughly
        /// 10 times the square root of 2.
        /// </summary>
        static int[] weights = { 10, 14 };      //horiz/vert and diagonal

        public struct APath
        {
            public int xpos;
            public int ypos;
        };

        /// <summary>
        /// temporary square item used in A* function
        /// </summary>
        public struct ASquare
        {
            public int xpos;
            public int ypos;
            public int parentx;
            public int parenty;

            //used for costs
            public int F;
            public int G;
            public int H;
        }

        private static ASquare createSquareItem(int xpos, int ypos, int parentx, int parenty)
        {
            ASquare returnSquare = new ASquare();
            returnSquare.xpos = xpos;
            returnSquare.ypos = ypos;
            returnSquare.parentx = parentx;
            returnSquare.parenty = parenty;
            return returnSquare;
        }

        //check whether the target of the path is blocked or not
        public static bool isNotBlocked(int x, int y)
        {
            //temp grid without closedlist all-- for this func only
            /////////////////////////////////////////////
            bool[,] targetGrid = new bool[22, 20];

            int i;
            for (i = 0; i < gs.towerData.Count; i++)
            {
                // Snare towers do not block movement; every other tower does.
                if (gs.towerData[i].action != Tower.TowerType.Actions.SNARE)
                    targetGrid[gs.towerData[i].posx + 1, gs.towerData[i].posy] = true;
            }
            int j;

            for (i = 0; i < 20; i++)
            {
                for (j = 0; j < 20; j++)
                {
                    // Row j of gridBlockData is a string whose character i describes column i. "B"
                    // marks a blocked cell.
                    if (gs.gv.gridBlockData[j].Substring(i, 1) == "B")
                        targetGrid[i + 1, j] = true;
                }
            }

            // Both border columns are closed first. The entrance and exit cells are then reopened
            // below, so this order matters.
            for (j = 0; j < 20; j++)
            {
                targetGrid[0, j] = true;
                targetGrid[21, j] = true;
            }


            for (i = 0; i < 4; i++)
            {
                targetGrid[(int)gs.gv.entranceSquares[i].X + 1, (int)gs.gv.entranceSquares[i].Y] = false;
                targetGrid[(int)gs.gv.exitSquares[i].X + 1, (int)gs.gv.exitSquares[i].Y] = false;
            }

            // The candidate cell is treated as occupied, so the result answers whether building at
            // (x, y) would still leave a route.
            targetGrid[x + 1, y] = true; //temporarily set this to be blocked, if the path is blocked we want it to be false!

            /////////////////////////////////////////////

            Vector2 temp = new Vector2(0, (int)gs.gv.entranceSquares[0].Y);

            // usedList is used as a first-in, first-out queue, so this is a breadth-first flood
            // fill. Cells are marked when queued, so no cell is queued twice.
            List<Vector2> usedList = new List<Vector2>();

            //checkpath using target grid
            int[] dx = { -1, 1, 0, 0 };
            int[] dy = { 0, 0, 1, -1 };

            // If the start cell is closed, the fill never runs.
            if (!targetGrid[(int)temp.X, (int)temp.Y])
                usedList.Add(temp);

            while (usedList.Count > 0)
            {
                temp = usedList[0];

                if (targetGrid[(int)temp.X, (int)temp.Y] == false)
                    targetGrid[(int)temp.X, (int)temp.Y] = true;



                for (i = 0; i < 4; i++)
                {
                    int t_x = (int)temp.X + dx[i];
                    int t_y = (int)temp.Y + dy[i];

                    // Neighbours are limited to the 22 x 20 grid. Only the four straight
                    // directions spread the fill.
                    if (t_x < 0 || t_x >= 22) continue;
                    if (t_y < 0 || t_y >= 20) continue;
                    if (targetGrid[t_x, t_y] == false)
                    {
                        targetGrid[t_x, t_y] = true;
                        usedList.Add(new Vector2(t_x, t_y));
                    }
                }


                //remove temp from used list
                usedList.Remove(temp);

            }


            // The exit cell was forced open above. Because visited and blocked share the value
            // true, it reads true only if the fill reached it, provided exitSquares[0] lies in
            // column 21.
            return targetGrid[21, (int)gs.gv.exitSquares[0].Y];

        }

        public static bool pathIsBlocked = true;
        public static object m_lock = new object();

        /// <summary>
        /// Finds the path for an enemy from its current position to the target point using a A* algorithm
        /// </summary>
        /// <param name="e">the enemy to find the path for</param>
        /// <param name="endx">the point to find the path to</param>
        /// <param name="endy">the point to find the path to</param>
        /// <returns>returns a nonsequential list of squares</returns>
        private static List<APath> findThePath(Enemy e, int endx, int endy)
        {
            // Zero tolerance means the search must land exactly on (endx, endy).
            return findThePath(e, endx, endy, 0, 0);
        }

        /// <summary>
        /// Finds the path for an enemy from its current position to the target point using a A* algorithm within a rectangular tolerance
        /// </summary>
        /// <param name="e">the enemy to find the path for</param>
        /// <param name="endx">the point to find the path to</param>
        /// <param name="endy">the point to find the path to</param>
        /// <param name="toleranceX">the acceptable distance from endx to count the path as finished</param>
        /// <param name="toleranceY">the acceptable distance from endy to count the path as finished</param>
        /// <returns>returns a nonsequential list of squares</returns>
        public static List<APath> findThePath(Enemy e, int endx, int endy, int toleranceX, int toleranceY)
        {
            int i, j;

            //create open closed lists
            List<ASquare> openList = new List<ASquare>();
            List<ASquare> closedList = new List<ASquare>();

            //add starting point
            openList.Add(createSquareItem(e.posx, e.posy, -1, -1));

            bool done = false;
            do
            {
                ASquare temp = openList[0];

                //add neighbours
                for (j = 0; j < 8; j++)
                {
                    bool canAddNeighbour = true;

                    //offsets for neighbours to be added
                    i = offx[j];
                    int k = offy[j]; 

                    //if off the side of the map, dont add to open list
                    if (temp.xpos + i < -10 || temp.xpos + i >= Enemy.model.gs.MAPWIDTH + 10)
                        canAddNeighbour = false;
                    if (temp.ypos + k < 0 || temp.ypos + k >= Enemy.model.gs.MAPHEIGHT)
                        canAddNeighbour = false;

                    //if blocked, dont add to open list
                    if (Enemy.model.isSpaceOccupied(temp.xpos + i, temp.ypos + k))
                        canAddNeighbour = false;
                    // A diagonal move is allowed only when both straight cells beside it are free,
                    // so paths never cut a blocked corner.
                    if (Math.Abs(i) + Math.Abs(k) == 2)
                    {
                        if (Enemy.model.isSpaceOccupied(temp.xpos + i, temp.ypos))
                            canAddNeighbour = false;
                        if (Enemy.model.isSpaceOccupied(temp.xpos, temp.ypos + k))
                            canAddNeighbour = false;
                    }

                    //if closedlist has neighbour in it dont add
                    for (int p = 0; p < closedList.Count; p++)
                    {
                        if (temp.xpos + i == closedList[p].xpos && temp.ypos + k == closedList[p].ypos)
                            canAddNeighbour = false;
                    }

                    //if openlist has neighbour, dont add
                    for (int p = 0; p < openList.Count; p++)
                    {
                        if (temp.xpos + i == openList[p].xpos && temp.ypos + k == openList[p].ypos)
                            canAddNeighbour = false;
                    }

                    if (canAddNeighbour)
                        openList.Add(
                            createSquareItem(temp.xpos + i, temp.ypos + k, temp.xpos, temp.ypos)
                        );
                }

                //remove temp from open list
                closedList.Add(openList[0]);
                openList.Remove(openList[0]);

                //if in tolerance
                if (Math.Abs(closedList[closedList.Count - 1].xpos - endx) <= toleranceX && Math.Abs(closedList[closedList.Count - 1].ypos - endy) <= toleranceY)
                    done = true;
                else
                    done = false;

                //recalculate costs
                for (int p = 0; p < openList.Count; p++)
                {
                    ///////////////////////////////
                    //         CALC COSTS
                    ///////////////////////////////
                    ASquare t = openList[p];

                    int cost;

                    //move cost to this point (cost of parent + extra due to this one)
                    if (Math.Abs(t.xpos - t.parentx) + Math.Abs(t.ypos - t.parenty) - 1 >= 0)
                        cost = weights[Math.Abs(t.xpos - t.parentx) + Math.Abs(t.ypos - t.parenty) - 1];
                    else
                        cost = 0; // cost (if its blocked or not) doesnt matter for withe square

                    //estimated cost to end
                    int hCost = (Math.Abs(endx - t.xpos) + Math.Abs(endy - t.ypos)) * 10;

                    //final cost
                    int FCost = cost + hCost;

                    t.F = FCost;
                    t.G = cost;
                    t.H = hCost;
                    openList[p] = t;
                    ///////////////////////////
                }

            } while (!done && openList.Count > 0);

            //if open list ran out before the end was reached, then no path found
            if (!done)
                return null;

            //path is to the wall, no need to retrace path
            return new List<APath>();
        }

        /// <summary>
        /// grid item is used to output a list of path grid directions
        /// </summary>
        public struct GridItem
        {
            public int bestDirX;
            public int bestDirY;
            public bool updateMe;
        }

        /// <summary>
        /// Index x holds map x - 5. Columns to the left of the map therefore sit at indices 0 to 4,
        /// and drawing subtracts 5 again.
        /// </summary>
        public static GridItem[,] pathGrid = new GridItem[80, 80];  //includes outside borders!
        static Enemy pathTester = new Enemy(-1, 8, default(EnemyWave.type));
        private static bool needPathRedo = false;

        /// <summary>
        /// next time updatePathGrid() is called it will recalculate the path grid!
        /// </summary>
        public static void resetPathGrid()
        {
            // Only a flag is set here; the work is deferred to the next updatePathGrid call.
            needPathRedo = true;
        }

        /// <summary>
        /// quicker way of calculating a full grid beginning from the exit point only
        /// </summary>
        public static void updatePathGrid()
        {
            // The whole grid is recomputed only when resetPathGrid has been called since the last
            // rebuild.
            if (needPathRedo)
            {
                // Every cell is marked stale first. Cells that a later path passes through are
                // cleared, so they are not searched again.
                for (int i = 0; i < gs.MAPWIDTH + 10; i++)
                {
                    for (int j = 0; j < gs.MAPHEIGHT; j++)
                    {
                        pathGrid[i, j].updateMe = true;
                    }
                }

                // Starts run from map x -4 to MAPWIDTH + 2.
                for (int i = 1; i < gs.MAPWIDTH + 8; i++)
                {
                    for (int j = 0; j < gs.MAPHEIGHT; j++)
                    {
                        if (pathGrid[i, j].updateMe)
                        {
                            //dont make path from locations beyond the entrances
                            if (i - 5 >= 0 || j == (int)gs.gv.entranceSquares[0].Y || j == (int)gs.gv.entranceSquares[1].Y || j == (int)gs.gv.entranceSquares[2].Y || j == (int)gs.gv.entranceSquares[3].Y ) // wall point to walk through to
                            {

                                //match up entrance and exit for same path finding

                                int exitPoint = (int)gs.gv.exitSquares[0].Y;
                                // Because the last test uses <=, every row at or above
                                // exitSquares[3].Y goes to exit 3, overriding the two checks
                                // before it.
                                if (j == (int)gs.gv.exitSquares[1].Y) exitPoint = (int)gs.gv.exitSquares[1].Y;
                                if (j == (int)gs.gv.exitSquares[2].Y) exitPoint = (int)gs.gv.exitSquares[2].Y;
                                if (j <= (int)gs.gv.exitSquares[3].Y) exitPoint = (int)gs.gv.exitSquares[3].Y;

                                // The target column is exitSquares[0].X + 5 in map coordinates,
                                // which is five cells past the exit column.
                                List<APath> path = findNewPath(i - 5, j, (int)gs.gv.exitSquares[0].X + 5, exitPoint);

                                //if path to exit found, update grid
                                if (path != null)
                                    for (int a = path.Count - 1; a > 0; a--)
                                    {
                                        pathGrid[path[a].xpos + 5, path[a].ypos].updateMe = false;

                                        //apath goes from end to start :/
                                        //set next move being the next item along
                                        pathGrid[path[a].xpos + 5, path[a].ypos].bestDirX = path[a - 1].xpos - path[a].xpos;
                                        pathGrid[path[a].xpos + 5, path[a].ypos].bestDirY = path[a - 1].ypos - path[a].ypos;
                                    }
                            }
                        }
                    }
                }
                // The flag is cleared only after the full pass, so every start cell is processed
                // in one call.
                needPathRedo = false;
            }
        }

        /// <summary>
        /// draws the path grid!
        /// </summary>
        /// <param name="gv"></param>
        public static void drawPathGridInfo(GameView gv)
        {
            //set to 3D view for enemies
            gv.graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;

            for (int i = 0; i < gs.MAPWIDTH + 10; i++)
            {
                for (int j = 0; j < gs.MAPHEIGHT; j++)
                {
                    int dirx = pathGrid[i, j].bestDirX;
                    int diry = pathGrid[i, j].bestDirY;


                    // Any non-zero direction is drawn as an arrow rotated by Atan2(diry, dirx).
                    // Every zero cell gets the small red marker, including cells no path ever
                    // reached.
                    if (Math.Abs(dirx) + Math.Abs(diry) != 0) // not a wall
                    {
                        gv.render.setScale(1f, 1f, 1f);

                        gv.render.setEffect("Textured_2_0");
                        gv.render.setLightAmbient(new Color(new Vector4(0.5f, 0.5f, 0.5f, 1f)));
                        gv.render.setTextureTint(Color.Black);
                        gv.render.setTexture(gv.arrowtile);
                        gv.render.setRotation(0, 0, (float)Math.Atan2(diry, dirx));
                        // i - 5 converts the pathGrid index back to map x.
                        gv.render.DrawPlane(i - 5, j, 0.02f);
                    }
                    else if (dirx == 0 && diry == 0) //end point
                    {
                        gv.render.setScale(0.5f, 0.5f, 0.5f);

                        gv.render.setEffect("Textured_2_0");
                        gv.render.setLightAmbient(new Color(new Vector4(0.5f, 0.5f, 0.5f, 1f)));
                        gv.render.setTextureTint(Color.Red);
                        gv.render.setTexture(gv.arrowtile);
                        gv.render.DrawPlane(i - 5, j, 0.25f);
                    }
                }
            }

            // returns back to weird 2D 3D stuff
            gv.render.resetRotateScale();
        }


        /// <summary>
        /// FOR PATHGRID - A* implementation, optimised to do less stuff
        /// </summary>
        /// <param name="startx"></param>
        /// <param name="starty"></param>
        /// <param name="endx"></param>
        /// <param name="endy"></param>
        /// <returns>an ordered list showing best route</returns>
        private static List<APath> findNewPath(int startx, int starty, int endx, int endy)
        {
            int i, j;

            //create open closed lists
            List<ASquare> openList = new List<ASquare>();
            List<ASquare> closedList = new List<ASquare>();

            //add starting point
            openList.Add(createSquareItem(startx, starty, -1, -1));

            int done = 0;
            do
            {
                ASquare temp = openList[0];

                //add neighbours
                for (j = 0; j < 8; j++)
                {
                    bool canAddNeighbour = true;

                    //offsets for neighbours to be added
                    i = offx[j];
                    int k = offy[j];

                    //if off the side of the map, dont add to open list
                    if (temp.xpos + i <= -6 || temp.xpos + i >= Enemy.model.gs.MAPWIDTH + 6)
                        canAddNeighbour = false;
                    if (temp.ypos + k < 0 || temp.ypos + k >= Enemy.model.gs.MAPHEIGHT)
                        canAddNeighbour = false;

                    //if blocked, dont add to open list
                    if (Enemy.model.isSpaceOccupied(temp.xpos + i, temp.ypos + k))
                        canAddNeighbour = false;
                    if (Math.Abs(i) + Math.Abs(k) == 2)
                    {
                        if (Enemy.model.isSpaceOccupied(temp.xpos + i, temp.ypos))
                            canAddNeighbour = false;
                        if (Enemy.model.isSpaceOccupied(temp.xpos, temp.ypos + k))
                            canAddNeighbour = false;
                    }

                    //if closedlist has neighbour in it dont add, check for removed bits
                    for (int p = 0; p < closedList.Count; p++)
                    {
                        if (temp.xpos + i == closedList[p].xpos && temp.ypos + k == closedList[p].ypos)
                            canAddNeighbour = false;
                    }

                    //if openlist has neighbour, dont add
                    for (int p = 0; p < openList.Count; p++)
                    {
                        if (temp.xpos + i == openList[p].xpos && temp.ypos + k == openList[p].ypos)
                            canAddNeighbour = false;
                    }

                    if (canAddNeighbour)
                        openList.Add(
                            createSquareItem(temp.xpos + i, temp.ypos + k, temp.xpos, temp.ypos)
                        );
                }

                //remove temp from open list
                closedList.Add(openList[0]);

                //check if last item in closedlist is the destination!!

                //destination is reached
                if (Math.Abs(openList[0].xpos - endx) == 0 && Math.Abs(openList[0].ypos - endy) == 0)
                {
                    done = 1;
                }
                else if (!pathGrid[openList[0].xpos + 5, openList[0].ypos].updateMe) // if a path has already been found use that
                {
                    done = 2;
                }
                else
                {
                    done = 0;
                }

                openList.Remove(openList[0]);

                //recalculate costs
                for (int p = 0; p < openList.Count; p++)
                {
                    ///////////////////////////////
                    //         CALC COSTS
                    ///////////////////////////////
                    ASquare t = openList[p];

                    int cost;
                    //move cost to this point (cost of parent + extra due to this one)
                    cost = weights[Math.Abs(t.xpos - t.parentx) + Math.Abs(t.ypos - t.parenty) - 1];
                    // G is the cost of this single step scaled by the square's multiplier. The
                    // parent's cost is not added in.
                    cost = Enemy.model.getSquareCostMultiplier(t.xpos, t.ypos) * cost; //larger cost if bubble inside

                    //estimated cost to end
                    int hCost = (Math.Abs(endx - t.xpos) + Math.Abs(endy - t.ypos)) * 10;

                    //final cost
                    int FCost = cost + hCost;

                    t.F = FCost;
                    t.G = cost;
                    t.H = hCost;
                    openList[p] = t;
                    ///////////////////////////

                }

                //sort open list based off cost
                for (int p = 0; p < openList.Count; p++)
                {
                    for (int j2 = 0; j2 < openList.Count - 1; j2++)
                    {
                        if (openList[j2 + 1].F <= openList[j2].F)
                        {
                            ASquare tmp = openList[j2 + 1];
                            openList[j2 + 1] = openList[j2];
                            openList[j2] = tmp;
                        }
                    }
                }

            }
            while (done == 0 && openList.Count > 0);

            //if open list ran out before the destination was reached, then no path found
            if (done == 0)
                return null;


            // The last closed square is either the destination or the already-pathed square that
            // ended the search.
            ASquare currentSquare = closedList[closedList.Count - 1];
            bool startReached = false;

            List<APath> path = new List<APath>();

            // gets the path, including references directing backwards (x:11,y:8)


            APath p2;




            p2 = new APath();
            while (!startReached)
            {
                int x = currentSquare.parentx;
                int y = currentSquare.parenty;
                // The walk stops after adding the square whose parent is the start, or when the
                // square is the start itself, whose parent is (-1, -1).
                if ((x == startx && y == starty) || (x == -1 && y == -1))
                    startReached = true;

                p2 = new APath();
                p2.xpos = currentSquare.xpos;
                p2.ypos = currentSquare.ypos;

                path.Add(p2);

                //reloop
                for (int l = 0; l < closedList.Count; l++)
                {
                    if (closedList[l].xpos == x && closedList[l].ypos == y)
                    {
                        currentSquare = closedList[l];
                        l = closedList.Count;
                    }
                }
            }
            // The start is appended last. If the start itself met the stop test, it appears twice,
            // and updatePathGrid gives it the direction (0, 0).
            p2.xpos = startx;
            p2.ypos = starty;

            path.Add(p2);

            Console.WriteLine();

            return path;
        }
    }
}
