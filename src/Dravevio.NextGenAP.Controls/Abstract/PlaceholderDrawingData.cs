/*
 * Plain data holder for drawing a placeholder: a starting point, a border brush and a collection
 * of path segments, with no logic of its own.
 */
using System.Windows;
using System.Windows.Media;

namespace Dravevio.NextGenAP.Controls.Abstract
{
    public class PlaceholderDrawingData
    {
        public Point StartingPoint
        {
            get;
            set;
        }

        public Brush BorderBrush
        {
            get;
            set;
        }

        /// <summary>
        /// Null until a caller assigns it, since no collection is created here.
        /// </summary>
        public PathSegmentCollection PathSegments
        {
            get;
            set;
        }
    }
}
