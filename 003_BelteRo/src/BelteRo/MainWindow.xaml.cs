/*
 * Code-behind for the main window: the close button closes it, and pressing the left mouse button
 * anywhere on it starts dragging the window.
 */
using MahApps.Metro.Controls;
using SelveVia.Encrypt;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Input;


namespace BelteRo
{
    public partial class MainWindow : MetroWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
        private void Button_Close_Click( object sender , RoutedEventArgs e )
        {
            Close();
        }        

        private void MetroWindow_MouseDown( object sender , MouseButtonEventArgs e )
        {
            if( e.ChangedButton == MouseButton.Left )
            {
                try
                {
                    // DragMove throws if the left button is already released when it runs, so the
                    // exception is swallowed and no drag takes place.
                    DragMove();
                }
                catch
                {
                }
            }
        }

        private void MetroWindow_Loaded( object sender , RoutedEventArgs e )
        {
        }
    }
}
