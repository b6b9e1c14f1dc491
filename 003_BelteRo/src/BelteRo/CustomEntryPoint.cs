/*
 * Starts the application by hand: builds App, loads its XAML, runs the message loop until exit,
 * then returns zero.
 */
using System;
using System.Windows;

namespace BelteRo
{
    public class CustomEntryPoint : Application
    {
        public static string[] mArgs { get; set; }

        /// <summary>
        /// WPF needs its UI thread to run in a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            var tApp = new App();
            tApp.InitializeComponent();
            tApp.Run();

            return 0;
        }
    }
}
