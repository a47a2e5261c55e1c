/*
 * Code-behind for the motor picker grid. It scrolls the preselected motor into view once loaded. A
 * double click or the Enter key confirms the choice through the view model's OkCommand, with the
 * grid itself as the command parameter.
 */
using RocketSketch.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RocketSketch.View
{
    public partial class SelectMotorUserControl : UserControl
    {
        /// <summary>
        /// The handlers below need the DataContext to be a SelectMotorViewModel, since this is null
        /// for anything else.
        /// </summary>
        private SelectMotorViewModel ViewModel
        {
            get
            {
                return this.DataContext as SelectMotorViewModel;
            }
        }

        public SelectMotorUserControl()
        {
            this.Loaded += new System.Windows.RoutedEventHandler(SelectMotorUserControl_Loaded);
            InitializeComponent();

        }

        void SelectMotorUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var selected = motorsDataGrid.SelectedItem;
            if (selected != null)
                motorsDataGrid.ScrollIntoView(selected);
        }

        private void motorsDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ViewModel.OkCommand.Execute(motorsDataGrid);
        }

        private void motorsDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                ViewModel.OkCommand.Execute(motorsDataGrid);
                // Marking the key handled stops the DataGrid from also acting on Enter by moving
                // to the next row.
                e.Handled = true;
            }
        }
    }


}
