/*
 * Builds a red cube, centred on the origin with corners at plus or minus one on each axis, and
 * draws it as an indexed triangle list. The constructor only stores the game and graphics manager;
 * Initialize fills the vertex and index buffers on the graphics device, so it must run after the
 * device exists and before any DrawCube call. DrawCube binds those buffers and issues one draw for
 * all twelve triangles.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace Invasion_Defender
{
    class Primitive
    {
        Game targetGame;
        GraphicsDeviceManager graphics;




        // cube stuff:
        private VertexPositionColor[] cubeVertices;
        VertexDeclaration cubeVertexDec;
        IndexBuffer cubeIndexBuffer;
        VertexBuffer cubeVertexBuffer;
        int[] cubeIndices;

        /// <summary>
        /// Creates no graphics resources; those wait for Initialize.
        /// </summary>
        public Primitive(Game g, GraphicsDeviceManager gdm)
        {
            targetGame = g;
            graphics = gdm;
        }

        public void Initialize()
        {
            SetUpCubeVertices();
        }
        private void SetUpCubeVertices()
        {
            // Eight corners, so each edge is two units long.
            cubeVertices = new VertexPositionColor[8];
            cubeVertices[0].Position = new Vector3(1, 1, -1);
            cubeVertices[1].Position = new Vector3(1, -1, -1);
            cubeVertices[2].Position = new Vector3(-1, -1, -1);
            cubeVertices[3].Position = new Vector3(-1, 1, -1);
            cubeVertices[4].Position = new Vector3(1, 1, 1);
            cubeVertices[5].Position = new Vector3(1, -1, 1);
            cubeVertices[6].Position = new Vector3(-1, -1, 1);
            cubeVertices[7].Position = new Vector3(-1, 1, 1);

            for (int x = 0; x < 8; x++)
            {
                cubeVertices[x].Color = Color.Red;
            }

            // Thirty-six indices forming two triangles for each of the six faces.
            cubeIndices = new int[]{   0,3,1, 
                                   1,3,2,  
                                   0,4,3,  
                                   3,4,7,
                                   5,4,0,
                                   5,0,1,
                                   6,7,4,
                                   6,4,5,
                                   3,7,6,
                                   3,6,2,
                                   1,2,6,
                                   1,6,5 };

            cubeVertexDec = VertexPositionColor.VertexDeclaration;
            cubeVertexBuffer = new VertexBuffer(graphics.GraphicsDevice,
                cubeVertexDec, cubeVertices.Length, BufferUsage.WriteOnly);
            cubeVertexBuffer.SetData<VertexPositionColor>(cubeVertices);
            // Uses 32-bit indices because the index array is typed int.
            cubeIndexBuffer = new IndexBuffer(graphics.GraphicsDevice, typeof(int),
                    cubeIndices.Length, BufferUsage.WriteOnly);
            cubeIndexBuffer.SetData(cubeIndices);

        }


        public void DrawCube()
        {
            // Binds the declaration, index buffer and vertex stream before drawing, using the
            // VertexPositionColor size as the stride between vertices.
            graphics.GraphicsDevice.VertexDeclaration = cubeVertexDec;
            graphics.GraphicsDevice.Indices = cubeIndexBuffer;
            graphics.GraphicsDevice.Vertices[0].SetSource(cubeVertexBuffer, 0,
                                                     VertexPositionColor.SizeInBytes);
            // Draws 8 vertices and 36 / 3 = 12 triangles.
            graphics.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0,
                cubeVertices.Length, 0, cubeIndices.Length / 3);


        }








        // end of Primitive class:
    }
}
