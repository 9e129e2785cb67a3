// Stand-in for SQL Server, used for running and testing this project here, where no SQL Server can be had.
// Reads an RPC parameter's TYPE_INFO and value ([MS-TDS] 2.2.5, 2.2.6.6) into a value SQLite can bind.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    static class TdsValue
    {
        const byte IntN = 0x26, BitN = 0x68, FloatN = 0x6D, DateTimeN = 0x6F, NVarChar = 0xE7, NChar = 0xEF;

        // Fixed-length types, as the nullable type of the same family and their length.
        static readonly Dictionary<byte, KeyValuePair<byte, int>> Fixed = new Dictionary<byte, KeyValuePair<byte, int>>
        {
            { 0x30, new KeyValuePair<byte, int>(IntN, 1) },      // TINYINT
            { 0x34, new KeyValuePair<byte, int>(IntN, 2) },      // SMALLINT
            { 0x38, new KeyValuePair<byte, int>(IntN, 4) },      // INT
            { 0x7F, new KeyValuePair<byte, int>(IntN, 8) },      // BIGINT
            { 0x32, new KeyValuePair<byte, int>(BitN, 1) },      // BIT
            { 0x3B, new KeyValuePair<byte, int>(FloatN, 4) },    // REAL
            { 0x3E, new KeyValuePair<byte, int>(FloatN, 8) },    // FLOAT
            { 0x3A, new KeyValuePair<byte, int>(DateTimeN, 4) }, // SMALLDATETIME
            { 0x3D, new KeyValuePair<byte, int>(DateTimeN, 8) }, // DATETIME
        };

        // null stands for SQL NULL.
        public static object Read(BinaryReader reader)
        {
            byte type = reader.ReadByte();
            if (type == NVarChar || type == NChar)
            {
                ushort maxLength = reader.ReadUInt16();
                reader.ReadBytes(5); // collation
                if (maxLength == 0xFFFF)
                    return ReadPlp(reader);
                ushort length = reader.ReadUInt16();
                return length == 0xFFFF ? null : Encoding.Unicode.GetString(reader.ReadBytes(length));
            }
            if (Fixed.ContainsKey(type))
                return Decode(Fixed[type].Key, reader.ReadBytes(Fixed[type].Value));
            if (type == IntN || type == BitN || type == FloatN || type == DateTimeN)
            {
                reader.ReadByte(); // maximum length
                byte length = reader.ReadByte();
                return length == 0 ? null : Decode(type, reader.ReadBytes(length));
            }
            throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported by the SQL Server stand-in.");
        }

        static object Decode(byte type, byte[] data)
        {
            switch (type)
            {
                case IntN:
                    return data.Length == 1 ? data[0] : data.Length == 2 ? BitConverter.ToInt16(data, 0)
                        : data.Length == 4 ? BitConverter.ToInt32(data, 0) : BitConverter.ToInt64(data, 0);
                case BitN:
                    return data[0] != 0 ? 1 : 0;
                case FloatN:
                    return data.Length == 4 ? BitConverter.ToSingle(data, 0) : BitConverter.ToDouble(data, 0);
                default: // DateTimeN: days since 1900-01-01 and 1/300 s ticks, or (4 bytes) days and minutes
                    DateTime date = data.Length == 4
                        ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(data, 0)).AddMinutes(BitConverter.ToUInt16(data, 2))
                        : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(data, 0)).AddMilliseconds(BitConverter.ToUInt32(data, 4) * 10 / 3.0);
                    return TSql.FormatDate(date);
            }
        }

        // nvarchar(max): total length (or NULL), then chunks each preceded by its length, ending with an empty one.
        static string ReadPlp(BinaryReader reader)
        {
            if (reader.ReadUInt64() == ulong.MaxValue)
                return null;
            var data = new MemoryStream();
            for (int length = reader.ReadInt32(); length > 0; length = reader.ReadInt32())
                data.Write(reader.ReadBytes(length), 0, length);
            return Encoding.Unicode.GetString(data.ToArray());
        }
    }
}
