/*
 * A chart overlay from DynamicDataDisplay that shows a line of text inside a bordered box at a
 * point given in viewport coordinates.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace RocketSketch.View
{
    public partial class CustomMarker : ViewportUIContainer
    {
        public CustomMarker()
            : base()
        {
            InitializeComponent();
        }

        public CustomMarker(Point position, string text, Brush text_brush, Brush border_brush)
            : this()
        {
            this.Position = position;
            marker_text.Text = text;
            marker_text.Foreground = text_brush;
            marker_border.BorderBrush = border_brush;
        }
    }
}
