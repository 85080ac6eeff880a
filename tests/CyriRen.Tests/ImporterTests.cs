/*
 * Checks the importers that turn tab-separated text descriptions into engine data. A grid texture
 * is saved through Package and read back by resource name. Sprite animations and fonts are read
 * straight from their description files. Each test writes its inputs with EngineDir's Write and
 * asserts on what the engine parses from them.
 */
namespace CyriRen.Tests
{
    using System.IO;
    using Xunit;

    /// <summary>
    /// The xUnit "Engine" collection keeps these tests from running in parallel with the other
    /// classes in that collection, since Package and the importers are used through static members.
    /// </summary>
    [Collection("Engine")]
    public class ImporterTests : EngineDir
    {
        [Fact]
        public void GridTextureDescriptionBecomesAGridTexture()
        {
            byte[] Image = { 137, 80, 78, 71, 1, 2, 3 };
            Write("tiles.png", Image);
            // A line of tabs alone is blank.
            string Grid = Write("tiles.p3grid", "Image\ttiles.png\nSize\t2\t3\n\t\t\nAlias\t0\tgrass\nAlias\t5\twater\nAlias\t6\toutside\n");
            // The description is stored as resource "tiles" of package "world", so it is reached
            // as "world.tiles". MakePackageList must run before any of the lookups below can find
            // the new package.
            Assert.True(Package.Save("world.p3pkg", new[] { "tiles" }, new[] { Grid }));
            Package.MakePackageList();

            int Columns, Rows;
            GridTexture.GetGridSize("world.tiles", out Columns, out Rows);
            Assert.Equal(2, Columns);
            Assert.Equal(3, Rows);
            // Size 2 by 3 gives six cells, so the list has six entries. Cells 0 and 5 take their
            // aliases and the rest are empty strings. Alias 6 lies past the last cell and does not
            // appear.
            Assert.Equal(new[] { "grass", "", "", "", "", "water" }, GridTexture.GetAliases("world.tiles"));

            Resource R = Package.GetResource("world.tiles");
            byte C, Rw;
            string[] Aliases;
            // Load replaces R in place: it comes back with type 1 and holds the bytes of the image
            // file named on the Image line.
            GridTexture.Load(ref R, out C, out Rw, out Aliases);
            Assert.Equal(1, R.Type);
            Assert.Equal(Image, Bytes(R));
        }

        [Fact]
        public void SpriteAnimationDescriptionBecomesSequencesAndFrames()
        {
            string Anim = Write("hero.p3anim",
                "Sequence\twalk\nRate\t50\nImage\thero.stand\nSet\thero.step\t1\t3\nLoop\t2\n\n" +
                "Sequence\tidle\nImage\thero.idle\t100\nStop\n");

            AnimationSequence Walk = SpriteAnimation.GetSequence(Anim, "walk");
            AnimationSequence Idle = SpriteAnimation.GetSequence(Anim, "idle");

            // Walk holds frames 0 to 3. hero.stand is frame 0, and Set hero.step 1 3 adds
            // hero.step.1 to hero.step.3 as frames 1 to 3. Loop 2 is expected to give LoopFrame 1.
            Assert.Equal(new ushort[] { 0, 3, 1 }, new[] { Walk.StartFrame, Walk.EndFrame, Walk.LoopFrame });
            // Idle starts after walk's four frames, so its one frame is 4, and Stop makes it loop
            // on that same frame.
            Assert.Equal(new ushort[] { 4, 4, 4 }, new[] { Idle.StartFrame, Idle.EndFrame, Idle.LoopFrame });
            Assert.Equal("hero.step.2", SpriteAnimation.GetFrame(Anim, 2).Image);
            // Frame 2 has no rate of its own and takes the sequence's Rate 50; frame 4 keeps the
            // 100 given on its Image line.
            Assert.Equal(50, SpriteAnimation.GetFrame(Anim, 2).Rate);
            Assert.Equal("hero.idle", SpriteAnimation.GetFrame(Anim, 4).Image);
            Assert.Equal(100, SpriteAnimation.GetFrame(Anim, 4).Rate);
            Assert.Equal(new[] { 2, 5 }, SpriteAnimation.GetCounts(Anim));
        }

        [Fact]
        public void FontDescriptionBecomesGlyphs()
        {
            string FontFile = Write("letters.p3font",
                "Package\tfonts\nImage\tletters\nWidth\t0.5\nVertical Offset\t0.25\n" +
                "Unknown\tq\nA\ta\nD\nB\tb\t0.75\nC\tc\t0.625\t0.125\n");

            FontGlyph A = Font.GetGlyph(FontFile, 'A');
            FontGlyph C = Font.GetGlyph(FontFile, 'C');

            // Texture names join the Package line, the Image line and the glyph's own name. A sets
            // no width or offset, so it takes the file-wide Width and Vertical Offset.
            Assert.Equal("fonts.letters.a", (string)A.Texture);
            Assert.Equal(0.5, A.Width);
            Assert.Equal(0.25, A.VerticalOffset);
            Assert.Equal(0.75, Font.GetGlyph(FontFile, 'B').Width);
            Assert.Equal("fonts.letters.b", (string)Font.GetGlyph(FontFile, 'B').Texture);
            Assert.Equal(new[] { 0.625, 0.125 }, new[] { C.Width, C.VerticalOffset });
            // Characters without a glyph, inside or past the table, get the unknown glyph.
            Assert.Equal("fonts.letters.q", (string)Font.GetGlyph(FontFile, '@').Texture);
            Assert.Equal("fonts.letters.q", (string)Font.GetGlyph(FontFile, 'z').Texture);
            Assert.Equal(4, Font.GlyphCount(FontFile));
        }
    }
}
