using System.Windows;

namespace RocketSketch
{
    public partial class App : Application
    {
    }
}
