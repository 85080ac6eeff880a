using System;
using System.Globalization;

namespace CyriRen
{
    /// <summary>
    /// Describes a two-dimensional vector in the CyriRen system. Useful for 
    /// representing positions, velocities, rotations, and other directions.
    /// </summary>
    public struct Vector
    {
        #region Public Instance Variables
        /// <summary>
        /// The x-coordinate of the vector.
        /// </summary>
        public double X;
        /// <summary>
        /// The y-coordinate of the vector.
        /// </summary>
        public double Y;
        #endregion

        #region Public Instance Properties
        /// <summary>
        /// The angle represented by this vector.
        /// </summary>
        public Angle Direction
        {
            get
            {
                // A zero vector has Normalized (0,1), so its direction is angle 0.
                return (Angle)this;
            }
            set
            {
                // Keeps the length and replaces the direction.
                this = (Vector)value * Magnitude;
            }
        }
        /// <summary>
        /// The magnitude, or length, of this vector.
        /// </summary>
        public double Magnitude
        {
            get
            {
                // A zero vector has magnitude 0; setting it then points the vector along (0,1).
                return Math.Pow(X*X + Y*Y, 0.5);
            }
            set
            {
                this = Normalized * value;
            }
        }
        /// <summary>
        /// The vector corresponding to the unit vector in the direction
        /// of this vector.
        /// </summary>
        public Vector Normalized
        {
            get
            {
                double Mag = Magnitude;
                // Returns (0,1) instead of dividing by zero.
                if (Mag == 0)
                    return new Vector(0,1);
                else
                    return new Vector(X/Mag, Y/Mag);
            }
        }
        /// <summary>
        /// The unit vector in the direction of this vector, the same as Normalized.
        /// </summary>
        public Vector Unit
        {
            get
            {
                return Normalized;
            }
        }
        /// <summary>
        /// The vector 90 degrees to the right of this vector.
        /// </summary>
        public Vector Perp
        {
            get
            {
                return new Vector(Y, -X);
            }
        }
        /// <summary>
        /// Whether or not this is a valid vector (are the coordinates NaN?)
        /// </summary>
        public bool Valid
        {
            get
            {
                return !double.IsNaN(X) && !double.IsNaN(Y);
            }
        }
        #endregion

        #region Public Static Properties
        /// <summary>
        /// A vector located at the origin (0,0).
        /// </summary>
        public static Vector Empty
        {
            get
            {
                return new Vector(0, 0);
            }
        }
        /// <summary>
        /// An invalid vector (NaN, NaN), suitable for use in parsing or
        /// error reporting for technical classes.
        /// </summary>
        public static Vector Invalid
        {
            get
            {
                return new Vector(double.NaN, double.NaN);
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Instantiates a new vector from a string representation. Syntax
        /// must include "x,y".
        /// </summary>
        /// <param name="S">The string representation of the vector.</param>
        public Vector(string S)
        {
            // 'x' and 'X' count as separators, so "3x4" and "3,4" both parse. Exactly two parts
            // are required, so a negative number in exponent form or three parts gives Invalid.
            string[] Parts = S.Split(new char[] { ',', 'x', 'X' });
            if (Parts.Length == 2)
            {
                this.X = double.Parse(Parts[0], CultureInfo.InvariantCulture);
                this.Y = double.Parse(Parts[1], CultureInfo.InvariantCulture);
            }
            else
            {
                this.X = double.NaN;
                this.Y = double.NaN;
            }

        }
        /// <summary>
        /// Instantiates a new vector from a given direction angle.
        /// </summary>
        /// <param name="A">The angle associated with the direction of
        /// the vector.</param>
        public Vector(Angle A)
        {
            // Angle 0 points along +Y and increases towards +X, since X uses sine and Y uses
            // cosine.
            this.X = Math.Sin((double)A);
            this.Y = Math.Cos((double)A);
        }
        /// <summary>
        /// Instantiates a new vector from given X and Y coordinates.
        /// </summary>
        /// <param name="x">The new vector's X-coordinate.</param>
        /// <param name="y">The new vector's Y-coordinate.</param>
        public Vector(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }
        #endregion

        #region Operators
        /// <summary>
        /// Converts a vector to a string representation.
        /// </summary>
        /// <param name="V">The vector to convert.</param>
        /// <returns>A string converted from the vector in "x,y" format.</returns>
        public static explicit operator string(Vector V)
        {
            return V.X.ToString(CultureInfo.InvariantCulture) + "," + V.Y.ToString(CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Converts a string to a vector.
        /// </summary>
        /// <param name="S">The string to convert.</param>
        /// <returns>New vector defined by the string.</returns>
        public static explicit operator Vector(string S)
        {
            return new Vector(S);
        }
        /// <summary>
        /// Converts a vector to an angle, the angle of the vector's direction.
        /// </summary>
        /// <param name="V">The vector to use.</param>
        /// <returns>An angle representing the direction of the vector.</returns>
        public static explicit operator Angle(Vector V)
        {
            // Undoes the constructor's mapping: asin recovers the angle for Y >= 0, and the
            // reflection about pi covers Y < 0. Example: (0,-1) gives pi.
            double BasicAngle = Math.Asin(V.Normalized.X);
            if (V.Y < 0)
                return (Angle)(Math.PI - BasicAngle);
            else
                return (Angle)BasicAngle;
        }
        /// <summary>
        /// Converts an angle to a vector representing a unit vector in
        /// the angle's direction.
        /// </summary>
        public static explicit operator Vector(Angle A)
        {
            return new Vector(A);
        }
        /// <summary>
        /// Converts a double to a vector of the same double x and y.
        /// </summary>
        /// <param name="D">The double to convert.</param>
        /// <returns>A vector representing the double as both x and y.</returns>
        public static explicit operator Vector(double D)
        {
            return new Vector(D, D);
        }

        /// <summary>
        /// Returns a vector from a given string representation the vector might
        /// have generated. bool Returns correctly if the function is able to
        /// handle the given string.
        /// </summary>
        /// <param name="S">The string in "x,y" format.</param>
        /// <returns>Vector represented by the string.</returns>
        public static Vector Parse(string S)
        {
            // Unlike the string constructor, bad numbers are logged and return Invalid instead of
            // throwing.
            try
            {
                string[] Parts = S.Split(new char[] { ',', 'x', 'X' });
                if (Parts.Length == 2)
                    return new Vector(double.Parse(Parts[0], CultureInfo.InvariantCulture), double.Parse(Parts[1], CultureInfo.InvariantCulture));
                else
                {
                    LogFile.Write("Vector.Parse was unable to parse string " + S);
                    return Invalid;
                }
            }
            catch
            {
                LogFile.Write("Vector.Parse was unable to parse string " + S);
                return Invalid;
            }
        }
        /// <summary>
        /// A string representation of the vector.
        /// </summary>
        public override string ToString()
        {
            // Rounded to 6 places, matching the equality tolerance, and in the invariant culture, so
            // the comma only separates the two parts.
            return Math.Round(X,6).ToString(CultureInfo.InvariantCulture) + "," + Math.Round(Y,6).ToString(CultureInfo.InvariantCulture);
        }
        public string ToStringShort()
        {
            return X.ToString("0.###", CultureInfo.InvariantCulture) + "," + Y.ToString("0.###", CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Adds two vectors together.
        /// </summary>
        /// <param name="V1">The first vector to add.</param>
        /// <param name="V2">The second vector to add.</param>
        /// <returns>The result of adding V1 to V2.</returns>
        public static Vector operator +(Vector V1, Vector V2)
        {
            return new Vector(V1.X + V2.X, V1.Y + V2.Y);
        }
        /// <summary>
        /// Subtracts the second vector from the first.
        /// </summary>
        /// <param name="V1">The vector to subtract from.</param>
        /// <param name="V2">The vector to subtract.</param>
        /// <returns>The result of V1 minus V2.</returns>
        public static Vector operator -(Vector V1, Vector V2)
        {
            return new Vector(V1.X - V2.X, V1.Y - V2.Y);
        }
        /// <summary>
        /// Uses the first vector as a normalized transformation vector
        /// to transform the second vector.
        /// </summary>
        /// <param name="V1">The vector to use as a transformation vector,
        /// typically the new x and y scale.</param>
        /// <param name="V2">the vector to adjust.</param>
        /// <returns>The adjusted vector.</returns>
        public static Vector operator *(Vector V1, Vector V2)
        {
            return new Vector(V1.X * V2.X, V1.Y * V2.Y);
        }
        /// <summary>
        /// Divides the X and Y components of the first vector by the second.
        /// </summary>
        /// <param name="V1">Vector to divide.</param>
        /// <param name="V2">Divisor of the vector.</param>
        /// <returns>The new vector of the resulting division.</returns>
        public static Vector operator /(Vector V1, Vector V2)
        {
            // Any zero component in the divisor returns Invalid rather than infinities.
            if (V2.X == 0 || V2.Y == 0)
                return Invalid;
            return new Vector(V1.X / V2.X, V1.Y / V2.Y);
        }
        /// <summary>
        /// Scales a vector by a scalar.
        /// </summary>
        /// <param name="V">The vector to use.</param>
        /// <param name="S">The scalar to scale it by.</param>
        /// <returns>The resulting scaled vector.</returns>
        public static Vector operator *(Vector V, double S)
        {
            return new Vector(V.X * S, V.Y * S);
        }
        /// <summary>
        /// Divides the vector by the scalar to scale it down.
        /// </summary>
        /// <param name="V">Vector to use.</param>
        /// <param name="S">Scalar to divide it by.</param>
        /// <returns>The resulting rescaled vector.</returns>
        public static Vector operator /(Vector V, double S)
        {
            return new Vector(V.X / S, V.Y / S);
        }
        /// <summary>
        /// Uses the angle as a rotational transformation to the vector.
        /// </summary>
        /// <param name="V">Vector to rotate.</param>
        /// <param name="A">Angle to rotate the vector by.</param>
        /// <returns>The resultant vector.</returns>
        public static Vector operator +(Vector V, Angle A)
        {
            // Rotates in the same sense that the Angle constructor increases, from +Y towards +X.
            return new Vector(
                V.X * Math.Cos((double)A) + V.Y * Math.Sin((double)A),
                V.Y * Math.Cos((double)A) - V.X * Math.Sin((double)A)
                );
        }
        public static Vector operator -(Vector V, Angle A)
        {
            return new Vector(
                V.X * Math.Cos(-(double)A) + V.Y * Math.Sin(-(double)A),
                V.Y * Math.Cos(-(double)A) - V.X * Math.Sin(-(double)A)
                );
        }
        /// <summary>
        /// Tests equality with regard to slight floating-point
        /// rounding errors, using a floating-point precision of 1/1000000.
        /// </summary>
        /// <param name="V1">The vector on the left to test.</param>
        /// <param name="V2">The vector on the right to test.</param>
        /// <returns>True if vectors are equal.</returns>
        public static bool operator==(Vector V1, Vector V2)
        {
            // Each component must differ by less than 1e-6, so equality is not transitive.
            return (Math.Abs(V1.X - V2.X) < 0.000001 
                && Math.Abs(V1.Y - V2.Y) < 0.000001);
        }
        /// <summary>
        /// Tests inequality with regard to slight floating-point
        /// rounding errors, using a floating-point precision of 1/1000000.
        /// </summary>
        /// <param name="V1">The vector on the left to test.</param>
        /// <param name="V2">The vector on the right to test.</param>
        /// <returns>True if vectors are not equal.</returns>
        public static bool operator!=(Vector V1, Vector V2)
        {
            return !(V1 == V2);
        }
        /// <summary>
        /// Returns the dot product of the two vectors.
        /// </summary>
        public static double DotProduct(Vector Va, Vector Vb)
        {
            return Va.X * Vb.X + Va.Y * Vb.Y;
        }
        /// <summary>
        /// Returns the distance between two vectors.
        /// </summary>
        public static double Distance(Vector Va, Vector Vb)
        {
            return (Va - Vb).Magnitude;
        }
        public override bool Equals(object o)
        {
            if (o == null || GetType() != o.GetType())
                return false;
            return (Vector)o == this;
        }
        public override int GetHashCode()
        {
            // Equality has a tolerance, so every vector hashes alike: vectors that compare equal
            // must hash alike.
            return 0;
        }
        #endregion
    }
}
