// Stand-in for DynamicDataDisplay's Segment, written from RocketSketch's callers.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    /// <summary>
    /// A straight line between two points in data coordinates.
    /// </summary>
    public class Segment : Shape, IPlotterElement
    {
        private readonly Point start;
        private readonly Point end;
        private CoordinateTransform transform;

        public Segment(Point start, Point end)
        {
            this.start = start;
            this.end = end;
        }

        public IEnumerable<Point> DataPoints
        {
            get { return new[] { start, end }; }
        }

        public void Update(CoordinateTransform transform)
        {
            this.transform = transform;
            InvalidateMeasure();
            InvalidateVisual();
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                if (transform == null)
                    return Geometry.Empty;
                return new LineGeometry(transform.DataToScreen(start), transform.DataToScreen(end));
            }
        }
    }
}
