/*
 * Shows the running assembly's version number in the about window once the window has loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RocketSketch.View
{
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            Loaded += new RoutedEventHandler(AboutWindow_Loaded);
            InitializeComponent();
        }

        private void AboutWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The version comes from the executing assembly's metadata.
            versionTextBlock.Text = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }
}
