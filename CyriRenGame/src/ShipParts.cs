/*
 * Ship parts and the projectiles they spawn are defined here. ShipPart carries builder data
 * (attach points, a clearance polygon, icon, list order and GUI name). It draws either its texture
 * or, while BadAngle is set, a red outline of Shape. Weapon turns ActionStart/ActionEnd into an
 * IsFiring flag, and its Update calls FireShot at most once per FireTime. The concrete guns
 * override FireShot to spawn shots through MakeShot and to play a MuzzleFlash child that is
 * created in Deploy. Shots are EnergyProjectiles that ignore their Source and each other.
 * KineticWhip instead latches onto whatever a line trace hits and pulls the ship and target
 * together, drawing the tether with a LineSprite.
 */
using System;
namespace CyriRen
{
    abstract class ShipPart : Entity, Damageable
    {
        public string PartGUI = "ShipPartGUI";
        public Vector[] AttachPoints;
        public Vector[] ClearanceMap;
        /// <summary>
        /// Builds a fresh world-space array on each read: every local point is scaled by Scale,
        /// combined with Rotation, and offset by Location. It returns null when no ClearanceMap was
        /// set.
        /// </summary>
        public Vector[] Clearance
        {
            get
            {
                if (ClearanceMap == null)
                    return null;
                else
                {
                    Vector[] Result = new Vector[ClearanceMap.Length];
                    for(int i=0;i<ClearanceMap.Length;i++)
                        Result[i] = ClearanceMap[i]*Scale + Rotation + Location;
                    return Result;
                }
            }
        }
        public string Icon;
        public int ListOrder;
        public bool Usable;
        public byte UseButton;
        public bool NoRotate;
        /// <summary>
        /// Base parts have no options, so every index returns null and LoadOption ignores its
        /// input.
        /// </summary>
        public virtual string SaveOption(int Index)
        {
            return null;
        }
        public virtual void LoadOption(int Index, string Option)
        {
        }
        protected override void Init()
        {
            base.Init();
        }
        public virtual void ActionStart()
        {
        }
        public virtual void ActionEnd()
        {
        }
        public bool BadAngle = false;
        public Texture SolidRed = new Texture("Red");
        public override void DesignDraw(SpriteCache Cache)
        {
            // A flagged part is drawn only as thin red edges of Shape, with no texture. An empty
            // or null Shape falls through to the normal texture branch.
            if (Visible == true && BadAngle == true && Shape != null && Shape.Length > 0)
            {
                for (int i = 0; i < Shape.Length; i++)
                {
                    Vector Point1 = Shape[i];
                    Vector Point2;
                    // The last vertex pairs with the first, which closes the polygon.
                    if (i + 1 == Shape.Length)
                        Point2 = Shape[0];
                    else
                        Point2 = Shape[i + 1];
                    // Each edge becomes one sprite centred at the edge midpoint, with length equal
                    // to the edge's magnitude and width 0.05. The edge vector is combined with
                    // Angle.Right before the conversion so the sprite's long axis lies along the
                    // edge.
                    Cache.AddWorldSprite(ref SolidRed,
                        new Vector(
                            (Point1.X + Point2.X) / 2,
                            (Point1.Y + Point2.Y) / 2),
                        (Angle)(Point1 - Point2 + Angle.Right),
                        new Size(
                            (Point1 - Point2).Magnitude,
                            0.05)
                    );
                }
            }
            else if (Visible == true)
            {
                Cache.AddWorldSprite(ref Texture,
                    Location + (TextureOffset * Scale + Rotation),
                    Rotation,
                    TextureSize * Scale);
            }
        }
        double _HP;
        public double HP
        {
            get { return _HP; }
            set { _HP = value; }
        }
        /// <summary>
        /// Only writes a log line; HP is not changed by a hit.
        /// </summary>
        public void Damage(
            Entity Damager,
            Entity Responsible,
            double Amount)
        {
            LogFile.Write("Ship Part took damage");
        }
    }
    abstract class Weapon : ShipPart
    {
        public bool IsFiring;
        double Cooldown;
        public double FireTime;
        public override void ActionStart()
        {
            IsFiring = true;
        }
        public override void ActionEnd()
        {
            IsFiring = false;
        }
        /// <summary>
        /// The cooldown counts down every update. When it expires while firing, one shot fires and
        /// the cooldown resets to FireTime, so any overshoot is dropped and cadence rounds up to
        /// whole updates. For example, with FireTime 0.5 and DT 0.3 it goes 0.5, 0.2, -0.1 (fire),
        /// giving one shot every 0.6 s. When not firing it is clamped to 0, so a new ActionStart
        /// fires on the very next update.
        /// </summary>
        public override void Update(double DT)
        {
            Cooldown -= DT;
            if (Cooldown <= 0)
            {
                if (IsFiring)
                {
                    FireShot();
                    Cooldown = FireTime;
                }
                else
                    Cooldown = 0;
            }

            base.Update(DT);
        }
        public virtual void FireShot()
        { //Overload with actual shooting
        }
        /// <summary>
        /// The shot's velocity is the part's own Velocity plus Speed along OAng turned by the
        /// part's Rotation. It spawns at OLoc turned into world space. An EnergyProjectile's Source
        /// is set to the part's Parent so that SkipCollision ignores the body that fired it.
        /// </summary>
        protected Entity MakeShot(string TypeName, Vector OLoc, Angle OAng, double Speed)
        {
            Vector tempVel = Velocity + ((Vector)OAng + Rotation) * Speed;
            Entity shot = World.Make(TypeName,
                null,
                Location + (OLoc + Rotation),
                OAng + Rotation,
                tempVel
            );
            if (shot is EnergyProjectile)
                (shot as EnergyProjectile).Source = Parent;
            return shot;
        }
        protected override void Init()
        {
            base.Init();
            PartGUI = "WeaponPartGUI";
            Usable = true;
        }
    }
    class Blaster : Weapon
    {
        Entity Flash;
        public override void FireShot()
        {
            // One shot is fired straight ahead from the muzzle tip at local (0, 1), with speed 30.
            MakeShot("BlasterShot",
                new Vector(0, 1.0), 0, 30);
            if (Flash != null)
                Flash.PlayAnimation("Blaster Flash");
        }
        public override void Deploy()
        {
            base.Deploy();
            // The flash is made a child of this part at local (0, 1.375), just past the muzzle.
            // FireShot only plays it once Deploy has run.
            Flash = World.Make("MuzzleFlash", this, new Vector(0, 1.1 + 0.275));
        }
        protected override void Init()
        {
            base.Init();
            FireTime = 0.5;
            TextureSize = 2;
            Mass = 1;
            HP = 20;
            CollisionMap = new Vector[] {
					new Vector(0,-1),
					new Vector(-0.36,0.375),
					new Vector(-0.125,1),
					new Vector(0.125,1),
					new Vector(0.36,0.375)
				};
            // This is a strip 0.25 wide from the muzzle out to 50 units ahead in local space, read
            // back through Clearance.
            ClearanceMap = new Vector[] {
                    new Vector(-0.125,1),
                    new Vector(-0.125,50),
                    new Vector(0.125,50),
                    new Vector(0.125,1)
                };
            // A single attach point sits at the rear vertex of CollisionMap.
            AttachPoints = new Vector[] {
                new Vector(0,-1)
            };
            Name = "Blaster";
            Texture = new Texture("ShipParts.Blaster");
            Icon = "ShipParts.IconsA.Blaster";
            ListOrder = 20;
        }
    }
    class Spreadgun : Weapon
    {
        Entity[] Flash = new Entity[3];
        public override void FireShot()
        {
            // Three shots are fired: one straight and two turned ±15 degrees (15*π/180 ≈ 0.262
            // rad), all at speed 20, from muzzle positions matching the three flashes made in
            // Deploy.
            MakeShot("BlasterShot",
                new Vector(0, 0.577), 0, 20);
            MakeShot("BlasterShot",
                new Vector(0.4375, 0.5), 15 * Math.PI / 180, 20);
            MakeShot("BlasterShot",
                new Vector(-0.4375, 0.5), -15 * Math.PI / 180, 20);
            if (Flash[0] != null)
                Flash[0].PlayAnimation("Blaster Flash");
            if (Flash[1] != null)
                Flash[1].PlayAnimation("Blaster Flash");
            if (Flash[2] != null)
                Flash[2].PlayAnimation("Blaster Flash");
        }
        public override void Deploy()
        {
            base.Deploy();
            Flash[0] = World.Make("MuzzleFlash", this, new Vector(0, 1.1 + 0.025));
            Flash[1] = World.Make("MuzzleFlash", this, new Vector(0.563, 1.062), 15 * Math.PI / 180);
            Flash[2] = World.Make("MuzzleFlash", this, new Vector(-0.563, 1.062), -15 * Math.PI / 180);
        }
        protected override void Init()
        {
            base.Init();
            FireTime = 0.75;
            TextureSize = 2;
            TextureOffset = new Vector(0, -0.25);
            Mass = 2;
            HP = 20;
            // This is an equilateral triangle with side 2 centred on the origin. For example, the
            // distance from (0, -1.155) to (1, 0.577) is √(1 + 3) = 2.
            CollisionMap = new Vector[] {
                    new Vector(0,-2/Math.Sqrt(3)),
                    new Vector(-1,1/Math.Sqrt(3)),
                    new Vector(1,1/Math.Sqrt(3))
                };
            // A fan widening by 26.65 over 100 units on each side, a slope of about 0.267, which
            // matches tan 15° for the outer shots.
            ClearanceMap = new Vector[] {
                    new Vector(0.65,0.5),
                    new Vector(27.3,100.5),
                    new Vector(-27.3,100.5),
                    new Vector(-0.65,0.5)
                };
            // Every triangle vertex can attach to another part.
            AttachPoints = new Vector[] {
                    new Vector(0,-2/Math.Sqrt(3)),
                    new Vector(-1,1/Math.Sqrt(3)),
                    new Vector(1,1/Math.Sqrt(3))
                };
            Name = "Spreadgun";
            Texture = new Texture("ShipParts.Spreadgun");
            Icon = "ShipParts.IconsA.Spreadgun";
            ListOrder = 24;
        }
    }
    class MiniBlaster : Weapon
    {
        Entity Flash;
        public override void FireShot()
        {
            // A half-size Blaster: the muzzle is at local (0, 0.5) and the shot speed is 20.
            MakeShot("BlasterShot",
                new Vector(0, 0.5), 0, 20);
            if (Flash != null)
                Flash.PlayAnimation("Blaster Flash");
        }
        public override void Deploy()
        {
            base.Deploy();
            Flash = World.Make("MuzzleFlash", this, new Vector(0, 0.5+0.375));
        }
        protected override void Init()
        {
            base.Init();
            FireTime = 0.6;
            TextureSize = 1;
            Mass = 0.5;
            HP = 15;
            CollisionMap = new Vector[] {
					new Vector(0,-0.5),
					new Vector(-0.25,0),
					new Vector(-0.125,0.5),
					new Vector(0.125,0.5),
					new Vector(0.25,0)
				};
            ClearanceMap = new Vector[] {
					new Vector(-0.125,0.5),
					new Vector(-0.125,50),
					new Vector(0.125,50),
					new Vector(0.125,0.5)
				};
            AttachPoints = new Vector[]{
                new Vector(0,-0.5)
            };
            Name = "MiniBlaster";
            Texture = new Texture("ShipParts.MiniBlaster");
            Icon = "ShipParts.IconsA.MiniBlaster";
            ListOrder = 21;
        }
    }
    class Cannon : Weapon
    {
        Entity Flash;
        public override void FireShot()
        {
            // Same body as Blaster but slower, firing a CannonShot at speed 12 with a 2-second
            // FireTime.
            MakeShot("CannonShot",
                new Vector(0, 1.0), 0, 12);
            if (Flash != null)
                Flash.PlayAnimation("Blaster Flash");
        }
        public override void Deploy()
        {
            base.Deploy();
            Flash = World.Make("MuzzleFlash", this, new Vector(0, 1.1 + 0.275));
        }
        protected override void Init()
        {
            base.Init();
            FireTime = 2;
            TextureSize = 2;
            Mass = 1;
            HP = 20;
            CollisionMap = new Vector[] {
					new Vector(0,-1),
					new Vector(-0.36,0.375),
					new Vector(-0.125,1),
					new Vector(0.125,1),
					new Vector(0.36,0.375)
				};
            ClearanceMap = new Vector[] {
                    new Vector(-0.125,1),
                    new Vector(-0.125,50),
                    new Vector(0.125,50),
                    new Vector(0.125,1)
                };
            AttachPoints = new Vector[] {
                new Vector(0,-1)
            };
            Name = "Cannon";
            Texture = new Texture("ShipParts.Cannon");
            Icon = "ShipParts.IconsA.Cannon";
            ListOrder = 22;
        }
    }
    abstract class EnergyProjectile : Entity
    {
        public Entity Source;
        /// <summary>
        /// A projectile never collides with the body recorded as its Source or with any other
        /// EnergyProjectile; everything else goes to the base rule.
        /// </summary>
        public override bool SkipCollision(Entity Other)
        {
            if (Other == Source)
                return true;
            else if (Other is EnergyProjectile)
                return true;
            return base.SkipCollision(Other);
        }
    }
    class BlasterShot : EnergyProjectile
    {
        double LifeTime = 0;
        double LifeSpan = 2;
        public override void Update(double DT)
        {
            base.Update(DT);
            LifeTime += DT;
            // Lifetime is capped at 2 seconds even if nothing is hit.
            if (LifeTime >= LifeSpan)
                Destroy();
        }
        protected override void Init()
        {
            base.Init();
            Name = "Blaster Shot";
            Texture = new Texture("ShipParts.Disc");
            Mass = 0.5;
            CollisionRadius = 0.2;
            TextureSize = 0.4;
        }
        public override void Collision(
            Entity Other,
            double CT, double DT,
            Vector CL, Vector CF)
        {
            base.Collision(Other, CT, DT, CL, CF);

            // A shield takes 0.5 damage and the shot keeps going. Its Source is cleared so it can
            // now strike the ship that fired it. Other damageable entities take 1 damage and end
            // the shot, and any other non-null entity just ends it.
            if (Other is ShieldBubble)
            {
                ((Damageable)Other).Damage(this, this, 0.5);
                Source = null;
            }
            else if (Other is Damageable)
            {
                ((Damageable)Other).Damage(this, this, 1);
                Destroy();
            }
            else if (Other != null)
            {
                Destroy();
            }
        }
    }
    class CannonShot : EnergyProjectile
    {
        double LifeTime = 0;
        double LifeSpan = 2;
        public override void Update(double DT)
        {
            base.Update(DT);
            LifeTime += DT;
            if (LifeTime >= LifeSpan)
                Destroy();
        }
        protected override void Init()
        {
            base.Init();
            Name = "Cannon Shot";
            Texture = new Texture("ShipParts.Disc");
            Mass = 0.5;
            CollisionRadius = 0.3;
            TextureSize = 0.6;
        }
        public override void Collision(
            Entity Other,
            double CT, double DT,
            Vector CL, Vector CF)
        {
            base.Collision(Other, CT, DT, CL, CF);

            // Shields take 5 and other damageable entities take 10, which ends the shot. Unlike
            // BlasterShot, a non-damageable hit does not destroy it here, so it lives until its
            // 2-second LifeSpan ends.
            if (Other is ShieldBubble)
            {
                ((Damageable)Other).Damage(this, this, 5);
                Source = null;
            }
            else if (Other is Damageable)
            {
                ((Damageable)Other).Damage(this, this, 10);
                Destroy();
            }
        }
    }
    class MuzzleFlash : Entity
    {
        protected override void Init()
        {
            base.Init();
            Name = "Muzzle Flash";
            DrawOrder = -1;
            Solid = false;
            Scale = 1;
            AnimationSet = "ShipParts.WeaponAnimation";
        }
    }
    class KineticWhip : Weapon
    {
        Entity Target;
        Vector TargetPoint;
        LineSprite LinkLine;
        /// <summary>
        /// Shield bubbles and energy projectiles are reported as exceptions for this whip's line
        /// trace.
        /// </summary>
        public override bool TraceLineException(Entity A)
        {
            if (A is ShieldBubble)
                return true;
            if (A is EnergyProjectile)
                return true;
            return false;
        }
        public override void ActionEnd()
        {
            // Releasing fire drops the target and hides the tether. LinkLine exists only after
            // Deploy.
            base.ActionEnd();
            Target = null;
            LinkLine.Visible = false;
        }
        public override void FireShot()
        {
            // While a target is held, further fire ticks do nothing. While the button is held with
            // no target, Weapon.Update retries the trace every FireTime.
            if (Target != null)
                return;
            Entity Hit = null;
            Vector HitPoint = default(Vector);
            // The trace runs from 1 to 40 units ahead of the whip in its local frame.
            World.TraceLine(
                Location + (new Vector(0, 1) + Rotation),
                Location + (new Vector(0, 40) + Rotation),
                this,
                out Hit,
                out HitPoint
            );
            if (Hit != null)
            {
                // A hit on a child part is promoted one level to its Parent, so the whole ship
                // becomes the target.
                if (Hit.Parent != null)
                    Hit = Hit.Parent;

                this.Target = Hit;
                // The anchor is stored in the target's own frame by undoing the Location + (point
                // + Rotation) transform used in Update, so it moves and turns with the target.
                TargetPoint = HitPoint - Hit.Location - Hit.Rotation;
                LinkLine.Visible = true;
            }
        }
        protected override void Init()
        {
            base.Init();
            FireTime = 1;
            TextureSize = 2;
            Mass = 1;
            HP = 20;
            CollisionMap = new Vector[]{
                new Vector(0,-1),
                new Vector(-0.36,0.375),
                new Vector(0,0.75),
                new Vector(0.36,0.375)
            };
            ClearanceMap = new Vector[]{
                new Vector(-0.375,0.75),
                new Vector(-0.375,100),
                new Vector(0.375,100),
                new Vector(0.375,0.75)
            };
            AttachPoints = new Vector[]{
                new Vector(0,-1)
            };
            Name = "Kinetic Whip";
            Texture = new Texture("ShipParts.KineticWhip");
            Icon = "ShipParts.IconsA.KineticWhip";
            ListOrder = 25;
        }
        public override void Deploy()
        {
            base.Deploy();
            LinkLine = (LineSprite)World.Make("LineSprite");
            LinkLine.Visible = false;
        }
        public override void Update(double DT)
        {
            base.Update(DT);

            if (Target != null)
            {
                double OtherWeight;
                // VA is the anchor in current world space.
                Vector VA = Target.Location + (TargetPoint + Target.Rotation);
                // A static target makes the ship take the whole pull; otherwise the ship's share
                // is the target's fraction of the total mass.
                if (Target.Static)
                    OtherWeight = 1;
                else
                    OtherWeight = Target.Mass /
                        (Parent.Mass + Target.Mass);
                Vector Force;
                // The direction runs from the whip tip at local (0, 1.1) to the anchor and is
                // normalized, so pull strength does not depend on distance. For example, with ship
                // mass 9 and target mass 1, the ship gains 0.4 and the target 3.6 units/s per
                // second.
                Force = (VA - (Location + (new Vector(0, 1.1) + Rotation))).Normalized * 4;
                Parent.Velocity += Force * OtherWeight * DT;
                LinkLine.PointA = Location + (new Vector(0, 0.75) + Rotation);
                LinkLine.PointB = Target.Location + (TargetPoint + Target.Rotation);
                // The target is pulled the opposite way, weighted by the ship's fraction of the
                // total mass, and only when it can move.
                if (!Target.Static)
                {
                    OtherWeight = Parent.Mass /
                        (Parent.Mass + Target.Mass);
                    Force = (Location + (new Vector(0, 1.1) + Rotation) - VA).Normalized * 4;

                    Target.Velocity += Force * OtherWeight * DT;
                }
            }
        }
        public override void Destroy()
        {
            base.Destroy();
            Target = null;
            // The LinkLine was made in Deploy with no parent, so it is destroyed here with the
            // whip.
            if (LinkLine != null)
            {
                LinkLine.Destroy();
                LinkLine = null;
            }
        }
    }
    class LineSprite : Entity
    {
        public Vector PointA;
        public Vector PointB;
        public double Width;
        public override void Update(double DT)
        {
            // Each update, the sprite is re-laid between PointA and PointB: centred at their
            // midpoint, rotated along them, with height equal to their distance and width Width.
            // This happens before base.Update runs.
            Location = new Vector((PointA.X + PointB.X) / 2, (PointA.Y + PointB.Y) / 2);
            Rotation = (Angle)(PointA - PointB);
            TextureSize.Y = (PointA - PointB).Magnitude;
            TextureSize.X = Width;
            base.Update(DT);
        }
        protected override void Init()
        {
            base.Init();
            Texture = new Texture("Purple");
            TextureSize = 0;
            Width = 0.1;
            Solid = false;
        }
    }
}
