/*
 * Marks a point on a DynamicDataDisplay chart viewport, at a given position and with a chosen
 * outline brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace RocketSketch.View
{
    public partial class PointMarker : Microsoft.Research.DynamicDataDisplay.Charts.ViewportUIContainer
    {
        public PointMarker()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the default constructor so that the markup elements such as body exist before
        /// they are set.
        /// </summary>
        public PointMarker(Point position, Brush border_brush) : this()
        {
            this.Position = position;
            this.body.Stroke = border_brush;
        }
    }
}
