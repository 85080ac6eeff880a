/*
 * Thrust ship parts push their parent ship when their own drive setting agrees with the ship's
 * current drive command. The abstract engine stores a direction and a turn setting, saves and
 * loads them as part options 0 and 1, decides each update whether to fire, and turns thrust into a
 * linear push and a torque on the ship. The two concrete engines differ in thrust strength, mass,
 * shape and exhaust, and each shows its flame only while firing.
 */
using System;

namespace CyriRen
{
    abstract class Engine : ShipPart
    {
        /// <summary>
        /// Per-part drive setting that ShouldFire compares with the ship's DriveDir and DriveTurn;
        /// by default it is forward with no turn.
        /// </summary>
        public int DriveDir = 1;
        public int DriveTurn = 0;

        /// <summary>
        /// Options 0 and 1 hold the drive setting; any other index is left to the base part.
        /// </summary>
        public override string SaveOption(int Index)
        {
            switch (Index)
            {
                case 0:
                    return DriveDir.ToString();
                case 1:
                    return DriveTurn.ToString();
                default:
                    return base.SaveOption(Index);
            }
        }
        public override void LoadOption(int Index, string Option)
        {
            base.LoadOption(Index, Option);
            switch (Index)
            {
                case 0:
                    DriveDir = int.Parse(Option);
                    break;
                case 1:
                    DriveTurn = int.Parse(Option);
                    break;
            }
        }

        protected override void Init()
        {
            base.Init();
            PartGUI = "EnginePartGUI";
        }

        /// <summary>
        /// An engine fires on an exact match, or when one of direction or turn matches and the
        /// other is zero on either side. Example: with the ship at DriveDir 1, DriveTurn 0, an
        /// engine set to 1 and -1 fires by the second rule, while one set to -1 and 0 matches no
        /// rule. Nothing fires while the ship has no command.
        /// </summary>
        protected bool ShouldFire()
        {
            Ship S = Parent as Ship;
            if (S == null)
                return false;
            if (S.DriveDir == 0 && S.DriveTurn == 0)
                return false;
            if (DriveTurn == S.DriveTurn && DriveDir == S.DriveDir)
                return true;
            if (DriveDir == S.DriveDir && (DriveTurn == 0 || S.DriveTurn == 0))
                return true;
            if (DriveTurn == S.DriveTurn && (DriveDir == 0 || S.DriveDir == 0))
                return true;
            return false;
        }

        protected void Boost(double Power)
        {
            Ship A = Parent as Ship;
            if (A == null)
                return;
            // OLoc is the lever arm from the ship's centre. The thrust points along the part's
            // local -Y axis, combined with its Rotation, and the 2D cross product of lever and
            // force gives the torque. ApplyForce gets both divided by the ship's mass: the push at
            // half strength, and the torque doubled with its sign flipped.
            Vector OLoc = Location - A.Location;
            Vector Force = new Vector(0, -Power) + Rotation;

            double PartTorque = OLoc.X * Force.Y - OLoc.Y * Force.X;
            A.ApplyForce(Force / Parent.Mass * 0.5, -PartTorque / Parent.Mass * 2);
        }
    }
    class Booster : Engine
    {
        /// <summary>
        /// Flame is assigned only in Deploy, so Update needs Deploy to have run first.
        /// </summary>
        protected EngineExhaust Flame;
        public override void Update(double DT)
        {
            base.Update(DT);
            if (ShouldFire())
            {
                Boost(4);
                Flame.Active = true;
            }
            else
                Flame.Active = false;
        }

        public override void Deploy()
        {
            base.Deploy();
            Flame = World.Make("EngineExhaust", this, new Vector(0, 0.95)) as EngineExhaust;
        }

        protected override void Init()
        {
            base.Init();
            TextureSize = 2;
            Mass = 1;
            HP = 20;

            CollisionMap = new Vector[]
            {
                new Vector(0, -1),
                new Vector(-0.5, 1),
                new Vector(0.5, 1)
            };
            ClearanceMap = new Vector[]
            {
                new Vector(0.5, 1),
                new Vector(0.5, 100),
                new Vector(-0.5, 100),
                new Vector(-0.5, 1),
            };
            AttachPoints = new Vector[]
            {
                new Vector(0, -1)
            };
            Name = "Booster";
            Texture = new Texture("ShipParts.Booster");
            Icon = "ShipParts.IconsA.Booster";
            ListOrder = 10;
        }
    }
    class SuperBoost : Engine
    {
        EngineExhaust Flame;

        public override void Update(double DT)
        {
            base.Update(DT);
            if (ShouldFire())
            {
                Boost(10);
                Flame.Active = true;
            }
            else
                Flame.Active = false;
        }

        protected override void Init()
        {
            base.Init();
            TextureSize = 2;
            TextureOffset = new Vector(0, -0.25);
            Mass = 2;
            HP = 20;

            CollisionMap = new Vector[]
            {
                new Vector(0, -2 / Math.Sqrt(3)),
                new Vector(-1, 1 / Math.Sqrt(3)),
                new Vector(1, 1 / Math.Sqrt(3))
            };
            // The clearance y of 0.57735 matches the 1/√3 height of the collision triangle's back
            // edge.
            ClearanceMap = new Vector[]
            {
                new Vector(0.5, 0.57735),
                new Vector(0.5, 100),
                new Vector(-0.5, 100),
                new Vector(-0.5, 0.57735),
            };
            AttachPoints = new Vector[]
            {
                new Vector(0, -2 / Math.Sqrt(3)),
                new Vector(-1, 1 / Math.Sqrt(3)),
                new Vector(1, 1 / Math.Sqrt(3)),
            };
            Name = "SuperBoost";
            Texture = new Texture("ShipParts.SuperBoost");
            Icon = "ShipParts.IconsA.SupaBoost";
            ListOrder = 12;
        }

        public override void Deploy()
        {
            base.Deploy();
            Flame = World.Make("EngineExhaust", this, new Vector(0, 0.5)) as EngineExhaust;
            Flame.Scale = 1.5;
        }
    }
}
