// Stand-in for DynamicDataDisplay's LineGraph, written from RocketSketch's callers.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// The points of a data source joined by straight lines.
    /// </summary>
    public class LineGraph : ViewportShape
    {
        private readonly IPointDataSource source;

        public LineGraph(IPointDataSource source, Color color, double thickness, string description)
        {
            this.source = source;
            Description = description;
            Stroke = new SolidColorBrush(color);
            StrokeThickness = thickness;
        }

        public string Description { get; private set; }

        public override IEnumerable<Point> DataPoints
        {
            get { return source.GetPoints(); }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                var geometry = new StreamGeometry();
                if (Transform == null)
                    return geometry;

                using (StreamGeometryContext context = geometry.Open())
                {
                    bool first = true;
                    foreach (Point p in source.GetPoints())
                    {
                        if (first)
                            context.BeginFigure(Transform.DataToScreen(p), false, false);
                        else
                            context.LineTo(Transform.DataToScreen(p), true, false);
                        first = false;
                    }
                }
                return geometry;
            }
        }
    }
}
