namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    /// <summary>
    /// Straight-line interpolation between two points whose x is a timestamp.
    /// </summary>
    public static class LinearInterpolation
    {
        public class Coordinate
        {
            public Coordinate(long x, double y)
            {
                X = x;
                Y = y;
            }

            public long X { get; }

            public double Y { get; }
        }

        /// <summary>
        /// The y at x on the line through a and b. The x distances are taken as whole numbers first, so tick
        /// timestamps keep their precision.
        /// </summary>
        public static double CalculateY(Coordinate a, Coordinate b, long x)
        {
            return a.Y + (b.Y - a.Y) * ((double)(x - a.X) / (b.X - a.X));
        }
    }
}
