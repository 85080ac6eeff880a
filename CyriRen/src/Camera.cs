/*
 * Moves a 2D view's location, rotation and zoom toward targets stored by the Set methods,
 * advancing once per Update call. Update dispatches on the Mode string. The Follow, Lock and
 * LookForward modes read the stored Entity on every call, so one of their Set methods must supply
 * an entity first. A true Snap argument copies targets straight into the current values instead of
 * easing toward them.
 */
using System;
using Math=System.Math;

namespace CyriRen
{
    public class Camera : CyriRenObject
    {
        /// <summary>
        /// Init sets TargetZ to 20, so once Init has run, zoom eases from 1.0 toward 20 unless it
        /// is set again.
        /// </summary>
        public double Zoom = 1.0;
        public Vector Location;
        public Angle Rotation;
        private Vector TargetL;
        private double TargetA;
        private double TargetZ;
        private Entity Target;
        private float CamSpeed;
        /// <summary>
        /// Update matches this by exact string. A value that matches no case leaves the camera
        /// unchanged.
        /// </summary>
        private string Mode;

        /// <summary>
        /// When true, Follow copies the entity's rotation into TargetA, and Lock copies it straight
        /// into Rotation.
        /// </summary>
        private bool FollowAngle;

        /// <summary>
        /// Sets the camera to the given Location, Rotation, and Zoom
        /// </summary>
        /// <param name="TL">Target Location</param>
        /// <param name="TA">Target Angle</param>
        /// <param name="TZ">Target Zoom</param>
        /// <param name="Snap">Teleport instead of transition?</param>
        public void SetFixed(Vector TL, double TA, double TZ, bool Snap)
        {
            TargetL = TL;
            TargetA = TA;
            TargetZ = TZ;
            if (Snap)
            {
                Location = TL;
                Rotation = TA;
                Zoom = TZ;
            }
            Mode = "Fixed";
        }

        public void SetFollow(Entity A, bool Snap)
        {
            Target = A;
            // Snap moves only the location. Rotation and zoom still ease from their current
            // values.
            if (Snap)
                Location = A.Location;
            Mode = "Follow";
            // TargetA is left as it was, so Follow still eases rotation toward the last targeted
            // angle.
            FollowAngle = false;
        }

        public void SetFollowAngle(Entity A, bool Snap)
        {
            Target = A;
            if (Snap)
            {
                Location = A.Location;
                Rotation = A.Rotation;
            }
            Mode = "Follow";
            FollowAngle = true;
        }

        /// <summary>
        /// Picks the "LookForward" mode, which aims ahead of the entity.
        /// </summary>
        public void SetLookForward(Entity A)
        {
            Target = A;
            Mode = "LookForward";
            FollowAngle = false;
        }

        public void SetLockAngle(Entity A)
        {
            Target = A;
            // Lock copies the entity's location on every Update with no easing. Only zoom still
            // eases.
            Mode = "Lock";
            FollowAngle = true;
        }

        public void SetZoom(double Z, bool Snap)
        {
            TargetZ = Z;
            if (Snap) Zoom = Z;
        }

        public void SetLocation(Vector L, bool Snap)
        {
            TargetL = L;
            if (Snap) Location = L;
        }

        public void SetSpeed(float S)
        {
            CamSpeed = S;
        }

        public void GetPosition(out Vector L, out double R, out double Z)
        {
            L = Location;
            R = Rotation;
            Z = Zoom;
        }

        public void GetTargetValues(out Vector TL, out double TR, out double TZ)
        {
            TL = TargetL;
            TR = TargetA;
            TZ = TargetZ;
        }

        public override void Update(double DT)
        {
            base.Update(DT);

            double Step;

            switch (Mode)
            {
                case "Follow":
                    TargetL = Target.Location;
                    if (FollowAngle) TargetA = Target.Rotation;
                    // The factor e^-DT - 1 is negative, so Step is negative and the subtraction
                    // below moves the camera toward the target. With speed 1 and DT 0.1, it covers
                    // about 9.5% of the distance.
                    Step = CamSpeed * (Math.Pow(Math.E, -DT) - 1.0) * Vector.Distance(TargetL, Location);

                    Location -= (TargetL - Location).Normalized * Step;
                    // Each call closes a DT fraction of the shortest signed angle gap. Zoom works
                    // the same way: with DT 0.5, zoom 10 and target 20, zoom becomes 15.
                    Rotation += DT * BestAngle(Rotation, TargetA);
                    Zoom += DT * (TargetZ - Zoom);

                    break;

                case "Lock":
                    Location = Target.Location;
                    if (FollowAngle) Rotation = Target.Rotation;
                    Zoom += DT * (TargetZ - Zoom);
                    break;

                case "LookForward":
                    // Returning here also skips the zoom step, so nothing moves while the world is
                    // paused.
                    if (Target.World.Paused)
                        return; /// Freeze in place

                    // The aim point is 1.5 times the velocity ahead of the entity. At (10, 5) with
                    // velocity (2, 0), the camera aims at (13, 5), and it never rotates in this
                    // mode.
                    TargetL = Target.Location + (Target.Velocity * 1.5);
                    Step = CamSpeed * (Math.Pow(Math.E, -DT) - 1.0) * Vector.Distance(TargetL, Location);

                    Location -= (TargetL - Location).Normalized * Step;
                    Zoom += DT * (TargetZ - Zoom);

                    break;

                case "Fixed":
                    // Movement here is linear at CamSpeed units per second, clamped to the
                    // remaining distance. With speed 1, DT 0.5 and 0.3 left, Step becomes 0.3 and
                    // the camera lands exactly on TargetL.
                    Step = CamSpeed * DT;
                    if (Step >= Vector.Distance(TargetL, Location))
                        Step = Vector.Distance(TargetL, Location);

                    Location += (TargetL - Location).Normalized * Step;
                    Rotation += DT * BestAngle(Rotation, TargetA);
                    Zoom += DT * (TargetZ - Zoom);
                    break;

            }

        }

        public override void Destroy()
        {
            base.Destroy();
            
            Target = null;
        }



        protected override void Init()
        {
            base.Init();

            CamSpeed = 1.0f;
            Mode = "Fixed";
            TargetL = Vector.Empty;
            TargetZ = 20;
            Rotation = 0;
            TargetA = 0;
        }

        /// <summary>
        /// C#'s % keeps the dividend's sign, so diff starts in (-2π, 2π) and is wrapped once into
        /// [-π, π]. With Start 0.1 and End 6.2, diff is 6.1, which is over π, so the result is
        /// about -0.18 and the camera turns the short way back.
        /// </summary>
        private static double BestAngle(double Start, double End)
        {
            double diff = (End - Start) % (2.0 * Math.PI);
            if (diff > 0.0 && diff > Math.PI)
                diff -= 2.0 * Math.PI;
            if (diff < 0.0 && diff < -Math.PI)
                diff += 2.0 * Math.PI;
            return diff;
        }
    }
}
