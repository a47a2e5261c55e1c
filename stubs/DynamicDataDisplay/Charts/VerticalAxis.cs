// Stand-in for DynamicDataDisplay's VerticalAxis, written from RocketSketch's callers.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    /// <summary>
    /// Number ticks for the visible Y range, drawn left of the plotting area.
    /// </summary>
    public class VerticalAxis : FrameworkElement
    {
        private const int TickCount = 5;
        private CoordinateTransform transform;

        public VerticalAxis()
        {
            Width = 50;
        }

        internal void Update(CoordinateTransform transform)
        {
            this.transform = transform;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var pen = new Pen(Brushes.Black, 1);
            drawingContext.DrawLine(pen, new Point(ActualWidth, 0), new Point(ActualWidth, ActualHeight));
            if (transform == null)
                return;

            Rect visible = transform.Visible;
            double step = TickStep(visible.Height);
            for (double y = Math.Ceiling(visible.Y / step) * step; y <= visible.Y + visible.Height; y += step)
            {
                double screenY = transform.DataToScreen(new Point(visible.X, y)).Y;
                drawingContext.DrawLine(pen, new Point(ActualWidth - 5, screenY), new Point(ActualWidth, screenY));

                var text = new FormattedText(Math.Round(y, 10).ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, new Typeface("Segoe UI"), 10, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                drawingContext.DrawText(text, new Point(ActualWidth - 7 - text.Width, screenY - text.Height / 2));
            }
        }

        /// <summary>
        /// One, two or five times a power of ten, so that about TickCount ticks fit the range.
        /// </summary>
        private static double TickStep(double range)
        {
            double raw = range / TickCount;
            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            double residual = raw / magnitude;
            if (residual > 5)
                return 10 * magnitude;
            if (residual > 2)
                return 5 * magnitude;
            if (residual > 1)
                return 2 * magnitude;
            return magnitude;
        }
    }
}
