// Stand-in for SlimDX.Direct3D9 (SlimDX is not served here): a device that takes the calls and
// draws nothing. A texture reads its image only to know its size. Where real SlimDX sets a
// transform matrix on the sprite, Sprite.Draw here takes the placement itself: the screen
// rectangle and the turn about its centre. Only the members that the engine calls.
namespace SlimDX.Direct3D9
{
    using System;
    using System.Drawing;
    using System.IO;

    public enum DeviceType { Hardware = 1 }

    public enum CreateFlags { SoftwareVertexProcessing = 32 }

    public enum ClearFlags { Target = 1 }

    public enum SpriteFlags { AlphaBlend = 16 }

    public class Direct3D : IDisposable
    {
        public void Dispose() { }
    }

    public class PresentParameters
    {
        public int BackBufferWidth;
        public int BackBufferHeight;
        public bool Windowed;
    }

    public class Device : IDisposable
    {
        public Device(Direct3D direct3D, int adapter, DeviceType deviceType, IntPtr controlHandle,
            CreateFlags createFlags, PresentParameters presentParameters) { }

        public void Clear(ClearFlags clearFlags, Color color, float zdepth, int stencil) { }

        public void BeginScene() { }

        public void EndScene() { }

        public void Present() { }

        public void Dispose() { }
    }

    public struct SurfaceDescription
    {
        public int Width;
        public int Height;
    }

    public class Texture : IDisposable
    {
        private SurfaceDescription Description;

        /// <summary>
        /// Throws, as D3DX does, when the stream holds no image it can read.
        /// </summary>
        public static Texture FromStream(Device device, Stream stream)
        {
            using (Image image = Image.FromStream(stream))
                return new Texture { Description = { Width = image.Width, Height = image.Height } };
        }

        public SurfaceDescription GetLevelDescription(int level)
        {
            return Description;
        }

        public void Dispose() { }
    }

    public class Sprite : IDisposable
    {
        public Sprite(Device device) { }

        public void Begin(SpriteFlags flags) { }

        public void Draw(Texture texture, Rectangle sourceRect, RectangleF destination, float rotation,
            Color color) { }

        public void End() { }

        public void Dispose() { }
    }
}
