/*
 * A dialog that edits the default simulation settings. On load it binds to a new settings view
 * model. OK saves that model as the defaults and Cancel closes without saving.
 */
using System.Windows;
using System.Windows.Controls;
using RocketSketch.ViewModel;

namespace RocketSketch.View
{
    public partial class DefaultSettingsWindow : Window
    {
        public DefaultSettingsWindow()
        {
            this.Loaded += new RoutedEventHandler(DefaultSettingsWindow_Loaded);
            InitializeComponent();
        }

        void DefaultSettingsWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = new SimulationSettingsViewModel();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
 	        ((SimulationSettingsViewModel)this.DataContext).SaveAsDefaults();
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
 	        Close();
        }
    }
}
