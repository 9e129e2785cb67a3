// Stand-in for SQL Server, used for running and testing this project here, where no SQL Server can be had.
// Builds the tokens of a TDS tabular result ([MS-TDS] 2.2.7): ENVCHANGE, LOGINACK, COLMETADATA, ROW, DONE, ERROR.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>
    /// Accumulates TDS tokens in one in-memory buffer in the order they are called, so callers must
    /// write them in the order a client expects, such as the login tokens before the closing DONE;
    /// ToArray hands the bytes to the session, which splits them into packets.
    /// </summary>
    enum ColumnType { Int, BigInt, Float, DateTime, NVarChar }

    class TdsResponse
    {
        public const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        public const ushort SelectCommand = 0xC1;

        // Latin1_General_CI_AS style collation: LCID 0x0409, sort id 52 (code page 1252).
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly DateTime BaseDate = new DateTime(1900, 1, 1);

        readonly MemoryStream buffer = new MemoryStream();
        readonly BinaryWriter writer;

        public TdsResponse()
        {
            writer = new BinaryWriter(buffer);
        }

        public byte[] ToArray()
        {
            return buffer.ToArray();
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            Token(0xE3, w => { w.Write(type); BVarChar(w, newValue); BVarChar(w, oldValue); });
        }

        public void CollationChange()
        {
            Token(0xE3, w => { w.Write((byte)7); w.Write((byte)Collation.Length); w.Write(Collation); w.Write((byte)0); });
        }

        public void LoginAck()
        {
            Token(0xAD, w =>
            {
                w.Write((byte)1);                                  // interface: T-SQL
                w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });    // TDS 7.4
                BVarChar(w, "Microsoft SQL Server");
                w.Write(new byte[] { 11, 0, 0x0C, 0x38 });         // server version 11.0.3128
            });
        }

        public void Error(string message)
        {
            Token(0xAA, w =>
            {
                w.Write(50000);         // number
                w.Write((byte)1);       // state
                w.Write((byte)16);      // class
                w.Write((ushort)message.Length);
                w.Write(Encoding.Unicode.GetBytes(message));
                BVarChar(w, "SqlServerStandIn");
                BVarChar(w, "");
                w.Write(1);             // line number
            });
        }

        public void Done(ushort status, ushort command, long rowCount)
        {
            writer.Write((byte)0xFD);
            writer.Write(status);
            writer.Write(command);
            writer.Write(rowCount);
        }

        public void ResultSet(string[] names, ColumnType[] types, List<object[]> rows)
        {
            writer.Write((byte)0x81);
            writer.Write((ushort)names.Length);
            for (int i = 0; i < names.Length; i++)
            {
                writer.Write(0u);           // user type
                writer.Write((ushort)1);    // flags: nullable
                switch (types[i])
                {
                    case ColumnType.Int: writer.Write((byte)0x26); writer.Write((byte)4); break;
                    case ColumnType.BigInt: writer.Write((byte)0x26); writer.Write((byte)8); break;
                    case ColumnType.Float: writer.Write((byte)0x6D); writer.Write((byte)8); break;
                    case ColumnType.DateTime: writer.Write((byte)0x6F); writer.Write((byte)8); break;
                    default: writer.Write((byte)0xE7); writer.Write((ushort)8000); writer.Write(Collation); break;
                }
                BVarChar(writer, names[i]);
            }
            foreach (object[] row in rows)
            {
                writer.Write((byte)0xD1);
                for (int i = 0; i < row.Length; i++)
                    Value(types[i], row[i]);
            }
        }

        void Value(ColumnType type, object value)
        {
            if (value == null || value is DBNull)
            {
                if (type == ColumnType.NVarChar)
                    writer.Write((ushort)0xFFFF);
                else
                    writer.Write((byte)0);
                return;
            }
            switch (type)
            {
                case ColumnType.Int:
                    writer.Write((byte)4);
                    writer.Write(Convert.ToInt32(value, CultureInfo.InvariantCulture));
                    break;
                case ColumnType.BigInt:
                    writer.Write((byte)8);
                    writer.Write(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                    break;
                case ColumnType.Float:
                    writer.Write((byte)8);
                    writer.Write(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    break;
                case ColumnType.DateTime:
                    DateTime date = value is DateTime ? (DateTime)value : DateTime.Parse((string)value, CultureInfo.InvariantCulture);
                    writer.Write((byte)8);
                    writer.Write((date.Date - BaseDate).Days);
                    writer.Write((uint)Math.Min(Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3), 300 * 86400 - 1));
                    break;
                default:
                    string text = value is DateTime ? TSql.FormatDate((DateTime)value) : Convert.ToString(value, CultureInfo.InvariantCulture);
                    // Every text column is announced as nvarchar of 8000 bytes and longer values
                    // are cut to 4000 characters, whereas SQL Server returns nvarchar(max) values
                    // whole.
                    if (text.Length > 4000)
                        text = text.Substring(0, 4000);
                    writer.Write((ushort)(text.Length * 2));
                    writer.Write(Encoding.Unicode.GetBytes(text));
                    break;
            }
        }

        // A token whose body is preceded by its length (USHORT).
        void Token(byte type, Action<BinaryWriter> body)
        {
            var bytes = new MemoryStream();
            body(new BinaryWriter(bytes));
            writer.Write(type);
            writer.Write((ushort)bytes.Length);
            writer.Write(bytes.ToArray());
        }

        static void BVarChar(BinaryWriter w, string text)
        {
            w.Write((byte)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }
    }
}
