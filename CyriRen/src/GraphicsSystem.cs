using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using D3D = SlimDX.Direct3D9;

namespace CyriRen
{
    /// <summary>
    /// The game window. It passes keys, mouse buttons, the wheel and the cursor to the input
    /// system, and each frame draws the world and the GUI through a SpriteCache.
    /// </summary>
    /// <remarks>
    /// Units: a world sprite is placed by the camera, whose zoom is the number of world units
    /// shown from the top of the screen to the bottom, with Y up. The GUI is GUI.Scale.Y units
    /// high, centred on 0 with Y down. The cursor given to the input system is in screen heights,
    /// centred on 0 with Y down, so the screen's top edge is at Y = -0.5.
    /// </remarks>
    internal class GraphicsSystem : SlimDX.Windows.RenderForm
    {
        private Universe Universe;
        private InputSystem Input;
        private global::CyriRen.Size _Resolution;

        private D3D.Direct3D Direct3D;
        private D3D.Device Device;
        private D3D.Sprite Sprites;
        private TextureCache Textures;

        /// <summary>
        /// Set when the user closes the window; the next Update quits the universe, whose Destroy
        /// then closes the window for real.
        /// </summary>
        private bool CloseAsked;
        private bool Destroying;

        /// <summary>
        /// The window's client size, from "Resolution" in the [Graphics] settings, e.g. 800x600.
        /// </summary>
        public global::CyriRen.Size Resolution { get { return _Resolution; } }

        public GraphicsSystem(Universe U, InputSystem IN)
            : base(Application.ProductName)
        {
            Universe = U;
            Input = IN;
            _Resolution = global::CyriRen.Size.Parse(SettingsFile.GetSetting("Graphics", "Resolution"));
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            ClientSize = new System.Drawing.Size((int)_Resolution.X, (int)_Resolution.Y);

            Direct3D = new D3D.Direct3D();
            D3D.PresentParameters PP = new D3D.PresentParameters { BackBufferWidth = ClientSize.Width, BackBufferHeight = ClientSize.Height, Windowed = true };
            Device = new D3D.Device(Direct3D, 0, D3D.DeviceType.Hardware, Handle, D3D.CreateFlags.SoftwareVertexProcessing, PP);
            Sprites = new D3D.Sprite(Device);
            Textures = new TextureCache(Device);
        }

        /// <summary>
        /// Draws one frame: the background, the circles, the world, the foreground, then the GUI.
        /// </summary>
        public void Update(double DT)
        {
            if (CloseAsked)
                Universe.ConsoleCommand("Quit");

            SpriteCache Cache = new SpriteCache(Textures);
            if (Universe.World != null)
                foreach (Entity E in Universe.World.Entities)
                    E.Draw(Cache);
            if (Universe.GUI != null)
                foreach (GUIEntity E in Universe.GUI.Entities)
                    E.Draw(Cache);

            Vector CL;
            double CA, CZ;
            Universe.GetCamera(out CL, out CA, out CZ);
            double H = ClientSize.Height;
            double Pixels = H / CZ;
            Vector Middle = new Vector(ClientSize.Width / 2.0, H / 2.0);

            Device.Clear(D3D.ClearFlags.Target, Color.Black, 1, 0);
            Device.BeginScene();
            Sprites.Begin(D3D.SpriteFlags.AlphaBlend);
            foreach (SpriteCache.Sprite S in Cache.Background)
                Draw(S, Place(S.Location, CL, CA, Pixels, Middle), S.Scale * Pixels, S.Rotation + CA);
            foreach (SpriteCache.Sprite S in Cache.Circles)
            {
                // 32 segments two pixels thick, each turned along the ring.
                Vector Centre = Place(S.Location, CL, CA, Pixels, Middle);
                double R = S.Scale.X * Pixels;
                for (int i = 0; i < 32; i++)
                {
                    double A = S.Rotation + CA + i * Math.PI / 16;
                    Draw(S, Centre + new Vector(Math.Sin(A), -Math.Cos(A)) * R, new global::CyriRen.Size(R * Math.PI / 16 + 1, 2), A);
                }
            }
            foreach (SpriteCache.Sprite S in Cache.World)
                Draw(S, Place(S.Location, CL, CA, Pixels, Middle), S.Scale * Pixels, S.Rotation + CA);
            foreach (SpriteCache.Sprite S in Cache.Foreground)
                Draw(S, Place(S.Location, CL, CA, Pixels, Middle), S.Scale * Pixels, S.Rotation + CA);
            if (Universe.GUI != null)
            {
                double G = H / Universe.GUI.Scale.Y;
                foreach (SpriteCache.Sprite S in Cache.GUI)
                    Draw(S, Middle + S.Location * G, S.Scale * G, 0);
            }
            Sprites.End();
            Device.EndScene();
            Device.Present();
        }

        /// <summary>
        /// The pixel at which a world location is drawn: the inverse of World.CursorLocation, so a
        /// sprite at the cursor's world location is drawn under the cursor.
        /// </summary>
        private static Vector Place(Vector L, Vector CL, double CA, double Pixels, Vector Middle)
        {
            Vector V = (L + (Angle)CA) - CL;
            return Middle + new Vector(V.X, -V.Y) * Pixels;
        }

        /// <summary>
        /// Draws a sprite centred on a pixel, with its size in pixels, turned clockwise by the
        /// rotation. A blank placeholder draws nothing.
        /// </summary>
        private void Draw(SpriteCache.Sprite S, Vector Centre, global::CyriRen.Size Extent, double Rotation)
        {
            D3D.Texture T;
            Rectangle Source;
            Color Colour;
            if (!Textures.Get(S.Slot, S.Cell, out T, out Source, out Colour))
                return;
            Sprites.Draw(T, Source, new RectangleF((float)(Centre.X - Extent.X / 2), (float)(Centre.Y - Extent.Y / 2),
                (float)Extent.X, (float)Extent.Y), (float)Rotation, Colour);
        }

        /// <summary>
        /// Loads the textures that the glyphs of the embedded font name, reading the font format
        /// as Font.LoadEmbeddedFont does.
        /// </summary>
        public void LoadEmbeddedFont()
        {
            Resource R = EmbeddedFont.Font;
            BinaryReader B = new BinaryReader(R.Data);
            B.ReadChars(2);
            B.ReadUInt16();
            B.ReadByte();
            int Count = B.ReadUInt16();
            B.ReadUInt16();
            B.ReadInt64();
            for (int i = 0; i < Count; i++)
            {
                Texture T = B.ReadString();
                Textures.Find(ref T);
                B.ReadDouble();
                B.ReadDouble();
            }
            B.Close();
        }

        public void ClearTextureCache()
        {
            Textures.Clear();
        }

        public void SetWindowProperties(bool ShowWindowBorder, string WindowTitle, string WindowIconFileName)
        {
            FormBorderStyle = ShowWindowBorder ? FormBorderStyle.FixedSingle : FormBorderStyle.None;
            ClientSize = new System.Drawing.Size((int)_Resolution.X, (int)_Resolution.Y);
            Text = WindowTitle;
            if (WindowIconFileName != string.Empty)
                Icon = new Icon(WindowIconFileName);
        }

        /// <summary>
        /// Frees the device and closes the window, which ends the message pump.
        /// </summary>
        public void Destroy()
        {
            Textures.Destroy();
            Sprites.Dispose();
            Device.Dispose();
            Direct3D.Dispose();
            Destroying = true;
            Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!Destroying)
            {
                e.Cancel = true;
                CloseAsked = true;
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Every key is a game key, so arrows, Tab and Enter are not taken for dialog navigation.
        /// </summary>
        protected override bool IsInputKey(Keys KeyData)
        {
            return true;
        }

        /// <summary>
        /// Key codes are the Windows virtual key codes that InputSystem names.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            Input.SetMods(e.Shift, e.Control, e.Alt, IsKeyLocked(Keys.CapsLock));
            Input.ChangeDown((int)e.KeyCode);
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            Input.SetMods(e.Shift, e.Control, e.Alt, IsKeyLocked(Keys.CapsLock));
            Input.ChangeUp((int)e.KeyCode);
            base.OnKeyUp(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (MouseKey(e.Button) != 0)
                Input.ChangeDown(MouseKey(e.Button));
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (MouseKey(e.Button) != 0)
                Input.ChangeUp(MouseKey(e.Button));
            base.OnMouseUp(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            Input.ScrollWheel(e.Delta);
            base.OnMouseWheel(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            double H = ClientSize.Height;
            Input.CursorLocation = new Vector((e.X - ClientSize.Width / 2.0) / H, (e.Y - H / 2) / H);
            base.OnMouseMove(e);
        }

        /// <summary>
        /// The input system's codes for the left, right and middle buttons; 0 for others.
        /// </summary>
        private static int MouseKey(MouseButtons Button)
        {
            switch (Button)
            {
                case MouseButtons.Left: return 0x01;
                case MouseButtons.Right: return 0x02;
                case MouseButtons.Middle: return 0x03;
                default: return 0;
            }
        }
    }
}
