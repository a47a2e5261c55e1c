// Stand-in for DynamicDataDisplay's Segment, written from RocketSketch's callers.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    /// <summary>
    /// A straight line between two points in data coordinates.
    /// </summary>
    public class Segment : ViewportShape
    {
        private readonly Point start;
        private readonly Point end;

        public Segment(Point start, Point end)
        {
            this.start = start;
            this.end = end;
        }

        public override IEnumerable<Point> DataPoints
        {
            get { return new[] { start, end }; }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                if (Transform == null)
                    return Geometry.Empty;
                return new LineGeometry(Transform.DataToScreen(start), Transform.DataToScreen(end));
            }
        }
    }
}
