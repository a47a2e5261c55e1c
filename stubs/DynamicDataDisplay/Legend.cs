// Stand-in for DynamicDataDisplay's Legend, written from RocketSketch's callers.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// The descriptions of the line graphs in their colours, kept at the given distances from the
    /// plotting area's edges; an edge whose distance is NaN is not kept to.
    /// </summary>
    public class Legend : Border
    {
        private readonly StackPanel entries = new StackPanel();
        private double left = double.NaN;
        private double right = 5;
        private double top = 5;
        private double bottom = double.NaN;

        public Legend()
        {
            Child = entries;
            Background = Brushes.White;
            BorderBrush = Brushes.Black;
            BorderThickness = new Thickness(1);
            Padding = new Thickness(3);
            Place();
        }

        public double LegendLeft
        {
            get { return left; }
            set { left = value; Place(); }
        }

        public double LegendRight
        {
            get { return right; }
            set { right = value; Place(); }
        }

        public double LegendTop
        {
            get { return top; }
            set { top = value; Place(); }
        }

        public double LegendBottom
        {
            get { return bottom; }
            set { bottom = value; Place(); }
        }

        internal void Show(IEnumerable<LineGraph> graphs)
        {
            entries.Children.Clear();
            foreach (LineGraph graph in graphs)
            {
                var entry = new StackPanel { Orientation = Orientation.Horizontal };
                entry.Children.Add(LegendMarker.Create(graph.Stroke));
                entry.Children.Add(new TextBlock { Text = graph.Description, Foreground = graph.Stroke });
                entries.Children.Add(entry);
            }
        }

        private void Place()
        {
            HorizontalAlignment = double.IsNaN(left) ? HorizontalAlignment.Right : HorizontalAlignment.Left;
            VerticalAlignment = double.IsNaN(top) ? VerticalAlignment.Bottom : VerticalAlignment.Top;
            Margin = new Thickness(OrZero(left), OrZero(top), OrZero(right), OrZero(bottom));
        }

        private static double OrZero(double distance)
        {
            return double.IsNaN(distance) ? 0 : distance;
        }
    }
}
