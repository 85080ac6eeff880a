using System;
using System.Globalization;

namespace CyriRen
{
    /// <summary>
    /// Wraps a value in radians. Equality compares the wrapped values, so 0 equals 2PI.
    /// </summary>
    public struct Angle
    {
        public double A;
        public Angle(double d) { A = d;}
        public Angle(Vector V)
        {
            // The angle is measured from +Y toward +X. The X component is fed to Asin, and the
            // result is mirrored for negative Y.
            double b = Math.Asin(V.Normalized.X);
            if (V.Y < 0)
                A = ((Math.PI) - b);
            else
                A = b;
        }
        public Angle(string S)
        {
            try {A = Angle.Parse(S);}
            catch {A = 0;}
        }

        public static implicit operator double(Angle Ang) { return Ang.A; }
        public static implicit operator Angle(double d) { return new Angle(d); }

        /// <summary>
        /// A quarter turn, PI/2.
        /// </summary>
        public static Angle Right { get { return Math.PI / 2; } }
        public static Angle FromDegrees(double Degrees) { return Degrees * Math.PI / 180; }

        public Angle Normalized
        {
            get
            {
                if (A < 0d)
                    return A + (Math.PI * 2 * (Math.Truncate(-A / (Math.PI * 2)) + 1));
                else if (A < Math.PI * 2)
                    return A; //Needed to prevent collapsing down very low numbers
                else
                    return A - (Math.PI * 2 * Math.Truncate(A / (Math.PI * 2)));
            }
        }

        public double HalfTurns
        {
            // PI reads as 1.
            get { return this.A / Math.PI; }
            set { this.A = value * Math.PI; }
        }
        #region Static Formulae


        public static bool AngleIsBetween(Angle Test, Angle OtherA, Angle OtherB)
        {
            // Equal angles make the range empty. The equality check uses the 1e-5 tolerance.
            if (Test == OtherA || Test == OtherB) //Angle cant be between two equal angles, return false to prevent divide by 0 exception.
            {
                return false;
            }
            // Test lies between the two if its offset from OtherB, going forward, is smaller than
            // the arc from OtherB forward to OtherA.
            return (OtherA - OtherB).Normalized > (Test - OtherB).Normalized;
        }
        #endregion
        #region Conversion
        public static Angle Parse(string S)
        {
            // Parsed and written in the invariant culture, so saved values do not depend on locale.
            try {return double.Parse(S, CultureInfo.InvariantCulture);}
            catch
            {
                LogFile.Write("Angle.Parse was unable to parse string " + S);
                return 0;
            }
        }
        public override string ToString()
        {
            return Math.Round(A, 6).ToString(CultureInfo.InvariantCulture);
        }
        public static Angle operator +(Angle A1, Angle A2) {return A1.A + A2.A;}
        public static Angle operator -(Angle A1, Angle A2) {return A1.A - A2.A;}

        // The difference is wrapped into -PI..PI, so angles on either side of 0 compare equal.
        public static bool operator ==(Angle A1, Angle A2) {
            return Math.Abs(Math.IEEERemainder(A1.A - A2.A, Math.PI * 2)) < 1e-5;}
        public static bool operator !=(Angle A1, Angle A2) {
            return Math.Abs(Math.IEEERemainder(A1.A - A2.A, Math.PI * 2)) >= 1e-5;}

        public override bool Equals(object o) { if (o == null || this.GetType() != o.GetType()) { return false; } return (Angle)o == this; }
        /// <summary>
        /// Equality has a tolerance, so every angle hashes alike: angles that compare equal, such
        /// as 0 and 2PI, must hash alike.
        /// </summary>
        public override int GetHashCode() { return 0; }
        #endregion
    }
}
