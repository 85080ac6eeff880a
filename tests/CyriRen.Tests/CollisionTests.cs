/*
 * Tests the engine's collision checks and mesh building on hand-built shapes: unit squares centred
 * on a point, and circles given by centre and radius. The static helpers build TestBody entities
 * with the square collision map or a radius, or a bare vertex array that the shape and circle
 * tests hand straight to CollisionTester. One test runs a World update to see a moving ball
 * bounce, and two check that Mesh equality is by name and the strip layout Mesh.FromShape writes.
 * Through EngineDir each test runs in a fresh engine directory.
 */
namespace CyriRen.Tests
{
    using System.Collections.Generic;
    using System.IO;
    using Xunit;

    [Collection("Engine")]
    public class CollisionTests : EngineDir
    {
        static TestBody Box(double X, double Y)
        {
            TestBody B = new TestBody();
            B.SetShape(TestBody.Square);
            B.Location = new Vector(X, Y);
            return B;
        }

        static TestBody Ball(double X, double Y, double R)
        {
            TestBody B = new TestBody();
            B.SetRadius(R);
            B.Location = new Vector(X, Y);
            return B;
        }

        static Vector[] Square(double X, double Y)
        {
            // Corners of a unit square centred on (X, Y), taken in order round it; for example
            // Square(2, 0) spans x from 1.5 to 2.5.
            return new[] { new Vector(X - 0.5, Y - 0.5), new Vector(X - 0.5, Y + 0.5), new Vector(X + 0.5, Y + 0.5), new Vector(X + 0.5, Y - 0.5) };
        }

        [Fact]
        public void EntitiesOverlapByShapeRadiusAndRules()
        {
            TestBody A = Box(0, 0);

            // Box(0.8, 0.3) spans x 0.3 to 1.3 and meets A's edge at 0.5, while Box(1.2, 0.3)
            // starts at 0.7 and misses.
            Assert.True(CollisionTester.EntitiesOverlap(A, Box(0.8, 0.3)));
            Assert.False(CollisionTester.EntitiesOverlap(A, Box(1.2, 0.3)));
            // The ball's left side reaches x 0.2, inside the square; the two balls below are 1.5
            // apart with radii summing to 2.
            Assert.True(CollisionTester.EntitiesOverlap(A, Ball(1.2, 0, 1)));
            Assert.True(CollisionTester.EntitiesOverlap(Ball(3, 0, 1), Ball(4.5, 0, 1)));

            TestBody B = Box(0.8, 0.3);
            // With the shapes still overlapping, a non-solid body or one parented to A must not
            // count as overlapping.
            B.Solid = false;
            Assert.False(CollisionTester.EntitiesOverlap(A, B));
            B = Box(0.8, 0.3);
            B.Parent = A;
            Assert.False(CollisionTester.EntitiesOverlap(A, B));
        }

        [Fact]
        public void ShapesOverlapWhenACornerIsInside()
        {
            // Only the diamond's left corner (0.3, 0) lies inside the square, and no square corner
            // is inside the diamond, so both argument orders must test corners from either shape.
            Vector[] Diamond = { new Vector(0.3, 0), new Vector(0.8, 0.5), new Vector(1.3, 0), new Vector(0.8, -0.5) };

            Assert.True(CollisionTester.ShapesOverlap(Square(0, 0), Diamond));
            Assert.True(CollisionTester.ShapesOverlap(Diamond, Square(0, 0)));
            Assert.True(CollisionTester.ShapesOverlap(Square(0, 0), Square(0.2, 0.2)));
            Assert.False(CollisionTester.ShapesOverlap(Square(0, 0), Square(2, 0)));
        }

        [Fact]
        public void CircleOverlapsShapeAtItsEdgesAndCorners()
        {
            Vector[] S = Square(0, 0);

            Assert.True(CollisionTester.CircleShapeOverlap(new Vector(1.2, 0), 1, S));
            // The circle reaches only to x 1.1, past the edge at 0.5.
            Assert.False(CollisionTester.CircleShapeOverlap(new Vector(2, 0), 0.9, S));
            // Off a corner the distance to the corner counts: 0.707 from (1,1) to (0.5,0.5).
            Assert.False(CollisionTester.CircleShapeOverlap(new Vector(1, 1), 0.6, S));
            Assert.True(CollisionTester.CircleShapeOverlap(new Vector(1, 1), 0.8, S));
            // The centre is inside and the radius never reaches an edge, which must still count.
            Assert.True(CollisionTester.CircleShapeOverlap(Vector.Empty, 0.1, S));
        }

        /// <summary>
        /// A ball moving into a static ball is turned back and pushed out away from it.
        /// </summary>
        [Fact]
        public void AMovingBallBouncesOffAStaticBall()
        {
            World W = new World(null);
            TestBody Still = (TestBody)W.Make("TestBody", null, new Vector(1.5, 0), 0);
            Still.SetRadius(1);
            Still.Static = true;
            TestBody Mover = (TestBody)W.Make("TestBody", null, Vector.Empty, 0);
            Mover.SetRadius(1);
            Mover.Mass = 1;
            Mover.Velocity = new Vector(1, 0);

            // One 0.001 step alone moves the mover only 0.001 to the right, so x below -0.4 shows
            // it was pushed out of the 0.5 overlap.
            W.Update(0.001);

            Assert.True(Mover.Velocity.X < 0);
            Assert.True(Mover.Location.X < -0.4);
        }

        /// <summary>
        /// Meshes are equal by name, so they must hash alike whatever their slot.
        /// </summary>
        [Fact]
        public void EqualMeshesHashAlike()
        {
            Mesh A = "hull";
            Mesh B = "hull";
            // Index and Length differ from A's; the HashSet lookup fails if either feeds the hash.
            B.Index = 3;
            B.Length = 12;

            Assert.Equal(A, B);
            Assert.Contains(B, new HashSet<Mesh> { A });
        }

        /// <summary>
        /// The mesh resource holds the header, the vertex count and the vertices in strip order,
        /// each as x, y, 0.5, x, y in floats.
        /// </summary>
        [Fact]
        public void MeshFromShapeWritesAStrip()
        {
            Vector[] Shape = { new Vector(0, 0), new Vector(0, 1), new Vector(1, 1), new Vector(1, 0), new Vector(0.5, -1) };

            Resource R = Mesh.FromShape(Shape);

            Assert.Equal(ResourceKind.Mesh, R.Type);
            BinaryReader Reader = new BinaryReader(R.Data);
            Assert.Equal(new[] { 'π', '3' }, Reader.ReadChars(2));
            Assert.Equal(ResourceKind.Mesh, Reader.ReadUInt16());
            Assert.Equal(1, Reader.ReadByte());
            Assert.Equal(5, Reader.ReadInt32());
            // Triangle strip order for five points: triangles (0,1,4), (1,4,2), (4,2,3).
            foreach (int i in new[] { 0, 1, 4, 2, 3 })
            {
                Assert.Equal((float)Shape[i].X, Reader.ReadSingle());
                Assert.Equal((float)Shape[i].Y, Reader.ReadSingle());
                Assert.Equal(0.5f, Reader.ReadSingle());
                Assert.Equal((float)Shape[i].X, Reader.ReadSingle());
                Assert.Equal((float)Shape[i].Y, Reader.ReadSingle());
            }
            // Nothing may follow the last vertex.
            Assert.Equal(R.Data.Length, R.Data.Position);

            // Two points make no triangle, so no data is written.
            Assert.Null(Mesh.FromShape(new[] { Vector.Empty, new Vector(1, 1) }).Data);
        }
    }
}
