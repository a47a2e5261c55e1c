// Stand-in for DynamicDataDisplay's LineGraph, written from RocketSketch's callers.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// The points of a data source joined by straight lines.
    /// </summary>
    public class LineGraph : Shape, IPlotterElement
    {
        private readonly IPointDataSource source;
        private CoordinateTransform transform;

        public LineGraph(IPointDataSource source, Color color, double thickness, string description)
        {
            this.source = source;
            Description = description;
            Stroke = new SolidColorBrush(color);
            StrokeThickness = thickness;
        }

        public string Description { get; private set; }

        public IEnumerable<Point> DataPoints
        {
            get { return source.GetPoints(); }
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
                var geometry = new StreamGeometry();
                if (transform == null)
                    return geometry;

                using (StreamGeometryContext context = geometry.Open())
                {
                    bool first = true;
                    foreach (Point p in source.GetPoints())
                    {
                        if (first)
                            context.BeginFigure(transform.DataToScreen(p), false, false);
                        else
                            context.LineTo(transform.DataToScreen(p), true, false);
                        first = false;
                    }
                }
                return geometry;
            }
        }
    }
}
