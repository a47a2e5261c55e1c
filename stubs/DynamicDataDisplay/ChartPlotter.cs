// Stand-in for DynamicDataDisplay's ChartPlotter, written from RocketSketch's callers: a small
// working plotter with a vertical axis, a plotting area and a legend.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.DataSources;

[assembly: XmlnsDefinition("http://research.microsoft.com/DynamicDataDisplay/1.0", "Microsoft.Research.DynamicDataDisplay")]
[assembly: XmlnsDefinition("http://research.microsoft.com/DynamicDataDisplay/1.0", "Microsoft.Research.DynamicDataDisplay.Charts")]

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// Draws its children on a plotting area right of the vertical axis, with a legend of the line
    /// graphs over that area.
    /// </summary>
    public class ChartPlotter : ContentControl
    {
        private readonly Grid layout = new Grid();
        private readonly Canvas area = new Canvas { ClipToBounds = true, Background = Brushes.Transparent };
        private readonly ObservableCollection<IPlotterElement> children = new ObservableCollection<IPlotterElement>();
        private readonly Viewport2D viewport = new Viewport2D();
        private readonly Legend legend = new Legend();
        private VerticalAxis mainVerticalAxis;

        public ChartPlotter()
        {
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            layout.ColumnDefinitions.Add(new ColumnDefinition());
            Grid.SetColumn(area, 1);
            Grid.SetColumn(legend, 1);
            layout.Children.Add(area);
            layout.Children.Add(legend);
            mainVerticalAxis = new VerticalAxis();
            layout.Children.Add(mainVerticalAxis);
            Content = layout;

            children.CollectionChanged += Children_CollectionChanged;
            area.SizeChanged += (s, e) => Update();
            // While fitted, a restriction cleared or added shapes the view at once.
            viewport.Restrictions.CollectionChanged += (s, e) =>
            {
                if (viewport.IsFittedToView)
                    FitToView();
            };
        }

        public ObservableCollection<IPlotterElement> Children
        {
            get { return children; }
        }

        public Viewport2D Viewport
        {
            get { return viewport; }
        }

        public Legend Legend
        {
            get { return legend; }
        }

        public bool LegendVisible
        {
            get { return legend.Visibility == Visibility.Visible; }
            set { legend.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public VerticalAxis MainVerticalAxis
        {
            get { return mainVerticalAxis; }
            set
            {
                layout.Children.Remove(mainVerticalAxis);
                mainVerticalAxis = value;
                layout.Children.Add(value);
                Update();
            }
        }

        public LineGraph AddLineGraph(IPointDataSource source, Color color, double thickness, string description)
        {
            var graph = new LineGraph(source, color, thickness, description);
            children.Add(graph);
            return graph;
        }

        /// <summary>
        /// Fits the visible rectangle to the data of every child, then lets the viewport's
        /// restrictions change it in their order.
        /// </summary>
        public void FitToView()
        {
            Rect bounds = Rect.Empty;
            foreach (IPlotterElement child in children)
                foreach (Point p in child.DataPoints)
                    bounds.Union(p);

            viewport.FitTo(bounds);
            Update();
        }

        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every plotter element here is a UIElement drawn on the plotting area.
            if (e.OldItems != null)
                foreach (UIElement element in e.OldItems)
                    area.Children.Remove(element);
            if (e.NewItems != null)
                foreach (UIElement element in e.NewItems)
                {
                    area.Children.Add(element);
                    ((IPlotterElement)element).Update(viewport.Transform);
                }

            legend.Show(children.OfType<LineGraph>());
        }

        private void Update()
        {
            viewport.Output = new Rect(0, 0, area.ActualWidth, area.ActualHeight);
            CoordinateTransform transform = viewport.Transform;
            foreach (IPlotterElement child in children)
                child.Update(transform);
            mainVerticalAxis.Update(transform);
        }
    }
}
