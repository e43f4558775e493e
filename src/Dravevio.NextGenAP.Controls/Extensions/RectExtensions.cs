using System;
using System.Collections.Generic;
using System.Windows;

namespace Dravevio.NextGenAP.Controls.Extensions
{
    /// <summary>
    /// Points are equal when identical, or when they share one axis and lie the tolerance apart on
    /// the other, within 0.01. With tolerance 10, (0,0) equals (0,10) and (10,0) but not (0,5).
    /// </summary>
    internal class AxisDistancePointComparer : IEqualityComparer<Point>
    {
        double _tolerance;
        public AxisDistancePointComparer(double tolerance)
        {
            _tolerance = tolerance;
        }

        public bool Equals(Point x, Point y)
        {
            if (x.X == y.X && x.Y == y.Y)
            {
                return true;
            }
            if (x.X == y.X)
            {
                if (Math.Abs(Math.Abs(x.Y - y.Y) - _tolerance) < 0.01)
                {
                    return true;
                }
            }
            else if (x.Y == y.Y)
            {
                if (Math.Abs(Math.Abs(x.X - y.X) - _tolerance) < 0.01)
                {
                    return true;
                }
            }
            return false;
        }

        public int GetHashCode(Point obj)
        {
            // A point equals the points a tolerance away on either axis, and they equal theirs, so only one hash agrees with Equals.
            return 0;
        }
    }
}
