// Stand-in for an MS-SQL server: listens on 127.0.0.1 and hands each statement to one in-memory SQLite database.
// Any user and password are accepted. Usage: MsSqlServer [port] (default 1433).
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace MsSqlServer
{
    public static class Program
    {
        static readonly SQLiteConnection Database = new SQLiteConnection("Data Source=:memory:");

        public static async Task Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
            Database.Open();
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("MS-SQL stand-in listening on 127.0.0.1:" + port);
            while (true)
            {
                TcpClient client = await listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Serve(client));
            }
        }

        static void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    Tds tds = new Tds(stream);
                    byte type;
                    byte[] message;
                    while ((message = tds.Receive(out type)) != null)
                    {
                        switch (type)
                        {
                            case Tds.PreLogin:
                                tds.SendPreLogin();
                                break;
                            case Tds.Login7:
                                // The database named at login is only echoed back. Unlike SQL
                                // Server, every connection shares the one SQLite database.
                                tds.SendLoginAck(Tds.Login7Database(message));
                                break;
                            case Tds.SqlBatch:
                            case Tds.Rpc:
                                Execute(tds, type, message);
                                break;
                            default:
                                // Any other message type, such as an attention to cancel a running
                                // request, ends the connection here.
                                throw new NotSupportedException("TDS message type " + type);
                        }
                    }
                }
                catch (Exception e) when (e is System.IO.IOException || e is NotSupportedException)
                {
                    Console.Error.WriteLine(e.Message);
                }
            }
        }

        static void Execute(Tds tds, byte type, byte[] message)
        {
            byte done = type == Tds.Rpc ? Tds.DoneProc : Tds.Done;
            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                string sql = type == Tds.Rpc ? Tds.ReadExecuteSql(message, parameters) : Tds.ReadBatch(message);
                // Statements run one at a time under this lock and in SQLite's SQL dialect. T-SQL
                // that SQLite lacks therefore comes back as an error message.
                lock (Database)
                {
                    using (SQLiteCommand command = new SQLiteCommand(sql, Database))
                    {
                        foreach (var parameter in parameters)
                        {
                            command.Parameters.AddWithValue(parameter.Key, parameter.Value);
                        }
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            do
                            {
                                if (reader.FieldCount > 0)
                                {
                                    tds.WriteResult(reader);
                                }
                            }
                            while (reader.NextResult());
                            tds.WriteDone(done, reader.RecordsAffected);
                        }
                    }
                }
            }
            catch (Exception e) when (e is SQLiteException || e is NotSupportedException)
            {
                tds.WriteError(e.Message, done);
            }
            tds.Send();
        }
    }
}
