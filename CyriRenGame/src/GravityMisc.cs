/*
 * Marked with MapEntity, these entities either change other entities' velocities every update or
 * mark a spot briefly. GravityWell pulls nearby entities toward itself. VoidplaneGravity pushes
 * every eligible entity toward the line Y = 0. Both walk World.Entities each update and skip
 * static entities, themselves, and entities whose CanInfluence is false. Each velocity change is
 * scaled by DT and divided by the target's Mass, so heavier entities respond less. Ball is a
 * simple eligible body, and CollideTestSpot is a marker that removes itself after half a second.
 */
using System;

namespace CyriRen
{
    [MapEntity]
    class Ball : Entity
    {
        protected override void Init()
        {
            base.Init();
            Name = "Generic Ball";
            Texture = new Texture("ShipBuilder.PivotIndicatorActive");
            TextureSize = 2;
            Mass = 10;
            CollisionRadius = 1;
            // The two field entities below skip any entity whose CanInfluence is false, so this is
            // what lets a ball be pulled.
            CanInfluence = true;
        }
    }
    [MapEntity]
    class GravityWell : Entity
    {
        [MapProperty]
        public double Range = 10;
        [MapProperty]
        public double Force = 10;
        protected override void Init()
        {
            base.Init();
            Name = "Gravity Well";
            Texture = new Texture("ShipBuilder.PivotIndicator");
            TextureSize = 3;
            CollisionRadius = 1.5;
            Solid = false;
        }
        public override void Update(double DT)
        {
            base.Update(DT);
            foreach (Entity E in World.Entities)
            {
                if (E.Static == false && E != this && E.CanInfluence == true)
                {
                    double Dist = Vector.Distance(Location, E.Location);
                    // The Dist > 0 check keeps an entity sitting exactly on the well out of the
                    // Normalized call below. The range is exclusive, so an entity at exactly Range
                    // is not pulled.
                    if (Dist > 0 && Dist < Range)
                    {
                        // The pull grows linearly with distance, from zero at the centre to Force
                        // at the edge. For example, with DT 0.1, Force 10, Range 10, Dist 5 and
                        // Mass 10, Pull is 0.1*10*5/10/10 = 0.05.
                        double Pull = DT * Force * Dist / Range / E.Mass;
                        E.Velocity += (Location - E.Location).Normalized * Pull;
                    }
                }
            }
        }
    }
    [MapEntity]
    class VoidplaneGravity : Entity
    {
        [MapProperty]
        public double Force = 20;
        protected override void Init()
        {
            base.Init();
            Name = "Global Voidplane Gravity";
            Texture = new Texture("ShipBuilder.PivotIndicator");
            TextureSize = 3;
            Solid = false;
            Visible = false;
        }
        public override void Update(double DT)
        {
            base.Update(DT);
            foreach (Entity E in World.Entities)
            {
                if (E.Static == false && E != this && E.CanInfluence == true)
                {
                    // Below Y = 0 the push is up, otherwise down, so entities oscillate around the
                    // line. An entity at exactly Y = 0 is pushed down. With DT 0.1, Force 20 and
                    // Mass 10, velocity changes by 0.2 per update.
                    if(E.Location.Y<0)
                        E.Velocity += new Vector(0, 1) * (DT * Force / E.Mass);
                    else
                        E.Velocity += new Vector(0, -1) * (DT * Force / E.Mass);
                }
            }
        }
    }
    class CollideTestSpot : Entity
    {
        double LifeTime = 0;
        double LifeSpan = 0.5;
        public override void Update(double DT)
        {
            // LifeTime accumulates DT and the spot destroys itself once it reaches LifeSpan, 0.5
            // seconds.
            LifeTime += DT;
            if (LifeTime >= LifeSpan)
                Destroy();
        }
        protected override void Init()
        {
            base.Init();
            Name = "CollideTestSpot";
            Texture = new Texture("ShipBuilder.PivotIndicator");
            DrawOrder = 10000;
            TextureSize = 0.5;
            Solid = false;
        }
    }
}
