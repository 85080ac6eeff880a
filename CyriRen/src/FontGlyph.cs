/*
 * One character's texture, width and vertical offset, which GUIText scales by text size.
 */
namespace CyriRen
{
    public struct FontGlyph
    {
        public Texture Texture;
        public double Width;
        public double VerticalOffset;
    }
}
