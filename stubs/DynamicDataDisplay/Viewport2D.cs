// Stand-in for DynamicDataDisplay's viewport, its coordinate transform and the plotter element
// contract, written from RocketSketch's callers.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// What a ChartPlotter child offers: the data it covers and a way to follow the transform.
    /// </summary>
    public interface IPlotterElement
    {
        IEnumerable<Point> DataPoints { get; }

        void Update(CoordinateTransform transform);
    }

    /// <summary>
    /// The visible rectangle in data coordinates and the plotting area it is shown on.
    /// </summary>
    public class Viewport2D
    {
        private readonly ObservableCollection<IViewportRestriction> restrictions = new ObservableCollection<IViewportRestriction>();
        private Rect visible = new Rect(0, 0, 1, 1);

        public ObservableCollection<IViewportRestriction> Restrictions
        {
            get { return restrictions; }
        }

        public Rect Visible
        {
            get { return visible; }
        }

        public Rect Output { get; internal set; }

        public bool IsFittedToView { get; private set; }

        public CoordinateTransform Transform
        {
            get { return new CoordinateTransform(visible, Output); }
        }

        internal void FitTo(Rect bounds)
        {
            Rect proposed = bounds.IsEmpty ? new Rect(0, 0, 1, 1) : bounds;
            // A single value has no extent; one unit keeps the transform finite.
            if (proposed.Width == 0)
                proposed.Width = 1;
            if (proposed.Height == 0)
                proposed.Height = 1;

            foreach (IViewportRestriction restriction in restrictions)
                proposed = restriction.Apply(visible, proposed, this);

            visible = proposed;
            IsFittedToView = true;
        }
    }

    /// <summary>
    /// Maps the visible rectangle onto the plotting area, with data Y growing upwards.
    /// </summary>
    public class CoordinateTransform
    {
        private readonly Rect visible;
        private readonly Rect output;

        public CoordinateTransform(Rect visible, Rect output)
        {
            this.visible = visible;
            this.output = output;
        }

        internal Rect Visible
        {
            get { return visible; }
        }

        public Point DataToScreen(Point p)
        {
            return new Point(
                output.X + (p.X - visible.X) * output.Width / visible.Width,
                output.Bottom - (p.Y - visible.Y) * output.Height / visible.Height);
        }

        public Point ScreenToData(Point p)
        {
            return new Point(
                visible.X + (p.X - output.X) * visible.Width / output.Width,
                visible.Y + (output.Bottom - p.Y) * visible.Height / output.Height);
        }
    }

    public static class PointExtensions
    {
        public static Point ScreenToData(this Point p, CoordinateTransform transform)
        {
            return transform.ScreenToData(p);
        }
    }

    public class DisplayRange
    {
        public DisplayRange(double start, double end)
        {
            Start = start;
            End = end;
        }

        public double Start { get; private set; }

        public double End { get; private set; }
    }
}
