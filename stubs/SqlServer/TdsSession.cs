// Stand-in for SQL Server, used for running and testing this project here, where no SQL Server can be had.
// One client connection: reads TDS messages ([MS-TDS] 2.2) and answers PRELOGIN, LOGIN7, SQL batches,
// sp_executesql RPCs and attentions, running the statements on the database's SQLite file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// Serves one connection on its own thread: messages are read whole and answered in the order
    /// they arrive, and each reply goes out as one tabular result split into packets; the SQLite
    /// connection opened at login is shared by all later batches and RPCs and is closed with the
    /// socket.
    /// </summary>
    class TdsSession
    {
        const int PacketSize = 4096;
        const byte PreLogin = 0x12, Login7 = 0x10, SqlBatch = 0x01, Rpc = 0x03, Attention = 0x06, TabularResult = 0x04;

        static readonly Regex ChangesRows = new Regex(@"^\s*(INSERT|UPDATE|DELETE|REPLACE)\b", RegexOptions.IgnoreCase);
        static readonly Regex DateTimeText = new Regex(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}$");

        readonly TcpClient client;
        readonly NetworkStream stream;
        readonly string dataFolder;
        SqliteConnection database;

        public TdsSession(TcpClient client, string dataFolder)
        {
            this.client = client;
            this.stream = client.GetStream();
            this.dataFolder = dataFolder;
        }

        public void Run()
        {
            try
            {
                byte type;
                byte[] message;
                while (ReadMessage(out type, out message))
                {
                    if (type == PreLogin)
                        Send(PreLoginResponse());
                    else if (type == Login7)
                        Send(Login(message));
                    else if (type == SqlBatch)
                    {
                        int headersLength = BitConverter.ToInt32(message, 0);
                        Send(Execute(Encoding.Unicode.GetString(message, headersLength, message.Length - headersLength), new List<KeyValuePair<string, object>>()));
                    }
                    else if (type == Rpc)
                        Send(ExecuteRpc(message));
                    else if (type == Attention)
                    {
                        // SQL Server cancels the running request on an attention; here a batch
                        // always runs to its end before the next message is read, so this only
                        // acknowledges the attention.
                        var response = new TdsResponse();
                        response.Done(TdsResponse.DoneAttention, 0, 0);
                        Send(response.ToArray());
                    }
                }
            }
            catch (IOException)
            {
                // the client went away
            }
            finally
            {
                if (database != null)
                    database.Dispose();
                client.Close();
            }
        }

        // A whole message: the data of its packets up to the one with the end-of-message status bit.
        bool ReadMessage(out byte type, out byte[] message)
        {
            var data = new MemoryStream();
            var header = new byte[8];
            type = 0;
            message = null;
            do
            {
                if (!ReadFully(header))
                    return false;
                type = header[0];
                var body = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadFully(body))
                    return false;
                data.Write(body, 0, body.Length);
            } while ((header[1] & 0x01) == 0);
            message = data.ToArray();
            return true;
        }

        bool ReadFully(byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
                if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0)
                    return false;
            return true;
        }

        // Sends a tabular result, split into packets of at most PacketSize bytes.
        void Send(byte[] payload)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                int length = Math.Min(PacketSize - 8, payload.Length - offset);
                bool last = offset + length == payload.Length;
                var packet = new byte[length + 8];
                packet[0] = TabularResult;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                packet[6] = packetId++;
                Buffer.BlockCopy(payload, offset, packet, 8, length);
                stream.Write(packet, 0, packet.Length);
                offset += length;
            } while (offset < payload.Length);
        }

        // VERSION and ENCRYPTION = NOT_SUP: the client goes on without TLS.
        static byte[] PreLoginResponse()
        {
            return new byte[]
            {
                0x00, 0, 11, 0, 6,      // VERSION at offset 11, 6 bytes
                0x01, 0, 17, 0, 1,      // ENCRYPTION at offset 17, 1 byte
                0xFF,
                11, 0, 0x0C, 0x38, 0, 0,
                0x02,                   // ENCRYPT_NOT_SUP
            };
        }

        // Any login is accepted; the database named in LOGIN7 is opened (its SQLite file created if missing).
        byte[] Login(byte[] message)
        {
            int offset = BitConverter.ToUInt16(message, 68), length = BitConverter.ToUInt16(message, 70);
            string name = Encoding.Unicode.GetString(message, offset, length * 2);
            if (name.Length == 0)
                name = "master";
            database = new SqliteConnection("Data Source=" + Path.Combine(dataFolder, name + ".db"));
            database.Open();

            var response = new TdsResponse();
            response.EnvChange(1, name, "master");
            response.CollationChange();
            response.EnvChange(4, PacketSize.ToString(), PacketSize.ToString());
            response.LoginAck();
            response.Done(0, 0, 0);
            return response.ToArray();
        }

        // sp_executesql: the statement, the parameter declarations (not needed), then the parameters.
        byte[] ExecuteRpc(byte[] message)
        {
            var reader = new BinaryReader(new MemoryStream(message));
            reader.ReadBytes(reader.ReadInt32() - 4); // ALL_HEADERS
            ushort nameLength = reader.ReadUInt16();
            string procedure = nameLength == 0xFFFF ? "#" + reader.ReadUInt16() : Encoding.Unicode.GetString(reader.ReadBytes(nameLength * 2));
            reader.ReadUInt16(); // option flags
            var values = new List<KeyValuePair<string, object>>();
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                string name = Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadByte() * 2));
                reader.ReadByte(); // status flags
                values.Add(new KeyValuePair<string, object>(name, TdsValue.Read(reader)));
            }
            // SQL Server would run any other procedure, but here it gets only an error; procedure
            // id 10 is how clients name sp_executesql without sending its name.
            if ((procedure != "#10" && !procedure.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase)) || values.Count == 0)
            {
                var response = new TdsResponse();
                response.Error("Only sp_executesql is supported by the SQL Server stand-in, not " + procedure + ".");
                response.Done(TdsResponse.DoneError, 0, 0);
                return response.ToArray();
            }
            return Execute((string)values[0].Value, values.GetRange(Math.Min(2, values.Count), values.Count - Math.Min(2, values.Count)));
        }

        // Runs each statement of the batch; each gets its own DONE. The first failing one ends the batch with an ERROR.
        byte[] Execute(string batch, List<KeyValuePair<string, object>> parameters)
        {
            var response = new TdsResponse();
            try
            {
                List<string> statements = TSql.Translate(batch);
                for (int i = 0; i < statements.Count; i++)
                {
                    ushort more = i < statements.Count - 1 ? TdsResponse.DoneMore : (ushort)0;
                    using (var command = new SqliteCommand(statements[i], database))
                    {
                        foreach (var parameter in parameters)
                            command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
                        using (SqliteDataReader reader = command.ExecuteReader())
                        {
                            if (reader.FieldCount > 0)
                            {
                                int rows = ResultSet(reader, response);
                                response.Done((ushort)(TdsResponse.DoneCount | more), TdsResponse.SelectCommand, rows);
                            }
                            else if (ChangesRows.IsMatch(statements[i]))
                                response.Done((ushort)(TdsResponse.DoneCount | more), 0, reader.RecordsAffected);
                            else
                                response.Done(more, 0, 0);
                        }
                    }
                }
                if (statements.Count == 0)
                    response.Done(0, 0, 0);
            }
            catch (Exception e)
            {
                // Errors carry SQLite's own message rather than SQL Server's, with line breaks
                // turned into ": " so the message stays on one line.
                response.Error(e.Message.Replace("\r", "").Replace("\n", ": "));
                response.Done(TdsResponse.DoneError, 0, 0);
            }
            return response.ToArray();
        }

        // Reads all rows first: a column's type comes from its declared SQLite type or else from its values.
        static int ResultSet(SqliteDataReader reader, TdsResponse response)
        {
            int count = reader.FieldCount;
            var rows = new List<object[]>();
            while (reader.Read())
            {
                var row = new object[count];
                for (int i = 0; i < count; i++)
                    row[i] = reader.GetValue(i);
                rows.Add(row);
            }
            var names = new string[count];
            var types = new ColumnType[count];
            for (int i = 0; i < count; i++)
            {
                names[i] = reader.GetName(i);
                // Types come from SQLite's declared type names or from the values, so a column can
                // be reported with a type other than SQL Server would give: a decimal column
                // arrives as float, and a bigint expression whose values all fit in 32 bits is
                // sent as int.
                types[i] = DeclaredType(reader.GetDataTypeName(i)) ?? ValueType(rows, i);
            }
            response.ResultSet(names, types, rows);
            return rows.Count;
        }

        static ColumnType? DeclaredType(string declared)
        {
            string type = (declared ?? "").ToLowerInvariant();
            if (type.StartsWith("bigint"))
                return ColumnType.BigInt;
            if (type.Contains("int"))
                return ColumnType.Int;
            if (type.Contains("date"))
                return ColumnType.DateTime;
            if (type.Contains("float") || type.Contains("real") || type.Contains("double") || type.Contains("decimal")
                || type.Contains("numeric") || type.Contains("money"))
                return ColumnType.Float;
            if (type.Contains("char") || type.Contains("text"))
                return ColumnType.NVarChar;
            return null;
        }

        // For expressions: the type of the first non-null value. Text exactly in the stored date form
        // (as datetime('now', 'localtime') gives for GETDATE()) is a datetime.
        static ColumnType ValueType(List<object[]> rows, int column)
        {
            foreach (object[] row in rows)
            {
                object value = row[column];
                if (value is int)
                    return ColumnType.Int;
                if (value is long)
                    return rows.TrueForAll(r => !(r[column] is long) || (long)r[column] == (int)(long)r[column]) ? ColumnType.Int : ColumnType.BigInt;
                if (value is double || value is float || value is decimal)
                    return ColumnType.Float;
                if (value is DateTime || (value is string && DateTimeText.IsMatch((string)value)))
                    return ColumnType.DateTime;
                if (!(value is DBNull))
                    return ColumnType.NVarChar;
            }
            return ColumnType.NVarChar;
        }
    }
}
