/*
 * Draws collision outlines for solid entities near the camera as thin foreground sprites. Groups
 * get green rings, entities with a Shape get red polygon edges plus a yellow ring, and all other
 * entities get an orange ring. Draw walks World.Entities, culls each entity by distance, and hands
 * groups to DrawGroup. DrawGroup draws the group's ring, then applies the same cull and dispatch
 * to its children recursively, so every nested group gets its own ring. Every ring is built from
 * the 32-point tables Circle32 and CircleAngle32, read by the same index and scaled by the
 * entity's Radius.
 */
using System;

using CyriRen;

namespace CyriRen
{
    public class CollisionMapper : Entity
    {
        /// <summary>
        /// The textures are mutable fields rather than readonly because AddForegroundSprite takes
        /// them by ref, and C# rejects passing a readonly field by ref outside a constructor.
        /// </summary>
        protected Texture Red = new Texture("Red");
        protected Texture Orange = new Texture("Orange");
        protected Texture Yellow = new Texture("Yellow");
        protected Texture Green = new Texture("Green");

        protected override void Init() 
        {
            base.Init();
            
            Name = "Collision Mapper";
            // Not solid, so if the mapper itself is in World.Entities, the Solid check in Draw
            // skips it.
            Solid = false;
            Visible = true;

            CollisionRadius = Double.PositiveInfinity;
        }

        public override void Draw(SpriteCache Cache)
        {
            foreach (Entity A in World.Entities)
            {
                // Cull test, where 1.414213562373 is √2. With CameraZoom 10, an entity of Radius 2
                // is drawn when its Location lies within 14.14 + 2 = 16.14 of the camera. Only
                // solid entities pass.
                if (A.Solid && Vector.Distance(World.CameraLocation, A.Location) <= (World.CameraZoom * 1.414213562373 + A.Radius))
                {
                    if (A is Group)
                    {
                        DrawGroup(A as Group, Cache);
                    }
                    else
                    {
                        DrawEntity(A, Cache);
                    }
                }
            }
        }

        protected virtual void DrawGroup(Group G, SpriteCache Cache)
        {
            // Each of the 32 segments is centred on a unit-circle point scaled by Radius and
            // turned by the matching CircleAngle32 entry. It is CircleEdge32·Radius long and 0.1
            // thick.
            for (int i = 0; i < Circle32.Length; i++)
            {
                Cache.AddForegroundSprite(
                    ref Green,
                    G.Location + Circle32[i] * G.Radius,
                    (Angle)CircleAngle32[i],
                    new Size(CircleEdge32 * G.Radius, 0.1));
            }

            foreach (Entity A in G.Children)
            {
                // Children use the same cull as Draw, and a child group recurses, so its ring and
                // its own children are drawn too.
                if (A.Solid && Vector.Distance(World.CameraLocation, A.Location) <= (World.CameraZoom * 1.414213562373 + A.Radius))
                {
                    if (A is Group)
                    {
                        DrawGroup(A as Group, Cache);
                    }
                    else
                    {
                        DrawEntity(A, Cache);
                    }
                }
            }
        }

        protected virtual void DrawEntity(Entity A, SpriteCache Cache)
        {
            // Shape points are used directly as drawing positions, not offset by Location.
            if (A.Shape != null)
            {
                for (int i = 0; i < A.Shape.Length; i++)
                {
                    Vector A1 = A.Shape[i];
                    Vector A2;

                    // The last vertex pairs with the first to close the outline, so a three-point
                    // shape gives edges 0–1, 1–2 and 2–0.
                    if (i + 1 == A.Shape.Length)
                    {
                        A2 = A.Shape[0];
                    }
                    else
                    {
                        A2 = A.Shape[i + 1];
                    }

                    // Each edge sprite sits at the edge midpoint, is as long as the edge, and is
                    // angled at the edge direction plus Angle.Right.
                    Cache.AddForegroundSprite(
                        ref Red,
                        new Vector((A1.X + A2.X) / 2, (A1.Y + A2.Y) / 2),
                        (Angle)(A1 - A2) + Angle.Right,
                        new Size((A1 - A2).Magnitude, 0.1));
                }

                // Shaped entities also get their Radius ring in yellow, drawn even when Shape is
                // empty.
                for (int i = 0; i < Circle32.Length; i++)
                {
                    Cache.AddForegroundSprite(
                        ref Yellow,
                        A.Location + Circle32[i] * A.Radius,
                        (Angle)CircleAngle32[i],
                        new Size(CircleEdge32 * A.Radius, 0.1));
                }
            }
            else
            {
                // Without a Shape, only the orange Radius ring is drawn.
                for (int i = 0; i < Circle32.Length; i++)
                {
                    Cache.AddForegroundSprite(
                        ref Orange,
                        A.Location + Circle32[i] * A.Radius,
                        (Angle)CircleAngle32[i],
                        new Size(CircleEdge32 * A.Radius, 0.1));
                }
            }
        }

        /// <summary>
        /// 0.1969828 matches 2·tan(π/32). A tangent segment of that length times Radius, centred on
        /// a ring point, reaches to where it meets the next point's segment, so the 32 segments
        /// close into a ring.
        /// </summary>
        public double CircleEdge32 = 0.1969828;

        /// <summary>
        /// Unit vectors at steps of π/16 (11.25°), starting at (1,0) with Y going negative first.
        /// Index i pairs with CircleAngle32[i].
        /// </summary>
        public Vector[] Circle32 = new Vector[32]
            {
                new Vector(+1.000, +0.000),
                new Vector(+0.98078528040323, -0.195090322016128), 
                new Vector(+0.923879532511287, -0.38268343236509),
                new Vector(+0.831469612302545, -0.555570233019602),
                new Vector(+0.707106781186548, -0.707106781186547), 
                new Vector(+0.555570233019602, -0.831469612302545),
                new Vector(+0.38268343236509, -0.923879532511287),
                new Vector(+0.195090322016128, -0.98078528040323),
                new Vector(+0.000, -1.000),
                new Vector(-0.195090322016128, -0.98078528040323),
                new Vector(-0.38268343236509, -0.923879532511287),
                new Vector(-0.555570233019602, -0.831469612302545),
                new Vector(-0.707106781186547, -0.707106781186548),
                new Vector(-0.831469612302545, -0.555570233019602),
                new Vector(-0.923879532511287, -0.38268343236509),
                new Vector(-0.98078528040323, -0.195090322016129),
                new Vector(-1.000, +0.000),
                new Vector(-0.98078528040323, +0.195090322016128),
                new Vector(-0.923879532511287, +0.38268343236509),
                new Vector(-0.831469612302545, +0.555570233019602),
                new Vector(-0.707106781186548, +0.707106781186547),
                new Vector(-0.555570233019602, +0.831469612302545),
                new Vector(-0.38268343236509, +0.923879532511287),
                new Vector(-0.195090322016129, +0.98078528040323),
                new Vector(+0.000, +1.000),
                new Vector(+0.195090322016128, +0.98078528040323),
                new Vector(+0.38268343236509, +0.923879532511287),
                new Vector(+0.555570233019602, +0.831469612302545),
                new Vector(+0.707106781186547, +0.707106781186548),
                new Vector(+0.831469612302545, +0.555570233019602), 
                new Vector(+0.923879532511287, +0.38268343236509),
                new Vector(+0.98078528040323, +0.195090322016129)
            };

        /// <summary>
        /// Entry i equals -π/2 + i·π/16, rising from -π/2 to π + 7π/16 over the same 32 steps as
        /// Circle32.
        /// </summary>
        public double[] CircleAngle32 = new double[32]
            {
                   -Math.PI / 2,
                   -Math.PI / 2 + Math.PI / 16,
                   -Math.PI / 2 + 2 * (Math.PI / 16),
                   -Math.PI / 2 + 3 * (Math.PI / 16),
                   -Math.PI / 2 + 4 * (Math.PI / 16),
                   -Math.PI / 2 + 5 * (Math.PI / 16),
                   -Math.PI / 2 + 6 * (Math.PI / 16),
                   -Math.PI / 2 + 7 * (Math.PI / 16),
                   +0,
                   +0    + 1 * (Math.PI / 16),
                   +0    + 2 * (Math.PI / 16),
                   +0    + 3 * (Math.PI / 16),
                   +0    + 4 * (Math.PI / 16),
                   +0    + 5 * (Math.PI / 16),
                   +0    + 6 * (Math.PI / 16),
                   +0    + 7 * (Math.PI / 16),
                   +Math.PI / 2,
                   +Math.PI / 2 + Math.PI / 16,
                   +Math.PI / 2 + 2 * (Math.PI / 16),
                   +Math.PI / 2 + 3 * (Math.PI / 16),
                   +Math.PI / 2 + 4 * (Math.PI / 16),
                   +Math.PI / 2 + 5 * (Math.PI / 16),
                   +Math.PI / 2 + 6 * (Math.PI / 16),
                   +Math.PI / 2 + 7 * (Math.PI / 16),
                   +Math.PI,
                   +Math.PI    + 1 * (Math.PI / 16),
                   +Math.PI    + 2 * (Math.PI / 16),
                   +Math.PI    + 3 * (Math.PI / 16),
                   +Math.PI    + 4 * (Math.PI / 16),
                   +Math.PI    + 5 * (Math.PI / 16),
                   +Math.PI    + 6 * (Math.PI / 16),
                   +Math.PI    + 7 * (Math.PI / 16)
            };
    }
}
