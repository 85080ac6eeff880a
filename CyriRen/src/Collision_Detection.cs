/*
 * Finds and records overlaps between solid 2D entities. An entity with no Shape is treated as a
 * circle of its Radius, and one with a Shape as a polygon of vertices. A CollisionTest variant
 * clears the shared RawCollisions list, visits each pair once without testing static entities
 * against each other, and dispatches by type. Groups are pruned by SkipCollision and bounding
 * circles and split into their children recursively until two plain entities meet in
 * EntityVsEntity, which confirms overlap with EntitiesOverlap and builds a CollisionData through
 * the circle, circle-polygon or polygon-polygon path. Afterwards, callers read the results through
 * Collisions and Errors, which split the list on the Error flag, while CollisionViewer is a
 * separate timed entity that draws the outlines of two entities.
 */
using System;
using System.Collections.Generic;

namespace CyriRen
{
    public class CollisionTester
    {
        /// <summary>
        /// Holds only the most recent CollisionTest call's results, because every variant clears it
        /// before testing.
        /// </summary>
        private List<CollisionData> RawCollisions = new List<CollisionData>();

        // These only return collisions that are not errors.
        internal CollisionData[] Collisions
        {
            // Builds a new array on every read by filtering RawCollisions, so an array taken
            // earlier does not change when a later test runs.
            get
            {
                List<CollisionData> Temp = new List<CollisionData>();
                foreach (CollisionData CD in RawCollisions)
                    if (!CD.Error) Temp.Add(CD);
                return Temp.ToArray();
            }
        }
        // These only return collision where an error occured.
        internal CollisionData[] Errors
        {
            // Same filter as Collisions with the flag inverted; the only records with Error set
            // come from the one-crossing branches of CircleVsShape and ShapeVsShape.
            get
            {
                List<CollisionData> Temp = new List<CollisionData>();
                foreach (CollisionData CD in RawCollisions)
                    if (CD.Error) Temp.Add(CD);
                return Temp.ToArray();
            }
        }

        #region Manage Testing

        /// <summary>
        /// Partitions the list itself: non-solid entities are dropped and solid ones go to Active
        /// or Static, and this is the only entry point that writes error records to LogFile once
        /// testing ends.
        /// </summary>
        internal void CollisionTest(List<Entity> Entities)
        {
            RawCollisions.Clear();

            // Sort entities as Active or Static
            List<Entity> Active = new List<Entity>();
            List<Entity> Static = new List<Entity>();
            // The later IndexOf comparison keeps a pair only when the second entity sits after the
            // first in Active, so each pair is tested once and no entity meets itself. When only
            // one side is a Group it is passed first, so records from its children list the child
            // as A even if the plain entity came earlier.
            foreach (Entity E in Entities)
            {
                if (!E.Static && E.Solid) Active.Add(E);
                else if (E.Static && E.Solid) Static.Add(E);
            }

            // Test Active againt Active
            foreach (Entity EA in Active)
                foreach (Entity EB in Active)
                    if (Active.IndexOf(EB) > Active.IndexOf(EA))
                    {
                        // Test two Groups
                        if (EA is Group && EB is Group) GroupVsGroup(EA as Group, EB as Group);
                        // Test Group A against entity B
                        else if (EA is Group) GroupVsEntity(EA as Group, EB);
                        // Test Group B against entity A
                        else if (EB is Group) GroupVsEntity(EB as Group, EA);
                        // Test two entities
                        else EntityVsEntity(EA, EB);
                    }

            // Test Active againt Static
            foreach (Entity EA in Active)
                foreach (Entity EB in Static)
                {
                    // Test two Groups
                    if (EA is Group && EB is Group) GroupVsGroup(EA as Group, EB as Group);
                    // Test Group A against Entity B
                    else if (EA is Group) GroupVsEntity(EA as Group, EB);
                    // Test Group B against entity A
                    else if (EB is Group) GroupVsEntity(EB as Group, EA);
                    // Test two entities
                    else EntityVsEntity(EA, EB);
                }

            // Log Errors if they occured
            foreach (CollisionData C in RawCollisions)
                if (C.Error) LogFile.Write("Collision Error | A: " + C.A.EntityType + " | B: " + C.B.EntityType);
        }

        /// <summary>
        /// Single-list variant: pairs by index with j above i, keeps pairs where both are Solid and
        /// at least one is not Static, and uses the same Group dispatch, but does not log error
        /// records.
        /// </summary>
        internal void CollisionTestB(List<Entity> Entities)
        {
            RawCollisions.Clear();

            // Example: for [static S1, dynamic D1, static S2] the pairs S1–D1 and D1–S2 are
            // tested, while S1–S2 is skipped by the Static check.
            for (int i = 0; i < Entities.Count; i++)
                if (Entities[i].Solid)
                    for (int j = i + 1; j < Entities.Count; j++)
                        if (Entities[j].Solid)
                            if (!Entities[i].Static || !Entities[j].Static)
                            {
                                // When only one side is a Group it goes first into GroupVsEntity,
                                // so the plain entity becomes B in the resulting records.
                                if (Entities[i] is Group && Entities[j] is Group)
                                    GroupVsGroup(Entities[i] as Group, Entities[j] as Group);
                                else if (Entities[i] is Group)
                                    GroupVsEntity(Entities[i] as Group, Entities[j]);
                                else if (Entities[j] is Group)
                                    GroupVsEntity(Entities[j] as Group, Entities[i]);
                                else
                                    EntityVsEntity(Entities[i], Entities[j]);
                            }
        }

        /// <summary>
        /// Takes lists already split by the caller and applies no Solid or Static filter of its
        /// own; non-solid plain entities still yield nothing because EntitiesOverlap rejects them,
        /// and neither list is reassigned.
        /// </summary>
        internal void CollisionTest(ref List<Entity> Active, ref List<Entity> Static)
        {
            RawCollisions.Clear();

            // a2 starts above a, so each active pair is tested once; static entities meet only
            // active ones in the second loop.
            for (int a = 0; a < Active.Count; a++)
                for (int a2 = a + 1; a2 < Active.Count; a2++)
                {
                    if (Active[a] is Group && Active[a2] is Group)
                        GroupVsGroup(Active[a] as Group, Active[a2] as Group);
                    else if (Active[a] is Group)
                        GroupVsEntity(Active[a] as Group, Active[a2]);
                    else if (Active[a2] is Group)
                        GroupVsEntity(Active[a2] as Group, Active[a]);
                    else
                        EntityVsEntity(Active[a], Active[a2]);
                }
            for (int a = 0; a < Active.Count; a++)
                for (int s = 0; s < Static.Count; s++)
                {
                    if (Active[a] is Group && Static[s] is Group)
                        GroupVsGroup(Active[a] as Group, Static[s] as Group);
                    else if (Active[a] is Group)
                        GroupVsEntity(Active[a] as Group, Static[s]);
                    else if (Static[s] is Group)
                        GroupVsEntity(Static[s] as Group, Active[a]);
                    else
                        EntityVsEntity(Active[a], Static[s]);
                }
        }

        /// <summary>
        /// Array form of the pre-split overload with the same pairing and dispatch; like the list
        /// form, it does not log errors.
        /// </summary>
        internal void CollisionTest(Entity[] Active, Entity[] Static)
        {
            RawCollisions.Clear();
            for (int a = 0; a < Active.Length; a++)
                for (int a2 = a + 1; a2 < Active.Length; a2++)
                {
                    if (Active[a] is Group && Active[a2] is Group)
                        GroupVsGroup(Active[a] as Group, Active[a2] as Group);
                    else if (Active[a] is Group)
                        GroupVsEntity(Active[a] as Group, Active[a2]);
                    else if (Active[a2] is Group)
                        GroupVsEntity(Active[a2] as Group, Active[a]);
                    else
                        EntityVsEntity(Active[a], Active[a2]);
                }
            for (int a = 0; a < Active.Length; a++)
                for (int s = 0; s < Static.Length; s++)
                {
                    if (Active[a] is Group && Static[s] is Group)
                        GroupVsGroup(Active[a] as Group, Static[s] as Group);
                    else if (Active[a] is Group)
                        GroupVsEntity(Active[a] as Group, Static[s]);
                    else if (Static[s] is Group)
                        GroupVsEntity(Static[s] as Group, Active[a]);
                    else
                        EntityVsEntity(Active[a], Static[s]);
                }
        }

        #endregion

        /// <summary>
        /// Prunes with SkipCollision in both directions and with the groups' bounding circles, then
        /// tests every child of GA against every child of GB using the same dispatch, recursing
        /// through nested groups; plain non-solid children are stopped later by EntitiesOverlap.
        /// </summary>
        private void GroupVsGroup(Group GA, Group GB)
        {
            // Example: radii 3 and 2 with centres 6 apart give 5 < 6, so no child is visited; at 4
            // apart the children are tested.
            if (GA.SkipCollision(GB) || GB.SkipCollision(GA)) return;
            else if (GA.Radius + GB.Radius < Vector.Distance(GB.Location, GA.Location)) return;

            // Test Children in Group A against Children in Group B
            foreach (Entity EA in GA.Children)
                foreach (Entity EB in GB.Children)
                {
                    if (EA is Group && EB is Group)
                        GroupVsGroup(EA as Group, EB as Group);
                    else if (EA is Group)
                        GroupVsEntity(EA as Group, EB);
                    else if (EB is Group)
                        GroupVsEntity(EB as Group, EA);
                    else
                        EntityVsEntity(EA, EB);
                }
        }

        /// <summary>
        /// Each child of GA takes the A role, so records from plain pairs list the group's child
        /// first; if B is itself a Group, a plain child is passed second to GroupVsEntity with B
        /// leading.
        /// </summary>
        private void GroupVsEntity(Group GA, Entity B)
        {
            // Quick test if Group A allows collision with Entity B or vice versa
            if (GA.SkipCollision(B) || B.SkipCollision(GA)) return;
            // Quick test if Entity has chance to collide with group's sibling.
            else if (GA.Radius + B.Radius < Vector.Distance(B.Location, GA.Location)) return;
            
            // Test Children in Group A against Entity B
            foreach (Entity EA in GA.Children)
            {
                if (EA is Group && B is Group)
                    GroupVsGroup(EA as Group, B as Group);
                else if (EA is Group)
                    GroupVsEntity(EA as Group, B);
                else if (B is Group)
                    GroupVsEntity(B as Group, EA);
                else
                    EntityVsEntity(EA, B);
            }
        }

        /// <summary>
        /// Reached only with two non-Group entities; EntitiesOverlap repeats the Solid,
        /// SkipCollision and radius checks, so a record is added only after overlap is confirmed.
        /// </summary>
        private void EntityVsEntity(Entity A, Entity B)
        {
            if (!EntitiesOverlap(A, B)) return;

            if (A.Shape == null && B.Shape == null)
            {
                // Normal points from A's centre toward B's.
                Vector Normal = B.Location - A.Location;
                Normal = Normal.Unit;
                Vector Tangent = Normal.Perp;
                // EA is A's surface point facing B and EB is B's surface point facing A; when the
                // circles overlap they pass each other, so their distance is the penetration.
                // Example: A at (0,0) radius 2 and B at (3,0) radius 2 give Normal (1,0), EA
                // (2,0), EB (1,0), Location (1.5,0) and Depth 1.
                Vector EA = A.Location + Normal * A.Radius, EB = B.Location - Normal * B.Radius;
                Vector Location = (EA + EB) / 2;
                double Depth = (EB - EA).Magnitude;

                RawCollisions.Add(new CollisionData
                {
                    A = A,
                    B = B,
                    Location = Location, // Point of penetration
                    Normal = Normal, // Unit Axis
                    Tangent = Tangent, // Perpendicular Axis
                    Depth = Depth,
                    Error = false
                });
                return;
            }
            if (A.Shape == null)
            {
                CircleVsShape(A, B);
                return;
            }
            // CircleVsShape always takes the circle first, so here the roles swap and the record
            // lists B as A.
            if (B.Shape == null)
            {
                CircleVsShape(B, A);
                return;
            }

            ShapeVsShape(A, B);
        }

        /// <summary>
        /// A must be the circle and B the polygon. Finds up to two points where the circle boundary
        /// crosses polygon edges, then turns the chord between them into the contact; each edge
        /// normal is Perp of its direction, matching the inner side used by PointInsideLine.
        /// </summary>
        private void CircleVsShape(Entity A, Entity B)
        {
            Vector Candidate;
            Vector Center = A.Location;
            double Radius = A.Radius;
            Vector[] Shape = B.Shape;

            int i, j;
            Vector EA = Vector.Invalid, EB = Vector.Invalid;
            Vector Line, Tangent, Normal;
            double dA, dB, delta, Omega;
            for (i = 0; i < Shape.Length; i++)
            {
                // Edge i runs to vertex j, wrapping from the last vertex back to the first so the
                // polygon is closed.
                if (i == Shape.Length - 1)
                    j = 0;
                else
                    j = i + 1;

                Line = Shape[j] - Shape[i];
                Tangent = Line.Unit;
                Normal = Tangent.Perp;
                // dA and dB are the signed offsets of the centre and of the edge's line along the
                // edge normal.
                dA = Vector.DotProduct(Center, Normal);
                dB = Vector.DotProduct(Shape[j], Normal);

                // Only edges whose line the circle reaches past on the normal side can yield
                // crossing points.
                if (dA + Radius > dB)
                {
                    delta = dB - dA;
                    // delta is the signed distance from the centre to the line along Normal, and
                    // Omega is half the chord the line cuts from the circle; example: Radius 2 and
                    // delta 1 give Omega √3.
                    Omega = Math.Sqrt(Radius * Radius - delta * delta);

                    // A line crossing is kept only if it is inside every other edge's half-plane;
                    // edge i is skipped because the point lies exactly on it and the strict test
                    // would reject it, which confines crossings to the edge's own span on a convex
                    // polygon.
                    Candidate = Center + Normal * delta + Tangent * Omega;
                    if (PointInsideShape(Candidate, Shape, i))
                    {
                        // The first two accepted crossings fill EA and then EB; any further ones
                        // are only logged.
                        if (!EA.Valid) EA = Candidate;
                        else if (!EB.Valid) EB = Candidate;
                        else LogFile.Write("[Collision Detection] ShapesCollide found more than two intersections.");
                    }

                    Candidate = Center + Normal * delta - Tangent * Omega;
                    if (PointInsideShape(Candidate, Shape, i))
                    {
                        if (!EA.Valid) EA = Candidate;
                        else if (!EB.Valid) EB = Candidate;
                        else LogFile.Write("[Collision Detection] ShapesCollide found more than two intersections.");
                    }
                }
            }

            // Two crossings form a chord, whose midpoint becomes Location and whose direction
            // becomes Tangent.
            if (EA.Valid && EB.Valid)
            {
                Vector Location = new Vector((EA.X + EB.X) / 2, (EA.Y + EB.Y) / 2);
                Tangent = (EB - EA).Unit;
                Normal = Tangent.Perp;
                // After the flip, Normal has no component pointing from the centre toward
                // Location, so it points from the chord back toward the circle's centre.
                if (Vector.DotProduct(Location - Center, Normal) > 0)
                    Normal *= -1;

                // Depth reduces to Radius minus the centre's distance to the chord line. Example:
                // centre (0,0), Radius 2 and a chord on x = 1 give Location (1,0), Normal (-1,0)
                // and Depth -1 - 0 + 2 = 1, stored as 1.001.
                double Depth = Vector.DotProduct(Location, Normal) - Vector.DotProduct(Center, Normal) + Radius;

                RawCollisions.Add(new CollisionData
                {
                    A = A,
                    B = B,
                    Location = Location, // Point of penetration
                    Normal = Normal, // Unit Axis
                    Tangent = Tangent, // Perpendicular Axis
                    Depth = Depth + 0.001,
                    Error = false
                });
            }
            else if (EA.Valid)
            {
                // A single crossing produces an error record with only A and B set, so Collisions
                // omits it and Errors returns it.
                LogFile.Write("[Collision Detection] ShapeAndCircleCollide found only one intersection. This should not happen.");
                RawCollisions.Add(new CollisionData
                {
                    A = A,
                    B = B,
                    Error = true
                });
            }
            else
            {
                // No crossings after EntitiesOverlap reported overlap is treated as one body
                // inside the other. Only Location is set, to the location of the entity with the
                // smaller Radius (A on a tie), and Error stays false, so the record appears in
                // Collisions with default Normal, Tangent and Depth.
                if (A.Radius <= B.Radius)
                    RawCollisions.Add(new CollisionData
                    {
                        A = A,
                        B = B,
                        Location = A.Location
                    });
                else
                    RawCollisions.Add(new CollisionData
                    {
                        A = A,
                        B = B,
                        Location = B.Location
                    });
            }
        }

        /// <summary>
        /// Tests every edge of A against every edge of B and keeps the first two crossings found,
        /// logging any more; shapes meeting only at a shared vertex add no crossing there, because
        /// IntersectionLS rejects segments that share an endpoint.
        /// </summary>
        private void ShapeVsShape(Entity A, Entity B)
        {
            Vector[] ShapeA = A.Shape;
            Vector[] ShapeB = B.Shape;
            int i, j, a, b;
            Vector Ia = Vector.Invalid, Ib = Vector.Invalid;
            for (i = 0; i < ShapeA.Length; i++)
            {
                if (i == ShapeA.Length - 1)
                    j = 0;
                else
                    j = i + 1;

                for (a = 0; a < ShapeB.Length; a++)
                {
                    if (a == ShapeB.Length - 1)
                        b = 0;
                    else
                        b = a + 1;

                    Vector Output = IntersectionLS(ShapeA[i], ShapeA[j], ShapeB[a], ShapeB[b]);
                    if (Output.Valid)
                    {
                        if (!Ia.Valid)
                            Ia = Output;
                        else if (!Ib.Valid)
                            Ib = Output;
                        else
                            LogFile.Write("[Collision Detection] ShapesCollide found more than two intersections.");// Triggers when lines have more than 1 intersection
                    }
                }
            }

            // Location is the midpoint of the two crossings, and Tangent runs along the line
            // through them.
            if (Ia.Valid && Ib.Valid)
            {
                Vector CollisionPoint = new Vector((Ia.X + Ib.X) / 2, (Ia.Y + Ib.Y) / 2);
                Vector Tangent = (Ib - Ia).Unit;
                Vector Normal = Tangent.Perp;
                // The flip makes Normal point from the crossing line toward the vertex average of
                // A.
                Vector ACenter = CenterOfShape(ShapeA);
                if (Vector.DotProduct(CollisionPoint - ACenter, Normal) > 0)
                    Normal *= -1;

                // Depth is the largest distance from the crossing line along Normal, taken over A
                // vertices inside B (behind the line) and B vertices inside A (ahead of it),
                // starting from 0. Example: a plane value of 5, an A vertex inside B at 4.2 and a
                // B vertex inside A at 5.5 give 0.8 and 0.5, so Depth becomes 0.801.
                double IntersectionPlane = Vector.DotProduct(CollisionPoint, Normal);
                double BestDepth = 0;
                int i2;
                double PointDepth;
                for (i2 = 0; i2 < ShapeA.Length; i2++)
                {
                    if (PointInsideShape(ShapeA[i2], ShapeB, -1))
                    {
                        PointDepth = IntersectionPlane - Vector.DotProduct(ShapeA[i2], Normal);
                        if (PointDepth > BestDepth)
                            BestDepth = PointDepth;
                    }
                }
                int i3;
                double PointDepth3;
                for (i3 = 0; i3 < ShapeB.Length; i3++)
                {
                    if (PointInsideShape(ShapeB[i3], ShapeA, -1))
                    {
                        PointDepth3 = Vector.DotProduct(ShapeB[i3], Normal) - IntersectionPlane;
                        if (PointDepth3 > BestDepth)
                            BestDepth = PointDepth3;
                    }
                }

                RawCollisions.Add(new CollisionData
                {
                    A = A,
                    B = B,
                    Location = CollisionPoint, // Point of penetration
                    Normal = Normal, // Unit Axis
                    Tangent = Tangent, // Perpendicular Axis
                    Depth = BestDepth + 0.001,
                    Error = false
                });
            }
            else if (Ia.Valid)
            {
                // Same one-crossing error record as in CircleVsShape.
                LogFile.Write("[Collision Detection] ShapesCollide found only one intersection. This should not happen.");
                RawCollisions.Add(new CollisionData
                {
                    A = A,
                    B = B,
                    Error = true
                });
            }
            else
            {
                // Same containment record as in CircleVsShape; with polygons this branch is also
                // reached when overlap came only from a shared vertex whose edges add no crossing.
                if (A.Radius <= B.Radius)
                    RawCollisions.Add(new CollisionData
                    {
                        A = A,
                        B = B,
                        Location = A.Location
                    });
                else
                    RawCollisions.Add(new CollisionData
                    {
                        A = A,
                        B = B,
                        Location = B.Location
                    });
            }
        }
        
        #region Low-Level Overlapping

        /// <summary>
        /// Static overlap test that needs no instance state and runs before any contact geometry is
        /// built.
        /// </summary>
        public static bool EntitiesOverlap(Entity A, Entity B)
        {
            if (!A.Solid || !B.Solid)
                return false; // No collisions if either entity is not solid
            else if (A.SkipCollision(B) || B.SkipCollision(A))
                return false; // No collisions if either entity is set to skip collision tests between them
            else if (A.Radius + B.Radius < Vector.Distance(B.Location, A.Location))
                return false; // No collisions if the Distance between things is greater than the combined radius of those things

            if (A.Shape == null && B.Shape == null)
                return true; // No shapes imply a perfect circle

            if (A.Shape == null)
                return CircleShapeOverlap(A.Location, A.Radius, B.Shape);
            if (B.Shape == null)
                return CircleShapeOverlap(B.Location, B.Radius, A.Shape);

            return ShapesOverlap(A.Shape, B.Shape);
        }

        /// <summary>
        /// Reports overlap through vertex tests: a vertex of B equal to a vertex of A whose
        /// neighbouring edges match or interleave, or a vertex of either shape strictly inside the
        /// other.
        /// </summary>
        public static bool ShapesOverlap(Vector[] ShapeA, Vector[] ShapeB)
        {
            for (int i = 0; i < ShapeB.Length; i++)
            {
                // Shared is the index in A of a vertex equal to ShapeB[i], or -1 when there is
                // none.
                int Shared = PointSharedShape(ShapeB[i], ShapeA);

                if (Shared >= 0)
                {
                    Vector A1, A2, A3, B2;

                    // A1 and A3 are the previous and next vertices of A around the shared one, and
                    // B2 and B3 are those of B, each wrapping at the ends of its array.
                    if (Shared == 0)
                        A1 = ShapeA[ShapeA.Length - 1];
                    else
                        A1 = ShapeA[Shared - 1];

                    if (i == 0)
                        B2 = ShapeB[ShapeB.Length - 1];
                    else
                        B2 = ShapeB[i - 1];

                    if (Shared == ShapeA.Length - 1)
                        A3 = ShapeA[0];
                    else
                        A3 = ShapeA[Shared + 1];

                    Vector B3;
                    if (i == ShapeB.Length - 1)
                        B3 = ShapeB[0];
                    else
                        B3 = ShapeB[i + 1];

                    // Each value is the direction, as an Angle converted to double, of an edge
                    // leaving the shared vertex.
                    double AAB = (Angle)(A1 - ShapeA[Shared]);
                    double AAC = (Angle)(A3 - ShapeA[Shared]);
                    double ABB = (Angle)(B2 - ShapeB[i]);
                    double ABC = (Angle)(B3 - ShapeB[i]);

                    // Overlap holds when both edge directions match exactly or any direction of
                    // one shape lies between the other's two according to Angle.AngleIsBetween; if
                    // not, this vertex gets no inside test, because that test sits in the else
                    // branch.
                    if ((AAB == ABB && AAC == ABC) || (Angle.AngleIsBetween((Angle)ABB, (Angle)AAB, (Angle)AAC)) || Angle.AngleIsBetween((Angle)ABC, (Angle)AAB, (Angle)AAC) || Angle.AngleIsBetween((Angle)AAB, (Angle)ABB, (Angle)ABC) || Angle.AngleIsBetween((Angle)AAC, (Angle)ABB, (Angle)ABC))
                        return true;// Two Points of A reside on either side of a line of B, or two points of B reside on either side of a line of A
                }
                else if (PointInsideShape(ShapeB[i], ShapeA, -1))
                {
                    return true;
                }
            }

            // This second pass checks A vertices inside B, which the first loop never tests.
            for (int i = 0; i < ShapeA.Length; i++)
            {
                if (PointInsideShape(ShapeA[i], ShapeB, -1))
                    return true;
            }

            return false;
        }
        /// <summary>
        /// True only if CircleInsideLine passes for every edge, so a single edge whose outer side
        /// holds the whole circle rules out overlap; an empty Shape returns true.
        /// </summary>
        public static bool CircleShapeOverlap(Vector Location, double Radius, Vector[] Shape)
        {
            for (int i = 0; i < Shape.Length; i++)
            {
                int j;
                if (i == Shape.Length - 1)
                    j = 0;
                else
                    j = i + 1;

                if (!CircleInsideLine(Location, Radius, Shape[i], Shape[j]))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Tests whether a circle reaches the inner side of edge Line1 to Line2, taking the side
        /// Perp points to as inner and treating the two end vertices as rounded corners.
        /// </summary>
        private static bool CircleInsideLine(Vector Location, double Radius, Vector Line1, Vector Line2)
        {
            Vector Tangent = (Line2 - Line1).Unit;
            Vector Normal = (Line2 - Line1).Unit.Perp;

            double CircleE = Vector.DotProduct(Location, Normal);
            double FarPointE = Vector.DotProduct(Line1, Normal);
            if (CircleE > FarPointE) // Circle is on same side as second point
                return true;

            // With the centre outside, its projection on the edge direction picks the nearest
            // feature: an end vertex when it falls before Line1 or beyond Line2, otherwise the
            // edge itself.
            double CircleTangent = Vector.DotProduct(Location, Tangent);
            double PointTangentA = Vector.DotProduct(Line1, Tangent);
            double PointTangentB = Vector.DotProduct(Line2, Tangent);

            if (CircleTangent <= PointTangentA)
            {
                return (Vector.Distance(Location, Line1) < Radius);// Circle is on side of (Line1) vertex
            }

            if (CircleTangent >= PointTangentB)
            {
                return (Vector.Distance(Location, Line2) < Radius);// Circle is on side of (Line2) vertex
            }

            // Example: FarPointE 0, CircleE -1.5 and Radius 2 give 0.5 > 0, so the circle reaches
            // across the line; with Radius 1 it does not.
            return (CircleE + Radius > FarPointE);// Circle is either + Radius or - Radius away from FarPoint
        }

        /// <summary>
        /// Requires the point to lie strictly on the inner side of every edge except index Skip,
        /// where -1 skips none. This matches the polygon interior only for a convex polygon wound
        /// so each edge's Perp points inward, and points exactly on an edge count as outside.
        /// </summary>
        private static bool PointInsideShape(Vector Point, Vector[] Shape, int Skip)
        {
            for (int i = 0; i < Shape.Length; i++)
                if (i != Skip)
                {
                    int j;
                    if (i == Shape.Length - 1)
                        j = 0;
                    else
                        j = i + 1;

                    if (!PointInsideLine(Point, Shape[i], Shape[j]))
                        return false;
                }
            return true;
        }
        private static bool PointInsideLine(Vector PointA, Vector LineB1, Vector LineB2)
        {
            // Normal is not normalised, which is harmless because only the sign of the comparison
            // matters.
            Vector Normal = (LineB2 - LineB1).Perp;
            return (Vector.DotProduct(PointA, Normal) > Vector.DotProduct(LineB1, Normal));
        }
        /// <summary>
        /// Returns the first index whose vertex equals Point under Vector's == operator, or -1 when
        /// none does.
        /// </summary>
        private static int PointSharedShape(Vector Point, Vector[] Shape)
        {
            for (int i = 0; i < Shape.Length; i++)
                if (Point == Shape[i])
                    return i;
            return -1;
        }
        
        /// <summary>
        /// Intersects segments Aa to Ab and Ba to Bb, returning Vector.Invalid when they have no
        /// single crossing point.
        /// </summary>
        private static Vector IntersectionLS(Vector Aa, Vector Ab, Vector Ba, Vector Bb)
        {
            // Segments that share an endpoint count as not crossing.
            if (Aa == Ba || Aa == Bb || Ab == Ba || Ab == Bb)
                return Vector.Invalid;

            double Denominator = (Bb.Y - Ba.Y) * (Ab.X - Aa.X) - (Bb.X - Ba.X) * (Ab.Y - Aa.Y);
            // A near-zero denominator means the segments are parallel or collinear, and both cases
            // return no point.
            if (Math.Abs(Denominator) < 0.00001)
                return Vector.Invalid;

            // Ub is the fraction along segment A and Ua the fraction along segment B, and the
            // point is built from A with Ub. Example: A (0,0)–(4,0) and B (1,-1)–(1,1) give
            // denominator 8, Ua 0.5, Ub 0.25 and point (1,0).
            double Ua = ((Ab.X - Aa.X) * (Aa.Y - Ba.Y) - (Ab.Y - Aa.Y) * (Aa.X - Ba.X)) / Denominator;
            double Ub = ((Aa.Y - Ba.Y) * (Bb.X - Ba.X) - (Aa.X - Ba.X) * (Bb.Y - Ba.Y)) / Denominator;

            if (Ua >= 0 && Ua <= 1 && Ub >= 0 && Ub <= 1)
                return new Vector(Aa.X + Ub * (Ab.X - Aa.X), Aa.Y + Ub * (Ab.Y - Aa.Y));
            else
                return Vector.Invalid;
        }
        
        /// <summary>
        /// Returns the plain average of the vertices rather than the area centroid; ShapeVsShape
        /// uses it only to orient the contact normal.
        /// </summary>
        private static Vector CenterOfShape(Vector[] Shape)
        {
            Vector Temp = Vector.Empty;
            for (int i = 0; i < Shape.Length; i++)
                Temp += Shape[i];

            return Temp / Shape.Length;
        }
        
        #endregion
    }

    /// <summary>
    /// Non-solid entity that draws the outlines of the two entities passed to Set and removes
    /// itself once its time limit passes.
    /// </summary>
    internal class CollisionViewer : Entity
    {
        /// <summary>
        /// Default colours, kept when Set receives a CollisionType other than 1 or 2.
        /// </summary>
        Texture First = new Texture("Blue");
        Texture Second = new Texture("Green");

        /// <summary>
        /// -1 means no expiry, because Update destroys the viewer only after a positive limit has
        /// been set.
        /// </summary>
        double TimeLimit = -1;

        Vector[] AShape;
        Vector ALocation;
        double ARadius;
        Vector[] BShape;
        Vector BLocation;
        double BRadius;
        /// <summary>
        /// Stores A's Shape when it has one, otherwise its Location and Radius, and does the same
        /// for B.
        /// </summary>
        public void Set(Entity A, Entity B, byte CollisionType)
        {
            if (A.Shape != null) AShape = A.Shape;
            else
            {
                ALocation = A.Location;
                ARadius = A.Radius;
            }
            if (B.Shape != null) BShape = B.Shape;
            else
            {
                BLocation = B.Location;
                BRadius = B.Radius;
            }

            switch (CollisionType)
            {
                // Type 1 lasts 30 units of World.Time in red and orange, type 2 lasts 10 in yellow
                // and goldenrod, and any other value lasts 3 with the default textures.
                case 1:
                    TimeLimit = World.Time + 30;
                    First = (Texture)"Red";
                    Second = (Texture)"Orange";
                    break;
                case 2:
                    TimeLimit = World.Time + 10;
                    First = (Texture)"Yellow";
                    Second = (Texture)"Goldenrod";
                    break;
                default:
                    TimeLimit = World.Time + 3;
                    break;
            }
        }

        /// <summary>
        /// Draws each polygon edge as a stretched sprite centred on the edge midpoint, rotated by
        /// the edge angle plus Angle.Right and as long as the edge; A's lines are 0.05 thick and
        /// B's are 0.02.
        /// </summary>
        public override void Draw(SpriteCache Cache)
        {
            int i;
            Vector S, E;
            if (AShape != null)
            {
                for (i = 0; i < AShape.Length; i++)
                {
                    S = AShape[i];
                    if (i + 1 == AShape.Length)
                        E = AShape[0];
                    else
                        E = AShape[i + 1];

                    Cache.AddForegroundSprite(ref First, new Vector((S.X + E.X) / 2, (S.Y + E.Y) / 2), (Angle)(S - E) + Angle.Right, new Size((S - E).Magnitude, 0.05));
                }
            }
            // The ring loop is not guarded by AShape, so it runs for either kind of side using
            // whatever ALocation and ARadius hold.
            for (i = 0; i < Circle32.Length; i++)
                Cache.AddForegroundSprite(ref First, ALocation + Circle32[i] * ARadius, (Angle)CircleAngle32[i], new Size(CircleEdge32 * ARadius, 0.05));

            if (BShape != null)
            {
                for (i = 0; i < BShape.Length; i++)
                {
                    S = BShape[i];
                    if (i + 1 == BShape.Length)
                        E = BShape[0];
                    else
                        E = BShape[i + 1];

                    Cache.AddForegroundSprite(ref Second, new Vector((S.X + E.X) / 2, (S.Y + E.Y) / 2), (Angle)(S - E) + Angle.Right, new Size((S - E).Magnitude, 0.02));
                }
            }
            for (i = 0; i < Circle32.Length; i++)
                Cache.AddForegroundSprite(ref Second, BLocation + Circle32[i] * BRadius, (Angle)CircleAngle32[i], new Size(CircleEdge32 * BRadius, 0.02));
        }

        /// <summary>
        /// Circle32 holds offsets that are scaled by the radius, CircleAngle32 holds the sprite
        /// angle for the offset at the same index, and CircleEdge32 is each segment's length per
        /// unit of radius; CircleAngle32 must be at least as long as Circle32.
        /// </summary>
        double CircleEdge32 = 0.1969828;
        Vector[] Circle32 = new Vector[] { new Vector(1, 0), new Vector(0.98078528040323, -0.195090322016128), new Vector(0.923879532511287, -0.38268343236509), new Vector(0.831469612302545, -0.555570233019602), new Vector(0.707106781186548, -0.707106781186547), new Vector(0.555570233019602, -0.831469612302545), new Vector(0.38268343236509, -0.923879532511287), new Vector(0.195090322016128, -0.98078528040323), new Vector(0, -1), new Vector(-0.195090322016128, -0.98078528040323), new Vector(-0.38268343236509, -0.923879532511287), new Vector(-0.555570233019602, -0.831469612302545), new Vector(-0.707106781186547, -0.707106781186548), new Vector(-0.831469612302545, -0.555570233019602), new Vector(-0.923879532511287, -0.38268343236509), new Vector(-0.98078528040323, -0.195090322016129), new Vector(-1, 0), new Vector(-0.98078528040323, 0.195090322016128), new Vector(-0.923879532511287, 0.38268343236509), new Vector(-0.831469612302545, 0.555570233019602), new Vector(-0.707106781186548, 0.707106781186547), new Vector(-0.555570233019602, 0.831469612302545), new Vector(-0.38268343236509, 0.923879532511287), new Vector(-0.195090322016129, 0.98078528040323), new Vector(0, 1), new Vector(0.195090322016128, 0.98078528040323), new Vector(0.38268343236509, 0.923879532511287), new Vector(0.555570233019602, 0.831469612302545), new Vector(0.707106781186547, 0.707106781186548), new Vector(0.831469612302545, 0.555570233019602), new Vector(0.923879532511287, 0.38268343236509), new Vector(0.98078528040323, 0.195090322016129) };
        double[] CircleAngle32 = new double[] { -1.5707963267949, -1.37444678594553, -1.17809724509617, -0.98174770424681, -0.785398163397448, -0.589048622548086, -0.392699081698724, -0.196349540849362, 0, 0.196349540849362, 0.392699081698724, 0.589048622548086, 0.785398163397448, 0.981747704246811, 1.17809724509617, 1.37444678594553, 1.5707963267949, 1.76714586764426, 1.96349540849362, 2.15984494934298, 2.35619449019234, 2.55254403104171, 2.74889357189107, 2.94524311274043, 3.14159265358979, 3.33794219443916, 3.53429173528852, 3.73064127613788, 3.92699081698724, 4.1233403578366, 4.31968989868597, 4.51603943953533 };

        /// <summary>
        /// Setting Solid to false makes EntitiesOverlap reject the viewer, so it never produces
        /// collision records.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            Name = "Collision Viewer";
            Solid = false;
            Visible = true;
            CollisionRadius = double.PositiveInfinity;
        }

        /// <summary>
        /// Destroy is called once World.Time has passed the limit, and base.Update still runs in
        /// that same call.
        /// </summary>
        public override void Update(double DT)
        {
            if (TimeLimit > 0 && TimeLimit < World.Time)
                Destroy();

            base.Update(DT);
        }
    }

    /// <summary>
    /// One contact result: error records set only A and B, containment records add only Location,
    /// and full contacts set every field, with Normal a unit vector and a 0.001 margin added to
    /// Depth in the circle-polygon and polygon-polygon paths.
    /// </summary>
    public struct CollisionData
    {
        public Entity A, B;
        public Vector Location;// Point of penetration
        public Vector Normal, Tangent;// Axes
        public double Depth;// Penetration Distance
        internal bool Error;
    }
}
