/*
 * Checks the graphics side without a running game: the TextureCache's colour names and its
 * handling of image files that appear late, the glyphs read from the embedded font, and how a
 * GraphicsSystem window turns mouse moves into the InputSystem's cursor location. The cursor test
 * opens a real window at 640x480 set through SettingsFile.
 */
namespace CyriRen.Tests
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Windows.Forms;
    using Xunit;
    using D3D = SlimDX.Direct3D9;

    [Collection("Engine")]
    public class GraphicsTests : EngineDir
    {
        /// <summary>
        /// The string converts to a Texture, Find gives its slot (and may update T through ref),
        /// and Get must succeed for the colour to be read.
        /// </summary>
        private static Color Tint(TextureCache Cache, string Name)
        {
            Texture T = Name;
            D3D.Texture Image;
            Rectangle Source;
            Color Colour;
            Assert.True(Cache.Get(Cache.Find(ref T), -1, out Image, out Source, out Colour));
            return Colour;
        }

        [Fact]
        public void TextureNamesGiveColoursAndMissingImagesStayBlankUntilTheCacheIsCleared()
        {
            TextureCache Cache = new TextureCache(null);
            // The hex digits read as red, green, blue and then alpha: "#4B0058DD" gives alpha DD.
            Assert.Equal(Color.FromArgb(0xDD, 0x4B, 0x00, 0x58), Tint(Cache, "#4B0058DD"));
            // Six digits give a full alpha of FF, and lowercase hex is read too.
            Assert.Equal(Color.FromArgb(0xFF, 0x3B, 0x00, 0x44), Tint(Cache, "#3b0044"));
            // Compared through ToArgb because a named Color does not equal the same ARGB value
            // made from numbers.
            Assert.Equal(Color.DimGray.ToArgb(), Tint(Cache, "DimGray").ToArgb());

            // A fresh directory, so Late.png does not exist yet when it is first looked up.
            string Dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Dir);
            string File = Path.Combine(Dir, "Late.png");
            D3D.Texture Image;
            Rectangle Source;
            Color Colour;
            Texture First = File;
            int Slot = Cache.Find(ref First);
            Assert.False(Cache.Get(Slot, -1, out Image, out Source, out Colour));

            using (Bitmap B = new Bitmap(4, 2))
                B.Save(File, ImageFormat.Png);
            Texture Again = File;
            // The same name maps to the same slot, and the earlier miss is kept even now that the
            // file exists.
            Assert.Equal(Slot, Cache.Find(ref Again));
            Assert.False(Cache.Get(Slot, -1, out Image, out Source, out Colour));

            Cache.Clear();
            Assert.True(Cache.Get(Cache.Find(ref First), -1, out Image, out Source, out Colour));
            // After Clear the image loads, and its source rectangle is the whole 4x2 bitmap.
            Assert.Equal(new Rectangle(0, 0, 4, 2), Source);
            Directory.Delete(Dir, true);
        }

        [Fact]
        public void EmbeddedFontIsReadByTheFontLoader()
        {
            global::CyriRen.Font.LoadEmbeddedFont();
            FontGlyph G = global::CyriRen.Font.GetGlyph(string.Empty, 'A');
            Assert.Equal("Transparent", G.Texture.ToString());
            Assert.Equal(0.5, G.Width);
        }

        private class Window : GraphicsSystem
        {
            public Window(InputSystem IN) : base(null, IN) { }
            /// <summary>
            /// Makes the protected OnMouseMove callable with window pixel coordinates.
            /// </summary>
            public void Move(int X, int Y) { OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, X, Y, 0)); }
        }

        /// <summary>
        /// Needs a display (xvfb-run -a).
        /// </summary>
        [Fact]
        public void CursorIsInScreenHeightsCentredWithYDown()
        {
            SettingsFile.Init();
            SettingsFile.ChangeSetting("Graphics", "Resolution", "640x480");
            InputSystem IN = new InputSystem(null);
            using (Window W = new Window(IN))
            {
                Assert.Equal(new System.Drawing.Size(640, 480), W.ClientSize);
                // At 640x480, (80 - 320) / 480 = -0.5 across, and (0 - 240) / 480 = -0.5 at the
                // top edge, since Y grows downward.
                W.Move(80, 0);
                Assert.Equal(-0.5, IN.CursorLocation.X, 9);
                Assert.Equal(-0.5, IN.CursorLocation.Y, 9);
            }
        }
    }
}
