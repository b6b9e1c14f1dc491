/*
 * Main window that loads local data at startup, hosts the hamburger menu views and takes commands
 * from other processes. On load it checks the database, picks the scan box view from the stored
 * list and loads approved models. It then starts a background worker and the session-specific
 * named pipe server. The pipe callback queues messages and wakes the worker through
 * NamedPipeHandler's shared queue and event, and the worker shows the window or exits the process.
 * Closing hides the window to the tray icon while isWork is true; the tray Close item clears
 * isWork so the window really closes.
 */
using H.NotifyIcon;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using MyScanForDesktop.HamburgerViews;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelveVia.Common;
using SelveVia.TCP;
using SnmpSharpNet;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.Pipes;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MyScanForDesktop
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Drains NamedPipeHandler.ReceiveQueue off the UI thread; started once in
        /// MetroWindow_Loaded.
        /// </summary>
        BackgroundWorker NamedPipeMessageWorker = new BackgroundWorker();
        /// <summary>
        /// Keeps the worker loop running and, through MetroWindow_Closing, turns closing into
        /// hiding; only the tray Close item sets it back to false.
        /// </summary>
        bool isWork = false;

        public MainWindow()
        {
            InitializeComponent();
        }

        private void NamedPipeMessageWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            while (isWork)
            {
                // Reset comes before draining, so a Wake arriving while the queue is emptied
                // leaves the event set and the WaitOne below returns at once instead of missing
                // that message.
                NamedPipeHandler.Controller.Reset();

                while (NamedPipeHandler.ReceiveQueue.Count != 0)
                {
                    lock (NamedPipeHandler.ReceiveQueue)
                    {
                        try
                        {
                            var pipeMessageModel = NamedPipeHandler.ReceiveQueue.Dequeue();

                            switch (pipeMessageModel.pipeMessageType)
                            {
                                case NamedPipeHandler.PipeMessageType.WindowsMessage:
                                    // Messages parsed from JSON keep pipeMessageType at its
                                    // default, WindowsMessage, so they land here; Spooling entries
                                    // from the status check match no case and are dequeued without
                                    // action.
                                    switch (pipeMessageModel.pipeMessage)
                                    {
                                        case "Activate":
                                            //창띄우기
                                            this.Dispatcher.Invoke((() =>
                                            {
                                                this.Show();
                                                this.Activate();
                                            }));
                                            break;

                                        // Kill ends the whole process at once with exit code 0.
                                        case "Kill":
                                            //Application 죽이기
                                            NLog.handler.nlogger.Debug("타 세션에서 종료 메세지 들어옴");
                                            System.Environment.Exit(0);
                                            break;
                                    }
                                    break;
                            }                            
                            GC.Collect();
                        }
                        catch (Exception ex)
                        {
                            NLog.handler.nlogger.Debug("파이프 메세지 처리 실패: " + ex.Message);
                        }
                    }
                }

                // Blocks with no timeout until the pipe callback or the tray Close item calls
                // Wake; after Close the loop sees isWork false and the worker ends.
                NamedPipeHandler.Controller.WaitOne(-1);
            }

        }
    
        private void HamburgerMenuControl_OnItemInvoked(object sender, HamburgerMenuItemInvokedEventArgs e)
        {
            // Shows the invoked menu item itself as the menu content.
            HamburgerMenuControl.Content = e.InvokedItem;
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ObservableCollection<ScanBoxModel> resultList = new ObservableCollection<ScanBoxModel>();
            func func = new func();

            #region DB 파일 생성과 커넥션 객체 리턴
            // DB 파일이 없을 시 생성
            // DB 커넥션  얻기.
            if (func.CheckExistingTable() == false)
            {
                // Shows the D0001 alert, logs it and ends the process, so nothing below runs
                // without the table.
                ShowAlertMessage.ShowMessage(this, $"MyScan For Desktop 실행에 실패하였습니다[D0001]." +
                    $"{Environment.NewLine}이후에도 발생시 콜센터(1500-0000)에 문의 바랍니다.");
                NLog.handler.nlogger.Debug("[D0001] DB 파일 생성 실패. 프로그램 종료.");
                Environment.Exit(0);
            }
            #endregion

            #region 기존 스캔함 목록 로드.
            // False means no list was read, so the empty-state view is stored in the scan box
            // item's Tag; otherwise the list view is built from resultList.
            if (func.GetScanBoxList(out resultList) == false)
            {
                ScanBox.Tag = new NoScanBoxView();
            }
            else
            {
                ScanBox.Tag = new ScanBoxListView(resultList);
            }
            #endregion

            #region 모델 목록 로드
            if (LimitMFP.LoadApprovedModel() == false)
            {
                // Startup also stops, with code D0005, when the approved model list cannot be
                // loaded.
                ShowAlertMessage.ShowMessage(this, $"MyScan For Desktop 실행에 실패하였습니다[D0005]." +
                    $"{Environment.NewLine}이후에도 발생시 콜센터(1500-0000)에 문의 바랍니다.");
                NLog.handler.nlogger.Debug("[D0005] DB 파일 생성 실패. 프로그램 종료.");
                Environment.Exit(0);
            }
            #endregion

            #region NamePipe 메세지 대기 스레드 시작
            // isWork must be true before RunWorkerAsync or the loop ends at once; the worker
            // starts before the pipe server so queued messages have a consumer, and IsLoggedIn is
            // set before a status check can read it.
            isWork = true;
            NamedPipeMessageWorker.DoWork += NamedPipeMessageWorker_DoWork;
            NamedPipeMessageWorker.RunWorkerAsync();
            NamedPipeHandler.IsLoggedIn = true;
            // The session id makes each Windows session's pipe name distinct, e.g.
            // MyScanForDesktopPipe1 for session 1.
            NamedPipeHandler.NamedPipeInit($"MyScanForDesktopPipe{System.Diagnostics.Process.GetCurrentProcess().SessionId}"); // 지정자로 네임드파이프를 시작한다.
            #endregion
        }

        private void MetroWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                try
                {
                    // DragMove throws when the left button is no longer pressed, so that exception
                    // is swallowed.
                    this.DragMove();
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Lets child views replace the view stored in the scan box item's Tag.
        /// </summary>
        public void ChangeView(UserControl newView)
        {
            //ScanBox View를 Change View 대상 View로 변경
            ScanBox.Tag = newView;
        }

        private void MyNotifyIcon_TrayMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            this.Show();
            this.Activate();
        }

        private void MenuItem_Activate_Click(object sender, RoutedEventArgs e)
        {
            this.Show();
            this.Activate();
        }

        private void MenuItem_Close_Click(object sender, RoutedEventArgs e)
        {
            // Order matters: clearing isWork and waking the worker lets its loop end, closing the
            // pipe stops the accept loop, and Close then succeeds because Closing no longer
            // cancels.
            isWork = false;
            NamedPipeHandler.Wake();
            NamedPipeHandler.ClosePipe();
            this.Close();
        }

        private void MetroWindow_Closing(object sender, CancelEventArgs e)
        {
            // Every close request hides the window and shows the tray icon; the close is cancelled
            // only while isWork is true.
            this.Visibility = Visibility.Hidden;
            MyNotifyIcon.Visibility = Visibility.Visible;

            e.Cancel = isWork;
        }
    }
}
