/*
 * A turret that hunts Ship entities. Each Update it either scans World.Entities for the nearest
 * ship within AcquireRange or, while holding a Target, turns toward it and fires when nearly lined
 * up. Fire limits shots by World.Time, MakeShot spawns them from the turret's position and
 * heading, and Damage lowers Health through HP.
 */
using System;
using CyriRen;

namespace CyriRen
{
    [MapEntity()]
    public class BlasterTurret : Entity, Damageable
    {
        protected Entity Target;
        /// <summary>
        /// Acquiring at 32 but dropping only past 38 keeps a ship that drifts between 32 and 38
        /// units targeted, instead of it being lost and found again.
        /// </summary>
        protected double AcquireRange = 32;
        protected double LossRange = 38;
        protected double SpinSpeed = 1.0;

        private double FireRate = 0.75;
        /// <summary>
        /// At -1 the first shot goes as soon as World.Time exceeds it; after that each shot moves
        /// it 0.75 ahead.
        /// </summary>
        private double NextFire = -1;
        protected override void Init()
        {
            base.Init();
            CollisionMap = new Vector[] {new Vector(-1.25, 0), new Vector(-0.5, 1.5), new Vector(0.5, 1.5), new Vector(1.25, 0),
                new Vector(0.5, -1.5), new Vector(-0.5, -1.5)};

            TextureSize = 4.0;
            Texture = "images\\BlasterTurret.tga";
            Name = "Blaster Turret";

            Visible = true;
            Solid = true;
            Mass = 10;
            NoBounce = true;
        }

        /// <summary>
        /// Starts at 5, so two StandardMissile hits of 3 take it to 2 and then to -1, and the
        /// second hit destroys the turret.
        /// </summary>
        [MapProperty()]
        public double Health = 5;

        public override void Deploy()
        {
            base.Deploy();
        }


        public override void Update(double DT)
        {
            if (Target != null)
            {
                if (Vector.Distance(this.Location, Target.Location) > LossRange)
                {
                    Target = null; 
                }
                else
                {
                    double OffLine = AngleTo(Target);

                    // Fires only inside pi/8 (about 22.5 degrees) either side of the target, and
                    // keeps turning while firing.
                    if (Math.Abs(OffLine) < (Math.PI / 8))
                    {
                        Fire();
                    }

                    // A positive angle gives negative Spin and the reverse, always at the full
                    // SpinSpeed; only an exact zero stops the turn.
                    if (OffLine > 0)
                    {
                        Spin = -SpinSpeed;
                    }
                    else if (OffLine < 0)
                    {
                        Spin = SpinSpeed;
                    }
                    else
                    {
                        Spin = 0;
                    }
                }
            }
            else
            {
                foreach (Entity P in World.Entities)
                {
                    if (P is Ship)
                    {
                        double Distance = Vector.Distance(this.Location, P.Location);

                        // Target is null here, so the first ship in range is taken and later ones
                        // replace it only if closer. Ships at 20 and 10 units end on the one at 10
                        // in either order, and firing waits for the next Update.
                        if (Distance < AcquireRange && (Target == null || Distance < Vector.Distance(this.Location, Target.Location)))
                        {
                            Target = P;
                        }
                    }
                }
            }
            base.Update(DT);
        }


        private void Fire()
        {
            if (World.Time > NextFire)
            {
                MakeShot("BlasterShot", new Vector(0,1), 0, 20.0);
                NextFire = World.Time + FireRate;
            }
        }

        public override void Destroy()
        {
            Target = null;
            base.Destroy();
        }

        public double HP
        {
            get
            {
                return this.Health;
            }
            set
            {
                Health = value;
            }
        }

        public void Damage(Entity Damager, Entity Responsible, double Amount)
        {
            // Health is not clamped, so it can go negative; destruction happens at
            // zero or below.
            HP -= Amount;

            if (HP <= 0)
            {
                this.Destroy();
            }
        }

        protected Entity MakeShot(string TypeName, Vector OLoc, Angle OAng, double Speed)
        {
            // The shot's velocity is the turret's own Velocity plus Speed along the launch angle
            // combined with Rotation, so the turret's motion carries into the shot.
            Vector FullVel = Velocity + ((Vector)OAng + Rotation) * Speed;
            Entity S = World.Make(TypeName, null, Location + (OLoc + Rotation), OAng + Rotation, FullVel);

            if (S is EnergyProjectile)
            {
                (S as EnergyProjectile).Source = this;
            }

            return S;
        }
        
    }
}
