/*
 * Code-behind that loads the XAML layout and, only in a designer, sets a new
 * SimulationSettingsViewModel as DataContext for design-time bindings.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using RocketSketch.ViewModel;
using LocalizationManager;

namespace RocketSketch.View
{
    public partial class SimulationSettingsUserControl : UserControl
    {
        public SimulationSettingsUserControl()
        {
            this.InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
                DataContext = new SimulationSettingsViewModel();
        }
    }
}
