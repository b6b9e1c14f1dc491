/*
 * Lets only one copy of the app run in front of the user, and turns UI-thread crashes into a log
 * file plus a restart. At startup the process list is searched for entries named
 * MyScanForDesktop.exe. If another copy is found, a JSON "Activate" message is sent over a named
 * pipe tied to the current session, and this copy shuts down. Otherwise a dispatcher exception
 * handler is hooked before normal startup. That handler writes a timestamped report under
 * ExceptionLogs, starts a companion executable and ends the process with exit code 1.
 */
using Newtonsoft.Json.Linq;
using SelveVia.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;

namespace MyScanForDesktop
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            Util.Privilege_Up();
            S_Process process = new S_Process();
            List<String[]> ProcessList = new List<String[]>();
            process.GetProcessEnum(out ProcessList);
            // The name match is exact and case-sensitive. The count must exceed one because the
            // list also holds this process: one running copy plus this one gives 2.
            List<String[]> CurrentProcess = ProcessList.Where(pr => pr[0].Equals("MyScanForDesktop.exe")).ToList();
            if (CurrentProcess.Count() > 1)
            {
                // The session id in the pipe name means only a listener in the same session is
                // reached. For example, session 1 connects to MyScanForDesktopPipe1.
                using (NamedPipeClientStream npcs = new NamedPipeClientStream(".", string.Format("MyScanForDesktopPipe{0}", Process.GetCurrentProcess().SessionId), PipeDirection.InOut))
                {
                    try
                    {
                        // Waits up to 1000 ms for the server. A timeout or any other failure is
                        // swallowed, and this copy still shuts down below.
                        npcs.Connect(1000);
                        JObject jobj = JObject.FromObject(new { MessageType = "WindowsMessage", PipeMessage = "Activate" });
                        String strJson = jobj.ToString();
                        byte[] buffer = Encoding.UTF8.GetBytes(strJson);
                        // Sends the UTF-8 JSON bytes in one write with no length prefix, so the
                        // receiver must treat one read as the whole message.
                        npcs.Write(buffer, 0, buffer.Length);
                    }
                    catch (TimeoutException te)
                    {

                    }
                    catch (Exception ex)
                    {
                        
                    }
                }

                this.Shutdown();
            }
            else
            {
                // Hooked before base.OnStartup, so exceptions raised on the dispatcher while the
                // startup window is created are also caught.
                this.Dispatcher.UnhandledException += OnDispatcherUnhandledException;

                NLog.handler.nlogger.Debug("프로그램을 시작합니다.");
                base.OnStartup(e);
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            NLog.handler.nlogger.Debug("프로그램을 종료합니다.");
            base.OnExit(e);
            GC.Collect();
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            DateTime Today = DateTime.Now;
            Exception ex = e.Exception;

            AssureDirectory(Util.BaseDirectory() + "ExceptionLogs");
            // The name joins zero-padded year, month, day, hour, minute, second and millisecond
            // with the full exception type name. An IOException ends as
            // _System.IO.IOException.txt.
            var filePath = string.Format(Util.BaseDirectory() + @"ExceptionLogs\{0:D4}_{1:D2}_{2:D2}_{3:D2}_{4:D2}_{5:D2}_{6:D3}_{7}.txt", Today.Year, Today.Month, Today.Day, Today.Hour, Today.Minute, Today.Second, Today.Millisecond, ex.GetType().ToString());
            ExceptionMessageWriteToFile(ex, filePath);

            // The executable is started before the exit below, so it runs after this process is
            // gone.
            Process.Start(Util.BaseDirectory() + @"BelteRo.exe");

            Environment.Exit(1);

            e.Handled = false;
        }

        private void ExceptionMessageWriteToFile(Exception ex, string filePath)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Module : {0}{1}", ex.Source, Environment.NewLine);
            sb.AppendFormat("오류 내용 : {0}({1}){2}", ex.GetType().ToString(), ex.Message, Environment.NewLine);
            sb.AppendFormat("{0}{1}", ex.StackTrace.ToString(), Environment.NewLine);

            // Writes the report, replacing any file of the same name.
            File.WriteAllText(filePath, sb.ToString());
        }



        /// <summary>
        /// CreateDirectory also creates any missing parent folders.
        /// </summary>
        private void AssureDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
    }
}
