/*
 * Custom entry point that opens a splash screen and then creates, initializes and runs the WPF
 * App. CloseSplashScreen lets other code dismiss the splash screen later.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace RocketSketch
{
    internal class Startup
    {
        private static SplashScreen _splashScreen;

        [STAThread, DebuggerNonUserCode]
        public static void Main()
        {
            OpenSplashScreen();
            StartApplication();
        }

        /// <summary>
        /// NoInlining keeps this body out of Main, so the code it needs is JIT-compiled only when
        /// it is called, after the splash screen has opened.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void StartApplication()
        {
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }

        private static void OpenSplashScreen()
        {
            _splashScreen = new SplashScreen();
            _splashScreen.Open();
        }

        internal static void CloseSplashScreen()
        {
            if (_splashScreen != null)
            {
                _splashScreen.Close();
                // Clearing the field makes later calls do nothing.
                _splashScreen = null;
            }
        }
    }
}
