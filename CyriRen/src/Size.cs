using System;

namespace CyriRen
{
    /// <summary>
    /// Describes a two-dimensional scale or extent in the CyriRen system, such as the
    /// size of a texture or the scale of an entity.
    /// </summary>
    public struct Size
    {
        /// <summary>
        /// The horizontal extent.
        /// </summary>
        public double X;
        /// <summary>
        /// The vertical extent.
        /// </summary>
        public double Y;

        public Size(double x, double y)
        {
            X = x;
            Y = y;
        }
        public Size(double xy)
        {
            X = xy;
            Y = xy;
        }

        /// <summary>
        /// A size of one in each direction, the scale that changes nothing.
        /// </summary>
        public static Size Identity
        {
            get { return new Size(1, 1); }
        }
        /// <summary>
        /// A size of zero in each direction, used as "not set".
        /// </summary>
        public static Size Empty
        {
            get { return new Size(0, 0); }
        }

        public static implicit operator Size(double D)
        {
            return new Size(D, D);
        }
        public static Size operator *(Size S1, Size S2)
        {
            return new Size(S1.X * S2.X, S1.Y * S2.Y);
        }
        public static Size operator /(Size S1, Size S2)
        {
            return new Size(S1.X / S2.X, S1.Y / S2.Y);
        }
        /// <summary>
        /// Scales a vector by a size, each coordinate by its own extent.
        /// </summary>
        public static Vector operator *(Vector V, Size S)
        {
            return new Vector(V.X * S.X, V.Y * S.Y);
        }
        public static bool operator ==(Size S1, Size S2)
        {
            return S1.X == S2.X && S1.Y == S2.Y;
        }
        public static bool operator !=(Size S1, Size S2)
        {
            return !(S1 == S2);
        }
        public override bool Equals(object o)
        {
            return o is Size && (Size)o == this;
        }
        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 31);
        }

        /// <summary>
        /// Parses "x,y" (or "XxY", as a resolution is written) or a single number for both.
        /// </summary>
        public static Size Parse(string S)
        {
            string[] Parts = S.Split(new char[] { ',', 'x', 'X' });
            if (Parts.Length == 1)
                return new Size(double.Parse(Parts[0]));
            return new Size(double.Parse(Parts[0]), double.Parse(Parts[1]));
        }
        /// <summary>
        /// A string representation of the size in "x,y" format.
        /// </summary>
        public override string ToString()
        {
            return X + "," + Y;
        }
    }
}
