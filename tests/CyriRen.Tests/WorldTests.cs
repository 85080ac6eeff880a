/*
 * Tests for the world's map files, entity groups, vector text and line tracing. Each test builds a
 * World with a null argument and creates bodies by type name through Make. The map tests save and
 * load through SaveMap, LoadMap, EditMap and SaveEditedMap, and check the loaded world against the
 * fields that were set. The class is in the "Engine" xUnit collection, so its tests do not run in
 * parallel with other tests in that collection. This matters because two tests write the same
 * test.p3map file.
 */
namespace CyriRen.Tests
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using Xunit;

    [Collection("Engine")]
    public class WorldTests : EngineDir
    {
        /// <summary>
        /// A world with two bodies, one changed in every kind of map property and one left at its
        /// defaults but for its location.
        /// </summary>
        static World MakeWorld()
        {
            World W = new World(null);
            W.MetaData = new[] { new Property("Title", "Alpha 11-10"), new Property("Gravity", 9.5) };

            TestBody A = (TestBody)W.Make("TestBody", null, new Vector(1.5, -2.25), 0.75);
            // The name holds a tab, the same character that separates fields in a hand-written
            // map, so the round trip also checks that such a name survives.
            A.Name = "Turret\tOne";
            A.Static = true;
            A.Velocity = new Vector(0.1, 0.2);
            A.Torque = 1e-7;
            A.Scale = new Size(2, 0.5);
            A.Texture = "tiles.png.grass";
            A.Health = 8.3f;
            A.Count = 3;
            // This body gets only its location, so AssertLikeMakeWorld can check its defaults: the
            // name "Nameless Entity" and a health of 5.
            W.Make("TestBody", null, new Vector(10, 10), 0);
            return W;
        }

        static void AssertLikeMakeWorld(World W)
        {
            Assert.Equal(2, W.Entities.Count);
            TestBody A = (TestBody)W.Entities[0];
            Assert.Equal("Turret\tOne", A.Name);
            Assert.True(A.Static);
            Assert.Equal(1.5, A.Location.X);
            Assert.Equal(-2.25, A.Location.Y);
            Assert.Equal(0.75, (double)A.Rotation);
            // Of the velocity, only Y is checked.
            Assert.Equal(0.2, A.Velocity.Y);
            Assert.Equal(1e-7, A.Torque);
            Assert.Equal(new Size(2, 0.5), A.Scale);
            Assert.Equal("tiles.png.grass", (string)A.Texture);
            Assert.Equal(8.3f, A.Health);
            Assert.Equal(3, A.Count);
            TestBody B = (TestBody)W.Entities[1];
            Assert.Equal(new Vector(10, 10), B.Location);
            Assert.Equal("Nameless Entity", B.Name);
            Assert.Equal(5f, B.Health);
        }

        [Fact]
        public void SavedMapLoadsBack()
        {
            MakeWorld().SaveMap("test.p3map");

            World W = new World(null);
            Assert.True(W.LoadMap("test.p3map"));

            AssertLikeMakeWorld(W);
            Assert.Equal("Alpha 11-10", W.MetaData[0].Value);
            // The gravity metadata reads back as the double 9.5, not as text, so each value keeps
            // its type through the file.
            Assert.Equal(9.5, W.MetaData[1].Value);
        }

        /// <summary>
        /// A map written by hand: metadata first, then entries. An entry that is not an entity
        /// keeps its slot, and a line that cannot be read is skipped.
        /// </summary>
        [Fact]
        public void HandWrittenMapLoads()
        {
            // The lines are name, type, value, separated by tabs. Type names are matched in either
            // case ("vector" and "Vector"). "Part Count" is the key that sets Count.
            Write("hand.p3map",
                "Title\tstring\tHand made\n" +
                "\n" +
                "[Entity]\tTestBody\n" +
                "Location\tvector\t3,-4.5\n" +
                "Rotation\tAngle\t1.5\n" +
                "Scale\tSize\t2\n" +
                "Health\tfloat\t7.25\n" +
                "Part Count\tint\t4\n" +
                "Static\tbool\ttrue\n" +
                "Texture\tTexture\tships.hull\n" +
                "\n" +
                "[Note]\tnot an entity\n" +
                "Name\tstring\tignored\n" +
                "\n" +
                "[Entity]\tTestBody\n" +
                "Name\tstring\n" +
                "Location\tVector\t10,10\n" +
                "Health\tfloat\tlots\n" +
                "Part Count\tfraction\t1\n" +
                "Static\n");

            World W = new World(null);
            Assert.True(W.LoadMap("hand.p3map"));

            Assert.Equal("Hand made", W.MetaData[0].Value);
            // Only two entities result, so the [Note] entry, including its Name line, adds nothing
            // to Entities.
            Assert.Equal(2, W.Entities.Count);
            TestBody A = (TestBody)W.Entities[0];
            Assert.Equal(new Vector(3, -4.5), A.Location);
            Assert.Equal(1.5, (double)A.Rotation);
            // A single number for a Size sets both sides, so "2" gives (2, 2).
            Assert.Equal(new Size(2, 2), A.Scale);
            Assert.Equal(7.25f, A.Health);
            Assert.Equal(4, A.Count);
            Assert.True(A.Static);
            Assert.Equal("ships.hull", (string)A.Texture);
            TestBody B = (TestBody)W.Entities[1];
            // A Name line with no value gives an empty name, not the "Nameless Entity" default.
            Assert.Equal("", B.Name);
            Assert.Equal(new Vector(10, 10), B.Location);
            // The unreadable value "lots", the unknown type "fraction" and the bare "Static" line
            // each leave their field at its default: health 5, count 0, not static.
            Assert.Equal(5f, B.Health);
            Assert.Equal(0, B.Count);
            Assert.False(B.Static);
        }

        /// <summary>
        /// The game names a map that is not there; loading it must not throw.
        /// </summary>
        [Fact]
        public void MissingMapLoadsNothing()
        {
            World W = new World(null);

            // The return value is not checked. The test only requires that the call does not throw
            // and that the world stays empty.
            W.LoadMap("missing.p3map");

            Assert.Empty(W.Entities);
        }

        [Fact]
        public void EditedMapIsSavedBack()
        {
            MakeWorld().SaveMap("test.p3map");
            World W = new World(null);

            DesignGroup G = W.EditMap("test.p3map");

            Assert.Equal(2, G.DesignEntities.Count);
            // The loaded entities become children of the returned DesignGroup, and the map's
            // metadata is loaded into W as well.
            Assert.Same(G, G.DesignEntities[0].Parent);
            Assert.Equal("Alpha 11-10", W.MetaData[0].Value);
            G.DesignEntities[1].Name = "Moved";
            G.DesignEntities[1].LocalLocation = new Vector(-1, 0);
            // Only entity 1 is edited. Loading the saved file then shows its new name, its
            // LocalLocation as its world location, and entity 0's unedited health of 8.3.
            W.SaveEditedMap("edited.p3map", G);

            World Played = new World(null);
            Played.LoadMap("edited.p3map");
            Assert.Equal("Moved", Played.Entities[1].Name);
            Assert.Equal(new Vector(-1, 0), Played.Entities[1].Location);
            Assert.Equal(8.3f, ((TestBody)Played.Entities[0]).Health);
        }

        /// <summary>
        /// A Group away from the origin moves onto the centre of mass of its children, which stay
        /// where they were, and its radius is measured from itself.
        /// </summary>
        [Fact]
        public void AGroupKeepsItsChildrenInPlaceAndMeasuresItsRadiusFromItself()
        {
            World W = new World(null);
            Group G = (Group)W.Make("Group", null, new Vector(10, 0), 0);
            TestBody A = (TestBody)W.Make("TestBody", null, Vector.Empty, 0);
            A.SetShape(TestBody.Square);
            A.Mass = 1;
            TestBody B = (TestBody)W.Make("TestBody", null, Vector.Empty, 0);
            B.SetShape(TestBody.Square);
            B.Mass = 1;

            G.Attach(A, new Vector(2, 0), 0);
            // With one child, the group moves to that child's centre. A keeps its world position,
            // 10 + 2 = 12.
            Assert.Equal(new Vector(12, 0), A.Location);
            Assert.Equal(Math.Sqrt(0.5), G.Radius, 6);
            // The offset (2, 0) is now relative to the group's new position (12, 0), so B lands at
            // 14. The centre of mass of two unit masses, at 12 and 14, is 13.
            G.Attach(B, new Vector(2, 0), 0);
            Assert.Equal(new Vector(12, 0), A.Location);
            Assert.Equal(new Vector(14, 0), B.Location);
            Assert.Equal(new Vector(13, 0), G.Location);

            G.Detach(B);
            // The group's location is not checked after the detach. sqrt(2.5) = sqrt(1.5² + 0.5²)
            // is the distance from (13, 0) to the corner (11.5, ±0.5), if Square spans half a unit
            // each way around A.
            Assert.Equal(Math.Sqrt(2.5), G.Radius, 6);
        }

        /// <summary>
        /// Under a culture whose decimal separator is a comma, a vector's text still reads back.
        /// </summary>
        [Fact]
        public void VectorTextReadsBackUnderACommaCulture()
        {
            CultureInfo Old = Thread.CurrentThread.CurrentCulture;
            // de-DE writes decimals with a comma. The culture is restored in finally so the change
            // does not leak into later tests on this thread.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Vector V = new Vector(1.5, -2.25);
                Assert.Equal(V, Vector.Parse(V.ToString()));
                // This checks the conversion operators to and from string as well as ToString and
                // Parse.
                Assert.Equal(V, (Vector)(string)V);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = Old;
            }
        }

        [Fact]
        public void TraceLineFindsTheNearestSolidEntity()
        {
            World W = new World(null);
            TestBody Ball = (TestBody)W.Make("TestBody", null, new Vector(5, 0), 0);
            Ball.SetRadius(1);
            TestBody Box = (TestBody)W.Make("TestBody", null, new Vector(10, 0), 0);
            Box.SetShape(TestBody.Square);
            Box.Scale = 2;
            TestBody Shooter = (TestBody)W.Make("TestBody", null, new Vector(0, 0), 0);
            // The shooter sits at the trace's start point. It is also passed as the entity for
            // TraceLine to skip, so the ray does not stop on it.
            Shooter.Solid = false;
            Entity Hit;
            Vector Where;

            W.TraceLine(new Vector(0, 0), new Vector(20, 0), Shooter, out Hit, out Where);
            Assert.Same(Ball, Hit);
            // The ball has radius 1 and is centred at x = 5, so the ray from the origin meets its
            // near edge at x = 4.
            Assert.Equal(new Vector(4, 0), Where);

            Ball.Solid = false;
            W.TraceLine(new Vector(0, 0), new Vector(20, 0), Shooter, out Hit, out Where);
            Assert.Same(Box, Hit);
            // Once the ball is not solid, the ray passes it. The box centred at x = 10 has its
            // near face at x = 9, half a width of 2.
            Assert.Equal(new Vector(9, 0), Where);

            W.TraceLine(new Vector(0, 5), new Vector(20, 5), Shooter, out Hit, out Where);
            Assert.Null(Hit);
            // The line at y = 5 clears both bodies. A miss gives a null entity and an invalid
            // point.
            Assert.False(Where.Valid);
        }
    }
}
