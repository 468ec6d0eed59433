// Stand-in for the XNA 3.1 graphics and threading members that MonoGame (the XNA 4.0 API) dropped and the game
// still calls: each hands on to what MonoGame does instead. Render states map onto BlendState, DepthStencilState
// and RasterizerState; point-sprite settings and clip planes have no equivalent and are only kept; the vertex
// declaration set on the device is the one DrawUserPrimitives draws the game's own vertex structs with.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive
    }

    public class ClipPlane
    {
        public Plane Plane;
        public bool IsEnabled;
    }

    public class VertexStream
    {
        private readonly GraphicsDevice device;

        public VertexStream(GraphicsDevice device)
        {
            this.device = device;
        }

        public void SetSource(VertexBuffer buffer, int offsetInBytes, int vertexStride)
        {
            // MonoGame takes a vertex offset rather than bytes: 96 bytes at a 24-byte stride
            // become vertex 4.
            device.SetVertexBuffer(buffer, offsetInBytes / vertexStride);
        }
    }

    public class RenderState
    {
        private readonly GraphicsDevice device;
        private bool alphaBlendEnable;
        private Blend sourceBlend = Blend.One, destinationBlend = Blend.Zero;
        private bool depthBufferEnable = true, depthBufferWriteEnable = true;
        private CullMode cullMode = CullMode.CullCounterClockwiseFace;
        private FillMode fillMode = FillMode.Solid;
        private readonly Dictionary<(bool, Blend, Blend), BlendState> blendStates = new();
        private readonly Dictionary<(bool, bool), DepthStencilState> depthStates = new();
        private readonly Dictionary<(CullMode, FillMode), RasterizerState> rasterizerStates = new();

        public bool PointSpriteEnable;
        public float PointSize;
        public readonly ClipPlane[] ClipPlanes = { new ClipPlane(), new ClipPlane(), new ClipPlane(), new ClipPlane(), new ClipPlane(), new ClipPlane() };
        public VertexDeclaration VertexDeclaration;

        public RenderState(GraphicsDevice device)
        {
            this.device = device;
        }

        public bool AlphaBlendEnable { get => alphaBlendEnable; set { alphaBlendEnable = value; ApplyBlend(); } }
        public Blend SourceBlend { get => sourceBlend; set { sourceBlend = value; ApplyBlend(); } }
        public Blend DestinationBlend { get => destinationBlend; set { destinationBlend = value; ApplyBlend(); } }
        public bool DepthBufferEnable { get => depthBufferEnable; set { depthBufferEnable = value; ApplyDepth(); } }
        public bool DepthBufferWriteEnable { get => depthBufferWriteEnable; set { depthBufferWriteEnable = value; ApplyDepth(); } }
        public CullMode CullMode { get => cullMode; set { cullMode = value; ApplyRasterizer(); } }
        public FillMode FillMode { get => fillMode; set { fillMode = value; ApplyRasterizer(); } }

        private void ApplyBlend()
        {
            var key = (alphaBlendEnable, sourceBlend, destinationBlend);
            if (!blendStates.TryGetValue(key, out BlendState state))
            {
                state = alphaBlendEnable
                    ? new BlendState { ColorSourceBlend = sourceBlend, AlphaSourceBlend = sourceBlend, ColorDestinationBlend = destinationBlend, AlphaDestinationBlend = destinationBlend }
                    : BlendState.Opaque;
                blendStates[key] = state;
            }
            device.BlendState = state;
        }

        private void ApplyDepth()
        {
            var key = (depthBufferEnable, depthBufferWriteEnable);
            if (!depthStates.TryGetValue(key, out DepthStencilState state))
                depthStates[key] = state = new DepthStencilState { DepthBufferEnable = depthBufferEnable, DepthBufferWriteEnable = depthBufferWriteEnable };
            device.DepthStencilState = state;
        }

        private void ApplyRasterizer()
        {
            var key = (cullMode, fillMode);
            if (!rasterizerStates.TryGetValue(key, out RasterizerState state))
                rasterizerStates[key] = state = new RasterizerState { CullMode = cullMode, FillMode = fillMode };
            device.RasterizerState = state;
        }
    }

    public static class Xna31GraphicsExtensions
    {
        private static readonly ConditionalWeakTable<GraphicsDevice, RenderState> renderStates = new();

        extension(GraphicsDevice device)
        {
            public RenderState RenderState => renderStates.GetValue(device, d => new RenderState(d));

            public VertexDeclaration VertexDeclaration
            {
                get => device.RenderState.VertexDeclaration;
                set => device.RenderState.VertexDeclaration = value;
            }

            // A new one-element array on each call: only stream 0 exists.
            public VertexStream[] Vertices => new[] { new VertexStream(device) };

            public ClipPlane[] ClipPlanes => device.RenderState.ClipPlanes;

            public void SetRenderTarget(int index, RenderTarget2D renderTarget)
            {
                // The index is ignored, so only one render target is bound at a time, where XNA
                // 3.1 bound one per index.
                device.SetRenderTarget(renderTarget);
            }

            public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct
            {
                device.DrawUserPrimitives(primitiveType, vertexData, vertexOffset, primitiveCount, device.VertexDeclaration);
            }
        }

        extension(VertexPositionColor)
        {
            public static int SizeInBytes => VertexPositionColor.VertexDeclaration.VertexStride;
        }

        extension(RenderTarget2D renderTarget)
        {
            public Texture2D GetTexture() => renderTarget;
        }

        extension(Effect effect)
        {
            // Empty: MonoGame effects have no begin or end, and state is applied per pass by
            // EffectPass.Begin.
            public void Begin()
            {
            }

            public void End()
            {
            }

            public Effect Clone(GraphicsDevice device) => effect.Clone();
        }

        extension(EffectPass pass)
        {
            public void Begin() => pass.Apply();

            public void End()
            {
            }
        }

        extension(SpriteBatch spriteBatch)
        {
            public void Begin(SpriteBlendMode blendMode)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, blendMode == SpriteBlendMode.Additive ? BlendState.Additive : blendMode == SpriteBlendMode.None ? BlendState.Opaque : BlendState.AlphaBlend);
            }
        }
    }
}

public static class Xna31ThreadExtensions
{
    extension(Thread thread)
    {
        // Xbox 360 hardware threads: the operating system places threads here.
        public void SetProcessorAffinity(int[] hardwareThreads)
        {
        }
    }
}
