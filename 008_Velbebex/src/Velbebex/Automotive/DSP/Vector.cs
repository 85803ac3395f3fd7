using System;
using System.Diagnostics;

namespace Velbebex.Automotive.DSP
{
    [DebuggerDisplay("Phase = {ProcessingFunctions.RadianToDegree(Phase)} degrees, Magnitude = {Magnitude}")]
    public class Vector
    {
        private readonly double mag;
        private readonly double phase;
        private readonly double x;
        private readonly double y;

        /// <summary>
        /// Initializes a new instance of the Vector class.
        /// </summary>
        /// <param name="x">The x co-ordinate of the vector.</param>
        /// <param name="y">The y co-ordinate of the vector.</param>
        /// <param name="angle">The angle of the vector in radians.</param>
        /// <param name="magnitude">The length or magnitude of the vector.</param>
        protected Vector(double x, double y, double angle, double magnitude)
        {
            this.x = x;
            this.y = y;
            mag = magnitude;
            phase = angle;
        }

        /// <summary>
        /// Gets the magnitude or length of this vector.
        /// </summary>
        public double Magnitude
        {
            get
            {
                return mag;
            }
        }

        /// <summary>
        /// Gets the angle of this vector.
        /// </summary>
        public double Phase
        {
            get
            {
                return phase;
            }
        }

        /// <summary>
        /// Gets the x co-ordinate of this vector.
        /// </summary>
        public double X
        {
            get
            {
                return x;
            }
        }

        /// <summary>
        /// Gets the y co-ordinate of this vector.
        /// </summary>
        public double Y
        {
            get
            {
                return y;
            }
        }

        /// <summary>
        /// Creates a new instance of the Vector class and adds the two vectors
        /// together.
        /// </summary>
        /// <param name="value1">The first vector.</param>
        /// <param name="value2">The second vector.</param>
        /// <returns>The sum of the input vectors.</returns>
        public static Vector operator +(Vector value1, Vector value2)
        {
            return CartesianVector((value1.X + value2.X), (value1.Y + value2.Y));
        }

        /// <summary>
        /// Creates a new instance of the Vector class and Subtracts the two vectors
        /// together.
        /// </summary>
        /// <param name="value1">The first vector.</param>
        /// <param name="value2">The second vector.</param>
        /// <returns>The subtraction of the input vectors.</returns>
        public static Vector operator -(Vector value1, Vector value2)
        {
            return CartesianVector((value1.X - value2.X), (value1.Y - value2.Y));
        }

        /// <summary>
        /// Creates a new instance of the Vector class by scaling an existing vector.
        /// </summary>
        /// <param name="vector">The vector to scale.</param>
        /// <param name="scaler">The scale factor.</param>
        /// <returns>A new instance of the Vector class.</returns>
        public static Vector operator *(Vector vector, double scaler)
        {
            if (scaler < 0)
            {
                return PolarVector(vector.Phase + Math.PI, vector.Magnitude * -scaler);
            }

            return PolarVector(vector.Phase, vector.Magnitude * scaler);
        }

        /// <summary>
        /// Creates a new instance of the Vector class from cartesian co-ordinates.
        /// </summary>
        /// <param name="x">The horizontal or x co-ordinate of the vector.</param>
        /// <param name="y">The vertical or y co-ordinate of the vector.</param>
        /// <returns>A new instance of the Vector class.</returns>
        public static Vector CartesianVector(double x, double y)
        {
            // Atan2 gives (-π, π], and the result then goes through CheckAngle. Atan2(0, 0) is 0,
            // so a zero vector has phase 0 and magnitude 0.
            return new Vector(x, y, ProcessingFunctions.CheckAngle(Math.Atan2(y,x)), Math.Sqrt(x*x + y*y));
        }

        /// <summary>
        /// Creates a new instance of the Vector class from polar co-ordinates.
        /// </summary>
        /// <param name="angle">The angle for the vector in radians.</param>
        /// <param name="magnitude">The length or magnitude for the vector.</param>
        /// <returns>A new instance of the Vector class.</returns>
        public static Vector PolarVector(double angle, double magnitude = 1)
        {
            return new Vector(magnitude*Math.Cos(angle), magnitude * Math.Sin(angle), ProcessingFunctions.CheckAngle(angle), magnitude);
        }

        /// <summary>
        /// Returns the distance between two vectors.
        /// </summary>
        /// <param name="v1">The first vector.</param>
        /// <param name="v2">The second vector.</param>
        /// <returns>The magnitude of the difference of the two vectors.</returns>
        public static double Distance(Vector v1, Vector v2)
        {
            return (v1 - v2).Magnitude;
        }

        /// <summary>
        /// Computes the dot product of this instance with the specified instance.
        /// </summary>
        /// <param name="v">The other vector.</param>
        /// <returns>The dot product of the two vectors.</returns>
        public double Dot(Vector v)
        {
            return (X * v.X) + (Y * v.Y);
        }

        /// <summary>
        /// Adds the specified angle to this vector.
        /// </summary>
        /// <param name="angle">The angle to shift this vector by.</param>
        /// <returns>The new Vector object with the shifted angle.</returns>
        public Vector AddPhaseShift(double angle)
        {
            return PolarVector(Phase + angle, Magnitude);
        }

        /// <summary>
        /// Calculate the phase difference between the two vectors.
        /// </summary>
        /// <param name="v">The vector to subtract from this instance.</param>
        public double PhaseDifference(Vector v)
        {
            double dot = Normalize().Dot(v.Normalize());
            return Math.Acos(dot);
        }

        /// <summary>
        /// Calculate the phase difference between the two vectors.
        /// </summary>
        /// <param name="angle">The angle to subtract from this instance.</param>
        public double PhaseDifference(double angle)
        {
            // This makes a unit vector at the given angle, so it can be compared directly with the
            // normalised vector.
            var v = PolarVector(angle);
            double dot = Normalize().Dot(v);
            double theta = Math.Acos(dot);
            return theta;
        }

        /// <summary>
        /// Inverts this vector.
        /// </summary>
        /// <returns>The inverted vector.</returns>
        /// <remarks>
        /// An inverted vector is a vector with the same magnitude but with an angle 180
        /// degrees from the original vector.
        /// </remarks>
        public Vector Invert()
        {
            return AddPhaseShift(Math.PI);
        }

        /// <summary>
        /// Returns an equivalent normalized vector. The normalized vector has the same angle
        /// as this vector but with a magnitude of 1.
        /// </summary>
        /// <returns>A normalized vector.</returns>
        public Vector Normalize()
        {
            return PolarVector(Phase, 1);
        }

        /// <summary>
        /// Returns a String that represent the current object.
        /// </summary>
        /// <returns>A String that represent the current object.</returns>
        public override string ToString()
        {
            return string.Format("Phase = {0} rads, Magnitude = {1}", Phase, Magnitude);
        }
    }
}
