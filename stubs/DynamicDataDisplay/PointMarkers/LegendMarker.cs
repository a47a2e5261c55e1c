// Stand-in for DynamicDataDisplay's markers, written from RocketSketch's callers: only the sample
// of a graph's line that the legend shows before its description.
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Microsoft.Research.DynamicDataDisplay.PointMarkers
{
    internal static class LegendMarker
    {
        public static Line Create(Brush stroke)
        {
            return new Line { X1 = 0, Y1 = 6, X2 = 16, Y2 = 6, Stroke = stroke, StrokeThickness = 2, Margin = new Thickness(0, 0, 4, 0) };
        }
    }
}
