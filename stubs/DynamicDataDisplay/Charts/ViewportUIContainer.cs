// Stand-in for DynamicDataDisplay's ViewportUIContainer, written from RocketSketch's callers.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    /// <summary>
    /// Shows its content centred on Position, a point in data coordinates.
    /// </summary>
    public class ViewportUIContainer : ContentControl, IPlotterElement
    {
        private CoordinateTransform transform;

        public ViewportUIContainer()
        {
            SizeChanged += (s, e) => Place();
        }

        public Point Position { get; set; }

        public IEnumerable<Point> DataPoints
        {
            get { return new[] { Position }; }
        }

        public void Update(CoordinateTransform transform)
        {
            this.transform = transform;
            Place();
        }

        private void Place()
        {
            if (transform == null)
                return;

            Point screen = transform.DataToScreen(Position);
            Canvas.SetLeft(this, screen.X - ActualWidth / 2);
            Canvas.SetTop(this, screen.Y - ActualHeight / 2);
        }
    }
}
