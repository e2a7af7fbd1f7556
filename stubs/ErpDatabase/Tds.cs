// Stand-in for the ERP's SQL Server: the TDS wire protocol (packets, login, requests, result tokens)
// as far as System.Data.SqlClient needs it. The data work is done by Session/SqlRunner over SQLite.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace ErpDatabase
{
    /// <summary>Reads and writes TDS messages (one message = packets up to the EOM bit).</summary>
    class TdsStream
    {
        public const byte SqlBatch = 1, Rpc = 3, Reply = 4, Attention = 6, TransactionManager = 14, Login7 = 16, PreLogin = 18;
        readonly Stream _s;
        public int PacketSize = 4096;
        public TdsStream(Stream s) { _s = s; }

        /// <summary>Returns the message type and the whole payload, or -1 at end of stream.</summary>
        public int Read(out byte[] payload, out byte firstStatus)
        {
            var ms = new MemoryStream();
            var header = new byte[8];
            int type = -1; firstStatus = 0;
            while (true)
            {
                if (!ReadExact(header, 8)) { payload = null; return -1; }
                if (type < 0) { type = header[0]; firstStatus = header[1]; }
                int len = (header[2] << 8) | header[3];
                var body = new byte[len - 8];
                if (!ReadExact(body, body.Length)) { payload = null; return -1; }
                ms.Write(body, 0, body.Length);
                if ((header[1] & 1) != 0) break;
            }
            payload = ms.ToArray();
            return type;
        }

        bool ReadExact(byte[] buf, int count)
        {
            int off = 0;
            while (off < count)
            {
                int n = _s.Read(buf, off, count - off);
                if (n <= 0) return false;
                off += n;
            }
            return true;
        }

        public void Write(byte type, byte[] data)
        {
            int max = PacketSize - 8, off = 0;
            byte id = 1;
            do
            {
                int n = Math.Min(max, data.Length - off);
                bool last = off + n >= data.Length;
                var p = new byte[n + 8];
                p[0] = type; p[1] = (byte)(last ? 1 : 0);
                p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8);
                p[6] = id++;
                Buffer.BlockCopy(data, off, p, 8, n);
                _s.Write(p, 0, p.Length);
                off += n;
            } while (off < data.Length);
            _s.Flush();
        }
    }

    /// <summary>The column types the server sends.</summary>
    enum ColType { Int, BigInt, Float, Bit, DateTime, NVarChar, VarBinary }

    class Column
    {
        public string Name;
        public ColType Type;
        public bool Long; // nvarchar(max)/varbinary(max), sent as PLP
    }

    /// <summary>Builds a reply message out of TDS tokens.</summary>
    class TokenWriter
    {
        public const ushort DoneMore = 1, DoneError = 2, DoneCount = 0x10, DoneAttn = 0x20;
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly DateTime SqlEpoch = new DateTime(1900, 1, 1);
        readonly BinaryWriter _w;
        readonly MemoryStream _ms = new MemoryStream();
        public TokenWriter() { _w = new BinaryWriter(_ms, Encoding.Unicode); }
        public byte[] ToArray() { _w.Flush(); return _ms.ToArray(); }

        void BVarChar(string s) { s ??= ""; _w.Write((byte)s.Length); _w.Write(Encoding.Unicode.GetBytes(s)); }
        void USVarChar(string s) { s ??= ""; _w.Write((ushort)s.Length); _w.Write(Encoding.Unicode.GetBytes(s)); }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            int len = 1 + 1 + 2 * newValue.Length + 1 + 2 * oldValue.Length;
            _w.Write((byte)0xE3); _w.Write((ushort)len); _w.Write(type);
            BVarChar(newValue); BVarChar(oldValue);
        }

        public void EnvChangeBytes(byte type, byte[] newValue, byte[] oldValue)
        {
            _w.Write((byte)0xE3); _w.Write((ushort)(3 + newValue.Length + oldValue.Length)); _w.Write(type);
            _w.Write((byte)newValue.Length); _w.Write(newValue);
            _w.Write((byte)oldValue.Length); _w.Write(oldValue);
        }

        public void LoginAck(string progName)
        {
            _w.Write((byte)0xAD); _w.Write((ushort)(1 + 4 + 1 + 2 * progName.Length + 4));
            _w.Write((byte)1);
            _w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            BVarChar(progName);
            _w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
        }

        public void Info(bool error, int number, string message, byte cls)
        {
            string server = "ERPDB";
            int len = 4 + 1 + 1 + 2 + 2 * message.Length + 1 + 2 * server.Length + 1 + 4;
            _w.Write((byte)(error ? 0xAA : 0xAB)); _w.Write((ushort)len);
            _w.Write(number); _w.Write((byte)1); _w.Write(cls);
            USVarChar(message); BVarChar(server); BVarChar(""); _w.Write(1);
        }

        /// <summary>Writes a DONE/DONEPROC/DONEINPROC token; returns where its status is, for ClearMore.</summary>
        public int Done(byte token, ushort status, ushort curCmd, long rowCount)
        {
            _w.Write(token);
            int at = (int)_ms.Position;
            _w.Write(status); _w.Write(curCmd); _w.Write(rowCount);
            return at;
        }

        public void ClearMore(int at)
        {
            _w.Flush();
            var buf = _ms.GetBuffer();
            buf[at] = (byte)(buf[at] & ~DoneMore);
        }

        public void ReturnStatus(int value) { _w.Write((byte)0x79); _w.Write(value); }

        public void ColMetadata(IList<Column> cols)
        {
            _w.Write((byte)0x81); _w.Write((ushort)cols.Count);
            foreach (var c in cols)
            {
                _w.Write(0); _w.Write((ushort)1); // user type, flags: nullable
                switch (c.Type)
                {
                    case ColType.Int: _w.Write((byte)0x26); _w.Write((byte)4); break;
                    case ColType.BigInt: _w.Write((byte)0x26); _w.Write((byte)8); break;
                    case ColType.Float: _w.Write((byte)0x6D); _w.Write((byte)8); break;
                    case ColType.Bit: _w.Write((byte)0x68); _w.Write((byte)1); break;
                    case ColType.DateTime: _w.Write((byte)0x6F); _w.Write((byte)8); break;
                    case ColType.NVarChar: _w.Write((byte)0xE7); _w.Write((ushort)(c.Long ? 0xFFFF : 8000)); _w.Write(Collation); break;
                    case ColType.VarBinary: _w.Write((byte)0xA5); _w.Write((ushort)(c.Long ? 0xFFFF : 8000)); break;
                }
                BVarChar(c.Name);
            }
        }

        /// <summary>One ROW token; values are already converted to the column's CLR type (or null).</summary>
        public void Row(IList<Column> cols, object[] values)
        {
            _w.Write((byte)0xD1);
            for (int i = 0; i < cols.Count; i++)
            {
                var c = cols[i];
                var v = values[i];
                if (c.Type == ColType.NVarChar || c.Type == ColType.VarBinary)
                {
                    byte[] b = v == null ? null : v as byte[] ?? Encoding.Unicode.GetBytes((string)v);
                    if (c.Long)
                    {
                        if (b == null) { _w.Write(ulong.MaxValue); continue; }
                        _w.Write((ulong)b.Length);
                        if (b.Length > 0) { _w.Write(b.Length); _w.Write(b); }
                        _w.Write(0);
                    }
                    else if (b == null) _w.Write((ushort)0xFFFF);
                    else { _w.Write((ushort)b.Length); _w.Write(b); }
                    continue;
                }
                if (v == null) { _w.Write((byte)0); continue; }
                switch (c.Type)
                {
                    case ColType.Int: _w.Write((byte)4); _w.Write((int)(long)v); break;
                    case ColType.BigInt: _w.Write((byte)8); _w.Write((long)v); break;
                    case ColType.Float: _w.Write((byte)8); _w.Write((double)v); break;
                    case ColType.Bit: _w.Write((byte)1); _w.Write((byte)((bool)v ? 1 : 0)); break;
                    case ColType.DateTime:
                        var d = (DateTime)v;
                        _w.Write((byte)8);
                        _w.Write((d.Date - SqlEpoch).Days);
                        _w.Write((uint)Math.Min(25919999, Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond)));
                        break;
                }
            }
        }
    }

    /// <summary>Parses the parts of client messages the server uses.</summary>
    static class TdsParse
    {
        static readonly DateTime SqlEpoch = new DateTime(1900, 1, 1);

        public static byte[] PreLoginReply()
        {
            // options: VERSION(0), ENCRYPTION(1) = NOT_SUP, INSTOPT(2), THREADID(3), MARS(4), terminator
            var opts = new (byte token, byte[] data)[]
            {
                (0, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }),
                (3, new byte[0]), (4, new byte[] { 0 })
            };
            var ms = new MemoryStream();
            int offset = opts.Length * 5 + 1;
            foreach (var o in opts)
            {
                ms.WriteByte(o.token); ms.WriteByte((byte)(offset >> 8)); ms.WriteByte((byte)offset);
                ms.WriteByte((byte)(o.data.Length >> 8)); ms.WriteByte((byte)o.data.Length);
                offset += o.data.Length;
            }
            ms.WriteByte(0xFF);
            foreach (var o in opts) ms.Write(o.data, 0, o.data.Length);
            return ms.ToArray();
        }

        /// <summary>Packet size and database name from a LOGIN7 message.</summary>
        public static (int packetSize, string database) Login(byte[] p)
        {
            int packetSize = BitConverter.ToInt32(p, 8);
            int dbOff = BitConverter.ToUInt16(p, 68), dbLen = BitConverter.ToUInt16(p, 70);
            string db = dbLen > 0 ? Encoding.Unicode.GetString(p, dbOff, dbLen * 2) : "";
            return (packetSize, db);
        }

        public static int SkipAllHeaders(byte[] p)
        {
            // ALL_HEADERS starts with its own total length (TDS 7.2+).
            return p.Length >= 4 ? BitConverter.ToInt32(p, 0) : 0;
        }

        /// <summary>RPC request: procedure name (or id) and the parameters by name.</summary>
        public static string Rpc(byte[] p, List<KeyValuePair<string, object>> parameters)
        {
            var r = new BinaryReader(new MemoryStream(p), Encoding.Unicode);
            r.BaseStream.Position = SkipAllHeaders(p);
            string proc;
            int nameLen = r.ReadUInt16();
            if (nameLen == 0xFFFF)
            {
                int id = r.ReadUInt16();
                proc = id == 10 ? "sp_executesql" : id == 11 ? "sp_prepare" : id == 13 ? "sp_prepexec" : "proc#" + id;
            }
            else proc = Encoding.Unicode.GetString(r.ReadBytes(nameLen * 2));
            r.ReadUInt16(); // option flags
            while (r.BaseStream.Position < p.Length)
            {
                int b = r.ReadByte();
                if (b == 0x80 || b == 0xFF) break; // next RPC in a batch: only the first one is run
                string name = Encoding.Unicode.GetString(r.ReadBytes(b * 2));
                r.ReadByte(); // status flags
                parameters.Add(new KeyValuePair<string, object>(name, ReadValue(r)));
            }
            return proc;
        }

        static object ReadValue(BinaryReader r)
        {
            byte type = r.ReadByte();
            switch (type)
            {
                case 0x1F: return null;
                case 0x30: return (long)r.ReadByte();
                case 0x32: return r.ReadByte() != 0;
                case 0x34: return (long)r.ReadInt16();
                case 0x38: return (long)r.ReadInt32();
                case 0x7F: return r.ReadInt64();
                case 0x3B: return (double)r.ReadSingle();
                case 0x3E: return r.ReadDouble();
                case 0x3D: return ReadDateTime(r, 8);
                case 0x3A: return ReadDateTime(r, 4);
                case 0x3C: return Money(r, 8);
                case 0x7A: return Money(r, 4);
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                    {
                        r.ReadByte(); // max length
                        int len = r.ReadByte();
                        if (len == 0) return null;
                        switch (type)
                        {
                            case 0x26: return len == 1 ? r.ReadByte() : len == 2 ? r.ReadInt16() : len == 4 ? (long)r.ReadInt32() : r.ReadInt64();
                            case 0x68: return r.ReadByte() != 0;
                            case 0x6D: return len == 4 ? (double)r.ReadSingle() : r.ReadDouble();
                            case 0x6E: return Money(r, len);
                            case 0x6F: return ReadDateTime(r, len);
                            default: return new Guid(r.ReadBytes(16)).ToString().ToUpperInvariant();
                        }
                    }
                case 0x6A: case 0x6C:
                    {
                        r.ReadByte(); r.ReadByte(); int scale = r.ReadByte();
                        int len = r.ReadByte();
                        if (len == 0) return null;
                        bool positive = r.ReadByte() == 1;
                        var bytes = r.ReadBytes(len - 1);
                        var big = new System.Numerics.BigInteger(Pad(bytes));
                        decimal d = (decimal)big;
                        for (int i = 0; i < scale; i++) d /= 10;
                        return (double)(positive ? d : -d);
                    }
                case 0x28:
                    {
                        int len = r.ReadByte();
                        if (len == 0) return null;
                        return new DateTime(1, 1, 1).AddDays(Read3(r));
                    }
                case 0x2A:
                    {
                        int scale = r.ReadByte();
                        int len = r.ReadByte();
                        if (len == 0) return null;
                        var t = r.ReadBytes(len - 3);
                        long ticks = (long)new System.Numerics.BigInteger(Pad(t));
                        for (int i = scale; i < 7; i++) ticks *= 10;
                        return new DateTime(1, 1, 1).AddDays(Read3(r)).AddTicks(ticks);
                    }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                    {
                        int max = r.ReadUInt16();
                        bool text = type != 0xA5 && type != 0xAD;
                        if (text) r.ReadBytes(5);
                        byte[] data;
                        if (max == 0xFFFF) data = ReadPlp(r);
                        else
                        {
                            int len = r.ReadUInt16();
                            data = len == 0xFFFF ? null : r.ReadBytes(len);
                        }
                        if (data == null) return null;
                        if (!text) return data;
                        return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data);
                    }
                case 0x63: case 0x23: case 0x22:
                    {
                        r.ReadInt32();
                        if (type != 0x22) r.ReadBytes(5);
                        int len = r.ReadInt32();
                        if (len == -1) return null;
                        var data = r.ReadBytes(len);
                        return type == 0x63 ? Encoding.Unicode.GetString(data) : type == 0x23 ? Encoding.Latin1.GetString(data) : data;
                    }
                default:
                    throw new NotSupportedException("parameter type 0x" + type.ToString("X2") + " is not supported");
            }
        }

        static byte[] Pad(byte[] b) { var x = new byte[b.Length + 1]; Buffer.BlockCopy(b, 0, x, 0, b.Length); return x; }
        static int Read3(BinaryReader r) { var b = r.ReadBytes(3); return b[0] | (b[1] << 8) | (b[2] << 16); }
        static double Money(BinaryReader r, int len)
        {
            long v = len == 4 ? r.ReadInt32() : ((long)r.ReadInt32() << 32) | r.ReadUInt32();
            return v / 10000.0;
        }

        static DateTime ReadDateTime(BinaryReader r, int len)
        {
            if (len == 4) return SqlEpoch.AddDays(r.ReadUInt16()).AddMinutes(r.ReadUInt16());
            int days = r.ReadInt32();
            uint ticks = r.ReadUInt32();
            return SqlEpoch.AddDays(days).AddTicks((long)Math.Round(ticks * (TimeSpan.TicksPerSecond / 300.0)));
        }

        static byte[] ReadPlp(BinaryReader r)
        {
            ulong total = r.ReadUInt64();
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            while (true)
            {
                int chunk = r.ReadInt32();
                if (chunk == 0) break;
                ms.Write(r.ReadBytes(chunk), 0, chunk);
            }
            return ms.ToArray();
        }
    }
}
