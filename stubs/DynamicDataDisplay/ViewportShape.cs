// Stand-in for DynamicDataDisplay's shape drawing, written from RocketSketch's callers.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Shapes;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// A shape drawn from data points, redrawn whenever the plotter's transform changes.
    /// </summary>
    public abstract class ViewportShape : Shape, IPlotterElement
    {
        protected CoordinateTransform Transform { get; private set; }

        public abstract IEnumerable<Point> DataPoints { get; }

        public void Update(CoordinateTransform transform)
        {
            Transform = transform;
            InvalidateMeasure();
            InvalidateVisual();
        }
    }
}
