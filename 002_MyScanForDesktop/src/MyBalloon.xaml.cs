/*
 * Content shown inside a tray-icon balloon. The host sets its message, a cursor hint and a folder
 * path through three dependency properties. Hovering restarts the balloon's auto-close timer, but
 * only until the closing event sets isClosing. The close image and the "no show" button close the
 * balloon through the parent tray icon. When the fade-out animation completes, the hosting Popup
 * is closed. Clicking the label opens the scan save folder, but only when CursorText is "Hand".
 */
using H.NotifyIcon;
using System;
using System.Windows;
using System.Diagnostics;

using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Navigation;

namespace MyScanForDesktop
{    
    public partial class MyBalloon : UserControl
    {
        /// <summary>
        /// Each of the three properties defaults to an empty string.
        /// </summary>
        public static readonly DependencyProperty BalloonTextProperty =
            DependencyProperty.Register("BalloonText", typeof(string), typeof(MyBalloon),
                                        new FrameworkPropertyMetadata(""));

        
        public static readonly DependencyProperty CursorTextProperty =
            DependencyProperty.Register("CursorText", typeof(string), typeof(MyBalloon),
                                        new FrameworkPropertyMetadata(""));


        public static readonly DependencyProperty ScanSaveFolderPathProperty =
            DependencyProperty.Register("ScanSaveFolderPath", typeof(string), typeof(MyBalloon),
                                        new FrameworkPropertyMetadata(""));

        /// <summary>
        /// Set once closing begins and never reset in this class, so later hovers stop extending
        /// the balloon's life.
        /// </summary>
        private bool isClosing = false;

        public string BalloonText
        {
            get { return (string)GetValue(BalloonTextProperty); }
            set { SetValue(BalloonTextProperty, value); }
        }
        public string CursorText
        {
            get { return (string)GetValue(CursorTextProperty); }
            set { SetValue(CursorTextProperty, value); }
        }
        public string ScanSaveFolderPath
        {
            get { return (string)GetValue(ScanSaveFolderPathProperty); }
            set { SetValue(ScanSaveFolderPathProperty, value); }
        }
        public MyBalloon()
        {
            InitializeComponent();
            // Subscribes to the tray icon's routed balloon-closing event for this control.
            TaskbarIcon.AddBalloonClosingHandler(this, OnBalloonClosing);
        }

        private void OnBalloonClosing(object sender, RoutedEventArgs e)
        {
            // Marking the routed event handled stops it from travelling further.
            e.Handled = true;
            this.isClosing = true;
        }

        private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TaskbarIcon tb = TaskbarIcon.GetParentTaskbarIcon(this);
            tb.CloseBalloon();
        }

        private void grid_MouseEnter(object sender, MouseEventArgs e)
        {
            if (this.isClosing) return;
            TaskbarIcon tb = TaskbarIcon.GetParentTaskbarIcon(this);
            // Hovering restarts the auto-close countdown, so the balloon stays up while the user
            // reads it.
            tb.ResetBalloonCloseTimer();
        }

        private void grid_MouseLeave(object sender, MouseEventArgs e)
        {
            if (this.isClosing) return;
            TaskbarIcon tb = TaskbarIcon.GetParentTaskbarIcon(this);
        }

        private void OnFadeOutCompleted(object sender, EventArgs e)
        {
            // The control's direct parent must be a Popup for this cast to succeed.
            Popup pp = (Popup)Parent;
            pp.IsOpen = false;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link through the shell's default handler. Setting Handled stops the
            // default navigation.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void me_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Button_NoShow_Click(object sender, RoutedEventArgs e)
        {
            TaskbarIcon tb = TaskbarIcon.GetParentTaskbarIcon(this);
            tb.CloseBalloon();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        private void label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The comparison is exact: "Hand" opens the folder, while "Arrow" or an empty string
            // does nothing.
            if (CursorText != "Hand") return;
            Process.Start(ScanSaveFolderPath);
        }
    }
}
