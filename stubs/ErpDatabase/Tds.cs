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
        public const byte SqlBatch = 1, Rpc = 3, Reply = 4, Login7 = 16, PreLogin = 18;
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
                // Bytes 4 and 5 of the header, the SPID, stay zero in every packet in this stub,
                // unlike SQL Server, which puts the session's SPID in each reply packet header.
                p[6] = id++;
                Buffer.BlockCopy(data, off, p, 8, n);
                _s.Write(p, 0, p.Length);
                off += n;
            } while (off < data.Length);
            _s.Flush();
        }
    }

    /// <summary>The column types the server sends.</summary>
    enum ColType { Int, Float, DateTime, NVarChar }

    class Column
    {
        public string Name;
        public ColType Type;
    }

    /// <summary>Builds a reply message out of TDS tokens.</summary>
    class TokenWriter
    {
        public const ushort DoneMore = 1, DoneError = 2, DoneCount = 0x10;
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
            // The server name, the state and the line number are fixed in this stub, unlike SQL
            // Server, which reports its own instance name, the error's state and the line of the
            // batch that failed.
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
                // Every column goes out as nullable with user type 0, and every NVarChar column
                // with a length of 8000 bytes, unlike SQL Server, which sends each column's
                // declared nullability and length.
                _w.Write(0); _w.Write((ushort)1); // user type, flags: nullable
                switch (c.Type)
                {
                    case ColType.Int: _w.Write((byte)0x26); _w.Write((byte)4); break;
                    case ColType.Float: _w.Write((byte)0x6D); _w.Write((byte)8); break;
                    case ColType.DateTime: _w.Write((byte)0x6F); _w.Write((byte)8); break;
                    case ColType.NVarChar: _w.Write((byte)0xE7); _w.Write((ushort)8000); _w.Write(Collation); break;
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
                if (c.Type == ColType.NVarChar)
                {
                    byte[] b = v == null ? null : Encoding.Unicode.GetBytes((string)v);
                    if (b == null) _w.Write((ushort)0xFFFF);
                    else { _w.Write((ushort)b.Length); _w.Write(b); }
                    continue;
                }
                if (v == null) { _w.Write((byte)0); continue; }
                switch (c.Type)
                {
                    case ColType.Int: _w.Write((byte)4); _w.Write((int)(long)v); break;
                    case ColType.Float: _w.Write((byte)8); _w.Write((double)v); break;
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

        /// <summary>
        /// The reply is the same for every client and never supports encryption or MARS, unlike SQL
        /// Server, which answers from its own version and settings and can negotiate TLS.
        /// </summary>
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
                // Only id 10 gets its name in this stub; SQL Server also runs the other well-known
                // procedure ids, such as sp_prepare and sp_execute, which come out here as proc#
                // plus the id.
                proc = id == 10 ? "sp_executesql" : "proc#" + id;
            }
            else proc = Encoding.Unicode.GetString(r.ReadBytes(nameLen * 2));
            r.ReadUInt16(); // option flags
            while (r.BaseStream.Position < p.Length)
            {
                int b = r.ReadByte();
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
                case 0x26: case 0x6D: case 0x6F:
                    {
                        r.ReadByte(); // max length
                        int len = r.ReadByte();
                        if (len == 0) return null;
                        switch (type)
                        {
                            case 0x26: return len == 2 ? r.ReadInt16() : (long)r.ReadInt32();
                            case 0x6D: return r.ReadDouble();
                            default: return ReadDateTime(r);
                        }
                    }
                case 0xE7:
                    {
                        r.ReadUInt16(); // max length
                        r.ReadBytes(5); // collation
                        int len = r.ReadUInt16();
                        return len == 0xFFFF ? null : Encoding.Unicode.GetString(r.ReadBytes(len));
                    }
                // Only the four types that ColMetadata sends are read in this stub, unlike SQL
                // Server, which accepts every TDS parameter type, so a bit, decimal or binary
                // parameter throws here.
                default:
                    throw new NotSupportedException("parameter type 0x" + type.ToString("X2") + " is not supported");
            }
        }

        static DateTime ReadDateTime(BinaryReader r)
        {
            int days = r.ReadInt32();
            uint ticks = r.ReadUInt32();
            return SqlEpoch.AddDays(days).AddTicks((long)Math.Round(ticks * (TimeSpan.TicksPerSecond / 300.0)));
        }
    }
}
