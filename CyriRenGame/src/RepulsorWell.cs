/*
 * Pushes each non-static, influenceable entity within Range straight away from the well's centre,
 * with a strength that falls linearly to zero at Range, and draws two growing rings as its effect.
 */
using System;

namespace CyriRen
{
    [MapEntity]
    class RepulsorWell : Entity
    {
        [MapProperty]
        public double Range = 10;
        [MapProperty]
        public double Force = 10;

        private Texture EffectTexture = "#80808020";
        private double EffectSize;
        private double EffectSizeB;

        protected override void Init()
        {
            base.Init();

            Name = "Repulsor Well";

            DesignTexture = new Texture("ShipBuilder.PivotIndicator");
            TextureSize = 3;

            CollisionRadius = 1.5;

            Solid = false;
        }

        public override void Deploy()
        {
            // Range is set before base.Deploy, so the base sees Range and not the 1.5 from Init.
            CollisionRadius = Range;

            EffectSize = 0;
            EffectSizeB = Range / 2;

            base.Deploy();
        }

        public override void Update(double DT)
        {
            base.Update(DT);

            double D;
            double Strength;

            foreach (Entity E in World.Entities)
                if (!E.Static && (E != this) && E.CanInfluence)
                {
                    D = Vector.Distance(Location, E.Location);
                    // D > 0 skips an entity at the exact centre, where there is no direction to
                    // push.
                    if ((D > 0) && (D < Range))
                    {
                        // For example, Force 10, Range 10, D 5 and Mass 2 give 10 * 0.5 / 2 = 2.5.
                        Strength = Force * (1 - D / Range) / E.Mass;
                        E.ApplyForce((E.Location - Location).Unit * Strength, 0);
                    }
                }

            // Each ring grows 10 units per second and wraps to 0 past Range. The second ring
            // starts at Range / 2, so the two stay half a cycle apart.
            EffectSize += 10 * DT;
            if (EffectSize > Range)
                EffectSize = 0;

            EffectSizeB += 10 * DT;
            if (EffectSizeB > Range)
                EffectSizeB = 0;
        }

        public override void Draw(SpriteCache Cache)
        {
            Cache.AddCircle(ref EffectTexture, Location, Rotation, EffectSize);
            Cache.AddCircle(ref EffectTexture, Location, Rotation, EffectSizeB);
        }
    }
}
