/*
 * Modal message dialog owned by the window passed to its constructor. A caller picks one of the
 * ShowDialog overloads, which store the text and size, choose the layout and call the base
 * ShowDialog. The Loaded handler then copies that text and font size onto the label and presets
 * the result to NO. The first overload chooses the height, the guide panels and whether Cancel
 * shows by matching the message text; the second only stores text, size and style. After the
 * dialog returns, the caller reads alertWindowResult: YES from the close button, NO from Cancel or
 * any other way of closing.
 */
using MahApps.Metro.Controls;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelveVia.Common;
using System;
using System.ComponentModel;
using System.Media;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Animation;

namespace MyScanForDesktop
{
    /// <summary>
    /// AlertWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AlertWindow : MetroWindow
    {
        /// <summary>
        /// Owner that each ShowDialog overload applies just before the window is shown modally.
        /// </summary>
        Window callOwner;

        public enum AlertWindowResult
        {
            YES,
            NO
        }
        public enum AlertWindowStyle
        {
            OK,
            YESNO
        }

        /// <summary>
        /// Read by the caller after ShowDialog returns; only the Loaded handler and the two button
        /// handlers set it.
        /// </summary>
        public AlertWindowResult alertWindowResult { get; private set; }
        /// <summary>
        /// The attribute is metadata only: the property starts at 0. The first ShowDialog overload
        /// turns 0 into 16, while the second uses whatever size it is given.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(13)]
        public int ContentSize { get; set; }
        public string content { get; set; }
        AlertWindowStyle _AlertWindowStyle { get; set; }
        public AlertWindow(Window CallOwner)
        {
            InitializeComponent();
            callOwner = CallOwner;
        }

        /// <summary>
        /// Runs inside base.ShowDialog, so the text and size are already stored; presetting NO
        /// means closing without a button yields NO.
        /// </summary>
        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Label_Content.FontSize = ContentSize;
            Label_Content.Content = content;

            alertWindowResult = AlertWindowResult.NO;

        }

        public bool? ShowDialog(string content, AlertWindowStyle alertWindowStyle = AlertWindowStyle.OK)
        {
            this.content = content;

            if (ContentSize.Equals(0))
            {
                ContentSize = 16;
            }
            this.Owner = callOwner;
            // Exact match on the scan-box-created text: the taller guide layout replaces the
            // message, so content is cleared and the main label shows nothing.
            if (this.content == "스캔함이 생성되었습니다.")
            {
                this.Height = 352;
                ScanBoxGuide.Visibility = Visibility.Visible;
                this.content = "";
                DeleteBoxGuide.Visibility = Visibility.Collapsed;
                Button_Cancel.Visibility = Visibility.Collapsed;
            }
            else if (this.content.Contains("접속에 실패"))   //less 모델 인증실패 경고창
            {
                // Text containing the connection-failure phrase is moved into FirstDelContent
                // inside the delete guide panel, then cleared from the main label.
                this.Height = 275;
                ScanBoxGuide.Visibility = Visibility.Collapsed;
                FirstDelContent.Content = this.content;
                DeleteBoxGuide.Visibility = Visibility.Visible;
                Button_Cancel.Visibility = Visibility.Visible;
                this.content = "";
            }
            else if (this.content.Contains("스캔함을 삭제하시겠습니까?"))
            {
                // The delete question always gets a Cancel button, whatever style is passed.
                this.Height = 275;
                ScanBoxGuide.Visibility = Visibility.Collapsed;
                DeleteBoxGuide.Visibility = Visibility.Collapsed;
                Button_Cancel.Visibility = Visibility.Visible;
            }
            else
            {
                // Other text shows Cancel only for YESNO, e.g. ShowDialog("msg",
                // AlertWindowStyle.YESNO) gives two buttons in a 275-high window.
                this.Height = 275;
                ScanBoxGuide.Visibility = Visibility.Collapsed;
                DeleteBoxGuide.Visibility = Visibility.Collapsed;
                Button_Cancel.Visibility = alertWindowStyle == AlertWindowStyle.YESNO ? Visibility.Visible : Visibility.Collapsed;
            }
            _AlertWindowStyle = alertWindowStyle;
            return base.ShowDialog();
        }
        /// <summary>
        /// Sets no height or panel visibility, so the layout is whatever the XAML or an earlier
        /// call on this instance left.
        /// </summary>
        public bool? ShowDialog(string content, int contentSize, AlertWindowStyle alertWindowStyle = AlertWindowStyle.OK)
        {
            this.content = content;
            ContentSize = contentSize;
            this.Owner = callOwner;
            _AlertWindowStyle = alertWindowStyle;
            return base.ShowDialog();
        }

        /// <summary>
        /// The close button counts as the affirmative answer, so it yields YES even in OK style.
        /// </summary>
        private void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            alertWindowResult = AlertWindowResult.YES;
            Close();
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            alertWindowResult = AlertWindowResult.NO;
            Close();
        }

        private void MetroWindow_Closed(object sender, EventArgs e)
        {
        }
    }
}
