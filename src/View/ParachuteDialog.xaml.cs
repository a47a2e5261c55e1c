using System.Windows;
using System.Windows.Controls;

namespace RocketSketch.View
{
    /// <summary>
    /// Interaction logic for ParachuteDialog.xaml
    /// </summary>
    public partial class ParachuteDialog : Window
    {
        /// <summary>
        /// The window has no logic of its own beyond loading its markup.
        /// </summary>
        public ParachuteDialog()
        {
            InitializeComponent();
        }
    }
}
