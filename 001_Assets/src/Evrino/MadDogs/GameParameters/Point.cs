/*
 * An immutable integer 2D coordinate with vector arithmetic and value equality, read from [x, y]
 * JSON arrays for positions.
 */
using System;

namespace Evrino.MadDogs.GameParameters
{
    public struct Point : IEquatable<Point>
    {
        public static readonly Point Zero = new Point(0, 0);

        public Point(int x, int y)
        {
            this.X = x;
            this.Y = y;
        }

        public int X { get; }

        public int Y { get; }

        public float GetMagnitude()
        {
            // Square root of the squared length, so (3, 4) gives 5.
            return (float)Math.Sqrt(this.GetSqrMagnitude());
        }

        public int GetSqrMagnitude()
        {
            return this.X * this.X + this.Y * this.Y;
        }

        public static Point operator +(Point a, Point b)
        {
            return new Point(a.X + b.X, a.Y + b.Y);
        }

        public static Point operator -(Point a, Point b)
        {
            return new Point(a.X - b.X, a.Y - b.Y);
        }

        /// <summary>
        /// Scales both parts, so (2, -1) * 3 is (6, -3).
        /// </summary>
        public static Point operator *(Point a, int factor)
        {
            return new Point(a.X * factor, a.Y * factor);
        }

        public static bool operator ==(Point a, Point b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(Point a, Point b)
        {
            return !(a == b);
        }

        public bool Equals(Point other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a Point, including null, compares unequal.
            return obj is Point && this == (Point)obj;
        }

        public override int GetHashCode()
        {
            // Equal points give equal hashes; (1, 2) gives 397 ^ 2, which is 399.
            return (this.X * 397) ^ this.Y;
        }

        public override string ToString()
        {
            // Formats as (3, 4).
            return "(" + this.X + ", " + this.Y + ")";
        }
    }
}
