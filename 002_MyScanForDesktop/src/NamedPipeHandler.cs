/*
 * Named pipe server that takes one message per client connection and hands commands to the main
 * window's worker. NamedPipeInit creates the server and starts an asynchronous wait.
 * WaitForConnectionCallBack handles each connection: it reads the whole message, answers it,
 * closes the stream and creates a fresh one to wait again. Accepted messages go into ReceiveQueue,
 * and Wake sets Controller, which the worker waits on. ClosePipe nulls the server, which ends the
 * accept loop at the next callback.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelveVia.Common;
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows;

namespace MyScanForDesktop
{
    static public class NamedPipeHandler
    {
        /// <summary>
        /// Manual-reset, so once Wake sets it, it stays set until the worker resets it; starts
        /// unset.
        /// </summary>
        static public ManualResetEvent Controller = new ManualResetEvent(false);
        /// <summary>
        /// Filled on the pipe callback thread and drained by the main window's worker.
        /// </summary>
        static public Queue<PipeMessage> ReceiveQueue = new Queue<PipeMessage>();

        static private NamedPipeServerStream _pipeServer;
        static private string _pipeName;
        /// <summary>
        /// Decides the second byte of the reply to an IPSCHKC status check.
        /// </summary>
        static public bool IsLoggedIn { get; set; } = false;

        public enum PipeMessageType
        {
            WindowsMessage,
            Spooling
        }

        public struct PipeMessage
        {
            public PipeMessageType pipeMessageType;
            public string pipeMessage;
        }

        /// <summary>
        /// Returns the result of Set, true when the event was signalled.
        /// </summary>
        public static bool Wake()
        {
            lock (Controller)
            {
                return Controller.Set();
            }
        }

        static void WaitForConnectionCallBack(IAsyncResult iar)
        {
            // ClosePipe nulls the field, so a callback after closing returns without creating a
            // new server and the accept loop ends.
            if (_pipeServer == null)
            {
                return;
            }

            _pipeServer = (NamedPipeServerStream)iar.AsyncState;

            //--BEGIN NamedPipe 보안성 개선
            PipeSecurity pipeSecurity = new PipeSecurity();
            // Access rules for the replacement server created below: read, write and new instances
            // for Users, full control for the creator owner and SYSTEM.
            PipeAccessRule pipeAccessRule = new PipeAccessRule("Users", PipeAccessRights.ReadWrite | PipeAccessRights.CreateNewInstance | PipeAccessRights.ReadPermissions, System.Security.AccessControl.AccessControlType.Allow);
            PipeAccessRule pipeAccessRule1 = new PipeAccessRule("CREATOR OWNER", PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow);
            PipeAccessRule pipeAccessRule2 = new PipeAccessRule("SYSTEM", PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow);
            pipeSecurity.AddAccessRule(pipeAccessRule);
            pipeSecurity.AddAccessRule(pipeAccessRule1);
            pipeSecurity.AddAccessRule(pipeAccessRule2);
            //--END
            try
            {
                _pipeServer.EndWaitForConnection(iar);

                // The message is read in 1024-byte chunks until IsMessageComplete; each chunk
                // array is passed to buffer.Add whole, not only the count bytes read.
                int bufferSize = 1024;
                byte[] dataBuffer = new byte[bufferSize];

                Util.ByteAppend<byte> buffer = new Util.ByteAppend<byte>();

                try
                {
                    dataBuffer = new byte[bufferSize];
                    int count = _pipeServer.Read(dataBuffer, 0, bufferSize);

                    buffer.Add(dataBuffer);

                    while (!_pipeServer.IsMessageComplete)
                    {
                        dataBuffer = new byte[bufferSize];
                        count = _pipeServer.Read(dataBuffer, 0, bufferSize);
                        buffer.Add(dataBuffer);
                    }
                }
                catch { }

                bool jsonParseResult = false;
                string pipeMessage = string.Empty;

                try
                {
                    string received = Encoding.UTF8.GetString(buffer.ToArray(), 0, buffer.ToArray().Length);
                    // Trimming NUL characters removes the unused zero tail of the chunks before
                    // the text is compared or parsed.
                    received = received.Trim('\0');
                    // IPSCHKC is a status check answered with 8 bytes: '1', then '1' if IsLoggedIn
                    // or '0' if not, then six zero bytes; a Spooling entry is also queued.
                    if (received.Equals("IPSCHKC"))
                    {
                        if (_pipeServer.IsConnected)
                        {
                            byte[] bufferToWrite;
                            if (IsLoggedIn)
                            {
                                bufferToWrite = new byte[] { (byte)'1', (byte)'1', 0, 0, 0, 0, 0, 0 };
                            }
                            else
                            {
                                bufferToWrite = new byte[] { (byte)'1', (byte)'0', 0, 0, 0, 0, 0, 0 };
                            }
                            _pipeServer.Write(bufferToWrite, 0, bufferToWrite.Length);
                        }

                        var pipeMessageOccured = new PipeMessage
                        {
                            pipeMessageType = PipeMessageType.Spooling,
                        };

                        ReceiveQueue.Enqueue(pipeMessageOccured);
                        Wake();
                    }
                    else
                    {
                        // Anything else must be JSON; only a WindowsMessage type is queued, and
                        // the client gets {"IsSucess":"True"} in that case and a False reply
                        // otherwise.
                        var pipeMessageOccured = JsonMessageParser(received, out jsonParseResult);
                        pipeMessage = ResultMessage(jsonParseResult, "");
                        if (jsonParseResult)
                        {
                            ReceiveQueue.Enqueue(pipeMessageOccured);
                            Wake();
                        }
                        if (_pipeServer.IsConnected)
                        {
                            byte[] bufferToWrite = Encoding.UTF8.GetBytes(pipeMessage);
                            _pipeServer.Write(bufferToWrite, 0, bufferToWrite.Length);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Invalid JSON, a missing field or an unknown MessageType name throws out of
                    // JsonMessageParser and is answered with IsSucess False and the exception
                    // text.
                    pipeMessage = ResultMessage(false, ex.Message.ToString());
                    if (_pipeServer.IsConnected)
                    {
                        byte[] bufferToWrite = Encoding.UTF8.GetBytes(pipeMessage);
                        _pipeServer.Write(bufferToWrite, 0, bufferToWrite.Length);
                    }
                }
                // Each connection carries one request and one reply; the stream is closed and a
                // new server with the same name and security waits for the next client.
                _pipeServer.Close();
                _pipeServer = null;
                _pipeServer = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous, 4028000, 4028000, pipeSecurity);
                GC.Collect();
                _pipeServer.BeginWaitForConnection(WaitForConnectionCallBack, _pipeServer);
            }
            catch
            {
                // Reached when ending the wait, reading or replying fails; if ClosePipe already
                // cleared the field nothing restarts, otherwise a new server is created as in the
                // normal path.
                if (_pipeServer == null)
                {
                    return;
                }

                _pipeServer.Close();
                _pipeServer = null;
                _pipeServer = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous, 4028000, 4028000, pipeSecurity);
                GC.Collect();
                _pipeServer.BeginWaitForConnection(WaitForConnectionCallBack, _pipeServer);
            }
        }

        /// <summary>
        /// pipeMessageType is never set, so the result keeps the default WindowsMessage; e.g.
        /// {"MessageType":"WindowsMessage","PipeMessage":"Activate"} yields text Activate with
        /// jsonParseResult true.
        /// </summary>
        static PipeMessage JsonMessageParser(string pipeMessage, out bool jsonParseResult)
        {
            // Json 파서.

            PipeMessage pipeMessageModel = new PipeMessage();

            // 메시지 타입 확인.
            JToken jToken = JToken.Parse(pipeMessage); // Json 타입이 맞는지 확인.

            // 메시지 내 메시지 타입 확인.
            PipeMessageType pipeMessageType = (PipeMessageType)Enum.Parse(typeof(PipeMessageType), jToken["MessageType"].ToString());

            // 메시지 타입 별 처리.
            switch (pipeMessageType)
            {
                case PipeMessageType.WindowsMessage:

                    pipeMessageModel.pipeMessage = jToken["PipeMessage"].ToString(); // winodws message 내용.
                    jsonParseResult = true;
                    break;

                // A valid type without handling here, such as Spooling, is rejected and not
                // queued.
                default: // 룰에 없는 메시지.
                    jsonParseResult = false;
                    break;
            }

            return pipeMessageModel;
        }

        /// <summary>
        /// Closes the current server and clears the field so the pending wait callback does not
        /// start another one.
        /// </summary>
        public static void ClosePipe()
        {
            if (_pipeServer != null)
            {
                _pipeServer.Close();
                _pipeServer.Dispose();
                _pipeServer = null;
            }
        }

        /// <summary>
        /// Creates the first server, allowing up to 10 instances, and starts waiting; any failure
        /// is returned as false instead of thrown.
        /// </summary>
        static public bool NamedPipeInit(string pipeName)
        {
            try
            {
                PipeSecurity pipeSecurity = new PipeSecurity();
                PipeAccessRule pipeAccessRule = new PipeAccessRule("Users", PipeAccessRights.ReadWrite | PipeAccessRights.CreateNewInstance | PipeAccessRights.ReadPermissions, System.Security.AccessControl.AccessControlType.Allow);
                PipeAccessRule pipeAccessRule1 = new PipeAccessRule("CREATOR OWNER", PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow);
                PipeAccessRule pipeAccessRule2 = new PipeAccessRule("SYSTEM", PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow);
                pipeSecurity.AddAccessRule(pipeAccessRule);
                pipeSecurity.AddAccessRule(pipeAccessRule1);
                pipeSecurity.AddAccessRule(pipeAccessRule2);

                _pipeName = pipeName;
                _pipeServer = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, 10, PipeTransmissionMode.Message, PipeOptions.Asynchronous, 4028000, 4028000, pipeSecurity);
                _pipeServer.BeginWaitForConnection(WaitForConnectionCallBack, _pipeServer);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the JSON reply; IsSucess holds the strings "True" or "False", not JSON booleans,
        /// and ErrorMessage appears only on failure.
        /// </summary>
        static string ResultMessage(bool IsSucess, string ErrorMessage = "")
        {
            string result = string.Empty;
            if (IsSucess)
            {
                JObject obj = JObject.FromObject(new
                {
                    IsSucess = "True",
                });
                result = obj.ToString();
            }
            else
            {
                JObject obj = JObject.FromObject(new
                {
                    IsSucess = "False",
                    ErrorMessage = ErrorMessage
                });
                result = obj.ToString();
            }

            return result;
        }
    }
}
