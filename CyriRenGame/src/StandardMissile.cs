/*
 * A short-burn missile. Deploy attaches a backward-facing exhaust and sets burn-out 2 seconds of
 * World.Time ahead; Update pushes the missile along its heading until then, and afterwards clears
 * Acceleration and turns the flame off. A hit does 1.5 damage to shield bubbles and the missile
 * flies on. It does 3 to other Damageable entities and dies, and any other non-null hit also
 * destroys it.
 */
using System;
using System.Drawing;
using CyriRen;

namespace CyriRen
{
    class StandardMissile : EnergyProjectile
    {
        protected EngineExhaust Flame = null;

        double BurnOutTime = -1;
        protected override void Init()
        {
            this.Texture = "Red";
            this.TextureSize = new Size(.25, 1);
            CollisionMap = new Vector[] { new Vector(.125, .5), new Vector(.125, -.5),
                                            new Vector(-.125, -.5), new Vector(-.125, .5)};
            base.Init();
        }
        public override void Deploy()
        {
            base.Deploy();

            BurnOutTime = World.Time + 2;
            Flame = World.Make("EngineExhaust", this, new Vector(0, -.5), Math.PI) as EngineExhaust;
            Flame.Scale = new Size (0.25, 2);
            Flame.Active = true;
        }

        public override void Update(double DT)
        {
            base.Update(DT);

            // BurnOutTime stays -1 until Deploy sets it, and -1 counts as burned out.
            if (BurnOutTime < 0 || World.Time > BurnOutTime)
            {
                Acceleration = Vector.Empty;
                Flame.Active = false;
            }
            else
            {
                ApplyForce(new Vector(0, 25) + Rotation, 0);
            }

        }

        public override void Collision(Entity Other, double CT, double DT, Vector CL, Vector CF)
        {
            base.Collision(Other, CT, DT, CL, CF);

            // ShieldBubble is tested before the general Damageable case; if the order were
            // swapped, bubbles would take 3 damage and destroy the missile.
            if (Other is ShieldBubble)
            {
                (Other as Damageable).Damage(this, this, 1.5f);
                this.Source = null;
            }
            else if (Other is Damageable)
            {
                (Other as Damageable).Damage(this, this, 3f);
                this.Destroy();
            }
            else if (Other != null)
            {
                this.Destroy();
            }
        }
    }
}
