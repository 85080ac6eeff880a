using System.Collections.Generic;

namespace CyriRen
{
    /// <summary>
    /// The sprites that the Draw functions add during one frame, kept by layer: background, world
    /// and foreground sprites are placed in world units by the camera, GUI sprites in GUI units.
    /// Each texture is looked up in the texture cache as it is added, and the lookup is written
    /// back into the caller's texture so the next frame finds it at once.
    /// </summary>
    public class SpriteCache
    {
        internal struct Sprite
        {
            public int Slot;
            public int Cell;
            public Vector Location;
            public Angle Rotation;
            public Size Scale;
        }

        internal List<Sprite> Background = new List<Sprite>();
        internal List<Sprite> World = new List<Sprite>();
        internal List<Sprite> Foreground = new List<Sprite>();
        internal List<Sprite> GUI = new List<Sprite>();
        /// <summary>
        /// Circles keep their radius in Scale.X.
        /// </summary>
        internal List<Sprite> Circles = new List<Sprite>();

        private TextureCache Textures;

        internal SpriteCache(TextureCache _Textures)
        {
            Textures = _Textures;
        }

        public void AddWorldSprite(ref Texture Texture, Vector Location, Angle Rotation, Size Scale)
        {
            Add(World, ref Texture, Location, Rotation, Scale);
        }

        /// <summary>
        /// Foreground sprites are drawn over the world sprites.
        /// </summary>
        public void AddForegroundSprite(ref Texture Texture, Vector Location, Angle Rotation, Size Scale)
        {
            Add(Foreground, ref Texture, Location, Rotation, Scale);
        }

        /// <summary>
        /// Background sprites are drawn under everything else.
        /// </summary>
        public void AddBackgroundSprite(ref Texture Texture, Vector Location, Angle Rotation, Size Scale)
        {
            Add(Background, ref Texture, Location, Rotation, Scale);
        }

        /// <summary>
        /// GUI sprites are drawn last, over the world, and are never turned.
        /// </summary>
        public void AddGUISprite(ref Texture Texture, Vector Location, Size Scale)
        {
            Add(GUI, ref Texture, Location, 0, Scale);
        }

        /// <summary>
        /// A ring of the given radius in world units, drawn as a thin line of the texture under
        /// the world sprites. The rotation only turns where the ring starts.
        /// </summary>
        public void AddCircle(ref Texture Texture, Vector Location, Angle Rotation, double Radius)
        {
            Add(Circles, ref Texture, Location, Rotation, Radius);
        }

        /// <summary>
        /// A texture with no name draws nothing and is never looked up.
        /// </summary>
        private void Add(List<Sprite> Layer, ref Texture Texture, Vector Location, Angle Rotation, Size Scale)
        {
            if (!Texture.Valid)
                return;
            int Slot = Textures.Find(ref Texture);
            Layer.Add(new Sprite { Slot = Slot, Cell = Texture.GridID, Location = Location, Rotation = Rotation, Scale = Scale });
        }
    }
}
