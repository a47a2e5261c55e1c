/*
 * Lists motors in a grid and plots the thrust curves of the selected ones, labelling each curve
 * with the motor's name. Every change to the grid's cell selection redraws the chart: earlier
 * curves and markers are removed, then the selected motors are drawn again, and the view is
 * rescaled to fit. The explanation text is filled with translated strings once the window has
 * loaded.
 */
using System.Windows;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using RocketSketch.Data;
using System.Collections.Generic;
using System.Windows.Controls;
using LocalizationManager;

namespace RocketSketch.View
{
    /// <summary>
    /// Interaction logic for MotorsDialog.xaml
    /// </summary>
    public partial class MotorsDialog : Window
    {
        public MotorsDialog()
        {
            // Subscribed before InitializeComponent so the handler is in place before the window
            // can load.
            Loaded += MotorsDialog_Loaded;

            InitializeComponent();

            // Hooked up after InitializeComponent, because that call creates the grid and assigns
            // the allMotorsGrid field.
            allMotorsGrid.SelectedCellsChanged += allMotorsGrid_SelectedCellsChanged;
        }

        void allMotorsGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            UpdateGraph();
        }

        void MotorsDialog_Loaded(object sender, RoutedEventArgs e)
        {
            run_a.Text = TranslationManager.CodeBehindTranslate("MotorsDlg_Explanation_A");
            run_b.Text = TranslationManager.CodeBehindTranslate("MotorsDlg_Explanation_B");
            run_c.Text = TranslationManager.CodeBehindTranslate("MotorsDlg_Explanation_C");
            run_d.Text = TranslationManager.CodeBehindTranslate("MotorsDlg_Explanation_D");
        }

        private static readonly Color[] colors = new Color[]
        {
            Colors.Blue, Colors.Magenta, Colors.Green, Colors.Red, Colors.Orange, Colors.Purple, Colors.Brown
        };

        private void UpdateGraph()
        {
            // Matching children are collected first and removed afterwards, because removing them
            // while enumerating plotter.Children would change the collection mid-loop.
            List<object> removeNodes = new List<object>();

            foreach (var child in plotter.Children)
                if (child is LineGraph || child is Segment || child is CustomMarker || child is PointMarker)
                    removeNodes.Add(child);

            foreach (var node in removeNodes)
                plotter.Children.Remove(node as IPlotterElement);

            int index = 0;

            // Curve colours cycle through the seven-entry palette by index, so the eighth selected
            // motor is drawn in blue again.
            foreach (Motor selectedmotor in allMotorsGrid.SelectedItems)
            {
                plotter.AddLineGraph(selectedmotor.ThrustCurve.AsDataSource(), colors[index % colors.Length], 2, selectedmotor.Name);

                SolidColorBrush brush = new SolidColorBrush(colors[index % colors.Length]);

                foreach (Point pt in selectedmotor.ThrustCurve)
                    plotter.Children.Add(new PointMarker(pt, brush));

                // Stops after ten motors have been drawn, however many rows are selected.
                if ((index = index + 1) >= 10)
                    break;
            }

            plotter.FitToView();
        }
    }
}
