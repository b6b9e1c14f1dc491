// Stand-in for an MS-SQL server: the TDS 7.4 messages and tokens that System.Data.SqlClient sends and reads.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Text;

namespace MsSqlServer
{
    public class Tds
    {
        public const byte SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04, Login7 = 0x10, PreLogin = 0x12;
        public const byte Done = 0xFD, DoneProc = 0xFE;
        /// <summary>
        /// Replies are cut into 4096-byte packets whatever packet size the client asked for in its
        /// login.
        /// </summary>
        const int PacketSize = 4096;
        const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, SelectCommand = 0xC1, OtherCommand = 0xC3;
        const ushort ExecuteSqlId = 10;
        // Korean_Wansung_CI_AS: LCID 0x0412, case/kana/width insensitive, sort id 0
        static readonly byte[] Collation = { 0x12, 0x04, 0xD0, 0x00, 0x00 };

        readonly Stream _stream;
        readonly MemoryStream _reply = new MemoryStream();
        readonly BinaryWriter _writer;

        public Tds(Stream stream)
        {
            _stream = stream;
            _writer = new BinaryWriter(_reply, Encoding.Unicode);
        }

        // One whole message from its packets, or null when the client has closed the connection.
        public byte[] Receive(out byte type)
        {
            type = 0;
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            do
            {
                if (!Fill(header))
                {
                    return null;
                }
                type = header[0];
                byte[] data = new byte[(header[2] << 8 | header[3]) - 8];
                if (!Fill(data))
                {
                    return null;
                }
                message.Write(data, 0, data.Length);
            }
            while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        bool Fill(byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
            {
                if ((n = _stream.Read(buffer, read, buffer.Length - read)) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        // Sends what was written as one reply message, cut into packets.
        public void Send()
        {
            byte[] data = _reply.ToArray();
            byte id = 1;
            int offset = 0;
            do
            {
                int length = Math.Min(PacketSize - 8, data.Length - offset);
                bool last = offset + length == data.Length;
                _stream.Write(new byte[] { Reply, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, id++, 0 }, 0, 8);
                _stream.Write(data, offset, length);
                offset += length;
            }
            while (offset < data.Length);
            _reply.SetLength(0);
        }

        // VERSION 15.0.2000 and ENCRYPTION "not supported", so the client goes on without TLS.
        public void SendPreLogin()
        {
            _writer.Write(new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 0x02 });
            Send();
        }

        public static string Login7Database(byte[] login)
        {
            int offset = BitConverter.ToUInt16(login, 68);
            int length = BitConverter.ToUInt16(login, 70);
            return length == 0 ? "master" : Encoding.Unicode.GetString(login, offset, length * 2);
        }

        public void SendLoginAck(string database)
        {
            const string name = "MS-SQL stand-in";
            _writer.Write((byte)0xAD);
            _writer.Write((ushort)(10 + name.Length * 2));
            _writer.Write(new byte[] { 0x01, 0x74, 0x00, 0x00, 0x04 });
            WriteBVarChar(name);
            _writer.Write(new byte[] { 15, 0, 0x07, 0xD0 });

            _writer.Write((byte)0xE3);
            _writer.Write((ushort)(3 + database.Length * 2));
            _writer.Write((byte)1);
            WriteBVarChar(database);
            _writer.Write((byte)0);

            _writer.Write(new byte[] { 0xE3, 8, 0, 7, 5 });
            _writer.Write(Collation);
            _writer.Write((byte)0);

            WriteDone(Done, -1);
            Send();
        }

        public static string ReadBatch(byte[] message)
        {
            int start = BitConverter.ToInt32(message, 0);
            return Encoding.Unicode.GetString(message, start, message.Length - start);
        }

        // sp_executesql: the statement, its parameter declarations (not needed by SQLite), then the named values.
        public static string ReadExecuteSql(byte[] message, Dictionary<string, object> parameters)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
            reader.BaseStream.Position = reader.ReadInt32();
            // Only sp_executesql, sent by procedure ID, is accepted. Any other RPC call becomes an
            // error reply, where SQL Server would run it.
            if (reader.ReadUInt16() != 0xFFFF || reader.ReadUInt16() != ExecuteSqlId)
            {
                throw new NotSupportedException("Only sp_executesql is supported");
            }
            reader.ReadUInt16();
            string sql = null;
            for (int index = 0; reader.BaseStream.Position < message.Length; index++)
            {
                string name = new string(reader.ReadChars(reader.ReadByte()));
                // The parameter status byte is skipped, and no return values are ever written, so
                // output parameters never come back as they would from SQL Server.
                reader.ReadByte();
                object value = ReadValue(reader);
                if (index == 0)
                {
                    sql = (string)value;
                }
                else if (index > 1)
                {
                    parameters[name] = value;
                }
            }
            return sql;
        }

        static object ReadValue(BinaryReader reader)
        {
            byte type = reader.ReadByte();
            switch (type)
            {
                case 0x26: // INTN
                    reader.ReadByte();
                    switch (reader.ReadByte())
                    {
                        case 0: return DBNull.Value;
                        case 1: return (long)reader.ReadByte();
                        case 2: return (long)reader.ReadInt16();
                        case 4: return (long)reader.ReadInt32();
                        default: return reader.ReadInt64();
                    }
                case 0xE7: // NVARCHAR, or NVARCHAR(MAX) sent in chunks
                    bool chunked = reader.ReadUInt16() == 0xFFFF;
                    reader.ReadBytes(Collation.Length);
                    if (!chunked)
                    {
                        ushort length = reader.ReadUInt16();
                        return length == 0xFFFF ? DBNull.Value : (object)Encoding.Unicode.GetString(reader.ReadBytes(length));
                    }
                    if (reader.ReadUInt64() == ulong.MaxValue)
                    {
                        return DBNull.Value;
                    }
                    MemoryStream text = new MemoryStream();
                    for (int chunk; (chunk = reader.ReadInt32()) > 0; )
                    {
                        text.Write(reader.ReadBytes(chunk), 0, chunk);
                    }
                    return Encoding.Unicode.GetString(text.ToArray());
                // Parameters of any other TDS type, such as bit, float, date or binary, raise
                // NotSupportedException, which Execute turns into an error reply.
                default:
                    throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported");
            }
        }

        // COLMETADATA and the rows: whole numbers as BIGINT, everything else as NVARCHAR(MAX), NULL as NULL.
        public void WriteResult(SQLiteDataReader reader)
        {
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] row = new object[reader.FieldCount];
                reader.GetValues(row);
                rows.Add(row);
            }
            // Column types come from the returned values, not from a schema. A column is BIGINT
            // only when at least one row holds an integer and every other row holds an integer or
            // NULL, so an empty result or an all-NULL column is reported as NVARCHAR(MAX).
            bool[] whole = new bool[reader.FieldCount];
            for (int i = 0; i < whole.Length; i++)
            {
                whole[i] = rows.Exists(row => row[i] is long) && rows.TrueForAll(row => row[i] is long || row[i] is DBNull);
            }

            _writer.Write((byte)0x81);
            _writer.Write((ushort)whole.Length);
            for (int i = 0; i < whole.Length; i++)
            {
                _writer.Write(0);
                _writer.Write((ushort)0x0001);
                if (whole[i])
                {
                    _writer.Write(new byte[] { 0x26, 8 });
                }
                else
                {
                    _writer.Write(new byte[] { 0xE7, 0xFF, 0xFF });
                    _writer.Write(Collation);
                }
                WriteBVarChar(reader.GetName(i));
            }

            foreach (object[] row in rows)
            {
                _writer.Write((byte)0xD1);
                for (int i = 0; i < row.Length; i++)
                {
                    if (whole[i])
                    {
                        _writer.Write((byte)(row[i] is long ? 8 : 0));
                        if (row[i] is long number)
                        {
                            _writer.Write(number);
                        }
                    }
                    else if (row[i] is DBNull)
                    {
                        _writer.Write(ulong.MaxValue);
                    }
                    else
                    {
                        // Reals and other values are sent as invariant-culture text and blobs as
                        // Base64 text, where SQL Server would send float or varbinary columns.
                        byte[] text = Encoding.Unicode.GetBytes(row[i] is byte[] bytes ? Convert.ToBase64String(bytes) : Convert.ToString(row[i], System.Globalization.CultureInfo.InvariantCulture));
                        _writer.Write((ulong)text.Length);
                        if (text.Length > 0)
                        {
                            _writer.Write(text.Length);
                            _writer.Write(text);
                        }
                        _writer.Write(0);
                    }
                }
            }
            WriteDone(Done, DoneMore | DoneCount, SelectCommand, rows.Count);
        }

        // The end of the request, with the count of rows changed where SQLite gives one
        public void WriteDone(byte token, int rowCount)
        {
            // A negative rowCount sends the done token without its count flag and with a count of
            // 0.
            WriteDone(token, rowCount < 0 ? 0 : DoneCount, OtherCommand, Math.Max(rowCount, 0));
        }

        void WriteDone(byte token, int status, ushort command, int rowCount)
        {
            _writer.Write(token);
            _writer.Write((ushort)status);
            _writer.Write(command);
            _writer.Write((ulong)rowCount);
        }

        // ERROR (number 50000, severity 16), then the end of the request marked as failed.
        public void WriteError(string message, byte token)
        {
            _writer.Write((byte)0xAA);
            _writer.Write((ushort)(14 + message.Length * 2));
            _writer.Write(50000);
            _writer.Write(new byte[] { 1, 16 });
            _writer.Write((ushort)message.Length);
            _writer.Write(message.ToCharArray());
            WriteBVarChar("");
            WriteBVarChar("");
            _writer.Write(1);
            WriteDone(token, DoneError, OtherCommand, 0);
        }

        void WriteBVarChar(string text)
        {
            _writer.Write((byte)text.Length);
            _writer.Write(text.ToCharArray());
        }
    }
}
